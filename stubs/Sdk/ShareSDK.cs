// Stand-in for the ShareSDK Unity plugin (cn.sharesdk.unity3d) and its MiniJSON helper. Nothing is
// posted anywhere: a share is logged and answered as the plugin answers a finished one.
using System.Collections;
using LitJson;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        SinaWeibo = 1,
        TencentWeibo = 2,
        WeChatMoments = 23,
    }

    public enum ResponseState
    {
        Begin = 0,
        Success = 1,
        Fail = 2,
        Cancel = 3,
    }

    public delegate void ShareResultEvent(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end);

    public static class ShareSDK
    {
        public static string CallbackObjectName;
        public static string AppKey;
        public static Hashtable Configs = new Hashtable();

        public static void open(string appKey)
        {
            AppKey = appKey;
        }

        public static void setCallbackObjectName(string name)
        {
            CallbackObjectName = name;
        }

        public static void setPlatformConfig(PlatformType type, Hashtable config)
        {
            Configs[type] = config;
        }

        /// <summary>Posts nothing: the share is logged and answered as done, with the content shared.</summary>
        public static void shareContent(PlatformType type, Hashtable content, ShareResultEvent handler)
        {
            Debug.Log("ShareSDK " + type + ": " + content["content"]);
            handler(ResponseState.Success, type, content, null, true);
        }
    }
}

public static class MiniJSON
{
    public static string jsonEncode(object json)
    {
        return json == null ? "null" : JsonMapper.ToJson(json);
    }
}
