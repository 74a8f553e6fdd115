using System.Collections.Generic;

namespace CyroZa
{
    /// <summary>
    /// Quicksort that takes the first element as its pivot. It is not stable, and input that is
    /// already sorted is its slowest case; recursion goes only into the smaller part.
    /// </summary>
    public class QuickSort
    {
        #region 递归闯了祸

        /// <summary>
        /// Partitions list[low..high] around list[low] by moving values into the hole, and returns
        /// the pivot's final index. For example, 3,1,2 becomes 2,1,3 and returns 2.
        /// </summary>
        static int SortUnit<T>(IList<T> list, System.Comparison<T> comparison, int low, int high)
        {
            T key = list[low]; // 第一个值作为基准

            while (low < high)
            {
                // 从后向前，找第一个小于基准的值
                while (comparison(list[high], key) >= 0 && high > low)
                    high--;
                list[low] = list[high];
                // 从前向后，找第一个大于基准的值
                while (comparison(list[low], key) <= 0 && high > low)
                    low++;
                list[high] = list[low];
            }
            list[low] = key;
            return high;
        }

        /// <summary>
        /// Past a depth of 512 this only logs, and it logs again on every deeper call; sorting
        /// continues.
        /// </summary>
        internal static void SortImp<T>(IList<T> list, System.Comparison<T> comparison, int low, int high, int depth)
        {
            if (depth > 512)
            {
                LogHelper.ErrorFormat("Exp3929092 Depth is too large ! List item '{0}', count {1}.", new object[] { typeof(T), list.Count });
            }
            // Ranges of zero or one element are left as they are, which also covers high = -1 for
            // an empty list.
            while (low < high)
            {
                int key = SortUnit(list, comparison, low, high);	// 基准

                if (key - low < high - key)
                {
                    SortImp(list, comparison, low, key - 1, depth + 1);	// 小数组递归
                    low = key + 1;
                }
                else
                {
                    SortImp(list, comparison, key + 1, high, depth + 1);	// 大数组递归
                    high = key - 1;
                }
            }
        }

        #endregion


        /// <summary>
        /// 堆排栈来凑！
        /// </summary>
        /// <param name="list"></param>
        /// <param name="comparison"></param>
        public static void Sort<T>(IList<T> list, System.Comparison<T> comparison)
        {
            // Over 2048 items this only logs; the sort still runs.
            if (list.Count > 2048)
            {
                LogHelper.ErrorFormat("Exp8932048 List is too large ! List item '{0}', count {1}.", new object[] { typeof(T), list.Count });
            }
            SortImp(list, comparison, 0, list.Count - 1, 0);
        }
    }
}
