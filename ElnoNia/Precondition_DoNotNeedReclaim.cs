/*
 * Behaviour-tree precondition that inverts Precondition_NeedReclaim. It passes while the object is
 * active and its unit base has not requested reclaim.
 */
using System.Collections.Concurrent;
namespace ElnoNia
{
    public class Precondition_DoNotNeedReclaim : AIBTPrecondition
    {
        private LogicObj mObj;
        public Precondition_DoNotNeedReclaim(object self) : base(self)
        {
            mObj = self as LogicObj;
        }

        public override bool Check()
        {
            return !Precondition_NeedReclaim.NeedReclaim(mObj);
        }
    }
}
