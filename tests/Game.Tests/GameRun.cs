using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One start of the game as a player runs it: a stand-in server on a free port and stubs/Player
/// loaded into its own load context, so every run begins with the engine and the game fresh.
/// </summary>
public sealed class GameRun : IDisposable
{
    private class PlayerContext : AssemblyLoadContext
    {
        public PlayerContext() : base(true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            bool own = name.Name == "Player" || name.Name == "Game" || name.Name == "UnityEngine" || name.Name == "NGUI"
                || name.Name == "Sdk" || name.Name == "LitJson" || name.Name == "ICSharpCode.SharpZipLib";
            return own && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    public readonly StandInServer Server;
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "gamerun-" + Guid.NewGuid().ToString("N"));
    private readonly string m_strConfig;
    private string m_strDevice = "device";
    private PlayerContext m_context;
    private object m_session;
    private MethodInfo m_run;

    /// <summary>A server (unless withServer is false: nothing listens on its port) and the config
    /// that points the game at it.</summary>
    public GameRun(bool withServer = true, string language = "chs")
    {
        Directory.CreateDirectory(Folder);
        int port = FreePort();
        if (withServer)
        {
            Server = new StandInServer();
            Server.Start(port);
        }
        string url = "http://127.0.0.1:" + port + "/";
        m_strConfig = Path.Combine(Folder, "config.json");
        File.WriteAllText(m_strConfig, "{\"Passport\": \"" + url + "pp/\", \"Master\": \"" + url + "master/\", \"PlayGroundUrl\": \"" + url + "playground/\", \"PayCenter\": \"" + url + "pay/?uid={0}&nick={1}&lang={2}&host={3}\", \"Language\": \"" + language + "\"}");
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Starts the player (again, on the same device folder) with the given --set fields.</summary>
    public string Start(params string[] sets)
    {
        if (m_context != null)
            m_context.Unload();
        m_context = new PlayerContext();
        Type type = m_context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Player.dll")).GetType("PlayerSession");
        string[] args = new string[4 + 2 * sets.Length];
        args[0] = "--config"; args[1] = m_strConfig; args[2] = "--data"; args[3] = Device;
        for (int i = 0; i < sets.Length; i++)
        {
            args[4 + 2 * i] = "--set";
            args[5 + 2 * i] = sets[i];
        }
        m_session = Activator.CreateInstance(type, new object[] { args });
        m_run = type.GetMethod("Run");
        return (string)type.GetProperty("StartLog").GetValue(m_session);
    }

    /// <summary>Sets a static field of a stand-in inside the running player (what only a test may set).</summary>
    public void SetStatic(string assembly, string type, string field, object value)
    {
        foreach (Assembly loaded in m_context.Assemblies)
            if (loaded.GetName().Name == assembly)
                loaded.GetType(type).GetField(field).SetValue(null, value);
    }

    public string Run(params string[] commands)
    {
        string output = string.Empty;
        foreach (string command in commands)
            output += (string)m_run.Invoke(m_session, new object[] { command });
        return output;
    }

    public string ConfigText { get { return File.ReadAllText(m_strConfig); } }

    public bool Quit { get { return (bool)m_session.GetType().GetProperty("Quit").GetValue(m_session); } }

    public string Device { get { return Path.Combine(Folder, m_strDevice); } }

    /// <summary>The next Start runs on another device.</summary>
    public void UseDevice(string name)
    {
        m_strDevice = name;
    }

    public string Show()
    {
        return Run("show");
    }

    /// <summary>From the splash to the login screen.</summary>
    public string ToLogin(params string[] sets)
    {
        Start(sets);
        return Run("wait 2", "click Background");
    }

    /// <summary>A new player from the login screen to the nickname screen; its server-side user.</summary>
    public StandInServer.User ToNickname(params string[] sets)
    {
        ToLogin(sets);
        Run("click UDID", "click NextTime");
        StandInServer.User newest = null;
        foreach (StandInServer.User user in Server.Users.Values)
            if (newest == null || string.CompareOrdinal(user.Uid, newest.Uid) > 0)
                newest = user;
        return newest;
    }

    /// <summary>A new player all the way to the main menu, named so that no two players of a run
    /// draw the same random name.</summary>
    public StandInServer.User ToMain(params string[] sets)
    {
        StandInServer.User user = ToNickname(sets);
        Run("type Name 玩家" + Server.Users.Count, "click Start");
        return user;
    }

    /// <summary>From the main menu, wins chapter 1's stages in order on Auto, up to the boss's reward box.</summary>
    public void WinChapterOne()
    {
        Run("click Map", "click 00ChapterButton", "click White_Dialog", "click Level0");
        for (int stage = 1; stage < 4; stage++)
            Run("click Auto", "wait 60", "click OK", "wait 1.5", "click 0" + stage + "ChapterButton", "click Level0");
        Run("click Auto", "wait 60", "click OK", "wait 1.5");
    }

    public void Dispose()
    {
        if (Server != null)
            Server.Stop();
        if (m_context != null)
            m_context.Unload();
        try
        {
            Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
        }
    }
}
