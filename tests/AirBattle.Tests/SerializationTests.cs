/*
 * Checks that the wire and save formats round trip. A shell message goes through DynamicBuffer and
 * is checked against its exact little-endian bytes, and a string and a long are read back from a
 * buffer. A DataVessel of variables and one table, built by MakeVessel, is saved to bytes and
 * loaded again. The remaining tests check that a missing table reads as defaults and that short,
 * corrupt or null input gives a non-zero code instead of loading.
 */
using System;
using System.Collections.Generic;
using CyroZa;
using JALNEDOR;
using Xunit;

namespace AirBattle.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void BeanRoundTripsThroughBuffer()
        {
            var msg = new ClientToGateShellMessage { L2Opcode = 10030, L2MsgBytes = new byte[] { 1, 2, 250 } };
            var buffer = new DynamicBuffer(64, 4096);
            Assert.True(msg.write(buffer));
            // With 10030 = 0x272E, the expected bytes are 0x2E 0x27, then the length 3 as 3 0 0 0,
            // then the three payload bytes.
            byte[] bytes = buffer.ToBytes();
            // u16 opcode, then i32 length + bytes, little-endian
            Assert.Equal(new byte[] { 0x2E, 0x27, 3, 0, 0, 0, 1, 2, 250 }, bytes);

            var back = new ClientToGateShellMessage();
            var read = new DynamicBuffer(64, 4096);
            // A fresh buffer is filled with the bytes so that read starts at the opcode.
            read.write(bytes, 0, bytes.Length);
            Assert.True(back.read(read));
            Assert.Equal(msg.L2Opcode, back.L2Opcode);
            Assert.Equal(msg.L2MsgBytes, back.L2MsgBytes);
        }

        [Fact]
        public void BufferReadsStringsAndRefusesBadLengths()
        {
            var buffer = new DynamicBuffer(16, 4096);
            buffer.WriteString("空中 battle");
            buffer.WriteInt64(-2);
            // Reads come back in write order: the string first, then the long.
            Assert.Equal("空中 battle", buffer.ReadString());
            Assert.Equal(-2L, buffer.ReadInt64());

            var bad = new DynamicBuffer(16, 4096);
            // A length of 100 is followed by only one byte, so ReadBinary gives null instead of
            // reading past the data.
            bad.WriteInt(100);
            bad.WriteByte(1);
            Assert.Null(bad.ReadBinary());
        }

        static DataVessel MakeVessel()
        {
            var dv = new DataVessel();
            dv.VarSetInt("Level", 7);
            dv.VarSetStr("Nick", "ace");
            dv.VarSetFloat("Rate", (IntMath.dfloat)"1.25");
            // The column types in the spec match the getters used after loading (Id as ulong, Nick
            // as string, Gold as long), and the row values are passed in that order.
            dv.TableAdd("role", "Id:ull,Nick:s,Gold:ll");
            dv.TableRowInsert("role", 0, (ulong)42, "pilot", 1000L);
            return dv;
        }

        [Fact]
        public void DataVesselRoundTripsThroughBytes()
        {
            byte[] bytes = MakeVessel().SaveToBinary();
            var back = new DataVessel();
            // LoadFromBinary returns 0 on success; the failure test below expects non-zero codes.
            Assert.Equal(0, back.LoadFromBinary(bytes));
            Assert.Equal(7, back.VarGetInt("Level"));
            Assert.Equal("ace", back.VarGetStr("Nick"));
            Assert.Equal((IntMath.dfloat)"1.25", back.VarGetFloat("Rate", IntMath.dfloat.zero));
            Assert.Equal(1, back.TableGetRowCount("role"));
            Assert.Equal("pilot", back.TableFieldGetStr("role", 0, "Nick"));
            Assert.Equal(1000L, back.TableFieldGetLong("role", 0, "Gold"));
            Assert.Equal(42UL, back.TableFieldGetULong("role", 0, "Id"));
        }

        [Fact]
        public void NullStringVariableRoundTripsAsEmpty()
        {
            var dv = MakeVessel();
            // A null string is stored here; after loading it reads as empty, and the other entries
            // still load.
            dv.VarSetStr("Sign", null);
            var back = new DataVessel();
            Assert.Equal(0, back.LoadFromBinary(dv.SaveToBinary()));
            Assert.Equal("", back.VarGetStr("Sign"));
            Assert.Equal(7, back.VarGetInt("Level"));
            Assert.Equal("pilot", back.TableFieldGetStr("role", 0, "Nick"));
        }

        // A table the vessel lacks (the lobby's shop, sign-in and wheel tables and the room rule
        // that only a server sends) is logged and read as empty, as a missing value is.
        [Fact]
        public void TableGettersOnAMissingTableGiveDefaults()
        {
            var dv = MakeVessel();
            Assert.Equal(0, dv.TableGetRowCount("ExchangeShop"));
            Assert.Equal(0, dv.TableGetColCount("ExchangeShop"));
            Assert.Equal(-1, dv.TableGetColIndex("RoomRule", "MaxGold"));
            Assert.Equal(-1, dv.TableRowFind("RoomRule", "RoomLevel", new XVar(1)));
            Assert.Equal(0L, dv.TableFieldGetLong("RoomRule", 0, "MaxGold"));
            Assert.Equal(0, dv.TableFieldGetInt("RoomRule", 0, 2));
        }

        [Fact]
        public void ShortOrCorruptStreamIsRefused()
        {
            byte[] bytes = MakeVessel().SaveToBinary();
            // Keeping half of the saved bytes makes the stream end partway through.
            var cut = new byte[bytes.Length / 2];
            Array.Copy(bytes, cut, cut.Length);
            var dv = new DataVessel();
            Assert.NotEqual(0, dv.LoadFromBinary(cut));
            Assert.NotEqual(0, dv.LoadFromBinary(new byte[] { 5 }));
            Assert.Equal(89006, dv.LoadFromBinary(null));

            // Two bytes written as a short cannot fill a four-byte int, so Read reports false.
            var s = new XStream();
            s.Write((short)3);
            s.Position = 0;
            int v = 0;
            Assert.False(s.Read(ref v));
        }
    }
}
