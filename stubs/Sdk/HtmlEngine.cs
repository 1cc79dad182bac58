// Stand-in for the HTMLEngine rich-text library: registration of its logger, device and defaults.
namespace HTMLEngine
{
    public enum HtLogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
    }

    public abstract class HtLogger
    {
        public abstract void Log(HtLogLevel level, string message);
    }

    public abstract class HtDevice
    {
    }

    public static class HtEngine
    {
        public static HtLogLevel LogLevel = HtLogLevel.Warning;
        public static string DefaultFontFace;
        public static int DefaultFontSize;
        public static HtLogger Logger;
        public static HtDevice Device;

        public static void RegisterLogger(HtLogger logger)
        {
            Logger = logger;
        }

        public static void RegisterDevice(HtDevice device)
        {
            Device = device;
        }
    }
}

namespace HTMLEngine.Unity3D
{
    public class Unity3DLogger : HtLogger
    {
        public override void Log(HtLogLevel level, string message)
        {
            if (level >= HtEngine.LogLevel)
                UnityEngine.Debug.Log("[HTMLEngine] " + message);
        }
    }
}

namespace HTMLEngine.NGUI
{
    public class NGUIDevice : HtDevice
    {
    }
}
