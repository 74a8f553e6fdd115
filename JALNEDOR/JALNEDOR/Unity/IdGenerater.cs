/*
 * Forwards id generation to UIDGen.GetId, so ids share its layout and lock.
 */
namespace JALNEDOR.Unity
{
    public static class IdGenerater
    {
        public static long GenerateId() 
        {
            return UIDGen.GetId();
        }
    }
}
