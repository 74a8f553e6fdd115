/*
 * The creator contract: the factory keys each creator by its name, reads its category, and calls
 * AttachCmpForObj on each new object.
 */
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
    public abstract class LogicObjCreator
    {
        public abstract string GetCreatorName();

        public abstract int GetCategory();

        public abstract void AttachCmpForObj(LogicObj obj);
    }
}
