// Stand-in of the game server's cross-server war family (see Server.cs): the tournament's state and each
// character's line in it, shown in its scene, matching two waiting characters into a room and its battle, bets on a camp, the
// elimination's players and bets on them, and the hall of fame's winners and their worship. The elimination is in
// its first round open to bets while the stand-in holds its activity open, and its players wait in their room. Not the real
// server's rules: the tournament is in its battle period while the stand-in holds the cross score war open
// (Activity.Start), a match pairs two camps and a character's camp is the other of its first opponent's, it has the
// challenges it bought less its matches, and the betting time, the elimination's players and the hall of fame's winners are
// an operator's.
// The stand-in serves as the cross server too: entering the hall of fame, or the tournament's field while the cross war
// runs, sends the character there, with an account and password made for it, which the login family then answers; when
// that login ends, the home login takes the character back to the map it left.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.activity;
using zenvodor.app.cross_war;
using zenvodor.app.scene;
using zenvodor.protocol;

namespace GameServer
{
	// A character's line in the tournament.
	public class CrossRecord
	{
		public byte Camp;
		public uint Score, Encourage, ChallengeTimes, BoughtTimes;
		public uint GuessSilver;  // the silver bet on a camp
		public byte GuessCamp;
	}

	public static class Cross
	{
		const uint kScene = 1008;  // CrossServerState.CrossFakeSceneID
		const uint kHallOfFame = 1009;  // CrossServerState.CrossHallOfFrame
		static readonly ConditionalWeakTable<Character, CrossRecord> sRecords = new ConditionalWeakTable<Character, CrossRecord>();
		static readonly ConditionalWeakTable<Store, List<Character>> sWaiting = new ConditionalWeakTable<Store, List<Character>>();
		static readonly ConditionalWeakTable<Store, StrongBox<uint>> sHallTime = new ConditionalWeakTable<Store, StrongBox<uint>>();
		static readonly ConditionalWeakTable<Store, List<Character>> sStrong = new ConditionalWeakTable<Store, List<Character>>();
		static readonly ConditionalWeakTable<Character, HashSet<uint>> sPicks = new ConditionalWeakTable<Character, HashSet<uint>>();
		static readonly ConditionalWeakTable<Store, List<Character>> sWinners = new ConditionalWeakTable<Store, List<Character>>();
		static readonly ConditionalWeakTable<Character, HashSet<byte>> sWorshipped = new ConditionalWeakTable<Character, HashSet<byte>>();
		static readonly ConditionalWeakTable<Character, Account> sCrossAccounts = new ConditionalWeakTable<Character, Account>();
		static readonly ConditionalWeakTable<Store, HashSet<Character>> sInRoom = new ConditionalWeakTable<Store, HashSet<Character>>();
		static readonly ConditionalWeakTable<Character, StrongBox<uint>> sHome = new ConditionalWeakTable<Character, StrongBox<uint>>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_MATCH_PLAYER, OnMatch);
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_ADD_CHALLENGE_TIMES, OnAddChallenge);
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_WORSHIP_WINNER, OnWorship);
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_GUESS_LIST, OnGuessList);
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_GUESS_WIN_CAMP, OnGuess);
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_GUESS_WIN_PLAYER, OnPick);
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_ENTER_ROOM, OnEnterRoom);
			server.On(c2ss.kMSGIDX_REQ_CROSS_WAR_LEAVE_ROOM, OnLeaveRoom);
		}

		// The players of the elimination, paired in order (the first two fight each other ...).
		public static List<Character> Strong(Store store)
		{
			return sStrong.GetValue(store, s => new List<Character>());
		}

		// The players whom a character bet will win the elimination.
		public static HashSet<uint> Picks(Character c)
		{
			return sPicks.GetValue(c, k => new HashSet<uint>());
		}

		// The seconds left to bet on a camp (0: no betting).
		public static StrongBox<uint> HallTime(Store store)
		{
			return sHallTime.GetValue(store, s => new StrongBox<uint>());
		}

		// The winners of the last tournament, by area (the first is area 1), whom the hall of fame shows.
		public static List<Character> Winners(Store store)
		{
			return sWinners.GetValue(store, s => new List<Character>());
		}

		// The areas whose winner a character worshipped.
		public static HashSet<byte> Worshipped(Character c)
		{
			return sWorshipped.GetValue(c, k => new HashSet<byte>());
		}

		public static CrossRecord Of(Character c)
		{
			return sRecords.GetValue(c, k => new CrossRecord());
		}

		// The characters waiting for a match, first come first.
		public static List<Character> Waiting(Store store)
		{
			return sWaiting.GetValue(store, s => new List<Character>());
		}

		// The elimination's players in their room, waiting for the battle.
		public static HashSet<Character> InRoom(Store store)
		{
			return sInRoom.GetValue(store, s => new HashSet<Character>());
		}

		// Whether an account is one that a character logs in to the cross server with: its password is sent as it is.
		public static bool IsCrossAccount(Account a)
		{
			Account cross;
			return a.Characters.Count == 1 && sCrossAccounts.TryGetValue(a.Characters[0], out cross) && cross == a;
		}

		// The account that a character logs in to the cross server with, made on its first move there and holding it.
		public static Account CrossAccount(Store store, Character c)
		{
			return sCrossAccounts.GetValue(c, k =>
			{
				Account a = store.AddAccount(null, "cross" + k.Id, Guid.NewGuid().ToString("N"));
				a.Characters.Add(k);
				return a;
			});
		}

		// A transfer of a home login from the map `from` to the hall of fame, or to the tournament's field while the cross
		// war runs: the character goes to the cross server, and the account and password of its second login are sent
		// instead of the scene.
		public static bool SendAway(Session s, uint from)
		{
			HashSet<ushort> open = Activity.Open(s.Server.Store);
			Account cross;
			if ((s.Character.Scene != kScene && s.Character.Scene != kHallOfFame) || (sCrossAccounts.TryGetValue(s.Character, out cross) && s.Account == cross)
				|| (s.Character.Scene == kScene && !(open.Contains((ushort)ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR) || open.Contains((ushort)ActivityType.ACTIVITY_TYPE_CROSS_4_RANK_WAR)
				|| open.Contains((ushort)ActivityType.ACTIVITY_TYPE_CROSS_1_RANK_WAR))))
				return false;
			sHome.GetValue(s.Character, k => new StrongBox<uint>()).Value = from;
			cross = CrossAccount(s.Server.Store, s.Character);
			ByteArray bin = Wire.Header(ws2c.kMSGIDX_NOTIFY_CROSS_SERVER);
			bin.Put(cross.Login, 33);
			bin.Put(cross.PasswordMD5, 33);
			s.Send(bin.GetData());
			return true;
		}

		// A cross login that ends (the client's leaving closes it): the home login, still open, takes the character back
		// to the map it left, with its details as on entering the game (the client cleared them on leaving).
		public static void SendHome(Session s)
		{
			StrongBox<uint> home;
			Session h;
			if (s.Character == null || !IsCrossAccount(s.Account) || !sHome.TryGetValue(s.Character, out home)
				|| (h = s.Server.Online(s.Character)) == null)
				return;
			s.Character.Scene = home.Value;
			World.OnEnterScene(h, null);
		}

		// Once the tournament's scene is loaded: its period (or the elimination's round), the elimination's players and
		// the character's bets on them, the time left to bet, then the character's line; once the hall of fame's is, its
		// winners.
		public static void OnSceneLoaded(Session s)
		{
			if (s.Character.Scene == kHallOfFame)
				SendWinners(s);
			if (s.Character.Scene != kScene)
				return;
			HashSet<ushort> open = Activity.Open(s.Server.Store);
			ByteArray state = Wire.Header(ss2c.kMSGIDX_NOTIFY_CROSS_WAR_STATE_CHANGE);
			if (open.Contains((ushort)ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR))
				state.Put((byte)CrossWarStatus.CROSS_SCORE_WAR_PERIOD_BATTLE);
			else if (open.Contains((ushort)ActivityType.ACTIVITY_TYPE_CROSS_4_RANK_WAR))
				state.Put(zenvodor.app.cross_war.state.PRELIMINARIES64_PK);  // the rounds to the four best, open to bets
			else if (open.Contains((ushort)ActivityType.ACTIVITY_TYPE_CROSS_1_RANK_WAR))
				state.Put(zenvodor.app.cross_war.state.FINAL_TIP);  // the final, open to bets
			else
				state.Put((byte)CrossWarStatus.CROSS_WAR_PERIOD_INVALID);
			s.Send(state.GetData());
			List<Character> strong = Strong(s.Server.Store);
			ByteArray list = Wire.Header(ss2c.kMSGIDX_NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST);
			list.Put((ushort)strong.Count);
			foreach (Character c in strong)
			{
				list.Put(c.Id);
				list.Put(c.Name, 25);
				list.Put(c.TypeId);
				list.Put(0u);
				list.Put(0u);
			}
			s.Send(list.GetData());
			SendPicks(s);
			SendHallTime(s);
			SendLine(s);
		}

		static void SendLine(Session s)
		{
			CrossRecord r = Of(s.Character);
			ByteArray info = Wire.Header(ss2c.KMSGIDX_NOTIFY_CROSS_WAR_SCORE_INFO_UPDATE);
			info.Put((byte)0);
			info.Put(r.Camp);
			info.Put(r.Score);
			info.Put(r.Encourage);
			info.Put(r.ChallengeTimes);
			info.Put(r.BoughtTimes);
			info.Put(0u);  // rank
			info.Put(r.GuessSilver);
			info.Put(r.GuessCamp);
			info.Put((byte)0);  // box_status: no prize taken
			info.Put(0u);
			info.Put(0u);
			s.Send(info.GetData());
		}

		// Challenges bought at the price that the tournament window showed: 5 gold for the first two, 10 for the next
		// two ..., bound gold first.
		static void OnAddChallenge(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			CrossRecord r = Of(s.Character);
			Goods g = Items.Of(s.Character);
			int price = (int)((r.BoughtTimes + 2) / 2 * 5);
			if (g.BindGold + g.Gold < price)
				return;
			int bound = Math.Min(price, g.BindGold);
			g.BindGold -= bound;
			g.Gold -= price - bound;
			r.BoughtTimes++;
			r.ChallengeTimes++;
			Items.SendMoney(s);
			SendLine(s);
		}

		// An operator's: the seconds left to bet on a camp, told to whoever is in the tournament's field.
		public static void SetHallTime(Server server, uint seconds)
		{
			lock (server.Store)
			{
				HallTime(server.Store).Value = seconds;
				foreach (Session s in Activity.InWorld(server))
					if (s.Character.Scene == kScene)
						SendHallTime(s);
			}
		}

		static void SendHallTime(Session s)
		{
			ByteArray hall = Wire.Header(ss2c.KMSGIDX_NOTIFY_HALL_TIME);
			hall.Put(HallTime(s.Server.Store).Value);
			s.Send(hall.GetData());
		}

		// An operator's: the players of the elimination, paired in that order (the tournament's best, on the real
		// server), and the winners of the last tournament that the hall of fame shows.
		public static void SetStrong(Server server, params Character[] players)
		{
			lock (server.Store)
			{
				Strong(server.Store).Clear();
				Strong(server.Store).AddRange(players);
			}
		}

		public static void AddWinner(Server server, Character c)
		{
			lock (server.Store)
				Winners(server.Store).Add(c);
		}

		// The tournament's players of this server (each with a line) and the score of each camp.
		static void OnGuessList(Session s, ByteArray bin)
		{
			List<Character> players = new List<Character>();
			foreach (Account a in s.Server.Store.Accounts)
			{
				CrossRecord r;
				players.AddRange(a.Characters.FindAll(c => sRecords.TryGetValue(c, out r) && !players.Contains(c)));
			}
			uint[] camps = new uint[2];
			foreach (Character c in players)
				camps[Of(c).Camp & 1] += Of(c).Score;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_CROSS_WAR_GUESS_LIST);
			rep.Put(camps[0]);
			rep.Put(camps[1]);
			rep.Put((ushort)players.Count);
			foreach (Character c in players)
			{
				rep.Put(c.Id);
				rep.Put(c.Name, 25);
				rep.Put(Of(c).Camp);
				rep.Put(Of(c).Score);
			}
			s.Send(rep.GetData());
		}

		// A bet of the silver that the client sent on a camp, while betting is open and the silver is there.
		static void OnGuess(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqCrossWarGuessWinCamp req = new c2ss.ReqCrossWarGuessWinCamp();
			req.FromBin(bin);
			bin.Get_(out req.cmap_idx);
			bin.Get_(out req.silver);
			Goods g = Items.Of(s.Character);
			CrossRecord r = Of(s.Character);
			if (HallTime(s.Server.Store).Value == 0 || r.GuessSilver != 0 || g.Silver < req.silver)
				return;
			g.Silver -= (int)req.silver;
			r.GuessSilver = req.silver;
			r.GuessCamp = req.cmap_idx;
			Items.SendMoney(s);
			SendLine(s);
		}

		static void SendWinners(Session s)
		{
			List<Character> winners = Winners(s.Server.Store);
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CROSS_WAR_AREA_WINNER_LIST);
			bin.Put(0u);
			bin.Put((ushort)winners.Count);
			for (int i = 0; i < winners.Count; i++)
			{
				bin.Put(winners[i].Id);
				bin.Put(winners[i].Name, 25);
				bin.Put(winners[i].Vocation);
				bin.Put(winners[i].TypeId);
				bin.Put(0u);
				bin.Put(0u);
				bin.Put((byte)(i + 1));
			}
			s.Send(bin.GetData());
		}

		static void OnWorship(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqCrossWarWorshipWinner req = new c2ss.ReqCrossWarWorshipWinner();
			req.FromBin(bin);
			bin.Get_(out req.area_idx);
			if (req.area_idx >= 1 && req.area_idx <= Winners(s.Server.Store).Count)
				Worshipped(s.Character).Add(req.area_idx);
		}

		static void SendPicks(Session s)
		{
			HashSet<uint> picks = Picks(s.Character);
			ByteArray bin = Wire.Header(ss2c.KMSGIDX_NOTIFY_CROSS_WAR_GUESS_INFOS);
			bin.Put((byte)picks.Count);
			foreach (uint id in picks)
				bin.Put(id);
			s.Send(bin.GetData());
		}

		// A bet on a player of the elimination.
		static void OnPick(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqCrossWarGuessWinPlayer req = new c2ss.ReqCrossWarGuessWinPlayer();
			req.FromBin(bin);
			bin.Get_(out req.guess_win_id);
			if (!Strong(s.Server.Store).Exists(c => c.Id == req.guess_win_id))
				return;
			Picks(s.Character).Add(req.guess_win_id);
			SendPicks(s);
		}

		static void SendRoom(Session s, CrossWarRoomStatus status)
		{
			ByteArray bin = Wire.Header(ss2c.KMSGIDX_UPDATE_ROOM_STATUS);
			bin.Put((byte)status);
			s.Send(bin.GetData());
		}

		// A player of the elimination enters its room and waits there for the battle, told the time left of the round
		// (the hall time, as the elimination's list counts it).
		static void OnEnterRoom(Session s, ByteArray bin)
		{
			if (s.Character == null || !Strong(s.Server.Store).Contains(s.Character))
				return;
			InRoom(s.Server.Store).Add(s.Character);
			SendRoom(s, CrossWarRoomStatus.CROSS_WAR_RANK_ROOM_STAT_WAIT_BATTLE);
			ByteArray time = Wire.Header(ss2c.KMSGIDX_NOTIFY_ROOM_TIME);
			time.Put(HallTime(s.Server.Store).Value);
			s.Send(time.GetData());
		}

		static void OnLeaveRoom(Session s, ByteArray bin)
		{
			if (s.Character != null && InRoom(s.Server.Store).Remove(s.Character))
				SendRoom(s, CrossWarRoomStatus.CROSS_WAR_RANK_ROOM_STAT_NOT_BEGIN);
		}

		// 1 makes a match with the first character waiting of the other camp (one that had no match yet fits either), or
		// waits; 0 stops waiting. A match takes a challenge of each player, and sends each of them that is online (on the
		// cross server, once it went there) its line, then the room, both players.
		static void OnMatch(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqCrossWarMatchPlayer req = new c2ss.ReqCrossWarMatchPlayer();
			req.FromBin(bin);
			bin.Get_(out req.match_flag);
			List<Character> waiting = Waiting(s.Server.Store);
			waiting.Remove(s.Character);
			if (req.match_flag == 0)
				return;
			CrossRecord me = Of(s.Character);
			Character other = waiting.Find(c => me.ChallengeTimes == me.BoughtTimes || Of(c).ChallengeTimes == Of(c).BoughtTimes || Of(c).Camp != me.Camp);
			if (other == null)
			{
				waiting.Add(s.Character);
				return;
			}
			waiting.Remove(other);
			// at its first match a player takes the camp other than its opponent's (of two new ones, the one who came 1)
			if (me.ChallengeTimes-- == me.BoughtTimes)
				me.Camp = (byte)(1 - Of(other).Camp);
			if (Of(other).ChallengeTimes-- == Of(other).BoughtTimes)
				Of(other).Camp = (byte)(1 - me.Camp);
			Session o = Playing(s, other);
			SendLine(s);
			if (o != null)
				SendLine(o);
			ByteArray room = Wire.Header(ss2c.KMSGIDX_NOTIFY_CROSS_WAR_ROOM_PLAYER_LIST);
			room.Put((ushort)2);
			foreach (Character c in new[] { other, s.Character })
			{
				room.Put(c.Id);
				room.Put(c.Name, 25);
				room.Put(c.Vocation);
				room.Put(c.TypeId);
				room.Put(0u);
				room.Put(0u);
				room.Put((byte)0);
				room.Put(Of(c).Camp);
				room.Put(Of(c).Encourage);
				room.Put((int)Of(c).Score);
				room.Put((ushort)c.Level);
			}
			s.Send(room.GetData());
			if (o != null)
				o.Send(room.GetData());
			Pvp.Begin(s, InstanceRuleType.IRT_CROSS_SYSTEM_WAR, new[] { other }, new[] { s.Character });
		}

		// The live session that plays c: its login to the cross server while that is open, else its home login.
		public static Session Playing(Session s, Character c)
		{
			Account cross;
			return (sCrossAccounts.TryGetValue(c, out cross) ? s.Server.Online(cross) : null) ?? s.Server.Online(c);
		}
	}
}
