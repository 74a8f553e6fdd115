using ElnoNia;

namespace PWClientLogic
{
    /// <summary>
    /// Event ids the client logic raises through ILogicRunEnvironment.OnLogicEvent; each is the
    /// EGameEvent that the view handles for it, so the parameters go with that handler.
    /// </summary>
    public static class LogicRunEvent
    {
        public const int PreShutdown = (int)EGameEvent.GotNotifyPreShutdownMessage;
        /// <summary>
        /// Title key, text key and button-text key of an error box; closing it returns to Start.
        /// </summary>
        public const int ShowHud = (int)EGameEvent.ShowErrTextDlg;
        public const int SyncPropResult = (int)EGameEvent.RefreshPlayerProperty;
        /// <summary>
        /// The client text from the server arrives with the client global message.
        /// </summary>
        public const int NotifyClientGlobal = (int)EGameEvent.GetClientTextFromSrv;
        public const int ClientInitDone = (int)EGameEvent.CCInitDone;
        public const int AckQuickMatch = (int)EGameEvent.OnAckQuickMatch;
        public const int AckStartDial = (int)EGameEvent.OnAckCreateBattle;
        public const int AckEndBattle = (int)EGameEvent.OnAckEndBattle;
        public const int AckDialStart = (int)EGameEvent.OnNotifyInitGameScene;
        public const int AckGameGo = (int)EGameEvent.OnNotifyStartGameScene;
        public const int NotifyMatchData = (int)EGameEvent.MatchDataChanged;
        public const int AckCreateRewardRace = (int)EGameEvent.GetAckCreateRewardRace;
        public const int AckJoinRewardRace = (int)EGameEvent.GetAckJoinRewardRace;
        public const int AckRewardRaceRegOp = (int)EGameEvent.GetAckRewardRaceRegOp;
        public const int NotifyRewardRaceRoomeState = (int)EGameEvent.GetNotifyRewardRaceRoomeState;
        public const int NotifySignIn = (int)EGameEvent.ShowSignInDailyResult;
        public const int NotifyExchange = (int)EGameEvent.ShowExchangeResult;
        public const int K_AnnounceMessage = (int)EGameEvent.GotNotifyAnnounce;
        public const int T_RankDataForStarPlayers = (int)EGameEvent.GotStarPlayerList;
        public const int NotifyRescueGold = (int)EGameEvent.GotRescueGold;
        public const int AckGetItemInMail = (int)EGameEvent.GotAckGetItemInMail;
        public const int NotifySetPortrait = (int)EGameEvent.GotAckSetPortrait;
        public const int NotifySetSignature = (int)EGameEvent.GotAckSetSignature;
        public const int NotifySetNick = (int)EGameEvent.GotAckSetNick;
        public const int CreatePayOrder = (int)EGameEvent.GotAckCreatePayOrder;
        public const int NotifyResultOfPay = (int)EGameEvent.GotNotifyResultOfPay;
        public const int NotifyGameNotify = (int)EGameEvent.GotNotifyGameNotify;
        public const int NotifyPlayerStatistic = (int)EGameEvent.GotNotifyPlayerStatistic;
        public const int NotifyRoulette = (int)EGameEvent.GotAckRoulette;
        public const int NotifyRankData = (int)EGameEvent.GotRankData;
    }
}
