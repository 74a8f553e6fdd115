using UnityEngine;

namespace View
{
    /// <summary>
    /// 设备信息工具类
    /// </summary>
    public class DevicetUtil
    {

        /// <summary>
        /// 获取设备id
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceId()
        {
            // The value comes straight from Unity's SystemInfo and its availability depends on the
            // platform.
            return SystemInfo.deviceUniqueIdentifier;
        }
    }
}
