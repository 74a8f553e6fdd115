/*
 * Gives each network message a ushort opcode taken from the ECSCustomMessage member of the
 * matching name, so both enums hold the same numbers. Most requests have an Ack member, and notify
 * members push tick-bucket input and property updates.
 */
namespace ElnoNia
{
	/// <summary>
	/// Opcodes of the Req/Ack/Notify messages, named by direction (C2User, User2C, C2G, G2C, C2A,
	/// A2C); each takes the number of its same-named ECSCustomMessage member.
	/// </summary>
	public enum ENetMessageDefine : ushort
	{
		C2User_ReqSettingOfChannel = ECSCustomMessage.ReqSettingOfChannel,
		User2C_AckSettingOfChannel = ECSCustomMessage.AckSettingOfChannel,
		C2A_ReqVerifyOn3rdServer = ECSCustomMessage.ReqVerifyOn3rdServer,
		A2C_AckVerifyOn3rdServer = ECSCustomMessage.AckVerifyOn3rdServer,
		C2User_ReqStartGameScene = ECSCustomMessage.ReqStartGameScene,
		User2C_AckStartGameScene = ECSCustomMessage.AckStartGameScene,
		User2C_ReqSubmitTickBucketInput = ECSCustomMessage.ReqTickBucketInput,
		User2C_AckSubmitTickBucketInput = ECSCustomMessage.AckTickBucketInput,
		User2C_NtfTickBucketInput = ECSCustomMessage.NotifyTickBucketInput,
		C2User_ReqGlobalVarSync = ECSCustomMessage.ReqSyncGlobalVar,
		User2C_AckGlobalVarSync = ECSCustomMessage.AckSyncGlobalVar,
		/// <summary>
		/// This property sync request is paired with the notify member below instead of an Ack.
		/// </summary>
		C2User_ReqPropertySync = ECSCustomMessage.ReqSyncProperty,
		User2C_NTFPropertySync = ECSCustomMessage.NotifySyncProperty,
		C2G_ReqSignInDaily = ECSCustomMessage.ReqSignInDaily,
		G2C_AckSignInDaily = ECSCustomMessage.AckSignInDaily,
		C2User_ReqStarPlayerList = ECSCustomMessage.ReqStarPlayerList,
		User2C_AckStarPlayerList = ECSCustomMessage.AckStarPlayerList,
		C2G_ReqSetSignature = ECSCustomMessage.ReqSetSignature,
		G2C_AckSetSignature = ECSCustomMessage.AckSetSignature,
	}
}
