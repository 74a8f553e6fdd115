/*
 * Declares data holders for third-party login and channel results: string key names for SDK login
 * fields, and plain classes whose public fields mirror JSON replies. Two of the reply classes
 * build themselves from JSON through LitJson's JsonMapper, which matches fields by name.
 * QingFeng_ST also turns a game order id into its Extension string and parses it back.
 */
using System;
using JALNEDOR;
using CyroZa;

namespace ElnoNia
{
	/// <summary>
	/// 第三方SDK认证结果
	/// </summary>
	public class SDKVarName
	{
		#region 临时数据
		public const string nickname = "nickname";
		public const string userID = "userID";
		public const string token = "token";
		public const string expiresTime = "expiresTime";

		/** 用户唯一标识 */
		public const string openid = "openid";
		/** 上传地址 */
		public const string icon = "icon";
		/** 省份 */
		public const string province = "province";
		/** 国家 */
		public const string country = "country";

		/** 用户的接口调用凭证  */
		public const string access_token = "access_token";
		/** 用于刷新的refresh_token */
		public const string refresh_token = "refresh_token";
		/** 用户唯一标识，请注意，在未关注公众号时，用户访问公众号的网页，也会产生一个用户和公众号唯一的openid */
		public const string unionid = "unionid";
		/** 微信客户端最近一次调用UpdateWeChatToken的接口时间差（秒数） */
		public const string expiresIn = "expiresIn";

		/** 用户所在城市 */
		public const string city = "city";
		/** 性别  */
		public const string gender = "gender";
		/** 验证错误码   */
		public const string errcode = "errcode";
		/** 验证错误消息   */
		public const string errmsg = "errmsg";

		/// <summary>
		/// 头像连接
		/// </summary>
		public const string headimgurl = "headimgurl";
		#endregion
	}

	/// <summary>
	/// 渠道认证结果
	/// </summary>
	public class QuickSdk_The4398_ChannelST
	{
		/// <summary>
		/// 昵称
		/// </summary>
		public string Nick = "";

		/// <summary>
		/// 头像
		/// </summary>
		public string Icon = "";

		/// <summary>
		/// SDK服务器提供的TOKEN
		/// </summary>
		public string SdkToken = "";

		/// <summary>
		/// SDK服务器提供的UID
		/// </summary>
		public string SdkUid = "";
	}

	/// <summary>
	/// 4398渠道认证返回
	/// </summary>
	public class The4398_ST
	{
		public string uid = "";
		public string Username = "";
		/// <summary>
		/// 微信头像
		/// </summary>
		public string Wxheadimgurl = "";
		public string Wxnickname = "";
		public string WxUnionid = "";
		public string WxOpenid = "";
		public string WxCode = "";
		public string Sessionid = "";
		public string Userphone = "";

		public override string ToString()
		{ return "uid '" + uid + "',  Username '" + Username + "', Wxheadimgurl '" + Wxheadimgurl + "', Wxnickname '" + Wxnickname + "',  WxUnionid '" + WxUnionid + "', WxOpenid '" + WxOpenid + "', WxCode '" + WxCode + "', Sessionid '" + Sessionid + "',  Userphone '" + Userphone + "'."; }

		/// <summary>
		/// Maps the JSON reply onto a new instance, matching JSON keys to the public field names.
		/// </summary>
		public static The4398_ST CreateFromJson(string res_json)
		{
			return LitJson.JsonMapper.ToObject<The4398_ST>(res_json);
		}
	}

	/// <summary>
	/// 渠道认证返回
	/// </summary>
	public class QingFeng_ST
	{
		public string Extension = "";
		public string isSuc = "true";

		/// <summary>
		/// 渠道的UserID
		/// </summary>
		public string SdkUserID = "";
		/// <summary>
		/// 渠道的Username
		/// </summary>
		public string SdkUsername = "";

		/// <summary>
		/// 登录token
		/// </summary>
		public string Token = "";
		public ulong UserID = 0;
		public string Username = "";




		/// <summary>
		/// ToString returns this field unchanged, so it prints whatever was last assigned or read
		/// from JSON, and is empty by default.
		/// </summary>
		public string toString = "";
		public override string ToString()
		{
			return toString;
		}
		public string ToJson()
		{
			return LitJson.JsonMapper.ToJson(this);
		}
		public static QingFeng_ST CreateFromJson(string res_json)
		{
			return LitJson.JsonMapper.ToObject<QingFeng_ST>(res_json);
		}

		/// <summary>
		/// The Extension text is the order id in decimal, which ParseExtension reads back, so 42
		/// becomes "42" and then 42 again.
		/// </summary>
		public static string MakeExtension(ulong game_order_form_id)
		{
			return game_order_form_id.ToString();
		}
		/// <summary>
		/// Returns 0 with the parsed id, or returns 900836 with the id left at 0 whenever
		/// ulong.Parse throws, as it does for empty text, a minus sign, letters, null, or values
		/// above ulong.MaxValue.
		/// </summary>
		public static int ParseExtension(string str, out ulong game_order_form_id)
		{
			game_order_form_id = 0;

			try
			{
				game_order_form_id = ulong.Parse(str);
				return 0;
			}
			catch (System.Exception)
			{
				return 900836;
			}
		}
	}
}
