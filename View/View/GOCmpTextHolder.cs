using UnityEngine;
using UnityEngine.UI;

namespace View
{
    /// <summary>
    /// text holder, 对象池化复用时，可以通过该组件记录的text key, 重设 "Text" 内容.
    /// </summary>
    public class GOCmpTextHolder : MonoBehaviour
    {
        /// <summary>
        /// Key kept so a pooled object can reset its "Text" content on reuse; it is empty until
        /// assigned.
        /// </summary>
        public string TextKey = string.Empty;
    }
}
