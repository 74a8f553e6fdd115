/*
 * Object manager for client logic objects. Ids come from UIDGen, and a first-in, first-out queue
 * holds spare ids that callers push in for later use.
 */
using JALNEDOR;
using System.Collections.Generic;
using ElnoNia;
using CyroZa;
using GarteVik;

namespace PWClientLogic
{
    public class ClientObjMgr : LogicObjMgr
    {
        public ClientObjMgr(ILogger log) : base(log)
        {
        }

        override public ulong GenUID()
        {
            return (ulong)UIDGen.GetId();
        }

        private Queue<ulong> mBackupIdQueue = new Queue<ulong>();

        public int GetBackupIdCount()
        {
            return mBackupIdQueue.Count;
        }

        public void PushBackupId(ulong id)
        {
            mBackupIdQueue.Enqueue(id);
        }

        public ulong PopBackupId()
        {
            // An empty queue logs an error and returns 0, so callers must treat 0 as meaning no
            // id.
            if (mBackupIdQueue.Count == 0)
            {
                LogHelper.Inst.Log.ErrorFormat("Exp8398664 Client has no backup id !");
                return 0;
            }

            ulong id = mBackupIdQueue.Dequeue();

            return id;
        }

    }

}
