/*
 * Declares three string name constants in PlatformVN and the EDummyReq enum of request kinds,
 * running from Null to ReqClientReady.
 */
using System;

namespace PWClientLogic
{
    //platform verify name
    public class PlatformVN
    {
        public const String PlayerId = "PlayerId";
        public const String Account = "Account";
        public const String Nick = "Nick"; 
    }

    public enum EDummyReq
    {
        Null,
        ReqLogin,
        ReqEnterGame,
        ReqClientReady
    }
}
