/*
 * Holds a timed callback queue for grids and the board's state machine. CheckReactionCDMgr keeps a
 * list of grids, each with a countdown that starts at CDMSMax milliseconds, and calls its handler
 * with a grid once that countdown reaches zero. BoardStateMgr builds the five board states around
 * one board, starts in Idle, and forwards state enter and exit hooks to the board's view as logic
 * events. Init must run before any state change, because those hooks read the board that Init
 * stores.
 */
using System;
using System.Collections.Generic;
using ElnoNia;
using CyroZa;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    public class CheckReactionCD
    {
        public VectorI2 Grid;
        public long CDMS;

        public CheckReactionCD(VectorI2 g, long cdms)
        {
            Grid = g;
            CDMS = cdms;
        }

        /// <summary>
        /// Orders entries by remaining time, ascending: a negative result puts the entry that
        /// expires sooner first.
        /// </summary>
        public static int Compare(CheckReactionCD a, CheckReactionCD b)
        {
            return (int)(a.CDMS - b.CDMS);
        }
    }

    public class CheckReactionCDMgr
    {
        public delegate void CheckReactionHandler(VectorI2 g);
        public const long CDMSMax = 250;

        CheckReactionHandler mHandler;
        List<CheckReactionCD> mList = new List<CheckReactionCD>();

        public CheckReactionCDMgr(CheckReactionHandler handler)
        {
            mHandler = handler;
        }
        
        /// <summary>
        /// Duplicates are not checked, so adding the same grid twice calls the handler twice.
        /// Sorting keeps the entries closest to expiry at the front.
        /// </summary>
        public void Add(VectorI2 g)
        {
            mList.Add(new CheckReactionCD(g, CDMSMax));
            mList.Sort(CheckReactionCD.Compare);
        }

        public void Update(long elapse_ms)
        {
            // The index advances only when nothing was removed, so the entry shifted into slot i
            // is not skipped. Example: an entry added with 250 and then updated with 100 and 200
            // holds 150, then -50, and fires on the second update.
            for(int i = 0; i < mList.Count;)
            {
                var cr = mList[i];
                cr.CDMS -= elapse_ms;
                if (cr.CDMS <= 0)
                {
                    // The handler runs before removal, and entries that expire in the same update
                    // fire in list order.
                    mHandler(cr.Grid);
                    mList.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }
    }
    
    public class BoardStateMgr : FSMMachine
    {

        CmpGameBoardAirBattle mGB;
        BoardStateReaction mBoardStateReaction;
        BoardStateDrop mBoardStateDrop;
        BoardStateIdle mBoardStateIdle;
        BoardStateCreateBombs mBoardStateCreateBombs;
        BoardStateShop mBoardStateShop;

        public BoardStateMgr()
            : base(0, false)
        {

        }

        public int Init(CmpGameBoardAirBattle gb)
        {
           mChangeStateLog = LogicSingleton<DebugConfig>.Inst.FSMLog;
            mGB = gb;
            
            mBoardStateIdle = new BoardStateIdle(this, gb);
            AddState(mBoardStateIdle);

            mBoardStateReaction = new BoardStateReaction(this, gb);
            AddState(mBoardStateReaction);

            mBoardStateDrop = new BoardStateDrop(this, gb);
            AddState(mBoardStateDrop);

            mBoardStateCreateBombs = new BoardStateCreateBombs(this, gb);
            AddState(mBoardStateCreateBombs);

            mBoardStateShop = new BoardStateShop(this, gb);
            AddState(mBoardStateShop);

            SetDefaultState(BoardStateIdle.StateId);

            return 0;
        }
        
        public override void PreStateEnter(string state)
        {
            // Sends STATE_BEFORE_ENTER with an empty argument array, while the other hooks pass
            // the state name.
            mGB.Obj.View.OnLogicEvent((int)EGameEvent.STATE_BEFORE_ENTER, new object[] { });
        }
        
        public override void PostStateEnter(string state)
        {
            if (LogicSingleton<DebugConfig>.Inst.BoardLog)
                LogHelper.InfoFormat("Board post enter : {0}  [+]  [+]  [+]  [+]  [+]  [+]  [+]  [+]", state);

            mGB.Obj.View.OnLogicEvent((int)EGameEvent.BoardStateOnEnter, new object[]{state});
        }
        
        public override void PreStateExit(string state)
        {
            // The view event is raised before the log line, which is the reverse of the order in
            // PostStateEnter.
            mGB.Obj.View.OnLogicEvent((int)EGameEvent.BoardStatePreExit, new object[]{state});

            if (LogicSingleton<DebugConfig>.Inst.BoardLog)
                LogHelper.InfoFormat("Board pre exit : {0}  [ ]  [ ]  [ ]  [ ]  [ ]  [ ]  [ ]  [ ]", state);

        }

        public override void PostStateExit(string state)
        {
        }
    }
}
