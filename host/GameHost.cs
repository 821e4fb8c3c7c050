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
/// Does the engine's part: builds the persistent root, registers the scenes, loads "Arena", and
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
        Engine.RegisterScene("Arena", ArenaScene.Build);
        Engine.RegisterScene("LoadLatestCloudSave", () => new GameObject("LoadLatestCloudSave").AddComponent<LoadLatestCloudSave>());
        Engine.LoadScene("Arena");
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

    public string Execute(string line)
    {
        var output = new StringBuilder();
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : string.Empty;
        string rest = line.Trim().Length > command.Length ? line.Trim().Substring(command.Length).Trim() : string.Empty;
        int frames = FramesPerCommand;
        switch (command)
        {
            case "wait":
                Engine.Run(Number(words[1]));
                frames = 0;
                break;
            case "click":
                Engine.PressMouse(Number(words[1]), Number(words[2]));
                break;
            case "move":
                Engine.SetMousePosition(Number(words[1]), Number(words[2]));
                break;
            case "press":
            case "enter":
            case "exit":
            case "set":
                string name = command == "set" ? rest.Substring(0, rest.LastIndexOf(' ')) : rest;
                GameObject go = FindActive(name);
                string error = go == null ? "no active object: " + name : Act(command, go, words[words.Length - 1]);
                output.Append(error);
                break;
            case "show":
                Show(rest.Length > 0 ? FindActive(rest) : null, rest, output);
                frames = 0;
                break;
            case "clipboard":
                if (rest.Length > 0)
                {
                    Engine.Clipboard = rest;
                }
                else
                {
                    output.Append(Engine.Clipboard);
                }
                frames = 0;
                break;
            case "pause":
                Engine.SetPaused(true);
                frames = 0;
                break;
            case "resume":
                Engine.SetPaused(false);
                break;
            case "quit":
                Engine.SetPaused(true);
                HasQuit = true;
                frames = 0;
                break;
            case "":
                frames = 0;
                break;
            default:
                output.Append("unknown command: " + command);
                frames = 0;
                break;
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        for (; logLinesShown < Engine.LogLines.Count; logLinesShown++)
        {
            Line(output, "log: " + Engine.LogLines[logLinesShown].Split('\n')[0]);
        }
        return output.ToString();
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
    private static string Act(string command, GameObject go, string value)
    {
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
        if (command == "press")
        {
            Button button = go.GetComponent<Button>();
            if (button != null && button.interactable)
            {
                button.onClick.Invoke();
                return string.Empty;
            }
        }
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            if (command == "press" && behaviour is IPointerClickHandler)
            {
                ((IPointerClickHandler)behaviour).OnPointerClick(eventData);
                handled = true;
            }
            else if (command == "press" && behaviour is IPointerDownHandler)
            {
                ((IPointerDownHandler)behaviour).OnPointerDown(eventData);
                handled = true;
            }
            else if (command == "enter" && behaviour is IPointerEnterHandler)
            {
                ((IPointerEnterHandler)behaviour).OnPointerEnter(eventData);
                handled = true;
            }
            else if (command == "exit" && behaviour is IPointerExitHandler)
            {
                ((IPointerExitHandler)behaviour).OnPointerExit(eventData);
                handled = true;
            }
        }
        return handled ? string.Empty : "nothing to " + command + " on " + go.name;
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
    private static void Show(GameObject under, string name, StringBuilder output)
    {
        if (name.Length > 0 && under == null)
        {
            output.Append("no active object: " + name);
            return;
        }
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
