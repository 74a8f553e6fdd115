/*
 * Tests parts of the core logic without the client rig. It covers reading the app config and the
 * debug config, a behaviour tree's selector and sequence nodes driven by a counting leaf and a
 * settable precondition, the ranges of the seeded random number generator, and the object creators
 * that core initialisation registers with a test factory.
 */
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using Xunit;

namespace AirBattle.Tests
{
    [Collection("ElnoLogic")]
    public class ElnoCoreTests
    {
        [Fact]
        public void AppConfigReadsLoginAddressesAndKeepsThemOnABrokenFile()
        {
            // This is a new AppConfig rather than the singleton, so the state of other tests is
            // left alone.
            var cfg = new AppConfig();
            cfg.ReadAppCfgFile("<Config><Version Value='1.2.3'/><Channel Value='Internal'/>"
                + "<LoginAddressList Value='127.0.0.1:7001,10.0.0.2:7002,,nohost'/><Net2G UDP='1'/></Config>");
            // The empty entry and "nohost" are dropped, and the remaining addresses keep their
            // order.
            Assert.Equal(new[] { "127.0.0.1:7001", "10.0.0.2:7002" }, cfg.loginAddressList.ToArray());
            Assert.Equal("127.0.0.1:7001", cfg.GetFirstLoginAddress());
            // The channel is stored in lower case.
            Assert.Equal("internal", cfg.channel);
            Assert.Equal(1002, cfg.mainVerOfInstall);
            Assert.Equal("1", cfg.netMode2Gate);

            // a malformed file is logged and leaves what was read before
            Assert.Equal(0, cfg.ReadAppCfgFile("<Config><Version Value='9.9.9'/><LoginAddressList Value='1.1.1.1:1'"));
            // The unterminated XML makes the read return 0, and the version and both addresses
            // from the first read remain.
            Assert.Equal("1.2.3", cfg.version);
            Assert.Equal(2, cfg.loginAddressList.Count);
        }

        [Fact]
        public void DebugConfigReadsSwitchesAndFallsBackToDefaults()
        {
            // Each InitCore reads the DebugConfig text again, so the three parts below each see a
            // different file.
            var env = new ElnoTestEnv();
            env.Texts["DebugConfig"] = "<Config><NoNetwork Value='1'/><OpenNetLog Value='TRUE'/><NetTotSec Value='7'/><FSMLog Value='yes'/></Config>";
            ElnoTestEnv.InitCore(env);
            var dc = LogicSingleton<DebugConfig>.Inst;
            Assert.True(dc.NoNetwork);
            Assert.True(dc.OpenNetLog);
            // "1" and "TRUE" count as on, but "yes" does not.
            Assert.False(dc.FSMLog);
            Assert.Equal(7, dc.GetNetConnectionTimeoutSec());

            // missing nodes: network on, 25 s time-out
            env.Texts["DebugConfig"] = "<Config/>";
            ElnoTestEnv.InitCore(env);
            dc = LogicSingleton<DebugConfig>.Inst;
            Assert.False(dc.NoNetwork);
            Assert.False(dc.OpenNetLog);
            Assert.Equal(25, dc.GetNetConnectionTimeoutSec());

            // no file at all: the initializers stand, which means no network
            env.Texts.Remove("DebugConfig");
            ElnoTestEnv.InitCore(env);
            Assert.True(LogicSingleton<DebugConfig>.Inst.NoNetwork);
        }

        // Leaf that runs for the given number of ticks, then ends; counts its enters.
        class StepAction : AIBTNodeAction
        {
            /// <summary>
            /// mTicks is the run length set again on each enter, and mLeft counts down within a
            /// run.
            /// </summary>
            int mTicks, mLeft;
            public int Enters, Ticks;
            public StepAction(AIBehavioursTree tree, int ticks, AIBTPrecondition pre = null) : base(tree, pre, 0) { mTicks = ticks; }
            protected override void ActionEnter() { Enters++; mLeft = mTicks; }
            protected override AIBTResult ActionTick(long elapse_ms)
            {
                Ticks++;
                // Because of the predecrement, a run of 2 returns Running on its first tick and
                // Ended on its second, while a run of 1 ends on its first tick.
                return --mLeft > 0 ? AIBTResult.Running : AIBTResult.Ended;
            }
        }

