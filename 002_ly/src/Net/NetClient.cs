using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Net
{
    /// <summary>
    /// The connection to a game server over TCP. Each message travels as a frame: a four-byte
    /// length (BitConverter) and the message bytes, coded by Encrypt once the server's key is set.
    /// A thread reads the socket; Update, called from the frame loop, hands each whole message,
    /// the connect and the loss of the connection to mListener on the calling (main) thread.
    /// There is a base connection and a cross-server one: GetInstance is the cross one while
    /// CrossToggle is on, and Update serves both.
    /// </summary>
    public class NetClient
    {
        public interface IListener
        {
            void OnConnect();
            void OnDisconnect(int e);
            void OnDataReply(byte[] data);
        }

        public enum ENetState
        {
            ES_None,
            ES_Start,
            ES_Connected,
            ES_Disconnect,
        }

        public const int kMaxFrame = 1 << 20;

        private static NetClient msBase;
        private static NetClient msCross;
        private static bool msCrossToggle;

        public IListener mListener;
        private Encrypt mEncrypt = new Encrypt();
        private ENetState mState = ENetState.ES_None;
        private TcpClient mTcp;
        private NetworkStream mStream;
        private int mSession;
        private readonly object mLock = new object();
        // Events of the socket thread, handed on by Update: null data is the connect, an int the loss.
        private readonly Queue<object> mEvents = new Queue<object>();

        public static NetClient GetInstance()
        {
            return msCrossToggle ? GetCrossClient() : GetBaseClient();
        }

        public static NetClient GetBaseClient()
        {
            if (msBase == null)
                msBase = new NetClient();
            return msBase;
        }

        public static NetClient GetCrossClient()
        {
            if (msCross == null)
                msCross = new NetClient();
            return msCross;
        }

        // Turning cross mode on closes what is left of an earlier cross session, so a new one starts.
        public static bool CrossToggle
        {
            get { return msCrossToggle; }
            set
            {
                if (value && !msCrossToggle)
                    GetCrossClient().Stop();
                msCrossToggle = value;
            }
        }

        public ENetState NetState { get { return mState; } }
        public Encrypt Encrypt { get { return mEncrypt; } }

        // Connects in the background; Update then reports OnConnect, or OnDisconnect on failure.
        public void Start(string ip, int port)
        {
            Begin(ip, port, null);
        }

        // Serves a connection that is already open (the server side of an accepted socket).
        public void Attach(TcpClient tcp)
        {
            Begin(null, 0, tcp);
        }

        // A new session, in the background: connects to ip:port, or serves tcp when it is given.
        void Begin(string ip, int port, TcpClient tcp)
        {
            Stop();
            int session;
            lock (mLock)
            {
                session = ++mSession;
                mEncrypt = new Encrypt();
                mState = ENetState.ES_Start;
            }
            Thread t = new Thread(() => Run(session, ip, port, tcp));
            t.IsBackground = true;
            t.Start();
        }

        // Closes the connection without reporting it; queued messages are dropped.
        public void Stop()
        {
            TcpClient tcp;
            lock (mLock)
            {
                ++mSession;
                tcp = mTcp;
                mTcp = null;
                mStream = null;
                mEvents.Clear();
                mState = ENetState.ES_Disconnect;
            }
            if (tcp != null)
                tcp.Close();
        }

        // Sends one message; dropped when not connected.
        public void SendData(byte[] data)
        {
            NetworkStream stream;
            int session;
            byte[] frame;
            lock (mLock)
            {
                if (mState != ENetState.ES_Connected || mStream == null)
                    return;
                stream = mStream;
                session = mSession;
                byte[] body = mEncrypt.Encode(data);
                frame = new byte[4 + body.Length];
                Array.Copy(BitConverter.GetBytes(body.Length), frame, 4);
                Array.Copy(body, 0, frame, 4, body.Length);
            }
            try
            {
                stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                Lost(session, (int)SocketError.ConnectionReset);
            }
        }

        public void Update()
        {
            if (this == msBase || this == msCross)
            {
                if (msBase != null) msBase.Pump();
                if (msCross != null) msCross.Pump();
            }
            else
            {
                Pump();
            }
        }

        private void Pump()
        {
            while (true)
            {
                object ev;
                lock (mLock)
                {
                    if (mEvents.Count == 0)
                        return;
                    ev = mEvents.Dequeue();
                }
                if (mListener == null)
                    continue;
                if (ev == null)
                    mListener.OnConnect();
                else if (ev is int)
                    mListener.OnDisconnect((int)ev);
                else
                    // Decoded here, in order, so that a key set while handling one message
                    // applies to the next.
                    mListener.OnDataReply(mEncrypt.Decode((byte[])ev));
            }
        }

        private void Post(int session, object ev)
        {
            lock (mLock)
            {
                if (session == mSession)
                    mEvents.Enqueue(ev);
            }
        }

        private void Lost(int session, int error)
        {
            TcpClient tcp = null;
            lock (mLock)
            {
                if (session != mSession || mState == ENetState.ES_Disconnect)
                    return;
                mState = ENetState.ES_Disconnect;
                tcp = mTcp;
                mTcp = null;
                mStream = null;
                mEvents.Enqueue(error);
            }
            if (tcp != null)
                tcp.Close();
        }

        private void Run(int session, string ip, int port, TcpClient tcp)
        {
            try
            {
                if (tcp == null)
                {
                    tcp = new TcpClient();
                    tcp.NoDelay = true;
                    tcp.Connect(ip, port);
                }
                lock (mLock)
                {
                    if (session != mSession)
                    {
                        tcp.Close();
                        return;
                    }
                    mTcp = tcp;
                    mStream = tcp.GetStream();
                    mState = ENetState.ES_Connected;
                    mEvents.Enqueue(null);
                }
                NetworkStream stream = tcp.GetStream();
                byte[] head = new byte[4];
                while (true)
                {
                    if (!ReadAll(stream, head, 4))
                        break;
                    int size = BitConverter.ToInt32(head, 0);
                    if (size < 0 || size > kMaxFrame)
                        throw new SocketException((int)SocketError.ProtocolNotSupported);
                    byte[] body = new byte[size];
                    if (!ReadAll(stream, body, size))
                        break;
                    Post(session, body);
                }
                Lost(session, 0);
            }
            catch (SocketException e)
            {
                Lost(session, (int)e.SocketErrorCode);
            }
            catch (Exception)
            {
                Lost(session, (int)SocketError.ConnectionAborted);
            }
        }

        private static bool ReadAll(NetworkStream stream, byte[] buffer, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = stream.Read(buffer, got, count - got);
                if (n <= 0)
                    return false;
                got += n;
            }
            return true;
        }
    }
}
