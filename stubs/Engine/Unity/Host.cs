// Stand-in for the Unity player loop (Unity engine): lifecycle, frames, scene loading, Destroy, Instantiate, coroutines, main-thread SynchronizationContext, and the host API example/ and tests drive.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine;

public static class Host
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly List<GameObject> all = new();
    static readonly List<MonoBehaviour> behaviours = new();
    static readonly List<Coroutine> routines = new();
    static readonly List<(Object o, double t)> toDestroy = new();
    static readonly Dictionary<string, Action> scenes = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();
    static readonly Dictionary<Type, List<FieldInfo>> fields = new();
    static List<MonoBehaviour> pending; // while a scene builder runs, new behaviours wait here for it to return
    static MainContext context;
    static bool inEndOfFrame;
    internal static string activeScene, sceneToLoad;

    public static float FrameStep = 1f / 30f;
    public static event Action FrameTick;
    public static GameObject PrefabRoot { get; private set; }
    internal static GameObject[] Objects => all.ToArray();
    static IEnumerable<GameObject> Roots => Objects.Where(g => g.transform.parentT == null);
    // A transform's children; the scene's root transforms for none.
    internal static IEnumerable<Transform> Children(Transform parent) => parent?.children ?? Roots.Select(g => g.transform);

    public static void Reset(string persistentDataPath, string temporaryCachePath = null)
    {
        foreach (var g in all) { g.destroyed = true; g.comps.ForEach(c => c.destroyed = true); }
        all.Clear(); behaviours.Clear(); routines.Clear(); toDestroy.Clear();
        pending = null; activeScene = sceneToLoad = null;
        Time.timeScale = 1f; Time.deltaTime = Time.unscaledDeltaTime = 0; Time.timeD = Time.unscaledTimeD = 0; Time.frameCount = 0;
        Input.held = Input.down = Input.up = Input.pendDown = Input.pendUp = false;
        Input.mousePosition = Vector3.zero;
        Directory.CreateDirectory(Application.persistentDataPath = persistentDataPath);
        Directory.CreateDirectory(Application.temporaryCachePath = temporaryCachePath ?? Path.Combine(persistentDataPath, "cache"));
        // This is a fixed value, whereas in Unity Application.platform reports the platform the
        // player actually runs on.
        Application.platform = RuntimePlatform.LinuxEditor;
        Debug.unityLogger.logEnabled = true;
        PlayerPrefs.Drop();
        SynchronizationContext.SetSynchronizationContext(context = new MainContext());
        PrefabRoot = new GameObject("PrefabRoot") { ddol = true };
        PrefabRoot.SetActive(false);
    }

    public static void RegisterScene(string name, Action build) => scenes[name] = build;
    public static void Start(string firstScene) { LoadNow(firstScene); Frame(); }
    public static void Step(float seconds) { for (int n = (int)Math.Ceiling(seconds / FrameStep - 1e-4); n > 0; n--) Frame(); }

    public static void Frame()
    {
        Time.frameCount++;
        // Each frame advances by exactly FrameStep, scaled by timeScale for deltaTime, whereas in
        // Unity both follow the real time the frame took.
        Time.unscaledDeltaTime = FrameStep;
        Time.deltaTime = FrameStep * Time.timeScale;
        Time.timeD += Time.deltaTime;
        Time.unscaledTimeD += FrameStep;
        Input.down = Input.pendDown; Input.up = Input.pendUp; Input.pendDown = Input.pendUp = false;
        context.Pump();
        foreach (var m in behaviours.ToArray()) if (m.onEnabled && !m.destroyed && !m.started) { m.started = true; Call(m, "Start"); }
        // This loop calls Start and Update only, and never LateUpdate or FixedUpdate, which
        // Unity's player loop also calls.
        foreach (var m in behaviours.ToArray()) if (m.onEnabled && !m.destroyed && m.started) Call(m, "Update");
        RunRoutines();
        foreach (Action tick in FrameTick?.GetInvocationList() ?? new Delegate[0])
            try { tick(); } catch (Exception e) { Report(e); }
        inEndOfFrame = true;
        RunRoutines();
        inEndOfFrame = false;
        // Destruction happens after end-of-frame coroutines have resumed, whereas Unity destroys
        // objects before rendering, so before WaitForEndOfFrame code runs.
        foreach (var d in toDestroy.Where(d => d.t <= Time.timeD + 1e-6).ToList()) { toDestroy.Remove(d); DestroyNow(d.o); }
        if (sceneToLoad != null) LoadNow(sceneToLoad);
        Input.down = Input.up = false;
    }

    public static bool Tap(string path)
    {
        var go = Find(path);
        var b = go?.GetComponent<Button>();
        if (b == null || !b.isActiveAndEnabled || !b.interactable) return false;
        for (var t = go.transform; t != null; t = t.parentT)
            if (t.go.comps.OfType<GraphicRaycaster>().Any(r => !r.enabled)) return false;
        try { b.onClick.Invoke(); } catch (Exception e) { Report(e); }
        return true;
    }

    public static void Press(float x, float y) { Move(x, y); Input.held = Input.pendDown = true; }
    public static void Move(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
    public static void Release() { Input.held = false; Input.pendUp = true; }
    public static void Pause() => Broadcast("OnApplicationPause", true);
    public static void Resume() => Broadcast("OnApplicationPause", false);
    public static void Quit() { Broadcast("OnApplicationQuit"); PlayerPrefs.Save(); }

    public static List<(string path, Vector3 position, string text)> Texts()
    {
        var list = new List<(string, Vector3, string)>();
        void Walk(Transform t, string path)
        {
            if (!t.go.activeSelf) return;
            path = path == null ? Step(t) : path + "/" + Step(t);
            foreach (var tx in t.go.comps.OfType<Text>()) if (tx.enabled) list.Add((path, t.position, tx.text));
            foreach (var c in t.children.ToArray()) Walk(c, path);
        }
        foreach (var g in Roots) Walk(g.transform, null);
        return list;
    }

    // A host path names each object, with its rank among same-named siblings from the second on: "Item(Clone)[2]".
    static string Step(Transform t)
    {
        int n = Children(t.parentT).TakeWhile(s => s != t).Count(s => s.name == t.name);
        return n == 0 ? t.name : $"{t.name}[{n + 1}]";
    }

    public static GameObject Find(string path)
    {
        Transform t = null;
        foreach (var step in path.Split('/'))
            if ((t = Children(t).FirstOrDefault(s => Step(s) == step)) == null) return null;
        return t.go;
    }

    internal static GameObject FindPath(string path, bool activeOnly)
    {
        var parts = path.Split(new[] { '/' }, 2);
        foreach (var r in Roots.Where(g => g.name == parts[0]))
        {
            var t = parts.Length == 1 ? r.transform : r.transform.Find(parts[1]);
            if (t != null && (!activeOnly || t.go.activeInHierarchy)) return t.go;
        }
        return null;
    }

    internal static IEnumerable<Component> ActiveComponents(Type t) => Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).Where(t.IsInstanceOfType);

    // ---- lifecycle ----
    internal static void Register(GameObject g) => all.Add(g);

    internal static void Added(Component c)
    {
        if (!(c is MonoBehaviour m)) return;
        behaviours.Add(m);
        if (c.go.activeInHierarchy || pending != null) Wake(m);
    }

    // Awake once (even if disabled), then OnEnable when enabled and active.
    static void Wake(MonoBehaviour m)
    {
        if (!m.awoken)
        {
            if (pending != null) { if (!pending.Contains(m)) pending.Add(m); return; }
            m.awoken = true;
            Call(m, "Awake");
        }
        if (!m.destroyed && m.m_Enabled && !m.onEnabled && m.go.activeInHierarchy) { m.onEnabled = true; Call(m, "OnEnable"); }
    }

    static void Disable(MonoBehaviour m)
    {
        if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
    }

    internal static void ActiveChanged(GameObject g, bool was)
    {
        if (g.activeInHierarchy != was) { if (was) Deactivate(g); else Activate(g); }
    }

    static void Activate(GameObject g)
    {
        if (!g.activeInHierarchy) return;
        foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) if (!m.destroyed) Wake(m);
        foreach (var c in g.transform.children.ToArray()) if (c.go.activeSelf) Activate(c.go);
    }

    static void Deactivate(GameObject g)
    {
        foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) { Disable(m); StopRoutines(m); }
        foreach (var c in g.transform.children.ToArray()) if (c.go.activeSelf) Deactivate(c.go);
    }

    internal static void EnabledChanged(Behaviour b)
    {
        if (b is MonoBehaviour m && m.go.activeInHierarchy) { if (m.m_Enabled) Wake(m); else Disable(m); }
    }

    static void Broadcast(string name, params object[] args)
    {
        foreach (var m in behaviours.ToArray()) if (m.awoken && !m.destroyed && m.go.activeInHierarchy) Call(m, name, args);
    }

    static void LoadNow(string name)
    {
        sceneToLoad = null;
        if (!scenes.TryGetValue(name, out var build)) { Debug.LogError($"Scene '{name}' couldn't be loaded: no builder registered."); return; }
        foreach (var g in Roots.Where(g => !g.ddol)) DestroyNow(g);
        activeScene = name;
        pending = new List<MonoBehaviour>();
        List<MonoBehaviour> built;
        try { build(); } finally { built = pending; pending = null; }
        foreach (var m in built) if (!m.destroyed && m.go.activeInHierarchy) Wake(m);
    }

    internal static void Destroy(Object o, float t) { if (o != null) toDestroy.Add((o, Time.timeD + t)); }

    static void DestroyNow(Object o)
    {
        if (o == null) return;
        // Destroying a Transform removes its whole object here, whereas Unity refuses to destroy a
        // Transform and logs an error.
        if (o is Transform tr) o = tr.go;
        if (o is GameObject g)
        {
            var list = new List<GameObject>();
            void Collect(GameObject x) { list.Add(x); x.transform.children.ForEach(c => Collect(c.go)); }
            Collect(g);
            if (g.activeInHierarchy) Deactivate(g);
            foreach (var m in list.SelectMany(x => x.comps).OfType<MonoBehaviour>().ToArray()) if (m.awoken) Call(m, "OnDestroy");
            foreach (var x in list)
            {
                foreach (var c in x.comps) { c.destroyed = true; if (c is MonoBehaviour m) { StopRoutines(m); behaviours.Remove(m); } }
                x.destroyed = true;
                all.Remove(x);
            }
            g.transform.parentT?.children.Remove(g.transform);
        }
        else if (o is Component c)
        {
            if (c is MonoBehaviour m)
            {
                Disable(m);
                if (m.awoken) Call(m, "OnDestroy");
                StopRoutines(m);
                behaviours.Remove(m);
            }
            c.go.comps.Remove(c);
            c.destroyed = true;
        }
        else o.destroyed = true;
    }

    // ---- messages: private methods found by reflection, cached per type ----
    static MethodInfo Method(Type t, string name)
    {
        if (methods.TryGetValue((t, name), out var mi)) return mi;
        for (var x = t; mi == null && x != typeof(MonoBehaviour); x = x.BaseType)
            mi = x.GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
        return methods[(t, name)] = mi;
    }

    internal static bool Call(MonoBehaviour m, string name, params object[] args)
    {
        var mi = Method(m.GetType(), name);
        if (mi != null) Invoke(m, mi, args);
        return mi != null;
    }

    // A method returning IEnumerator (Start, a message) runs as a coroutine, as in Unity.
    static void Invoke(object target, MethodInfo mi, object[] args)
    {
        var ps = mi.GetParameters();
        object a0 = ps.Length == 0 ? null : args.Length > 0 ? args[0] : ps[0].HasDefaultValue ? ps[0].DefaultValue : null;
        try
        {
            var pt = ps.Length > 0 ? ps[0].ParameterType : null;
            if (a0 is IConvertible && pt != null && !pt.IsInstanceOfType(a0)) a0 = pt.IsEnum ? Enum.ToObject(pt, a0) : Convert.ChangeType(a0, pt);
            if (mi.Invoke(target, ps.Length == 0 ? null : new[] { a0 }) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
        }
        catch (Exception e) { Report(e is TargetInvocationException t ? t.InnerException : e); }
    }

    // Exceptions in scripts are logged and the frame goes on, as in Unity.
    internal static void Report(Exception e) => Console.Error.WriteLine("Exception: " + e);

    internal static void SendMessage(GameObject g, string name, object[] args, bool require)
    {
        bool any = false;
        foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) if (!m.destroyed) any |= Call(m, name, args);
        if (!any && require) Debug.LogError($"SendMessage {name} has no receiver!");
    }

    // Persistent listener: the target's own method (e.g. GameObject.SetActive, a component's method), else a message to a GameObject's components.
    internal static void CallPersistent(Object target, string name, object[] args)
    {
        var mi = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length == args.Length ? 0 : 1).FirstOrDefault();
        if (mi != null) Invoke(target, mi, args);
        else if (target is GameObject g) SendMessage(g, name, args, true);
        else Debug.LogError($"{target.GetType().Name} has no method {name}");
    }

    // ---- coroutines ----
    internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
    {
        var co = new Coroutine { owner = owner };
        co.stack.Push(e);
        routines.Add(co);
        Resume(co);
        return co;
    }

    internal static void StopRoutines(MonoBehaviour m)
    {
        foreach (var c in routines) if (c.owner == (object)m) c.done = true;
    }

    static void Resume(Coroutine co)
    {
        while (!co.done)
        {
            var e = co.stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception ex) { Report(ex); co.done = true; return; }
            if (!more) { co.stack.Pop(); co.done = co.stack.Count == 0; continue; }
            var y = e.Current;
            if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
            co.wait = y; co.frame = Time.frameCount; co.eof = inEndOfFrame;
            if (y is WaitForSeconds w) co.until = Time.timeD + w.s - 1e-5;
            if (y is WaitForSecondsRealtime r) co.until = Time.unscaledTimeD + r.s - 1e-5;
            return;
        }
    }

    static bool Ready(Coroutine co)
    {
        bool later = co.frame < Time.frameCount;
        if (co.wait is WaitForEndOfFrame) return inEndOfFrame && (later || !co.eof);
        if (co.wait is Coroutine c) return c.done;
        if (inEndOfFrame || !later) return false;
        if (co.wait is WaitForSeconds) return Time.timeD >= co.until;
        if (co.wait is WaitForSecondsRealtime) return Time.unscaledTimeD >= co.until;
        return true;
    }

    static void RunRoutines()
    {
        foreach (var co in routines.ToArray()) if (!co.done && Ready(co)) Resume(co);
        routines.RemoveAll(c => c.done);
    }

    // ---- Instantiate: clone the whole tree, copy serialized fields, remap references inside the clone ----
    internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion rot)
    {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        var src = original as GameObject ?? ((Component)original).go;
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var root = CloneTree(src, null, map);
        foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
        root.name = src.name + "(Clone)";
        var rt = root.transform;
        (rt.parentT = parent)?.children.Add(rt);
        if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot; }
        else if (parent == null || worldStays) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
        root.activeSelf_ = src.activeSelf_;
        ActiveChanged(root, false);
        return original is GameObject ? root : (Object)map[original];
    }

    static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
    {
        var g = new GameObject(src.name) { tag = src.tag, activeSelf_ = parent != null && src.activeSelf_ };
        (g.transform.parentT = parent)?.children.Add(g.transform);
        map[src] = g;
        map[src.transform] = g.transform;
        foreach (var c in src.comps.Skip(1)) map[c] = g.AddComponent(c.GetType());
        foreach (var ch in src.transform.children) CloneTree(ch.go, g.transform, map);
        return g;
    }

    static void CopyFields(object src, object dst, Dictionary<object, object> map)
    {
        foreach (var f in SerializedFields(src.GetType()))
        {
            var v = CopyValue(f.GetValue(src), map, out bool ok);
            if (ok) f.SetValue(dst, v);
        }
    }

    static object CopyValue(object v, Dictionary<object, object> map, out bool ok)
    {
        ok = true;
        var t = v?.GetType();
        if (v == null || t.IsValueType || v is string) return v;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        if (v is UnityEventBase ev) return ev.CloneWith(x => x != null && map.TryGetValue(x, out var y) ? y : x);
        if (v is Array a)
        {
            var n = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, out _), i);
            return n;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var l = (IList)Activator.CreateInstance(t);
            foreach (var x in (IList)v) l.Add(CopyValue(x, map, out _));
            return l;
        }
        if (t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System."))
        {
            var n = RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, n, map);
            return n;
        }
        return ok = false;
    }

    // What Unity serializes: public or [SerializeField] fields (also backing fields of [SerializeField] auto-properties), no delegates.
    internal static List<FieldInfo> SerializedFields(Type t)
    {
        lock (fields)
        {
            if (fields.TryGetValue(t, out var list)) return list;
            list = new List<FieldInfo>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(Object); x = x.BaseType)
                list.AddRange(x.GetFields(Members).Where(f => !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.Name.EndsWith(">k__BackingField")
                        && x.GetProperty(f.Name.Substring(1, f.Name.IndexOf('>') - 1), Members)?.IsDefined(typeof(SerializeField), true) == true)));
            return fields[t] = list;
        }
    }

    // Main-thread SynchronizationContext: await continuations are queued and run by Frame, as in Unity.
    class MainContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        /// <summary>
        /// Send only queues the callback and returns at once, whereas Unity's main-thread context
        /// has the callback done before Send returns.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        public override SynchronizationContext CreateCopy() => this;
        internal void Pump()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
                try { w.Item1(w.Item2); } catch (Exception e) { Report(e); }
        }
    }
}
