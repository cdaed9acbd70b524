// Stand-in of the game server's fixed-team family (see Server.cs): the teams of this server, their
// members and applicants, and the requests of the team windows. Not the real server's rules: a team
// is made with the name that the client sent, and an application waits until it is cancelled.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Net;
using zenvodor.protocol;

namespace GameServer
{
	public class TeamRecord
	{
		public ulong Id;
		public string Name;
		public Character Leader;
		public byte Level = 1;
		public string Notice = "";
		public ulong Created;
		public readonly List<Character> Members = new List<Character>();
		public readonly List<Character> Applicants = new List<Character>();
	}

	public static class Team
	{
		const int kPerPage = 10;   // TeamDef.MAX_TEAM_LIST_COUNT_PER_PAGE
		static readonly ConditionalWeakTable<Store, List<TeamRecord>> sTeams = new ConditionalWeakTable<Store, List<TeamRecord>>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_TEAM_LIST, OnList);
			server.On(c2ss.kMSGIDX_REQ_TEAM_CREATE, OnCreate);
			server.On(c2ss.kMSGIDX_REQ_TEAM_APPLY, OnApply);
			server.On(c2ws.kMSGIDX_REQ_TEAM_CANCEL_APPLY, OnCancelApply);
			server.On(c2ss.kMSGIDX_REQ_TEAM_MEMBER_LIST, OnMemberList);
			server.On(c2ss.kMSGIDX_REQ_CHAR_TEAM_DATA, OnCharTeamData);
			server.On(c2ws.kMSGIDX_REQ_TEAM_LEAVE, OnLeave);
		}

		// The teams of the server that holds store.
		public static List<TeamRecord> Of(Store store)
		{
			return sTeams.GetValue(store, s => new List<TeamRecord>());
		}

		public static TeamRecord Add(Store store, string name, Character leader)
		{
			List<TeamRecord> all = Of(store);
			TeamRecord t = new TeamRecord { Id = (ulong)all.Count + 1, Name = name, Leader = leader };
			t.Created = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			t.Members.Add(leader);
			all.Add(t);
			return t;
		}

		public static TeamRecord Mine(Session s)
		{
			return Of(s.Server.Store).Find(t => t.Members.Contains(s.Character));
		}

		static ByteArray Header(ushort id)
		{
			ByteArray bin = new ByteArray();
			bin.Put(new PackBaseSTC(id).ToBin());
			return bin;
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
			ByteArray rep = Header((ushort)ss2c.MessageID.ID_ss2c_RepTeamList);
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
			ByteArray info = Header(ws2c.kMSGIDX_NOTIFY_CHAR_TEAM_INFO);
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
			if (!t.Applicants.Contains(s.Character))
				t.Applicants.Add(s.Character);
			ByteArray rep = Header(ws2c.kMSGIDX_NOTIFY_APPLY_TEAM_RESULT);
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
			ByteArray rep = Header(ws2c.kMSGIDX_NOTIFY_TEAM_REMOVE_APPLY_MEMBER);
			rep.Put(t.Id);
			rep.Put(s.Character.Id);
			s.Send(rep.GetData());
		}

		static void OnMemberList(Session s, ByteArray bin)
		{
			TeamRecord t = Mine(s);
			if (t == null)
				return;
			ByteArray rep = Header((ushort)ss2c.MessageID.ID_ss2c_RepTeamMemberList);
			rep.Put((ushort)t.Members.Count);
			foreach (Character c in t.Members)
				PutMember(rep, s, c);
			s.Send(rep.GetData());
		}

		static void OnCharTeamData(Session s, ByteArray bin)
		{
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
				rep = Header(ws2c.kMSGIDX_NOTIFY_TEAM_DELETE);
				rep.Put(t.Id);
			}
			else
			{
				t.Members.Remove(gone);
				rep = Header(ws2c.kMSGIDX_NOTIFY_TEAM_REMOVE_MEMBER);
				rep.Put(gone.Id);
			}
			foreach (Character c in told)
			{
				Session other = Playing(s, c);
				if (other != null)
					other.Send(rep.GetData());
			}
		}

		// The live session that plays c, if any.
		internal static Session Playing(Session s, Character c)
		{
			Account a = s.Server.Store.Accounts.Find(x => x.Characters.Contains(c));
			Session other = a == null ? null : s.Server.Online(a);
			return other != null && other.Character == c ? other : null;
		}

		static void SendTeamData(Session s, TeamRecord t)
		{
			ByteArray data = Header((ushort)ss2c.MessageID.ID_ss2c_NotifyCharTeamData);
			PutInfo(data, t);
			PutMember(data, s, s.Character);
			s.Send(data.GetData());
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

		// TeamMemberInfoForClient as the client reads it: no honour, stars or badges yet, the first two badge slots open.
		static void PutMember(ByteArray bin, Session s, Character c)
		{
			bin.Put(c.Id);
			bin.Put(c.Name, 25);
			bin.Put(c.Vocation);
			bin.Put((ushort)c.Level);
			bin.Put(0);
			bin.Put(Playing(s, c) != null ? 1u : 0u);
			bin.Put(0u);
			bin.Put(0u);
			bin.Put(0u);
			bin.Put((byte)2);
			for (int i = 0; i < 6; i++)
				bin.Put(0u);
		}
	}
}
