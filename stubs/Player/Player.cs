// Stand-in for the Unity player: builds the scenes, hands the device config to the game, runs the
// frames and takes typed commands (show, click, type, key, wait, send, open, quit), printing the
// screen and what was logged. PlayerSession is the same loop for tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public class PlayerSession
{
    private static readonly string[] s_szScenes = { "logo", "login", "update", "main" };
    private static readonly string[] s_szViews = { "GUI/Logo/LogoScene", "GUI/LoginRegister/LoginRegisterUI", "GUI/Update/UpdateUI", "GUI/MainInterface/MainInterface" };

    private StringWriter m_log = new StringWriter();
    private List<string[]> m_listSets = new List<string[]>();

    public bool Quit { get { return Engine.Quit; } }

    /// <summary>What the game logged while it started.</summary>
    public string StartLog { get; private set; }

    /// <summary>Arguments as on the command line: --config FILE, --data DIR, --set Object.field=value.</summary>
    public PlayerSession(string[] args)
    {
        string config = null;
        string data = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--config") config = args[++i];
            else if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--set") m_listSets.Add(args[++i].Split(new char[] { '.', '=' }, 3));
        }
        if (config == null)
            throw new ArgumentException("--config FILE is required: it points the game at its servers");
        Engine.Reset();
        Application.persistentDataPath = Path.GetFullPath(data);
        Debug.Output = m_log;
        Engine.SceneBuilder = BuildScene;
        Engine.LoadSceneNow(s_szScenes[0]);
        GameObject.Find("GameClient").SendMessage("readFileCallback", File.ReadAllText(config));
        RunUntilIdle();
        StartLog = TakeLog();
    }

    /// <summary>
    /// Each scene is built in code from a root, a camera and one prefab loaded from Resources;
    /// Unity's player loads the scene's saved objects instead.
    /// </summary>
    private int BuildScene(string name)
    {
        int index = Array.IndexOf(s_szScenes, name);
        GameObject root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        GameObject camera = new GameObject("Camera");
        camera.transform.parent = root.transform;
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        GameObject prefab = Resources.Load(s_szViews[index]) as GameObject;
        GameObject layer = UnityEngine.Object.Instantiate(prefab) as GameObject;
        layer.name = prefab.name;
        layer.transform.parent = camera.transform;
        if (index == 0)
        {
            GameObject client = new GameObject("GameClient");
            client.SetActive(false);
            client.AddComponent<GameClient>();
            foreach (string[] set in m_listSets)
                if (set[0] == client.name)
                    SetField(client, set[1], set[2]);
            client.SetActive(true);
        }
        return index;
    }

    /// <summary>What the inspector does: a serialized field gets its value before Awake.</summary>
    private static void SetField(GameObject go, string field, string value)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            // Any instance field matches, public or private; Unity's inspector sets only public
            // fields and those marked SerializeField.
            FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f == null)
                continue;
            Type t = f.FieldType;
            f.SetValue(c, t.IsEnum ? Enum.Parse(t, value) : Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture));
            return;
        }
        throw new ArgumentException(go.name + " has no field " + field);
    }

    /// <summary>Runs frames until no request is in flight and nothing is due within a second; while a
    /// request is out, frames keep real time as a device's do.</summary>
    private void RunUntilIdle()
    {
        float start = Time.realtimeSinceStartup;
        int frames = 0;
        while ((frames < 2 || Engine.Busy) && Time.realtimeSinceStartup - start < 120 && !Engine.Quit)
        {
            Engine.Frame();
            frames++;
            if (Engine.Requesting)
                Thread.Sleep((int)(Engine.FrameTime * 1000));
        }
    }

    private void RunFor(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end && !Engine.Quit)
            Engine.Frame();
    }

    private string TakeLog()
    {
        string text = m_log.ToString();
        m_log.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>Runs one command and returns what it printed and what the game logged.</summary>
    public string Run(string line)
    {
        string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string output = string.Empty;
        if (words.Length == 0)
            return output;
        switch (words[0])
        {
            case "show":
                return Screen();
            case "click":
                GameObject target = FindReachable(words[1]);
                Engine.PressKey(KeyCode.Mouse0);
                if (target == null || !UICamera.Click(target))
                    output = "cannot click " + words[1] + "\n";
                break;
            case "type":
                GameObject field = Find(words[1]).Find(go => go.GetComponent<UIInput>() != null);
                if (field == null)
                    return "no input " + words[1] + "\n";
                if (UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<UIInput>() != null)
                    UICamera.selectedObject.GetComponent<UIInput>().selected = false;
                UICamera.selectedObject = field;
                field.GetComponent<UIInput>().selected = true;
                field.GetComponent<UIInput>().text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "key":
                if (words.Length < 2 || words[1] != "escape")
                    return "unknown key\n";
                Engine.PressKey(KeyCode.Escape);
                break;
            case "wait":
                RunFor(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "send":
                GameObject receiver = GameObject.Find(words[1]);
                if (receiver == null)
                    return "no object " + words[1] + "\n";
                string[] call = (words.Length > 2 ? words[2] : string.Empty).Split(new char[] { ' ' }, 2);
                receiver.SendMessage(call[0], call.Length > 1 ? call[1] : null);
                break;
            case "open":
                UISystem.Instance.CreateLayer(words[1]);
                break;
            case "quit":
                Engine.Quit = true;
                return TakeLog();
            default:
                return "unknown command " + words[0] + "\n";
        }
        RunUntilIdle();
        return output + TakeLog();
    }

    private static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
            path = t.name + "/" + path;
        return path;
    }

    private static List<GameObject> Find(string name)
    {
        List<GameObject> found = Engine.SceneObjects().FindAll(go => go.activeInHierarchy && (go.name == name || PathOf(go).EndsWith("/" + name)));
        found.Sort((a, b) => UICamera.Depth(a).CompareTo(UICamera.Depth(b)));
        return found;
    }

    private static GameObject FindReachable(string name)
    {
        List<GameObject> found = Find(name);
        GameObject reachable = found.Find(go => UICamera.IsReachable(go));
        return reachable != null ? reachable : (found.Count > 0 ? found[0] : null);
    }

    /// <summary>The visible layers and boxes, nearest first, with their texts and what a click reaches (*).</summary>
    private string Screen()
    {
        StringBuilder sb = new StringBuilder();
        GameObject camera = GameObject.Find("UI Root/Camera");
        List<Transform> layers = new List<Transform>();
        for (int i = 0; camera != null && i < camera.transform.childCount; i++)
            layers.Add(camera.transform.GetChild(i));
        layers.Sort((a, b) => a.localPosition.z.CompareTo(b.localPosition.z));
        foreach (Transform layer in layers)
        {
            if (!layer.gameObject.activeInHierarchy || layer.localPosition.z >= 10000)
                continue;
            UIPanel panel = layer.GetComponent<UIPanel>();
            if (panel != null && panel.alpha <= 0)
                continue;
            sb.AppendLine("== " + layer.name + " (z " + layer.localPosition.z + ")");
            Describe(layer, sb);
        }
        foreach (AudioSource source in (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
            if (source.isPlaying)
                sb.AppendLine("BGM: " + source.clip.name + " (volume " + source.volume + ")");
        return sb.ToString();
    }

    private static void Describe(Transform t, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy || t.localPosition.z >= 10000)
            return;
        UIInput input = t.GetComponent<UIInput>();
        UILabel label = t.GetComponent<UILabel>();
        bool inputLabel = t.parent != null && t.parent.GetComponent<UIInput>() != null && t.parent.GetComponent<UIInput>().label == label;
        if (input != null)
            sb.AppendLine("  " + t.name + " [input]: " + input.text);
        else if (label != null && !inputLabel && !string.IsNullOrEmpty(label.text))
            sb.AppendLine("  " + t.name + ": " + label.text.Replace("\n", " | "));
        if (UICamera.IsReachable(t.gameObject))
            sb.AppendLine("  * " + t.name);
        for (int i = 0; i < t.childCount; i++)
            Describe(t.GetChild(i), sb);
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--script")
                script = args[i + 1];
        PlayerSession player;
        try
        {
            player = new PlayerSession(args);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine("usage: Player --config FILE [--data DIR] [--set Object.field=value] [--script FILE]");
            return 2;
        }
        Console.Write(player.StartLog);
        Console.Write(player.Run("show"));
        TextReader input = script != null ? new StringReader(File.ReadAllText(script)) : Console.In;
        string line;
        while (!player.Quit && (line = input.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            Console.Write(player.Run(line));
        }
        return 0;
    }
}
