/*
 * Player operations on a model piece. Values jump to 5 at ModelAccStart and to 10 at
 * ModelLaunchToOpposite, so no member has 3, 4 or 9.
 */
using IntMath;

namespace ElnoNia
{
    public enum EPlayerOperation : int
    {
        Null,
        ModelMoveStart,         /// 滑块开始移动;
        ModelMoveEnd,           /// 滑块停止移动;
        ModelAccStart = 5,      /// 开始加速;
        ModelAccEnd,            /// 结束加速;
        ModelRotateStart,       /// 滑块开始旋转;
        ModelRotateEnd,         /// 滑块结束旋转;

        ModelLaunchToOpposite = 10,  /// 发射;
    }
}
