using JALNEDOR;
using LitJson;
using CyroZa;

namespace ElnoNia
{
	/// <summary>
	/// 请求创建微信充值订单
	/// </summary>
	public class QualeRoReqCreatePayOrder
	{
		/// <summary>
		/// 玩家游戏账号		
		/// </summary>
		public string uin;
		/// <summary>
		/// 游戏编号（与 服务分配的appid 一致）		
		/// </summary>
		public int gameId;
		/// <summary>
		/// 游戏订单号（长度<=50）		
		/// </summary>
		public string billNo;
		/// <summary>
		/// 充值金额(单位:分)		
		/// </summary>
		public int amount;
		/// <summary>
		/// 充值项标识		
		/// </summary>
		public string productId;
		/// <summary>
		/// 充值配置项id(兼容旧版，若不传则使用productId)		
		/// </summary>
		public int configId;
		/// <summary>
		/// 充值内容说明(长度<=100)		
		/// </summary>
		public string productDes;
		/// <summary>
		/// H5并发送支付请求 用户真实IP地址（H5支付必传）		
		/// </summary>
		public string playerIP;
		/// <summary>
		/// 客户端类 客户端类型，区分 PC,H5,APP,不区分大小写	MOBILE/WEB/PC	
		/// </summary>
		public string clientType;
		/// <summary>
		/// 备注 订单附加数据，透传给通知接口 含英文或emoji表情需先urlencode	
		/// </summary>
		public string Remark;
	}

	/// <summary>
	/// 请求创建微信充值订单结果
	/// </summary>
	public class QualeRoAckCreatePayOrder
	{
		/// <summary>
		/// 返回消息
		/// </summary>
		public string message;
		/// <summary>
		/// 返回码(成功为0)
		/// </summary>
		public int resultCode;
		/// <summary>
		/// 返回数据
		/// </summary>
		public Data data;
		/// <summary>
		/// 响应Data
		/// </summary>
		public class Data
		{
			/// <summary>
			/// 交易流水号
			/// </summary>
			public string tradeNo;
			/// <summary>
			/// 收银台地址 接入方需根据返回的该 url地址，拉取并完成支付
			/// </summary>
			public string url;
		}
	}

	/// <summary>
	/// 支付通知结果
	/// </summary>
	public class QualeRoNotifyPayResult
	{
		/// <summary>
		/// 交易标识
		/// </summary>
		public string resultCode = "";
		/// <summary>
		/// 玩家游戏账号
		/// </summary>
		public string uin = "";
		/// <summary>
		/// 游戏编号（与 服务分配的 appid 一致）
		/// </summary>
		public int gameId = 0;
		/// <summary>
		/// 平台订单号（唯一）
		/// </summary>
		public string tradeNo = "";
		/// <summary>
		///  游戏订单号（即create接口的billNo)
		/// </summary>
		public string outTradeNo = "";
		/// <summary>
		/// 交易金额，单位：分
		/// </summary>
		public int totalFee = 0;
		/// <summary>
		/// 返回create接口的productId值
		/// </summary>
		public string product = "";
		/// <summary>
		/// 交易状态 成功 1 失败 2
		/// </summary>
		public int tradeStatus = 0;
		/// <summary>
		/// 字符串 随机数
		/// </summary>
		public string nonceStr = "";
		/// <summary>
		/// 签名串由secret，uin，gameId，billNo，amount，timestamp六个参数串联而成，并将字符串做MD5 加密 处理
		/// </summary>
		public string sign = "";
	}

	/// <summary>
	/// 千蜂 常量
	/// </summary>
	public class QualeRoConst
	{
		/// <summary>
		/// Status strings for this pay channel.
		/// </summary>
		public const string SUCCESS = "SUCCESS";
		public const string FAIL = "FAIL";
	}
}
