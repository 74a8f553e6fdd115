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

    }
}
