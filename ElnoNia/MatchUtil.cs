/*
 * Returns the largest integer found in one field across all rows of a table in a data container.
 */
using UnityEngine;
using CyroZa;

using IntMath;


namespace ElnoNia
{
    public class MatchUtil
    {
        /// <summary>
        /// 求列表中最大值
        /// </summary>
        public static int GetMaxValue(CyroZa.DataVessel node_dv, string tbl, string field)
        {
            // Starts at zero, so an empty table or all-negative values return 0.
            int total = 0;

            int count = node_dv.TableGetRowCount(tbl);
            for (int i = 0; i < count; i++)
            {
                int temp = node_dv.TableFieldGetInt(tbl, i, field);
                if (total < temp)
                {
                    total = temp;
                }
            }

            return total;
        }
    }
}
