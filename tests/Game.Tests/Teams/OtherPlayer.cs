using System;
using System.Threading;
using zenvodor.protocol;
using zenvodor.protocol.c2fep;
using zenvodor.protocol.c2ls;
using Xunit;

namespace Game.Tests.Teams
{
	/// <summary>
	/// A second player of the stand-in, as its own start talks to the server: the game's connection and messages, the
	/// connection's key, the two logins and the world entered with its character. Its windows' requests are then sent
	/// as they build them (what it hears back is not read).
	/// </summary>
	public sealed class OtherPlayer : Net.NetClient.IListener, IDisposable
	{
		public readonly GameServer.Character Character;
		readonly Net.NetClient mNet = new Net.NetClient();

		/// <summary>Logs the character in (an account of the stand-in with it, see ServerTest.Seed) and enters the world.</summary>
		public OtherPlayer(GameServer.Server server, GameServer.Character character)
		{
			Character = character;
			mNet.mListener = this;
			mNet.Start("127.0.0.1", server.Port);
			Wait(() => mNet.NetState == Net.NetClient.ENetState.ES_Connected, "the connection");
			mNet.SendData(new ReqEncryptInfo().ToBin());
			Wait(() => mNet.Encrypt.HasKey, "the connection's key");
			string account;
			lock (server.Store)
				account = server.Store.Accounts.Find(a => a.Characters.Contains(character)).Name;
			foreach (string data in new[] { account, "secret" })
				mNet.SendData(new ReqLogin { Data = data }.ToBin());
			Send(new c2ws.ReqEnterGame { obj_idx = character.Id }.ToBin());
			Wait(() => { lock (server.Store) return server.Online(character) != null; }, "the world");
		}

		public void Send(byte[] request)
		{
			mNet.SendData(request);
		}

		void Wait(Func<bool> done, string what)
		{
			for (int i = 0; i < 500 && !done(); i++)
			{
				mNet.Update();
				Thread.Sleep(2);
			}
			Assert.True(done(), "the other player has no " + what);
		}

		public void OnConnect()
		{
		}

		public void OnDisconnect(int e)
		{
		}

		// The connection's key (MSG_SC_CONNECTED: its id, a word, the key); nothing else is read.
		public void OnDataReply(byte[] data)
		{
			if (BitConverter.ToUInt16(data, 0) == ReplyTypeDefine.MSG_SC_CONNECTED)
				mNet.Encrypt.SetKey(data.AsSpan(6).ToArray());
		}

		public void Dispose()
		{
			mNet.Stop();
		}
	}
}
