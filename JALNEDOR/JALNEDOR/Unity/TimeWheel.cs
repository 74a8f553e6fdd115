/*
 * Schedules one-shot and repeating callbacks on a hierarchical timing wheel with 10 ms ticks.
 * TimeWheel gives each timer an integer id, which is its index in this instance's slot list, and
 * freed slots are reused. Each timer is a timer_t that links an STimerNode into the process-wide
 * TimerWheelManager singleton, so every TimeWheel instance shares the same wheels. Update must be
 * called regularly. It advances the wheels by the elapsed time, moves due nodes to a ready list
 * and runs their callbacks. Timers that still have fires left re-insert themselves before their
 * callback runs.
 */
using System;
using System.Collections.Generic;
using CyroZa;

namespace JALNEDOR.Unity
{
    public class TimeWheel
    {
        public static Int64 GetCurrentTimeMS()
        {
            // Uses local wall-clock time (DateTime.Now), so clock adjustments change what counts
            // as elapsed and when absolute schedule times fall.
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// Slot table: a timer's id is its index here, and null marks a free slot.
        /// </summary>
        private List<timer_t> mTimers = new List<timer_t>();

        /// <summary>
        /// Freed slot indexes, which AddTimer reuses in the order they were freed.
        /// </summary>
        private List<int> mTimerFrees = new List<int>();

        /// <summary>
        /// Counts occupied slots, so timers whose ids were released are not counted.
        /// </summary>
        public int GetTimerCount()
        {
            int num = 0;
            for (int i = 0; i < this.mTimers.Count; i++)
            {
                if (mTimers[i] != null)
                    num++;
            }
            return num;
        }
        /// <summary>
        /// Tick length of the wheels in milliseconds.
        /// </summary>
        const int GRANULARITY = 10;		// in ms

        /// <summary>
        /// Reuses the first freed slot if there is one, otherwise appends. The index is stored on
        /// the timer and returned as its id.
        /// </summary>
        private int AddTimer(timer_t timer)
        {
            int count = mTimers.Count;

            if (mTimerFrees.Count == 0)
            {
                count = this.mTimers.Count;
                mTimers.Add(timer);
            }
            else
            {
                count = mTimerFrees[0];
                mTimerFrees.RemoveAt(0);
                mTimers[count] = timer;
            }
            timer.TimeId = count;
            return count;
        }

        /// <summary>
        /// Frees the slot only if it still holds this timer, since DeleteSchedule may already have
        /// freed it and another timer may have taken it.
        /// </summary>
        private void ReleaseFiredTimer(timer_t timer)
        {
            if (timer != null && timer.TimeId < mTimers.Count && mTimers[timer.TimeId] == timer)
            {
                RemoveTimer(timer.TimeId);
                timer.Content = null;
            }
        }

        private timer_t RemoveTimer(int timerId)
        {
            var timer = this.mTimers[timerId];
            if (timer != null)
            {
                this.mTimers[timerId] = null;
                this.mTimerFrees.Add(timerId);
            }
            return timer;
        }

        /// <summary>
        /// Drives the shared manager, so one call advances timers from every TimeWheel instance.
        /// </summary>
        internal void Update()
        {
            TimerWheelManager.Instance.CheckTimer();
        }

        /// <summary>
        /// Sets the capacity of the node pool shared by all wheels.
        /// </summary>
        public void SetTimeWheelParam(int max_pool_capacity)
        {
            STimerNodeMgr.SetPoolMaxCapacity(max_pool_capacity);
        }

        /**
         * @brief	      dtMs 毫秒后回调(只触发1次)
         * @param		  dtMs	--回调延时间隔
         * @param		  task--回调函数
         * @param		  context--回调函数参数1
         * @date	      2013-06-19 17:19
         * @return         定时器id
         */
        public int ScheduleDelayMs(Int64 dtMs, Action<int, float, object> task, object context)
        {
            // Negative delays are clamped to 0, which fires on the next Update that advances at
            // least one tick.
            dtMs = Math.Max(0, dtMs);

            // 转换成以s为单位
            float delayS = dtMs * 0.001f;

            timer_t timer = null;
            // The wrapper releases the id slot after the single fire, even if the task throws. The
            // local timer is assigned before any fire can happen, so the lambda always sees it.
            timer = new timer_t((id, cost, ctx) =>
            {
                try { if (task != null) task(id, cost, ctx); }
                finally { ReleaseFiredTimer(timer); }
            }, delayS, 0, 1);

            timer.Content=context;

            int timerId = this.AddTimer(timer);

            timer.Start();

            return timerId;
        }

        /**
         * @brief	 指定系统时间毫秒，应用于定时功能
         * @param		timeMs--指定什么时候执行
         * @param		task--回调函数
         * @param		context--回调参数1
         * @date		2014-10-14 
         * @return       定时器id
        */
        public int Schedule(Int64 timeMs, Action<int, float,object> task, object context)
        {
            // 毫秒转换成以s为单位
            float delayS = (timeMs - GetCurrentTimeMS()) * 0.001f;

            // A time already in the past gives a negative delay, which the manager clamps to 0.
            timer_t timer = null;
            timer = new timer_t((id, cost, ctx) =>
            {
                try { if (task != null) task(id, cost, ctx); }
                finally { ReleaseFiredTimer(timer); }
            }, delayS, 0, 1);

            timer.Content = context;

            int timeId = AddTimer(timer);

            timer.Start();

            return timeId;
        }

        /**
             * @brief	 从从第一次触发之后每隔periodS秒触发一次
             * @param		startTimeMs--第一次触发时间
             * @param		periodS	--后续回调间隔
             * @param		task--回调函数
             * @param		context--回调参数1
             * @date		2013-06-19 17:19
             */
        public int ScheduleFixedRate(Int64 startTimeMs, float periodS, Action<int, float, object> task, object context)
        {
            // 毫秒转换成以s为单位
            float delayS = (startTimeMs - GetCurrentTimeMS()) * 0.001f;

            // A count of 0 makes the timer repeat until DeleteSchedule, and the id slot stays
            // taken until then. The first fire comes after the time difference and later fires
            // every periodS.
            timer_t timer = new timer_t(task, delayS, periodS, 0);

            timer.Content = context;

            int timeId = AddTimer(timer);

            timer.Start();

            return timeId;
        }

        /**
             * @brief	 按照指定周期(s)执行任务
             * @param		delayS--延迟delayS秒运行第一次
             * @param		periodS		--后续回调间隔
             * @param		task--回调函数
             * @param		context--回调参数1
             * @date		2013-06-19 17:19
             */
        public  int ScheduleFixedRate(float delayS, float periodS, Action<int, float, object> task, object context)
        {
            // Same as the overload above, but the first delay is given directly in seconds.
            timer_t timer = new timer_t(task, delayS, periodS, 0);

            timer.Content = context;

            int timeId = AddTimer(timer);

            timer.Start();

            return timeId;
        }

        /**
         * @brief	 删除定时器
         * @param		timer_id--定时器id
         * @return	 true--成功 false--失败
         * @date		2013-06-19 17:19
         */
        public bool DeleteSchedule(int timer_id)
        {
            // 超过大小限制
            if (this.mTimers.Count <= timer_id)
                return false;

            // Returns false only for an id past the table; an id whose slot is already free still
            // returns true.
            timer_t timer = this.RemoveTimer(timer_id);

            if (timer != null)
            {
                timer.Content = null;

                // Stop unlinks the node from its list, so the timer will not fire again.
                timer.Stop();
            }
            return true;
        }

        # region

        /// <summary>
        /// 定时器
        /// </summary>
        public class timer_t
        {
            /// <summary>
            /// count is the maximum number of fires, and 0 or less repeats forever. The schedulers
            /// pass 1 for one-shot timers and 0 for periodic ones.
            /// </summary>
            public timer_t(Action<int, float,object> callback, float delayS, float intervalS,int count=0)
            {
                mCallback = callback;
                mDelay = delayS;
                mInterval = intervalS;
                mCount = 0;
                mMax = count;
                mStatus = EStatus.WAITING;
            }

            public int TimeId { get; set; }

            /// <summary>
            /// The delay before the first fire, then the interval; Start uses it as the time until
            /// the next fire.
            /// </summary>
            public float Interval
            {
                get
                {
                    if (mCount == 0)
                    {
                        return mDelay;
                    }
                    return mInterval;
                }
            }

            public object Content { get;set; }

            public enum EStatus
            {
                WAITING = 0,//等待 
                TIME_OUT = 1, //超时
                USER_CANCLE = 2//被取消
            }

            EStatus mStatus = EStatus.WAITING;
            Int64 mStartTime;
            float mDelay;
            float mInterval;

            int mCount;
            int mMax;

            Action<int, float, object> mCallback;

            public EStatus Status
            {
                get
                {
                    return mStatus;
                }
            }

            /// <summary>
            /// The node currently linked for this timer, or null after it fires or is stopped.
            /// </summary>
            STimerNode mTimerNode = null;
            public bool Start()
            {
                mStatus = EStatus.TIME_OUT;

                mStartTime = TimeWheel.GetCurrentTimeMS();
               
                // Each start links a fresh pooled node due Interval seconds from now.
                mTimerNode = TimerWheelManager.Instance.AddTimer(Interval, this);

                return mTimerNode != null;
            }

            public void Stop()
            {
                mStatus = EStatus.USER_CANCLE;

                if (mTimerNode != null)
                {
                    TimerWheelManager.Instance.RemoveTimer(mTimerNode);
                    mTimerNode = null;
                }
            }

            public void Callback(Int64 currentMS)
            {
                // 已经删除
                mTimerNode = null;

                if (mCallback == null)
                {
                    return;
                }

                // 以秒为单位
                float costS = (currentMS - mStartTime) * 0.001f;

                // costS is measured from the previous Start and computed before Start resets it.
                // The count and restart happen before the callback, so a callback that calls Stop
                // cancels the next run. Example: mMax 1 gives mCount 1, which is not below 1, so a
                // one-shot timer does not restart.
                mCount++;
                if (mMax <= 0 || mCount < mMax)
                {
                    Start();
                }

                // Exceptions are logged, so one failing callback does not stop the rest of the
                // ready list.
                try
                {
                    mCallback(TimeId, costS, Content);
                }
                catch (Exception e)
                {
                    Log.Error("Timer callback: exception:" + mCallback.ToString());
                    if (mCallback.Target != null)
                    {
                        Log.Error("On:" + mCallback.Target.ToString());
                    }
                    Log.Error(e.ToString());
                }
            }
        }

        /**
         * @brief	时间轮是由2层组成，分别是l1与l2轮，其中l2轮是定制底层l1轮的精确度，
         * @date        2010.8.12
         */
        const int WHEEL_BITS1 = 8;  //l1 wheel bits  l1轮的bit数 2^8
        /// <summary>
        /// Wheel 0 has 256 spokes of one tick each (2.56 s per turn). Wheels 1 to 4 have 64 spokes
        /// each.
        /// </summary>
        const int WHEEL_BITS2 = 6;  //l2 wheel bits  l2轮的bit数 2^6
        const int WHEEL_SIZE1 = (1 << WHEEL_BITS1); //l1 wheel size  l1轮的大小
        const int WHEEL_SIZE2 = (1 << WHEEL_BITS2); //l2 wheel size  l2轮的大小

        const int WHEEL_MASK1 = (WHEEL_SIZE1 - 1); //l1 wheel mask  l1轮的掩码
        const int WHEEL_MASK2 = (WHEEL_SIZE2 - 1); //l2 wheel mask  l2轮的掩码

        /// <summary>
        /// Five wheels: one fine wheel plus four coarse ones.
        /// </summary>
        const int WHEEL_NUM = 5;  //轮数的个数


        /// <summary>
        /// One wheel level. Each spoke is the sentinel head of a circular doubly linked list, and
        /// spokeindex is the spoke to be processed next.
        /// </summary>
        private class SWheel : IDisposable
        {
            public STimerNode[] spokes ;        //时间轮

            public UInt32 size;          //时间轮的大小
            public UInt32 spokeindex;         //时间脉冲指向下表

            public SWheel(UInt32 n)
            {
                size = n;
                spokeindex = 0;
                spokes = new STimerNode[n];
                // Every spoke starts as an empty self-linked sentinel from the pool.
                for (int i = 0; i < size; i++)
                {
                    spokes[i] = STimerNodeMgr.CreateSTimerNode();
                }
            }

            //不支持伸缩时间轮

            public void Dispose()
            {
                if (spokes != null)
                {
                    // 释放时间轮节点
                    for (int i = 0; i < size; i++)
                    {
                        // Walks each spoke's chain and clears the next link of every listed node.
                        STimerNode wn = spokes[i].next;
                        while (wn != spokes[i])
                        {
                            STimerNode twn = wn;
                            wn = twn.next;
                            twn.next = null;
                        }
                    }

                    // 释放时间轮
                    spokes = null;
                }
            }
        }

        /// <summary>
        /// A node links to itself when empty; dead_time is the absolute due time in milliseconds.
        /// </summary>
        public class STimerNode : IDisposable
        {
            public STimerNode prev;                   //前节点
            public STimerNode next;                   //后节点
            public Int64 dead_time;                 //超时的毫秒数
            public timer_t timer;

            public void Dispose()
            {
                // Reset before going back to the pool, so a reused node starts unlinked.
                Reset();
                STimerNodeMgr.DestroySTimerNode(this);
            }

            public void Reset()
            {
                prev = next = this;
                dead_time = 0;
                timer = null;
            }

            public STimerNode()
            {
                prev = next = this;
            }
            public STimerNode(timer_t t, Int64 dt)
            {
                prev = next = this;
                dead_time = dt;
                timer = t;
            }

            public void Init(timer_t t, Int64 dt)
            {
                prev = next = this;
                dead_time = dt;
                timer = t;
            }
        }

        public class STimerNodeMgr
        {
            static ObjPool<STimerNode> sNodePool = new ObjPool<STimerNode>(32, 1024);
            public static void SetPoolMaxCapacity(int max_capacity)
            {
                sNodePool.SetMaxCapacity(max_capacity);
            }

            /// <summary>
            /// 分配STimerNode对象
            /// </summary>
            /// <returns></returns>
            public static STimerNode CreateSTimerNode()
            {
                // Pooled nodes are reset to self-linked before they are handed out.
                var ret = sNodePool.Create();
                ret.Reset();
                return ret;
            }

            /// <summary>
            /// 释放STimerNode对象
            /// </summary>
            /// <param name="n"></param>
            public static void DestroySTimerNode(STimerNode n)
            {
                sNodePool.Destroy(n);
            }
        }

        public class TimerWheelManager : IDisposable
        {
            /// <summary>
            /// Single process-wide instance; its wheel clock starts when the type is initialized.
            /// </summary>
            static TimerWheelManager sIntance = new TimerWheelManager();
            SWheel[] mWheels;
            Int64 mLastTimeMS;

            public static TimerWheelManager Instance
            {
                get { return sIntance; }
            }

            // 已经准备好的定时器节点
            STimerNode readynodes_ = new STimerNode();

            private TimerWheelManager()
            {
                mLastTimeMS = GetCurrentTimeMS();
                mWheels = new SWheel[WHEEL_NUM];

                //初始化5个时间轮
                mWheels[0] = new SWheel(WHEEL_SIZE1);
                for (int i = 1; i < WHEEL_NUM; i++)
                {
                    mWheels[i] = new SWheel(WHEEL_SIZE2);
                }
            }
            /// <summary>
            /// 添加定时器
            /// </summary>
            /// <param name="delayS"></param>
            /// <param name="timer"></param>
            /// <returns></returns>
            public STimerNode AddTimer(float delayS, timer_t timer)
            {
                STimerNode stn = null;
                // Negative delays become 0. Example: delayS 0.5 gives 500 ms, due at now + 500.
                UInt32 ms = (UInt32)Math.Max(0f, delayS*1000);
                // 绝对超时时间
                Int64 dt = GetCurrentTimeMS() + ms;
                stn = STimerNodeMgr.CreateSTimerNode();
                stn.Init(timer, dt);
                _AddTimerNode(ms, stn);
                return stn;
            }

            public void RemoveTimer(STimerNode node)
            {
                // Unlinks the node from whatever list holds it, either a wheel spoke or the ready
                // list, and leaves its links null.
                if (node == null)
                    return;

                if (node.prev != null)
                {
                    node.prev.next = node.next;
                }

                if (node.next != null)
                {
                    node.next.prev = node.prev;
                }
                node.prev = node.next = null;
                node = null;
            }

            public void CheckTimer()
            {
                Int64 currentMS = GetCurrentTimeMS();
                Int64 delayMS = currentMS - mLastTimeMS;

                // Counts whole ticks since the last check. The remainder carries over because
                // mLastTimeMS grows by 10 per tick rather than jumping to now. Example: 25 ms
                // elapsed gives 2 ticks, with 5 ms left for the next call.
                UInt32 tickCount = (UInt32)(delayMS > 0 ? delayMS / GRANULARITY : 0);

                SWheel wheel = mWheels[0];

                for (int i = 0; i < tickCount; i++)
                {
                    // Every node in the current spoke moves to the ready list without its
                    // dead_time being checked.
                    STimerNode head = wheel.spokes[wheel.spokeindex];
                    STimerNode cur_node = head.next;

                    //处理当前指针指向的链表的所有节点 加入准备队列
                    while (cur_node != head)
                    {
                        STimerNode twn = cur_node;
                        cur_node.prev.next = cur_node.next;
                        cur_node.next.prev = cur_node.prev;

                        cur_node = twn.next;

                        _AddToReadyNode(twn);
                    }

                    //处理当前指针
                    if (++wheel.spokeindex >= wheel.size)
                    {
                        // When wheel 0 finishes a turn, the next spoke of wheel 1 is
                        // redistributed.
                        wheel.spokeindex = 0;
                        Cascade(1);   //第二层脉冲移动
                    }
                    mLastTimeMS += GRANULARITY;
                }
                // Callbacks run only after all ticks are processed, and each gets the current time
                // to compute its cost.
                _DoTimeOutCallBack(currentMS);
            }

            void Dump()
            {
                for (int i = 0; i < WHEEL_NUM; ++i)
                {
                    SWheel wheel = mWheels[i];
                    string msg = string.Format("wheel{0}.size{1}, spokeindex{2}:\n", i, wheel.size, wheel.spokeindex);
                    Log.Debug(msg);

                    for (int j = 0; j < wheel.size; ++j)
                    {
                        STimerNode head = wheel.spokes[j];
                        STimerNode cur_node = head.next;

                        //处理当前指针指向的链表的所有节点
                        if (cur_node != head)
                        {
                            msg = string.Format("       spoke index{0}, addr{1}, next{2}, prev{3}\n", j, head, head.next, head.prev);
                            Log.Debug(msg);
                        }

                        while (cur_node != head)
                        {
                            STimerNode twn = cur_node;
                            msg = string.Format("          node{0}, next{1}, prev{2} interval{3}, dead_time{4}\n", cur_node, cur_node.next, cur_node.prev, twn.timer.Interval, twn.dead_time);
                            Log.Debug(msg);
                            cur_node = twn.next;
                        }
                    }
                }
            }

            public void Dispose()
            {
                for (int i = 0; i < WHEEL_NUM; i++)
                {
                    mWheels[i].Dispose();
                }
            }

            void _AddTimerNode(UInt32 ms, STimerNode node)
            {
                STimerNode wn = null;

                // Picks the wheel by ticks until due: under 256 goes to wheel 0, under 16384 to
                // wheel 1, under 1048576 to wheel 2, under 67108864 to wheel 3, and anything else
                // to wheel 4. << binds looser than *, so WHEEL_SIZE1 << WHEEL_BITS2 * 2 is 256 <<
                // 12.
                UInt32 base_time = ms / GRANULARITY;

                UInt32 max_time1 = WHEEL_SIZE1;
                UInt32 max_time2 = WHEEL_SIZE1 << WHEEL_BITS2;
                UInt32 max_time3 = WHEEL_SIZE1 << WHEEL_BITS2 * 2;
                UInt32 max_time4 = WHEEL_SIZE1 << WHEEL_BITS2 * 3;

                if (base_time < max_time1)
                {
                    // Example: 500 ms is 50 ticks. With spokeindex 10 the node lands on spoke 60,
                    // which CheckTimer handles on its 51st tick from now.
                    UInt32 spoke = (base_time + mWheels[0].spokeindex) & WHEEL_MASK1;
                    wn = mWheels[0].spokes[spoke];
                }
                else if (base_time < max_time2)
                {
                    // Example: 5000 ms is 500 ticks. With wheel 1 at spokeindex 0, ((500 - 256) >>
                    // 8) & 63 = 0, so the node goes to spoke 0.
                    UInt32 spoke = (base_time - max_time1 + mWheels[1].spokeindex * WHEEL_SIZE1) >> WHEEL_BITS1 & WHEEL_MASK2;
                    wn = mWheels[1].spokes[spoke];
                }
                else if (base_time < max_time3)
                {
                    UInt32 spoke = ((base_time - max_time2 + mWheels[2].spokeindex * max_time2) >> WHEEL_BITS1 + WHEEL_BITS2) & 63;
                    wn = mWheels[2].spokes[spoke];
                }
                else if (base_time < max_time4)
                {
                    UInt32 spoke = (UInt32)((base_time - max_time3 + mWheels[3].spokeindex * max_time3) >> (WHEEL_BITS1 + WHEEL_BITS2 * 2)) & 63;
                    wn = mWheels[3].spokes[spoke];
                }
                else
                {
                    UInt32 spoke = (UInt32)((base_time - max_time4 + mWheels[4].spokeindex * max_time4) >> (WHEEL_BITS1 + WHEEL_BITS2 * 3)) & 63;
                    wn = mWheels[4].spokes[spoke];
                }

                // 添加到链表尾部
                node.prev = wn.prev;
                // Inserts just before the sentinel, which is the tail of the circular list.
                wn.prev.next = node;

                node.next = wn;
                wn.prev = node;
            }

            int Cascade(UInt32 wheelindex)
            {
                // CheckTimer calls this with 1 and it recurses upward; indexes outside 1 to 4 end
                // the recursion.
                if (wheelindex < 1 || wheelindex >= WHEEL_NUM)  //一层已经处理完 不是重新放到原始位子
                {
                    return 0;
                }

                SWheel wheel = mWheels[wheelindex];
                int num = 0;

                // Remaining time is measured from the real clock, not from mLastTimeMS.
                Int64 curTimeMS = TimeWheel.GetCurrentTimeMS();

                STimerNode head = wheel.spokes[wheel.spokeindex++];
                STimerNode cur_node = head.next;
                // The sentinel is emptied first because nodes are relinked into other spokes while
                // the old chain is walked through saved next pointers.
                head.next = head.prev = head;  //因为要调整了 所以置空
                while (cur_node != head)
                {
                    STimerNode twn = cur_node;
                    cur_node = twn.next;

                    // Nodes already due go straight to the ready list; the others are placed again
                    // by their remaining time.
                    if (twn.dead_time <= curTimeMS)
                    {
                        _AddToReadyNode(twn);
                    }
                    else
                    {
                        UInt32 interval = (UInt32)(twn.dead_time - curTimeMS);
                        _AddTimerNode(interval, twn);
                        num++;
                    }
                }
                //处理完一层后，指针复位并处理上一层
                if (wheel.spokeindex >= wheel.size)
                {
                    // A full turn of this wheel cascades from the next wheel up.
                    wheel.spokeindex = 0;
                    num += Cascade(++wheelindex);
                }

                return num;
            }

            void _AddToReadyNode(STimerNode node)
            {
                // 添加链表尾部
                node.prev = readynodes_.prev;
                // Same tail insertion as _AddTimerNode, using the ready list sentinel.
                readynodes_.prev.next = node;

                node.next = readynodes_;
                readynodes_.prev = node;
            }

            void _DoTimeOutCallBack(Int64 currentMS)
            {
                var cur_node = readynodes_.next;
                while (cur_node != readynodes_)
                {
                    STimerNode it = cur_node;
                    // next is read after the callback; a restarting timer links a new node
                    // elsewhere, leaving this node's links unchanged.
                    it.timer.Callback(currentMS);
                    cur_node = it.next;
                }
                // Resets the sentinel, which empties the ready list in one step.
                readynodes_.next = readynodes_.prev = readynodes_;
            }
        }
        # endregion
    }
}
