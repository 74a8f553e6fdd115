/*
 * Bridges the game to an Android login and payment SDK through the current Unity player activity,
 * choosing behaviour by the configured channel string. Start fetches the activity on Android, and
 * every Call after that relies on it; the iPhone branches are empty. SetloginSDK starts a login,
 * and the single-string methods receive results. LoginSuccessSDK routes a result to the matching
 * channel handler, and the rest only log. Logout, whether called directly or run by OnDestroy,
 * does a channel-specific sign-out, closes the loading UI and sends the client back to the start
 * stage.
 */
using System;
using UnityEngine;
using JALNEDOR;

using Object = UnityEngine.Object;

public class HUBSDKManager : MonoBehaviour
{
    /// <summary>
    /// SDK 桥接 对象
    /// </summary>
    AndroidJavaObject mainActivity;
    /// <summary>
    /// Holds the UnityPlayer Java class; Start reads its static currentActivity from it.
    /// </summary>
    AndroidJavaClass jc;

    public HUBSDKManager() {

    }
    void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // Set only on Android, so mainActivity stays null elsewhere.
            mainActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
    void Update() {

    }
    private void OnDestroy()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // Destroying this component on Android runs the whole logout, including the stage
            // jump.
            this.SetLogoutSDK();
        }
    }
    /// <summary>
    /// 注册登陆
    /// </summary>

    public void SetloginSDK()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // Nothing is returned here; the log line below runs on every platform.
            mainActivity.Call("login");
        }
        Debug.Log(" login 登录 --------- ");
    }

    public void LoginSuccessSDK(string str)
    {
        var channel = CyroZa.LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
        // Channels other than these two only get the log line; the string is handed to the handler
        // unparsed.
        if (channel == "the4398")
        {
            Singleton<View.The4398Channel>.Instance.Login4398Callback(str);
        }
        else if (channel == "qingfeng")
        {
            Singleton<View.TheQFDYChannel>.Instance.LoginQFDYCallback(str);
        }
        
        Debug.Log(" login 登陆回调 --------- ");
    }

    public void LoginFailureSDK(string str)
    {
        Debug.Log("SDK 登陆失败--------- " + str);
    }

    /// <summary>
    /// 注销账号
    /// </summary>
    public void SetLogoutSDK()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            var channel = CyroZa.LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
            if (channel == "the4398")
            {
                mainActivity.Call("loginout");
            }
            else if (channel == "qingfeng")
            {
                // Uses the HUBSDKManager found on the main camera rather than this instance, so
                // Camera.main must exist and carry one.
                HUBSDKManager hubSDKManager = Camera.main.transform.GetComponent<HUBSDKManager>();
                string str1 = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.curRoleId.ToString();
                string str2 = CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.curNick;

                // The 5 reaches the SDK as the text "5" through QFDYsubmitExtraData.
                hubSDKManager.QFDYsubmitExtraData(5, str1, str2);
            }
            else if (channel == "wechat")
            {
                cn.sharesdk.unity3d.ShareSDK hubSDKManager = Camera.main.transform.GetComponent<cn.sharesdk.unity3d.ShareSDK>();
                hubSDKManager.CancelAuthorize(cn.sharesdk.unity3d.PlatformType.WeChat);
            }
        }
        // Runs after the optional sign-out on every platform and channel, so a logout always ends
        // at the start stage, even when no SDK call was made.
        SingletonView<View.UIMgr>.Instance.CloseUI<View.UILoading>(true, false);
        CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.JumpToStageStart();
        Debug.Log(" 走了切换场景--------- ");
    }
    public void LogoutSuccessSDK(string str)
    {
        Debug.Log("SDK 注销成功--------- " + str);
        // Jumps to the start stage on its own, apart from the jump SetLogoutSDK already makes.
        CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.JumpToStageStart();
    }

    /// <summary>
    /// QFDY上传角色信息
    /// </summary>
    public void QFDYsubmitExtraData(int type,string roleId, string playerNick)
    {
        Debug.Log("QFDY 上传角色信息roleId--------" + roleId);
        // Has no platform or channel check, so it needs the mainActivity set by Start on Android.
        // All three arguments go to the SDK as strings.
        mainActivity.Call("submitExtraData", type.ToString(), roleId, playerNick);
    }

    /// <summary>
    /// QFDY支付功能
    /// </summary>
    public void SetpayQFDY(string orderNo, string roleId, string money,string productID, string productName,string productDesc, string playerNick, string playGold)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            var channel = CyroZa.LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
            // Only the qingfeng channel reaches the SDK; all eight values are forwarded as
            // strings, unchanged and in order.
            if (channel == "qingfeng")
            {
                Debug.Log("SDK payQFDY--------- " + productName);
                mainActivity.Call("payQFDY", orderNo, roleId, money, productID, productName, productDesc, playerNick, playGold);
            }
        }
           
    }
    /// <summary>
    /// 微信支付功能
    /// </summary>
    public void SetWeChatPay(string appid, string partnerid, string prepayid, string noncestr, string timestamp, string sign)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            var channel = CyroZa.LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
            if (channel == "wechat")
            {
                // The six values are forwarded in order; the log below runs even when the channel
                // check skips the call.
                mainActivity.Call("weChatPay", appid, partnerid, prepayid, noncestr, timestamp, sign);
            }
        }
           
        Debug.Log("SDK WeChatPay--------- " + appid);
    }
    public void SetAliPay(string sign)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            var channel = CyroZa.LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
            // This is gated on the same "wechat" channel value as SetWeChatPay.
            if (channel == "wechat")
            {
                mainActivity.Call("aliPay", sign);
                Debug.Log("SDK SetAliPay2--------- " + sign);
            }
        }    
    }
    /// <summary>
    /// 4398支付功能
    /// </summary>
    public void Setpay4398(string orderNo, string roleId, string money, string productName)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {

        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            var channel = CyroZa.LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
            if (channel == "the4398")
            {
                // Only the the4398 channel reaches the SDK; the log below runs on every platform.
                mainActivity.Call("pay4398", orderNo, roleId, money, productName);
            }
        }
        Debug.Log("SDK pay4398--------- " + productName);
    }

    /// <summary>
    /// This and the three callbacks below only log the string they receive.
    /// </summary>
    public void untrustedPaySuccess4398SDK(string str)
    {
        Debug.Log("不可信支付成功--------- "+ str);
    }
    public void untrustedPayFailure4398SDK(string str)
    {
        Debug.Log("不可信支付失败--------- " + str);
    }
    public void WXPayCallback(string str)
    {
        Debug.Log("微信支付--------- " + str);
    }
    public void AliPayCallback(string str)
    {
        Debug.Log("支付宝 支付--------- " + str);
    }

  
}
