/*
 * Holds request and acknowledgement message ids and a per-tick input message. The message carries
 * a list of int config ids and can be written to and read from an XStream. Saving writes the count
 * and then each id; loading reads them back in the same order.
 */
using CyroZa;
using IntMath;

using VectorI2 = UnityEngine.Vector2Int;
using VectorI3 = UnityEngine.Vector3Int;

namespace ElnoNia
{
    public class BlockCustomMsg
    {
        /// <summary>
        /// Ids come in request/ack pairs, where each ack is its request id plus one.
        /// </summary>
        public const int ReqMatchPlayerSingle       = 10200;
        public const int AckMathPlayerSingle        = 10201;
        public const int ReqStartGame               = 10204;
        public const int AckStartGame               = 10205;
        public const int ReqTickBunchInput          = 10206;
        public const int AckTickBunchInput          = 10207;

        public class TickBunchInput
        {
            public int Save(XStream s)
            {
                int count = mPushModelCfgIdList.Count;
                s.Write(count);
                for(int i = 0; i < count; ++i)
                {
                    s.Write(mPushModelCfgIdList[i]);
                }
                return 0;
            }

            /// <summary>
            /// Returns 0 on success, 1005 if the count cannot be read and 1007 if an id cannot be
            /// read. After a failure the list holds the ids read before it.
            /// </summary>
            public int Load(XStream s)
            {
                mPushModelCfgIdList.Clear();

                int count = 0;
                if (!s.Read(ref count))
                {
                    return 1005;
                }
                for(int i = 0; i < count; ++i)
                {
                    int cfgId = 0;
                    if (!s.Read(ref cfgId))
                        return 1007;

                    mPushModelCfgIdList.Add(cfgId);
                }
                return 0;
            }

            public ListEx<int> mPushModelCfgIdList = new ListEx<int>();
        }
    }
}
