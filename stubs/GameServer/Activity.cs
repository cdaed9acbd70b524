// Stand-in of the game server's activity family (see Server.cs): which activities are running, joining one
// (the client is taken to the scene that its code expects), the camp war's requests, the monster invasion's
// invaders and battles, and drinks of stamina. Not the real server's rules: an activity runs while the
// stand-in holds it open (an operator's Start), any activity with a scene is joined, a camp war camp is given by the
// order of joining, invaders come as an operator places them (AddInvader), and an invader fought leaves the scene.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.activity;
using zenvodor.protocol;

namespace GameServer
{
	// A character's place in the camp war.
	public class CampWarRecord
	{
		public byte Camp;           // CampType
		public byte Combat = 1;     // 1 while in combat, as the client starts
		public uint Hp = 100, HpMax = 100;
		public byte Cures;          // the cures taken
	}

	// An invading monster of the monster invasion's scene, at a point of it (in the server's units).
	public class Invader
	{
		public uint Obj, Type;
		public int X, Y;
	}

	public static class Activity
	{
		static readonly ConditionalWeakTable<Store, HashSet<ushort>> sOpen = new ConditionalWeakTable<Store, HashSet<ushort>>();
		static readonly ConditionalWeakTable<Store, List<Invader>> sInvaders = new ConditionalWeakTable<Store, List<Invader>>();
		static readonly ConditionalWeakTable<Character, StrongBox<uint>> sBattles = new ConditionalWeakTable<Character, StrongBox<uint>>();
		static readonly ConditionalWeakTable<Store, Dictionary<Character, CampWarRecord>> sCamps = new ConditionalWeakTable<Store, Dictionary<Character, CampWarRecord>>();
		// the scene of each activity that the client enters by joining (Game.cs CampWarMapIDx and
		// GuildWarMpaIDx, GameDefs SceneUID_Defend)
		static readonly Dictionary<ushort, uint> sScenes = new Dictionary<ushort, uint> {
			{ (ushort)ActivityType.ACTIVITY_TYPE_MONSTER_INVASION, 1005 },
			{ (ushort)ActivityType.ACTIVITY_TYPE_CAMP_WAR, 1006 },
			{ (ushort)ActivityType.ACTIVITY_TYPE_GUILD_WAR, 1007 },
		};
		static readonly uint[] sCureCost = { 200, 500, 800 };  // CampWarManager.CureCost

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_JOIN_ACTIVITY, OnJoin);
			server.On(c2ss.kMSGIDX_REQ_CAMP_WAR_JOIN_OR_LEAVE_COMBAT, OnCombat);
			server.On(c2ss.kMSGIDX_REQ_CAMP_WAR_CURE_BLOOD, OnCure);
			server.On(c2ss.kMSGIDX_REQ_MONSTER_INVASION_BATTLE, OnInvaderBattle);
		}

		public static List<Invader> Invaders(Store store)
		{
			return sInvaders.GetValue(store, s => new List<Invader>());
		}

		// The invasion battles that a character fought.
		public static StrongBox<uint> Battles(Character c)
		{
			return sBattles.GetValue(c, k => new StrongBox<uint>());
		}

		// The activity types that run now on the server that holds store.
		public static HashSet<ushort> Open(Store store)
		{
			return sOpen.GetValue(store, s => new HashSet<ushort>());
		}

		public static Dictionary<Character, CampWarRecord> Camps(Store store)
		{
			return sCamps.GetValue(store, s => new Dictionary<Character, CampWarRecord>());
		}

		// Once in the world: each activity held open is running (the client takes one it has not heard of as closed).
		public static void OnEnterScene(Session s)
		{
			foreach (ushort type in Open(s.Server.Store))
				SendStart(s, type);
		}

		static void SendStart(Session s, ushort type)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_ACTIVITY_STAT);
			bin.Put(type);
			bin.Put((ushort)ActivityStat.ACTIVITY_STAT_START);
			bin.Put((ushort)0);
			s.Send(bin.GetData());
		}

		// An operator's: the activity of that type (ActivityType) runs from now on, and each player in the world hears of
		// it. The stand-in keeps no calendar of its own.
		public static void Start(Server server, ushort type)
		{
			lock (server.Store)
			{
				Open(server.Store).Add(type);
				foreach (Session s in InWorld(server))
					SendStart(s, type);
			}
		}

		// The sessions that play a character now (a home and a cross login each).
		internal static List<Session> InWorld(Server server)
		{
			List<Session> all = new List<Session>();
			foreach (Account a in server.Store.Accounts)
			{
				Session s = server.Online(a);
				if (s != null && s.Character != null)
					all.Add(s);
			}
			return all;
		}

		// An operator's: an invader of that monster type at a point of the invasion's scene (in the server's units);
		// whoever stands there sees it come. The stand-in sends none of its own.
		public static Invader AddInvader(Server server, uint type, int x, int y)
		{
			lock (server.Store)
			{
				List<Invader> all = Invaders(server.Store);
				Invader i = new Invader { Obj = all.Count == 0 ? 1 : all[all.Count - 1].Obj + 1, Type = type, X = x, Y = y };
				all.Add(i);
				foreach (Session s in InWorld(server))
					if (s.Character.Scene == sScenes[(ushort)ActivityType.ACTIVITY_TYPE_MONSTER_INVASION])
						SendInvaders(s, new List<Invader> { i });
				return i;
			}
		}

		// An operator's: the character's hp in the camp war, as its battles (which the stand-in does not fight) leave it.
		public static void SetCampHp(Server server, Character c, uint hp)
		{
			lock (server.Store)
			{
				CampWarRecord me;
				if (!Camps(server.Store).TryGetValue(c, out me))
					return;
				me.Hp = hp;
				if (server.Online(c) != null)
					SendInfo(server.Online(c), me);
			}
		}

		// Joining an activity takes the character to its scene, as a transfer there does; the camp war
		// also gives a camp and the camp's lists. A drink of stamina gives it.
		static void OnJoin(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqJoinActivity req = new c2ss.ReqJoinActivity();
			req.FromBin(bin);
			bin.Get_(out req.activity_type);
			if (req.activity_type == (ushort)ActivityType.ACTIVITY_TYPE_DRINK_VP_FIRST || req.activity_type == (ushort)ActivityType.ACTIVITY_TYPE_DRINK_VP_SECOND)
			{
				// a drink of stamina while it is open: the 60 that the reward window tells of
				if (Open(s.Server.Store).Contains(req.activity_type))
				{
					Items.Of(s.Character).Vp += 60;
					Items.SendMoney(s);
				}
				return;
			}
			uint scene;
			if (!sScenes.TryGetValue(req.activity_type, out scene))
				return;
			c2ss.ReqTransfer transfer = new c2ss.ReqTransfer();
			transfer.dst_scene_type_idx = scene;
			s.Server.Dispatch(s, transfer.ToBin());
			if (req.activity_type == (ushort)ActivityType.ACTIVITY_TYPE_CAMP_WAR)
				JoinCampWar(s);
		}

		// Once a scene is loaded: the tournament's (see Cross), or the monster invasion's: the battles fought, then every
		// invader of the scene.
		public static void OnSceneLoaded(Session s)
		{
			Cross.OnSceneLoaded(s);
			if (s.Character.Scene != sScenes[(ushort)ActivityType.ACTIVITY_TYPE_MONSTER_INVASION])
				return;
			SendBattles(s);
			SendInvaders(s, Invaders(s.Server.Store));
		}

		static void SendInvaders(Session s, List<Invader> all)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_MONSTER_INVASION_ADD);
			bin.Put((ushort)all.Count);
			foreach (Invader i in all)
			{
				bin.Put(i.Type);
				bin.Put(i.Obj);
				bin.Put(i.X);
				bin.Put(i.Y);
			}
			s.Send(bin.GetData());
		}

		static void SendBattles(Session s)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_MONSTER_INVASION_TIMES);
			bin.Put(Battles(s.Character).Value);
			s.Send(bin.GetData());
		}

		// A battle with an invader: it leaves the scene, and the battle counts.
		static void OnInvaderBattle(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqMonsterInvasionBattle req = new c2ss.ReqMonsterInvasionBattle();
			req.FromBin(bin);
			bin.Get_(out req.obj_idx);
			if (Invaders(s.Server.Store).RemoveAll(i => i.Obj == req.obj_idx) == 0)
				return;
			Battles(s.Character).Value++;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_MONSTER_INVASION_REMOVE);
			rep.Put(req.obj_idx);
			s.Send(rep.GetData());
			SendBattles(s);
		}

		static void JoinCampWar(Session s)
		{
			Dictionary<Character, CampWarRecord> camps = Camps(s.Server.Store);
			CampWarRecord me;
			if (!camps.TryGetValue(s.Character, out me))
				camps[s.Character] = me = new CampWarRecord { Camp = (byte)(camps.Count % 2 == 0 ? CampType.CAMP_TYPE_ATTACKER : CampType.CAMP_TYPE_DEFENSER) };
			SendInfo(s, me);
			ByteArray list = Wire.Header(ss2c.kMSGIDX_NOTIFY_CAMP_WAR_PLAYER_JOIN_CAMP);
			list.Put((ushort)camps.Count);
			foreach (KeyValuePair<Character, CampWarRecord> c in camps)
			{
				list.Put(c.Key.Id);
				list.Put(c.Key.Name, 25);
				list.Put(c.Value.Camp);
			}
			s.Send(list.GetData());
			ByteArray state = Wire.Header(ss2c.kMSGIDX_NOTIFY_CAMP_WAR_STATE);
			// CampWarState: before the battle (the stand-in fights none) for its time, 300 s, or stopped
			bool open = Open(s.Server.Store).Contains((ushort)ActivityType.ACTIVITY_TYPE_CAMP_WAR);
			state.Put((byte)(open ? 0 : 2));
			state.Put(open ? 300u : 0u);
			s.Send(state.GetData());
		}

		// NotifyCampWarInfo: the character's own line, in CampWarPlayerActivityInfo's order.
		static void SendInfo(Session s, CampWarRecord me)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CAMP_WAR_INFO);
			bin.Put(s.Character.Id);
			bin.Put(s.Character.Name, 25);
			bin.Put((ushort)s.Character.Level);
			bin.Put(me.Camp);
			bin.Put(me.Hp);
			bin.Put(me.HpMax);
			bin.Put((byte)2);  // char_interval: the activity's scene
			bin.Put((ushort)0);
			bin.Put((ushort)0);
			bin.Put((ushort)0);
			bin.Put((ushort)0);
			bin.Put((uint)0);
			bin.Put((uint)0);
			bin.Put(me.Cures);
			bin.Put(me.Combat);
			s.Send(bin.GetData());
		}

		// Into or out of combat: the state that the client sent.
		static void OnCombat(Session s, ByteArray bin)
		{
			CampWarRecord me;
			if (s.Character == null || !Camps(s.Server.Store).TryGetValue(s.Character, out me))
				return;
			c2ss.ReqCampWarJoinOrLeaveCombat req = new c2ss.ReqCampWarJoinOrLeaveCombat();
			req.FromBin(bin);
			bin.Get_(out req.req);
			me.Combat = req.req;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_CAMP_WAR_COMBAT_STAT);
			rep.Put(me.Combat);
			s.Send(rep.GetData());
		}

		// A cure at the price that the window shows for the cures taken, bound gold first: full hp.
		static void OnCure(Session s, ByteArray bin)
		{
			CampWarRecord me;
			if (s.Character == null || !Camps(s.Server.Store).TryGetValue(s.Character, out me) || me.Cures >= sCureCost.Length)
				return;
			Goods g = Items.Of(s.Character);
			int cost = (int)sCureCost[me.Cures];
			if (g.BindGold + g.Gold < cost)
				return;
			int bound = System.Math.Min(g.BindGold, cost);
			g.BindGold -= bound;
			g.Gold -= cost - bound;
			me.Cures++;
			me.Hp = me.HpMax;
			Items.SendMoney(s);
			SendInfo(s, me);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_CAMP_WAR_CURE_BLOOD);
			rep.Put(me.Hp);
			s.Send(rep.GetData());
		}
	}
}
