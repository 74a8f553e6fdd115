/*
 * Shows queued gold awards on the battle panel as up to three columns of stacked coin images, each
 * with a count label. GoldPile2 owns the column objects: Awake turns each child into a pooled
 * column, and PushShowTask queues awards. The front slots in mFrontColumnList hold the visible
 * columns, with slot 0 the newest and leftmost. A small state machine drives the display: Idle
 * picks the next step, PileUp fills a new slot-0 column one coin at a time, Move slides every
 * visible column one slot right, and Fade removes the rightmost column. All states read and write
 * GoldPile2's fields directly, so slot contents and the background list must stay consistent
 * between them.
 */
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace View{

    /// <summary>
    /// References for one column, looked up by the column GameObject's name in mGoldColumnInfoDic.
    /// </summary>
    public class GoldColumnInfo
    {
        public RectTransform mGoldPile;
        public RectTransform mGoldCount;
        public List<RectTransform> mGoldImageList = new List<RectTransform>();
        public Text mGoldCountText;
        public Image mGoldCountImage;
    }

    // 提示显示金币内容
    public struct GoldPileTask
    {
        public GoldPileTask(long g, long m)
        {
            Gold = g;
            Multiple = m;
        }
        public long Gold;
        public long Multiple;
    }

    // 多列金币显示，用于战斗面板的金币显示内容
    public class GoldPile2 : MonoBehaviour
    {
        /// <summary>
        /// Children of a column below this index are coin images; any later child becomes the count
        /// label.
        /// </summary>
        public int MaxGoldCoutInColumn = 25;
        public float MoveSpeed = 500;        
        public float FadeIntervalSec = 1.1f;
        public float GoldImageInterval = 105;
        public float PileUpIntervalSec = 0.07f;

        public const int ColumnCount = 3;
        public const bool Print = false;

        private GoldPileFSM mFSM;

        public List<RectTransform> mBgColumnList = new List<RectTransform>();
        public List<Vector2> mColumnPosList = new List<Vector2>();
        public RectTransform[] mFrontColumnList;
        /// <summary>
        /// Keyed by column name. Dictionary.Add throws on a duplicate name, so sibling columns need
        /// distinct names.
        /// </summary>
        public Dictionary<string, GoldColumnInfo> mGoldColumnInfoDic = new Dictionary<string, GoldColumnInfo>();

        public long mShowGoldCount = 0;
        public int mResidualGoldImageToShow = 0;
        public List<GoldPileTask> mShowTask = new List<GoldPileTask>();
        public float mReqMoveDis = 0;

        private void Awake()
        {
            // 创建状态机
            mFSM = new GoldPileFSM(this, 0, false);
            mFSM.AddState(new GoldPileState_Idle(mFSM, this));
            mFSM.AddState(new GoldPileState_PileUp(mFSM, this));
            mFSM.AddState(new GoldPileState_Move(mFSM, this));
            mFSM.AddState(new GoldPileState_Fade(mFSM, this));
            // Idle is the default state, so the pile stays still while the queue is empty.
            mFSM.SetDefaultState(GoldPileState_Idle.StateId);

            mBgColumnList.Clear();
            mFrontColumnList = new RectTransform[ColumnCount];
            mColumnPosList.Clear();
            mGoldColumnInfoDic.Clear();
            for (int i = 0; i < transform.childCount; ++i)
            {
                RectTransform col_rt = transform.GetChild(i) as RectTransform;
                mBgColumnList.Add(col_rt);
                // Slot positions are read by index, so slot i's position is the starting anchored
                // position of the i-th child.
                mColumnPosList.Add(col_rt.anchoredPosition);

                GoldColumnInfo info = new GoldColumnInfo();
                mGoldColumnInfoDic.Add(col_rt.gameObject.name, info);
                info.mGoldPile = col_rt;

                for (int j = 0; j < col_rt.childCount; ++j)
                {
                    RectTransform rt = col_rt.GetChild(j) as RectTransform;
                    if(j < MaxGoldCoutInColumn)
                    {
                        info.mGoldImageList.Add(rt);
                    }else
                    {
                        // If a column has several children past the image limit, each one
                        // overwrites these fields and the last is kept.
                        info.mGoldCount = rt;
                        info.mGoldCountText = rt.GetComponentInChildren<Text>();
                        info.mGoldCountImage = rt.transform.Find("Image").GetComponentInChildren<Image>();
                        if(null == info.mGoldCountText)
                        {
                            LogHelper.ErrorFormat("Exp3890041 Get text ref failed ! name '{0}'.", GameObjectUtil.GetPath(rt.gameObject));
                        }
                        if(null == info.mGoldCountImage)
                        {
                            LogHelper.ErrorFormat("Exp3890041 Get Image ref failed ! name '{0}'.",
                                GameObjectUtil.GetPath(rt.gameObject));
                        }
                    }
                }
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
            mFSM.UpdateMachine(Time.deltaTime);
        }

        /// <summary>
        /// Clears pending tasks, returns every visible column to the background list, and forces
        /// the machine back to Idle.
        /// </summary>
        public void Reset()
        {
            mShowTask.Clear();
            for (int i = 0; i < mFrontColumnList.Length; ++i)
            {
                ReclaimColumnToBg(i);
            }

            mFSM.ChangeState(GoldPileState_Idle.StateId, false);
        }

        /// <summary>
        /// Image count is max * (gold / multiple) / 8, truncated and clamped to 5..max_image_count.
        /// With max 25: gold 400 and multiple 100 give 12.5, so 12. Gold 100 gives 3.125, raised to
        /// 5. Gold 1000 gives 31.25, capped at 25.
        /// </summary>
        static public int CalGoldImageCount(long gold, long multiple, int max_image_count)
        {
            int val = (int)((double)(max_image_count) * ((double)(gold) / (double)(multiple)) / 8.0);
            if(val < 5)
            {
                val = 5;
            }
            if( val > max_image_count)
            {
                val = max_image_count;
            }
            return val;
        }

        public void PushShowTask(long gold_count, long multiple)
        {
            // 当待显示的任务过多时丢弃小额显示
            if(mShowTask.Count>10)
            {
                int image_count = CalGoldImageCount(gold_count, multiple, MaxGoldCoutInColumn);
                if(image_count < MaxGoldCoutInColumn/3)
                {
                    return;
                }
            }
            mShowTask.Add(new GoldPileTask(gold_count, multiple));
        }

        /// <summary>
        /// Tasks are served first in, first out from index 0. On an empty queue both outputs are 0
        /// and the method returns false.
        /// </summary>
        public bool PopShowTask(out long gold_count,out long multiple)
        {
            gold_count = 0;
            multiple = 0;
            if (mShowTask.Count == 0)
            {
                return false;
            }
            GoldPileTask task = mShowTask[0];
            gold_count = task.Gold;
            multiple = task.Multiple;
            mShowTask.RemoveAt(0);
            return true;
        }

        /// <summary>
        /// Valid only when slot 0 is empty and a task is queued. It pops the task into
        /// mShowGoldCount, sets how many coins PileUp must place, and moves a fresh column from the
        /// background list into slot 0 at slot 0's position.
        /// </summary>
        public RectTransform CreateColumnToFront()
        {
            if(null != GetFrontColumn(0))
            {
                LogHelper.ErrorFormat("Exp8539031 Invalid front column ! ");
                return null;
            }
            mShowGoldCount = 0;
            long multiple = 0;
            if(false == PopShowTask(out mShowGoldCount, out multiple))
            {
                LogHelper.ErrorFormat("Exp8539032 Invalid front column ! ");
                return null;
            }

            mResidualGoldImageToShow = CalGoldImageCount(mShowGoldCount, multiple, MaxGoldCoutInColumn);
            RectTransform rt = PopColumnFromBg();
            mFrontColumnList[0] = rt;
            rt.anchoredPosition = mColumnPosList[0];
       
            return rt;
        }

        /// <summary>
        /// A reused column starts visible but with its label and all coin images hidden, so PileUp
        /// reveals coins from an empty stack.
        /// </summary>
        private void InitColumnPreReUse(RectTransform rt)
        {        
            GameDefine.SetActiveSafe(rt.gameObject, true);
            GoldColumnInfo info = GetGoldColumnInfo(rt.gameObject.name);

            GameDefine.SetActiveSafe(info.mGoldCount.gameObject, false);
            for(int i=0;i<info.mGoldImageList.Count;++i)
            {
                GameDefine.SetActiveSafe(info.mGoldImageList[i].gameObject, false);
            }
        }

        /// <summary>
        /// Columns return to the end of the background list, while PopColumnFromBg takes from the
        /// front, so the physical columns are used in rotation.
        /// </summary>
        public void ReclaimColumnToBg(int col_index)
        {
            RectTransform rt = GetFrontColumn(col_index);
            if (null == rt)
            {
                return;
            }

            GameDefine.SetActiveSafe(rt.gameObject, false);
            PushColumnToBg(rt);
            mFrontColumnList[col_index] = null;
        }

        public RectTransform PopColumnFromBg()
        {
            if(mBgColumnList.Count == 0)
            {
                return null;
            }
            RectTransform col = mBgColumnList[0];
            mBgColumnList.RemoveAt(0);
            InitColumnPreReUse(col);
            return col;
        }

        public void PushColumnToBg(RectTransform rt)
        {
            mBgColumnList.Add(rt);
        }

        public GoldColumnInfo GetGoldColumnInfo(string name)
        {
            GoldColumnInfo info = null;
            mGoldColumnInfoDic.TryGetValue(name, out info);
            return info;

        }

        /// <summary>
        /// Shows coin gold_index at the slot's x and a height of gold_index * GoldImageInterval;
        /// with the default 105, index 3 sits at y 315. An index past the column's image list is
        /// caught and logged.
        /// </summary>
        public void ShowOneGoldInColumn(int column_index, int gold_index)
        {           
            RectTransform column = GetFrontColumn(column_index);
            if(null == column)
            {
                LogHelper.ErrorFormat("Exp3892091 get column failed ! index {0}.", column_index);
                return;
            }
            
            GoldColumnInfo info = GetGoldColumnInfo(column.gameObject.name);
            if (info == null)
            {
                LogHelper.ErrorFormat("Exp3890182 get column info failed ! name '{0}'.", column.gameObject.name);
                return;
            }

            try
            {
                GameDefine.SetActiveSafe(info.mGoldImageList[gold_index].gameObject, true);

                //设置两根列之间的距离
                Vector2 col_pos = mColumnPosList[column_index];
                Vector2 image_pos = new Vector2(
                    col_pos.x
                    , gold_index * GoldImageInterval);
                info.mGoldImageList[gold_index].anchoredPosition = image_pos;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("Exp3890183 " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the highest occupied slot index, or -1 when no slot holds a column. Empty slots
        /// below it are ignored.
        /// </summary>
        public int GetRightColumnIndex()
        {
            int ret = -1;

            for (int i = mFrontColumnList.Length - 1; i >= 0; --i)
            {
                if (null != mFrontColumnList[i])
                {
                    return i;
                }
            }
            return ret;
        }

        /// <summary>
        /// No alpha is applied here. The column is deactivated once alpha falls below 0.0001 and
        /// kept active otherwise.
        /// </summary>
        public void SetGoldColumnAlpha(int col_index, float alpha)
        { 
            RectTransform column = GetFrontColumn(col_index);
            if (null == column)
            {
                LogHelper.ErrorFormat("Exp3892093 get column failed ! index {0}.", col_index);
                return;
            }

            if (alpha < 0.0001f)
            {
                GameDefine.SetActiveSafe(column.gameObject, false);
            }else
            {
                GameDefine.SetActiveSafe(column.gameObject, true);
            }          
        }

        /// <summary>
        /// An out-of-range index, such as the -1 that GetRightColumnIndex returns when no slot
        /// holds a column, is caught and logged and yields null.
        /// </summary>
        public RectTransform GetFrontColumn(int index)
        {
            if (mFrontColumnList.Length == 0)
            {
                return null;
            }
            try
            {
                return mFrontColumnList[index];
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("Exp8355612 " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Counts occupied slots, which need not be next to each other.
        /// </summary>
        public int GetFrontColumnCount()
        {
            int count = 0;
            for(int i=0;i< mFrontColumnList.Length; ++i)
            {
                if(null != mFrontColumnList[i])
                {
                    ++count;
                }
            }
            return count;
        }
    }

    // 状态机
    public abstract class GoldPileState : FSMState
    {
        protected GoldPile2 mGP;

        public GoldPileState(string id
            ,GoldPileFSM control
            , GoldPile2 gp):base(id, control)
        {
            mGP = gp;
        }
    }

    // 状态机
    public class GoldPileFSM : FSMMachine
    {
        GoldPile2 mGP;
        public GoldPileFSM(GoldPile2 gp
            , int fsm_id = 0
            , bool debug_print = false):base(fsm_id, debug_print)
        {
            mGP = gp;
        }

        public override void PostStateEnter(string state)
        {
        }

        public override void PostStateExit(string state)
        {
        }

        public override void PreStateEnter(string state)
        {
        }

        public override void PreStateExit(string state)
        {
        }
    }


    //----------------------------------------------------------------------------------------------

    public class GoldPileState_Idle : GoldPileState
    {
        public const string StateId = "Idle";

        public GoldPileState_Idle(GoldPileFSM control
            , GoldPile2 gp) : base(StateId, control, gp)
        {
        }

        public override void Enter()
        {
        }

        public override void Exit()
        {
        }

        /// <summary>
        /// With tasks waiting, an empty slot 0 starts a new column. Otherwise, fewer than
        /// ColumnCount visible columns means the row can shift right to free slot 0, and a full row
        /// fades out its rightmost column first. With no tasks, remaining columns fade one per Fade
        /// pass until the pile is clear.
        /// </summary>
        public override void Update(float dt)
        {
            if (mGP.mShowTask.Count > 0)
            {
                if (null == mGP.GetFrontColumn(0))
                {
                    myFSM.ChangeState(GoldPileState_PileUp.StateId);
                }
                else if (mGP.GetFrontColumnCount() < GoldPile2.ColumnCount)
                {
                    myFSM.ChangeState(GoldPileState_Move.StateId);
                }
                else
                {
                    myFSM.ChangeState(GoldPileState_Fade.StateId);
                }
            }else
            {
                if(mGP.GetFrontColumnCount()>0)
                {
                    myFSM.ChangeState(GoldPileState_Fade.StateId);
                }
            }
            
        }
    }
    //----------------------------------------------------------------------------------------------
    public class GoldPileState_PileUp : GoldPileState
    {
        public const string StateId = "PileUp";
        private RectTransform mColRT;
        private float mPileUpCDSec;
        private int mTotalGoldImage;
        public GoldPileState_PileUp(GoldPileFSM control
            , GoldPile2 gp) : base(StateId, control, gp)
        {
        }

        public override void Enter()
        {
            mColRT = mGP.CreateColumnToFront();
            mPileUpCDSec = mGP.PileUpIntervalSec;
            mTotalGoldImage = mGP.mResidualGoldImageToShow;

            // 设置金币个数
            GoldColumnInfo info = mGP.GetGoldColumnInfo(mColRT.gameObject.name);
            if (info != null)
            {
                GameDefine.SetActiveSafe(info.mGoldCount.gameObject, true);
                string show_text = string.Empty;
                // Amounts above 1000 show as whole thousands with a k, using integer division:
                // 2500 shows as 2k, while exactly 1000 shows as 1000.
                if(mGP.mShowGoldCount>1000)
                {
                    show_text = (mGP.mShowGoldCount / 1000).ToString() + "k";
                }else
                {
                    show_text = mGP.mShowGoldCount.ToString();
                }
                info.mGoldCountText.text = show_text;
                System.Random rand = new System.Random();
                // Next's upper bound is exclusive, so the label colour index runs from 0 to 3.
                int color_index = rand.Next(0, 4);
                info.mGoldCountImage.color = GameDefine.GetColor(color_index);
             
        
            }
        }

        public override void Exit()
        {
        }

        /// <summary>
        /// One coin is revealed every PileUpIntervalSec. Adding the interval back instead of
        /// resetting keeps the cadence steady when a frame overshoots. Twelve coins at the default
        /// 0.07 s take about 0.84 s, after which control returns to Idle.
        /// </summary>
        public override void Update(float dt)
        {
            if(mGP.mResidualGoldImageToShow<=0)
            {
                myFSM.ChangeState(GoldPileState_Idle.StateId);
                return;
            }

            mPileUpCDSec -= dt;
            if (mPileUpCDSec <= 0)
            {
                mPileUpCDSec += mGP.PileUpIntervalSec;

                // 已经放置的金币个数
                int i = mTotalGoldImage - mGP.mResidualGoldImageToShow;
                mGP.ShowOneGoldInColumn(0,i);

                // 待放置的个数
                mGP.mResidualGoldImageToShow--;
                
            }            
        }
    }

    //----------------------------------------------------------------------------------------------

    public class GoldPileState_Move : GoldPileState
    {
        public const string StateId = "Move";
        static Vector2 MoveDir = new Vector2(1, 0);
        private float mMoveDis;

        public GoldPileState_Move(GoldPileFSM control
            , GoldPile2 gp) : base(StateId, control, gp)
        {
        }

        public override void Enter()
        {
            // The required slide is the x gap between the slot 0 and slot 1 positions.
            mGP.mReqMoveDis = mGP.mColumnPosList[1].x - mGP.mColumnPosList[0].x;
            mMoveDis = 0;
        }

        public override void Exit()
        {
        }

        public override void Update(float dt)
        {
            float distance = mGP.MoveSpeed * dt;
            mMoveDis += distance;
            // While the last slot is occupied, this only logs and returns without moving, because
            // shifting would leave that column no slot to go to.
            if (mGP.mFrontColumnList[mGP.mFrontColumnList.Length-1] != null)
            {
                LogHelper.ErrorFormat("Exp3999098 Font column list is invalid!");
                return;
            }
            // The slide finishes once the next step would reach the required distance. Columns
            // then snap exactly onto the next slot's stored position, so per-frame rounding does
            // not build up. At the default MoveSpeed of 500 and 0.02 s frames, each step is 10
            // units.
            if (mMoveDis + distance >= mGP.mReqMoveDis)
            {
                // 凑整
                for (int i = 0; i < mGP.mFrontColumnList.Length; ++i)
                {
                    if(i == (mGP.mFrontColumnList.Length-1))
                    {
                        continue;
                    }                  
                    RectTransform rt = mGP.mFrontColumnList[i];
                    if (null != rt)
                    {
                        rt.anchoredPosition = mGP.mColumnPosList[i + 1];
                    }
                }

                // 注意循环方向
                for (int i= mGP.mFrontColumnList.Length-1;i>0;--i)
                {
                    mGP.mFrontColumnList[i] = mGP.mFrontColumnList[i - 1];
                }
                mGP.mFrontColumnList[0] = null;
                myFSM.ChangeState(GoldPileState_Idle.StateId);
            }
            else
            {
                // Until the snap, every visible column slides right by MoveSpeed * dt.
                Vector2 move_vect = MoveDir * distance;
                for (int i = 0; i < mGP.mFrontColumnList.Length; ++i)
                {
                    RectTransform rt = mGP.mFrontColumnList[i];
                    if (null != rt)
                    {
                        Vector2 v = rt.anchoredPosition;
                        rt.anchoredPosition = v + move_vect;
                    }
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------

    public class GoldPileState_Fade : GoldPileState
    {
        public const string StateId = "Fade";
        private float mCDSec;
        private int mFadeColumnIndex;


        public GoldPileState_Fade(GoldPileFSM control
            , GoldPile2 gp) : base(StateId, control, gp)
        {
        }

        /// <summary>
        /// Fade targets the rightmost visible column and counts down FadeIntervalSec, 1.1 s by
        /// default.
        /// </summary>
        public override void Enter()
        {
            mCDSec = mGP.FadeIntervalSec;
            mFadeColumnIndex = mGP.GetRightColumnIndex();
        }

        public override void Exit()
        {
        }

        public override void Update(float dt)
        {
            mCDSec -= dt;
            if (mCDSec <= 0)
            {
                mGP.ReclaimColumnToBg(mFadeColumnIndex);
                myFSM.ChangeState(GoldPileState_Idle.StateId);
            }
            else
            {
                // alpha falls from 1 toward 0 as the countdown runs; for example, 0.55 s left of
                // 1.1 gives 0.5.
                float alpha = mCDSec / mGP.FadeIntervalSec;
                mGP.SetGoldColumnAlpha(mFadeColumnIndex, alpha);
            }
        }
    }

}
