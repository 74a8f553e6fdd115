/*
 * Shows localized text on a UI element by key, using one static key-to-text dictionary shared by
 * every instance. Instances register in a static set while enabled. Replacing the dictionary
 * through ResetTextDic re-applies the stored key on each registered instance that was not given
 * format arguments. Text goes to the Text component on this object, or else to a child named
 * "Text", after the two-character sequence backslash-n is turned into a newline. A separate on/off
 * operate state swaps the Image sprite and the text colour between two entries. Until the
 * dictionary is filled, lookups fall back to showing the key.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using System.Linq;

using CyroZa;

namespace View {
    public class MultiTextMgr : MonoBehaviour
    {
        public const int StateSpriteCount = 2;
        public const char ParamSeperator = '%';
        public static readonly Color ColorWhite = new Color(256, 256, 256);
        public static readonly Color ColorGrey = new Color(128f / 255f, 128f / 255f, 128f / 255f);

        public string mTextKey = string.Empty;
        /// <summary>
        /// This is set to true the first time text is set with arguments, and nothing shown resets
        /// it. Such instances are then skipped by ResetTextDic, because RefreshText would re-apply
        /// the key without its arguments.
        /// </summary>
        bool mHasArgs = false;

        EOperateState mState = EOperateState.On;
        /// <summary>
        /// This is indexed by (int)EOperateState in parallel with mStateSpriteList. Entry 0 goes
        /// with the sprite the Image had at the first SetOperateState call, and entry 1 goes with
        /// mStateSpriteForOff.
        /// </summary>
        public Color[] mStateTextColorList = new Color[] { ColorWhite, ColorGrey };
        public Sprite mStateSpriteForOff = null;
        List<Sprite> mStateSpriteList = new List<Sprite>();

        public EOperateState operateState
        {
            get
            {
                return this.mState;
            }
        }

        void Awake()
        {
            // This applies the key serialized in the Inspector. Awake runs before OnEnable, so the
            // instance is not yet in sInstSet here.
            if (this.mTextKey.Length > 0)
            {
                SetTextByKey(mTextKey);
            }

            // This first call captures the Image's current sprite as the state-0 sprite.
            this.SetOperateState(EOperateState.On);
        }

        void OnEnable()
        {
            // Only enabled instances are tracked. A disabled one keeps its old text through a
            // dictionary reset until RefreshText or SetTextByKey runs again.
            sInstSet.Add(this);
        }

        void OnDisable()
        {
            sInstSet.Remove(this);
        }

        static private Dictionary<string, string> mTextDic = new Dictionary<string, string>();
        static private HashSet<MultiTextMgr> sInstSet = new HashSet<MultiTextMgr>();

        public static void ResetTextDic(Dictionary<string, string> dic)
        {
            mTextDic.Clear();
            // The entries are copied, so later changes to the caller's dictionary do not reach
            // mTextDic.
            List<string> keyList = dic.Keys.ToList();
            for (int i = 0; i < keyList.Count; i++)
            {
                var cur_key = keyList[i];

                mTextDic.Add(cur_key, dic[cur_key]);
            }

            foreach (var cur_sel in sInstSet)
            {
                if (!cur_sel.mHasArgs)
                {
                    cur_sel.RefreshText();
                }
            }
        }

        public static void AddText(string key, string v)
        {
            // An existing key is overwritten, not duplicated.
            if (mTextDic.ContainsKey(key))
                mTextDic.Remove(key);
            mTextDic.Add(key, v);
        }

        public static string GetText(string key)
        {
            if (mTextDic.ContainsKey(key))
                return mTextDic[key];

            return string.Empty;
        }

        /// <summary>
        /// 根据参数列表转换字符串
        /// </summary>
        public static string FormatStringByKey(string key, params object[] var_array)
        {
            string fms = MultiTextMgr.GetText(key);
            // A missing key or empty text returns the key itself. A format exception is logged and
            // returns an empty string, because ret keeps its initial value.
            if (string.IsNullOrEmpty(fms))
            {
                return key;
            }
            string ret = string.Empty;
            try
            {
                ret = string.Format(fms, var_array);
            }
            catch (Exception exp)
            {
                LogHelper.ErrorFormat("Exp383907 Key '{0}', fms '{1}'. var x {2}.", key, fms, var_array.Length);
            }

            return ret;
        }

        /// <summary>
        /// This overload behaves the same as the params version but takes a string array directly.
        /// </summary>
        public static string FormatStringByKey(string key, string[] var_array)
        {
            string fms = MultiTextMgr.GetText(key);
            if (string.IsNullOrEmpty(fms))
            {
                return key;
            }
            string ret = string.Empty;
            try
            {
                ret = string.Format(fms, var_array);
            }
            catch (Exception exp)
            {
                LogHelper.ErrorFormat("Exp383909 Key '{0}', fms '{1}'. var x {2}.", key, fms, var_array.Length);
            }

            return ret;
        }

        [ContextMenu("RefreshText")]
        public void RefreshText()
        {
            this.SetTextByKey(mTextKey);
        }

        public void SetTextByKey(string text_key, params object[] args)
        {
            this.SetTextByKeyEx(text_key, args);
        }

        public void SetTextByKeyEx(string text_key, object[] args)
        {
            this.mTextKey = text_key;

            string original = text_key;
            // TryGetValue sets the out variable to null on a miss, which is why the empty check
            // below restores the key.
            mTextDic.TryGetValue(text_key, out original);
            if (string.IsNullOrEmpty(original))
            {
                original = text_key;
            }

            //如果参数列表为空，不作为格式化文字参数
            if (args.Length == 0)
            {
                SetText(original);
            }
            else
            {
                // The flag is set before formatting, so it stays true even when formatting fails.
                this.mHasArgs = true;
                try
                {
                    //原格式化字符串通常有一个“{}”格式化部分
                    var new_fms = string.Format(original, args);
                    SetText(new_fms);
                }
                catch (Exception exp)
                {
                    LogHelper.ErrorFormat("Exp4890222 Invalid args for text. Key '{0}', text '{1}'. args count {2}.",
                        text_key, original, args.Length);

                    SetText(original);
                }
            }
        }

        /// <summary>
        /// 转换文字中的“\n”字样为换行符
        /// </summary>
        public static string ConvertBlackSplash(string text_value)
        {
            string ret = string.Empty;

            // Backslash followed by 'n' becomes a newline, and the index skips the 'n'. For
            // example the characters a, \, n, b give "a", newline, "b". A backslash in the last
            // position is copied unchanged.
            for (int i = 0; i < text_value.Length; i++)
            {
                if (i + 1 < text_value.Length && text_value[i] == '\\' && text_value[i + 1] == 'n')
                {
                    ret = UtilTools.StringBuilder(ret, '\n');
                    i++;
                }
                else
                {
                    ret = UtilTools.StringBuilder(ret, text_value[i]);
                }
            }

            return ret;
        }

        public void SetText(string text_value)
        {
            var convert_value = ConvertBlackSplash(text_value);

            // The Text on this object takes precedence. If there is none, the child "Text" is
            // used, and nothing happens if neither exists.
            Text text = GetComponent<Text>();
            if (null != text)
                text.text = convert_value;
            else
                SetTextImp("Text", convert_value);
        }

        private void SetTextImp(string child_name, string text_value)
        {
            Transform t = transform.Find(child_name);
            if (null != t)
            {
                Text imp_obj = t.GetComponent<Text>();
                if (null != imp_obj)
                    imp_obj.text = text_value;
            }
        }

        public void SetTextColor(Color c)
        {
            Text text = GetComponent<Text>();
            if (null != text)
                text.color = c;
            else
                SetTextColorImp("Text", c);
        }

        void SetTextColorImp(string child_name, Color c)
        {
            Transform t = transform.Find(child_name);
            if (null != t)
            {
                Text imp_obj = t.GetComponent<Text>();
                if (null != imp_obj)
                    imp_obj.color = c;
            }
        }


        public void SetOperateState(EOperateState state)
        {
            var image_cmp = this.GetComponent<Image>();
            Sprite origin_sprite = null;
            if (null != image_cmp)
            {
                origin_sprite = image_cmp.sprite;
            }

            // The sprite pair is captured once, on the first call, and later sprite changes on the
            // Image are not picked up.
            if (this.mStateSpriteList.Count == 0)
            {
                this.mStateSpriteList.Add(origin_sprite);
                this.mStateSpriteList.Add(this.mStateSpriteForOff);
            }

            this.mState = state;
            int cur_index = (int)state;
            if (cur_index >= 0 && cur_index < this.mStateSpriteList.Count)
            {
                var cur_sprite = this.mStateSpriteList[cur_index];
                // Sprite and colour change only when the state's sprite is non-null. So without
                // mStateSpriteForOff, switching to state 1 changes neither, and without an Image,
                // state 0 has no sprite and its colour is not applied.
                if (null != cur_sprite)
                {
                    if (null != image_cmp)
                    {
                        image_cmp.sprite = this.mStateSpriteList[cur_index];
                    }
                    SetTextColor(this.mStateTextColorList[cur_index]);
                }
            }
        }
    }
}
