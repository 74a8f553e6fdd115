/*
 * Holds the string names of the client logic stages. Most reuse the StateId that each stage class
 * passes to its FSMState base, so a name here matches that stage's id; Dummy and B2B are literal
 * strings.
 */
using System;

namespace PWClientLogic
{
    public class ClientStageName
    {
        public const String Dummy = "Dummy";

        public const String Start = LogicStageStart.StateId;
        public const String Login = LogicStageLogin.StateId;

        public const String Lobby = LogicStageLobby.StateId;
        public const String Battle = LogicStageBattle.StateId;

        //other logic stage name
        public const String B2B = "B2B";
        public const String CatchCat = LogicStageCatchCat.StateId;

		public const String SearchOppo = LogicStageSearchOppo.StateId;
    }
}
