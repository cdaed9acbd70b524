// Stand-in of the game server's fixed-team family (see Server.cs): the teams of this server, their
// members and applicants, and the requests of the team windows. Not the real server's rules: a team
// is made with the name that the client sent, and an application waits until it is cancelled or the
// leader answers it; a team takes three members, as UITeamInfoWindow counts.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Net;
using zenvodor.app.mail;
using zenvodor.protocol;

namespace GameServer
{
	public class TeamRecord : GroupRecord
	{
		// the rank battle's tries left and tries still to buy (ten, as UITeamChallengeWindow's price reckons)
		public byte ChallengeTimes = 5, BuyTimes = 10;
		public readonly Dictionary<Character, uint[]> Badges = new Dictionary<Character, uint[]>();   // each member's six badge slots
		public readonly Dictionary<Character, uint> Stars = new Dictionary<Character, uint>();        // each member's lit star level

		public uint[] BadgesOf(Character c)
		{
			uint[] b;
			if (!Badges.TryGetValue(c, out b))
				Badges[c] = b = new uint[6];
			return b;
		}
	}

	public static class Team
	{
		const int kPerPage = 10;   // TeamDef.MAX_TEAM_LIST_COUNT_PER_PAGE
		static readonly ConditionalWeakTable<Store, List<TeamRecord>> sTeams = new ConditionalWeakTable<Store, List<TeamRecord>>();
		static readonly ConditionalWeakTable<Character, StrongBox<int>> sStarStones = new ConditionalWeakTable<Character, StrongBox<int>>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_TEAM_LIST, OnList);
			server.On(c2ss.kMSGIDX_REQ_TEAM_CREATE, OnCreate);
			server.On(c2ss.kMSGIDX_REQ_TEAM_APPLY, OnApply);
			server.On(c2ws.kMSGIDX_REQ_TEAM_CANCEL_APPLY, OnCancelApply);
			server.On(c2ss.kMSGIDX_REQ_TEAM_APPLY_MEMBER_LIST, OnApplyList);
			server.On(c2ws.kMSGIDX_REQ_TEAM_HANDLE_APPLY, OnHandleApply);
			server.On(c2ws.kMSGIDX_REQ_TEAM_UPDATE_NOTICE, OnNotice);
			server.On(c2ss.kMSGIDX_REQ_TEAM_MEMBER_LIST, OnMemberList);
			server.On(c2ss.kMSGIDX_REQ_CHAR_TEAM_DATA, OnCharTeamData);
			server.On(c2ws.kMSGIDX_REQ_TEAM_LEAVE, OnLeave);
			server.On(c2ss.kMSGIDX_REQ_TEAM_CHALLENGE_BATTLE, OnChallenge);
			server.On(c2ss.kMSGIDX_REQ_BUY_TEAM_CHALLENGE_TIME, OnBuyChallenge);
			server.On(c2ss.kMSGIDX_REQ_TEAM_SEQUENCE_BATTLE, OnSequenceBattle);
			server.On(c2ss.kMSGIDX_REQ_TEAM_BADGE_LEVELUP, OnBadgeLevelup);
			server.On(c2ss.kMSGIDX_REQ_TEAM_STAR_LEVELUP, OnStarLevelup);
		}

		// The teams of the server that holds store.
		public static List<TeamRecord> Of(Store store)
		{
			return sTeams.GetValue(store, s => new List<TeamRecord>());
		}

		public static TeamRecord Add(Store store, string name, Character leader)
		{
			return GroupRecord.Found(Of(store), name, leader);
		}

		public static TeamRecord Mine(Session s)
		{
			return Of(s.Server.Store).Find(t => t.Members.Contains(s.Character));
		}

		// One page of the teams, ranked in the order they were made, each marked when the character has applied.
		static void OnList(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqTeamList req = new c2ss.ReqTeamList();
			req.FromBin(bin);
			bin.Get_(out req.page_index);
			List<TeamRecord> all = Of(s.Server.Store);
			int first = (int)Math.Min((long)req.page_index * kPerPage, all.Count);
			List<TeamRecord> page = all.GetRange(first, Math.Min(kPerPage, all.Count - first));
			ByteArray rep = Wire.Header((ushort)ss2c.MessageID.ID_ss2c_RepTeamList);
			rep.Put((ushort)page.Count);
			foreach (TeamRecord t in page)
			{
				rep.Put(t.Id);
				rep.Put(t.Name, 19);
				rep.Put(t.Leader.Id);
				rep.Put(t.Leader.Name, 25);
				rep.Put(t.Level);
				rep.Put((ushort)t.Members.Count);
				rep.Put((uint)(all.IndexOf(t) + 1));
				rep.Put(t.Created);
				rep.Put((byte)(t.Applicants.Contains(s.Character) ? 1 : 0));
			}
			s.Send(rep.GetData());
		}

		// A new team with the character as its leader, under the name the client sent.
		static void OnCreate(Session s, ByteArray bin)
		{
			if (s.Character == null || Mine(s) != null)
				return;
			c2ss.ReqTeamCreate req = new c2ss.ReqTeamCreate();
			req.FromBin(bin);
			TeamRecord t = Add(s.Server.Store, Encoding.UTF8.GetString(bin.GetByteArray_(19)).TrimEnd('\0'), s.Character);
			foreach (TeamRecord other in Of(s.Server.Store))
				other.Applicants.Remove(s.Character);
			ByteArray info = Wire.Header(ws2c.kMSGIDX_NOTIFY_CHAR_TEAM_INFO);
			PutInfo(info, t);
			s.Send(info.GetData());
			SendTeamData(s, t);
		}

		static void OnApply(Session s, ByteArray bin)
		{
			c2ss.ReqTeamApply req = new c2ss.ReqTeamApply();
			req.FromBin(bin);
			bin.Get_(out req.team_idx);
			TeamRecord t = Of(s.Server.Store).Find(x => x.Id == req.team_idx);
			if (s.Character == null || t == null || Mine(s) != null)
				return;
			// a new application reaches the leader as a notice, whose Go opens the applicants (UINoticeSystemWindow)
			if (!t.Applicants.Contains(s.Character))
			{
				t.Applicants.Add(s.Character);
				Social.SendMail(s.Server, t.Leader, t.Name, s.Character.Name, 0, 0, (byte)EMailContentType.EMAIL_CONTENT_TYPE_TEAM_INSTANCE_RESULT);
			}
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_APPLY_TEAM_RESULT);
			rep.Put(t.Id);
			s.Send(rep.GetData());
		}

		static void OnCancelApply(Session s, ByteArray bin)
		{
			c2ws.ReqTeamCancelApply req = new c2ws.ReqTeamCancelApply();
			req.FromBin(bin);
			bin.Get_(out req.team_idx);
			TeamRecord t = Of(s.Server.Store).Find(x => x.Id == req.team_idx);
			if (s.Character == null || t == null || !t.Applicants.Remove(s.Character))
				return;
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_TEAM_REMOVE_APPLY_MEMBER);
			rep.Put(t.Id);
			rep.Put(s.Character.Id);
			s.Send(rep.GetData());
		}

		// The applicants of the character's team (MemberBaseInfo each).
		static void OnApplyList(Session s, ByteArray bin)
		{
			SendList(s, (ushort)ss2c.MessageID.ID_ss2c_RepTeamApplyMemberList, false);
		}

		// The leader agrees to an application (while a place is free) or refuses it: the application is
		// gone for the leader and the applicant; one agreed to is a member, its team data sent to it and
		// its line to the leader, and its other applications are dropped.
		static void OnHandleApply(Session s, ByteArray bin)
		{
			c2ws.ReqTeamHandleApply req = new c2ws.ReqTeamHandleApply();
			req.FromBin(bin);
			bin.Get_(out req.char_idx);
			bin.Get_(out req.handle_type);
			TeamRecord t = Mine(s);
			Character c = t == null || t.Leader != s.Character ? null : t.Applicants.Find(x => x.Id == req.char_idx);
			bool agree = req.handle_type == (byte)zenvodor.data.TeamHandleType.THT_agree;
			if (c == null || (agree && t.Members.Count >= 3))
				return;
			t.Applicants.Remove(c);
			ByteArray gone = Wire.Header(ws2c.kMSGIDX_NOTIFY_TEAM_REMOVE_APPLY_MEMBER);
			gone.Put(t.Id);
			gone.Put(c.Id);
			Tell(s, new[] { s.Character, c }, gone);
			if (!agree)
				return;
			t.Members.Add(c);
			foreach (TeamRecord x in Of(s.Server.Store))
				x.Applicants.Remove(c);
			Session other = Playing(s, c);
			if (other != null)
				SendTeamData(other, t);
			ByteArray member = Wire.Header(ws2c.kMSGIDX_NOTIFY_TEAM_UPDATE_MEMBER);
			PutMember(member, s, t, c);
			s.Send(member.GetData());
		}

		// The team's notice, as the client sent it, to every member online.
		static void OnNotice(Session s, ByteArray bin)
		{
			TeamRecord t = Mine(s);
			if (t == null)
				return;
			new PackBaseCTS().FromBin(bin);
			ushort size;
			bin.Get_(out size);
			t.Notice = bin.GetStringData(size);
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_TEAM_NOTICE_UPDATED);
			byte[] text = Encoding.UTF8.GetBytes(t.Notice);
			rep.Put((ushort)text.Length);
			rep.Put(text);
			Tell(s, t.Members, rep);
		}

		static void OnMemberList(Session s, ByteArray bin)
		{
			SendList(s, (ushort)ss2c.MessageID.ID_ss2c_RepTeamMemberList, true);
		}

		// The members (TeamMemberInfoForClient each) or the applicants of the character's team.
		static void SendList(Session s, ushort id, bool members)
		{
			TeamRecord t = Mine(s);
			if (t == null)
				return;
			List<Character> list = members ? t.Members : t.Applicants;
			ByteArray rep = Wire.Header(id);
			rep.Put((ushort)list.Count);
			foreach (Character c in list)
			{
				if (members)
					PutMember(rep, s, t, c);
				else
					PutBase(rep, c);
			}
			s.Send(rep.GetData());
		}

		static void OnCharTeamData(Session s, ByteArray bin)
		{
			OnEnterScene(s);
		}

		// The character's star stones (a team's currency), held here.
		public static StrongBox<int> StarStonesOf(Character c)
		{
			return sStarStones.GetValue(c, x => new StrongBox<int>());
		}

		// The character's star stones, loot boxes and team, if any, once it is in the world.
		public static void OnEnterScene(Session s)
		{
			SendStarStones(s);
			Arena.SendBoxes(s);
			TeamRecord t = Mine(s);
			if (t != null)
				SendTeamData(s, t);
		}

		// A member leaves (or the leader removes one); when the leader leaves, the team is disbanded.
		static void OnLeave(Session s, ByteArray bin)
		{
			c2ws.ReqTeamLeave req = new c2ws.ReqTeamLeave();
			req.FromBin(bin);
			bin.Get_(out req.char_idx);
			TeamRecord t = Mine(s);
			if (t == null)
				return;
			Character gone = t.Members.Find(c => c.Id == req.char_idx);
			if (gone == null || (gone != s.Character && t.Leader != s.Character))
				return;
			// every member online, the one who leaves too, hears of it
			List<Character> told = new List<Character>(t.Members);
			ByteArray rep;
			if (gone == t.Leader)
			{
				Of(s.Server.Store).Remove(t);
				rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_TEAM_DELETE);
				rep.Put(t.Id);
			}
			else
			{
				t.Members.Remove(gone);
				rep = Wire.Header(ws2c.kMSGIDX_NOTIFY_TEAM_REMOVE_MEMBER);
				rep.Put(gone.Id);
			}
			Tell(s, told, rep);
		}

		// The live session that plays c, if any.
		internal static Session Playing(Session s, Character c)
		{
			return s.Server.Online(c);
		}

		// A message to each of them that is online.
		internal static void Tell(Session s, IEnumerable<Character> who, ByteArray rep)
		{
			foreach (Character c in who)
			{
				Session other = c == null ? null : Playing(s, c);
				if (other != null)
					other.Send(rep.GetData());
			}
		}

		static void SendTeamData(Session s, TeamRecord t)
		{
			ByteArray data = Wire.Header((ushort)ss2c.MessageID.ID_ss2c_NotifyCharTeamData);
			PutInfo(data, t);
			PutMember(data, s, t, s.Character);
			s.Send(data.GetData());
			SendChallengeTimes(s, t);
		}

		static void SendChallengeTimes(Session s, TeamRecord t)
		{
			ByteArray rep = Wire.Header((ushort)ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeTime);
			rep.Put(t.ChallengeTimes);
			rep.Put(t.BuyTimes);
			s.Send(rep.GetData());
		}

		// A try of the rank battle matches the first other team of the server (its first three members),
		// and the first three of each team go into its battle (see Pvp.cs).
		static void OnChallenge(Session s, ByteArray bin)
		{
			TeamRecord t = Mine(s);
			List<TeamRecord> all = Of(s.Server.Store);
			TeamRecord enemy = all.Find(x => x != t);
			if (t == null || t.ChallengeTimes == 0 || enemy == null)
				return;
			t.ChallengeTimes--;
			SendChallengeTimes(s, t);
			ByteArray rep = Wire.Header((ushort)ss2c.MessageID.ID_ss2c_RepTeamChallengeMatchResult);
			rep.Put(enemy.Id);
			rep.Put(enemy.Name, 19);
			rep.Put((byte)(all.IndexOf(enemy) + 1));
			List<Character> three = enemy.Members.GetRange(0, Math.Min(3, enemy.Members.Count));
			rep.Put((ushort)three.Count);
			foreach (Character c in three)
			{
				rep.Put(c.Id);
				rep.Put(c.Name, 25);
				rep.Put(c.Vocation);
				rep.Put((ushort)c.Level);
				rep.Put(0);
			}
			s.Send(rep.GetData());
			Pvp.Begin(s, zenvodor.app.scene.InstanceRuleType.IRT_TEAM_CHALLENGE, t.Members.GetRange(0, Math.Min(3, t.Members.Count)), three);
		}

		// A member goes into the team instance asked for.
		static void OnSequenceBattle(Session s, ByteArray bin)
		{
			c2ss.ReqTeamSequenceBattle req = new c2ss.ReqTeamSequenceBattle();
			req.FromBin(bin);
			bin.Get_(out req.instance_type_idx);
			if (Mine(s) != null && req.instance_type_idx >= Instance.kFirstInstance)
				Enter(s, req.instance_type_idx);
		}

		// The character of s is taken into an instance, as a transfer does; the instance's exit leads back.
		internal static void Enter(Session s, uint instance)
		{
			Instance.HookOf(s.Character).City = s.Character.Scene;
			c2ss.ReqTransfer transfer = new c2ss.ReqTransfer();
			transfer.dst_scene_type_idx = instance;
			s.Server.Dispatch(s, transfer.ToBin());
		}

		// A badge of the bag (item_template main type 8) is worn in a free slot of the first two: it leaves the bag.
		internal static void Wear(Session s, ushort src, ushort slot)
		{
			TeamRecord t = Mine(s);
			Item it = src < Items.Of(s.Character).Bag.Length ? Items.Of(s.Character).Bag[src] : null;
			if (t == null || it == null || slot >= 2 || t.BadgesOf(s.Character)[slot] != 0 || Items.Table("item_template").Select(it.Type.ToString(), "main_type") != "8")
				return;
			t.BadgesOf(s.Character)[slot] = it.Type;
			Items.Take(s, src, 1);
			SendBadge(s, (byte)slot, it.Type);
		}

		static void SendBadge(Session s, byte slot, uint badge)
		{
			ByteArray rep = Wire.Header((ushort)ss2c.MessageID.ID_ss2c_NotifyCharBadgeInfo);
			rep.Put(slot);
			rep.Put(badge);
			s.Send(rep.GetData());
		}

		// An operator's: the team's level (its members online are told). The stand-in levels no team itself.
		public static TeamRecord SetLevel(Server server, string name, byte level)
		{
			lock (server.Store)
			{
				TeamRecord t = Of(server.Store).Find(x => x.Name == name);
				if (t != null)
				{
					t.Level = level;
					foreach (Character c in t.Members)
						if (server.Online(c) != null)
							SendTeamData(server.Online(c), t);
				}
				return t;
			}
		}

		// An operator's: the character's star stones (told while it plays). Battles' boxes here hold none.
		public static void SetStarStones(Server server, Character c, int stones)
		{
			lock (server.Store)
			{
				StarStonesOf(c).Value = stones;
				if (server.Online(c) != null)
					SendStarStones(server.Online(c));
			}
		}

		// A worn badge becomes the badge of item_compound_template.csv made from it (its item_idx_2);
		// this stand-in takes none of the other materials.
		static void OnBadgeLevelup(Session s, ByteArray bin)
		{
			c2ss.ReqTeamBadgeLevelup req = new c2ss.ReqTeamBadgeLevelup();
			req.FromBin(bin);
			bin.Get_(out req.slot_index);
			bin.Get_(out req.dst_badge_idx);
			TeamRecord t = Mine(s);
			uint[] badges = t == null ? null : t.BadgesOf(s.Character);
			if (badges == null || req.slot_index >= 2 || badges[req.slot_index] == 0
				|| Items.Table("item_compound_template").Select(req.dst_badge_idx.ToString(), "item_idx_2") != badges[req.slot_index].ToString())
				return;
			badges[req.slot_index] = req.dst_badge_idx;
			SendBadge(s, req.slot_index, req.dst_badge_idx);
		}

		// The next star is lit for the stones that team_star_template.csv asks of it; this stand-in
		// draws no chance of failing.
		static void OnStarLevelup(Session s, ByteArray bin)
		{
			TeamRecord t = Mine(s);
			uint star = 0;
			string next = t == null ? null : Items.Table("team_star_template").Select((t.Stars.TryGetValue(s.Character, out star) ? star + 1 : 1).ToString(), "require_star_stone");
			StrongBox<int> stones = StarStonesOf(s.Character);
			if (string.IsNullOrEmpty(next) || stones.Value < int.Parse(next))
				return;
			stones.Value -= int.Parse(next);
			t.Stars[s.Character] = ++star;
			SendStarStones(s);
			ByteArray rep = Wire.Header((ushort)ss2c.MessageID.ID_ss2c_NotifyTeamUpdateMemberInfo);
			rep.Put(s.Character.Id);
			rep.Put(0u);
			rep.Put(star);
			rep.Put(0u);
			s.Send(rep.GetData());
		}

		// NotifyCharModification of the star stones: one change, as its type, its size and its value.
		internal static void SendStarStones(Session s)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CHAR_MODIFICATION);
			bin.Put((ushort)30);
			bin.Put(new zenvodor.app.unit.UnitID((byte)zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER, 0, s.Character.Id).ToBin());
			bin.Put((ushort)1);
			bin.Put((ushort)zenvodor.app.unit.UnitModType.UMT_star_stone);
			bin.Put((byte)4);
			bin.Put(StarStonesOf(s.Character).Value);
			s.Send(bin.GetData());
		}

		// A bought try at the price the window showed, bound gold first.
		static void OnBuyChallenge(Session s, ByteArray bin)
		{
			TeamRecord t = Mine(s);
			if (t == null || t.BuyTimes == 0)
				return;
			Goods g = Items.Of(s.Character);
			int price = (10 - t.BuyTimes + 1) * 20;
			if (g.BindGold + g.Gold < price)
				return;
			int bound = Math.Min(price, g.BindGold);
			g.BindGold -= bound;
			g.Gold -= price - bound;
			t.BuyTimes--;
			t.ChallengeTimes++;
			Items.SendMoney(s);
			SendChallengeTimes(s, t);
		}

		// TeamInformation as the client reads it.
		static void PutInfo(ByteArray bin, TeamRecord t)
		{
			bin.Put(t.Id);
			bin.Put(t.Name, 19);
			bin.Put(t.Leader.Id);
			bin.Put(t.Level);
			bin.Put(0u);
			bin.Put(t.Notice, 61);
		}

		// MemberBaseInfo: id, name, class, level and no power.
		static void PutBase(ByteArray bin, Character c)
		{
			bin.Put(c.Id);
			bin.Put(c.Name, 25);
			bin.Put(c.Vocation);
			bin.Put((ushort)c.Level);
			bin.Put(0);
		}

		// TeamMemberInfoForClient as the client reads it: no honour yet, the first two badge slots open.
		static void PutMember(ByteArray bin, Session s, TeamRecord t, Character c)
		{
			PutBase(bin, c);
			bin.Put(Playing(s, c) != null ? 1u : 0u);
			bin.Put(0u);
			bin.Put(t.Stars.ContainsKey(c) ? t.Stars[c] : 0u);
			bin.Put(0u);
			bin.Put((byte)2);
			foreach (uint b in t.BadgesOf(c))
				bin.Put(b);
		}
	}
}
