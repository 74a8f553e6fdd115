using System;
using JALNEDOR.Base;

/// <summary>
/// 缓冲区接口.
/// 
/// 设计目的是为了 解决性能问题.
///    需要进行分段交互? 类似于 Socket的 send和 recv 和 MsgQueue? 性能问题 (减少内存锁)
///    
/// </summary>
public abstract class IBuffer
{
    /// <summary>
    /// 收缩压缩.
    /// </summary>
    public abstract void shrink();

    /// <summary>
    /// 重置.
    /// </summary>
    public abstract void reset();

	/// <summary>
	/// 读取数据, offset 偏移量, len 长度, 返回实际读取的数据大小.
	/// </summary>
	public abstract int read(byte[] buffer, int off, int len);

    /// <summary>
    /// 写入数据, offset 为偏移量, len 长度.
    /// </summary>
    /// <returns>写入数据的大小, -1 表述失败</returns>
    public abstract int write(byte[] buffer, int off, int len);

	/// <summary>
	/// 跳过读取或者写入的大小, 外面自控.
	/// </summary>
	/// <param name="size"></param>
	public abstract void skip(int size, bool is_read);

    /// <summary>
    /// Seek读写位置.
    /// 由于实现的问题只能支持读写的普通的线性增长
    /// 目前只能采用最常用的, 因为setg需要 begin 和tail , 可以改进, 后续需要的话需要
    /// 支持随机读写位置. 会出现读区间估计很难处理.
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="off"></param>
    public abstract void seek(int pos, Seek seek, bool is_read);
    #region

    // read ability of buffer
    private bool mReadable = false;
    public bool readable
    {
        get { return mReadable; }
        set { this.mReadable = value; }
    }
    // write ability of buffer
    private bool mWriteable = false;
    public bool writeable
    {
        get { return mWriteable; }
        set { mWriteable = value; }
    }
    #endregion

    // 临时的方式,需要进一步优化. 省去 多次申请.
    protected byte[] mTempBuffer = new byte[8];



    /// <summary>
    /// 获取缓冲区中数据的首地址
    /// </summary>
    /// <returns></returns>
    public virtual byte[] GetData()
    {
        return null;
    }

    public enum Seek
    {
        SEEK_SET = 0,
        SEEK_CUR,
        SEEK_END
    }

    /// <summary>
    /// 返回RemainSize大小的一个Bytes. 主要用于接口对外交互使用.
    /// </summary>
    /// <returns></returns> 
    public virtual byte[] ToBytes()
    {
        return null;
    }

    /// <summary>
    /// 返回可读的数据的大小
    /// </summary>
    /// <returns></returns>
    public virtual int RemainSize()
    {
        return -1;
    }

    /// <summary>
    /// 缓冲区可以使用的总容量, 如果缓冲区是动态buffer则会返回 -1
    /// </summary>
    /// <returns></returns>
    public virtual int capacity()
    {
        return -1;
    }

    /// <summary>
    /// bytes 都省略offset, length 参数.
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public int read(byte[] buffer)
    {
        return read(buffer, 0, buffer.Length);
    }
    /// <summary>
    /// bytes 都省略offset, length 参数.
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public void write(byte[] buffer)
    {
        write(buffer, 0, buffer.Length);
    }
    #region write操作

    /// <summary>
    /// One byte, 1 or 0. ReadBool accepts only 1 as true, while Bean.readBool accepts any nonzero
    /// value.
    /// </summary>
    public void WriteBool(bool b)
    {
        WriteByte(b ? (byte)1 : (byte)0);
    }

    public void WriteByte(byte b)
    {
        mTempBuffer[0] = b;
        write(mTempBuffer, 0, 1);
    }

    public void WriteShort(short s)
    {
        // JAVA = 大端模式, C#平台默认 C#
        mTempBuffer[1] = (byte)((s >> 8) & 0xFF);
        mTempBuffer[0] = (byte)(s & 0xFF);
        write(mTempBuffer, 0, 2);
    }

