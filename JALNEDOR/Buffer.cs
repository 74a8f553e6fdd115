/*
 * Two byte buffers implement IBuffer with a read position that trails a write position, and the
 * bytes between the two are the readable data. DynamicBuffer owns its storage. It starts on a
 * fixed array, grows into larger arrays when a write would run past the end, and falls back to the
 * fixed array on reset or shrink. MemoryBlockBuffer wraps a region of a caller's array and never
 * grows, so reads and writes that don't fit throw. FxMessageExtends encodes messages through a
 * DynamicBuffer and decodes them through a MemoryBlockBuffer.
 */
using System;
using JALNEDOR.Base;

/// <summary>
/// 动态的BUFFER
/// </summary>
public class DynamicBuffer : IBuffer
{
    /// <summary>
    /// Length of the active storage. It stays 0 after construction until the first Resize, which
    /// then takes the fixed array's size.
    /// </summary>
    int mBufferSize = 0;
    /// <summary>
    /// Allocated once in the constructor; reset and shrink switch back to it so a grown array can
    /// be dropped.
    /// </summary>
    byte[] mBufferFixed;
    int mBufferFixedSize;	// Size of fixed buffer.
    /// <summary>
    /// Read only by capacity.
    /// </summary>
    int mMaxSize; // the max size of buffer.

    //用于发送、接收的缓冲字节数组
    private byte[] mBuffer;
    //读索引, 写索引
    int mWritePos;
    int mReadPos;
    //获取读的索引位置
    public int ReadPos
    {
        get { return mReadPos; }
    }
    //获取写的索引位置
    public int WritePos
    {
        get { return mWritePos; }
    }


    //重新分配Buffer大小
    protected bool Resize(int size)
    {
        // Grows only when size exceeds the current length; otherwise nothing changes and the
        // method still returns true.
        if (size > mBufferSize)
        {
            if (mBufferSize == 0)
            {
                mBuffer = mBufferFixed;
                mBufferSize = mBufferFixedSize;
            }

            // 需要resize
            if (size > mBufferSize)
            {
                // 扩充两倍.
                int ns = mBufferSize * 2;
                // The new length is the larger of the request and twice the current length. For
                // example, a request of 1030 on 1024 gives 2048, and a request of 5000 on 1024
                // gives 5000.
                size = size > ns ? size : ns;

                // alloc new buffer
                byte[] buff = new byte[size];

                // Only the unread bytes move, and both positions restart from 0. For example, read
                // position 200 and write position 1020 leave 820 bytes at index 0 with write
                // position 820.
                int dataLen = RemainSize();
                // copy old buffer to new buffer
                if (mBuffer != null && RemainSize() > 0) {
                    Array.Copy(mBuffer, mReadPos, buff, 0, dataLen);
                }

                mReadPos = 0;
                mWritePos = dataLen;


                //Dispose old buffer
                if (mBuffer != null)
                {
                    // The fixed array stays referenced by mBufferFixed for reuse; only a
                    // previously grown array is let go here.
                    if (mBuffer != mBufferFixed)
                        mBuffer = null;
                }

                //refrence it to new buffer
                mBuffer = buff;
                mBufferSize = size;
            }
        }

        return true;
    }


    /// <summary>
    /// fixeSize sets the initial array, while maxSize only feeds what capacity reports.
    /// </summary>
    public DynamicBuffer(int fixeSize, int maxSize) {
        mMaxSize = maxSize;
        mBufferFixedSize = fixeSize;
        mBuffer = mBufferFixed = new byte[fixeSize]; // fixed size
    }

    public override void reset()
    {
        // 重置到起始位置 降低内存需求
        mWritePos = mReadPos = 0;
        // 尝试重置到fixed size
        if (mBuffer != null)
        {
            // A grown array is discarded and the fixed one restored. Any data is dropped, since
            // both positions were just set to 0.
            if (mBuffer != mBufferFixed)
            {
                mBuffer = null;
                mBufferSize = 0; //
                mBufferSize = mBufferFixedSize;
                mBuffer = mBufferFixed;
            }
        }
    }



