/*
 * A MemoryStream that writes fixed-size primitives in BitConverter's byte order, and strings as a
 * two-byte length followed by UTF-8 bytes. Writes and reads share the single stream position, so a
 * caller that writes and then reads must seek back first; Reset empties the stream and returns to
 * the start. Each type has two read forms: a Read(ref ...) that returns false on a short read, and
 * a ReadX method that throws instead. Reads of multi-byte values pass through the eight-byte
 * scratch array m_buff, which every read on the instance shares.
 */
using System;
using System.IO;
using System.Text;

namespace CyroZa
{
    public class XStream : MemoryStream
    {
        /// <summary>
        /// Cap on the byte length of a string, both written and read. It fits inside the ushort
        /// length prefix, whose maximum is 65535.
        /// </summary>
        private const ushort StringMaxLen = 60000;

        // 写
        private byte[] m_buff = new byte[8];

        public XStream()
            : base()
        {
        }

        #region int

        public void Write(byte value)  //1字节
        {
            this.WriteByte(value);
        }

        public void Write(bool value)  //boolean 1字节
        {
            // BitConverter gives a single byte for a bool: 1 for true and 0 for false.
            Write(BitConverter.GetBytes(value), 0, 1);
        }

        public void Write(int value)  //int 4字节
        {
            // The byte order is the machine's, as BitConverter.IsLittleEndian reports, and each
            // Read below decodes with the same BitConverter.
            Write(BitConverter.GetBytes(value), 0, 4);
        }


        public void Write(uint value)   //uint 4字节
        {
            // The cast to Int32 keeps the bit pattern, so 4294967295 is written as the same four
            // bytes as -1. Read(ref uint) casts back the same way.
            Write(BitConverter.GetBytes((Int32)value), 0, 4);
        }


        public void Write(short value)   //short 2字节
        {
            Write(BitConverter.GetBytes(value), 0, 2);
        }


        public void Write(ushort value)  //ushort 2字节
        {
            byte[] tempBytes = BitConverter.GetBytes(value);
            Write(tempBytes, 0, 2);
        }

        public void Write(long value)   //long 8字节
        {
            Write(BitConverter.GetBytes(value), 0, 8);
        }

        public void Write(ulong value)   //ulong 8字节
        {
            Write(BitConverter.GetBytes(value), 0, 8);
        }

        public void Write(double value)
        {
            Write(BitConverter.GetBytes(value), 0, 8);
        }

        public void Write(float value)
        {
            Write(BitConverter.GetBytes(value), 0, 4);
        }

        // 2 bytes for length + utf8 string
        public void Write(string value)  //utf8 绑定这个方法，Write函数自动调用这个方法！
        {
            // The encoder emits no BOM through GetBytes, and its second flag makes invalid
            // surrogates throw; the catch then writes a zero length, so an empty string is read back.
            Encoding encoding = new UTF8Encoding(true, true);
            // A null value also makes GetBytes throw, so it too is written as a zero length and
            // reads back as an empty string.
            try
            {
                // utf8 string(2 byte for length)
                byte[] stringBytes = encoding.GetBytes(value);
                // For a string that encodes to 5 bytes, a little-endian machine writes 05 00 and
                // then the five bytes.
                ushort length = (ushort)stringBytes.Length;
                // Only the first 60000 encoded bytes are written when the encoding is longer.
                if (length > StringMaxLen) length = StringMaxLen;
                if (length < 0) length = 0;
                Write(length);
                Write(stringBytes, 0, (int)length);
            }
            catch
            {
                Write((ushort)0);
            }
        }

        #endregion

        #region read

        public bool Read(ref byte value)  
        {
            int iByte = this.ReadByte();
            value = (byte)iByte;
            return true;
        }
        public byte ReadB()  //Return byte
        {
            int iByte = this.ReadByte();
            byte value = (byte)iByte;
            return value;
        }

        /// <summary>
        /// Only a byte equal to 1 reads as true; any other byte, such as 2, reads as false. At the
        /// end of the stream this returns false and leaves value unchanged.
        /// </summary>
        public bool Read(ref bool value)  //boolean
        {
            int iByte = this.ReadByte();
            if (iByte < 0)
                return false;
            value = (1 == iByte);
            return true;
        }
        /// <summary>
        /// Uses the same byte mapping as Read(ref bool), but throws at the end of the stream.
        /// </summary>
        public bool ReadBool() //Return bool
        {
            bool value;
            int iByte = this.ReadByte();
            if (iByte < 0)
                throw new Exception("Read failed ! " + this.ToString());
            value = (1 == iByte);
            return value;
        }

