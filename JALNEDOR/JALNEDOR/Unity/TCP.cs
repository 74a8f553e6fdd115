/*
 * Wraps one socket whose results all come back on the shared poller. Accept and connect run as
 * tasks whose continuations queue a closure on the poller. Each direction reuses a single
 * SocketAsyncEventArgs, so only one send and one receive can be outstanding at a time. SendAsync
 * and RecvAsync give a synchronous result through their out parameters and a pending one later
 * through OnSend or OnRecv, which Complete always calls with true as the last argument. SetSocket
 * has to run once a socket is accepted or connected so that NoDelay and the two addresses describe
 * it.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace JALNEDOR.Unity
{
    /// <summary>
    /// One TCP socket for TCPChannel and TCPChannelService: listen, accept, connect, send and
    /// receive. Completions are handed to the service's poller, so OnSend, OnRecv and the tasks run
    /// on the thread that updates the service. A receive of 0 bytes (the remote closed) is reported
    /// as SocketError.Disconnecting.
    /// </summary>
    internal sealed class TCP : IDisposable
    {
        readonly Poller poller;
        readonly SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
        readonly SocketAsyncEventArgs recvArgs = new SocketAsyncEventArgs();
        /// <summary>
        /// Both addresses start empty, so LocalAddress and RemoteAddress give a string even before
        /// any socket is set.
        /// </summary>
        string mLocalAddress = "";
        string mRemoteAddress = "";

        public Socket Socket { get; private set; }
        public bool DebugMe { get; set; }
        /// <summary>
        /// Only a failed ConnectAsync sets lastErr and lastErrMsg.
        /// </summary>
        public int lastErr { get; private set; }
        public string lastErrMsg { get; private set; } = "";
        public string LocalAddress { get { return mLocalAddress; } }
        public string RemoteAddress { get { return mRemoteAddress; } }

        /// <summary>Called with (bytes, error, start more) when a pending send or receive completes.</summary>
        public Action<int, SocketError, bool> OnSend;
        public Action<int, SocketError, bool> OnRecv;

        public TCP(Poller poller)
        {
            this.poller = poller;
            // Completed fires on a pool thread; Complete passes the result to the poller instead
            // of calling the handler from there.
            sendArgs.Completed += (s, e) => Complete(e, true);
            recvArgs.Completed += (s, e) => Complete(e, false);
        }

        /// <summary>Listens on host:port (port 0: a free one, see LocalAddress).</summary>
        public TCP(Poller poller, string host, int port) : this(poller)
        {
            // IPv4 only, and IPAddress.Parse accepts only a literal address, not a host name.
            SetSocket(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
            Socket.Bind(new IPEndPoint(IPAddress.Parse(host), port));
            Socket.Listen(128);
            mLocalAddress = Socket.LocalEndPoint.ToString();
        }

        public Task<bool> AcceptAsync(TCP accepted)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The continuation only queues work on the poller, so accepted.SetSocket runs on the
            // thread that updates the service, and the returned task completes there.
            Socket.AcceptAsync().ContinueWith(t => poller.Add(() =>
            {
                if (t.IsFaulted)
                {
                    // A failed accept faults the returned task, whereas a failed connect completes
                    // with false.
                    tcs.SetException(t.Exception.InnerException);
                    return;
                }
                accepted.SetSocket(t.Result);
                tcs.SetResult(true);
            }), TaskScheduler.Default);
            return tcs.Task;
        }

        public Task<bool> ConnectAsync(string host, int port)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Before connecting, SetSocket leaves both addresses empty, because the new socket has
            // no local endpoint and is not connected.
            SetSocket(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
            Socket.ConnectAsync(host, port).ContinueWith(t => poller.Add(() =>
            {
                if (t.IsFaulted)
                {
                    var e = t.Exception.InnerException;
                    var se = e as SocketException;
                    // A SocketException with ConnectionRefused stores that code; any other
                    // exception stores SocketError.SocketError.
                    lastErr = (int)(se != null ? se.SocketErrorCode : SocketError.SocketError);
                    lastErrMsg = e.Message;
                    tcs.SetResult(false);
                    return;
                }
                // Calling SetSocket again on the now connected socket fills in both addresses.
                SetSocket(Socket);
                tcs.SetResult(true);
            }), TaskScheduler.Default);
            return tcs.Task;
        }

        /// <summary>True: the send is pending and OnSend will tell. False: n and error hold the result.</summary>
        public bool SendAsync(byte[] buffer, int offset, int count, out int n, out SocketError error)
        {
            sendArgs.SetBuffer(buffer, offset, count);
            return Start(sendArgs, Socket.SendAsync(sendArgs), out n, out error);
        }

        /// <summary>True: the receive is pending and OnRecv will tell. False: n and error hold the result.</summary>
        public bool RecvAsync(byte[] buffer, int offset, int count, out int n, out SocketError error)
        {
            recvArgs.SetBuffer(buffer, offset, count);
            return Start(recvArgs, Socket.ReceiveAsync(recvArgs), out n, out error);
        }

        bool Start(SocketAsyncEventArgs e, bool pending, out int n, out SocketError error)
        {
            // A synchronous finish raises no Completed event, so the result is read from the args
            // here; while pending, 0 and Success are only placeholders.
            n = pending ? 0 : e.BytesTransferred;
            error = pending ? SocketError.Success : Result(e);
            return pending;
        }

        static SocketError Result(SocketAsyncEventArgs e)
        {
            // A successful receive of 0 bytes means the remote closed, and it is turned into
            // Disconnecting so callers can tell it apart from data; a send of 0 bytes stays
            // Success.
            if (e.SocketError == SocketError.Success && e.BytesTransferred == 0 && e.LastOperation == SocketAsyncOperation.Receive)
                return SocketError.Disconnecting;
            return e.SocketError;
        }

        void Complete(SocketAsyncEventArgs e, bool send)
        {
            // The values are copied now, so the queued closure carries this completion's result
            // rather than reading the shared args later.
            int n = e.BytesTransferred;
            SocketError error = Result(e);
            poller.Add(() =>
            {
                // The handler is looked up when the closure runs, so a handler set or cleared in
                // between takes effect.
                var handler = send ? OnSend : OnRecv;
                if (handler != null)
                    handler(n, error, true);
            });
        }

        void SetSocket(Socket socket)
        {
            Socket = socket;
            // NoDelay turns off Nagle's algorithm, so small packets leave at once.
            Socket.NoDelay = true;
            mLocalAddress = Socket.LocalEndPoint != null ? Socket.LocalEndPoint.ToString() : "";
            // A listening or not yet connected socket has no remote endpoint, hence the check.
            mRemoteAddress = Socket.Connected ? Socket.RemoteEndPoint.ToString() : "";
        }

        public void Dispose()
        {
            if (Socket == null)
                return;
            try
            {
                // Shutdown is tried only on a connected socket, and a SocketException from it is
                // swallowed so that Close and the args' disposal still run.
                if (Socket.Connected)
                    Socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            Socket.Close();
            sendArgs.Dispose();
            recvArgs.Dispose();
        }
    }
}