        class Flag : AIBTPrecondition
        {
            public bool Value;
            public override bool Check() { return Value; }
        }

        [Fact]
        public void SelectorAndSequenceReturnWhatTheirChildrenGive()
        {
            ElnoTestEnv.InitCore(new ElnoTestEnv());
            // The selector's first child is blocked by a false precondition; its second child is a
            // sequence of a two-tick leaf followed by a one-tick leaf.
            var tree = new AIBehavioursTree(null, new AIBTDatabase(), "test");
            var root = tree.SetRoot(new AIBTNodeControlSelect(tree, null, 0));
            var blocked = new Flag { Value = false };
            var never = root.AddChild(new StepAction(tree, 1, blocked)) as StepAction;
            var seq = root.AddChild(new AIBTNodeControlSequence(tree, null));
            var a = seq.AddChild(new StepAction(tree, 2)) as StepAction;
            var b = seq.AddChild(new StepAction(tree, 1)) as StepAction;
            tree.ActivateBTTree();

            // the selector chose the sequence: a runs two ticks, then b one, then all has ended
            Assert.Equal(AIBTResult.Running, root.Tick(50));
            Assert.Equal(AIBTResult.Running, root.Tick(50));
            // The sequence moves on to b only on the next tick, not on the tick where a ended.
            Assert.Equal(0, b.Ticks);
            // b's single tick ends both b and the sequence, so the selector ends too.
            Assert.Equal(AIBTResult.Ended, root.Tick(50));
            Assert.Equal(new[] { 1, 2, 1, 1 }, new[] { a.Enters, a.Ticks, b.Enters, b.Ticks });
            // The blocked leaf was never ticked.
            Assert.Equal(0, never.Ticks);
            // with nothing chosen any more the selector has ended
            Assert.Equal(AIBTResult.Ended, root.Tick(50));

            // nothing can be chosen when every child's precondition fails
            var tree2 = new AIBehavioursTree(null, new AIBTDatabase(), "test2");
            var root2 = tree2.SetRoot(new AIBTNodeControlSelect(tree2, null, 0));
            root2.AddChild(new StepAction(tree2, 1, blocked));
            tree2.ActivateBTTree();
            // Evaluate checks the preconditions without ticking anything; once the flag is set,
            // the leaf can be chosen and ends after one tick.
            Assert.False(root2.Evaluate());
            blocked.Value = true;
            Assert.True(root2.Evaluate());
            Assert.Equal(AIBTResult.Ended, root2.Tick(50));
        }

        [Fact]
        public void RandomNextStaysInRangeOnEverySeed()
        {
            // this seed's third draw has 0x80000000 in its low 32 bits, where Math.Abs threw
            var r = new RandomNumber(1458543935);
            // Three draws reach the seed's third one, and each draw must be non-negative.
            for (int i = 0; i < 3; i++)
                Assert.InRange(r.Next(), 0, int.MaxValue);
            // InRange is inclusive, so both 5 and 9 are accepted results.
            Assert.InRange(r.Next(5, 9), 5, 9);
        }

        [Fact]
        public void LogicCoreInitRegistersTheCreatorsItFinds()
        {
            // The test factory records the name of every creator registered with it.
            var factory = new ElnoTestFactory();
            ElnoTestEnv.InitCore(new ElnoTestEnv(), factory);
            // An ordinal sorted set makes the check independent of registration order and folds
            // any duplicate names.
            Assert.Equal(new[] { "BlockPlayer", "Bullet", "GameBoardAirBattle", "GameRoom", "UnitAirBattle", "XXLEle" },
                new SortedSet<string>(factory.CreatorNames, StringComparer.Ordinal));
            // A Bullet made by its registered creator carries both the bullet component and the
            // transform component.
            var bullet = factory.CreateObject("Bullet", "Bullet_0", 0);
            Assert.NotNull(bullet.GetCmp<CmpBullet>(false));
            Assert.NotNull(bullet.GetCmp<CmpTransform>(false));
        }
    }
}
