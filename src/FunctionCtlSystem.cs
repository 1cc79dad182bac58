/*
 * Loads the JSON table "Language/functionctl_<current language>" through ResourceSystem and parses
 * it into the static m_objLanguageTable. The field is filled only when the load callback runs; a
 * missing or non-text asset leaves it unchanged. Once parsed, the TextAsset is unloaded because
 * only the JsonData is kept.
 */
using System;
using UnityEngine;
using LitJson;

public class FunctionCtlSystem
{
	private static FunctionCtlSystem _instance = null;
    public static FunctionCtlSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FunctionCtlSystem();
            }

            return _instance;
        }
    }
    public static JsonData m_objLanguageTable;
    public static void Init()
    {
        Instance.LoadInfo();
    }
    private void LoadInfo()
    {
        string path = "functionctl_" + LanguageSystem.Instance.CurrentLanguage;
        ResourceSystem.OnResourceLoad onLoaded = (UnityEngine.Object asset) =>
        {
            TextAsset file = asset as TextAsset;
            if (file == null) { return; }

            m_objLanguageTable = JsonMapper.ToObject(file.text);

            Resources.UnloadAsset(file);
        };

        
        ResourceSystem.Load("Language/" + path, onLoaded);
    }
}
