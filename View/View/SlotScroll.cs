/*
 * Drives a vertical slot-machine reel of five icons spaced mIconPixInterval apart.
 * mShowIconIndexList maps each slot, from the bottom, to an icon id. Each icon is placed at the
 * head y plus its slot times the interval. Update_Scroll moves the head down by speed times
 * deltaTime. Each time the reel passes one interval, it rotates the slot list so the bottom icon
 * wraps to the top and moves the head back up by one interval. ReqSpeedUp ramps speed linearly to
 * a maximum, and ReqSpeedDown is accepted only at maximum speed. From there the reel decelerates
 * so that the requested icon stops in the middle slot. The S and E keys and the context menu
 * entries trigger these requests for testing.
 */
using UnityEngine;
using CyroZa;

namespace View {
    public class SlotConst
    {
        public const int ICON_COUNT = 5;
    }

    public class SlotScroll : MonoBehaviour
    {
        /// <summary>
        /// Indexed by icon id, not by slot. Every entry must be a RectTransform.
        /// </summary>
        public Transform[] mIconIndex2Prefab = new Transform[SlotConst.ICON_COUNT];

        public int[] mShowIconIndexList = new int[SlotConst.ICON_COUNT];

        /// <summary>
        /// Floor on the slow-down speed in px/s, so the reel keeps moving until it reaches the
        /// target exactly.
        /// </summary>
        public const float SPEED_MINI = 16;
        //中间的位置
        public const int SEL_ICON_INDEX = 2;

        /// <summary>
        /// The pixel spacing between slots. One full cycle of the five icons is 750 px.
        /// </summary>
        float mIconPixInterval = 150f;

        Vector2 mHeadAnchoredPosition = Vector2.zero;
        int[] mTempIconIndexList = new int[SlotConst.ICON_COUNT];

        /// <summary>
        /// The speed at the start of the current phase: 0 when speeding up, and the speed at
        /// request time when slowing down.
        /// </summary>
        float mStartSpeed = 0f;   //use for speed down
        float mMaxSpeed = 0f;
        float mSecToMaxSpeed = 0f;  //use for speed up

        public float mCurSpeed = 0;     //pix/s
        public float mSecSinceStart = 0;

        /// <summary>
        /// Distance moved since the last ReqSpeedUp or ReqSpeedDown.
        /// </summary>
        public float mJourney = 0.0f;
        /// <summary>
        /// Kept equal to -2*interval - head y. It grows as the head moves down, and at one interval
        /// the list rotates.
        /// </summary>
        float mTempJourney = 0f;
        int mReqTargetIconIndex = 0;
        public float mEstimateResidualJourney = 0.0f;
	    ScrollStatus mScrollStatus = ScrollStatus.Init;

        void OnEnable()
        {

        }

        void OnDisable()
        {

        }

        void Start()
        {
            this.PlaceIconList();
        }

        void Update()
        {
            this.Update_Scroll();

            if (Input.GetKeyDown(KeyCode.S))
            {
                this.ReqSpeedUp(3f, 800f);
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                // Picks a target icon from the clock modulo 5, for testing only.
                int target_icon_index = System.Math.Abs((int)System.DateTime.Now.ToBinary() % 5);
                Debug.Log(string.Format("Test Speed Down : target icon index {0} ----------------------", target_icon_index));
                this.ReqSpeedDown(4f, target_icon_index);
            }
        }

        [ContextMenu("TestSpeedUp")]
        public void TestSpeedUp()
        {
            this.ReqSpeedUp(2f, 500);
        }

        [ContextMenu("TestSpeedDown")]
        public void TestSpeedDown()
        {
            int target_icon_index = System.Math.Abs((int)System.DateTime.Now.ToBinary() % 5);
            Debug.Log(string.Format("Test Speed Down : target icon index {0} ----------------------", target_icon_index));
            this.ReqSpeedDown(4f, target_icon_index);
        }

        /// <summary>
        /// 请求加速到最大速度
        /// </summary>
        public void ReqSpeedUp(float SecToMaxSpeed, float MaxSpeed)
        {
            // Spinning starts only from Init or Stopped; calls in any other state are ignored.
            if (this.mScrollStatus != ScrollStatus.Init && this.mScrollStatus != ScrollStatus.Stopped)
            {
                return;
            }
            this.mJourney = 0;
            // This restores the mTempJourney invariant from the current head position. With head y
            // at -300 it gives 0.
            this.mTempJourney = -2 * mIconPixInterval - this.mHeadAnchoredPosition.y;
            this.mStartSpeed = 0f;
            this.mMaxSpeed = MaxSpeed;
            this.mSecToMaxSpeed = SecToMaxSpeed;

            this.mCurSpeed = 0;
            this.mSecSinceStart = 0;

            this.mScrollStatus = ScrollStatus.SpeedUp;
        }

