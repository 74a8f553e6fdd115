/*
 * Role states: normal, deleted or limited, with Normal as the zero default.
 */
namespace JALNEDOR
{
    public enum RoleStatus
    {
        Normal = 0,
        Deleted = 1,
        Limit = 2,
    }
}
