// Stand-in for the game server's lobby: the config pushes a ready client gets (the client's globals,
// room rules, VIP levels, portraits, roulette, exchange shop, daily sign-in, announcements; from
// Tables/), its channel's settings, its order forms and the star players; the configs again when
// the client asks for them (ReqGetClientCfg, sent on leaving the lobby).
using ElnoNia;

namespace GameServer
{
    public sealed class Lobby : Feature
    {
        public override void Register(Server server)
        {
            server.ClientReady += acc => PushConfigs(server, acc);
            server.On<ReqSettingOfChannelMessage>((acc, req) => server.Send(acc, new AckSettingOfChannelMessage { Channel = req.Channel ?? "", CfgDVData = Tables.Bytes("ChannelSetting") }));
            server.On<ReqGetOrderFormMessage>((acc, req) => server.Send(acc, new AckGetOrderFormMessage { WorkNum = req.WorkNum, RoleId = acc.RoleId, TableData = acc.OrderForm.SaveToBinary() }));
            server.On<ReqStarPlayerListMessage>((acc, req) => server.Send(acc, new AckStarPlayerListMessage { ClientAfid = req.ClientAfid, StarPlayers_DVData = Tables.Bytes("StarPlayerList") }));
            server.On<ReqGetClientCfgMessage>((acc, req) =>
            {
                PushConfigs(server, acc);
                server.Send(acc, new AckGetClientCfgMessage { RoleId = acc.RoleId });
            });
        }

        static void PushConfigs(Server server, Account acc)
        {
            server.Send(acc, new NotifyClientGlobalMessage
            {
                ClientGlobalDV = Tables.Bytes("ClientGlobal"),
                RoomRuleDV = Tables.Bytes("RoomRule"),
                BetMultipleSuggestDV = Tables.Bytes("BetMultipleSuggest"),
                ClientTextDV = Tables.Bytes("ClientText"),
                VipCfgBin = Tables.Bytes("VipCfg"),
                FixedPortraitListBin = Tables.Bytes("FixedPortraitList"),
            });
            server.Send(acc, new NotifyCfgFromServerMessage { CfgTblName = "Roulette", CfgBin = Tables.Bytes("Roulette") });
            server.Send(acc, new NotifyExchangeShopCfgMessage { CfgDVData = Tables.Bytes("ExchangeShop"), TitleDVData = Tables.Bytes("ExchangeShopTitle") });
            server.Send(acc, new NotifySignInDailyCfgMessage { CfgDVData = Tables.Bytes("SignInDaily") });
            server.Send(acc, new NotifyAnnounceMessage { AnnounceDV = Tables.Bytes("Announce") });
        }
    }
}
