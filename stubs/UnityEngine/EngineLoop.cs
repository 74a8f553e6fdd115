// Stand-in for the Unity engine (UnityEngine): the player loop, driven by a host program.
// One call a frame (EngineLoop.Frame(deltaTime)); Application.Quit ends the loop. This is the
// host's whole API: frame, keys, clicks, the Resources and data folders.
using System;
using System.Collections.Concurrent;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static bool quitDone;

        // The Resources folder the game loads from (also UNITY_RESOURCES_DIR).
        public static string ResourcesDirectory { get => Resources.Directory; set => Resources.Directory = value; }
        // The data folder that Application's paths sit under (also UNITY_DATA_DIR).
        public static string DataDirectory
        {
            get => Application.DataDirectory;
            set { Application.DataDirectory = value; PlayerPrefs.Reload(); }
        }

        // True once Application.Quit has been called (the host stops calling Frame).
        public static bool QuitRequested => Application.isQuitting;

        // Runs one frame of deltaTime seconds: Start, Update, coroutines, LateUpdate, end of frame,
        // destroys. Returns false when the game has quit (OnApplicationQuit has then been sent).
        public static bool Frame(float deltaTime)
        {
            if (quitDone) return false;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.BeginFrame();
            while (posted.TryDequeue(out Action a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            Lifecycle.RunFrame();
            if (Application.isQuitting) { Quit(); return false; }
            return true;
        }

        // Ends the game: OnApplicationQuit on every script, PlayerPrefs saved. Called by Frame after
        // Application.Quit; a host that stops on its own (end of input) calls it too.
        public static void Quit()
        {
            if (quitDone) return;
            quitDone = true;
            Application.isQuitting = true;
            Lifecycle.ApplicationQuit();
            try { PlayerPrefs.Save(); } catch (Exception e) { Debug.LogException(e); }
        }

        // The key is down (GetKey and GetKeyDown) for the next frame. Several keys may be named.
        public static void PressKey(KeyCode key) { lock (Input.pending) Input.pending.Add(key); }

        // Delivers a click to the object: every IPointerClickHandler on it runs (Button invokes onClick).
        public static void Click(GameObject target) => EventSystems.ExecuteEvents.Click(target);

        // Runs the action on the loop's thread at the start of the next frame.
        public static void Post(Action action) => posted.Enqueue(action);
    }
}
