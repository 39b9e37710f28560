// Shared by the stand-ins that keep their data in key=value files in the data folder (the Unity
// stand-in's PlayerPrefs, the cloud store AppleTVPrefs and the plugin manager's parameters.txt).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

static class KeyValueFile
{
    /// <summary>The file's key=value lines, keys and values trimmed, the first of a key kept; empty when there is no file.</summary>
    public static Dictionary<string, string> Read(string path)
    {
        var values = new Dictionary<string, string>();
        if (File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                string key = eq > 0 ? line.Substring(0, eq).Trim() : string.Empty;
                if (key.Length > 0 && !values.ContainsKey(key))
                {
                    values[key] = line.Substring(eq + 1).Trim();
                }
            }
        }
        return values;
    }

    public static void Write(string path, Dictionary<string, string> values)
    {
        var lines = new List<string>();
        foreach (KeyValuePair<string, string> pair in values)
        {
            lines.Add(pair.Key + "=" + pair.Value);
        }
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, lines);
    }

    public static int GetInt(Dictionary<string, string> values, string key, int defaultValue)
    {
        string v;
        int i;
        return values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
    }

    public static void SetInt(Dictionary<string, string> values, string key, int value)
    {
        values[key] = value.ToString(CultureInfo.InvariantCulture);
    }
}
