/*
 * Holds global variables in a data vessel; Load empties it and sets a single float entry, and
 * IsEmpty checks for no variables and no tables.
 */
using CyroZa;
using IntMath;

namespace ElnoNia
{
    public class GlobalVarMgrBase
    {
        private DataVessel mDV = new DataVessel(false);//read only. coming from excel.
        public DataVessel dv { get { return mDV; } }

        public GlobalVarMgrBase()
        {
        }
        public bool IsEmpty()
        {
            return 0 == mDV.VarCount() && 0 == mDV.TableCount();
        }
        public int Load(DataVessel db_data)
        {
            mDV.Clear(false);
            mDV.VarSetFloat("test_float", (dfloat)"1.0");
            return 0;
        }
    }
}
