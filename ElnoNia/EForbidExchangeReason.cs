/*
 * Reasons an exchange is refused. Every value is set explicitly and the numbers skip, so a
 * member's number cannot be inferred from its position. Null is 0 and Unknown is 30.
 */
namespace ElnoNia
{
    public enum EForbidExchangeReason
    {
        Null = 0,
        InvalidCommodityId = 1,
        NoFund = 3,     //资金不足
        NoEnoughDailyWithdrawCount = 4,     // 没有剩余的提现次数了
        NoEnoughRechargeSum = 5,            // 没有足够的充值数量
        LockByCD = 9,                       // CD时间未到
        LockedByVIPLevel = 10,              // VIP等级不足
        BuyCountInDayOverflow = 13,         // 当日应购次数已满
        BuyCountOverflow = 14,              // 可购次数上限
        WithdrawCountOverflow = 16,          // 天限提现次数发放额度已满
        AccPointExchangeOverflow = 17,      // 超出每日积分置换上限
        Unknown = 30,
    }
}
