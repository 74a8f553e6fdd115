/*
 * Forwards one game board's activity to remote servers. SendRecordEvent boxes each record event
 * into a tick-bucket submission for the GS connection. It drops the event instead when the board
 * is locking human input. Update runs only while the board's game is Running, at most once per 1.5
 * seconds. It compares the board's gold and coupon income points with targets built from its
 * average gold consumption. Any shortfall goes out through ReqIncomePoint on the gate connection.
 * The board passed to the constructor is read by every call.
 */
using System;

using JALNEDOR;



using PWClientLogic;

using CyroZa;


namespace ElnoNia
{
    public class BlockGameBoardEventSenderRemote : BlockGameBoardEventSender
    {
        private CmpGameBoardAirBattle mCmpBoard = null;

        public BlockGameBoardEventSenderRemote(CmpGameBoardAirBattle cmp_board)
        {
            this.mCmpBoard = cmp_board;
        }

        /// <summary>
        /// Both amounts travel in one message, sent to the gate rather than to the GS connection
        /// that carries record events.
        /// </summary>
        public override void ReqIncomePoint(long gold_ip_req,          long coupon_ip_req)
        {
            var req = new ReqGetIncomePointMessage();
            req.ReqGoldIP = gold_ip_req;
            req.ReqCouponIP = coupon_ip_req;
            LogicSingleton<ClientLogicCore>.Inst.client.SendCustomMsgToGate(req);
        }

        public override void SendRecordEvent(RecordEvent re)
        {
            if (this.mCmpBoard.LockHumanInput())
            {
                return;
            }
            // Only events other than the tick-bucket tail are logged, and only for boards that opt
            // into printing.
            if (re.GetEventType() != ERecordEventType.TickBucketTail)
            {
                if (CmpGameBoardAirBattle.NeedPrintEvent(this.mCmpBoard.boardIndex))
                {
                    LogHelper.InfoFormat("Pre send re to arbiter : my role {0}, board {1}, tail {2}. re-n {3}, time {4}. re '{5}'."
                        , this.mCmpBoard.roleId, this.mCmpBoard.boardIndex, re.Tick
                        , re.mNum, TimeUtil.GetCurrentTimeMS(),
                        re);
                }
            }
            // Every event that passes the lock check is sent, tick-bucket tails included, whether
            // or not it was logged.
            var req = new ReqSubmitTickBucketInputMessage();
            req.EventBox = RecordEvent.ToBox(re);
            LogicSingleton<ClientLogicCore>.Inst.client.SendCustomMsgToGS(req);
        }

        /// <summary>
        /// Starting at MinValue makes the first Running Update send a request at once.
        /// </summary>
        private DateTime mLastReqGetIncomePoint = DateTime.MinValue;
        public override void Update(long ElapseMSInput)
        {
            if (this.mCmpBoard.gameStatus != EGameStatus.Running)
            {
                return;
            }

            var now = System.DateTime.Now;

            if ((now - mLastReqGetIncomePoint).TotalSeconds > 1.5)
            {
                mLastReqGetIncomePoint = now;
                //给点时间对局可以扣款。
                //留出10%左右的误差：请求 1.5s 内的收入，只应对请求 1.2s内的支出，应付17.2%左右的款。
                //建议自己站位超前那么 17% 左右。

                //下面是绝对够用的。
                var bullet_points_1s = this.mCmpBoard.GetAvgGoldConsumeForOneSec()
                    * 50.0;
                // Worked example: average consumption 2 gives 100 points; with rate 0.25, gold_req
                // is 75 and coupon_req is 25.
                var coupon_rate = (double)CyroZa.LogicSingleton<ClientLogicCore>.Inst
                    .channelSetting
                    .TableFieldGetFloat("ChannelSettingCfg", 0, "CouponRate");

                if (coupon_rate < 0.1)
                    coupon_rate = 0.1; //最少留10%的钱。
                                       //然后给 gold 添加金钱。
                var gold_req = (long)(bullet_points_1s * (1 - coupon_rate)); //暂时只想要这么多钱。
                long gold_ip_req = 0;
                // Only the shortfall is requested; at or above target the amount stays zero, never
                // negative.
                if (this.mCmpBoard.goldIP < gold_req)
                {
                    gold_ip_req = gold_req - this.mCmpBoard.goldIP;
                } //给 coupon 添加优惠卷。

                var coupon_req = (long)(bullet_points_1s * (coupon_rate));
                long coupon_ip_req = 0;
                if (this.mCmpBoard.couponIP < coupon_req)
                {
                    coupon_ip_req = coupon_req - this.mCmpBoard.couponIP;
                }

                // The timestamp has already advanced, so skipping the send still waits 1.5 seconds
                // before the next check.
                if (gold_ip_req != 0
                    || coupon_ip_req != 0)
                {
                    this.ReqIncomePoint(gold_ip_req, coupon_ip_req);
                }
            }
        }
    }

}
