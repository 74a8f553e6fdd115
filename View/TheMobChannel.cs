/*
 * Drives WeChat login through ShareSDK and hands the returned profile to the client login logic.
 * Start takes the ShareSDK component from the main camera and wires the authorization and
 * user-info callbacks, so it must have run before WeiXinButtonHandle is pressed. The button sets
 * the cache file names and then starts authorization. A successful authorization requests the user
 * profile, and the profile callback turns it into JSON and calls TryLogin with its openid. From
 * here, only a failed TryLogin raises the login result event.
 */
using UnityEngine;
using System.Collections;
using System;

using CyroZa;
using ElnoNia;
using PWClientLogic;
using LitJson;
using View;

using System.IO;  // For file management.
using JALNEDOR.Unity;
using JALNEDOR;


#pragma warning disable 436
//引入命名空间
using cn.sharesdk.unity3d;

//挂载到摄像机
public class TheMobChannel : MonoBehaviour
{
    //对应摄像机组件ShareSDK脚本
    public ShareSDK ssdk;
    private string fileName;
    private string iconName;
    // Use this for initialization.
    void Start()
    {
        //对应摄像机组件的ShareSDK脚本
        ssdk = Camera.main.transform.GetComponent<ShareSDK>();
        // AuthHandler fires after ssdk.Authorize, and GetUserInfo fires after ssdk.GetUserInfo,
        // which AuthHandler issues only on success.
        ssdk.authHandler = AuthHandler;
        ssdk.showUserHandler = GetUserInfo;
    }

    public  void WeiXinButtonHandle()
    {
        Debug.Log("点击了微信登录");
        //文件名
        fileName = "/wechat.json";
        iconName = "/wechatIcon.jpg";
        //判断文件是否存在
        Authorize(PlatformType.WeChat);

    }

    //第三方授权按钮的实现

    private void Authorize(PlatformType platform)
    {
        // An existing file only writes a log line, and authorization runs in both cases.
        if (File.Exists(Application.persistentDataPath+fileName))
        {
            Debug.Log(" 已经授权了，可以直接登录");
        }
        //1,登录授权方法
        ssdk.Authorize(platform);

    }


    //回调函数
    /// <summary>
    /// 获取用户信息回调
    /// </summary>
    /// <param name="reqID"></param>
    /// <param name="state"></param>
    /// <param name="type"></param>
    /// <param name="data"></param>
    void GetUserInfo(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        Debug.Log("获取用户信息回调");
        if (state == ResponseState.Success)
        {
            string appId = LogicSingleton<AppConfig>.Inst.channelAppID;
            Debug.Log("获取用户信息回调" + appId);
            // The Hashtable goes through JSON so that fields can be read by key and the whole
            // profile text can be passed to TryLogin.
            var res_json = JsonMapper.ToJson(data);
            Debug.Log("获取用户信息回调" + res_json);
            JsonData json = JsonMapper.ToObject(res_json);

            Debug.Log("获取用户信息回调03" + json["openid"].ToString());
            int retcode = LogicSingleton<ClientLogicCore>.Inst.TryLogin(json["openid"].ToString(), appId, LogicSingleton<AppConfig>.Inst.channel, res_json);
            Debug.Log("获取用户信息回调04");
            if (retcode != (int)ElnoNia.ErrorCode.ECODE_SUCCESS)
            {
                LogicSingleton<ClientLogicCore>.Inst.Environment.OnLogicEvent(PWLogicEvent.Event_Login_Result);
                Debug.Log("获取用户信息回调05");
            }

        }
        else if (state == ResponseState.Fail)
        {
            Debug.Log("n获取信息失败");
        }

    }

    /// <summary>
    /// 授权登录回调函数
    /// </summary>
    /// <param name="reqID"></param>
    /// <param name="state"></param>
    /// <param name="type"></param>
    /// <param name="data"></param>
    void AuthHandler(int reqID, ResponseState state, PlatformType type, Hashtable data)
    {
        Debug.Log("回调函数");
        if (state == ResponseState.Success)
        {
            // The profile request answers through GetUserInfo, the handler wired in Start. Fail
            // only logs, and Cancel ends the flow with no login attempt.
            ssdk.GetUserInfo(type);
           
        }
        else if (state == ResponseState.Fail)
        {
            Debug.Log("n获取信息失败");
        }
        else if (state == ResponseState.Cancel)
        {
        }

    }



    /// <summary>
    /// 保存文件
    /// </summary>
    /// <param name="jsonFile"></param>
    void SaveUserInfo(string jsonFile)
    {
        // Any older file is deleted first, then the JSON is written in its place.
        if (File.Exists(Application.persistentDataPath+"/" + fileName))//删除过时的文件夹内容
        {
            File.Delete(Application.persistentDataPath+"/" + fileName);
        }
        File.WriteAllText(Application.persistentDataPath+"/" + fileName, jsonFile);
    }
}