        /// <summary>
        /// 请求减速到所要目标
        /// </summary>
        public void ReqSpeedDown(float req_sec, int target_icon_index)
        {
            if (this.mScrollStatus != ScrollStatus.MaxSpeed)
            {
                return;
            }

            if (target_icon_index < 0)
            {
                return;
            }

            // Slow-downs shorter than 2 seconds are raised to 2.
            if (req_sec < 2f)
            {
                req_sec = 2f;
            }

            if (target_icon_index < 0 || target_icon_index >= this.mIconIndex2Prefab.Length)
            {
                return;
            }

            // mJourney restarts here, so it is measured from the start of the slow-down.
            this.mJourney = 0;
            this.mTempJourney = -2 * mIconPixInterval - this.mHeadAnchoredPosition.y;
            this.mStartSpeed = this.mCurSpeed;

            this.mSecSinceStart = 0;

            // The estimate is the full distance from now to the stop, including a run-out of
            // current speed times req_sec.
            this.mEstimateResidualJourney = this.RefreshEstimateJourneyToStop(target_icon_index, req_sec);
            this.mReqTargetIconIndex = target_icon_index;

            this.mScrollStatus = ScrollStatus.SpeedDown;

            Debug.Log(string.Format("Req speed down : Start speed '{0}', Estimate s {1}, Target icon {2}. ",
                this.mStartSpeed, this.mEstimateResidualJourney,
                this.mReqTargetIconIndex));
        }

        /// <summary>
        /// 刷新减速目标到达的预估路程
        /// </summary>
        private float RefreshEstimateJourneyToStop(int target_icon_index, float req_sec_to_stop)
        {
            // cur_cyc_pix is not used below.
            float cur_cyc_pix = mIconPixInterval * SlotConst.ICON_COUNT;

            // This finds the icon that must sit in slot 0 so that the target lands in slot 2. For
            // target 4 it gives (4+5-2)%5 = 2.
            int select_icon_index = (target_icon_index + SlotConst.ICON_COUNT - SEL_ICON_INDEX) % SlotConst.ICON_COUNT;
            //当前正在显示的第一个
            int current_first_show_icon_index = this.mShowIconIndexList[0];

            float head_anchor_y = (float)this.mHeadAnchoredPosition.y;
            float further_anchor_y = -SEL_ICON_INDEX * mIconPixInterval;
            //距离选中
            float distence_to_sel = -1 * (further_anchor_y - head_anchor_y);
            // This adds one interval for each slot below the one holding select_icon_index.
            // Aligned, with slot 0 holding icon 0 and target 4, the result is 0 + 2*150 = 300
            // before the run-out is added.
            for (int i = 0; i < SlotConst.ICON_COUNT; i++)
            {
                var icon_index = (current_first_show_icon_index + i) % SlotConst.ICON_COUNT;
                if (icon_index == select_icon_index)
                {
                    break;
                }
                distence_to_sel += mIconPixInterval;
            }

            if (req_sec_to_stop > 0)
            {
                distence_to_sel += this.mCurSpeed * req_sec_to_stop;
            }

            return distence_to_sel;
        }

