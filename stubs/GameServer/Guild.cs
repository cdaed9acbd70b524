// Stand-in of the game server's guild family (see Server.cs): the guilds of this server, their
// members and applicants, skills and fiefs, and the requests of the guild windows and of the guild war.
// Not the real server's rules: a guild is made with the name that the client sent, an application waits
// until the leader takes it in or it is cancelled, a fief is open to bids, or to invasion once its top bidder holds it
// (EndBidding), and each change of a guild goes to its members who play.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Net;
using zenvodor.app.activity;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public class GuildRecord : GroupRecord
	{
		public uint Exp, Fund;
		public readonly Dictionary<Character, uint> Contributed = new Dictionary<Character, uint>();
		public readonly Dictionary<Character, byte> Ranks = new Dictionary<Character, byte>();
		public readonly List<uint> Skills = new List<uint>();  // the researched level of each guild skill
		public readonly Dictionary<uint, uint> Bids = new Dictionary<uint, uint>();  // what the guild bid for each fief
		public readonly List<uint> Fiefs = new List<uint>();  // the fiefs the guild holds
	}

	public static class Guild
	{
		static readonly ConditionalWeakTable<Store, List<GuildRecord>> sGuilds = new ConditionalWeakTable<Store, List<GuildRecord>>();
		// the fief of the guild war window that each character looked at last (its bids go to it)
		static readonly ConditionalWeakTable<Character, StrongBox<uint>> sFiefShown = new ConditionalWeakTable<Character, StrongBox<uint>>();
		const byte kLives = 3;        // the lives of an invader

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_GUILD_LIST, OnList);
			server.On(c2ss.kMSGIDX_REQ_GUILD_CREATE, OnCreate);
			server.On(c2ss.kMSGIDX_REQ_GUILD_APPLY, OnApply);
			server.On(c2ws.kMSGIDX_REQ_GUILD_CANCEL_APPLY, OnCancelApply);
			server.On(c2ss.kMSGIDX_REQ_GUILD_MEMBER_LIST, OnMemberList);
			server.On(c2ws.kMSGIDX_REQ_GUILD_UPDATE_NOTICE, OnUpdateNotice);
			server.On(c2ss.kMSGIDX_REQ_GUILD_CONTRIBUTE, OnContribute);
			server.On(c2ws.kMSGIDX_REQ_GUILD_ADMIN_APPOINT, OnAppoint);
			server.On(c2ws.kMSGIDX_REQ_GUILD_LEAVE, OnLeave);
			server.On(c2ws.kMSGIDX_REQ_GUILD_DISBAND, OnDisband);
			server.On(c2ws.kMSGIDX_REQ_GUILD_LEVELUP, OnLevelup);
			server.On(c2ss.kMSGIDX_REQ_GUILD_SKILL_LIST, OnSkillList);
			server.On(c2ws.kMSGIDX_REQ_GUILD_SKILL_RESEARCH, OnSkillResearch);
			server.On(c2ss.kMSGIDX_REQ_GUILD_SKILL_UP, OnSkillLearn);
			server.On(c2ss.kMSGIDX_REQ_GUILD_WAR_FIEF_INFO, OnFiefInfo);
			server.On(c2ss.kMSGIDX_REQ_GUILD_WAR_BIDUP, OnBidup);
			server.On(c2ss.kMSGIDX_REQ_GUILD_WAR_JOIN_INVASION, OnJoinInvasion);
			server.On(c2ss.kMSGIDX_REQ_GUILD_WAR_START_INVASION_BATTLE, OnStartInvasion);
		}

		// The guilds of the server that holds store.
		public static List<GuildRecord> Of(Store store)
		{
			return sGuilds.GetValue(store, s => new List<GuildRecord>());
		}

		public static GuildRecord Add(Store store, string name, Character leader)
		{
			return GroupRecord.Found(Of(store), name, leader);
		}

		static GuildRecord Find(Session s, ulong id)
		{
			return Of(s.Server.Store).Find(g => g.Id == id);
		}

		// Once the character is in the world: its guild and its place in it, when it has one.
		public static void OnEnterScene(Session s)
		{
			GuildRecord g = MyGuild(s);
			if (g == null)
				return;
			ByteArray data = Wire.Header(ss2c.kMSGIDX_NOTIFY_CHAR_GUILD_DATA);
			PutInfo(data, g);
			PutMember(data, g, s.Character);
			s.Send(data.GetData());
		}

		// Every guild in one package, each marked when the character has applied to it.
		static void OnList(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			List<GuildRecord> all = Of(s.Server.Store);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_GUILD_LIST);
			rep.Put((byte)1);
			rep.Put((ushort)all.Count);
			foreach (GuildRecord g in all)
			{
				PutListInfo(rep, g);
				rep.Put((byte)(g.Applicants.Contains(s.Character) ? 1 : 0));
			}
			s.Send(rep.GetData());
		}

		// GuildInfoForList as the client reads it.
		static void PutListInfo(ByteArray bin, GuildRecord g)
		{
			bin.Put(g.Id);
			bin.Put(g.Name, 19);
			bin.Put(g.Leader.Id);
			bin.Put(g.Leader.Name, 25);
			bin.Put(g.Level);
			bin.Put((ushort)g.Members.Count);
			bin.Put(g.Created);
		}

		// The guild's experience and fund.
		static void SendFund(Session s, GuildRecord g)
		{
			ByteArray info = Wire.Header(ws2c.kMSGIDX_UPDATE_GUILD_INFO);
			info.Put((long)g.Id);
			info.Put(g.Exp);
			info.Put(g.Fund);
			Tell(s, g, info);
		}

		// Its name, leader, level and member count.
		static void SendListInfo(Session s, GuildRecord g)
		{
			ByteArray info = Wire.Header(ws2c.kMSGIDX_UPDATE_GUILD_LIST_INFO);
			PutListInfo(info, g);
			Tell(s, g, info);
		}

		// A change of the guild that each member who plays now hears, and the character it concerns (one
		// put out, who is no member now), if any.
		static void Tell(Session s, GuildRecord g, ByteArray data, Character concerned = null)
		{
			foreach (Character c in g.Members.Append(concerned).Distinct())
			{
				Session player = c != null ? s.Server.Online(c) : null;
				if (player != null)
					player.Send(data.GetData());
			}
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
			SendJoined(s);
		}

		// The guild that the character has founded or been taken into, and his place in it, as on entering the world;
		// then the guild itself, on which the client turns from the guild list to the guild window.
		static void SendJoined(Session s)
		{
			OnEnterScene(s);
			ByteArray info = Wire.Header(ws2c.kMSGIDX_NOTIFY_CHAR_GUILD_INFO);
			PutInfo(info, MyGuild(s));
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
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_APPLY_GUILD_RESULT);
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
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_REMOVE_APPLY_MEMBER);
			rep.Put(g.Id);
			rep.Put(s.Character.Id);
			s.Send(rep.GetData());
		}

		// The members and then the applicants, which the manager window lists apart.
		static void OnMemberList(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			if (g == null)
				return;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_GUILD_MEMBER_LIST);
			rep.Put((ushort)(g.Members.Count + g.Applicants.Count));
			foreach (Character c in g.Members.Concat(g.Applicants))
				PutMember(rep, g, c);
			s.Send(rep.GetData());
		}

		static void OnUpdateNotice(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			if (g == null)
				return;
			c2ws.ReqGuildUpdateNotice req = new c2ws.ReqGuildUpdateNotice();
			req.FromBin(bin);
			bin.Get_(out req.notice_size);
			g.Notice = Encoding.UTF8.GetString(bin.GetByteArray_(req.notice_size));
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_NOTICE_UPDATED);
			rep.Put(req.notice_size);
			rep.Put(g.Notice, req.notice_size);
			Tell(s, g, rep);
		}

		// A donation of steps of silver (type 1, 10000 a step, one contribution each) or of gold (type 2, five
		// contributions a gold), at the rates that the donate window shows; the guild's fund grows as much.
		static void OnContribute(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			if (g == null)
				return;
			c2ss.ReqGuildContribute req = new c2ss.ReqGuildContribute();
			req.FromBin(bin);
			bin.Get_(out req.contribute_type);
			bin.Get_(out req.contribute_count);
			Goods goods = Items.Of(s.Character);
			long cost = req.contribute_type == 1 ? req.contribute_count * 10000L : req.contribute_count;
			if (req.contribute_type == 1 ? cost > goods.Silver : req.contribute_type != 2 || cost > goods.Gold)
				return;
			if (req.contribute_type == 1)
				goods.Silver -= (int)cost;
			else
				goods.Gold -= (int)cost;
			uint gained = req.contribute_type == 1 ? req.contribute_count : req.contribute_count * 5;
			uint had;
			g.Contributed.TryGetValue(s.Character, out had);
			g.Contributed[s.Character] = had + gained;
			g.Fund += gained;
			Items.SendMoney(s);
			SendFund(s, g);
			ByteArray member = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_UPDATE_MEMBER);
			PutMember(member, g, s.Character);
			Tell(s, g, member);
		}

		// A member (or an applicant, who so joins) given the rank that the leader picked.
		static void OnAppoint(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			c2ws.ReqGuildAdminAppoint req = new c2ws.ReqGuildAdminAppoint();
			req.FromBin(bin);
			bin.Get_(out req.char_idx);
			bin.Get_(out req.rank_idx);
			Character c = g == null ? null : g.Members.Concat(g.Applicants).FirstOrDefault(m => m.Id == req.char_idx);
			if (c == null || g.Leader != s.Character)
				return;
			if (g.Applicants.Contains(c))
			{
				foreach (GuildRecord other in Of(s.Server.Store))
					other.Applicants.Remove(c);
				g.Members.Add(c);
				Session joined = s.Server.Online(c);
				if (joined != null)
					SendJoined(joined);
				SendListInfo(s, g);
			}
			if (req.rank_idx == 1)
			{
				g.Ranks[g.Leader] = 4;
				g.Leader = c;
				PutUpdate(s, g, s.Character);
			}
			g.Ranks[c] = req.rank_idx;
			PutUpdate(s, g, c);
		}

		static void PutUpdate(Session s, GuildRecord g, Character c)
		{
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_UPDATE_MEMBER);
			PutMember(rep, g, c);
			Tell(s, g, rep);
		}

		// The character leaves its guild (its own id) and its contribution, or the leader puts a member out or
		// refuses an applicant.
		static void OnLeave(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			c2ws.ReqGuildLeave req = new c2ws.ReqGuildLeave();
			req.FromBin(bin);
			bin.Get_(out req.char_idx);
			Character c = g == null ? null : g.Members.Concat(g.Applicants).FirstOrDefault(m => m.Id == req.char_idx);
			if (c == null || c == g.Leader || (c != s.Character && g.Leader != s.Character))
				return;
			ByteArray rep;
			if (g.Applicants.Remove(c))
			{
				rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_REMOVE_APPLY_MEMBER);
				rep.Put(g.Id);
			}
			else
			{
				g.Members.Remove(c);
				g.Ranks.Remove(c);
				g.Contributed.Remove(c);
				rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_REMOVE_MEMBER);
				SendListInfo(s, g);
			}
			rep.Put(c.Id);
			Tell(s, g, rep, c);
		}

		static void OnDisband(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			if (g == null || g.Leader != s.Character)
				return;
			Of(s.Server.Store).Remove(g);
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_DELETE);
			rep.Put(g.Id);
			Tell(s, g, rep);
		}

		// The next level, for the fund that guild_info_template asks of the level the guild has.
		static void OnLevelup(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			csv.Table levels = Items.Table("guild_info_template");
			for (int row = 0; g != null && row + 1 < levels.Count; row++)
			{
				if (levels.Select(row, "level") != g.Level.ToString())
					continue;
				uint fund = uint.Parse(levels.Select(row, "require_fund"));
				if (g.Fund < fund || g.Exp < uint.Parse(levels.Select(row, "require_exp")))
					return;
				g.Fund -= fund;
				g.Level++;
				SendListInfo(s, g);
				SendFund(s, g);
				return;
			}
		}

		static void OnSkillList(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			if (g == null)
				return;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_GUILD_SKILL_LIST);
			rep.Put((ushort)g.Skills.Count);
			foreach (uint skill in g.Skills)
				rep.Put(skill);
			s.Send(rep.GetData());
		}

		// A column of a guild skill's row in guild_skill_template, or null.
		static string SkillColumn(uint skill, string column)
		{
			csv.Table skills = Items.Table("guild_skill_template");
			for (int row = 0; row < skills.Count; row++)
			{
				if (skills.Select(row, "skill_idx") == skill.ToString())
					return skills.Select(row, column);
			}
			return null;
		}

		// The next level of a guild skill type (its first, type * 1000 + 1, when none is researched), for the fund
		// and at the guild level that guild_skill_template names, by a rank whose rights (GuildDef) hold the research
		// (0x20, as UIGuildSkillWindow checks it).
		static void OnSkillResearch(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			c2ws.ReqGuildSkillResearch req = new c2ws.ReqGuildSkillResearch();
			req.FromBin(bin);
			bin.Get_(out req.skill_type);
			if (g == null || (zenvodor.app.guild.GuildDef.GetGuildMemberRights(RankOf(g, s.Character)) & 0x20) == 0)
				return;
			uint now = g.Skills.Find(k => k / 1000 == req.skill_type);
			uint next = now == 0 ? req.skill_type * 1000 + 1 : uint.Parse(SkillColumn(now, "next_skill_idx") ?? "0");
			string fund = next == 0 ? null : SkillColumn(next, "research_require_fund");
			if (fund == null || g.Fund < uint.Parse(fund) || g.Level < int.Parse(SkillColumn(next, "research_require_level")))
				return;
			g.Fund -= uint.Parse(fund);
			g.Skills.Remove(now);
			g.Skills.Add(next);
			SendFund(s, g);
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_GUILD_SKILL_UPDATE);
			rep.Put(next);
			Tell(s, g, rep);
		}

		// The member learns the next level of a guild skill type, up to the level the guild has researched,
		// for the contribution and silver that guild_skill_template names.
		static void OnSkillLearn(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			c2ss.ReqGuildSkillUp req = new c2ss.ReqGuildSkillUp();
			req.FromBin(bin);
			bin.Get_(out req.skill_idx);
			if (g == null)
				return;
			SkillBook book = GameServer.Skills.Of(s.Character);
			uint researched = g.Skills.Find(k => k / 1000 == req.skill_idx);
			uint now = book.Learnt.Find(k => k / 1000 == req.skill_idx);
			uint next = now == 0 ? req.skill_idx * 1000 + 1 : uint.Parse(SkillColumn(now, "next_skill_idx") ?? "0");
			uint contributed;
			g.Contributed.TryGetValue(s.Character, out contributed);
			Goods goods = Items.Of(s.Character);
			if (researched == 0 || next == 0 || next > researched || contributed < uint.Parse(SkillColumn(next, "learn_require_contribute"))
				|| goods.Silver < int.Parse(SkillColumn(next, "learn_require_silver")))
				return;
			g.Contributed[s.Character] = contributed - uint.Parse(SkillColumn(next, "learn_require_contribute"));
			goods.Silver -= int.Parse(SkillColumn(next, "learn_require_silver"));
			Items.SendMoney(s);
			book.Learnt.Remove(now);
			book.Learnt.Add(next);
			PutUpdate(s, g, s.Character);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_SKILL_UP);
			rep.Put(new UnitID((byte)EUnitType.UNITTYPE_PLAYER, 0, s.Character.Id).ToBin());
			rep.Put(now == 0 ? next : now);
			rep.Put(next);
			s.Send(rep.GetData());
		}

		static GuildRecord Holder(Session s, uint fief)
		{
			return Of(s.Server.Store).Find(g => g.Fiefs.Contains(fief));
		}

		// A fief of guild_war_template: open to invasion while a guild holds it, else to bids.
		static void OnFiefInfo(Session s, ByteArray bin)
		{
			c2ss.ReqGuildWarFiefInfo req = new c2ss.ReqGuildWarFiefInfo(0);
			req.FromBin(bin);
			bin.Get_(out req.fief_idx);
			csv.Table fiefs = Items.Table("guild_war_template");
			for (int row = 0; s.Character != null && row < fiefs.Count; row++)
			{
				if (fiefs.Select(row, "fief_idx") != req.fief_idx.ToString())
					continue;
				sFiefShown.GetOrCreateValue(s.Character).Value = req.fief_idx;
				GuildRecord holder = Holder(s, req.fief_idx);
				if (holder == null)
				{
					SendBids(s, req.fief_idx);
					return;
				}
				ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_GUILD_WAR_FIEF_INFO);
				rep.Put(req.fief_idx);
				rep.Put((byte)(holder == MyGuild(s) ? 1 : 0));
				rep.Put(holder.Id);
				rep.Put(holder.Name, 19);
				rep.Put((byte)2);  // open to invasion
				rep.Put(0);
				rep.Put(0);
				rep.Put("", 19);
				rep.Put((byte)0);
				s.Send(rep.GetData());
				return;
			}
		}

		// The end of a fief's bidding, which the real server's war brings at the fief's time: the highest bidder
		// holds the fief, open to invasion, and the bids for it are spent. What it did, for the operator.
		public static string EndBidding(Server server, uint fief)
		{
			lock (server.Store)
			{
				List<GuildRecord> all = Of(server.Store);
				GuildRecord top = all.Where(g => g.Bids.ContainsKey(fief)).OrderByDescending(g => g.Bids[fief]).FirstOrDefault();
				if (top == null)
					return "? no bid for fief " + fief;
				all.ForEach(g => g.Bids.Remove(fief));
				top.Fiefs.Add(fief);
				return top.Name + " holds fief " + fief;
			}
		}

		// A bid of the leader or vice leader from the guild's fund, of another member from his gold, for the fief
		// the character looks at.
		static void OnBidup(Session s, ByteArray bin)
		{
			GuildRecord g = MyGuild(s);
			c2ss.ReqGuildWarBidup req = new c2ss.ReqGuildWarBidup();
			req.FromBin(bin);
			bin.Get_(out req.bidup_fund);
			StrongBox<uint> fief;
			if (g == null || req.bidup_fund == 0 || !sFiefShown.TryGetValue(s.Character, out fief))
				return;
			bool fromFund = RankOf(g, s.Character) <= 2;
			Goods goods = Items.Of(s.Character);
			if (fromFund ? g.Fund < req.bidup_fund : goods.Gold < req.bidup_fund)
				return;
			if (fromFund)
				g.Fund -= req.bidup_fund;
			else
				goods.Gold -= (int)req.bidup_fund;
			uint had;
			g.Bids.TryGetValue(fief.Value, out had);
			g.Bids[fief.Value] = had + req.bidup_fund;
			if (fromFund)
				SendFund(s, g);
			else
				Items.SendMoney(s);
			SendBids(s, fief.Value);
		}

		// An invader of another guild's fief meets its leader, its defender.
		static void OnJoinInvasion(Session s, ByteArray bin)
		{
			c2ss.ReqGuildWarJoinInvasion req = new c2ss.ReqGuildWarJoinInvasion();
			req.FromBin(bin);
			bin.Get_(out req.fief_idx);
			GuildRecord holder = Holder(s, req.fief_idx);
			GuildRecord mine = MyGuild(s);
			if (holder == null || mine == null || holder == mine)
				return;
			foreach (Character c in new[] { s.Character, holder.Leader })
			{
				ByteArray match = Wire.Header(ss2c.kMSGIDX_NOTIFY_GUILD_WAR_MATCH_RESULT);
				match.Put(c.Id);
				match.Put(c.Name, 25);
				match.Put(c.TypeId);
				match.Put(c.Vocation);
				match.Put((ushort)c.Level);
				match.Put(0);
				match.Put(0u);
				match.Put(0u);
				match.Put(0u);
				s.Send(match.GetData());
			}
			ByteArray info = Wire.Header(ss2c.kMSGIDX_NOTIFY_GUILD_WAR_BATTLE_INFO);
			info.Put(s.Character.Id);
			info.Put(0u);
			info.Put(0u);
			info.Put(kLives);
			info.Put(0u);
			info.Put(World.Attribute(s.Character, "hp"));   // his hp, full as World gives it
			s.Send(info.GetData());
		}

		// The invader's battle against the fief's defender (see Pvp.cs).
		static void OnStartInvasion(Session s, ByteArray bin)
		{
			c2ss.ReqGuildWarStartInvasionBattle req = new c2ss.ReqGuildWarStartInvasionBattle();
			req.FromBin(bin);
			bin.Get_(out req.fief_idx);
			GuildRecord holder = Holder(s, req.fief_idx);
			GuildRecord mine = MyGuild(s);
			if (holder != null && mine != null && holder != mine)
				Pvp.Begin(s, zenvodor.app.scene.InstanceRuleType.IRT_GUILD_WAR, new[] { s.Character }, new[] { holder.Leader });
		}

		// The three highest bids for the fief, then the place of the character's guild when it has bid.
		static void SendBids(Session s, uint fief)
		{
			List<GuildRecord> ranked = Of(s.Server.Store).Where(g => g.Bids.ContainsKey(fief)).OrderByDescending(g => g.Bids[fief]).ToList();
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_GUILD_WAR_BIDUP_LIST);
			rep.Put(fief);
			rep.Put((byte)1);
			rep.Put((byte)Math.Min(3, ranked.Count));
			for (int i = 0; i < ranked.Count && i < 3; i++)
				PutBid(rep, ranked[i], i + 1, fief);
			s.Send(rep.GetData());
			GuildRecord mine = MyGuild(s);
			if (!ranked.Contains(mine))
				return;
			ByteArray rank = Wire.Header(ss2c.kMSGIDX_NOTIFY_GUILD_WAR_CHAR_RANK_INFO);
			rank.Put(fief);
			PutBid(rank, mine, ranked.IndexOf(mine) + 1, fief);
			s.Send(rank.GetData());
		}

		// GuildBidupInfoForClient as the client reads it.
		static void PutBid(ByteArray bin, GuildRecord g, int rank, uint fief)
		{
			bin.Put(g.Id);
			bin.Put(g.Name, 19);
			bin.Put(g.Level);
			bin.Put((uint)rank);
			bin.Put(g.Bids[fief]);
			bin.Put(0u);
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

		// The leader holds rank 1, an applicant 5, the others the rank given them or 4 (a member).
		static byte RankOf(GuildRecord g, Character c)
		{
			byte rank;
			return c == g.Leader ? (byte)1 : g.Applicants.Contains(c) ? (byte)5 : g.Ranks.TryGetValue(c, out rank) ? rank : (byte)4;
		}

		// GuildMemberInfo as the client reads it.
		static void PutMember(ByteArray bin, GuildRecord g, Character c)
		{
			bin.Put(c.Id);
			bin.Put(c.Name, 25);
			bin.Put(c.Vocation);
			bin.Put((ushort)c.Level);
			bin.Put(RankOf(g, c));
			uint contributed;
			g.Contributed.TryGetValue(c, out contributed);
			bin.Put(contributed);
			bin.Put(contributed);
			bin.Put(0u);
		}
	}
}
