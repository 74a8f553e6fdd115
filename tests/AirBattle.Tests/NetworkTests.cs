/*
 * Tests the Network class over loopback with TCP and KCP. Loop acts as a host's frame loop: it
 * installs a UnitySynchronizationContext on the test thread and pumps it and each network's Update
 * until a condition holds. Tests check messages both ways with compression, a Call reply followed
 * by a plain message, one message type under two opcodes, disconnect and connect-failure events.
 * Disposing the Loop disposes its networks and restores the thread's earlier context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using Xunit;

namespace AirBattle.Tests
{
    public class NetworkTests
    {
        // The frame loop of a host: a SynchronizationContext on this thread, drained with the
        // networks' Update until a condition holds or 5 s pass.
        sealed class Loop : IDisposable
        {
            /// <summary>
            /// Read by the field initializer, before the constructor installs mContext, so Dispose
            /// can put the earlier context back.
            /// </summary>
            readonly SynchronizationContext mOld = SynchronizationContext.Current;
            readonly UnitySynchronizationContext mContext = new UnitySynchronizationContext("NetworkTests");
            readonly List<Network> mNets = new List<Network>();

            public Loop()
            {
                // While mContext is current, await continuations started on this thread are posted
                // to it, and Until runs them.
                SynchronizationContext.SetSynchronizationContext(mContext);
            }

            public Network Add(string name, NetworkProtocol protocol)
            {
                var net = new Network(name, protocol, Network.GateEnKey);
                mNets.Add(net);
                return net;
            }

            public void Until(Func<bool> done)
            {
                var clock = Stopwatch.StartNew();
                // The condition is checked before each pass, so one already true costs no pumping;
                // each pass runs queued continuations, then every network's Update, then sleeps 1
                // ms, and fails the test once 5000 ms pass.
                while (!done())
                {
                    Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
                    mContext.ExecutePendingContinuations();
                    foreach (var net in mNets)
                        net.Update();
                    Thread.Sleep(1);
                }
            }

            public void Dispose()
            {
                // Networks are disposed before the old context returns, while mContext is still
                // current.
                foreach (var net in mNets)
                    net.Dispose();
                SynchronizationContext.SetSynchronizationContext(mOld);
            }
        }

        [Theory]
        [InlineData(NetworkProtocol.TCP)]
        [InlineData(NetworkProtocol.KCP)]
        public void SessionsCarryBeansBothWaysAndTellOfADisconnect(NetworkProtocol protocol)
        {
            using (var loop = new Loop())
            {
                // Over UDP the names are the application identifier: both sides use the same.
                var server = loop.Add("GateForC", protocol);
                var client = loop.Add("GateForC", protocol);
                ReqLogin2Msg gotReq = null;
                AckLogin2Message gotAck = null;
                ISession serverSide = null, connected = null, dropped = null;
                // Over 2048 bytes: deflated; every body is XOR'ed.
                string big = new StringBuilder().Insert(0, "gate-address;", 400).ToString();
                server.MessageHandle.Add<ReqLogin2Msg>(ReqLogin2Msg.OpCode, (ss, req) =>
                {
                    gotReq = req;
                    serverSide = ss;
                    ss.SendMessage(new AckLogin2Message { Err = 0, Message = "ok", GateKey = 0x1122334455667788, GateAddressList = big, TextKey = "k", SrvMainVersion = 7, Str1 = "", Str2 = "" });
                });
                client.MessageHandle.Add<AckLogin2Message>(AckLogin2Message.OpCode, (ss, ack) => gotAck = ack);
                client.OnConnected += (net, ss) => connected = ss;
                client.OnDisconnected += (net, ss) => dropped = ss;

                // Port 0 lets the system pick a free port; Listen returns the actual address,
                // which the client dials.
                string address = server.Listen("127.0.0.1:0");
                client.GetSession(address);
                loop.Until(() => connected != null);
                var session = client.GetOutSession(0);
                Assert.Same(connected, session);

                // The non-ASCII password checks that text survives the round trip.
                session.SendMessage(new ReqLogin2Msg { Account = "pilot", Pw = "секрет", channelName = "internal", ClientMainVersion = 3, Str1 = "", Str2 = "" });
                loop.Until(() => gotAck != null);

                Assert.Equal("pilot", gotReq.Account);
                Assert.Equal("секрет", gotReq.Pw);
                Assert.Equal("internal", gotReq.channelName);
                Assert.Equal(3, gotReq.ClientMainVersion);
                Assert.Equal(0x1122334455667788UL, gotAck.GateKey);
                Assert.Equal(big, gotAck.GateAddressList);
                Assert.Equal(7, gotAck.SrvMainVersion);
                // Fewer bytes sent than the 5200 characters of the body shows it was compressed.
                Assert.True(((Session)serverSide).SendBytesSum < big.Length, "the big body went out deflated");

                // Dropping the server's sessions raises OnDisconnected on the client with the same
                // session object, which then leaves its outgoing list.
                server.RemoveAllSession();
                loop.Until(() => dropped != null);
                Assert.Same(session, dropped);
                Assert.Null(client.GetOutSession(0));
            }
        }

        [Fact]
        public void ACallGetsItsReplyAndTheMessageSentRightAfterIt()
        {
            using (var loop = new Loop())
            {
                var server = loop.Add("GateForC", NetworkProtocol.KCP);
                var client = loop.Add("GateForC", NetworkProtocol.KCP);
                // One handler answers by returning its reply; the other replies itself and sends a
                // message at once, so both reach the client together.
                server.MessageHandle.Add<ReqLogin2Msg, AckLogin2Message>(ReqLogin2Msg.OpCode, (ss, rpcId, req) =>
                    new AckLogin2Message { Err = 0, Message = "ok " + req.Account, GateAddressList = "", TextKey = "", Str1 = "", Str2 = "" });
                server.MessageHandle.Add<ReqEnterGameMessage, AckEnterGameMessage>(ReqEnterGameMessage.OpCode, (ss, rpcId, req) =>
                {
                    ss.SendRpcMessage(rpcId, new AckEnterGameMessage { Message = "entered" }, false);
                    ss.SendMessage(new AckLogin2Message { Err = 0, Message = "then", GateAddressList = "", TextKey = "", Str1 = "", Str2 = "" });
                    return null;
                });
                AckLogin2Message followed = null;
                client.MessageHandle.Add<AckLogin2Message>(AckLogin2Message.OpCode, (ss, ack) => followed = ack);
                ISession connected = null;
                client.OnConnected += (net, ss) => connected = ss;
                client.GetSession(server.Listen("127.0.0.1:0"));
                loop.Until(() => connected != null);
                var session = client.GetOutSession(0);

                var login = session.Call<ReqLogin2Msg, AckLogin2Message>(new ReqLogin2Msg { Account = "pilot", Pw = "pw", channelName = "", Str1 = "", Str2 = "" });
                loop.Until(() => login.IsCompleted);
                Assert.Equal("ok pilot", login.Result.Message);
                // The login reply completed the Call without reaching the plain AckLogin2Message
                // handler, so followed stays null.
                Assert.Null(followed);

                var enter = session.Call<ReqEnterGameMessage, AckEnterGameMessage>(new ReqEnterGameMessage { AT = "token" });
                // Waits for both the reply and the message sent right after it.
                loop.Until(() => enter.IsCompleted && followed != null);
                Assert.Equal("entered", enter.Result.Message);
                Assert.Equal("then", followed.Message);
            }
        }

        [Fact]
        public void OneMessageTypeMayStandUnderTwoOpcodes()
        {
            var net = new Network("Handlers", NetworkProtocol.TCP, Network.GateEnKey);
            ReqLogin2Msg first = null, second = null;
            net.MessageHandle.Add<ReqLogin2Msg>(ReqLogin2Msg.OpCode, (ss, req) => first = req);
            net.MessageHandle.Add<ReqLogin2Msg>(60001, (ss, req) => second = req);
            // Dispatch goes by opcode: only the handler under 60001 runs, though both take
            // ReqLogin2Msg.
            net.MessageHandle.Handle(null, 0, 60001, JsonExtends.ToBytes(new ReqLogin2Msg { Account = "pilot", Pw = "", channelName = "", Str1 = "", Str2 = "" }));
            Assert.Null(first);
            Assert.Equal("pilot", second.Account);
            net.Dispose();
        }

        [Theory]
        [InlineData(NetworkProtocol.TCP)]
        [InlineData(NetworkProtocol.KCP)]
        public void ConnectingWhereNobodyListensRaisesConnectFailed(NetworkProtocol protocol)
        {
            using (var loop = new Loop())
            using (var probe = protocol == NetworkProtocol.TCP
                ? new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                : new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Binding to port 0 gets a free loopback port; closing the probe leaves nobody
                // listening at that address.
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                string address = probe.LocalEndPoint.ToString();
                probe.Close();

                var client = loop.Add("Client", protocol);
                string failedAddress = null;
                client.OnConnectFailed += (net, addr, err, msg) => failedAddress = addr;
                client.GetSession(address);
                loop.Until(() => failedAddress != null);

                // The failure names the address that was dialed, and no outgoing session is kept.
                Assert.Equal(address, failedAddress);
                Assert.Null(client.GetOutSession(0));
            }
        }
    }
}
