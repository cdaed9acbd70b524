// Stand-in of the game server's social family (see Server.cs): chat lines, passed on to the players
// that the channel reaches. Not the real server's rules: a world line goes to every character in the
// world, a private line to the character it names; the text is passed on as the client sent it.
// Rankings: the level ranking lists every character by level; the stand-in keeps no other scores.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Net;
using zenvodor.app.chat;
using zenvodor.protocol;

namespace GameServer
{
	public static class Social
	{
		static readonly ConditionalWeakTable<Store, List<string>> sLines = new ConditionalWeakTable<Store, List<string>>();

		// Every chat line that the server received, as "sender: text".
		public static List<string> Lines(Store store)
		{
			return sLines.GetValue(store, x => new List<string>());
		}

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_CHAT, OnChat);
			server.On(c2ss.kMSGIDX_REQ_RANKING_INFO, OnRanking);
		}

		// ReqChat as the client writes it: type, receiver id and server, the 25-byte receiver name, the text.
		static void OnChat(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqChat req = new c2ss.ReqChat();
			req.FromBin(bin);
			byte type;
			bin.Get_(out type);
			bin.Get_(out req.receiver_idx);
			bin.Get_(out req.receiver_server_idx);
			string receiver = bin.GetStringData(25);
			bin.Get_(out req.txt_size);
			req.chat_txt = bin.GetByteArray_(req.txt_size);

			ss2c.RepChat rep = new ss2c.RepChat();
			rep.header = ss2c.kMSGIDX_REP_CHAT;
			rep.chat_type = (ChatType)type;
			rep.sender_idx = s.Character.Id;
			rep.sender_name = s.Character.Name;
			rep.sender_type_idx = s.Character.TypeId;
			rep.sender_level = (ushort)s.Character.Level;
			rep.receiver_idx = req.receiver_idx;
			rep.receiver_name = receiver;
			rep.txt_size = req.txt_size;
			rep.chat_txt = Encoding.UTF8.GetString(req.chat_txt);
			Lines(s.Server.Store).Add(rep.sender_name + ": " + rep.chat_txt);
			byte[] data = rep.ToBin();
			foreach (Account a in s.Server.Store.Accounts)
			{
				Session other = s.Server.Online(a);
				if (other == null || other.Character == null)
					continue;
				if (rep.chat_type == ChatType.CT_WORLD || (rep.chat_type == ChatType.CT_PRIVATE && other != s
					&& (other.Character.Id == req.receiver_idx || other.Character.Name == receiver)))
					other.Send(data);
			}
		}
	
		const byte kRankLevel = 1;

		// NotifyRankingInfoBase as the rank window reads it: type, own rank and value, pages, then the rows.
		static void OnRanking(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			new PackBaseCTS().FromBin(bin);
			byte type, page;
			bin.Get_(out type);
			bin.Get_(out page);
			List<Character> ranked = new List<Character>();
			if (type == kRankLevel)
				ranked = s.Server.Store.Accounts.SelectMany(a => a.Characters).OrderByDescending(c => c.Level).ToList();
			ByteArray reply = new ByteArray();
			reply.Put(new PackBaseSTC(19351).ToBin());
			reply.Put(type);
			reply.Put((uint)(ranked.IndexOf(s.Character) + 1));
			reply.Put((uint)(type == kRankLevel ? s.Character.Level : 0));
			reply.Put((byte)1);
			reply.Put(page);
			reply.Put((ushort)ranked.Count);
			foreach (Character c in ranked)
			{
				reply.Put(c.Id);
				reply.Put(c.Name, 25);
				reply.Put((uint)c.Level);
				reply.Put(c.Level);
				reply.Put(c.Vocation);
				reply.Put(c.TypeId);
			}
			s.Send(reply.GetData());
		}
	}
}
