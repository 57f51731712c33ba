// Stand-in for the File Based Player Prefs (FBPP) package (own replacement written from the game's calls; own file format).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>Where and how FBPP keeps its file.</summary>
public class FBPPConfig
{
    /// <summary>The file's name inside SaveFilePath.</summary>
    public string SaveFileName = "saveData.txt";

    /// <summary>The folder of the file.</summary>
    public string SaveFilePath = Application.persistentDataPath;

    /// <summary>True: every Set writes the file at once; false: only Save writes it.</summary>
    public bool AutoSaveData = true;

    /// <summary>True: the file is scrambled with EncryptionSecret (XOR with the secret's bytes, then Base64).</summary>
    public bool ScrambleSaveData = true;

    /// <summary>The secret the file is scrambled with.</summary>
    public string EncryptionSecret = "encryption-secret-default";

    internal string FullPath => Path.Combine(SaveFilePath ?? "", SaveFileName ?? "");
}

/// <summary>
/// Player prefs kept in a file. Start reads the file the config names (if it is there); Get/Set work on the
/// values in memory; Save writes them all. The file holds one line a value, `type TAB key TAB value`
/// (type: int or float; tabs, newlines and backslashes in keys escaped), scrambled as a whole when the config asks.
/// </summary>
public static class FBPP
{
    private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
    private static FBPPConfig s_Config;

    static FBPP()
    {
        Host.WorldReset += () =>
        {
            s_Values.Clear();
            s_Config = null;
        };
    }

    /// <summary>Takes the config and loads the values from its file; a missing file is created empty.</summary>
    public static void Start(FBPPConfig config)
    {
        s_Config = config ?? throw new ArgumentNullException(nameof(config));
        s_Values.Clear();
        string path = config.FullPath;
        if (File.Exists(path)) Parse(Unscramble(File.ReadAllText(path, Encoding.UTF8)));
        else Save();
    }

    public static int GetInt(string key, int defaultValue = 0) =>
        s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

    public static void SetInt(string key, int value) => Set(key, value);

    public static float GetFloat(string key, float defaultValue = 0f) =>
        s_Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

    public static void SetFloat(string key, float value) => Set(key, value);

    /// <summary>Writes every value to the file (creating its folder).</summary>
    public static void Save()
    {
        if (s_Config == null)
        {
            Debug.LogError("FBPP: Save called before FBPP.Start; nothing written");
            return;
        }
        var text = new StringBuilder();
        foreach (KeyValuePair<string, object> pair in s_Values)
        {
            string type = pair.Value is int ? "int" : "float";
            string value = pair.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture);
            text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(value).Append('\n');
        }
        string path = s_Config.FullPath;
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        File.WriteAllText(path, Scramble(text.ToString()), new UTF8Encoding(false));
    }

    private static void Set(string key, object value)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        s_Values[key] = value;
        if (s_Config != null && s_Config.AutoSaveData) Save();
    }

    private static void Parse(string text)
    {
        foreach (string line in text.Split('\n'))
        {
            string[] parts = line.Split('\t');
            if (parts.Length != 3) continue;
            string key = Unescape(parts[1]);
            if (parts[0] == "int" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) s_Values[key] = i;
            else if (parts[0] == "float" && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) s_Values[key] = f;
        }
    }

    private static string Scramble(string plain)
    {
        if (!s_Config.ScrambleSaveData) return plain;
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(plain)));
    }

    private static string Unscramble(string stored)
    {
        if (!s_Config.ScrambleSaveData) return stored;
        byte[] bytes;
        try
        {
            bytes = Convert.FromBase64String(stored.Trim());
        }
        catch (FormatException)
        {
            Debug.LogWarning("FBPP: the save file is not scrambled; read as plain text");
            return stored;
        }
        return Encoding.UTF8.GetString(Xor(bytes));
    }

    /// <summary>XOR with the secret's bytes, repeated (its own inverse).</summary>
    private static byte[] Xor(byte[] data)
    {
        byte[] secret = Encoding.UTF8.GetBytes(s_Config.EncryptionSecret ?? "");
        if (secret.Length == 0) return data;
        var result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ secret[i % secret.Length]);
        return result;
    }

    private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

    private static string Unescape(string s)
    {
        var sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c != '\\' || i + 1 == s.Length) { sb.Append(c); continue; }
            char n = s[++i];
            sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
        }
        return sb.ToString();
    }
}
