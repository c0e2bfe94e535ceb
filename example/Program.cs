// The start: `dotnet run --project example -- DATA_DIR` keeps the PlayerPrefs and the worlds in DATA_DIR
// and runs the game on one command a line from standard input (see Usage).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TelsaVel;
using CodeStage.AntiCheat.ObscuredTypes;

public static class Program
{
    /// <summary>
    /// Any first word that matches no case in Run gets this text back, so an unknown or misspelled
    /// command answers with the list of commands.
    /// </summary>
    const string Usage = "commands: frames N | wait SECONDS | hold KEY FRAMES | mouse DX DY | press PATH | call Type.Method [ARG] | "
        + "type PATH TEXT | slide PATH VALUE | notify KEY=VALUE... | pause | resume | show | block X Y Z | quit";

    /// <summary>
    /// Numbers are parsed and printed with the invariant culture, so "0.5" means one half and
    /// output uses a dot whatever the machine's locale is.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // The argument types a UI element's event can hand to the method wired to it.
    static readonly Type[] Wireable = { typeof(int), typeof(float), typeof(bool), typeof(string) };

    /// <summary>
    /// Scenes are registered before Host.Start, so the builders are in place when the host loads a
    /// scene. Lines are then read until the game quits or standard input ends. Blank lines are
    /// skipped, and the rest are trimmed before Run sees them.
    /// </summary>
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.Start(args.Length > 0 ? args[0] : "./data");
        string line;
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            try
            {
                Console.WriteLine(Run(line.Trim()));
            }
            catch (Exception e)
            {
                // Commands that go through MethodInfo.Invoke have the game's exception wrapped in
                // a TargetInvocationException, so the inner exception is reported when there is
                // one, giving the game's own error type and message.
                Exception error = e.InnerException ?? e;
                Console.WriteLine("error: " + error.GetType().Name + ": " + error.Message);
            }
        }
        // When input ends before a quit command, the host is quit here, so both ways of ending
        // pass through Host.Quit.
        if (!Host.HasQuit)
        {
            Host.Quit();
        }
    }

    /// <summary>
    /// Runs one command and tells what it did.
    /// </summary>
    public static string Run(string line)
    {
        // w holds every word. three splits off only the first two words, so rest keeps the
        // remaining text whole, spaces included. For example, "type Canvas/X hello world" gives
        // rest = "hello world", which only the type command uses.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string[] three = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string rest = three.Length > 2 ? three[2] : "";
        switch (w[0])
        {
            case "frames":
                return Frames(int.Parse(w[1]));
            case "wait":
                // Seconds become frames at 0.02 seconds each, rounded to the nearest whole frame:
                // wait 1.5 gives 1.5 / 0.02 = 75 frames.
                return Frames(Mathf.RoundToInt(float.Parse(w[1], Inv) / 0.02f));
            case "hold":
                // The key name is matched case-insensitively against KeyCode. The key stays down
                // for the given number of frames and is then released. One more frame runs with
                // the key up, and that frame's report is returned.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                Host.SetKey(key, true);
                Frames(int.Parse(w[2]));
                Host.SetKey(key, false);
                return "held " + key + ", " + Frames(1);
            case "mouse":
                Host.SetMouse(float.Parse(w[1], Inv), float.Parse(w[2], Inv));
                return "mouse moved, " + Frames(1);
            case "press":
                return Press(w[1]);
            case "call":
                return Call(w);
            case "type":
                // A path whose object has no InputField throws here, and Main prints it as an
                // error. The same holds for Slider in the slide command.
                Find(w[1]).GetComponent<InputField>().text = rest;
                return w[1] + " = \"" + rest + "\"";
            case "slide":
                Find(w[1]).GetComponent<Slider>().value = float.Parse(w[2], Inv);
                return w[1] + " = " + w[2];
            case "notify":
                Dictionary<string, string> data = new Dictionary<string, string>();
                for (int i = 1; i < w.Length; i++)
                {
                    // Each pair splits at its first '=' only, so a value may itself contain '='. A
                    // word without '=' gets an empty value, and when a key repeats, the last value
                    // wins.
                    string[] pair = w[i].Split('=', 2);
                    data[pair[0]] = pair.Length > 1 ? pair[1] : "";
                }
                UTNotifications.Manager.Instance.DeliverPush(data);
                return "notification delivered";
            case "pause":
            case "resume":
                // The reply adds "d" to the command word, giving "paused" or "resumed".
                Host.Pause(w[0] == "pause");
                return w[0] + "d";
            case "show":
                return Show();
            case "block":
                VoxelInfo info = Engine.PositionToVoxelInfo(new Vector3(float.Parse(w[1], Inv), float.Parse(w[2], Inv), float.Parse(w[3], Inv)));
                // PositionToVoxelInfo returns null where no chunk is loaded, and that case is
                // reported instead of being read.
                return info == null ? "no chunk loaded there" : "block " + info.GetVoxel().data + " dir " + info.GetVoxel().dir;
            case "quit":
                Host.Quit();
                return "quit";
        }
        return Usage;
    }

    static string Frames(int count)
    {
        // The report counts frames from Time.frameCount before and after instead of echoing count,
        // so it shows how many frames actually ran.
        int start = Time.frameCount;
        Host.Frames(count);
        return "ran " + (Time.frameCount - start) + " frames, time " + Time.time.ToString("0.00", Inv) + (Host.HasQuit ? ", the game has quit" : "");
    }

    /// <summary>
    /// Taps the button at a scene path, as a finger does: a hidden or disabled button does nothing.
    /// </summary>
    static string Press(string path)
    {
        // Checks run in order: no Button, then not active in the hierarchy, then not interactable.
        // Only a button that passes all three has its onClick listeners invoked.
        Button button = Find(path).GetComponent<Button>();
        if (button == null)
        {
            return "refused: " + path + " is not a button";
        }
        if (!button.gameObject.activeInHierarchy)
        {
            return "refused: " + path + " is not shown";
        }
        if (!button.interactable)
        {
            return "refused: " + path + " is not interactable";
        }
        button.onClick.Invoke();
        return "pressed " + path;
    }

    /// <summary>
    /// Calls a public method of the scene's component of a type of the game's own code, as the UI
    /// element wired to it would: with no argument or one int, float, bool or string.
    /// </summary>
    static string Call(string[] w)
    {
        // The split is at the last dot, so a namespaced type such as
        // "TelsaVel.UI_Controller.ChooseBlock" keeps its full type name.
        int dot = w[1].LastIndexOf('.');
        Type type = FindType(w[1].Substring(0, dot));
        string name = w[1].Substring(dot + 1);
        MethodInfo method = null;
        foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
        {
            ParameterInfo[] p = m.GetParameters();
            // Only methods declared in the game's assembly match, which leaves out the public
            // methods inherited from Unity's Component classes. The parameter count must equal the
            // number of extra words, and a single parameter must be int, float, bool or string.
            // When several overloads match, the last one listed wins.
            if (m.Name == name && m.DeclaringType.Assembly == type.Assembly && p.Length == w.Length - 2
                && (p.Length == 0 || (p.Length == 1 && Array.IndexOf(Wireable, p[0].ParameterType) >= 0)))
            {
                method = m;
            }
        }
        if (method == null)
        {
            return "no method " + w[1] + " with " + (w.Length - 2) + " arguments that a UI element can call";
        }
        // When several objects of the type exist, the first one FindObjectsOfType returns receives
        // the call.
        UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(type);
        if (found.Length == 0)
        {
            return "no " + type.Name + " in the scene";
        }
        // The text argument is converted to the parameter's type with the invariant culture. For
        // example, "0.5" becomes a float, and "True" becomes a bool.
        object[] args = w.Length > 2 ? new object[] { System.Convert.ChangeType(w[2], method.GetParameters()[0].ParameterType, Inv) } : new object[0];
        object result = method.Invoke(found[0], args);
        return "called " + w[1] + (method.ReturnType == typeof(void) ? "" : " -> " + result);
    }

    /// <summary>
    /// A component type of the game's own code.
    /// </summary>
    static Type FindType(string name)
    {
        // Types are searched in the assembly that holds UI_Controller. Either the full or the
        // short name matches, and the first matching Component type in GetTypes order is returned.
        foreach (Type t in typeof(UI_Controller).Assembly.GetTypes())
        {
            if ((t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t))
            {
                return t;
            }
        }
        throw new ArgumentException("no component type " + name + " in the game");
    }

    /// <summary>
    /// The object at a scene path "Root/Child/...", inactive ones included.
    /// </summary>
    static Transform Find(string path)
    {
        // The path splits at its first '/'. Every root whose name equals the first part is tried
        // in turn, and the rest is resolved with Transform.Find from that root. The first root
        // where it resolves wins.
        string[] parts = path.Split('/', 2);
        foreach (GameObject root in Host.Roots())
        {
            if (root.name == parts[0])
            {
                Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                if (t != null)
                {
                    return t;
                }
            }
        }
        throw new ArgumentException("no object " + path);
    }

    /// <summary>
    /// What the screen shows: the player, the held and looked-at blocks, the UI, creatures, coins.
    /// </summary>
    static string Show()
    {
        StringBuilder sb = new StringBuilder();
        PlayerController player = Global.playerController;
        if (player != null)
        {
            // bSwim and ladderCount are non-public fields of PlayerController, so they are read
            // through reflection by name.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The camera angles shown are those of whichever camera the current camera mode uses;
            // any mode other than ThirdPerson reports the first-person camera.
            GameObject cam = player.cameraMode == PlayerController.CameraMode.ThirdPerson ? player.thirdPerson.camera : player.firstPerson.camera;
            sb.AppendLine("player at " + Vec(player.transform.position) + " turned " + Vec(player.transform.eulerAngles)
                + ", camera " + player.cameraMode + " turned " + Vec(cam.transform.localEulerAngles) + ", " + player.currentCondition + (player.bCanFly ? ", flying" : "")
                + ", swimming " + typeof(PlayerController).GetField("bSwim", flags).GetValue(player)
                + ", ladder " + typeof(PlayerController).GetField("ladderCount", flags).GetValue(player));
            VoxelInfo look = player.cameraEventsSender.CurrentVoxelInfo;
            sb.AppendLine("held block " + Inventory.HeldBlock + ", looking at "
                + (look == null ? "nothing" : "block " + look.GetVoxel().data + " at " + Vec(look.chunk.VoxelIndexToPosition(look.index))));
        }
        if (Global.uiController != null)
        {
            sb.Append("ui:");
            // Only direct children of the UI controller that are themselves active are listed.
            // Texts then adds each label or input text inside them.
            foreach (Transform panel in Global.uiController.transform)
            {
                if (panel.gameObject.activeSelf)
                {
                    sb.Append(" [" + panel.name);
                    Texts(panel, "", sb);
                    sb.Append("]");
                }
            }
            sb.AppendLine();
        }
        foreach (Character_AI creature in UnityEngine.Object.FindObjectsOfType<Character_AI>())
        {
            sb.AppendLine("creature " + creature.GetType().Name + " at " + Vec(creature.transform.position));
        }
        // The coin count is read from ObscuredPrefs under "Coins", with 0 when the key is missing.
        sb.Append("coins " + ObscuredPrefs.GetInt("Coins", 0));
        return sb.ToString();
    }

    static void Texts(Transform t, string path, StringBuilder sb)
    {
        Text text = t.GetComponent<Text>();
        InputField input = t.GetComponent<InputField>();
        if (text != null || input != null)
        {
            // Each text appears with its path relative to the panel, or bare for the panel itself.
            // Newlines are escaped so the whole UI stays on one line of the report.
            sb.Append((path.Length == 0 ? "" : " " + path) + ": \"" + (text != null ? text.text : input.text).Replace("\n", "\\n") + "\"");
        }
        foreach (Transform child in t)
        {
            if (child.gameObject.activeSelf)
            {
                // The recursion descends only into children that are active themselves, so
                // everything under an inactive child is left out.
                Texts(child, path.Length == 0 ? child.name : path + "/" + child.name, sb);
            }
        }
    }

    static string Vec(Vector3 v)
    {
        // Each component is printed with at most two decimals, in the invariant culture.
        return string.Format(Inv, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
    }
}
