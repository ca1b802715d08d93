using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The console start: registers the scene and prefab builders, loads the first scene and runs
    /// the frame loop, reading one command a line from standard input:
    /// frames N | press KEY [frames] | click PATH | text PATH (prints a shown text) |
    /// prefs KEY (prints a saved value) | type TEXT (into the focused input field) |
    /// show PATH (prints every text under an object) | drop (the connection is lost) | load SCENE (loads
    /// a scene on top, as the editor adds a dev scene) | send PATH METHOD (a message by name, as an
    /// inspector event) | enter PATH TEXT (an input field's text, ended with Enter) | gui (prints the
    /// labels drawn last frame) | said NAME (prints what a hero or NPC says) | heroes (prints the run's heroes) |
    /// quit ("#" starts a comment).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            string line;
            while (!Application.isQuitting && (line = Console.ReadLine()) != null)
            {
                int comment = line.IndexOf('#');
                string command = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
                if (command.Length == 0)
                    continue;
                if (!Run(command))
                    break;
                Console.WriteLine("[scene] " + SceneManager.GetActiveScene().name);
            }
            if (!Application.isQuitting)
                Application.Quit();
            Engine.Step();   // no frame runs any more: the quit goes out (OnApplicationQuit) if it has not yet
            Shutdown();
            Console.WriteLine("[start] quit");
            return 0;
        }

        /// <summary>What the player does once the game has quit: every object goes (OnDisable, OnDestroy), kept ones too,
        /// with no frame after (no Update runs on objects whose heroes or room are gone).</summary>
        public static void Shutdown()
        {
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t != null && t.parent == null)
                    UnityEngine.Object.DestroyImmediate(t.gameObject);
        }

        /// <summary>Runs one command; false for quit.</summary>
        public static bool Run(string command)
        {
            string[] words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "frames":
                    Engine.Step(int.Parse(rest));
                    return true;
                case "press":
                    string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[0], true);
                    Input.Press(key);
                    Engine.Step(parts.Length > 1 ? int.Parse(parts[1]) : 1);
                    Input.Release(key);
                    Engine.Step();
                    return true;
                case "click":
                    Click(rest);
                    Engine.Step();
                    return true;
                case "type":
                    OnlineCommands.Type(rest);
                    Engine.Step();
                    return true;
                case "drop":
                    OnlineCommands.Drop();
                    Engine.Step();
                    return true;
                case "show":
                    OnlineCommands.Show(rest);
                    return true;
                case "text":
                    GameObject shown = GameObject.Find(rest);
                    Console.WriteLine("[text] " + rest + " = " + (shown == null ? "(not shown)" : (shown.GetComponent<TMPro.TextMeshProUGUI>()?.text ?? shown.GetComponent<Text>()?.text)));
                    return true;
                case "said":
                    Stations.Said(rest);
                    return true;
                case "prefs":
                    Console.WriteLine("[prefs] " + rest + " = " + PlayerPrefs.GetString(rest, PlayerPrefs.GetInt(rest).ToString()));
                    return true;
                case "load":
                    SceneManager.LoadScene(rest, LoadSceneMode.Additive);
                    Engine.Step();
                    return true;
                case "send":
                    string[] sent = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    GameObject receiver = GameObject.Find(sent[0]);
                    if (receiver == null)
                        Console.WriteLine("[start] no object at " + sent[0]);
                    else
                        receiver.SendMessage(sent[1]);
                    Engine.Step();
                    return true;
                case "enter":
                    string[] typed = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    InputField field = GameObject.Find(typed[0])?.GetComponent<InputField>();
                    if (field == null)
                        Console.WriteLine("[start] no InputField at " + typed[0]);
                    else
                    {
                        field.text = typed.Length > 1 ? typed[1] : "";
                        field.onEndEdit.Invoke(field.text);
                    }
                    Engine.Step();
                    return true;
                case "gui":
                    foreach (string label in GUI.drawn)
                        Console.WriteLine("[gui] " + label);
                    return true;
                case "pad":
                    PadCommands.Press(rest);
                    return true;
                case "heroes":
                    OnlineCommands.Heroes();
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("[start] unknown command: " + command);
                    return true;
            }
        }

        static void Click(string path)
        {
            GameObject target = GameObject.Find(path);
            if (target == null)
                Console.WriteLine("[start] no object at " + path);
            else if (target.GetComponent<Button>() != null)
                target.GetComponent<Button>().onClick.Invoke();
            else if (target.GetComponent<Toggle>() != null)
                target.GetComponent<Toggle>().isOn = !target.GetComponent<Toggle>().isOn;
            else
                Console.WriteLine("[start] no Button or Toggle at " + path);
        }
    }
}
