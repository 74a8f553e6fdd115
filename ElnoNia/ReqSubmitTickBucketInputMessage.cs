/*
 * Messages for exchanging per-tick input. The submit request wraps a RecordEventBox and leaves the
 * byte layout to that box's own Read and Write. Its reply returns an event count and an error
 * code. A separate notification carries tick bucket input as a raw byte block. Every read and
 * write here returns true regardless of what the buffer or the box did.
 */
using System;

namespace ElnoNia
{

    public class ReqSubmitTickBucketInputMessage : CustomMessage
    {
        /// <summary>
        /// Null until read runs or a caller assigns it; write calls EventBox.Write directly, so it
        /// must be set before writing.
        /// </summary>
        public RecordEventBox EventBox;

        public ReqSubmitTickBucketInputMessage()
        {
        }

        public override ushort getId()
        {
            return (ushort)ENetMessageDefine.User2C_ReqSubmitTickBucketInput;
        }

        public override bool read(IBuffer buffer)
        {
            // A fresh box on every read, so reading into a reused message never leaves it holding
            // the previous box.
            EventBox = new RecordEventBox();
            EventBox.Read(buffer);

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            EventBox.Write(buffer);

            return true;
        }
    }

    public class AckSubmitTickBucketInputMessage : CustomMessage
    {
        public int EventNum;
        public int Err;

        public AckSubmitTickBucketInputMessage()
        {
        }

        public override ushort getId()
        {
            return (UInt16)ENetMessageDefine.User2C_AckSubmitTickBucketInput;
        }

        public override bool read(IBuffer buffer)
        {
            // EventNum precedes Err, the same order write uses.
            EventNum = buffer.ReadInt();
            Err = buffer.ReadInt();
            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteInt(EventNum);
            buffer.WriteInt(Err);
            return true;
        }
    }


    public class NotifyTickBucketInputMessage : CustomMessage
    {
        /// <summary>
        /// Input bytes handed through unchanged; the encoding is not interpreted in this class.
        /// </summary>
        public byte[] TickBucketInputData;

        public NotifyTickBucketInputMessage()
        {
        }

        public override ushort getId()
        {
            return (UInt16)ENetMessageDefine.User2C_NtfTickBucketInput;
        }

        public override bool read(IBuffer buffer)
        {
            TickBucketInputData = buffer.ReadBinary();

            return true;
        }

        public override bool write(IBuffer buffer)
        {
            buffer.WriteBinary(TickBucketInputData);

            return true;
        }
    }

}
