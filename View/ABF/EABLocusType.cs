/*
 * Enum backed by short, naming two locations plus Null at zero.
 */
using PWClientLogic;
using CyroZa;
using UnityEngine;
using UnityEngine.Networking;

namespace ABF
{
    public enum EABLocusType : short
    {
        Null,
        PersistentDataPath,
        StreamingAssetsPath,
    }
}
