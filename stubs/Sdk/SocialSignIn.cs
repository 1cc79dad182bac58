// Stand-in for the Facebook and VK sign-in SDKs that RenbemexSDK calls. It signs nobody in with a
// network: after Init it answers each sign-in with a token for this device and network, and a
// refused sign-in (set only by a test) answers null.
using UnityEngine;

public static class SocialSignIn
{
    public delegate void OnToken(string token);

    public static bool Initialized;
    public static bool Refuse;

    public static void Init()
    {
        Initialized = true;
    }

    public static void SignIn(string network, OnToken callback)
    {
        if (!Initialized || Refuse)
        {
            Debug.Log("SocialSignIn " + network + ": refused");
            callback(null);
            return;
        }
        callback(network + "-" + SystemInfo.deviceUniqueIdentifier);
    }
}
