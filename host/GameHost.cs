using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using BelbeRia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the persistent root, registers the scenes, loads the first one, and
/// runs one command at a time, answering with what the screen would show. Time advances only by
/// the frames each command runs, so runs are repeatable.
/// </summary>
public class GameHost
{
    public const int FramesPerCommand = 2;

    private Dictionary<string, string> settings;
    private int logLinesShown;

    public bool HasQuit { get; private set; }

    public void Start(string prefsPath)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        settings = HostSettings.Read();
        Engine.Reset(prefsPath);
        // Unity seeds its generator at start; a fixed seed keeps runs repeatable.
        UnityEngine.Random.seed = 1;
        Engine.Build(BuildPersistentRoot);
        Engine.RegisterScene("LoadLatestCloudSave", () => new GameObject("LoadLatestCloudSave").AddComponent<LoadLatestCloudSave>());
        Engine.RegisterScene("Arena", ArenaScene.Build);
        // The game's first scene signs in and then loads Arena; every command begins in Arena.
        Engine.LoadScene("LoadLatestCloudSave");
        while (Engine.LoadedSceneName != "Arena")
        {
            Engine.Frame();
        }
        Engine.Frame();
        logLinesShown = Engine.LogLines.Count;
    }

    private void BuildPersistentRoot()
    {
        var root = new GameObject("Persistent");
        var browserManager = Child(root, "BrowserManager").AddComponent<BrowserManager>();
        Child(root, "BrandManager").AddComponent<BrandManager>().browserManager = browserManager;

        GameObject services = Child(root, "TG_Services");
        var encryption = services.AddComponent<Encryption>();
        encryption.k = settings["encryptionKey"];
        encryption.iv = int.Parse(settings["encryptionIV"]);
        encryption.keySize = int.Parse(settings["encryptionKeySize"]);
        encryption.cipherMode = Enum.Parse<CipherMode>(settings["cipherMode"]);
        encryption.paddingMode = Enum.Parse<PaddingMode>(settings["paddingMode"]);
        var tgServices = services.AddComponent<TG_Services>();
        tgServices.webServiceUrl = settings["webServiceUrl"];
        tgServices.gameId = int.Parse(settings["gameId"]);

        GameObject profile = Child(root, "ProfileManager");
        profile.AddComponent<ProfileManager>().webServices = new BaseWebService[] { profile.AddComponent<TG_WebService>() };
        Child(root, "AdColonyHelper").AddComponent<AdColonyHelper>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Runs one command line and returns what it shows, followed by any new log lines.
    /// </summary>
    public string Execute(string line)
    {
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var output = new StringBuilder();
        try
        {
            output.Append(Run(command, rest, args));
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
        {
            output.Append("usage: wait S | click X Y | move X Y | press/enter/exit NAME | set NAME VALUE | show [NAME] | clipboard [TEXT] | pause | resume | quit");
        }
        for (; logLinesShown < Engine.LogLines.Count; logLinesShown++)
        {
            Line(output, "log: " + Engine.LogLines[logLinesShown].Split('\n')[0]);
        }
        return output.ToString();
    }

    private string Run(string command, string rest, string[] args)
    {
        switch (command)
        {
            case "wait":
                Engine.Run(Number(args[0]));
                return string.Empty;
            case "click":
                // A real mouse arrives before it presses: one frame at the spot first, so what
                // hovering there does (collecting coins) happens before the shot.
                Engine.SetMousePosition(Number(args[0]), Number(args[1]));
                Engine.Frame();
                Engine.PressMouse(Number(args[0]), Number(args[1]));
                return Frames(string.Empty);
            case "move":
                Engine.SetMousePosition(Number(args[0]), Number(args[1]));
                return Frames(string.Empty);
            case "press":
            case "enter":
            case "exit":
                return Frames(Act(command, rest, null));
            case "set":
                int last = rest.LastIndexOf(' ');
                return Frames(Act(command, rest.Substring(0, last), rest.Substring(last + 1)));
            case "show":
                return Show(rest);
            case "clipboard":
                if (rest.Length == 0)
                {
                    return Engine.Clipboard;
                }
                Engine.Clipboard = rest;
                return string.Empty;
            case "pause":
                Engine.SetPaused(true);
                return string.Empty;
            case "resume":
                Engine.SetPaused(false);
                return Frames(string.Empty);
            case "quit":
                Engine.SetPaused(true);
                // Frames until the requests the pause started are answered (bounded: a dead
                // service cannot hang the exit), so the cloud save's answer is stored.
                for (int i = 0; i < 30 && Engine.RequestsPending; i++)
                {
                    Engine.Frame();
                }
                HasQuit = true;
                return string.Empty;
            case "":
                return string.Empty;
            default:
                return "unknown command: " + command;
        }
    }

    /// <summary>
    /// A command's effect shows after a frame or two; only wait runs more.
    /// </summary>
    private static string Frames(string result)
    {
        for (int i = 0; i < FramesPerCommand; i++)
        {
            Engine.Frame();
        }
        return result;
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static void Line(StringBuilder output, string text)
    {
        output.Append(output.Length > 0 ? "\n" : string.Empty).Append(text);
    }

    /// <summary>
    /// press: the Button's onClick when interactable, else the pointer click/down handlers.
    /// enter/exit: the pointer enter/exit handlers. set: a Slider's value.
    /// </summary>
    private static string Act(string command, string name, string value)
    {
        GameObject go = FindActive(name);
        if (go == null)
        {
            return "no active object: " + name;
        }
        var eventData = new PointerEventData();
        bool handled = false;
        if (command == "set")
        {
            Slider slider = go.GetComponent<Slider>();
            if (slider == null)
            {
                return "not a slider: " + go.name;
            }
            slider.value = Number(value);
            return string.Empty;
        }
        Button button = go.GetComponent<Button>();
        if (command == "press" && button != null && button.interactable)
        {
            button.onClick.Invoke();
            return string.Empty;
        }
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            if (command == "press" && behaviour is IPointerClickHandler click)
            {
                click.OnPointerClick(eventData);
            }
            else if (command == "press" && behaviour is IPointerDownHandler down)
            {
                down.OnPointerDown(eventData);
            }
            else if (command == "enter" && behaviour is IPointerEnterHandler enter)
            {
                enter.OnPointerEnter(eventData);
            }
            else if (command == "exit" && behaviour is IPointerExitHandler exit)
            {
                exit.OnPointerExit(eventData);
            }
            else
            {
                continue;
            }
            handled = true;
        }
        if (handled)
        {
            return string.Empty;
        }
        return button != null && command == "press" ? "not interactable: " + go.name : "nothing to " + command + " on " + go.name;
    }

    /// <summary>
    /// The active object whose name, path or end of path is NAME; NAME#k picks the k-th of several.
    /// </summary>
    public static GameObject FindActive(string name)
    {
        int wanted = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out wanted))
        {
            name = name.Substring(0, hash);
        }
        else
        {
            wanted = 1;
        }
        int count = 0;
        foreach (GameObject go in Engine.GetAllObjects())
        {
            string path = Engine.GetPath(go);
            if (go.activeInHierarchy && (go.name == name || path == name || path.EndsWith("/" + name)) && ++count == wanted)
            {
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// Every active, enabled Text as "path: text" and every live enemy with its screen position
    /// and HP, under the named object when one is given. Paths shared by several objects get #k.
    /// </summary>
    private static string Show(string name)
    {
        GameObject under = name.Length > 0 ? FindActive(name) : null;
        if (name.Length > 0 && under == null)
        {
            return "no active object: " + name;
        }
        var output = new StringBuilder();
        var seen = new Dictionary<string, int>();
        foreach (GameObject go in Engine.GetAllObjects())
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            string path = Engine.GetPath(go);
            int n;
            seen.TryGetValue(path, out n);
            seen[path] = ++n;
            if (n > 1)
            {
                path += "#" + n;
            }
            if ((under != null && !IsUnder(go.transform, under.transform)) || !CanvasShown(go.transform))
            {
                continue;
            }
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                Line(output, path + ": " + text.text.Replace("\n", "\\n"));
            }
            BoxEnemy enemy = go.GetComponent<BoxEnemy>();
            if (enemy != null && enemy.IsAlive())
            {
                Vector3 screen = Camera.main.WorldToScreenPoint(go.transform.position);
                Line(output, string.Format(CultureInfo.InvariantCulture, "enemy {0} at {1} {2} HP {3}", path,
                    Math.Round(screen.x), Math.Round(screen.y), enemy.GetHP()));
            }
        }
        return output.ToString();
    }

    private static bool IsUnder(Transform t, Transform root)
    {
        for (; t != null; t = t.parent)
        {
            if (t == root)
            {
                return true;
            }
        }
        return false;
    }

    private static bool CanvasShown(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
            {
                return false;
            }
        }
        return true;
    }
}
