/*
 * Holds the game's config, restoring it on Awake from a JSON string stored in ObscuredPrefs under
 * "game_config" and replacing it whenever ApplyConfig saves a new string; Awake must have set the
 * static instance before Config is read.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Nakama;
using Newtonsoft.Json;
using Sirenix.OdinInspector;

public class ConfigController : MonoBehaviour
{
    public GameConfig config;
    public static ConfigController instance;
    
    public static GameConfig Config
    {
        get { return instance.config;}
    }

    public string KeyPref
    {
        get { return "game_config"; }
    }

    private void Awake()
    {
        instance = this;
        GetConfig();
    }

    /// <summary>
    /// Leaves config as it was when no string is stored, when the string parses to null, or when
    /// parsing throws.
    /// </summary>
    private void GetConfig()
    {
        if (ObscuredPrefs.HasKey(KeyPref))
        {
            try
            {
                var jsonData = ObscuredPrefs.GetString(KeyPref);
                var data = JsonUtility.FromJson<GameConfig>(jsonData);
                
                if (data != null)
                {
                    config = data;
                }
            }
            catch
            {
                
            }
        }
    }

    public void ApplyConfig(string data)
    {
        ObscuredPrefs.SetString(KeyPref, data);
        GetConfig();
    }

}
