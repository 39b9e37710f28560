// Stand-in for the third-party cloud key-value store plugin (AppleTVPrefs, AndroidSave, CloudSave),
// written for this project's scripts. The store is a file of key=value lines in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AppleTVPrefs
{
    static Dictionary<string, int> values;

    public static bool isAvailable { get { return true; } }

    static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "cloudprefs.txt"); }
    }

    static Dictionary<string, int> Values
    {
        get
        {
            if (values == null)
            {
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        int v;
                        if (eq > 0 && int.TryParse(line.Substring(eq + 1), out v))
                        {
                            values[line.Substring(0, eq)] = v;
                        }
                    }
                }
            }
            return values;
        }
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int v;
        return Values.TryGetValue(key, out v) ? v : defaultValue;
    }

    /// <summary>Stores the value and writes the store file at once.</summary>
    public static void SetInt(string key, int value)
    {
        Values[key] = value;
        Synchronize();
    }

    public static void Synchronize()
    {
        var lines = new List<string>();
        foreach (var pair in Values)
        {
            lines.Add(pair.Key + "=" + pair.Value);
        }
        File.WriteAllLines(FilePath, lines);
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
