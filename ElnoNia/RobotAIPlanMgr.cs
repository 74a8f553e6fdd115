/*
 * Runs robot plans one at a time from a front list, walked by mCurPlanIndex, and a background list
 * that takes over as soon as it holds a plan. Each Update first lets a waiting background list
 * preempt the front list by stopping it and swapping the two lists. It then advances the current
 * plan through its states: it counts down a PreReady freeze, enters a Ready plan, updates a
 * Running one, and moves past an Ended one. Ended plans stay in the list and only the index moves
 * on, so the list keeps a history until it is stopped. Exceptions thrown by plan hooks during
 * Update are logged rather than passed to the caller.
 */
using CyroZa;
using JALNEDOR;
using System;

namespace ElnoNia
{
    public class RobotAIPlanMgr
    {
        private ListEx<RobotAIPlan> mPlanList = new ListEx<RobotAIPlan>();
        private ListEx<RobotAIPlan> mPlanListBg = new ListEx<RobotAIPlan>();

        private int mCurPlanIndex = 0;

        public RobotAIPlanMgr()
        {
        }

        #region query
        /// <summary>
        /// Returns the plan at cur_index, or null when the list is empty or the index is out of
        /// range; the background list is always read at index 0.
        /// </summary>
        private static RobotAIPlan GetFirstPlan(ListEx<RobotAIPlan> plan_list, int cur_index)
        {
            if (plan_list.Count == 0)
                return null;
            if (cur_index < 0 || cur_index >= plan_list.Count)
                return null;
            RobotAIPlan toRet = plan_list[cur_index];
            return toRet;
        }
        public int GetFrontPlanCount()
        {
            return mPlanList.Count;
        }
        public int GetBgPlanCount()
        {
            return mPlanListBg.Count;
        }
        public RobotAIPlan GetCurPlan()
        {
            return GetFirstPlan(mPlanList, mCurPlanIndex);
        }
        public string GetCurPlanName()
        {
            RobotAIPlan plan = GetCurPlan();
            if (plan != null)
                return plan.GetName();
            return "";
        }
        public RobotAIPlan GetCurBgPlan()
        {
            return GetFirstPlan(mPlanListBg, 0);
        }
        public RobotAIPlan GetPlan(int index)
        {
            if (index >= 0 && index < mPlanList.Count)
                return mPlanList[index];
            return null;
        }

        public RobotAIPlan GetPlanByName(string name)
        {
            for (int i = 0; i < mPlanList.Count; i++)
            {
                RobotAIPlan plan = mPlanList[i];
                if (plan.GetName() == name)
                    return plan;
            }
            return null;
        }
        /// <summary>
        /// With unended_only set, Ended plans are skipped; otherwise any plan with a matching type
        /// name counts, including ones already finished.
        /// </summary>
        public bool FindPlanByName(string name, bool unended_only)
        {
            int idx = 0;
            while (idx < mPlanList.Count)
            {
                RobotAIPlan plan = mPlanList[idx];
                bool is_ended = RobotAIPlanState.Ended == plan.State;
                if (unended_only && is_ended)
                {
                    idx++;
                    continue;
                }
                if (plan.GetName() == name)
                    return true;
                idx++;
            }
            return false;
        }
        #endregion

        public void PushFrontPlan(RobotAIPlan plan)
        {
            mPlanList.Add(plan);
            plan.OnPush();
        }

        public void PushBgPlan(RobotAIPlan plan)
        {
            mPlanListBg.Add(plan);
            if (RobotAIPlanState.PreReady == plan.State)
            {
            }
            plan.OnPush();
        }

        //stop all plans and remove its.
        public void StopAndClearAllPlans(string reason)
        {
            // Only the current front plan gets OnExit through StopCurPlanList; background plans
            // are dropped without OnExit.
            if (mPlanList.Count > 0)
                StopCurPlanList(reason);
            mPlanListBg.Clear();
        }

        /// <summary>
        /// Skips the freeze countdown for the current front plan and the first background plan if
        /// either is PreReady.
        /// </summary>
        public void UnfreezePlan()
        {
            RobotAIPlan plan = GetCurPlan();
            if (plan != null && RobotAIPlanState.PreReady == plan.State)
            {
                plan.SetState(RobotAIPlanState.Ready);
            }
            plan = GetCurBgPlan();
            if (plan != null && RobotAIPlanState.PreReady == plan.State)
            {
                plan.SetState(RobotAIPlanState.Ready);
            }
        }

        public void StopCurPlanList(string reason)
        {
            RobotAIPlan plan = GetCurPlan();
            if (plan != null && RobotAIPlanState.Ready == plan.State)
            {
            }
            // Only the current plan is exited: later plans were never entered, and earlier ones
            // are already Ended.
            EndCurPlan();
            mPlanList.Clear();
            mCurPlanIndex = 0;
        }

