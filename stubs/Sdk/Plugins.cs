// Stand-ins for the device's native plugins and platform SDKs: UC game SDK, MAT tracking, Tencent
// login, the KuaiYong pay view, the web view, Loom and the Android connector. They sign in and pay
// nobody: each call is logged, and an SDK's answer comes back only as a native callback
// (SendMessage), which the player's `send` command plays; only the UC init answers by itself.
// Payment always ends unpaid.
using UnityEngine;

public static class UCConfig
{
    public static bool debugMode = true;
    public static int logLevel = 2;
    public static int orientation = 0;
    public static int loginUISwitch = 0;
    public static int cpid = 1;
    public static int gameid = 1;
    public static int serverid = 1;
    public static string servername = "stand-in";
    public static bool enablePayHistory = false;
    public static bool enableLogout = true;
}

public static class UCGameSdk
{
    public static void setLogLevel(int level) { Debug.Log("UCGameSdk.setLogLevel " + level); }
    public static void setOrientation(int orientation) { Debug.Log("UCGameSdk.setOrientation " + orientation); }
    public static void setLoginUISwitch(int style) { Debug.Log("UCGameSdk.setLoginUISwitch " + style); }

    public static void initSDK(bool debugMode, int logLevel, int cpid, int gameid, int serverid, string servername, bool enablePayHistory, bool enableLogout)
    {
        Debug.Log("UCGameSdk.initSDK " + cpid + "/" + gameid + "/" + serverid);
        // The native side answers the init through GameClient's callback: "0" is ready.
        GameObject.Find("GameClient").SendMessage("initSDKCallback", "0");
    }

    public static void login(bool enableGameAccount, string gameAccountTitle)
    {
        Debug.Log("UCGameSdk.login: waiting for the SDK's answer");
    }

    public static void logout() { Debug.Log("UCGameSdk.logout"); }
    public static void exitSDK() { Debug.Log("UCGameSdk.exitSDK"); }

    public static void pay(bool allowContinuousPay, float amount, int serverId, string roleId, string roleName, string grade, string customInfo, string notifyUrl)
    {
        Debug.Log("UCGameSdk.pay " + amount + " for " + roleId + ": unpaid");
    }
}

public static class MATPlugins
{
    public enum EventID
    {
        Open,
        Register,
        Purchase,
        Tutorialfinish,
    }

    public static void MATtrackAction(EventID id, double revenue)
    {
        MATtrackAction(id, revenue, null);
    }

    public static void MATtrackAction(EventID id, double revenue, string currency)
    {
        Debug.Log("MAT " + id + " " + revenue + " " + currency);
    }

    public static void MATSetUserID(string uid)
    {
        Debug.Log("MAT user " + uid);
    }
}

public class TencentSDK
{
    private static TencentSDK s_instance = new TencentSDK();
    public static TencentSDK Instance { get { return s_instance; } }
    public string openid = string.Empty;
    public string openkey = string.Empty;
    public string qqPayToken = string.Empty;
}

public static class MiniPlugin
{
    public static void showPayView(string billno, string price, string appId, string mac, string productName, string apiKey, string postBody)
    {
        Debug.Log("MiniPlugin.showPayView " + billno + " " + productName + " " + price + ": unpaid");
    }
}

namespace Platform
{
    public class Platform
    {
        private static Platform s_instance = new Platform();
        /// <summary>The last page the web view opened.</summary>
        public string LastUrl;

        public static Platform GetInstance()
        {
            return s_instance;
        }

        public void OpenWebview(string url)
        {
            LastUrl = url;
            Debug.Log("Webview: " + url);
        }
    }
}

public class Loom
{
    private static Loom s_current = new Loom();
    public static Loom Current { get { return s_current; } }
    public bool Initialized;

    public void Init()
    {
        Initialized = true;
    }
}

public class Connector
{
    public bool MediaIsOutsidePlaying()
    {
        return false;
    }

    public bool OnBackKeyPressed()
    {
        return false;
    }
}