    /// <summary>
    ///  目前来说只有CreateTime会用到.
    ///  C#不支持uint, ushort等类型,暂时没有考虑溢出
    /// </summary>
    /// <param name="b"></param>
    public void WriteUShort(ushort s)
    { 
        // The cast keeps the bit pattern, so 65535 goes out as FF FF and ReadUShort restores
        // 65535.
        WriteShort((short)s);
    }


    /// <summary>
    /// DWOrd 是 C# sint.
    /// </summary>
    /// <param name="u32"></param>
    public void WriteUint(uint u32)
    {
        // Platform byte order, which matches the manual little-endian layout only on little-endian
        // hosts.
        byte[] buffer = BitConverter.GetBytes(u32);
        write(buffer, 0, buffer.Length);
    }
    /// <summary>
    /// int写入
    /// </summary>
    /// <param name="iv"></param>
    public void WriteInt(int i32)
    {
        // x << 3 <=> x * 8; 优先级 () 取值 加法 移位 与 或
        // int = 32位 Math.Log2(32) = 5;
        mTempBuffer[3] = (byte)((i32 >> 24) & 0xFF);
        mTempBuffer[2] = (byte)((i32 >> 16) & 0xFF);
        mTempBuffer[1] = (byte)((i32 >> 8) & 0xFF);
        mTempBuffer[0] = (byte)(i32 & 0xFF);
        write(mTempBuffer, 0, 4);
    }
    /// <summary>
    /// Bit pattern is kept, so values above long.MaxValue round-trip through ReadUInt64.
    /// </summary>
    public void WriteUInt64(ulong i64)
    {
        WriteInt64((long)i64);
    }
    /// <summary>
    /// long 写入
    /// </summary>
    /// <param name="lv"></param>
    public void WriteInt64(long i64)
    {
        // Casting to byte keeps the low 8 bits, so no mask is needed.
        mTempBuffer[7] = (byte)((i64 >> 56));
        mTempBuffer[6] = (byte)((i64 >> 48));
        mTempBuffer[5] = (byte)((i64 >> 40));
        mTempBuffer[4] = (byte)((i64 >> 32));
        mTempBuffer[3] = (byte)((i64 >> 24));
        mTempBuffer[2] = (byte)((i64 >> 16));
        mTempBuffer[1] = (byte)((i64 >> 8));
        mTempBuffer[0] = (byte)((i64));
        write(mTempBuffer, 0, 8);
    }

    /// <summary>
    /// float 转换
    /// </summary>
    /// <param name="fv"></param>
    public void WriteFloat(float d)
    {
        byte[] bytes = BitConverter.GetBytes(d);
        write(bytes, 0, bytes.Length);
    }
    /// <summary>
    /// double转换
    /// </summary>
    /// <param name="dv"></param>
    public void WriteDouble(double d)
    {
        // 进程内处理使用 Int64 弥补 double.
        WriteInt64(BitConverter.DoubleToInt64Bits(d));
    }

    /// <summary>
    /// 4-byte length prefix, then the bytes. Null and an empty array both write length 0, and both
    /// read back as null.
    /// </summary>
    public void WriteBinary(byte[] b)
    {

        if (b == null)
        {
            WriteInt(0);
        }
        else
        {
            WriteInt(b.Length);
            write(b, 0, b.Length);
        }
    }

    /// <summary>
    /// Char 转换
    /// </summary>
    /// <param name="cv"></param>
    public void WriteChar(char c)
    {
        // Two bytes of UTF-16 code unit in platform order.
        byte[] bytes = BitConverter.GetBytes(c);
        write(bytes, 0, bytes.Length);
    }
    /// <summary>
    /// string转换
    /// </summary>
    /// <param name="sv"></param>
    public void WriteString(string s)
    {
        //控制长度
        byte[] bytes = s == null ? null : System.Text.Encoding.UTF8.GetBytes(s);

        WriteBinary(bytes);
    }
    #endregion

    #region 读操作
    /// <summary>
    /// 读取bool
    /// </summary>
    /// <returns></returns>
    public bool ReadBool()
    {
        return ReadByte() == 1;
    }

