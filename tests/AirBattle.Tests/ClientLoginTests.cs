/*
 * Drives the client logic along its login path through a ClientRig: the start stage reaching the
 * login page, a full login to the Lobby, a login error followed by an early retry, a guide file
 * that holds an XML comment, a login address given by host name, and a login that gets no answer.
 * Each rig lives in a using block, so its Dispose exits the logic and closes the loopback servers
 * even when an assertion throws. The ElnoLogic collection keeps xUnit from running these tests in
 * parallel with the other classes in that collection, which share the same logic singletons.
 */
using System.Collections.Generic;
using ElnoNia;
using PWClientLogic;
using Xunit;

namespace AirBattle.Tests
{
    [Collection("ElnoLogic")]
    public class ClientLoginTests
    {
        // Start: the start steps run on the stage machine's ticks and ask the view for the login page.
        static void ReadyForLogin(ClientRig rig)
        {
            // Until runs frames and fails after five seconds, so a start that never becomes ready
            // fails here instead of hanging.
            rig.Until(() => rig.Logic.IsReadyForLogin());
            // LastEvent gives the parameters of the newest ShowUI event, and its first parameter
            // is the name of the page.
            Assert.Equal("UILogin", rig.LastEvent(EGameEvent.ShowUI)[0]);
        }

        [Fact]
        public void LoginAcksTakeTheClientFromLoginToLobbyWithTheRoleAsCurrentPlayer()
        {
            using (var rig = new ClientRig())
            {
                rig.LogInToLobby();
                // The newest ShowUI still names the login page, so no ShowUI naming another page
                // was raised on the way to the Lobby.
                Assert.Equal("UILogin", rig.LastEvent(EGameEvent.ShowUI)[0]);
                // The login server's handler recorded the request, and its Account is the name
                // passed to TryLogin.
                Assert.Equal("pilot", rig.LoginReqs[0].Account);
                // The role id comes from the avatar data in the gate's enter-game answer, which
                // the rig builds for rig.RoleId.
                Assert.Equal(rig.RoleId, rig.Logic.curRoleId);
                Assert.Equal(100, rig.Logic.LoginPercent);
                Assert.NotNull(rig.LastEvent(EGameEvent.ReqInitViewAfterEnterGame));
            }
        }

        // The view shows the login-failed box with the text key; closing it returns to Start.
        static void CloseFailureBox(ClientRig rig, string text_key)
        {
            Assert.Equal(text_key, rig.LastEvent(EGameEvent.LoginFail)[0]);
            // Closing the box belongs to the view, so the test stands in for it by changing the
            // stage directly.
            rig.Logic.ChangeStage("Start", false);
            Assert.Equal(LogicStageStart.StateId, rig.Stage);
        }

        [Fact]
        public void ALoginErrorFailsWithItsTextKeyAndARetryWithinThreeSecondsSendsNothing()
        {
            using (var rig = new ClientRig())
            {
                // Setting Err and TextKey before the start turns the login server's default answer
                // into an error.
                rig.LoginAnswer.Err = 1003;
                rig.LoginAnswer.TextKey = "AccountLocked";
                ReadyForLogin(rig);
                Assert.Equal(0, rig.Logic.TryLogin("pilot", "pw", "internal", ""));
                rig.Until(() => rig.LastEvent(EGameEvent.LoginFail) != null);
                // The id can still be read from the login stage, but Get shows that the failed
                // affair itself has been removed.
                long affair = rig.Logic.StageMgr.mLogicStageLogin.loginAffairId;
                Assert.Null(rig.Logic.affairMgr.Get(affair));
                CloseFailureBox(rig, "AccountLocked");

                ReadyForLogin(rig);
                // This retry comes within three seconds of the failure, so TryLogin returns 1999
                // instead of 0; twenty frames later the server has still seen only the first
                // request, and the stage is still Start.
                Assert.Equal(1999, rig.Logic.TryLogin("pilot", "pw", "internal", ""));
                for (int i = 0; i < 20; i++) rig.Frame();
                Assert.Single(rig.LoginReqs);
                Assert.Equal(LogicStageStart.StateId, rig.Stage);
            }
        }

        [Fact]
        public void ACommentAmongAGuidesStepsStillLetsTheStartReachTheLoginPage()
        {
            using (var rig = new ClientRig())
            {
                // The rig hands this text to the logic when it asks for GuideConfig; a comment
                // node sits between the Item and its only Step.
                rig.Texts["GuideConfig"] = "<Root><Item Index='1' GuidePlayerPref='Guide_1'><!-- first steps -->"
                    + "<Step Id='1' GuideType='2' ContextDesc='Guide_01'/></Item></Root>";
                ReadyForLogin(rig);
                // Exactly one step is read for guide 1, so the comment node is neither counted as
                // a step nor allowed to stop the start.
                Assert.Single(GuideCfg.guideDic[1]);
            }
        }

        [Fact]
        public void ALoginAddressByHostNameKeepsItsPort()
        {
            // No rig is needed here: ReadLoginAddressList is called directly and fills the list it
            // is given.
            var list = new List<string>();
            AppConfig.ReadLoginAddressList("localhost:7001", list);
            Assert.NotEmpty(list);
            // Every address the host name yields must keep the port 7001.
            Assert.All(list, a => Assert.EndsWith(":7001", a));
        }

        [Fact]
        public void ALoginWithNoAnswerWithinItsTimeoutFails()
        {
            using (var rig = new ClientRig())
            {
                // With a null answer, the server's handler still records the request but sends
                // nothing back.
                rig.LoginAnswer = null;
                ReadyForLogin(rig);
                Assert.Equal(0, rig.Logic.TryLogin("pilot", "pw", "internal", ""));
                rig.Until(() => rig.LoginReqs.Count == 1);
                // The affair is fetched while the request is still pending, because it is removed
                // once it fails.
                var affair = rig.Logic.affairMgr.Get(rig.Logic.StageMgr.mLogicStageLogin.loginAffairId);
                rig.Frame();
                // One more frame is not enough to fail, since the time-out has not passed yet.
                Assert.Null(rig.LastEvent(EGameEvent.LoginFail));

                // the affair's clock runs on: its time-out passes
                affair.ChangeElapseMS(AffairClientLogin.TimeOutMS);
                rig.Frame();
                // On the next frame the affair sees the time-out, fails, and is removed.
                Assert.Null(rig.Logic.affairMgr.Get(affair.AffairId));
                // A time-out reports the LoginFailed text key.
                CloseFailureBox(rig, "LoginFailed");
            }
        }
    }
}
