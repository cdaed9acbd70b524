// Stand-in of the game server's guild family (see Server.cs): the guilds of this server, their
// members and applicants, and the requests of the guild windows. Not the real server's rules: a guild
// is made with the name that the client sent, and an application waits until it is cancelled.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Net;
using zenvodor.protocol;

namespace GameServer
{
	public class GuildRecord
	{
		public ulong Id;
		public string Name;
		public Character Leader;
		public byte Level = 1;
		public uint Exp, Fund;
		public string Notice = "";
		public ulong Created;
		public readonly List<Character> Members = new List<Character>();
		public readonly List<Character> Applicants = new List<Character>();
	}

	public static class Guild
	{
		static readonly ConditionalWeakTable<Store, List<GuildRecord>> sGuilds = new ConditionalWeakTable<Store, List<GuildRecord>>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_GUILD_LIST, OnList);
			server.On(c2ss.kMSGIDX_REQ_GUILD_CREATE, OnCreate);
			server.On(c2ss.kMSGIDX_REQ_GUILD_APPLY, OnApply);
			server.On(c2ws.kMSGIDX_REQ_GUILD_CANCEL_APPLY, OnCancelApply);
		}

		// The guilds of the server that holds store.
		public static List<GuildRecord> Of(Store store)
		{
			return sGuilds.GetValue(store, s => new List<GuildRecord>());
		}

		public static GuildRecord Add(Store store, string name, Character leader)
		{
			List<GuildRecord> all = Of(store);
			GuildRecord g = new GuildRecord { Id = (ulong)all.Count + 1, Name = name, Leader = leader };
			g.Created = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			g.Members.Add(leader);
			all.Add(g);
			return g;
		}

		static GuildRecord Find(Session s, ulong id)
		{
			return Of(s.Server.Store).Find(g => g.Id == id);
		}

		static ByteArray Header(ushort id)
		{
			ByteArray bin = new ByteArray();
			bin.Put(new PackBaseSTC(id).ToBin());
			return bin;
		}

		// Every guild in one package, each marked when the character has applied to it.
		static void OnList(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			List<GuildRecord> all = Of(s.Server.Store);
			ByteArray rep = Header(ss2c.kMSGIDX_REP_GUILD_LIST);
			rep.Put((byte)1);
			rep.Put((ushort)all.Count);
			foreach (GuildRecord g in all)
			{
				rep.Put(g.Id);
				rep.Put(g.Name, 19);
				rep.Put(g.Leader.Id);
				rep.Put(g.Leader.Name, 25);
				rep.Put(g.Level);
				rep.Put((ushort)g.Members.Count);
				rep.Put(g.Created);
				rep.Put((byte)(g.Applicants.Contains(s.Character) ? 1 : 0));
			}
			s.Send(rep.GetData());
		}

		// A new guild with the character as its leader, under the name the client sent.
		static void OnCreate(Session s, ByteArray bin)
		{
			if (s.Character == null || MyGuild(s) != null)
				return;
			c2ss.ReqGuildCreate req = new c2ss.ReqGuildCreate();
			req.FromBin(bin);
			req.guild_name = bin.GetByteArray_(req.guild_name.Length);
			GuildRecord g = Add(s.Server.Store, Encoding.UTF8.GetString(req.guild_name).TrimEnd('\0'), s.Character);
			foreach (GuildRecord other in Of(s.Server.Store))
				other.Applicants.Remove(s.Character);
			ByteArray data = Header(ss2c.kMSGIDX_NOTIFY_CHAR_GUILD_DATA);
			PutInfo(data, g);
			PutMember(data, g, s.Character);
			s.Send(data.GetData());
			ByteArray info = Header(ws2c.kMSGIDX_NOTIFY_CHAR_GUILD_INFO);
			PutInfo(info, g);
			s.Send(info.GetData());
		}

		static void OnApply(Session s, ByteArray bin)
		{
			c2ss.ReqApplyGuild req = new c2ss.ReqApplyGuild();
			req.FromBin(bin);
			bin.Get_(out req.guild_idx);
			GuildRecord g = Find(s, req.guild_idx);
			if (s.Character == null || g == null || MyGuild(s) != null)
				return;
			if (!g.Applicants.Contains(s.Character))
				g.Applicants.Add(s.Character);
			ByteArray rep = Header(ws2c.kMSGIDX_NOTIFY_APPLY_GUILD_RESULT);
			rep.Put(g.Id);
			s.Send(rep.GetData());
		}

		static void OnCancelApply(Session s, ByteArray bin)
		{
			c2ws.ReqGuildCancelApply req = new c2ws.ReqGuildCancelApply();
			req.FromBin(bin);
			bin.Get_(out req.guild_idx);
			GuildRecord g = Find(s, req.guild_idx);
			if (s.Character == null || g == null || !g.Applicants.Remove(s.Character))
				return;
			ByteArray rep = Header(ws2c.kMSGIDX_NOTIFY_GUILD_REMOVE_APPLY_MEMBER);
			rep.Put(g.Id);
			rep.Put(s.Character.Id);
			s.Send(rep.GetData());
		}

		static GuildRecord MyGuild(Session s)
		{
			return Of(s.Server.Store).Find(g => g.Members.Contains(s.Character));
		}

		// GuildInfo as the client reads it.
		static void PutInfo(ByteArray bin, GuildRecord g)
		{
			bin.Put(g.Id);
			bin.Put(g.Name, 19);
			bin.Put(g.Leader.Id);
			bin.Put(g.Level);
			bin.Put((ushort)g.Members.Count);
			bin.Put(g.Exp);
			bin.Put(g.Fund);
			bin.Put(g.Notice, 61);
		}

		// GuildMemberInfo as the client reads it; the leader holds rank 1, the others rank 4 (a member).
		static void PutMember(ByteArray bin, GuildRecord g, Character c)
		{
			bin.Put(c.Id);
			bin.Put(c.Name, 25);
			bin.Put(c.Vocation);
			bin.Put((ushort)c.Level);
			bin.Put((byte)(c == g.Leader ? 1 : 4));
			bin.Put(0u);
			bin.Put(0u);
			bin.Put(0u);
		}
	}
}
