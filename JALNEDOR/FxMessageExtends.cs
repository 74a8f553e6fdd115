/*
 * Encodes and decodes CustomMessage objects. ToBytes resets one static DynamicBuffer, lets the
 * message write itself and copies the written bytes out. Decoding needs RegMessageFactory first,
 * which maps each message id to its type by creating one instance. ToMessage then looks up the
 * opcode, creates a fresh instance and lets it read from one static MemoryBlockBuffer pointed at
 * the caller's bytes. Failures are logged and return null instead of throwing, and every call
 * shares the two static buffers, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using JALNEDOR.Base;
public static class FxMessageExtends
{
    /// <summary>
    /// Starts on a 1024-byte array; capacity reports against 16384.
    /// </summary>
    static DynamicBuffer WriteBuffer = new DynamicBuffer(1024, 16384); // 写入缓冲区
    /// <summary>
    /// Has no array until ToMessage points it at the input bytes.
    /// </summary>
    static MemoryBlockBuffer ReadBuffer = new MemoryBlockBuffer();// 读取缓冲区


    // 对应的指令
    /// <summary>
    /// 获取CustomMessage对应的 opcode.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="msg"></param>
    /// <returns></returns>
    public static ushort GetOpCode<T>(this T msg) where T: CustomMessage
    {
        return msg.getId();
    }

    /// <summary>
    /// 消息序列化.
    /// </summary>
    /// <param name="bean"></param>
    /// <returns></returns>
    public static byte[] ToBytes<T>(this T msg) where T : Bean
    {
        byte[] rt = null;
        WriteBuffer.reset();
        try
        {
            msg.write(WriteBuffer);
            // The reset just before puts both positions at 0, so the written bytes start at index
            // 0 of GetData, and copying size bytes from index 0 is exact.
            int size = WriteBuffer.RemainSize();
            if (size > 0)
            {
                rt = new byte[size];
                Array.Copy(WriteBuffer.GetData(), rt, size);
            }
            else
            {
                // A message that writes nothing gets a shared one-byte array rather than an empty
                // array or null.
                rt = zeroBuffer;
            }
        }
        catch (Exception e)
        {
            // rt stays null on failure, so the caller receives null.
            Context.Error("Encode Message " + msg.GetType().FullName + "  failed \n " + e.ToString() + " ");
        }
        finally
        {
            // Resetting again drops a grown array back to the fixed one.
            WriteBuffer.reset();
        }

        return rt;
    }


    /// <summary>
    /// 消息的反序列化.
    /// 
    /// 注意:
    ///   不支持接口反序列化. 请使用完整类型反序列化. 如: TSC_UI_Common.ToMessage<TS_UI>(...)
    ///   
    /// </summary>
    /// <param name="opcode"></param>
    /// <param name="messageBytes"></param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static CustomMessage ToMessage(ushort opcode, byte[] messageBytes, int offset, int length)
    {
        // 注意: 同一个 ReadBuffer
        ReadBuffer.reset(messageBytes, offset, length, true);
        CustomMessage msg = null;

        // 构造消息
        try
        {
            // An unregistered opcode gives null, and nothing is read.
            msg = CreateMessage((int)opcode);
            if(msg != null)
            {
                msg.read(ReadBuffer);
            }
        }
        catch (Exception e)
        {
            Context.Error(string.Format("Decode Message  {0} failed \n {1} ", opcode, e.ToString()));
            msg = null;
        }
        finally
        {
            // Detaches the caller's array so the static buffer no longer references it.
            ReadBuffer.reset(null, 0, 0, false);
        }

        return msg;
    }

    private static bool IsAbstract(this Type type) {
        return type.IsAbstract;
    } 
    private static bool IsSubclassEx(this Type type, Type parent) {

        return type.IsSubclassOf(parent);
    }


    /// <summary>
    /// 消息的注册.
    /// 注意: 这个东西可以自动检索的, 如果要采用自动话的方式可以使用反射. 目前用的手写.
    /// </summary>
    public static void RegMessageFactory(Type type)
    {
        // Considers only concrete CustomMessage subclasses. One instance is created through the
        // parameterless constructor just to read its id.
        if(IsAbstract(type) == false && type.IsSubclassEx( typeof(CustomMessage)))
        {
            CustomMessage msg = null;
            try {
                msg = Activator.CreateInstance(type) as CustomMessage;
            }
            catch (Exception e)
            {
                Context.Error("Message Factory: " + type.FullName + " Add error");
                Context.Error(e.ToString());
            }
            if(msg != null)
            {
                // The first type registered for an id wins; later types with the same id are
                // reported through Info and ignored.
                if (!mMessageFactory.ContainsKey(msg.getId()))
                {
                    mMessageFactory.Add(msg.getId(), type);
                }

                else
                {
                    // 需要自检的 Id.
                    Context.Info(string.Format("Message {0} with {1} has same id {2}:", mMessageFactory[msg.getId()].FullName, type.FullName, msg.getId()));
                }
            }
        }
    }

    private static Dictionary<int, Type> mMessageFactory = new Dictionary<int, Type>();

    /// <summary>
    /// 泛型版本的创建. 和ToMessage 等价.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T CreateMessage<T>() where T : CustomMessage
    {
        // Creates T directly, without the factory map; returns null if construction fails.
        Type protoType = typeof(T);

        T msg = null;
        if (msg == null)
        {
            try {
                msg = Activator.CreateInstance(protoType) as T;
            }
            catch (Exception e)
            {
                Context.Error("[Message] could not create message:" + protoType.FullName);
                Context.Error(e.ToString());
            }
        }

        return msg;
    }

    /// <summary>
    /// 动态创建. 需要RegMessageFactory注册到工厂类.
    /// </summary>
    /// <param name="opcode"></param>
    /// <returns></returns>
    internal static CustomMessage CreateMessage(int opcode)
    {
        Type protoType;
        if(!mMessageFactory.TryGetValue(opcode, out protoType))
        {
            // 未注册的opcode.
            // module 与 cmd 根据opcode合并
            int module = opcode >> 16;
            int cmd = opcode & 0xffff;
            Context.ErrorFormat("[Message] Unknown opcode {0}. module {1}, cmd id {2}.", opcode, module, cmd);
            return null;
        }

        CustomMessage msg = null;
        if (msg == null)
        {
            try {
                msg = Activator.CreateInstance(protoType) as CustomMessage;
            }
            catch (Exception e)
            {
                Context.Error("[Message] could not create message:" + protoType.FullName);
                Context.Error(e.ToString());
            }
        }
        return msg;
    }

    readonly static byte[] zeroBuffer = new byte[1];
}
