// Stand-in of the game's servers (front-end, login and world server) and of its sign-in portal, for
// running the client on this machine: not the real server and none of its game rules. It listens on
// 127.0.0.1 only, reads each request with the game's own protocol classes and answers with the reply
// that the client's handler waits for, filled from the request and from what it keeps in memory.
// Each request family has its own file (Login.cs, World.cs, Portal.cs ...) that adds its handlers
// to the dispatch table below.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Net;

namespace GameServer
{
	public class Server
	{
		public delegate void Handler(Session session, ByteArray request);

		private readonly Dictionary<ushort, Handler> mHandlers = new Dictionary<ushort, Handler>();
		private readonly List<Session> mSessions = new List<Session>();
		private TcpListener mListener;
		private Portal mPortal;
		private Thread mThread;
		private volatile bool mRunning;

		// What the server holds: accounts and their characters. Lock it to read or change it.
		public readonly Store Store = new Store();
		public int Port { get; private set; }
		public int PortalPort { get { return mPortal != null ? mPortal.Port : 0; } }

		public Server()
		{
			Login.Register(this);
			World.Register(this);
			Items.Register(this);
			Combat.Register(this);
			Instance.Register(this);
			Quest.Register(this);
			Social.Register(this);
			Settings.Register(this);
			Pets.Register(this);
			Guild.Register(this);
			Activity.Register(this);
			Cross.Register(this);
			Skills.Register(this);
			Team.Register(this);
			Hall.Register(this);
			Arena.Register(this);
			Polis.Register(this);
			Tarot.Register(this);
			Goals.Register(this);
			News.Register(this);
			Godhoods.Register(this);
			Operator.Register(this);
		}

		// The dispatch table: a request id and the handler that answers it.
		public void On(ushort id, Handler handler)
		{
			mHandlers[id] = handler;
		}

		// Port 0 takes a free port; portalPort 0 serves no portal.
		public void Start(int port, int portalPort)
		{
			mListener = new TcpListener(IPAddress.Loopback, port);
			mListener.Start();
			Port = ((IPEndPoint)mListener.LocalEndpoint).Port;
			if (portalPort != 0)
				mPortal = new Portal(this, portalPort);
			mRunning = true;
			mThread = new Thread(Run);
			mThread.IsBackground = true;
			mThread.Start();
		}

		// Closes the ports and every connection (the client sees a dropped connection).
		public void Stop()
		{
			mRunning = false;
			if (mThread != null)
				mThread.Join();
			mListener.Stop();
			if (mPortal != null)
				mPortal.Stop();
			lock (Store)
			{
				foreach (Session s in mSessions)
					s.Net.Stop();
				mSessions.Clear();
			}
		}

		// Accepts connections and hands each one's requests to the handlers, one at a time.
		private void Run()
		{
			while (mRunning)
			{
				while (mListener.Pending())
				{
					Session s = new Session(this);
					lock (Store)
						mSessions.Add(s);
					s.Net.Attach(mListener.AcceptTcpClient());
				}
				lock (Store)
				{
					foreach (Session s in mSessions.ToArray())
						s.Net.Update();
					mSessions.RemoveAll(s => s.Closed);
				}
				Thread.Sleep(2);
			}
		}

		internal void Dispatch(Session session, byte[] data)
		{
			ushort id = BitConverter.ToUInt16(data, 0);
			Handler handler;
			if (mHandlers.TryGetValue(id, out handler))
				handler(session, new ByteArray(data));
		}

		// The live session that is logged in to account, if any.
		public Session Online(Account account)
		{
			return mSessions.Find(s => s.Account == account && !s.Closed);
		}

		// The live session that plays c, if any.
		public Session Online(Character c)
		{
			Account a = Store.Accounts.Find(x => x.Characters.Contains(c));
			Session s = a != null ? Online(a) : null;
			return s != null && s.Character == c ? s : null;
		}
	}

	// One client's connection and where it is in the login.
	public class Session : NetClient.IListener
	{
		public readonly NetClient Net = new NetClient();
		public readonly Server Server;
		public string LoginData;     // the first ReqLogin's account, until the second one proves it
		public Account Account;      // set once logged in
		public Character Character;  // set by ReqEnterGame
		public bool Closed;

		public Session(Server server)
		{
			Server = server;
			Net.mListener = this;
		}

		public void Send(byte[] data)
		{
			Net.SendData(data);
		}

		public void OnConnect()
		{
		}

		public void OnDisconnect(int e)
		{
			Combat.LeaveView(this);
			Closed = true;
			Cross.SendHome(this);
		}

		public void OnDataReply(byte[] data)
		{
			Server.Dispatch(this, data);
		}
	}
}