        void Update_Scroll()
        {
            this.mSecSinceStart += Time.deltaTime;

            float accelerate = 0f;
            var cur_avg_speed = this.mStartSpeed * 0.5f;

            int current_first_show_icon_index = this.mShowIconIndexList[0];
            int ReqTargetIconIndex = (mReqTargetIconIndex - SEL_ICON_INDEX + SlotConst.ICON_COUNT) % SlotConst.ICON_COUNT;

            var cur_speed = mCurSpeed;

            if (this.mScrollStatus == ScrollStatus.SpeedUp)
            {
                if (this.mSecToMaxSpeed <= 0f)
                {
                    return;
                }
                // ReqSpeedUp(3, 800) gives about 266.7 px/s², so full speed is reached after 3 s.
                // A non-positive ramp time returns before any movement.
                accelerate = this.mMaxSpeed / this.mSecToMaxSpeed;

                cur_speed = this.mStartSpeed + accelerate * this.mSecSinceStart;

                if (cur_speed > this.mMaxSpeed)
                {
                    cur_speed = this.mMaxSpeed;
                    this.mScrollStatus = ScrollStatus.MaxSpeed;
                }
            }
            else if (this.mScrollStatus == ScrollStatus.SpeedDown)
            {
                //计算趋近于目标的减速
                var est_sec_to_stop = 2f * this.mEstimateResidualJourney / this.mCurSpeed;
                accelerate = -1f * this.mStartSpeed / est_sec_to_stop;
                cur_speed = this.mStartSpeed + accelerate * this.mSecSinceStart;

                // The clamp keeps the reel crawling rather than stopping short of the target.
                if (cur_speed <= SPEED_MINI)
                {
                    cur_speed = SPEED_MINI;
                }
            }

            this.mCurSpeed = cur_speed;

            if (this.mScrollStatus != ScrollStatus.Init)
            {
                var dis = this.mCurSpeed * Time.deltaTime;
                if (this.mScrollStatus == ScrollStatus.SpeedDown)
                {
                    // After 95% of the estimate, the estimate is replaced by the exact remaining
                    // distance to alignment, with no run-out. The test then stays true, so that
                    // distance is recomputed each frame.
                    if (this.mJourney > 0.95f * mEstimateResidualJourney)
                    {
                        this.mEstimateResidualJourney = this.RefreshEstimateJourneyToStop(this.mReqTargetIconIndex, 0);
                    }
                    // The last step is cut to exactly the remaining distance, so the reel stops
                    // with the target aligned in the middle slot.
                    if (this.mEstimateResidualJourney <= dis)
                    {
                        LogHelper.InfoFormat("Slot Scroll : Stop here, estimate r y {0}. head y {1}.",
                            this.mEstimateResidualJourney, this.mHeadAnchoredPosition.y);
                        dis = this.mEstimateResidualJourney;

                        this.mScrollStatus = ScrollStatus.Stopped;
                    }
                }
                this.mJourney += dis;
                this.mTempJourney = this.mTempJourney + dis;
                this.mHeadAnchoredPosition.y -= dis;
                // A loop, because at high speed one frame can pass several intervals.
                while (this.mTempJourney >= mIconPixInterval)
                {
                    this.mTempJourney -= mIconPixInterval;
                    System.Array.Copy(this.mShowIconIndexList, this.mTempIconIndexList, SlotConst.ICON_COUNT);
                    for (int i = 0; i < SlotConst.ICON_COUNT; i++)
                    {
                        // Slot i takes the icon from slot i+1, and the bottom icon wraps to the
                        // top. Raising the head by one interval keeps every on-screen position
                        // continuous.
                        this.mShowIconIndexList[i] = this.mTempIconIndexList[(i + 1) % 5];
                    }
                    this.mHeadAnchoredPosition.y += mIconPixInterval;
                }

                this.RefreshPosOfIconList();
            }
        }


        private void PlaceIconList()
        {
            RectTransform tsfRF = this.transform as RectTransform;
            if (null == tsfRF)
            {
                return;
            }
            Debug.Log(string.Format("Father anchoredPosition '{0}', ", tsfRF.anchoredPosition));

            // Head y of -300 puts the middle slot at y 0 and the slots at -300 to 300.
            // mTempJourney of 0 matches the invariant at this head position.
            mHeadAnchoredPosition = new Vector2(0, -2 * mIconPixInterval);
            this.mJourney = 0;
            this.mTempJourney = 0;
            for (int i = 0; i < SlotConst.ICON_COUNT; i++)
            {
                this.mShowIconIndexList[i] = i;
            }

            this.RefreshPosOfIconList();
        }

        private void RefreshPosOfIconList()
        {
            for (int i = 0; i < this.mShowIconIndexList.Length; i++)
            {
                var icon_index = this.mShowIconIndexList[i];

                RectTransform rfTransform = this.mIconIndex2Prefab[icon_index] as RectTransform;

                // Slot i sits i intervals above the head, so a larger slot index is higher on
                // screen.
                var anchored_pos_y = this.mHeadAnchoredPosition.y + i * mIconPixInterval;
                rfTransform.anchoredPosition = new Vector2(0, anchored_pos_y);
            }
        }
    }
}
