public sealed partial class MainPanel
{
    /// <summary>
    /// Refills the star players' slots on the main page, once more of their icons have come down.
    /// </summary>
    private void LoadMainStarPlayersIcon()
    {
        LoadStarPlayersOne(true);
    }
}