        public bool Read(ref short value)  //short
        {
            // Returns true only when exactly two bytes were read. A partial read still advances
            // the position by the bytes it got.
            int readLen = Read(m_buff, 0, 2);
            if (readLen > 0)
                value = BitConverter.ToInt16(m_buff, 0);
            return 2 == readLen;
        }
        public short ReadShort() //Return short
        {
            short value = 0;
            int readLen = Read(m_buff, 0, 2);
            if (readLen > 0)
                value = BitConverter.ToInt16(m_buff, 0);
            if (2 == readLen)
                return value;
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        public bool Read(ref ushort value)  //ushort
        {
            int readLen = Read(m_buff, 0, 2);
            if (readLen > 0 && 2 == readLen)
            {
                // The bytes are read as signed and cast back, so FF FF gives 65535, undoing
                // Write(ushort).
                value = (ushort)BitConverter.ToInt16(m_buff, 0);
                return true;
            }
            else
                return false;
        }
        public ushort ReadUShort() //Return ushort
        {
            ushort value;
            int readLen = Read(m_buff, 0, 2);
            if (readLen > 0 && 2 == readLen)
            {
                value = (ushort)BitConverter.ToInt16(m_buff, 0);
                return value;
            }
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        public bool Read(ref int value)  //int
        {
            // Unless all four bytes were available, this returns false and leaves value unchanged.
            // A partial read still moves the position forward.
            int readLen = Read(m_buff, 0, 4);
            if (readLen > 0 && 4 == readLen)
            {
                value = BitConverter.ToInt32(m_buff, 0);
                return true;
            }
            else
                return false;
        }

        public int ReadInt() //Return int
        {
            int value;
            int readLen = Read(m_buff, 0, 4);
            if (readLen > 0 && 4 == readLen)
            {
                value = BitConverter.ToInt32(m_buff, 0);
                return value;
            }
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        public bool Read(ref uint value)  //uint
        {
            int readLen = Read(m_buff, 0, 4);
            if (readLen > 0 && 4 == readLen)
            {
                // Casting the signed result to uint restores the written bit pattern, so the bytes
                // of -1 read back as 4294967295.
                value = (uint)BitConverter.ToInt32(m_buff, 0);
                return true;
            }
            else
                return false;
        }

        public uint ReadUInt() //Return uint
        {
            uint value;
            int readLen = Read(m_buff, 0, 4);
            if (readLen > 0 && 4 == readLen)
            {
                value = (uint)BitConverter.ToInt32(m_buff, 0);
                return value;
            }
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        public bool Read(ref long value)  //long
        {
            int readLen = Read(m_buff, 0, 8);
            if (readLen > 0 && 8 == readLen)
            {
                value = BitConverter.ToInt64(m_buff, 0);
                return true;
            }
            else
                return false;
        }
        public long ReadLong() //Return long
        {
            long value;
            int readLen = Read(m_buff, 0, 8);
            if (readLen > 0 && 8 == readLen)
            {
                value = BitConverter.ToInt64(m_buff, 0);
                return value;
            }
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        public bool Read(ref ulong value)  //ulong
        {
            int readLen = Read(m_buff, 0, 8);
            if (readLen > 0 && 8 == readLen)
            {
                // Same reinterpretation as for uint, so the bytes of -1L read back as
                // 18446744073709551615.
                value = (ulong)BitConverter.ToInt64(m_buff, 0);
                return true;
            }
            else
                return false;
        }
        public ulong ReadULong() //Return ulong
        {
            ulong value;
            int readLen = Read(m_buff, 0, 8);
            if (readLen > 0 && 8 == readLen)
            {
                value = (ulong)BitConverter.ToInt64(m_buff, 0);
                return value;
            }
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        public bool Read(ref float value)  //float
        {
            int readLen = Read(m_buff, 0, 4);
            if (readLen > 0 && 4 == readLen)
            {
                // Reinterprets the four bytes as a float, matching Write(float).
                value = BitConverter.ToSingle(m_buff, 0);
                return true;
            }
            else
                return false;
        }
        public float ReadFloat() //Return float
        {
            float value;
            int readLen = Read(m_buff, 0, 4);
            if (readLen > 0 && 4 == readLen)
            {
                value = BitConverter.ToSingle(m_buff, 0);
                return value;
            }
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        public bool Read(ref double value)  //double
        {
            int readLen = Read(m_buff, 0, 8);
            if (readLen > 0 && 8 == readLen)
            {
                value = BitConverter.ToDouble(m_buff, 0);
                return true;
            }
            else
                return false;
        }

        public double ReadDouble() //Return double
        {
            double value;
            int readLen = Read(m_buff, 0, 8);
            if (readLen > 0 && 8 == readLen)
            {
                value = BitConverter.ToDouble(m_buff, 0);
                return value;
            }
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        /// <summary>
        /// Reads the two-byte length, then exactly that many bytes, and decodes them as UTF-8 with
        /// an encoder that throws on invalid bytes; any such failure becomes false. A length above
        /// 60000 fails after the two length bytes are consumed but before any string bytes are
        /// read.
        /// </summary>
        public bool Read(ref string value)   //string 
        {
            ushort strLen = 0;
            if (!Read(ref strLen))  //通过长度，判断是否读取成功！因为utf是可变字符：1~4bytes
                return false;
            else if (strLen > StringMaxLen)
            {
                return false;
            }
            else
            {
                byte[] stringBytes = new byte[(int)strLen];
                // A short read fails here, and the bytes already read stay consumed.
                if (Read(stringBytes, 0, (int)strLen) != strLen)
                    return false;
                try
                {
                    // Invalid UTF-8 throws at GetString, and the catch turns that into a false
                    // return with value untouched.
                    Encoding encoding = new UTF8Encoding(true, true);
                    value = encoding.GetString(stringBytes); //bytes转码！GetString
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Starts from null and throws on any failure. Read(ref string) sets value only on success,
        /// so this never returns null.
        /// </summary>
        public string ReadString()
        {
            string value = null;
            if (Read(ref value))
                return value;
            else
                throw new Exception("Read failed ! " + this.ToString());
        }

        #endregion

        /// <summary>
        /// Seeking to 0 and then setting the length to 0 discards all content, so the same instance
        /// can be refilled from the start.
        /// </summary>
        public void Reset()
        {
            this.Seek(0, SeekOrigin.Begin);
            this.SetLength(0);
        }
    }
}
