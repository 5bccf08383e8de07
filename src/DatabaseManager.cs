/*
 * Checks words against the English or French word tables of a SimpleSQL database and finds every
 * dictionary word that a set of letters can form. Start replaces the database copy when the app
 * version changes, and the query methods rely on the manager that Start finds. Arrangements from
 * three letters up to the full letter count are generated and each one is looked up, either with
 * one query per candidate or in an English list cached on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using SimpleSQL;
using UnityEngine;

/// <summary>
/// Row shape shared by the word tables; the subclass names select the table that Table&lt;T&gt;()
/// reads.
/// </summary>
public class WordsDBBase
{
    public string word { get; set; }
    public int wordlength { get; set; }
}

public class Words_EN : WordsDBBase{}
public class Words_FR : WordsDBBase {}

public class DatabaseManager : MonoBehaviour
{
    public static DatabaseManager instance = null;

    SimpleSQLManager _manager;

    List<Words_EN> wordList;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _manager = FindObjectOfType<SimpleSQLManager>();

        // When the stored version differs from the running one, the bundled database overwrites
        // the existing copy and the new version is recorded, so this happens once per app version.
        if (ObscuredPrefs.GetString("bundle_version") != Application.version)
        {
            _manager.overwriteIfExists = true;
            _manager.Initialize(true);

            ObscuredPrefs.SetString("bundle_version", Application.version);
            
            Debug.Log(">>>>> Database Overriden <<<<<");
        }
        else
        {
            Debug.Log(">>>>> Database Kept <<<<<");
        }
    }

    public bool IsValidWord(string word)
    {
        var letterCount = word.Trim().Length;
        word = word.ToUpper();
        if (Prefs.Language == "EN")
        {
            List<Words_EN> words = _manager.Table<Words_EN>().Where(c => c.word == word && c.wordlength == letterCount).ToList();
            return words.Count > 0;    
        }
        else if (Prefs.Language == "FR")
        {
            List<Words_FR> words = _manager.Table<Words_FR>().Where(c => c.word == word && c.wordlength == letterCount).ToList();
            return words.Count > 0;    
        }

        // Languages other than EN and FR accept no word.
        return false;
    }

    public bool IsValidWordInMemory(string word)
    {
        var letterCount = word.Trim().Length;
        word = word.ToUpper();
        if(wordList == null)
        {
            // Loaded once and reused by later calls; it always reads the English table, whatever
            // Prefs.Language is.
            wordList = _manager.Table<Words_EN>().ToList();
        }
        var words =  wordList.Where(c => c.word == word).ToList();
        return words.Count > 0;
    }

    public List<string> GetAllPossibleWordsFromInMemoryList(string letters)
    {
        var w = new List<string>();
        var perm = GetAllPermutations(letters);
        foreach(var x in perm)
        {
            if(IsValidWordInMemory(x))
            {
                w.Add(x);
            }
        }
        return w;
    }

     public List<string> GetAllPossibleWords(string letters)
     {
        var w = new List<string>();
        var perm = GetAllPermutations(letters);
        foreach(var x in perm)
        {
            if(IsValidWord(x))
            {
                w.Add(x);
            }
        }

        return w;
     }

      public List<string> GetAllPermutations(string str)
       {
         int l=str.Length;
         List<string> result=new List<string>();
         // Only lengths of 3 and up are produced, so fewer than three letters give an empty list.
         // For example, "ABCD" yields 24 three-letter and 24 four-letter arrangements.
         for (int i = 3; i <= l; i++)
         {
            GetAllPermutations(result, str, i);
         }
        return result;
       }

       public ICollection<string> GetAllPermutations(List<string> result, string str,int outputLength)
       {
         MakePermutations(result, str.ToCharArray(), string.Empty, outputLength);
         return result;
       }

       /// <summary>
       /// Each call appends one remaining character and recurses on the array without it, adding
       /// the string once it reaches outputLength. The Contains check drops repeats caused by
       /// duplicate letters, so "AAB" gives only AAB, ABA and BAA.
       /// </summary>
       void MakePermutations(List<string> result, char[] possibleArray, string permutation, int outputLength)
       {
              if (permutation.Length < outputLength)
              {
                  for (int i = 0; i < possibleArray.Length; i++)
                  {
                      List<char> tmp = possibleArray.ToList();
                      tmp.RemoveAt(i);
                      MakePermutations(result, tmp.ToArray(), permutation + possibleArray[i], outputLength);
                  }
              }
              else if (!result.Contains(permutation))
              {
                  result.Add(permutation);
              }
         
       }
}