    /// <summary>
    /// byte读取
    /// </summary>
    /// <returns></returns>
    public byte ReadByte()
    {
        // Returned count is ignored. A short read is left to the implementation's read to throw.
        read(mTempBuffer, 0, 1);
        return mTempBuffer[0];
    }
    /// <summary>
    /// short解析
    /// </summary>
    /// <param name="v"></param>
    public short ReadShort()
    {
        read(mTempBuffer, 0, 2);
        return (short)((mTempBuffer[1] & 0xff) << 8 |
                    (mTempBuffer[0] & 0xff));
    }

    /// <summary>
    /// 目前来说只有CreateTime会用到.
    /// C#不支持uint, ushort等类型, 暂时没有考虑溢出
    /// 现在只会当做正数来使用.
    /// </summary>
    public ushort ReadUShort()
    {
        return (ushort)(ReadShort());
    }

    public uint ReadUint()
    {
        read(mTempBuffer, 0, 4);
        return BitConverter.ToUInt32(mTempBuffer, 0);
    }
    /// <summary>
    /// int解析
    /// </summary>
    /// <param name="v"></param>
    public int ReadInt()
    {
        read(mTempBuffer, 0, 4);
        return ((mTempBuffer[3] & 0xff) << 24 |
                    (mTempBuffer[2] & 0xff) << 16 |
                    (mTempBuffer[1] & 0xff) << 8 |
                    (mTempBuffer[0] & 0xff)
                    );
    }
    /// <summary>
    /// long解析
    /// </summary>
    /// <param name="v"></param>
    public long ReadInt64()
    {
        read(mTempBuffer, 0, 8);
        return ((long)(mTempBuffer[7] & 0xff) << 56 |
                        (long)(mTempBuffer[6] & 0xff) << 48 |
                        (long)(mTempBuffer[5] & 0xff) << 40 |
                        (long)(mTempBuffer[4] & 0xff) << 32 |
                        (long)(mTempBuffer[3] & 0xff) << 24 |
                        (long)(mTempBuffer[2] & 0xff) << 16 |
                        (long)(mTempBuffer[1] & 0xff) << 8 |
                        (long)(mTempBuffer[0] & 0xff));
    }
    public ulong ReadUInt64() {
        return (ulong)ReadInt64();
    }
    /// <summary>
    /// float解析
    /// </summary>
    /// <returns></returns>
    public float ReadFloat()
    {
        read(mTempBuffer, 0, 4);
        return BitConverter.ToSingle(mTempBuffer, 0);
    }
    /// <summary>
    /// double解析
    /// </summary>
    /// <returns></returns>
    public double ReadDouble()
    {
        return BitConverter.Int64BitsToDouble(ReadInt64());
    }
    /// <summary>
    /// bytes读取
    /// </summary>
    /// <returns></returns>
    public byte[] ReadBinary()
    {
        // A negative length, or one larger than the remaining data, is logged and returns null
        // without consuming the payload. The stream is then misaligned for later fields.
        int size = ReadInt();
        if (size == 0)
            return null;
        else if (size < 0 || size > RemainSize())
        {
            Context.ErrorFormat("IBuffer : Read binary : 数据异常. size {0}, remain size {1}.",size, RemainSize());
            return null;  // 数据异常
        }

        byte[] bytes = new byte[size];
        if (read(bytes, 0, size) != size)
        {
            Context.Error("读出的Bytes 大小不匹配");
        }

        return bytes;
    }
    /// <summary>
    /// string读取
    /// </summary>
    /// <returns></returns>
    public string ReadString()
    {
        // Same length rules as ReadBinary, but every failure and zero length returns "" instead of
        // null.
        int size = ReadInt();
        if (size == 0)
            return "";
        else if(size < 0 || size > RemainSize())
        {
            Context.ErrorFormat("IBuff : Read string,  数据异常. size {0}, remain size {1}.", size, RemainSize());
            return "";  // 数据异常
        }

        byte[] bytes = new byte[size];
        if(read(bytes, 0, size) != size)
        {
            Context.Error("读出的String 大小不匹配");
        }
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    #endregion
}
