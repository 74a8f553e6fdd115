using System;
using System.IO;
using UnityEngine;
using View;

namespace AirBattle.Tests
{
    // The start scene the View tests run in, made once a process: the engine stand-in's data and
    // Resources folders in a temp folder (a UiPanel table of the panels the tests open and a
    // DebugConfig with the defaults, as the other client tests give), the UICanvas and the
    // Launcher, and the template tables loaded.
    public static class ViewTestEnv
    {
        static bool sReady;

        public static void Setup()
        {
            if (sReady) return;
            sReady = true;
            string root = Path.Combine(Path.GetTempPath(), "AirBattleViewTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Resources", "ClientConfigs"));
            Directory.CreateDirectory(Path.Combine(root, "Resources", "Config"));
            File.WriteAllText(Path.Combine(root, "Resources", "ClientConfigs", "UiPanel.xml"),
                "<UiPanelData><data>" + Row("CountingPanel") + Row("UILogin") + "</data></UiPanelData>");
            File.WriteAllText(Path.Combine(root, "Resources", "Config", "DebugConfig.xml"), "<Config/>");
            Environment.SetEnvironmentVariable("UNITY_DATA_DIR", Path.Combine(root, "Data"));
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_DIR", Path.Combine(root, "Resources"));

            new GameObject("UICanvas").AddComponent<RectTransform>();
            new GameObject("Launcher").AddComponent<Launcher>();
            TemplateManager.Init();
        }

        static string Row(string id)
        {
            return "<Property ID=\"" + id + "\" ResPath=\"UI/" + id + "\" Layer=\"2\" OpenPanelAnimType=\"0\" ClosePanelAnimType=\"0\" HideNoDestroy=\"0\" IgnoreForeUninstall=\"0\" />";
        }
    }

    // A panel that counts the calls UIMgr makes on it.
    public class CountingPanel : UIBase
    {
        public int InitCount, ShowCount;
        public override void OnInitUI() { InitCount++; }
        public override void OnShow(params object[] args) { ShowCount++; }
        public override void OnHide() { }
        public override void OnClose() { }
    }

    // A panel the UiPanel table has no row for.
    public class UnlistedPanel : CountingPanel { }
}
