/*
 * Leaf red-point node that shows red while the player's roulette count left for the day, the daily
 * maximum minus the count used, is above zero.
 */
using UnityEngine;
using PWClientLogic;
using ElnoNia;

namespace RedPoint
{
    public class ZhuanPanRPNode : RedPointNode
    {
        public ZhuanPanRPNode() { }

        protected override void SetListeners()
        {
            return;
        }

        protected override void UnsetListeners()
        {

        }

        protected override void OnEvaluate()
        {
            CmpBlockPlayerData data = ClientLogicCore.Inst.cmpPlayerData;
            if (null == data)
                return;

            // E.g. a maximum of 3 with 1 used leaves 2 and shows red; null player data leaves
            // ShowRed unchanged.
            int aileft = data.GetRouletteCountInDayMax() - data.GetRouletteCountInDay();
            if (aileft > 0)
            {
                ShowRed = true;
            }
            else
            {
                ShowRed = false;
            }
        }

        protected override void OnAction()
        {
            // This runs after Action has already applied ShowRed, so a change found here reaches
            // the marker on the next pass.
            OnEvaluate();
            return;
        }
    }
}
