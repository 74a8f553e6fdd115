/*
 * Adds a RectTransform's anchoredPosition3D to those of all its RectTransform ancestors. For
 * example, a child at (10,0,0) under a parent at (5,5,0) gives (15,5,0).
 */
using UnityEngine;

namespace View
{
    public static class RectTransformUtil
    {
        // 获取Canvas下的相对位置
        public static Vector3 GetCanvasPos(RectTransform my_tsf)
        {
            Vector3 v3 = my_tsf.anchoredPosition3D;
            RectTransform p = my_tsf;
            for (; ; )
            {
                // The walk stops at the first parent that is not a RectTransform, or at the root;
                // scale, rotation and anchors are not taken into account.
                RectTransform pc = p.parent as RectTransform;
                if (null == pc)
                {
                    break;
                }

                v3 += pc.anchoredPosition3D;
                p = pc;
            }

            return v3;
        }
    }
}