        public bool IsAllPlansDone()
        {
            // Example: with two front plans and the index at 2, and nothing in the background
            // list, all plans are done; an empty front list with index 0 also counts as done.
            return mCurPlanIndex >= mPlanList.Count && mPlanListBg.Count == 0;
        }
        public void EndCurPlan()
        {

            // When the index has passed every plan this does nothing, and an already Ended plan
            // isn't exited twice.
            if (mCurPlanIndex < 0 || mCurPlanIndex >= mPlanList.Count)
                return;
            RobotAIPlan plan = mPlanList[mCurPlanIndex];
            if (RobotAIPlanState.Ended != plan.State)
            {
                plan.OnExit();
                plan.SetState(RobotAIPlanState.Ended);
            }
        }

        public RobotAIPlan JumpToNextPlan()
        {
            // The index advances even past the end, so after the last plan it stays at Count and
            // GetCurPlan returns null from then on.
            mCurPlanIndex++;
            if (mCurPlanIndex < 0 || mCurPlanIndex >= mPlanList.Count)
                return null;
            RobotAIPlan plan = mPlanList[mCurPlanIndex];
            Singleton<LogHelper>.Inst.Log.InfoFormat("Plan Mgr : Jump to next plan. '{0}', state '{1}'.", plan.GetType().ToString(), plan.State);
            // Only a Ready plan is entered here; a PreReady plan is returned unchanged, Update
            // logs an invalid-state error for it once, and its countdown starts on the next
            // Update.
            if (RobotAIPlanState.Ready == plan.State)
            {
                Singleton<LogHelper>.Inst.Log.InfoFormat("Pre enter plan : {0}", plan.GetType().ToString());
                plan.OnEnter();
                plan.SetState(RobotAIPlanState.Running);
            }
            return plan;
        }

        public void Update(long elapse_ms)
        {
            try
            {
                // A waiting background list preempts the front list: the front list is stopped
                // (current plan exited, list cleared, index 0), then the lists are swapped, so the
                // old front list, now empty, becomes the new background list.
                if (mPlanListBg.Count > 0)
                {
                    if (mPlanList.Count > 0)
                        StopCurPlanList("Switch to plan-list-bg.");
                    ListEx<RobotAIPlan> tmp = mPlanList;
                    mPlanList = mPlanListBg;
                    mPlanListBg = tmp;
                }
                RobotAIPlan plan = GetCurPlan();
                if (plan == null)
                {
                    return;
                }
                if (RobotAIPlanState.PreReady == plan.State)
                {
                    // Example: a 3000 ms freeze with 16 ms frames reaches 0 or below after 188
                    // updates (188 × 16 = 3008); the plan then turns Ready and is entered on the
                    // following Update.
                    long frozen_tot_ms = plan.FrozenTotMS;
                    plan.SetFrozenTotMS(frozen_tot_ms - elapse_ms);
                    if (plan.FrozenTotMS <= 0)
                    {
                        plan.SetState(RobotAIPlanState.Ready);
                    }
                    return;
                }
                if (RobotAIPlanState.Ended == plan.State)
                {
                    // After an Ended plan, the next plan is entered if Ready and then updated in
                    // this same call.
                    plan = JumpToNextPlan();
                    if (plan == null)
                    {
                        Singleton<LogHelper>.Inst.Log.InfoFormat("Plan Mgr : Plan list is empty now.");
                        return;
                    }
                }
                else if (RobotAIPlanState.Ready == plan.State)
                {
                    Singleton<LogHelper>.Inst.Log.InfoFormat("Pre enter plan : {0}", plan.GetType().ToString());
                    plan.OnEnter();
                    plan.SetState(RobotAIPlanState.Running);
                }
                if (RobotAIPlanState.Running != plan.State)
                {
                    Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp49029873215 Invalid ai plan state. Index {0}, state {1}. Plan '{2}'.", mCurPlanIndex, plan.State, plan.GetName());
                }
                else
                {
                    // Ended from OnUpdate runs OnExit at once, but moving to the next plan waits
                    // for the next Update.
                    RobotAIPlanState ret = plan.OnUpdate(elapse_ms);
                    if (RobotAIPlanState.Ended == ret)
                    {
                        EndCurPlan();
                    }
                }
            }
            catch (Exception exp)
            {
                // The manager keeps whatever state it reached before the throw, and the next
                // Update carries on from there.
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp8905223 Exp raised : " + exp.Message);
                Singleton<LogHelper>.Inst.Log.ErrorFormat(exp.StackTrace);
            }
        }

        public void OnLogicEvent(int event_id, object[] args)
        {
            RobotAIPlan plan = GetCurPlan();
            // Events reach only the current front plan and only while it is Running; waiting
            // background plans and PreReady or Ended plans get none.
            if (plan != null && RobotAIPlanState.Running == plan.State)
            {
                plan.OnLogicEvent(event_id, args);
            }
        }
    }
}
