using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Net;
using Xunit;

namespace Game.Tests.Protocol
{
	public class NetClientTests
	{
		class Recorder : NetClient.IListener
		{
			public int Connects;
			public List<int> Disconnects = new List<int>();
			public List<byte[]> Messages = new List<byte[]>();
			public Action<byte[]> OnMessage;

			public void OnConnect() { Connects++; }
			public void OnDisconnect(int e) { Disconnects.Add(e); }
			public void OnDataReply(byte[] data)
			{
				Messages.Add(data);
				if (OnMessage != null) OnMessage(data);
			}
		}

		// A server socket on a free port of this machine, the client connected to it, and the pump.
		class Link : IDisposable
		{
			public TcpListener Server = new TcpListener(IPAddress.Loopback, 0);
			public TcpClient Peer;
			public NetClient Client = new NetClient();
			public Recorder Got = new Recorder();

			public Link()
			{
				Server.Start();
				Client.mListener = Got;
				Client.Start("127.0.0.1", ((IPEndPoint)Server.LocalEndpoint).Port);
				Peer = Server.AcceptTcpClient();
				Pump(() => Got.Connects == 1);
			}

			public void Pump(Func<bool> done)
			{
				DateTime end = DateTime.Now.AddSeconds(10);
				while (!done())
				{
					Assert.True(DateTime.Now < end, "timed out");
					Thread.Sleep(5);
					Client.Update();
				}
			}

			public void Dispose()
			{
				Client.Stop();
				Peer.Close();
				Server.Stop();
			}
		}

		static byte[] Frame(byte[] body)
		{
			byte[] frame = new byte[4 + body.Length];
			Array.Copy(BitConverter.GetBytes(body.Length), frame, 4);
			Array.Copy(body, 0, frame, 4, body.Length);
			return frame;
		}

		static byte[] Concat(params byte[][] parts)
		{
			List<byte> all = new List<byte>();
			foreach (byte[] p in parts) all.AddRange(p);
			return all.ToArray();
		}

		[Fact]
		public void MessagesArriveWholeAndInOrderWhateverTheWritesAre()
		{
			using (Link link = new Link())
			{
				Assert.Equal(NetClient.ENetState.ES_Connected, link.Client.NetState);
				byte[] a = { 1, 0, 10, 11, 12 };
				byte[] b = { 2, 0 };
				byte[] c = new byte[300];
				for (int i = 0; i < c.Length; ++i) c[i] = (byte)i;

				NetworkStream s = link.Peer.GetStream();
				byte[] two = Concat(Frame(a), Frame(b));
				s.Write(two, 0, two.Length);
				byte[] split = Frame(c);
				s.Write(split, 0, 2);
				s.Flush();
				link.Pump(() => link.Got.Messages.Count == 2);
				Thread.Sleep(50);
				link.Client.Update();
				Assert.Equal(2, link.Got.Messages.Count);
				s.Write(split, 2, split.Length - 2);
				link.Pump(() => link.Got.Messages.Count == 3);

				Assert.Equal(a, link.Got.Messages[0]);
				Assert.Equal(b, link.Got.Messages[1]);
				Assert.Equal(c, link.Got.Messages[2]);
			}
		}

		[Fact]
		public void ADroppedConnectionReachesOnDisconnect()
		{
			using (Link link = new Link())
			{
				link.Peer.Close();
				link.Pump(() => link.Got.Disconnects.Count == 1);
				Assert.Equal(NetClient.ENetState.ES_Disconnect, link.Client.NetState);
				link.Client.SendData(new byte[] { 1, 2 });
				Thread.Sleep(50);
				link.Client.Update();
				Assert.Single(link.Got.Disconnects);
			}
		}

		[Fact]
		public void AfterTheConnectKeyBothWaysAreCodedWithIt()
		{
			using (Link link = new Link())
			{
				byte[] key = new byte[32];
				for (int i = 0; i < key.Length; ++i) key[i] = (byte)(i * 7 + 1);
				Encrypt server = new Encrypt();
				// As Game does on MSG_SC_CONNECTED: the key is set while that message is handled.
				link.Got.OnMessage = m => { if (link.Got.Messages.Count == 1) link.Client.Encrypt.SetKey(key); };

				byte[] hello = { 9, 9, 9 };
				byte[] reply = { 3, 1, 4, 1, 5, 9, 2, 6 };
				NetworkStream s = link.Peer.GetStream();
				server.SetKey(key);
				byte[] both = Concat(Frame(hello), Frame(server.Encode(reply)));
				s.Write(both, 0, both.Length);
				link.Pump(() => link.Got.Messages.Count == 2);
				Assert.Equal(hello, link.Got.Messages[0]);
				Assert.Equal(reply, link.Got.Messages[1]);

				byte[] request = { 5, 0, 1, 2, 3, 4, 5, 6, 7 };
				link.Client.SendData(request);
				byte[] head = new byte[4];
				ReadAll(s, head);
				byte[] body = new byte[BitConverter.ToInt32(head, 0)];
				ReadAll(s, body);
				Assert.NotEqual(request, body);
				Assert.Equal(request, server.Decode(body));
			}
		}

		static void ReadAll(NetworkStream s, byte[] buffer)
		{
			s.ReadTimeout = 10000;
			int got = 0;
			while (got < buffer.Length)
			{
				int n = s.Read(buffer, got, buffer.Length - got);
				Assert.True(n > 0);
				got += n;
			}
		}
	}
}
