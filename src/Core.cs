using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

public delegate void Callback();
public delegate void CallbackInt(int ret);

/// <summary>
/// One shared instance per type, made on first use.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T s_instance = null;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new T();
            }
            return s_instance;
        }
    }
}

public static class DebugLog
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }
}

/// <summary>
/// Loads assets from Resources and hands them to the callback; a missing asset gives null.
/// </summary>
public static class ResourceSystem
{
    public delegate void OnResourceLoad(UnityEngine.Object asset);

    public static void Load(string path, OnResourceLoad callback)
    {
        UnityEngine.Object asset = Resources.Load(path);
        if (asset == null)
        {
            DebugLog.LogWarning("Resource " + path + " could not be found");
        }
        callback(asset);
    }
}

public static class FileUtils
{
    /// <summary>
    /// Keeps the last battle reply in the player's data folder.
    /// </summary>
    public static void Write(string text)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "battle_record.json"), text);
    }

    public static JsonData ReadResourceTextToJson(string path)
    {
        TextAsset asset = Resources.Load(path) as TextAsset;
        if (asset == null)
        {
            return null;
        }
        return JsonMapper.ToObject(asset.text);
    }
}

/// <summary>
/// Keeps its items ordered by the comparer; equal items stay in the order they were added.
/// </summary>
public class SortList<T>
{
    private List<T> m_listItems = new List<T>();
    private IComparer<T> m_pobjComparer;

    public SortList(IComparer<T> comparer)
    {
        m_pobjComparer = comparer;
    }

    public void Add(T item)
    {
        int index = m_listItems.Count;
        while (index > 0 && m_pobjComparer.Compare(m_listItems[index - 1], item) > 0)
        {
            index--;
        }
        m_listItems.Insert(index, item);
    }

    public int Count { get { return m_listItems.Count; } }

    public T this[int index] { get { return m_listItems[index]; } }

    public T[] ToArray()
    {
        return m_listItems.ToArray();
    }
}

public static class Common
{
    private static Color s_colorDisabled = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// A name is legal when it is not empty, not padded with spaces, has no control characters and
    /// holds no sensitive word.
    /// </summary>
    public static bool CheckStringIllegal(string text, UIFont font)
    {
        if (string.IsNullOrEmpty(text) || text.Trim() != text)
        {
            return false;
        }
        foreach (char c in text)
        {
            if (char.IsControl(c))
            {
                return false;
            }
        }
        return string.IsNullOrEmpty(Singleton<LanguageSystem>.Instance.Sensitive.GetSensitiveString(text));
    }

    /// <summary>
    /// The three-character server key at the front of an invite code: the server id in base 36.
    /// </summary>
    public static string GenerateGSKey(string gsId)
    {
        const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        long id;
        long.TryParse(gsId, out id);
        id = Math.Abs(id) % (36 * 36 * 36);
        char[] key = new char[3];
        for (int i = 2; i >= 0; i--)
        {
            key[i] = digits[(int)(id % 36)];
            id /= 36;
        }
        return new string(key);
    }

    public static string GetCardHeadPath(string cardId)
    {
        return "Imgs/Cards/Heads/img_photoCard_" + cardId;
    }

    /// <summary>
    /// A player with no avatar card shows the default portrait of the sex ("0" male, "1" female).
    /// </summary>
    public static string GetCardHeadPath(string cardId, string sex)
    {
        if (string.IsNullOrEmpty(cardId) || cardId == "0")
        {
            return "Imgs/Cards/Heads/img_photoCard_default_" + sex;
        }
        return GetCardHeadPath(cardId);
    }

    public static string GetCardImgPath(string cardId)
    {
        return "Imgs/Cards/img_card_" + cardId;
    }

    public static void disabledBtn(GameObject btn)
    {
        foreach (UIWidget widget in btn.GetComponentsInChildren<UIWidget>(true))
        {
            widget.color = new Color(s_colorDisabled.r, s_colorDisabled.g, s_colorDisabled.b, widget.alpha);
        }
    }

    /// <summary>
    /// Gives the button its look back and, when a handler was saved, its click handler.
    /// </summary>
    public static void availableBtn(GameObject btn, GameObject target, string functionName)
    {
        foreach (UIWidget widget in btn.GetComponentsInChildren<UIWidget>(true))
        {
            widget.color = new Color(1f, 1f, 1f, widget.alpha);
        }
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        UIButtonMessage message = btn.GetComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = functionName;
    }

    /// <summary>
    /// Points the button's click at functionName on target and saves the handler it had.
    /// </summary>
    public static void setLevelfunctionName(GameObject btn, string functionName, GameObject target, ref GameObject oldTarget, ref string oldFunction)
    {
        UIButtonMessage message = btn.GetComponent<UIButtonMessage>();
        oldTarget = message.target;
        oldFunction = message.functionName;
        message.target = target;
        message.functionName = functionName;
    }
}

/// <summary>
/// A screen that a guide step can pause, resume and point at one of its parts.
/// </summary>
public interface IUIWrapper
{
    void Pause();
    void Resume();
    bool IsPaused();
    void Control(string msg);
}

public enum GuideCondition
{
    None,
    Tap,
    AttackerCardEnterWait,
    AttackerCardHPLost,
    AttackerCardWaitReady,
    BattleDialogue,
    CardManualEnterBattleArea,
    ClickButtonAutoBattle,
    ClickButtonBack,
    ClickButtonManualBattle,
    ClickButtonMuseHandle,
    ClickCard,
    ClickMuseHandleResult,
    ClickRune,
    ClickWaitingCard,
    DenfenderHPLost,
    EnterArena,
    EnterBattleUI,
    EnterCardRuneGroup,
    EnterExchangePieceUI,
    EnterMainUI,
    EnterMapUI,
    EnterMaze,
    EnterMazeEntrance,
    EnterMuse,
    EnterRankBattleInterface,
    EnterSelectInterface,
    EnterSetCard,
    EnterSetRune,
    EnterStageUI,
    EnterStrengthCard,
    EnterStrengthResult,
    EnterStrengthRoom,
    GetMuseResult,
    GetPiece,
    LackOfCost,
    MazeStageUnlock,
    MazeStairsExplore,
    UserLevelUP,
}

/// <summary>
/// One line of a dialogue: the text id and who speaks on the left or right ("cardId_sex" portraits).
/// </summary>
public class Dialogue
{
    public string strId;
    public string leftPerson;
    public string leftName;
    public string rightPerson;
    public string rightName;
}

/// <summary>
/// Battle preferences, kept in PlayerPrefs.
/// </summary>
public static class UserSettings
{
    public static bool AutoBattle
    {
        get { return PlayerPrefs.GetInt("AutoBattle", 0) == 1; }
        set { PlayerPrefs.SetInt("AutoBattle", value ? 1 : 0); }
    }

    public static bool D3CameraMoving
    {
        get { return PlayerPrefs.GetInt("D3CameraMoving", 0) == 1; }
        set { PlayerPrefs.SetInt("D3CameraMoving", value ? 1 : 0); }
    }
}

public static class GameMenu
{
    public static string m_WeiBoUrl = string.Empty;
    public static string m_ForumUrl = string.Empty;
}

/// <summary>
/// The chat connection and the messages received on it.
/// </summary>
public class ChatCenter
{
    private static ChatCenter s_instance = new ChatCenter();
    public static ChatCenter Instance { get { return s_instance; } }

    private bool m_bConnected = false;
    private List<string> m_listMessages = new List<string>();

    public void Disconnect()
    {
        m_bConnected = false;
    }

    public void ClearChat()
    {
        m_listMessages.Clear();
    }
}
