// Stand-in for the ShareSDK sign-in SDK (cn.sharesdk.unity3d). No sign-in service is reached: the
// component answers through the handlers the code registers, on the next frame, as the SDK would.
// With a user id set (ShareSDK.UserId, or the SHARESDK_USER_ID environment variable) authorization
// and user info succeed for that user (data "openid", "unionid", "nickname"); with none, the user
// cancels.
using System;
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChat = 22 }

    public enum ResponseState { Success = 1, Fail = 2, Cancel = 3 }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        static string userId;
        // The signed-in user's id; null or empty means the user cancels.
        public static string UserId
        {
            get => userId ?? Environment.GetEnvironmentVariable("SHARESDK_USER_ID");
            set => userId = value;
        }

        public EventHandler authHandler;
        public EventHandler showUserHandler;
        int lastReqId;

        public int Authorize(PlatformType platform) => Answer(() => authHandler, platform);
        public int GetUserInfo(PlatformType platform) => Answer(() => showUserHandler, platform);
        public void CancelAuthorize(PlatformType platform) { }

        int Answer(Func<EventHandler> handler, PlatformType platform)
        {
            int reqId = ++lastReqId;
            string id = UserId;
            EngineLoop.Post(() =>
            {
                EventHandler h = handler();
                if (h == null) return;
                if (string.IsNullOrEmpty(id)) { h(reqId, ResponseState.Cancel, platform, null); return; }
                var data = new Hashtable { ["openid"] = id, ["unionid"] = id, ["nickname"] = id };
                h(reqId, ResponseState.Success, platform, data);
            });
            return reqId;
        }
    }
}
