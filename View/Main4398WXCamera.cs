using UnityEngine;
using JALNEDOR;

public class Main4398WXCamera : MonoBehaviour
{
	AndroidJavaObject mainActivity;
    AndroidJavaClass jc;


	// Use this for initialization
	void Start ()
	{
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            mainActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
        }

	}
	

	// Update is called once per frame
	void Update ()
	{

	}


	void OnDestroy(){
        
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            SetLogout4398SDK();
        }
	}

    public void Setlogin4398SDK()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            mainActivity.Call("login");
        }

    }
	public void loginSuccess4398SDK(string str){
		Debug.Log (" login success --------- "+str.ToString());

        string idName = CyroZa.LogicSingleton<ElnoNia.AppConfig>.Inst.channel;
        if (idName == "the4398")
        {
            Singleton<View.The4398Channel>.Instance.Login4398Callback(str);
        }
        else if (idName == "qingfeng")
        {

            Singleton<View.TheQFDYChannel>.Instance.LoginQFDYCallback(str);
        }
       
	}
		
    public void loginFailure4398SDK(string str)
    {
        Debug.Log("4398 登陆失败--------- " + str.ToString());
    }
	//注销
	public void SetLogout4398SDK()
	{
#if UNITY_EDITOR
		return;
#elif UNITY_ANDROID
		mainActivity.Call ("loginout");
#endif
	}

    public void logoutSuccess4398SDK(string str)
    {
        Debug.Log("4398 注销成功--------- " + str.ToString());
        CyroZa.LogicSingleton<PWClientLogic.ClientLogicCore>.Inst.JumpToStageStart();
    }


	// 支付
	public void Setpay(string orderNo,string roleId,string money,string productName)
	{
		#if UNITY_EDITOR
		return;
		#elif UNITY_ANDROID
		mainActivity.Call ("pay", new object[]{orderNo,roleId,money,productName});
		#endif
	}

    public void untrustedPaySuccess4398SDK(string str)
    {
        Debug.Log("不可信支付成功--------- " + str.ToString());
    }

    public void untrustedPayFailure4398SDK(string str)
    {
        Debug.Log("不可信支付失败--------- " + str.ToString());
    }





}
