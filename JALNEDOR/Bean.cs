using System;
using JALNEDOR.Base;
/// <summary>
/// Bean可管理的载体.
/// 
/// 支持标准类型.
///    支持 bool byte char short ushort int uint short long ulong double float string
/// </summary>
public abstract class Bean
{
    /// <summary>
    /// Class中的成员类型
    /// </summary>
    public enum EType
    {
        type_unknow = 0,
        type_bool,
        type_byte ,
        type_short ,
        type_int ,
        type_int64 ,
        type_float ,
        type_double,
        type_string ,
        type_bytes ,
        type_bean ,
        type_max = 11 ,
    };
    /// <summary>
    /// 版本号
    /// </summary>
    public long Version { get; set; }

    /// <summary>
    /// Bean序列化
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public abstract bool write(IBuffer buffer);

    /// <summary>
    /// Bean反序列化
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public abstract bool read(IBuffer buffer);



    #region 读取操作 仅供子类使用

    /// <summary>
    /// 写bool
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeBool(IBuffer buffer, bool value)
    {
        buffer.WriteByte(value ? (byte)1 : (byte)0);
    }

    /// <summary>
    /// 写byte
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeByte(IBuffer buffer, int value)
    {
        buffer.WriteByte((byte)value);
    }

    /// <summary>
    /// 写short
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeShort(IBuffer buffer, int value)
    {
        buffer.WriteShort((short)value);
    }

    /// <summary>
    /// 写int
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeInt(IBuffer buffer, int value)
    {
        buffer.WriteInt(value);
    }

    /// <summary>
    /// 写int64
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeInt64(IBuffer buffer, long value)
    {
        buffer.WriteInt64(value);
    }

    /// <summary>
    /// 写float
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeFloat(IBuffer buffer, float value)
    {
        buffer.WriteFloat(value);
    }

    /// <summary>
    /// 写double
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeDouble(IBuffer buffer, double value)
    {
        buffer.WriteDouble(value);
    }

    /// <summary>
    /// 写bytes
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeBytes(IBuffer buffer, byte[] bytes)
    {
        buffer.WriteBinary(bytes);
    }

    /// <summary>
    /// 写string
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeString(IBuffer buffer, string value)
    {
        buffer.WriteString(value);
    }

    /// <summary>
    /// 写Bean
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected void writeBean(IBuffer buffer, Bean value)
    {
        value.write(buffer);
    }

    /// <summary>
    /// 读bool
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected bool readBool(IBuffer buffer)
    {
        // Any nonzero byte is true here, unlike IBuffer.ReadBool.
        return buffer.ReadByte() != 0;
    }

    /// <summary>
    /// 读byte
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected byte readByte(IBuffer buffer)
    {
        return buffer.ReadByte();
    }

    /// <summary>
    /// 读short
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected short readShort(IBuffer buffer)
    {
        return buffer.ReadShort();
    }

    /// <summary>
    /// 读int
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected int readInt(IBuffer buffer)
    {
        return buffer.ReadInt();
    }

    /// <summary>
    /// 读int64
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected long readInt64(IBuffer buffer)
    {
        return buffer.ReadInt64();
    }

    /// <summary>
    /// 读float
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected float readFloat(IBuffer buffer)
    {
        return buffer.ReadFloat();
    }

    /// <summary>
    /// 读double
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected double readDouble(IBuffer buffer)
    {
        return buffer.ReadDouble();
    }

    /// <summary>
    /// 读bytes
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected byte[] readBytes(IBuffer buffer)
    {
        return buffer.ReadBinary();
    }

    /// <summary>
    /// 读string
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    protected string readString(IBuffer buffer)
    {
        return buffer.ReadString();
    }


    /// <summary>
    /// 读Bean
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="value"></param>
    protected Bean readBean(IBuffer buffer, Type type)
    {
        try
        {
            Bean bean = (Bean)Activator.CreateInstance(type);
            bean.read(buffer);

            return bean;
        }
        catch (Exception e)
        {
            Context.Error("Decode Bean Error:" + e.Message);
        }
        return null;
    }
    #endregion
}
