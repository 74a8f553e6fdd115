namespace View
{
    /// <summary>
    /// Whether the start-up update procedure downloads asset bundles; the Launcher turns it off.
    /// </summary>
    public class AssetBundleUpdateManager : SingletonMonoBehaviour<AssetBundleUpdateManager>
    {
        public bool enableUpdate = true;
    }
}
