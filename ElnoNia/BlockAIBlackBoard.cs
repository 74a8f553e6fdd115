/*
 * Process-wide singleton blackboard for the block AI: it shares one RandomNumber, which the wait
 * actions read to pick delays, plus the start model count, a target column and rotation, and the
 * current list of tree nodes to carry out.
 */
using System.Collections.Generic;
using System;
using CyroZa;


namespace ElnoNia
{
    public class BlockAIBlackBoard : JALNEDOR.Singleton<BlockAIBlackBoard>
    {
        /// <summary>
        /// The int cast binds before the remainder, so the seed lies in -99..99.
        /// </summary>
        private RandomNumber mRandom = new RandomNumber((int)DateTime.Now.Ticks % 100);
        public RandomNumber random
        {
            get
            {
                return mRandom;
            }
        }
        private int mStartModelNum = -1;
        public int startModelNum
        {
            get
            {
                return mStartModelNum;
            }
        }
        public void SetStartModelNum(int v)
        {
            if (LogicSingleton<DebugConfig>.Inst.TestGameTree) LogHelper.InfoFormat("Set start model num : {0}.", mStartModelNum);
            mStartModelNum = v;
        }

        // 目的地为(mDesX,mDesRotate)
        public int mDesX = -1;
        public int mDesRotate = -1;

        // 当前的操作列表
        public List<GameTreeNode> mOpNodeList = new List<GameTreeNode>();

        protected override void OnCreate()
        {
            
        }

        protected override void OnDispose()
        {
            
        }
    }
}