    /// <summary>
    /// 读出数据
    /// </summary>
    /// <param name="buffer">输出数据</param>
    /// <param name="off">输出数据的偏移</param>
    /// <param name="len">需要读出的字符数</param>
    /// <returns></returns>
    public override int read(byte[] buffer, int off, int len)
    {
        int remainSize = RemainSize();

        //获取系统能读取的真实字符数
        int readCount = remainSize > len ? len : remainSize;
        // Returns fewer than len bytes when less remains and throws only when nothing is readable.
        // For example, a request for 4 bytes with 2 left returns 2.
        if (readCount == 0)
        {
            //没有可读数据时抛出异常.
            throw (new Exception("DynamicBuffer read out region"));
        }

        Array.Copy(mBuffer, mReadPos, buffer, off, readCount);

        mReadPos += readCount; //移动读的索引


        return readCount;
    }
    /// <summary>
    /// 写入数据
    /// </summary>
    /// <param name="buffer">写入到缓冲区的数据</param>
    /// <param name="off">数据的偏移</param>
    /// <param name="len">需要写入的字符数</param>
    public override int write(byte[] buffer, int off, int len)
    {
        //注意:预留足够的空间
        bool ret = Resize(mWritePos + len);
        if (!ret)
            return -1;

        //按照Buffer的长度从第offset开始写
        Array.Copy(buffer, off, mBuffer, mWritePos, len);

        mWritePos += len; //移动写的索引

        return len;
    }

    /// <summary>
    /// Moves one position by size with no range check. A write position below the read position is
    /// only logged, which leaves RemainSize negative.
    /// </summary>
    public override void skip(int size, bool is_read)
    {
        if (is_read)
            mReadPos += size;
        else
            mWritePos += size;
        
        if(mWritePos < mReadPos) {
            // 自控字段. 外界是如果做得精准的字段 可以考虑注释掉.
            Context.Error("[DynamicBuffer] skip buffer writePos is big that readPos");
        }
    }

    public override void seek(int pos, Seek seek, bool is_read) {
        throw new NotSupportedException();
    }

    // 返回可用的容量
    public override int capacity()
    {
        // Maximum size minus the write position, e.g. max 16384 and write pos 100 gives 16284.
        return mMaxSize - mWritePos;
    }

    // 返回全部数据
    public override byte[] ToBytes()
    {
        // Copies only the unread range; the positions do not move.
        int size = RemainSize();
        byte[] data = new byte[size];
        Array.Copy(mBuffer, mReadPos, data, 0, size);
        return data;
    }


    // 返回可读的大小
    public override int RemainSize()
    {
        return mWritePos - mReadPos;
    }

    /// <summary>
    /// Returns the live storage array, including bytes before the read position and spare space
    /// after the write position.
    /// </summary>
    public override byte[] GetData()
    {
        return mBuffer;
    }

    // 收缩
    public override void shrink()
    {
        // 如果 remainSize > 初始化size, 则将数据移动到 fixed buffer 开始位置.
        int dataLen = RemainSize();
        // When the unread bytes fit the fixed array, they move to its start and a grown array is
        // released; otherwise they slide to the start of the current array. Array.Copy handles the
        // overlapping same-array copies.
        if (dataLen <= mBufferFixedSize)
        {
            // defragment .
            if (mBuffer != null)
            {
                if (mBuffer != mBufferFixed)
                {
                    Array.Copy(mBuffer, mReadPos, mBufferFixed, 0, dataLen);

                    mBuffer = null;
                    mBuffer = mBufferFixed;
                    mBufferSize = mBufferFixedSize;
                }
                else
                {
                    Array.Copy(mBuffer, mReadPos, mBuffer, 0, dataLen);
                }
            }
        }
        else
        {
            // 无需碎片整理.
            Array.Copy(mBuffer, mReadPos, mBuffer, 0, dataLen);
        }

        mReadPos = 0;
        mWritePos = dataLen;
    }
}

/// <summary>
/// MemoryBlockBuffer的设计目的是为了
/// 简单的write 做为message的缓冲, 感觉应该是可以更简单
/// </summary>
public class MemoryBlockBuffer : IBuffer
{
    /// <summary>
    /// Has no array; it must be given one through reset(byte[], int, int, bool) before any read or
    /// write.
    /// </summary>
    public MemoryBlockBuffer()
    {

        this.mBuffer = null;
        this.mBufferLen = this.mBufferOffset = 0;
        this.mSize = 0;

        this.mTrail = this.mHead = 0;
    }

    public MemoryBlockBuffer(byte[] buffer, int offset, int len, bool toRead)
    {
        reset(buffer, offset, len, toRead);
    }

