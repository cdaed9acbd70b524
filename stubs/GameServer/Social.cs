// Stand-in of the game server's social family (see Server.cs): chat lines, passed on to the players
// that the channel reaches. Not the real server's rules: a world line goes to every character in the
// world, a private line to the character it names; the text is passed on as the client sent it.
// Friends: a character's friend list, kept in memory; a friend is named by the client or, for an
// automatic add, the first character that is not yet one. A character added by name is told with a
// friend notice that names who added it.
// Mail: a character's notices, kept in memory; SendMail is how one arrives (the GM command `mail send` and the
// operator's `mail` line, see Operator.cs). Taking the attachment puts its items into the bag.
// Rankings: the level ranking lists every character by level; the stand-in keeps no other scores, so
// in the other rankings nobody is ranked.
// Shares: the platform of each share that a character reports (ReqShareGift); the client names no gift for it and
// waits for no answer, so none is sent.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Net;
using zenvodor.app.chat;
using zenvodor.app.mail;
using zenvodor.protocol;

namespace GameServer
{
	public class Mail
	{
		public ulong Id;
		public byte Type = 2;            // the notice window lists types 2 and 7
		public byte Content;             // EMailContentType: where the notice's Go button leads
		public string Subject, Body;
		public uint Flags;               // EMailFlag
		public uint Item;                // an attached item type, 0 for none
		public ushort Amount;
	}

	public static class Social
	{
		static readonly ConditionalWeakTable<Character, List<Mail>> sMail = new ConditionalWeakTable<Character, List<Mail>>();
		static ulong sNextMail = 1;

		public static List<Mail> Mails(Character c)
		{
			return sMail.GetValue(c, x => new List<Mail>());
		}

		static readonly ConditionalWeakTable<Store, List<string>> sLines = new ConditionalWeakTable<Store, List<string>>();

		// Every chat line that the server received, as "sender: text".
		public static List<string> Lines(Store store)
		{
			return sLines.GetValue(store, x => new List<string>());
		}

		static readonly ConditionalWeakTable<Character, List<Character>> sFriends = new ConditionalWeakTable<Character, List<Character>>();

		public static List<Character> Friends(Character c)
		{
			return sFriends.GetValue(c, x => new List<Character>());
		}

		static readonly ConditionalWeakTable<Character, List<byte>> sShares = new ConditionalWeakTable<Character, List<byte>>();

