/*
 * Declares a request pairing an EDummyReq identifier with an object-taking callback.
 */
using System;

using JALNEDOR;
using ElnoNia;



namespace PWClientLogic
{
    public class DummyReq
    {
        public EDummyReq ReqId = EDummyReq.Null;
        public System.Action<object> Hander = null;
    }
}
