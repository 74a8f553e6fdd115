/*
 * Declares two announcement states: Normal and Deleted.
 */
using JALNEDOR;


namespace JALNEDOR
{
    public enum EAnnounceState
    {
        Normal,
        Deleted,
    }
}
