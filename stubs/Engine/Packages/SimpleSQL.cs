// Stand-in for SimpleSQL (SimpleSQL.SimpleSQLManager, Echo17): copies the bundled database to persistentDataPath and hands on to sqlite-net-pcl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
    [AttributeUsage(AttributeTargets.Property)] public class PrimaryKeyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property)] public class AutoIncrementAttribute : Attribute { }

    public class SimpleSQLManager : MonoBehaviour
    {
        public string databaseFile;     // bundled database, relative to the game's output folder
        public bool overwriteIfExists;
        SQLiteConnection db;
        readonly HashSet<Type> mapped = new HashSet<Type>();

        void Awake() { Initialize(false); }
        void OnDestroy() { Close(); }

        public void Initialize(bool forceReinitialization)
        {
            if (db != null && !forceReinitialization) return;
            Close();
            var dest = Path.Combine(Application.persistentDataPath, Path.GetFileName(databaseFile));
            if (!File.Exists(dest) || overwriteIfExists)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.Copy(Path.Combine(Application.dataPath, databaseFile), dest, true);
            }
            db = new SQLiteConnection(dest);
        }

        // sqlite-net knows only its own attributes: a type marked with ours gets the implicit Id primary key, auto-incremented.
        SQLiteConnection For(Type t)
        {
            if (mapped.Add(t) && t.GetProperties().Any(p => p.IsDefined(typeof(PrimaryKeyAttribute), true) || p.IsDefined(typeof(AutoIncrementAttribute), true)))
                db.GetMapping(t, CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            return db;
        }

        public TableQuery<T> Table<T>() where T : new() => For(typeof(T)).Table<T>();
        public int Insert(object obj) => For(obj.GetType()).Insert(obj);
        public int UpdateTable(object obj) => For(obj.GetType()).Update(obj);
        public int Delete(object obj) => For(obj.GetType()).Delete(obj);
        public void Commit() => db?.Commit();

        public void Close()
        {
            db?.Close();
            db = null;
            mapped.Clear();
        }

        public void Dispose() => Close();
    }
}
