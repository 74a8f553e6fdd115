/*
 * Object exposing an id and an avatar check, and taking elapsed-millisecond updates.
 */
namespace JALNEDOR.Base
{
    public interface ILogicObj
    {
        bool IsAvatarObj();
        ulong GetId();
        void InvokeUpdate(long elapse_ms);
    }
}
