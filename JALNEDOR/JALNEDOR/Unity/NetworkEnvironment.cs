#if (UNITY_EDITOR || UNITY_STANDALONE_WIN || UNITY_IOS || UNITY_ANDROID || UNITY_ANDROID_API || UNITY_STANDALONE_OSX || UNITY_WEBGL)
using System.Collections.Concurrent;

namespace JALNEDOR.Unity
{
    internal static class NetworkEnvironment
    {
        public const int SOMAXCONN = 0x7fffffff;
        public static readonly byte[] ZeroBytes = new byte[0];
    }
}
#endif
