using System;
using CyroZa;

namespace View
{
    /// <summary>
    /// Runs the update procedure at start-up and calls back when it is done. With asset bundle
    /// updating off there is nothing to update, so it is done at once.
    /// </summary>
    public class AppStartManager : SingletonMonoBehaviour<AppStartManager>
    {
        public void StartUpdateProcedure(Action on_done)
        {
            LogHelper.InfoFormat("App start : update procedure, asset bundle update {0}.", SingletonMonoBehaviour<AssetBundleUpdateManager>.GetInstance().enableUpdate);
            on_done();
        }
    }
}
