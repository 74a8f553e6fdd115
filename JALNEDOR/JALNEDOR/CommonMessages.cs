/*
 * Message base types: a sample binary message carrying one short, empty request and response bases
 * that report opcode 0 unless overridden, responses with status, error code, text and an optional
 * typed result, and plain login request and reply shapes.
 */
using System.Collections.Generic;
using ElnoNia;

namespace JALNEDOR
{
	public class DummyMessage : Bean,IMessage
	{
		public const ushort OpCode = 0;

		public ushort GetOpCode()
		{
			return OpCode;
		}

		private short ShortValue = 0;
		/// <summary>
		/// read must consume the same fields in the same order that write emits them, here a single
		/// short.
		/// </summary>
		public override bool write(IBuffer buffer)
		{
			buffer.WriteShort(ShortValue);
			return true;
		}

		public override bool read(IBuffer buffer)
		{
			ShortValue = buffer.ReadShort();
			return true;
		}
	}

	public class Request : IMessage
	{
		public virtual ushort GetOpCode() { return 0; }
	}

	public class Response : IMessage
	{
		public virtual ushort GetOpCode() { return 0; }

		public RespStatus Status = RespStatus.OK;

		public string Message { get; set; }

		public ErrorCode Code = ErrorCode.NoneError;

		/// <summary>
		/// Prints status, code and message separated by spaces; the typed subclass appends Result.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} {1} {2}", Status, Code, Message);
		}
	}


	public class NotifyError : Response
	{
		public override string ToString()
		{
			return base.ToString();
		}
	}

    public class Response<TResult> : Response
	{
		public virtual TResult Result { get; set; }

		public override string ToString()
		{
			return string.Format("{0} {1} {2} {3}", Status, Code, Message, Result);
		}
	}

	public class NResponse : Response
	{


	}

	public class NResponse<TResult> : NResponse
	{

	}

    public class LoginReq
    {
        public string name;
        public string pwd;
        public string deviceId;
        public string os;
        public string deviceInfo;
        public string channelName;
        public string channelST;
        
    }
    public class LoginResp
    {
        public List<string> GateAddressList { get; set; }
        public string Token { get; set; }
        public int ChannelId { get; set; }
    }
}