    /// <summary>
    /// 默认 fixed buffer 不能缩减.
    /// </summary>
    /// <returns></returns>
    public override int capacity()
    {
        return mSize - mTrail;
    }

    /// <summary>
    /// 自由的 buffer .
    /// </summary>
    public void reset(byte[] buffer, int offset, int len, bool toRead)
    {
        // The window is [offset, offset+len) of the caller's array, used in place. With toRead
        // true the whole window counts as written: offset 4 and len 10 give head 4 and trail 14,
        // so 10 bytes are readable. With toRead false the window is empty and ready for writing.
        mBufferOffset = offset;
        mBufferLen = len;
        mBuffer = buffer;
        mSize = mBufferOffset + mBufferLen;

        mHead = mTrail = mBufferOffset;
        if (toRead)
        {
            mTrail = mSize;
        }
    }

    /// <summary>
    /// Absolute index into the array, not a count from the window start.
    /// </summary>
    public int GetTrail()
    {
        return mTrail;
    }

    /// <summary>
    ///  fixed buffer. 进行自还原. 不良好的命名. 容易导致BUG
    /// </summary>
    public override void reset()
    {
        // Empties the window but keeps the same array and bounds.
        mHead = mTrail = mBufferOffset; //默认fixed buffer 不能收缩.
    }

    public override int read(byte[] buffer, int off, int len)
    {
        // All or nothing: a request larger than the readable bytes throws, and no bytes move.
        if (RemainSize() < len)
        {
            len = RemainSize();
            throw (new Exception("TMemoryBuffer read out region"));
        }

        Array.Copy(mBuffer, mHead, buffer, off, len);

        mHead += len;

        return len;
    }

    public override int write(byte[] buffer, int off, int len)
    {
        // Throws when fewer than len bytes are free before the window end, and nothing is written.
        if (mSize - mTrail < len)
        {
            len = mSize - mTrail;
            throw (new Exception("TMemoryBuffer read out region"));
        }

        // A null source only advances the trail, which reserves len bytes and leaves their
        // contents as they were.
        if (buffer != null)
        {
            Array.Copy(buffer, off, mBuffer, mTrail, len);
        }

        mTrail += len;
        return len;
    }

    /// <summary>
    /// Moves one end and throws if the head passes the trail or goes negative, or if the trail
    /// passes mSize or falls behind the head. The position has already changed when it throws.
    /// </summary>
    public override void skip(int size, bool is_read)
    {
        if (is_read)
        {
            mHead += size;
            if (mHead > mTrail || mHead < 0)
            {
                throw new Exception("Skip size is invalid");
            }
        }
        else
        {
            mTrail += size;
            if (mTrail > mSize || mTrail < mHead) {
                throw new Exception("Skip size is invalid");
            }
        }
    }

    public override void seek(int pos, Seek seek, bool is_read) {
        throw new NotSupportedException("");
    }

    public override byte[] GetData()
    {
        return mBuffer;
    }

    public override byte[] ToBytes()
    {
        int size = RemainSize();
        byte[] data = new byte[size];
        Array.Copy(mBuffer, mHead, data, 0, size);
        return data;
    }

    public override int RemainSize()
    {
        return mTrail - mHead;
    }

    public override void shrink()
    {
        // 总体来说还是希望使用一定长度的数据, 同时不要从mBufferOffset作为起点. 避免内存特别长的时候 使用
        // 随着窗口移动功能的加长, 每块使用固定长度的并支持 重用 就好了. fixed buffer
        int dataLen = RemainSize();
        // Copies the unread bytes back to the window start. Copying front to back works because
        // the target index never passes the source index while the head is at or after
        // mBufferOffset.
        if (dataLen > 0)
        {
            for (int i = 0; i < dataLen; ++i)
            {
                mBuffer[mBufferOffset + i] = mBuffer[mHead + i];
            }
            mHead = mBufferOffset;
            mTrail = mBufferOffset + dataLen;
        }
        else
        {
            reset();
        }
    }

    int mSize; // buffer end = mBufferOffset + mBufferLen
    int mBufferOffset;

    //随时切换
    int mTrail;		// Points to where the writing is done (the trail).
    int mHead;		// Points to where the reading is taking place (the head).
    int mBufferLen;

    byte[] mBuffer;
}
