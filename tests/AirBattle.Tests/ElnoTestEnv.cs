/*
 * Stands in for the logic core's run environment in tests, answering its text, preference and view
 * requests from in-memory maps and recording the logic events it raises. InitCore drops the
 * current DebugConfig singleton and then starts LogicCore with this environment, a factory and an
 * object manager that numbers objects from 1, so each test begins from fresh settings read out of
 * Texts. The factory subclass lets tests see which creators LogicCore.Init registered.
 */
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using UnityEngine;
using Xunit;

namespace AirBattle.Tests
{
    // Tests that touch the logic singletons (LogicCore, DebugConfig) run one after another.
    [CollectionDefinition("ElnoLogic")]
    public class ElnoLogicCollection { }

    // Run environment for the logic core: text assets by name, no views, prefs in memory.
    public class ElnoTestEnv : ILogicRunEnvironment
    {
        /// <summary>
        /// Keyed by asset name only; the seeded DebugConfig entry lets InitCore's fresh DebugConfig
        /// load without a real asset.
        /// </summary>
        public Dictionary<string, string> Texts = new Dictionary<string, string> { ["DebugConfig"] = "<Config/>" };
        /// <summary>
        /// Each OnLogicEvent call appends its id here in arrival order; the parameters are dropped.
        /// </summary>
        public List<int> Events = new List<int>();
        /// <summary>
        /// Ints and strings share one map, so a key must be read with the same type it was set
        /// with, or the cast fails.
        /// </summary>
        Dictionary<string, object> mPrefs = new Dictionary<string, object>();

        public bool IsClientEnv() { return true; }
        public string GetDeviceId() { return "test-device"; }
        public float GetClientViewInitProgress() { return 1f; }
        public string GetTextData(string name, string path) { string s; return Texts.TryGetValue(name, out s) ? s : ""; }
        public void PostStageEnter(string stage_name) { }
        public void OnStageUpdate(float dt_sec) { }
        public void PreStageExit(string stage_name) { }
        public IObjViewFactory GetObjViewFactory() { return new DummyObjViewFactory(); }
        public void OnLogicEvent(int event_id, params object[] param_list) { Events.Add(event_id); }
        /// <summary>
        /// An unset key returns def, so a first run sees the caller's default.
        /// </summary>
        public int PlayerPrefs_GetInt(string key, int def) { object v; return mPrefs.TryGetValue(key, out v) ? (int)v : def; }
        public string PlayerPrefs_GetString(string key, string def) { object v; return mPrefs.TryGetValue(key, out v) ? (string)v : def; }
        public void PlayerPrefs_SetInt(string key, int v) { mPrefs[key] = v; }
        public void PlayerPrefs_SetString(string key, string v) { mPrefs[key] = v; }

        // LogicCore.Init on this environment, with a fresh DebugConfig read from it.
        public static void InitCore(ElnoTestEnv env, ElnoTestFactory factory = null)
        {
            ((IDisposable)LogicSingleton<DebugConfig>.Inst).Dispose();
            // GetTextData ignores the path, so "/Config/" has no effect here and only the asset
            // name picks the text.
            LogicSingleton<LogicCore>.Inst.Init(env, factory ?? new ElnoTestFactory(), new ElnoTestObjMgr(), "/Config/");
        }
    }

    public class ElnoTestObjMgr : LogicObjMgr
    {
        ulong mLastId = 0;
        /// <summary>
        /// Pre-increment makes 1 the first id, so 0 is never issued; each new manager from InitCore
        /// starts again at 1.
        /// </summary>
        public override ulong GenUID() { return ++mLastId; }
    }

    // Exposes the creators that LogicCore.Init registered.
    public class ElnoTestFactory : LogicObjectFactory
    {
        /// <summary>
        /// A live view of the registered creators, so entries added after this is read also show
        /// up.
        /// </summary>
        public ICollection<string> CreatorNames { get { return mDicLogicObjCreator.Keys; } }
    }
}
