using IntMath;

namespace ElnoNia
{
    /// 玩法逻辑相关的;
    public enum EBoardWorkType : uint
    {
        /// <summary>
        /// Power-of-two values so kinds of work combine as bit flags; All sets every bit.
        /// </summary>
        Null = 0,
        WaitAnim = 1,           /// 等待动画
        DropEle = 2,            /// 下落元素
        Boom = 4,               /// 爆炸
        KnockEle = 8,           /// 撞击挤压
        RainbowTransform = 16,  /// 彩虹转换
        SwitchEle = 32,         /// 强制交换
        EliminateEle = 64,      /// 消除元素;
        FindPropose = 128,      /// 寻找提示;
        Propose = 256,          /// 提示;
        All = uint.MaxValue,
    }
}
