using ElnoNia;

namespace View
{
    /// <summary>
    /// Event ids the sign-in channels raise through ILogicRunEnvironment.OnLogicEvent; each is the
    /// EGameEvent that ClientEnv handles for it.
    /// </summary>
    public static class PWLogicEvent
    {
        /// <summary>
        /// TryLogin refused the channel's account: ClientEnv shows the "LoginFailed" box.
        /// </summary>
        public const int Event_Login_Result = (int)EGameEvent.LoginFail;
    }
}
