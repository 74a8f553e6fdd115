// Stand-in for the Unity player (the host): loads the start scene (a "Launcher" object with
// View.Launcher and a "UICanvas"), runs the engine's frame loop in real time at a steady frame time,
// and takes commands from standard input between frames:
//   screen | click <path or name>[#n] | drag <path or name>[#n] <dx> <dy> (pixels, from the screen's centre)
//   | type <path or name>[#n] <text> | key <KeyCode>... | wait <seconds> | quit
// Settings: --resources DIR (or UNITY_RESOURCES_DIR; default View/Resources) and --data DIR (or
// UNITY_DATA_DIR; default UnityData), both from the working folder. Game logs go to standard error.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static class Player
    {
        const float FrameTime = 1f / 30f;

        public static int Main(string[] args) => Run(args, Console.In, Console.Out, Console.IsInputRedirected);

        // Runs the game until "quit", the end of the input, or the game quitting by itself.
        public static int Run(string[] args, TextReader input, TextWriter output, bool echo)
        {
            string resources = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--resources") resources = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else { output.WriteLine("usage: UnityPlayer [--resources DIR] [--data DIR]"); return 2; }
            }
            EngineLoop.ResourcesDirectory = string.IsNullOrEmpty(resources) ? Path.Combine("View", "Resources") : resources;
            if (data != null) EngineLoop.DataDirectory = data;
            Console.SetOut(Console.Error);

            // The start scene. Its objects are engine scene data that no file holds: the Launcher is a
            // blank placeholder, as prefabs are, so the scene objects its fields name are there; the
            // canvas is the real UICanvas the panels go under.
            var canvas = new GameObject("UICanvas");
            var canvasRect = canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            GameObject root = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Launcher"));
            root.name = "Launcher";
            root.SetActive(false);
            var launcher = root.AddComponent<View.Launcher>();
            launcher.mUICanvasTsf = canvasRect;
            // The music player holds the background clips the stages play (0 start, 1 lobby, 2 battle).
            var music = launcher.mAudioSource.GetComponent<AudioManager>();
            foreach (string clip in new[] { "BgStart", "BgLobby", "BgBattle" }) music.BgAudioSource.Add(Resources.Load<AudioClip>("Audio/" + clip));
            root.SetActive(true);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double nextFrame = 0, waitUntil = 0;
            while (true)
            {
                if (clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    if (lines.TryTake(out string line))
                    {
                        if (echo) output.WriteLine("> " + line);
                        double wait = Execute(line.Trim(), canvas.transform, output);
                        output.Flush();
                        if (wait < 0) break;
                        waitUntil = clock.Elapsed.TotalSeconds + wait;
                    }
                    else if (lines.IsCompleted) break;
                }
                double sleep = nextFrame - clock.Elapsed.TotalSeconds;
                if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
                nextFrame += FrameTime;
                if (!EngineLoop.Frame(FrameTime)) { output.WriteLine("The game has quit."); break; }
            }
            EngineLoop.Quit();
            output.Flush();
            return 0;
        }

        // Runs one command; returns the seconds to let the game run before the next one, or -1 to end.
        static double Execute(string line, Transform canvas, TextWriter output)
        {
            string[] parts = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return 0;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "screen":
                    bool any = false;
                    for (int i = 0; i < canvas.childCount; i++) any |= Print(canvas.GetChild(i), "", output);
                    if (!any) output.WriteLine("(nothing on the screen)");
                    return 0;
                case "click":
                {
                    Transform t = Find(canvas, arg, output);
                    if (t != null) { EngineLoop.Click(t.gameObject); output.WriteLine("clicked " + PathOf(t, canvas)); }
                    return 0;
                }
                case "drag":
                {
                    string[] pt = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    Transform t = pt.Length == 3 ? Find(canvas, pt[0], output) : null;
                    if (t != null && float.TryParse(pt[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx) && float.TryParse(pt[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
                    {
                        var from = new Vector2(Screen.width / 2f, Screen.height / 2f);
                        UnityEngine.EventSystems.ExecuteEvents.Drag(t.gameObject, from, from + new Vector2(dx, dy));
                        output.WriteLine("dragged " + PathOf(t, canvas));
                    }
                    else if (pt.Length != 3) output.WriteLine("drag <path or name> <dx> <dy>");
                    return 0;
                }
                case "type":
                {
                    string[] pt = arg.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                    Transform t = pt.Length > 0 ? Find(canvas, pt[0], output) : null;
                    InputField field = t == null ? null : Widget<InputField>(t);
                    // With no input field there, a Text is taken as the text component of one.
                    Text shown = t == null || field != null ? null : Widget<Text>(t);
                    if (field != null) field.text = pt.Length > 1 ? pt[1] : "";
                    else if (shown != null) shown.text = pt.Length > 1 ? pt[1] : "";
                    else if (t != null) output.WriteLine("no input field: " + pt[0]);
                    return 0;
                }
                case "key":
                    // Several keys are held down together for the same frame ("key LeftControl D").
                    foreach (string k in arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                        if (Enum.TryParse(k, true, out KeyCode key)) EngineLoop.PressKey(key);
                        else output.WriteLine("unknown key: " + k);
                    return 0;
                case "wait":
                    if (double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out double s) && s >= 0) return s;
                    output.WriteLine("wait <seconds>");
                    return 0;
                case "quit":
                    return -1;
                default:
                    output.WriteLine("commands: screen | click <path or name> | drag <path or name> <dx> <dy> | type <path or name> <text> | key <KeyCode>... | wait <seconds> | quit");
                    return 0;
            }
        }

        // The components on the object itself (a placeholder's GetComponent<T> would make one up).
        static IEnumerable<Component> Own(Transform t)
        {
            foreach (Component c in t.GetComponentsInChildren<Component>(true)) if (c.gameObject == t.gameObject) yield return c;
        }

        static T Widget<T>(Transform t) where T : Component
        {
            foreach (Component c in Own(t)) if (c is T w) return w;
            return null;
        }

        static bool Print(Transform t, string parent, TextWriter output)
        {
            if (!t.gameObject.activeSelf) return false;
            string path = parent + t.name;
            var sb = new StringBuilder(path);
            Text text = Widget<Text>(t);
            if (text != null) sb.Append(" \"").Append(text.text).Append('"');
            InputField field = Widget<InputField>(t);
            if (field != null) sb.Append(" [input \"").Append(field.text).Append("\"]");
            foreach (Component c in Own(t))
                if (c is IPointerClickHandler)
                {
                    sb.Append(c is Selectable sel && !sel.interactable ? " [button, disabled]" : " [button]");
                    break;
                }
            output.WriteLine(sb.ToString());
            for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), path + "/", output);
            return true;
        }

        static string PathOf(Transform t, Transform canvas) => t.parent == canvas || t.parent == null ? t.name : PathOf(t.parent, canvas) + "/" + t.name;

        // By path from the canvas ("UILogin/BtnLogin"; "(Clone)" may be left out), else the first active
        // object whose path ends with the given name or path ("name#3": the third). Only what exists is looked at.
        static Transform Find(Transform canvas, string spec, TextWriter output)
        {
            var found = new List<Transform>();
            int hash = spec.LastIndexOf('#'), nth = 1;
            string path = hash > 0 && int.TryParse(spec.Substring(hash + 1), out nth) ? spec.Substring(0, hash) : spec;
            if (path == spec) nth = 1;
            Collect(canvas, canvas, "/" + path.Trim('/'), found);
            if (nth < 1 || found.Count < nth) output.WriteLine("not found: " + spec);
            return nth < 1 || found.Count < nth ? null : found[nth - 1];
        }

        static void Collect(Transform t, Transform canvas, string suffix, List<Transform> found)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (!c.gameObject.activeSelf) continue;
                string path = "/" + PathOf(c, canvas);
                if (path.EndsWith(suffix, StringComparison.Ordinal) || path.Replace("(Clone)", "").EndsWith(suffix, StringComparison.Ordinal)) found.Add(c);
                Collect(c, canvas, suffix, found);
            }
        }
    }
}
