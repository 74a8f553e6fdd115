/*
 * Behaviour-tree precondition that passes when an object should be reclaimed. The static
 * NeedReclaim does the check and is shared with Precondition_DoNotNeedReclaim.
 */
using System.Collections.Concurrent;

namespace ElnoNia
{
    public class Precondition_NeedReclaim : AIBTPrecondition
    {
        private LogicObj mObj;
        private CmpUnitBase mUB;
        public Precondition_NeedReclaim(object self) : base(self)
        {
            mObj = self as LogicObj;
            mUB = mObj.GetCmp<CmpUnitBase>(false);
        }

        public override bool Check()
        {
            return NeedReclaim(mObj);
        }

        /// <summary>
        /// Looks up the unit base on each call instead of using mUB. An inactive object returns
        /// true before mReqReclaim is read.
        /// </summary>
        public static bool NeedReclaim(LogicObj unit)
        {
            CmpUnitBase ub = unit.GetCmp<CmpUnitBase>(false);
            return !unit.active || ub.mReqReclaim;
        }
    }
}
