// Stand-in for the third-party cloud key-value store plugin (AppleTVPrefs, AndroidSave, CloudSave),
// written for this project's scripts. The store is a file of key=value lines in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AppleTVPrefs
{
    static Dictionary<string, string> values;

    public static bool isAvailable { get { return true; } }

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "cloudprefs.txt"); }
    }

    static Dictionary<string, string> Values
    {
        get
        {
            if (values == null)
            {
                values = KeyValueFile.Read(FilePath);
            }
            return values;
        }
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return KeyValueFile.GetInt(Values, key, defaultValue);
    }

    /// <summary>Stores the value and writes the store file at once.</summary>
    public static void SetInt(string key, int value)
    {
        KeyValueFile.SetInt(Values, key, value);
        Synchronize();
    }

    public static void Synchronize()
    {
        KeyValueFile.Write(FilePath, Values);
    }
}

public static class CloudSave
{
    /// <summary>Set by the game once its own data is loaded; the cloud load completes after it.</summary>
    public static bool isReady;
}

public static class AndroidSave
{
    static Action loadComplete;
    static bool loadCompleted;
    static Loader loader;

    /// <summary>
    /// Raised once, on a frame after CloudSave.isReady became true. Subscribing starts the load.
    /// </summary>
    public static event Action LoadCompleteHandler
    {
        add
        {
            loadComplete += value;
            if (!loadCompleted && loader == null)
            {
                loader = new GameObject("AndroidSaveLoader").AddComponent<Loader>();
            }
        }
        remove { loadComplete -= value; }
    }

    public static void CloudSave(string data)
    {
        AppleTVPrefs.Synchronize();
        Debug.Log("[AndroidSave] saved to the cloud");
    }

    /// <summary>Hidden runner that finishes the load once the game is ready for it.</summary>
    class Loader : MonoBehaviour
    {
        bool readySeen;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (loadCompleted || !global::CloudSave.isReady)
            {
                return;
            }
            if (!readySeen)
            {
                readySeen = true;
                return;
            }
            loadCompleted = true;
            Debug.Log("[AndroidSave] cloud load complete");
            if (loadComplete != null) loadComplete();
        }
    }
}
