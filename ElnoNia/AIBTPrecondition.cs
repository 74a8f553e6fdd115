/*
 * Base for node guard conditions: subclasses implement Check, optionally using the object stored
 * in mSelf.
 */
namespace ElnoNia
{
    public abstract class AIBTPrecondition
    {
        protected object mSelf;
        public AIBTPrecondition(object self = null)
        {
            mSelf = self;
        }
        public abstract bool Check();
    }
}
