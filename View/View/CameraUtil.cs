using UnityEngine;

namespace View
{
    /// <summary>
    /// 相机工具类
    /// 整合相机类用到的方法
    /// </summary>
    public class CameraUtil
    {
        //相机的屏幕坐标转换为世界坐标
        public static Vector3 CameraScreenToWorldPoint(Vector3 screen_pos, Vector3 remove_scale)
        {
            Vector3 ret_3d = Camera.main.ScreenToWorldPoint(screen_pos);

            // Divides each axis by the scale; a zero component gives infinity or NaN. Camera.main
            // must exist.
            return new Vector3(ret_3d.x / remove_scale.x, ret_3d.y / remove_scale.y, ret_3d.z / remove_scale.z);
        }

        // 鼠标射线的命中点: the orthographic camera's ray through the mouse meets the board at the mouse's
        // world point (scale removed as above); false when there is no main camera.
        public static bool GetHitPointOfMouseRay(Vector3 mouse_pos, out Vector3 hit_point, Vector3 remove_scale)
        {
            hit_point = Vector3.zero;
            if (null == Camera.main)
            {
                return false;
            }
            hit_point = CameraScreenToWorldPoint(mouse_pos, remove_scale);
            return true;
        }

    }
}
