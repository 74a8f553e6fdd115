/*
 * Keeps the attached camera's viewport at the 1080x1920 design aspect by trimming the screen into
 * a centred horizontal or vertical band, then records a view size. Awake reads the screen size
 * once, so a later resolution change is not followed.
 */
using UnityEngine;
using JALNEDOR;

namespace View
{
    public class CameraScaleOrthographic : MonoBehaviour
    {
        //设计分辨率
        public const float DevelopWidth = 1080f;
        public const float DevelopHeigh = 1920f;
        public const float DevRate = (DevelopHeigh / DevelopWidth);
        //设定摄像机正交大小
        public const float DevelopWidthWorld = 10.8f;
        public const float DevelopHeighWorld = 19.2f;

        //效验修正摄像机
        public Vector2 final_cam_size = Vector2.one;

        void Awake()
        {
            Camera cam = GetComponent<Camera>();
            //当前分辨率
            float Screen_rate = (float)Screen.height / Screen.width;
            //偏移量
            float offset_heigh = DevelopHeigh / ((DevelopWidth / Screen.width) * Screen.height);
            float offset_width = DevelopWidth / ((DevelopHeigh / Screen.height) * Screen.width);
            // A screen taller than the design ratio gets a centred band at full width. For
            // 1080x2340, offset_heigh = 1920/2340 ≈ 0.82, so the rect starts at y ≈ 0.09. A wider
            // screen gets a centred band at full height instead.
            if (DevRate <= Screen_rate)
            {
                cam.rect = new Rect(0, (1 - offset_heigh) / 2, 1, offset_heigh);
            }
            else
            {
                cam.rect = new Rect((1 - offset_width) / 2, 0, offset_width, 1);
            }
            //效验修正摄像机
            final_cam_size.y = cam.orthographicSize * 2f * 100f;
            // The height is twice the orthographic size scaled by 100, and the width follows from
            // the camera aspect.
            final_cam_size.x = final_cam_size.y * cam.aspect;
        }
    }
}
