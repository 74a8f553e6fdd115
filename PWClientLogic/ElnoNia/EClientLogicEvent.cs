namespace ElnoNia
{
    /// <summary>
    /// Event ids of the login flow, raised through ILogicRunEnvironment.OnLogicEvent; each is the
    /// EGameEvent that the view handles for it.
    /// </summary>
    public static class EClientLogicEvent
    {
        /// <summary>
        /// The login button is enabled again.
        /// </summary>
        public const int TryLoginFailed = (int)EGameEvent.TryLoginCancel;
        /// <summary>
        /// Text key of the failure box; closing it returns to Start.
        /// </summary>
        public const int LoginFailed = (int)EGameEvent.LoginFail;
        public const int LoginSuccessed = (int)EGameEvent.ReqStartLoadArtRes;
        /// <summary>
        /// The view starts its init; the login affair waits for GetClientViewInitProgress to reach 1.
        /// </summary>
        public const int EnterGameSuccessed = (int)EGameEvent.ReqInitViewAfterEnterGame;
    }
}
