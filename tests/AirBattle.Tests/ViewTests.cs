/*
 * Tests View parts in the scene ViewTestEnv builds once per process: UIMgr opening panels from the
 * UiPanel table, the ClientEnv prefs cache, the start steps opening the login page, and two
 * helpers. One test instead runs the player and a game server as programs and reads the prefs file
 * they leave. The panel test closes its panel and the login test exits the logic, because UIMgr
 * and the logic are shared singletons.
 */
using System;
using System.IO;
using CyroZa;
using ElnoNia;
using JALNEDOR;
using PWClientLogic;
using UnityEngine;
using View;
using Xunit;

namespace AirBattle.Tests
{
    [Collection("ElnoLogic")]
    public class ViewTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Setup runs before every test; after the
        /// first call it returns at once.
        /// </summary>
        public ViewTests() { ViewTestEnv.Setup(); }

        [Fact]
        public void CreateUIOpensAListedPanelOnceAndNoUnlistedOne()
        {
            var ui = SingletonView<UIMgr>.Instance;
            var panel = ui.CreateUI<CountingPanel>() as CountingPanel;
            Assert.NotNull(panel);
            Assert.Same(panel, ui.Get<CountingPanel>());
            Assert.Equal(1, panel.InitCount);
            Assert.Equal(1, panel.ShowCount);
            Assert.True(panel.gameObject.activeSelf);

            // an open panel is handed back as it is
            Assert.Same(panel, ui.CreateUI<CountingPanel>());
            Assert.Equal(1, panel.ShowCount);

            // UnlistedPanel has no UiPanel row, so CreateUI gives null even though it derives from
            // a listed panel type.
            Assert.Null(ui.CreateUI<UnlistedPanel>());
            ui.CloseUI<CountingPanel>(false, true);
        }

        [Fact]
        public void PlayerPrefsCacheReachesDiskOnlyWhenSavedAndReadsBack()
        {
            var env = Singleton<ClientEnv>.Instance;
            env.PlayerPrefs_SetInt("ViewTestMusicClose", 1);
            env.PlayerPrefs_SetString("ViewTestNick", "pilot");
            // The setters change only the cache; PlayerPrefs has no key until
            // PlayersPrefsCache_Save runs.
            Assert.False(PlayerPrefs.HasKey("ViewTestMusicClose"));

            env.PlayersPrefsCache_Save();
            Assert.Equal(1, PlayerPrefs.GetInt("ViewTestMusicClose"));
            Assert.Equal("pilot", PlayerPrefs.GetString("ViewTestNick"));

            // a new cache reads what was saved, not the defaults
            env.Dispose();
            env = Singleton<ClientEnv>.Instance;
            Assert.Equal(1, env.PlayerPrefs_GetInt("ViewTestMusicClose", 0));
            Assert.Equal("pilot", env.PlayerPrefs_GetString("ViewTestNick", ""));
        }

        [Fact]
        public void LoginPageEventOfTheStartStepsReachesClientEnv()
        {
            var env = Singleton<ClientEnv>.Instance;
            var logic = LogicSingleton<ClientLogicCore>.Inst;
            logic.Init(env.Logger, env);
            try
            {
                Assert.Null(SingletonView<UIMgr>.Instance.Get<UILogin>());

                // the start steps raise 52 "UILogin" through ClientLogicCore's environment
                var steps = new StartStepMgr();
                steps.state = StartStepMgr.EState.D_LoginUI;
                // One Update from D_LoginUI opens the login page and moves the steps on to E_Done.
                steps.Update(0);

                Assert.NotNull(SingletonView<UIMgr>.Instance.Get<UILogin>());
                Assert.Equal(StartStepMgr.EState.E_Done, steps.state);
            }
            finally
            {
                // Exit runs even when an assert fails, so the shared logic singleton is not left
                // running for the next test.
                logic.Exit("test");
            }
        }

        // The settings' sound switch stores the sound as off and leaves the music on.
        [Fact]
        public void TheSettingsSoundSwitchTurnsOffTheSoundNotTheMusic()
        {
            // The server gets no extra arguments, no operator input and no replacements; only the
            // data folder is kept, so the saved prefs can be read.
            var ((_, _, data), _) = PlayRig.WithServer(new string[0], "", new string[0],
                res => PlayRig.Play(res, string.Format(PlayRig.LogIn, "quiet2") + "click playerIcon\nwait 0.5\nclick btnSoundOn\nwait 1.5\nquit\n"));
            string prefs = File.ReadAllText(Path.Combine(data, "Persistent", "PlayerPrefs.txt"));
            // Each prefs line is tab separated: a type letter, the key, then the value.
            Assert.Contains("i\tSoundClose\t1", prefs);
            Assert.DoesNotContain("i\tMusicClose\t1", prefs);
        }

        [Fact]
        public void SetActiveSafeHidesAnObjectUnderAnInactiveParent()
        {
            var parent = new GameObject("SafeParent");
            var child = new GameObject("SafeChild");
            child.transform.SetParent(parent.transform);
            parent.SetActive(false);

            // SetActiveSafe(false) on a child whose parent is inactive still marks the child
            // inactive, so activating the parent again leaves it hidden.
            child.SetActiveSafe(false);
            parent.SetActive(true);
            Assert.False(child.activeInHierarchy);
            UnityEngine.Object.DestroyImmediate(parent);
        }

        [Fact]
        public void TryParseVector3AnswersFalseForANonNumber()
        {
            Vector3 vector;
            // A part that is not a number fails the parse and leaves the vector at zero.
            Assert.False(TemplateUtilTools.TryParseVector3("1,x,3", out vector));
            Assert.Equal(Vector3.zero, vector);
            Assert.True(TemplateUtilTools.TryParseVector3("1,2,3", out vector));
            Assert.Equal(new Vector3(1, 2, 3), vector);
        }
    }
}
