using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translator
/// Looks up the player's text by key in the strings table of the current language.
/// </summary>
public class Translator
{
    /// <summary>
    /// A language's strings, loaded from Resources/Strings/&lt;SystemLanguage name&gt;.
    /// </summary>
    public class StringTable : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string key;
            public string text;
        }

        /// <summary>
        /// Short code of the language, e.g. "en"; it names the privacy and EULA pages.
        /// </summary>
        public string language;
        public Entry[] entries;
    }

    const string kStringsPath = "Strings/";

    // Singleton operation
    private static Translator s_Instance = null;
    public static Translator Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new Translator();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// English until SetLanguage is called, so text asked for during start-up is filled in.
    /// </summary>
    public Translator()
    {
        SetLanguage(SystemLanguage.English);
    }

    public string Language
    {
        get { return mLanguage; }
    }

    /// <summary>
    /// A language without a strings table falls back to English.
    /// </summary>
    public void SetLanguage(SystemLanguage language)
    {
        StringTable table = Resources.Load<StringTable>(kStringsPath + language.ToString());
        if (table == null)
            table = Resources.Load<StringTable>(kStringsPath + SystemLanguage.English.ToString());

        mLanguage = table.language;
        mTokens.Clear();
        foreach (StringTable.Entry entry in table.entries)
            mTokens[entry.key] = entry.text;
    }

    /// <summary>
    /// An unknown key comes back as the key itself, so the missing text shows where it belongs.
    /// </summary>
    public string Token(string key)
    {
        string text;
        if (mTokens.TryGetValue(key, out text))
            return text;
        return key;
    }

    private string mLanguage;
    private Dictionary<string, string> mTokens = new Dictionary<string, string>();
}
