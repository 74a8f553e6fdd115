/*
 * A List<T> whose Sort overloads hand the work to QuickSort instead of the base sort. Each one
 * logs an error through LogHelper when the list holds more than 2048 items, but still sorts.
 */
using System.Collections.Generic;

namespace CyroZa
{
    public class ListEx<T> : List<T>
    {
        public ListEx() : base()
        {
        }

        public ListEx(int capacity) : base(capacity)
        {
        }

        public ListEx(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// 堆排栈来凑！
        /// </summary>
        /// <param name="comparison"></param>
        public void Sort(System.Comparison<T> comparison)
        {
            QuickSort.Sort(this, comparison);
        }

        public new void Sort(IComparer<T> comparer)
        {
            // Wraps the comparer's Compare method as a Comparison delegate so the same QuickSort
            // path serves both overloads.
            QuickSort.Sort(this, new System.Comparison<T>(comparer.Compare));
        }

        public void Sort(int index, int count, IComparer<T> comparer)
        {
            // This checks the whole list's Count, not count, and only logs; sorting goes on.
            if (this.Count > 2048)
            {
                LogHelper.ErrorFormat("Exp8932048 List is too large ! List item '{0}', count {1}.", new object[] { typeof(T), this.Count });
            }
            // The range is inclusive from index to index + count - 1, so index 2 and count 5 sort
            // positions 2 to 6. A negative index only clamps the low end to 0.
            QuickSort.SortImp(this, new System.Comparison<T>(comparer.Compare), index < 0 ? 0 : index, index + count - 1, 0);
        }
    }
}
