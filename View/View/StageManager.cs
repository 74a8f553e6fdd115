/*
 * Holds the view stages by ID and tracks which one is current. Init registers seven stages that
 * share one FSMMachine, then looks up the key Start and makes that stage current; if no stage has
 * that ID, the current stage is null. Shutdown empties the registry and drops the machine and the
 * current stage.
 */
using System.Collections.Generic;
using UnityEngine;

using ElnoNia;
using CyroZa;

namespace View
{
    // 场景管理器  
    public class StageManager
    {
        private ViewStageBase mCurStage = null;
        private Dictionary<string, ViewStageBase> mDicStage = new Dictionary<string, ViewStageBase>();

        private FSMMachine mDummyFSM = new FSMMachine(0f, 0, true);

        //-------------------------------------------------------------
        private void RegStage(ViewStageBase state)
        {
            // A second stage with an ID already present is ignored, and the first registration
            // stays.
            if (mDicStage.ContainsKey(state.GetID()))
            {
                return;
            }

            mDicStage.Add(state.GetID(), state);
        }

        //-------------------------------------------------------------
        public ViewStageBase GetStage(string state_name)
        {
            // An unknown name gives null instead of throwing.
            if (mDicStage.ContainsKey(state_name))
            {
                return mDicStage[state_name];
            }

            return null;
        }

        //-------------------------------------------------------------
        public ViewStageBase GetCurStage()
        {
            return mCurStage;
        }

        //-------------------------------------------------------------
        public void SetCurStage(ViewStageBase stage) 
        {
            // No stage is entered or left here; the reference is just stored.
            mCurStage = stage;
        }

        //-------------------------------------------------------------
        public bool Init()
        {

            // 注册场景       
            RegStage(new ViewStageStart("Start", mDummyFSM));
            RegStage(new ViewStageLogin("Login", mDummyFSM));
            RegStage(new ViewStageLobby("Lobby", mDummyFSM));
            
            RegStage(new ViewStageBattle("Battle", mDummyFSM));
            RegStage(new ViewStageCatchCat("CatchCat", mDummyFSM));
            RegStage(new ViewStageB2B("B2B", mDummyFSM));
            RegStage(new ViewStageSearchOppo("SearchOppo", mDummyFSM));

            //切换到开始场景  
            SetCurStage(GetStage("Start"));

            return true;
        }

        //-------------------------------------------------------------
        public bool ReStart()
        {
            // Does nothing and reports success.
            return true;
        }

        //-------------------------------------------------------------
        public bool Shutdown()
        {
            mDicStage.Clear();
            // After this, another Init would construct its stages with a null machine.
            mDummyFSM = null;
            mCurStage = null;
            return true;
        }

    }
}
