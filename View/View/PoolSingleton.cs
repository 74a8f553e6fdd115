/*
 * Holds one EleParabola pool group, created with the singleton and exposed through
 * eleParabolaPoolGroup; this class adds no pools to it.
 */
using System;
using CyroZa;

namespace View
{
    public class PoolSingleton : SingletonView<PoolSingleton>, IDisposable
    {
		

		private ObjPoolExGroup<EleParabola> mEleParabolaPoolGroup = new ObjPoolExGroup<EleParabola>();
		

        public ObjPoolExGroup<EleParabola> eleParabolaPoolGroup { get { return mEleParabolaPoolGroup; } }
		

        public void Dispose()
        {
        }

        public void Init()
        {
		}
    }

}
