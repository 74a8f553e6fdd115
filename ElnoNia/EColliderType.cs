/*
 * Collider shapes numbered from 1; the zero default matches no member.
 */
namespace ElnoNia
{
    public enum EColliderType
    {
        SingleObj = 1,
        Circle = 2,
        Ray = 3,
        Box = 4,
        Sector = 5,
    }
}
