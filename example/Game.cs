/*
 * Unity's part at run time: loads the garage, then takes the player's input as commands, one a
 * line, runs each and a frame (or n frames for "step n"), and tells what the command changed
 * (texts, panels shown or hidden, PlayerPrefs, what the stand-ins report) or asked for.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a headless session: Start must run once before any Run, and both answer with the lines
/// that changed since just before the call, followed by the engine's collected events.
/// </summary>
public static class Game
{
    public static string Start(string saveFolder)
    {
        // Invariant culture keeps number texts and float parsing independent of the machine's
        // locale, and it also fixes the order of the culture-aware name sort used when scenes
        // build car parts.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        // Walks up from the binary's folder until one holds src/Resources; that src becomes
        // dataPath, where scene building reads the parts folders.
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "src", "Resources"))) dir = Path.GetDirectoryName(dir);
        Application.dataPath = Path.Combine(dir, "src");
        Application.persistentDataPath = Path.GetFullPath(saveFolder);
        Application.platform = RuntimePlatform.WindowsPlayer;
        Directory.CreateDirectory(saveFolder);
        // Engine.Reset has just emptied the prefs, so the saved ones load after it and before the
        // first scene, whose scripts then see them.
        PlayerPrefs.Load();
        Scenes.Register();
        var before = Snapshot();
        Engine.Load("menu");
        // One frame runs the Start methods, so the first report already shows the texts they set.
        Engine.Frame();
        return Report(before, new List<string>());
    }

    public static string Run(string line)
    {
        List<string> before = Snapshot(), output = new List<string>();
        // Splits into at most four words, and the fourth keeps the rest of the line, so "click
        // PlayerName SetName Max Power" passes "Max Power" as the argument.
        string[] w = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try
        {
            // The text after the command word, for names with spaces such as "show Main Camera".
            // An empty line leaves w empty, and w[0] then throws an IndexOutOfRangeException that
            // the catch returns.
            string rest = line.Trim()[w[0].Length..].Trim();
            switch (w[0])
            {
                case "click": Click(Find(w[1]), w[2], w.Length > 3 ? w[3] : null); break;
                // "step 5" runs five frames and reports once; "step 0" runs none.
                case "step": frames = w.Length > 1 ? int.Parse(w[1]) : 1; break;
                case "key": Input.Press(Enum.Parse<KeyCode>(w[1])); break;
                case "keyup": Input.Release(Enum.Parse<KeyCode>(w[1])); break;
                case "tilt": Input.acceleration = new Vector3(Number(w[1]), 0, 0); break;
                case "mouse": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0); break;
                case "tap": Input.Tap(); break;
                case "scroll": Input.Scroll(Number(w[1])); break;
                case "platform": Application.platform = Enum.Parse<RuntimePlatform>(w[1]); break;
                case "touch":
                    // Send skips behaviours without OnTriggerEnter, so only those with it react.
                    foreach (MonoBehaviour b in Find(rest).GetComponents<MonoBehaviour>())
                        Engine.Send(b, "OnTriggerEnter", Player().GetComponent<BoxCollider>());
                    break;
                case "crash":
                    GameObject car = Player();
                    var hit = new Collision { contacts = new[] { new ContactPoint { point = car.transform.position + car.transform.forward * 2 } } };
                    foreach (MonoBehaviour b in car.GetComponents<MonoBehaviour>()) Engine.Send(b, "OnCollisionEnter", hit);
                    break;
                case "slide":
                    // x and z are sideways and forward speeds in the car's own frame, turned into
                    // world space by its rotation.
                    Player().GetComponent<Rigidbody>().velocity = Player().transform.rotation * new Vector3(Number(w[1]), 0, Number(w[2]));
                    break;
                case "join": output.Add(PhotonNetwork.Join(w[1]) != null ? w[1] + " joined the room" : "not in a room"); break;
                case "full": PhotonNetwork.full = true; output.Add("the server is full"); break;
                case "show": output.AddRange(Show(Find(rest))); break;
                case "inspect": output.AddRange(Inspect(Find(rest))); break;
                case "prefs": output.AddRange(PlayerPrefs.All.Select(p => p.Key + " = " + Format(p.Value))); break;
                default: throw new ArgumentException("unknown command " + w[0]);
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            return e.Message;
        }
        for (int i = 0; i < frames && !Engine.quit; i++) Engine.Frame();
        return Report(before, output);
    }

    static string Report(List<string> before, List<string> output)
    {
        // Multiset difference: each new snapshot line cancels one equal earlier line, and only
        // uncancelled lines are reported. With "A: 1" twice before and three times after, one "A:
        // 1" is reported; a vanished line is not reported.
        var old = before.GroupBy(l => l).ToDictionary(g => g.Key, g => g.Count());
        foreach (string l in Snapshot())
            if (old.TryGetValue(l, out int n) && n > 0) old[l] = n - 1;
            else output.Add(l);
        output.AddRange(Engine.Events);
        Engine.Events.Clear();
        return string.Join("\n", output);
    }

    /// <summary>The texts of the active objects, the panels' states and the PlayerPrefs.</summary>
    static List<string> Snapshot()
    {
        var lines = new List<string>();
        foreach (GameObject o in Engine.Objects)
        {
            // Texts count only on active objects, but each direct child of a Canvas gets a
            // shown/hidden line whatever its state, so opening or closing a panel appears as a
            // change.
            if (o.activeInHierarchy && Text(o) is string text) lines.Add(PathOf(o) + ": " + text);
            if (o.transform.parent?.GetComponent<Canvas>() != null) lines.Add(PathOf(o) + (o.activeSelf ? " shown" : " hidden"));
        }
        lines.AddRange(PlayerPrefs.All.Select(p => "prefs " + p.Key + " = " + Format(p.Value)));
        return lines;
    }

    /// <summary>
    /// Newlines are escaped so each text stays on one report line.
    /// </summary>
    static string Text(GameObject o) =>
        (o.GetComponent<Text>()?.text ?? o.GetComponent<TextMesh>()?.text ?? o.GetComponent<InputField>()?.text)?.Replace("\n", "\\n");

    static string PathOf(GameObject o) => o.transform.parent == null ? o.name : PathOf(o.transform.parent.gameObject) + "/" + o.name;

    /// <summary>The object of that name, path or path end ("CarsMenu/price"), the active first; "name#2" is the second.</summary>
    public static GameObject Find(string name)
    {
        string[] n = name.Split('#');
        // OrderBy is stable, so active matches come first and otherwise keep Engine.Objects order.
        // "#0" or too high a count gives "no object"; a non-number after # gives a
        // FormatException.
        return Engine.Objects.Where(o => o.name == n[0] || PathOf(o) == n[0] || PathOf(o).EndsWith("/" + n[0])).OrderBy(o => !o.activeInHierarchy)
            .ElementAtOrDefault(n.Length > 1 ? int.Parse(n[1]) - 1 : 0) ?? throw new ArgumentException("no object " + name);
    }

    static GameObject Player() => GameObject.FindGameObjectWithTag("Player") ?? throw new ArgumentException("no Player car");

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Click(GameObject o, string method, string arg)
    {
        foreach (MonoBehaviour b in o.GetComponents<MonoBehaviour>())
        {
            // The first behaviour with a public instance method of that name takes the click;
            // later behaviours are not tried.
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (m == null) continue;
            Type[] p = m.GetParameters().Select(x => x.ParameterType).ToArray();
            if (p.Length > 0 && arg == null) throw new ArgumentException(method + " takes a " + p[0].Name);
            // The one argument is converted to each parameter's type, so a two-parameter method
            // gets the same value twice; a parameterless one ignores it.
            Engine.Send(b, method, p.Select(t => Convert.ChangeType(arg, t, CultureInfo.InvariantCulture)).ToArray());
            return;
        }
        throw new ArgumentException(o.name + " has no method " + method);
    }

    static IEnumerable<string> Show(GameObject o) =>
        new[] { PathOf(o) + (o.activeInHierarchy ? " is active" : " is inactive") }.Concat(
            Engine.Tree(o).Where(x => Text(x) != null).Select(x => PathOf(x) + (x.activeInHierarchy ? "" : " (hidden)") + ": " + Text(x)));

    static IEnumerable<string> Inspect(GameObject o) =>
        new[] { PathOf(o) + " at " + o.transform.position + " turned " + o.transform.eulerAngles + (o.activeInHierarchy ? "" : " (inactive)") }.Concat(
            o.GetComponents<Component>().Where(c => !(c is Transform)).SelectMany(c =>
                c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType != typeof(Component))
                    .Select(f => c.GetType().Name + "." + f.Name + " = " + Format(f.GetValue(c)))));

    /// <summary>
    /// Destroyed engine objects compare equal to null and print "null"; arrays print element by
    /// element; an engine struct whose ToString is only its type name prints its public fields.
    /// </summary>
    static string Format(object v) =>
        v is UnityEngine.Object o ? (o == null ? "null" : o.name)
        : v is Array a ? "[" + string.Join(", ", a.Cast<object>().Select(Format)) + "]"
        : v == null ? "null"
        : v.GetType().Assembly == typeof(Vector3).Assembly && v.ToString() == v.GetType().ToString()
            ? "{ " + string.Join(", ", v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + " = " + Format(f.GetValue(v)))) + " }"
        : Convert.ToString(v, CultureInfo.InvariantCulture);
}
