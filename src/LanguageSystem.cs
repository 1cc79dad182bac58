/*
 * Holds the localized UI strings and the sensitive-word list for the current language, both loaded
 * from JSON under "Language/". LanguageSystem owns one StringIDTable and one SensitiveTable. It
 * loads both on the first Init or the first access to IDTable or Sensitive, and reloads both when
 * CurrentLanguage changes after that. SensitiveTable groups its words by first character and uses
 * that index to mask or report matches in text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class LanguageSystem : Singleton<LanguageSystem>
{
	protected bool m_bIsInited = false;
		
	private StringIDTable mStringIDTable;

    private SensitiveTable m_pobjSensitiveTable;
	
	public LanguageSystem()
	{
		mStringIDTable = new StringIDTable();

        m_pobjSensitiveTable = new SensitiveTable();
	}

	public void Init()
	{
		// The flag is set before loading, so the repeated Init calls from IDTable and Sensitive
		// trigger only one load.
		if (m_bIsInited) return;
		
		m_bIsInited = true;
		
		mStringIDTable.LoadStrings();

        m_pobjSensitiveTable.LoadStrings();
	}

    private void ReInit()
	{
		mStringIDTable.LoadStrings();

        m_pobjSensitiveTable.LoadStrings();
    }

    public string CurrentLanguage
    {
		set
        {
            // The language lives on GameClient. Only a real change reloads, and only once the
            // tables have been loaded; before Init, the new value is simply used by the first
            // load.
            if (GameClient.Instance.m_strLanguage != value)
            {
                GameClient.Instance.m_strLanguage = value;

                if (m_bIsInited)
                    ReInit();
            }
        }
		get
        {
			return GameClient.Instance.m_strLanguage;	
		}
	}
	
	public StringIDTable IDTable
	{
		get
		{
			Init();
			
			return mStringIDTable;
		}
	}
    public SensitiveTable Sensitive
    {
        get
        {
            Init();

            return m_pobjSensitiveTable;
        }
    }
}

public class SensitiveTable
{
    protected JsonData m_objLanguageTable;

    /// <summary>
    /// Groups words by first character; for example "abc" and "abd" both sit under 'a'. This lets
    /// Filter test only words that can start at a given position.
    /// </summary>
    protected Dictionary<char, List<string>> m_dictSensitives = new Dictionary<char, List<string>>();

    public void LoadStrings()
    {
        string path = "sensitive_" + LanguageSystem.Instance.CurrentLanguage;
        ResourceSystem.OnResourceLoad onLoaded = (UnityEngine.Object asset) =>
        {
            TextAsset file = asset as TextAsset;

            // Expects a top-level "sensitive" array. The old index is cleared inside the callback,
            // so old words stay in effect until the new file is parsed.
            JsonData language = JsonMapper.ToObject(file.text)["sensitive"];

            m_dictSensitives.Clear();
            //jsondata > list
            for (int i = 0; i < language.Count; ++i)
            {
                string str = language[i].ToString();
                // Empty entries are skipped because the index key is the first character.
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }
                List<string> dictValues = null;
                
                if (!m_dictSensitives.TryGetValue(str[0], out dictValues))
                {
                    dictValues = new List<string>();
                    m_dictSensitives[str[0]] = dictValues;
                }
                dictValues.Add(str);
            }

            Resources.UnloadAsset(file);
        };

        // execute
        ResourceSystem.Load("Language/" + path, onLoaded);
    }

    /// <summary>
    /// Null or empty input gives an empty string. At each position whose character starts a bucket,
    /// every word there that matches at that position has all its occurrences replaced. For
    /// example, with the word "ab", "xaby ab" becomes "x**y **" at i=1. The loop re-reads the new
    /// length.
    /// </summary>
    public string Filter(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        List<string> words = null;

        for (int i = 0; i < str.Length; ++i)
        {
            words = null;

            if (!m_dictSensitives.TryGetValue(str[i], out words))
            {
                continue; 
            }

            string r = str.Substring(i);

            foreach (string f in words)
            {
                if (r.StartsWith(f))
                {
                    // Replaces every occurrence in the whole string, not only the one at i. Any
                    // word, whatever its length, becomes exactly two asterisks.
                    str = str.Replace(f, "**");
                }
            }
        }
        return str;
    }

    /// <summary>
    /// Returns the first match scanning left to right, taking words within a bucket in file order.
    /// Returns an empty string for no match or empty input.
    /// </summary>
    public string GetSensitiveString(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        for (int i = 0; i < str.Length; ++i)
        {
            List<string> words = null;

            if (!m_dictSensitives.TryGetValue(str[i], out words))
            {
                continue;
            }

            string r = str.Substring(i);

            foreach (string f in words)
            {
                if (r.StartsWith(f))
                {
                    return f;
                }
            }
        }
        return string.Empty;
    }
}

public class StringIDTable
{
	public class StringLib
	{
		public string[] m_szstrStrings;
		
		public StringLib(string[] strings)
		{
			m_szstrStrings = strings;
		}
	}
	
    /// <summary>
    /// Static, so it is shared by all StringIDTable instances and replaced wholesale on each load.
    /// </summary>
    public static JsonData m_objLanguageTable;
	
	/// <summary>
	/// Returns the text for the key, or null when the key is absent. It relies on a LoadStrings
	/// callback having already set the table.
	/// </summary>
	public string GetUIString(string stringId)
	{
        if (!m_objLanguageTable.Contains(stringId))
            return null;

        return m_objLanguageTable[stringId].ToString();
		
	}
	
	public void LoadStrings()
	{
        string path = "language_" + LanguageSystem.Instance.CurrentLanguage;
        ResourceSystem.OnResourceLoad onLoaded = (UnityEngine.Object asset) =>
        {
            TextAsset file = asset as TextAsset;

            m_objLanguageTable = JsonMapper.ToObject(file.text);
            
            Resources.UnloadAsset(file);
        };

        // execute
        ResourceSystem.Load("Language/" + path, onLoaded);
	}
}
