/*
 * Routes incoming messages by opcode to registered handlers, which decode a JSON payload and call
 * a user function. It also keeps the opcode and type tables used for naming and opcode lookup. Add
 * registers a handler and a type together, while AddMessageType registers only a type. Handle
 * finds the handler, runs it, sends a non-null rpc return as the reply, and turns a missing
 * handler or any exception into a Response error sent on the session. MethodInfoExtends supplies
 * small reflection helpers, including the type naming these tables use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Dynamic;
using CyroZa;
using System.Threading.Tasks;


using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using JALNEDOR.Unity;
using JALNEDOR.Base;
using ElnoNia;

namespace JALNEDOR
{
    internal class DefaultMessageHandler : IMessageHandle
    {
        /// <summary>
        /// Maps an opcode to its handler. Only the Add methods fill it, so an opcode registered
        /// through AddMessageType alone has no handler and Handle answers it with NotFound.
        /// </summary>
        private Dictionary<UInt16, IHandler> mHandles = new Dictionary<UInt16, IHandler>();
        /// <summary>
        /// Maps a type to its name and to the first opcode it was registered under. GetOpcode and
        /// GetMessageName read from it.
        /// </summary>
        private Dictionary<Type, MessageMetaInfo> mType2MessageInfo=new Dictionary<Type,MessageMetaInfo>();
        /// <summary>
        /// Each opcode appears here once. An entry makes any later registration of the same opcode
        /// fail.
        /// </summary>
        private Dictionary<UInt16, Type> OpCodeMessageInfo=new Dictionary<UInt16,Type>();
        /// <summary>
        /// A single Response object is refilled and sent for every error, rather than a new one
        /// each time.
        /// </summary>
        private Response MyResponse = new Response();
        private string mCurInstName="";
        private bool mPrintRecv = false;

        public DefaultMessageHandler(string cur_inst_name)
        {
            mCurInstName = cur_inst_name;
        }
        public string curInstName
        {
            get{return mCurInstName;}
        }

        class MessageMetaInfo
        {
            public  string  MessageTypeName { get; set; }
            public  UInt16  MessageOpCode { get; set; }
            public  Type    MessageType { get; set; }
        }

        // message type 唯一
        private bool _Add(UInt16 opcode, Type messageType)
        {            
            // A taken opcode is rejected, not replaced, so the first registration for an opcode
            // wins.
            if (OpCodeMessageInfo.ContainsKey(opcode))
            {                
                return false;
            }
            else
            {                
                OpCodeMessageInfo.Add( opcode, messageType );
                // A type already known under another opcode keeps that one for GetOpcode; this
                // opcode still takes its handler.
                if (mType2MessageInfo.ContainsKey(messageType)) {                    
                    return true;
                }
                else
                {
                    mType2MessageInfo.Add(messageType, new MessageMetaInfo()
                    {
                        MessageTypeName = MethodInfoExtends.GetTypeName(messageType),
                        MessageOpCode = opcode,
                        MessageType = messageType
                    }); ;
                    return true;
                }
            }
        }

        public System.Type GetMessageType(UInt16 opcode)
        {
            Type msg_type;
            if (OpCodeMessageInfo.TryGetValue(opcode, out msg_type))
            {
                return msg_type;
            }
            return null;
        }
        /// <summary>
        /// Scans every registered type and compares the name built by GetTypeName. Returns null
        /// when nothing matches.
        /// </summary>
        public System.Type GetMessageType(string typeName)
        {
            foreach (var meta_info in mType2MessageInfo.Values)
            {
                if (meta_info.MessageTypeName == typeName)
                    return meta_info.MessageType;
            }
            return null;
        }
        public string GetMessageName(UInt16 opcode)
        {            
            Type msg_type = GetMessageType(opcode);
            if ( msg_type != null )
            {
                MessageMetaInfo meta_info;
                if (mType2MessageInfo.TryGetValue(msg_type, out meta_info))
                {
                    return meta_info.MessageTypeName;
                }
            }
            // Returns the literal "unknow" when the opcode or its type is not registered.
            return "unknow";
        }

        public void AddMessageType(UInt16 opcode, Type msgType)
        {
            // The result of _Add is ignored, so a duplicate opcode is dropped without a log entry.
            _Add(opcode, msgType);
        }

        public void EnablePrintRecv(bool v)
        {
            mPrintRecv = v;
        }

        /// <summary>
        /// A non-zero opcode from IMessage.GetOpCode wins. Otherwise the type table is tried, and
        /// if the type was never registered, the failure is logged and 0 is returned.
        /// </summary>
        public ushort GetOpcode(object message)
        {
            UInt16 opcode = 0;
            IMessage imsg = message as IMessage;
            if (imsg != null)
                opcode = imsg.GetOpCode();
            if ( opcode != 0 )
                return opcode;
            else
            {
                Type type = message.GetType();
                MessageMetaInfo meta_info;
                if (mType2MessageInfo.TryGetValue(type, out meta_info))
                {
                    return meta_info.MessageOpCode;
                }
                else
                    LogHelper.ErrorFormat("Exp3892098 get opcode failed ! type '{0}'.", message.GetType().ToString());
            }
            return 0;
        }
        

        //响应回调需要返回响应对象,不支持 异步
        public void Add<TRequest, TResponse>(UInt16 opcode, Func<ISession, UInt32, TRequest, TResponse> rpcCall)
        {
            // 只能是 TRequest， TResponse 不能是 Task
            Type msg = typeof(TResponse);

            // type need : TResponse ... 
            Type respType = typeof(TResponse);
            // Rejects any TResponse assignable to Task, such as Task or Task<int>, because the
            // handler's return value is sent straight out as the reply.
            if (typeof(Task).IsAssignableFromEx(msg))
            {
                throw new Exception("Not support Fun<XX,Task>() style call now!");
            }

            // For rpc handlers, the type recorded under this opcode is the response type, not the
            // request type.
            if ( _Add(opcode, respType) )
            {
                mHandles.Add(opcode, new TRpcHandle<TRequest, TResponse>(opcode, rpcCall));
                Context.InfoFormat("Default message Handle A: Add handler ( rpc ), this '{0}', opcode {1}. cur handler x {2}.", 
                    GetHashCode(), opcode, mHandles.Count);
            }
            else
            {
                Context.ErrorFormat("Duplicate opcode, this '{0}', opcode {1}. ", GetHashCode(), opcode);
            }
        }
        public void Add<TRequest>(UInt16 opcode, Action<ISession, TRequest> messageCB)
        {
            // For one-way handlers, the request type is recorded.
            if (_Add(opcode, typeof(TRequest)))
            {
                mHandles.Add(opcode, new THandle<TRequest>(opcode, messageCB));
            }
            else
            {
                Context.ErrorFormat("Duplicate opcode, this '{0}', opcode {1}. ", GetHashCode(), opcode);
            }
        }

        public void Handle(ISession session, UInt32 rpcId, UInt16 opcode, byte[] msgBytes)
        {
            // Decodes the whole array, starting at offset 0.
            Handle(session, rpcId, opcode, msgBytes, 0, msgBytes.Length);
        }

        public void Handle(ISession session, UInt32 rpcId, UInt16 opcode, byte[] msgBytes, int offset, int length)
        {
            IHandler handle = null;            
            if (mHandles.TryGetValue(opcode, out handle))
            {
                try
                {
                    Object ret_val_obj = handle.Handle(session, rpcId, msgBytes, offset, length);
                    // A null return from an rpc handler sends no reply; a reply goes out marked
                    // as one, so the caller's Call takes it.
                    if (handle.ReturnType != typeof(void))
                    {
                        if (ret_val_obj != null)
                            session.SendRpcMessage(rpcId, ret_val_obj, false);
                    }
                }
                catch (Exception e)
                {                    
                    // A decode failure or handler exception becomes an InternalServerError
                    // response, which is sent only when the call carries a non-zero rpc id.
                    MyResponse.Status = RespStatus.InternalServerError;
                    MyResponse.Code = ErrorCode.Exception;
                    MyResponse.Message = e.ToString();
                    LogHelper.Error(string.Format("Msg handle exp : inst name '{0}', opcode {1}, bl {2},{3}",curInstName,opcode,msgBytes.Length, e.ToString()));
                    if (rpcId != 0)
                    {
                        session.SendRpcMessage(rpcId, MyResponse);
                    }
                }
            }
            else
            {                
                // An unknown opcode gets a NotFound response on the session, whatever the rpc id.
                String meg = String.Format("Remote call error Method_NotFound, inst name '{0}', opcode {1}. bytes len {2}. ", curInstName
                    , opcode, length);
                Log.Error(meg);
                MyResponse.Status = RespStatus.NotFound;
                MyResponse.Code = ErrorCode.Exception;
                MyResponse.Message = meg;
                session.SendRpcMessage(rpcId, MyResponse);
            }
        }

        /// <summary>
        /// Base for the two handler kinds. Handle checks ReturnType to decide whether a reply may
        /// be sent.
        /// </summary>
        abstract class IHandler
        {
            public abstract Type ReturnType { get; }
            public abstract object Handle(ISession session, UInt32 rpc_id, byte[] msgBytes, int offset, int length);
        }

        class TRpcHandle<TReq, TResp> : IHandler
        {
            private Func<ISession, UInt32, TReq, TResp> Fun;
            private UInt16 OpCode;
            public override Type ReturnType { get; }

            public TRpcHandle(UInt16 opcode, Func<ISession, UInt32, TReq, TResp> fun)
            {
                OpCode = opcode;
                Fun = fun;
            }

            public override String ToString()
            {
                return "Opcode:" + OpCode + "," + Fun.ToString();
            }

            public override Object Handle(ISession session, UInt32 rpc_id, byte[] msgBytes, int offset, int length)
            {
                // If decoding yields null, this throws with the payload shown as hex pairs such as
                // "0A-1B". The outer Handle turns that exception into an error response.
                TReq reqMessage = JsonExtends.ToObject<TReq>(msgBytes, offset, length);
                if (reqMessage == null)
                {
                    throw new Exception("Decode error " + BitConverter.ToString(msgBytes, offset, length));
                }
                // The function's result is boxed to object and handed back to Handle to be sent as
                // the reply.
                Object res = Fun.Invoke(session, rpc_id, reqMessage);
                return res;
            }
        }

        class THandle<T> : IHandler
        {
            private UInt16 Opcode;
            private Action<ISession, T> Action;

            public THandle(UInt16 opcode, Action<ISession, T> action)
            {
                Opcode = opcode;
                this.Action = action;
            }

            public override Type ReturnType { get { return typeof(void); } }

            public override Object Handle(ISession session, UInt32 rpc_id, byte[] msgBytes, int offset, int length)
            {
                T reqMessage = JsonExtends.ToObject<T>(msgBytes, offset, length);
                if ( reqMessage == null )
                {
                    // Unlike the rpc handler, this failure message shows the payload as UTF-8 text
                    // instead of hex.
                    throw new Exception("Decode error :" + Encoding.UTF8.GetString(msgBytes, offset, length));
                }
                Action(session, reqMessage);
                return null;
            }

            public override String ToString()
            {
                return "Opcode:" + Opcode + "," + Action.ToString();
            }
        }
    }

    public static class MethodInfoExtends
    {
        public static Boolean IsAssignableFromEx(this Type type, Type c)
        {
            return type.IsAssignableFrom(c);
        }
        public static Boolean IsAbstract(this Type type)
        {
            return type.IsAbstract;
        }
        public static Assembly GetAssembly(this Type type)
        {
            return type.Assembly;
        }

        public static string GetTypeName(this Type type) {
            // A full name containing "System" anywhere is returned unchanged. Any other name gets
            // ",AssemblyName" appended, so type Game.Foo in assembly GameLib becomes
            // "Game.Foo,GameLib".
            if (type.FullName.IndexOf("System") >= 0)
                return type.FullName;
            else return string.Format("{0},{1}", type.FullName, GetAssembly(type).GetName().Name); }

        public static Object Run(this MethodInfo methodInfo, Object obj, params Object[] param)
        {
            // For a static method, obj becomes the first argument, as with an extension method:
            // Run(m, x, a, b) calls m(x, a, b). For an instance method, m is called on x with (a,
            // b).
            if (methodInfo.IsStatic)
            {
                Object[] param1 = new Object[param.Length + 1];
                param1[0] = obj;
                for (int i = 0; i < param.Length; i++)
                {
                    param1[i + 1] = param[i];
                }
                return methodInfo.Invoke(null, param1);
            }
            else
            {
                return methodInfo.Invoke(obj, param);
            }
        }
        /// <summary>
        /// Same dispatch as Run, but takes the argument array directly instead of params.
        /// </summary>
        public static Object Exec(this MethodInfo methodInfo, Object obj, Object[] param)
        {
            if (methodInfo.IsStatic)
            {
                Object[] param1 = new Object[param.Length + 1];
                param1[0] = obj;
                for (int i = 0; i < param.Length; i++)
                {
                    param1[i + 1] = param[i];
                }
                return methodInfo.Invoke(null, param1);
            }
            else
            {
                return methodInfo.Invoke(obj, param);
            }
        }
    }
}
