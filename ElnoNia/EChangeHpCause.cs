/*
 * Cause of a hit-point change; Null is zero, others count upward.
 */
namespace ElnoNia
{
    public enum EChangeHpCause
    {
        Null = 0,
        BulletHit,
        Cure,
        Collision,
        Bomb,
        OutOfScreen,
    }
}
