/*
 * A single hook through which configuration initialises against a DataFlagMgr.
 */
using System;
using XVarReference = System.UInt64;

namespace CyroZa
{
    public interface DataFlagConfig
    {
        void Init(DataFlagMgr mgr);
    }
}