		public static List<byte> Shares(Character c)
		{
			return sShares.GetValue(c, x => new List<byte>());
		}

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_SHARE_GIFT, OnShareGift);
			server.On(c2ss.kMSGIDX_REQ_RELATION_LIST, OnRelationList);
			server.On(c2ss.kMSGIDX_REQ_RELATION_ADD, OnRelationAdd);
			server.On(c2ss.kMSGIDX_REQ_AUTO_ADD_FRIEND, OnAutoAddFriend);
			server.On(c2ss.kMSGIDX_REQ_RELATION_REMOVE, OnRelationRemove);
			server.On(c2ss.kMSGIDX_REQ_CHAT, OnChat);
			server.On(c2ss.kMSGIDX_REQ_RANKING_INFO, OnRanking);
			server.On(c2ss.kMSGIDX_REQ_SIGN_READ_MAIL, OnReadMail);
			server.On(c2ss.kMSGIDX_REQ_TAKE_MAIL, OnTakeMail);
			server.On(c2ss.kMSGIDX_REQ_DELETE_MAIL, OnDeleteMail);
		}

		// ReqShareGift as the client writes it: the platform (ESharePlatform).
		static void OnShareGift(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			new c2ss.ReqShareGift().FromBin(bin);
			byte platform;
			bin.Get_(out platform);
			Shares(s.Character).Add(platform);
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
	
		// RelationInfoForClient as the client reads it.
		static void PutRelation(ByteArray bin, Server server, Character c)
		{
			bin.Put((byte)0);
			bin.Put(c.Id);
			bin.Put(c.Name, 25);
			bin.Put((ushort)c.Level);
			bin.Put(c.Vocation);
			bin.Put((byte)(server.Online(c) != null ? 1 : 0));
		}

		// The client takes an empty list for a fault, so none is sent while there are no friends.
		static void OnRelationList(Session s, ByteArray bin)
		{
			List<Character> friends = s.Character != null ? Friends(s.Character) : null;
			if (friends == null || friends.Count == 0)
				return;
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_REP_RELATION_LIST);
			reply.Put((ushort)friends.Count);
			foreach (Character c in friends)
				PutRelation(reply, s.Server, c);
			s.Send(reply.GetData());
		}

		static void AddFriend(Session s, Character c)
		{
			if (c == null || c == s.Character || Friends(s.Character).Contains(c))
				return;
			Friends(s.Character).Add(c);
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_REP_RELATION_ADD);
			PutRelation(reply, s.Server, c);
			s.Send(reply.GetData());
		}

		static void OnRelationAdd(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			new PackBaseCTS().FromBin(bin);
			Character c = s.Server.Store.FindCharacter(bin.GetStringData(25));
			int before = Friends(s.Character).Count;
			AddFriend(s, c);
			if (Friends(s.Character).Count > before)
				SendMail(s.Server, c, s.Character.Name, s.Character.Name, 0, 0, (byte)EMailContentType.EMAIL_CONTENT_TYPE_FRIEND);
		}

		static void OnAutoAddFriend(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			AddFriend(s, s.Server.Store.Accounts.SelectMany(a => a.Characters).FirstOrDefault(c => c != s.Character && !Friends(s.Character).Contains(c)));
		}

		static void OnRelationRemove(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			new PackBaseCTS().FromBin(bin);
			uint id;
			bin.Get_(out id);
			if (Friends(s.Character).RemoveAll(c => c.Id == id) == 0)
				return;
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_REP_RELATION_REMOVE);
			reply.Put(id);
			reply.Put((byte)0);
			s.Send(reply.GetData());
		}

		// A mail arrives for c: kept, and shown at once when c is in the world.
		public static Mail SendMail(Server server, Character c, string subject, string body, uint item, ushort amount, byte content = 0)
		{
			Mail m = new Mail { Subject = subject, Body = body, Item = item, Amount = amount, Content = content };
			if (item != 0)
				m.Flags = (uint)EMailFlag.EMAILFLAG_NONATTACH;   // the client shows the attachment view for this flag
			lock (server.Store)
			{
				m.Id = sNextMail++;
				Mails(c).Add(m);
				Session online = server.Online(c);
				if (online != null)
					SendMailInfo(online, m);
			}
			return m;
		}

		// NotifyMailInfo as MailManager reads it: four item slots and two value slots, then the body.
		static void SendMailInfo(Session s, Mail m)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_MAIL_INFO);
			bin.Put(m.Id);
			bin.Put(m.Type);
			bin.Put(m.Content);
			bin.Put(m.Subject, 25);
			bin.Put(0u);
			bin.Put(0u);
			bin.Put(m.Flags);
			for (int i = 0; i < 4; i++)
			{
				bin.Put(i == 0 ? m.Item : 0u);
				bin.Put(i == 0 ? m.Amount : (ushort)0);
			}
			for (int i = 0; i < 2; i++)
			{
				bin.Put((byte)0);
				bin.Put(0u);
			}
			byte[] body = Encoding.UTF8.GetBytes(m.Body);
			bin.Put((ushort)body.Length);
			bin.Put(body);
			s.Send(bin.GetData());
		}

		// The mail that a mail request names.
		static Mail MailOf(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return null;
			new PackBaseCTS().FromBin(bin);
			ulong id;
			bin.Get_(out id);
			return Mails(s.Character).Find(m => m.Id == id);
		}

		static void OnReadMail(Session s, ByteArray bin)
		{
			Mail m = MailOf(s, bin);
			if (m != null)
				m.Flags |= (uint)EMailFlag.EMAILFLAG_TOREAD;
		}

		static void OnTakeMail(Session s, ByteArray bin)
		{
			Mail m = MailOf(s, bin);
			if (m == null || m.Item == 0 || Items.Give(s, m.Item, m.Amount) < 0)
				return;
			m.Item = 0;
			m.Amount = 0;
			m.Flags &= ~(uint)EMailFlag.EMAILFLAG_NONATTACH;
			SendMailInfo(s, m);
		}

		static void OnDeleteMail(Session s, ByteArray bin)
		{
			Mail m = MailOf(s, bin);
			if (m == null)
				return;
			Mails(s.Character).Remove(m);
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_NOTIFY_DELETE_MAIL);
			reply.Put(m.Id);
			s.Send(reply.GetData());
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
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_REP_RANK_INFO);
			reply.Put(type);
			reply.Put(ranked.Contains(s.Character) ? (uint)(ranked.IndexOf(s.Character) + 1) : uint.MaxValue);   // not ranked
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
