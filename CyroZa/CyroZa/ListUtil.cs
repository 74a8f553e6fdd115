/*
 * Linear search over a ListEx for the first item the predicate accepts. Returns that item with its
 * position, or null with index -1 when nothing matches.
 */
namespace CyroZa
{
    public class ListUtil
    {
        public delegate bool MatchFun<T>(T item);

        public static T FindInListImp<T>(ListEx<T> my_list, MatchFun<T> match_fun, out int index) where T : class
        {
            index = -1;
            for (int i = 0; i < my_list.Count; ++i)
            {
                T item = my_list[i];
                if (match_fun(item))
                {
                    index = i;
                    return item;
                }
            }
            return null;
        }
    }
}
