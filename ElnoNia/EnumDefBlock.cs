using JALNEDOR;
using CyroZa;
 
namespace ElnoNia
{
    /// <summary>
    /// 算法
    /// </summary>
    public enum EAlgorithm
    {
        ClassicPools = 0, // 分数池
        ClassicPoolsWithArmor = 1, // 装甲池算法模型
        BetWithBoss = 2, // BOSS炸弹模型
    }

    /// <summary>
    /// AI模式
    /// </summary>
    public enum EAIMode : ushort
    {
        Null = 0, // 空AI
        Changeless = 1, // 不会改变自己的行为
        Free = 2, // 不间断执行行为
        Move,
        StayForSec,
        MoveToBirthPoint,
        MoveToSpaceAndLeave,
        None = Null
    }

    /// <summary>
    /// appchannel
    /// </summary>
    public enum EAppChannel
    {
        Null = 0,
        Steam = 1,
    }

    /// <summary>
    /// 按键的操作
	/// DO NOT EDIT MANUALLY
    /// </summary>
    public enum EButtonOperation : short
    {
        Null = 0,
        Down = 1, // 按键按下
        Up = 2, // 按键抬起
    }
	public enum EAnimUsage
	{
		Null,
		/** 放置模型 */
		PlaceModel,
		/** 移除线 */
		RemoveLine,
	}
}
