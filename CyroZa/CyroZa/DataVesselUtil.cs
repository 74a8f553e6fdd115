/*
 * Helpers that compare or adjust a single field of a DataVessel table row, addressed by table
 * name, row index and field name.
 */
using System;
 

namespace CyroZa
{
    public class DataVesselUtil
    {
        public static int CompareDV_Field(DataVessel a, int a_row_index, DataVessel b, int b_row_index, string tbl_name, string fn)
        {
            XVar va = a.TableFieldGet(tbl_name, a_row_index, fn);
            XVar vb = b.TableFieldGet(tbl_name, b_row_index, fn);
 
            // Returns 0 when the values are equal under XVar's == operator and 0x56 otherwise.
            // Callers can only test zero versus non-zero, not ordering.
            return va == vb ? 0 : 0x56;
        }
        
        public static void TableFieldChangeInt(DataVessel dv, string tn, int row, string f_name, int inc)
        {
            
            try
            {
                // Read-modify-write. Any exception from the get or the set is logged and
                // swallowed, so the field keeps its old value and the caller gets no signal.
                int a = dv.TableFieldGetInt(tn, row, f_name);
                dv.TableFieldSetInt(tn, row, f_name, a + inc);
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("Exp3897005 exp {0}", e.ToString()));
            }
        }
        public static void TableFieldChangeLong(DataVessel dv, string tn, int row, string f_name, long inc)
        {

            try
            {
                // Same pattern as the int version, on a long field.
                long a = dv.TableFieldGetLong(tn, row, f_name);
                dv.TableFieldSetLong(tn, row, f_name, a + inc);
            }
            catch (Exception e)
            {
                LogHelper.Error(string.Format("Exp3897005 exp {0}", e.ToString()));
            }
        }
    }
}
