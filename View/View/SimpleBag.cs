/*
 * Keeps a small inventory of item counts in one PlayerPrefs string under the key
 * SimpleBagItemData, read and written through ClientEnv. GetItemList splits the string on commas,
 * keeps entries that load with code 0 and a non-negative count, and sorts them. SetItemList joins
 * the entries back with commas and writes the whole string. ChangeItemCount reads the full list,
 * applies a delta to the matching item or appends a new one, then saves, and returns 0 on success
 * or an error code. Every change rewrites the whole stored string.
 */
using System.Collections.Generic;
using JALNEDOR;

namespace View
{
    public class SimpleBag
    {
        public static List<SimpleBagItem> GetItemList()
        {
            List<SimpleBagItem> item_list = new List<SimpleBagItem>();

            string bag_data_str = Singleton<ClientEnv>.Instance.PlayerPrefs_GetString(
                "SimpleBagItemData", string.Empty);

            // An empty stored string splits into one empty entry, which is kept only if
            // LoadFromString returns 0 for it.
            string[] bag_item_strs = bag_data_str.Split(',');
            for (int i = 0; i < bag_item_strs.Length; i++)
            {
                SimpleBagItem bag_item = new SimpleBagItem();
                int ret_code = bag_item.LoadFromString(bag_item_strs[i]);
                if (ret_code == 0)
                {
                    if (bag_item.Count >= 0)
                    {
                        item_list.Add(bag_item);
                    }
                }
            }

            // Callers get the list in SimpleBagItem.Compare order, whatever order it was stored
            // in.
            item_list.Sort(SimpleBagItem.Compare);

            return item_list;
        }

        public static void SetItemList(List<SimpleBagItem> item_list)
        {
            string bag_data_str = string.Empty;

            for (int i = 0; i < item_list.Count; i++)
            {
                string bag_item_str = item_list[i].SaveToString();

                // Puts a comma before every entry but the first, so entries A, B and C give
                // "A,B,C".
                if (i > 0)
                {
                    bag_data_str += ",";
                }

                bag_data_str += bag_item_str;
            }

            Singleton<ClientEnv>.Instance.PlayerPrefs_SetString(
                "SimpleBagItemData",
                bag_data_str);
        }

        public static int ChangeItemCount(
            ElnoNia.EEleCfgId cfg_id,
            int count_change)
        {
            List<SimpleBagItem> item_list = GetItemList();

            bool is_exists = false;

            for (int i = 0; i < item_list.Count; i++)
            {
                SimpleBagItem bag_item = item_list[i];
                if (bag_item.CfgId != cfg_id)
                {
                    continue;
                }

                // With a count of 3 and a change of -5, new_count is -2, so the call returns
                // 890001.
                int new_count = bag_item.Count + count_change;
                if (new_count < 0)
                {
                    // Returns before SetItemList, so a failed change writes nothing.
                    return 890001;
                }

                // Replaces the entry with a new one; the loop keeps going, so duplicate entries of
                // the same id are each updated.
                item_list[i] = new SimpleBagItem(cfg_id, new_count);
                is_exists = true;
            }

            if (!is_exists)
            {
                // For an id not in the bag, a zero or negative change returns 890095 and saves
                // nothing; adding 4 appends an entry with count 4.
                if (count_change <= 0)
                {
                    return 890095;
                }

                SimpleBagItem bag_item = new SimpleBagItem(cfg_id, count_change);
                item_list.Add(bag_item);
            }

            // Saves the appended item at the end; the next GetItemList sorts it back into place.
            SetItemList(item_list);

            return 0;
        }
    }
}
