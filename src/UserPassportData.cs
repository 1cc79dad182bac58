/*
 * Holds the credentials of one login in static fields: from the passport service, from SPP, or
 * from a master account. It also saves the raw JSON of each in PlayerPrefs, so Init can rebuild
 * the fields on the next start. Each write method parses the JSON into the fields, stores the
 * text, saves PlayerPrefs and raises m_EvSavePassPort. Each delete method removes the stored key
 * and resets its fields. Passport and master data write to the same Uid, UserName, Timestamp and
 * game-server fields, so whichever is read last decides them. hasLoginGameKey then checks the
 * credential that matches the client's login mode.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// The login data the passport, SPP and master services hand out, kept in PlayerPrefs so that the
/// next start logs the same account in.
/// </summary>
public static class UserPassportData
{
    public class SppInfo
    {
        public string PUID = string.Empty;
        public string PSign = string.Empty;
        public string PTime = string.Empty;
        public string PWSign = string.Empty;
    }

    private const string m_strPassPortKey = "PassPort";
    private const string m_strSPPKey = "SPP";
    private const string m_strMasterKey = "Master";
    private const string m_strMasterUserKey = "Master_User";

    /// <summary>
    /// Both ReadPassPort and ReadMaster assign Uid, UserName, Timestamp, GameServerID, GameServerIP
    /// and ServerName.
    /// </summary>
    public static string Uid = string.Empty;
    public static string UserName = string.Empty;
    public static string Timestamp = string.Empty;
    public static string Key = string.Empty;
    public static string Sign = string.Empty;
    public static string Uin = string.Empty;
    public static string Ppsign = string.Empty;
    public static string Plat = string.Empty;
    public static string GameServerID = string.Empty;
    public static string GameServerIP = string.Empty;
    public static string ServerName = string.Empty;
    public static string Invitation = string.Empty;
    /// <summary>
    /// Only ReadSPP fills this, and nothing else writes to these four values.
    /// </summary>
    public static SppInfo m_spp_info = new SppInfo();

    public static event Callback m_EvSavePassPort;

    public static void Init()
    {
        if (PlayerPrefs.HasKey(m_strPassPortKey))
        {
            ReadPassPort(JsonMapper.ToObject(PlayerPrefs.GetString(m_strPassPortKey)));
        }
        if (PlayerPrefs.HasKey(m_strSPPKey))
        {
            ReadSPP(JsonMapper.ToObject(PlayerPrefs.GetString(m_strSPPKey)));
        }
        // Master is read after passport, so when both keys are saved the shared fields end up
        // holding the master values.
        if (PlayerPrefs.HasKey(m_strMasterKey))
        {
            JsonData master = JsonMapper.ToObject(PlayerPrefs.GetString(m_strMasterKey));
            ReadMaster(master["uinfo"], master["gs"]);
        }
    }

    private static string Get(JsonData data, string key)
    {
        // A null object, a missing key or a null value all give the empty string, so calling a
        // Read method with null resets every field it sets.
        return data != null && data.Contains(key) && data[key] != null ? data[key].ToString() : string.Empty;
    }

    private static void ReadPassPort(JsonData pp)
    {
        // Uin, Sign and Ppsign are not touched here, so values from an earlier master read survive
        // a passport read.
        Uid = Get(pp, "UID");
        UserName = Get(pp, "UserName");
        Timestamp = Get(pp, "Time");
        Key = Get(pp, "Key");
        GameServerID = Get(pp, "GS_ID");
        GameServerIP = Get(pp, "GS_IP");
        ServerName = Get(pp, "GS_NAME");
        Invitation = Get(pp, "invite_code");
    }

    private static void ReadSPP(JsonData puinfo)
    {
        m_spp_info.PUID = Get(puinfo, "PUID");
        m_spp_info.PSign = Get(puinfo, "PSign");
        m_spp_info.PTime = Get(puinfo, "PTime");
        m_spp_info.PWSign = Get(puinfo, "PWSign");
    }

    private static void ReadMaster(JsonData uinfo, JsonData gs)
    {
        // The uid is taken from "MUid", not "UID". Key and Invitation are left as they were.
        Uid = Get(uinfo, "MUid");
        Uin = Get(uinfo, "uin");
        UserName = Get(uinfo, "nick");
        Timestamp = Get(uinfo, "time");
        Sign = Get(uinfo, "sign");
        Ppsign = Get(uinfo, "ppsign");
        GameServerID = Get(gs, "GS_ID");
        GameServerIP = Get(gs, "GS_IP");
        ServerName = Get(gs, "GS_NAME");
    }

    private static void Saved()
    {
        PlayerPrefs.Save();
        // Raised after each write method, but not after the delete methods, which never call
        // Saved.
        if (m_EvSavePassPort != null)
        {
            m_EvSavePassPort();
        }
    }

    public static void writePassPort(string json)
    {
        // Parsing comes first, so text that fails to parse throws before any field is set or
        // anything is stored.
        ReadPassPort(JsonMapper.ToObject(json));
        PlayerPrefs.SetString(m_strPassPortKey, json);
        Saved();
    }

    public static void writeSPP(string json)
    {
        ReadSPP(JsonMapper.ToObject(json));
        PlayerPrefs.SetString(m_strSPPKey, json);
        Saved();
    }

    /// <summary>
    /// The master account and its chosen game server; the account alone is also kept under
    /// "Master_User" for the server list to pick another server with.
    /// </summary>
    public static void writeMaster(JsonData uinfo, JsonData gs)
    {
        ReadMaster(uinfo, gs);
        JsonData master = new JsonData();
        master["uinfo"] = uinfo;
        master["gs"] = gs;
        // Master_User is kept in step with Master, and deleteMaster removes both.
        PlayerPrefs.SetString(m_strMasterUserKey, uinfo.ToJson());
        PlayerPrefs.SetString(m_strMasterKey, master.ToJson());
        Saved();
    }

    public static void deletePassPort()
    {
        PlayerPrefs.DeleteKey(m_strPassPortKey);
        // Also blanks Uid, UserName and the game-server fields, even if a master read set them
        // last.
        ReadPassPort(null);
    }

    public static void deleteSPP()
    {
        PlayerPrefs.DeleteKey(m_strSPPKey);
        ReadSPP(null);
    }

    public static void deleteMaster()
    {
        PlayerPrefs.DeleteKey(m_strMasterKey);
        PlayerPrefs.DeleteKey(m_strMasterUserKey);
        ReadMaster(null, null);
    }

    /// <summary>
    /// True when the current login entry holds a key the game server accepts.
    /// </summary>
    public static bool hasLoginGameKey()
    {
        // The SPP mode is checked first, then master, and otherwise the passport Key decides. So a
        // client with both flags set is judged only by PUID.
        if (GameClient.Instance.isSpp)
        {
            return !string.IsNullOrEmpty(m_spp_info.PUID);
        }
        if (GameClient.Instance.isMaster)
        {
            return !string.IsNullOrEmpty(Ppsign);
        }
        return !string.IsNullOrEmpty(Key);
    }
}
