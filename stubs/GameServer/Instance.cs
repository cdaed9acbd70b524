// Stand-in of the game server's PvE instance family (see Server.cs): the instance picked on the instance map is
// entered (a scene id above 10000), the character gets the game start with its own unit, the instance plays once the
// client has loaded it, and its exit leads back to the map it came from (the last map its unit entered); an
// auto-clear is started and stopped. The one player's client is named the instance's main machine, which checks the
// monsters' hits and works out their damage; the monsters, which that client gives no AI in an ordinary instance,
// are driven here: each that the table places uses its first skill (Actor.csv) where the table places it, turned to
// the player, at the pace of MonsterAI's fight, while the player lives and has time. The instance is won once the
// client has reported dead every monster that the instance's table places (the reward is the table's, its exp and
// silver added to the character's, the drawn item one of its items or all for the table's gold, the time taken since
// it began to play, the finished slot the map table's transport to it), a
// time-limited one runs out after the table's time, relive and bought time are granted, and the finished instances
// are held and sent at each scene entry; an auto-clear's run brings the table's rewards and items when its minute has
// passed, and a speed-up the runs left at once. The stamina of an entry and of the auto-clear's runs, relive, bought
// time and the speed-up cost what the client's windows name.
// Not the real server's rules: no monster moves, stars or bag space are worked out here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Net;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Instance
	{
		public const uint kFirstInstance = 10001;

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_PVE_BESIDES_BATTLE, OnBattle);
			server.On(c2ss.kMSGIDX_REQ_PVE_GAME_SCENE_LOADED, OnSceneLoaded);
			server.On(c2ss.kMSGIDX_REQ_START_INSTANCE_HOOK, OnStartHook);
			server.On(c2ss.kMSGIDX_REQ_STOP_INSTANCE_HOOK, OnStopHook);
			server.On(c2ss.kMSGIDX_REQ_INSTANCE_HOOK_SPEED_UP, OnSpeedUpHook);
			server.On(c2ss.kMSGIDX_REQ_EXIT_INSTANCE, OnExit);
			server.On(c2ss.kMSGIDX_REQ_DEATH_NOTIFY, OnDeath);
			server.On(c2ss.kMSGIDX_REQ_HANDLE_INSTANCE_REWARD, OnReward);
			server.On(c2ss.kMSGIDX_REQ_PLAYER_RELIVE, OnRelive);
			server.On(c2ss.kMSGIDX_REQ_BUY_TIME, OnBuyTime);
		}

		// What the stand-in holds of a character's instances: the map it came from, and the instance that it
		// auto-clears (0 for none) with the runs left, their end and their timer; the instance map and slot of the one it is in,
		// when it began to play, the monsters reported dead there, the relives and times bought there, the time-limit clock, the finished slots
		// of each instance map; the living monsters by the client's number, the monsters' pace, and whether they wait
		// (the player dead or out of time).
		public class Hook
		{
			public uint City;
			public uint Instance;
			public uint Count;
			public DateTime Ends;
			public System.Threading.Timer Runs;
			public byte Map, Slot;
			public DateTime Began;
			public int Killed, Relives, TimesBought;
			public System.Threading.Timer Clock;
			public readonly byte[,] Finished = new byte[30, 15];
			public readonly Dictionary<uint, Foe> Foes = new Dictionary<uint, Foe>();
			public System.Threading.Timer Pace;
			public bool Waiting;
		}

		// A monster of the instance: where the table places it and its first skill.
		public class Foe
		{
			public Position Pos = new Position();
			public uint Skill;
		}

		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Character, Hook> sHooks =
			new System.Runtime.CompilerServices.ConditionalWeakTable<Character, Hook>();

		public static Hook HookOf(Character c)
		{
			return sHooks.GetOrCreateValue(c);
		}

		static void Transfer(Session s, uint scene, ushort hole)
		{
			c2ss.ReqTransfer transfer = new c2ss.ReqTransfer();
			transfer.dst_scene_type_idx = scene;
			transfer.src_hole_idx = hole;
			s.Server.Dispatch(s, transfer.ToBin());
		}

		// UIInstanceWindow's exit: back to the map the character came from.
		static void OnExit(Session s, ByteArray bin)
		{
			if (s.Character == null || s.Character.Scene < kFirstInstance)
				return;
			if (Pvp.Plays(s) && Pvp.GiveUp(s))
				return;
			Hook hook = HookOf(s.Character);
			if (hook.Clock != null)
				hook.Clock.Dispose();
			hook.Clock = null;
			if (hook.Pace != null)
				hook.Pace.Dispose();
			hook.Pace = null;
			Transfer(s, hook.City, 0);
		}

		const uint kSecondsPerRun = 60;

		// UIInstanceHookWindow's start: the runs asked for are taken on, with their time, for the stamina that it names
		// (the table's hook_vp a run).
		static void OnStartHook(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqStartInstanceHook req = new c2ss.ReqStartInstanceHook();
			req.FromBin(bin);
			bin.Get_(out req.instance_type_idx);
			bin.Get_(out req.hook_count);
			XmlElement hard = Hard(req.instance_type_idx), run = hard == null ? null : hard["hook"];
			int stamina = run == null ? 0 : int.Parse(run.GetAttribute("hook_vp")) * (int)req.hook_count;
			Goods g = Items.Of(s.Character);
			if (g.Vp < stamina)
				return;
			g.Vp -= (short)stamina;
			Items.SendMoney(s);
			Hook hook = HookOf(s.Character);
			hook.Instance = req.instance_type_idx;
			hook.Count = req.hook_count;
			hook.Ends = DateTime.UtcNow.AddSeconds(hook.Count * kSecondsPerRun);
			if (hook.Runs != null)
				hook.Runs.Dispose();
			System.Threading.Timer runs = null;
			runs = hook.Runs = new System.Threading.Timer(_ =>
			{
				// a run each minute while this auto-clear goes on; a disconnect stops it
				lock (s.Server.Store)
				{
					if (hook.Runs != runs)
						return;
					if (s.Closed)
						OnStopHook(s, null);
					else
						GiveRuns(s, hook, hook.Count - 1);
				}
			}, null, kSecondsPerRun * 1000, kSecondsPerRun * 1000);
			// RepStartInstanceHook: the instance, the runs left and their time
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_START_INSTANCE_HOOK);
			rep.Put(hook.Instance);
			rep.Put(hook.Count);
			rep.Put(hook.Count * kSecondsPerRun);
			s.Send(rep.GetData());
		}

		static void OnStopHook(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			Hook hook = HookOf(s.Character);
			if (hook.Runs != null)
				hook.Runs.Dispose();
			hook.Runs = null;
			hook.Instance = 0;
			hook.Count = 0;
			s.Send(new PackBaseSTC(ss2c.KMSGIDX_NOTIFY_STOP_INSTANCE_HOOK).ToBin());
		}

		// A speed-up ends the auto-clear at once, for the bound gold that UIInstanceHookWindow asks (one a minute left, a
		// part minute counted whole), with the runs left.
		static void OnSpeedUpHook(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			Hook hook = HookOf(s.Character);
			if (Items.Pay(s, (int)Math.Ceiling(Math.Max(0, (hook.Ends - DateTime.UtcNow).TotalSeconds) / 60)))
				GiveRuns(s, hook, 0);
		}

		// The auto-clear's runs down to left, each bringing the table's rewards and its items; it stops after the last.
		static void GiveRuns(Session s, Hook hook, uint left)
		{
			XmlElement hard = Hard(hook.Instance);
			for (; hard != null && hook.Count > left; hook.Count--)
			{
				// NotifyInstanceHookResult: exp, pet exp, silver, honor, success, the items
				ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_INSTANCE_HOOK_RESULT);
				rep.Put(int.Parse(hard.GetAttribute("player_exp")));
				rep.Put(0);
				rep.Put(int.Parse(hard.GetAttribute("silver")));
				rep.Put(int.Parse(hard.GetAttribute("honor")));
				Won(s, rep, hard, true);
			}
			if (hard == null || hook.Count == 0)
				OnStopHook(s, null);
		}

		// The transport of an instance map that the game's map table lists (maps/map/transport), by the map and slot
		// or by the instance it leads to.
		static XmlElement Transport(string where)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "XML", "map.xml"));
			return (XmlElement)doc.SelectSingleNode("/root/maps/map/transport[" + where + "]");
		}

		// The stamina that UIInstDescWindow names for an instance's first difficulty.
		static readonly short[] sStamina = { 10, 10, 20, 40 };

		// UIInstDescWindow's enter: the character is taken into the instance of that slot, as a transfer does, for its
		// stamina.
		static void OnBattle(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqPveBesidesBattle req = new c2ss.ReqPveBesidesBattle();
			req.FromBin(bin);
			bin.Get_(out req.map_idx);
			bin.Get_(out req.slot_idx);
			bin.Get_(out req.src_hole_idx);
			XmlElement t = Transport(string.Format("../@ID='{0}' and @ID='{1}'", req.map_idx, req.slot_idx));
			XmlElement hard = t == null ? null : Hard(uint.Parse(t.GetAttribute("instance")));
			int id = hard == null ? -1 : int.Parse(hard.GetAttribute("ID"));
			short stamina = id >= 0 && id < sStamina.Length ? sStamina[id] : (short)0;
			Goods g = Items.Of(s.Character);
			if (t == null || g.Vp < stamina)
				return;
			g.Vp -= stamina;
			Items.SendMoney(s);
			Transfer(s, uint.Parse(t.GetAttribute("instance")), req.src_hole_idx);
		}

		// The instance's players as RepPVEGameStart carries them: here the character alone.
		public static void Start(Session s)
		{
			if (Pvp.Plays(s))
			{
				Pvp.Start(s);
				return;
			}
			Character c = s.Character;
			Hook hook = HookOf(c);
			hook.Killed = hook.Relives = hook.TimesBought = 0;
			XmlElement t = Transport(string.Format("@instance='{0}'", c.Scene));
			hook.Map = t != null ? byte.Parse(((XmlElement)t.ParentNode).GetAttribute("ID")) : byte.MaxValue;
			hook.Slot = t != null ? byte.Parse(t.GetAttribute("ID")) : byte.MaxValue;
			hook.Foes.Clear();
			XmlElement hard = Hard(c.Scene);
			uint number = 100;   // the client numbers a section's monsters from 100 (PlayingInstanceState, monsterStartID)
			foreach (XmlElement m in hard != null ? hard.SelectNodes("level/section/camps/camp/init_monsters/monster") : new XmlDocument().ChildNodes)
			{
				Foe foe = new Foe();
				foe.Pos.x = int.Parse(m.GetAttribute("x"));
				foe.Pos.y = int.Parse(m.GetAttribute("y"));
				foe.Skill = uint.Parse(Items.Table("Actor").Select(m.GetAttribute("ID"), "skill_idx_0"));
				hook.Foes[number++] = foe;
			}
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_PVE_GAME_START);
			rep.Put((byte)0);    // level
			rep.Put((sbyte)0);   // section
			rep.Put((byte)1);    // one player
			Pvp.PutPlayer(rep, c, true, 0, 0, EUnitType.UNITTYPE_OFFLINEPLAYER, Combat.Of(c).Pos);
			s.Send(rep.GetData());
		}

		// The client has loaded the instance and counted down: it plays.
		static void OnSceneLoaded(Session s, ByteArray bin)
		{
			if (s.Character == null || s.Character.Scene < kFirstInstance)
				return;
			if (Pvp.Plays(s))
			{
				Pvp.OnSceneLoaded(s);
				return;
			}
			s.Send(new PackBaseSTC(ss2c.kMSGIDX_REP_PVE_GAME_SCENE_LOADED).ToBin());
			HookOf(s.Character).Began = DateTime.UtcNow;
			XmlElement hard = Hard(s.Character.Scene);
			if (hard != null && hard.GetAttribute("is_time_limit") == "1")
				RunClock(s, uint.Parse(hard.GetAttribute("use_time")));
			ByteArray main = Wire.Header(ss2c.kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI);
			main.Put(Combat.IdOf(s.Character).ToBin());
			s.Send(main.GetData());
			RunMonsters(s);
		}

		// MonsterAI's time between two attacks in a fight.
		const int kPace = 3000;

		static void RunMonsters(Session s)
		{
			Hook hook = HookOf(s.Character);
			uint scene = s.Character.Scene;
			hook.Waiting = false;
			if (hook.Pace != null)
				hook.Pace.Dispose();
			hook.Pace = new System.Threading.Timer(_ =>
			{
				lock (s.Server.Store)
				{
					if (s.Character == null || s.Character.Scene != scene || hook.Waiting)
						return;
					Position player = Combat.Of(s.Character).Pos;
					foreach (KeyValuePair<uint, Foe> f in hook.Foes)
					{
						// RepSkillStartNotify: the unit, skill, emitter, direction, position
						ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_SKILL_START_NOTIFY);
						rep.Put(new UnitID((byte)EUnitType.UNITTYPE_MONSTER, 0, f.Key).ToBin());
						rep.Put(f.Value.Skill);
						rep.Put((ushort)0);
						rep.Put((sbyte)(player.x < f.Value.Pos.x ? -1 : 1));
						rep.Put(f.Value.Pos.ToBin());
						s.Send(rep.GetData());
					}
				}
			}, null, kPace, kPace);
		}

		// The first difficulty of an instance in the game's instance table.
		static XmlElement Hard(uint instance)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "XML", "instance.xml"));
			return (XmlElement)doc.SelectSingleNode(string.Format("/instances/instance[@ID='{0}']/hard", instance));
		}

		// The time limit runs out after seconds, unless the instance is left first.
		static void RunClock(Session s, uint seconds)
		{
			Hook hook = HookOf(s.Character);
			uint scene = s.Character.Scene;
			if (hook.Clock != null)
				hook.Clock.Dispose();
			hook.Clock = new System.Threading.Timer(_ =>
			{
				lock (s.Server.Store)
				{
					if (s.Character != null && s.Character.Scene == scene)
					{
						hook.Waiting = true;
						s.Send(new PackBaseSTC(ss2c.kMSGIDX_NOTIFY_TIME_OVER).ToBin());
					}
				}
			}, null, seconds * 1000, System.Threading.Timeout.Infinite);
		}

		// A unit's death: once every monster that the instance's table places is dead, the instance is won, with the
		// table's rewards and items to draw from.
		static void OnDeath(Session s, ByteArray bin)
		{
			if (s.Character == null || s.Character.Scene < kFirstInstance)
				return;
			c2ss.ReqDeathNotify req = new c2ss.ReqDeathNotify();
			req.FromBin(bin);
			req.src_attack.FromBin(bin);
			req.dst_attack.FromBin(bin);
			bin.Get_(out req.dead_type_id);
			Hook hook = HookOf(s.Character);
			if (req.dst_attack.type != (byte)EUnitType.UNITTYPE_MONSTER)
				hook.Waiting |= req.dst_attack.obj_idx == s.Character.Id;
			else
			{
				hook.Foes.Remove(req.dst_attack.obj_idx);
				Quest.Count(s, zenvodor.app.quest.QuestRequired.eReq_KillMonster, req.dead_type_id);
			}
			XmlElement hard = Hard(s.Character.Scene);
			if (req.dst_attack.type != (byte)EUnitType.UNITTYPE_MONSTER || hard == null
				|| ++hook.Killed != hard.SelectNodes("level/section/camps/camp/init_monsters/monster").Count)
				return;
			Quest.Count(s, zenvodor.app.quest.QuestRequired.eReq_Task, s.Character.Scene);
			if (hook.Clock != null)
				hook.Clock.Dispose();
			hook.Clock = null;
			if (hook.Map < 30 && hook.Slot < 15)
			{
				hook.Finished[hook.Map, hook.Slot] = 1;
				// RepInstanceCompletedUpdate: the map, its slot, finished
				ByteArray done = Wire.Header(ss2c.kMSGIDX_REP_INSTANCE_COMPLETED_UPDATE);
				done.Put((uint)hook.Map);
				done.Put((uint)hook.Slot);
				done.Put((byte)1);
				s.Send(done.GetData());
			}
			// RepGameEnd: not a team level, won, then the rewards, a draw, and the items
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_GAME_END);
			rep.Put((byte)0);
			rep.Put((byte)1);
			rep.Put((uint)(DateTime.UtcNow - hook.Began).TotalSeconds);
			rep.Put(0);          // stars
			rep.Put(0);          // combo
			rep.Put(0);          // times attacked
			rep.Put(int.Parse(hard.GetAttribute("player_exp")));
			rep.Put(0);          // pet exp
			rep.Put(int.Parse(hard.GetAttribute("silver")));
			rep.Put(int.Parse(hard.GetAttribute("honor")));
			for (int i = 0; i < 4; i++)
				rep.Put(0);      // stuff, team exp, honor points, star stones
			Won(s, rep, hard, false);
		}

		// A won result's end: success, the hard level's items, one of each (given here for an auto-clear's run, drawn
		// after a fight); sent, and its exp and silver given.
		static void Won(Session s, ByteArray rep, XmlElement hard, bool given)
		{
			XmlNodeList items = hard.SelectNodes("items/item");
			rep.Put((byte)1);
			rep.Put((byte)items.Count);
			foreach (XmlElement item in items)
			{
				rep.Put(uint.Parse(item.GetAttribute("type_idx")));
				rep.Put((ushort)1);
				if (given)
					Items.Give(s, uint.Parse(item.GetAttribute("type_idx")), 1);
			}
			s.Send(rep.GetData());
			Items.Of(s.Character).Silver += int.Parse(hard.GetAttribute("silver"));
			Items.SendMoney(s);
			Level.AddExp(s, int.Parse(hard.GetAttribute("player_exp")));
		}

		// The reward draw: a free draw gets one of the instance's items, a paid one all of them (-1)
		// for the gold that the window names (reward_value_gold).
		static void OnReward(Session s, ByteArray bin)
		{
			if (s.Character == null || s.Character.Scene < kFirstInstance)
				return;
			c2ss.ReqHandleInstanceReward req = new c2ss.ReqHandleInstanceReward();
			req.FromBin(bin);
			bin.Get_(out req.handle_type);
			XmlElement hard = Hard(s.Character.Scene);
			XmlNodeList items = hard != null ? hard.SelectNodes("items/item") : new XmlDocument().ChildNodes;
			Goods g = Items.Of(s.Character);
			int price = req.handle_type == 0 || hard == null ? 0 : int.Parse(hard.GetAttribute("reward_value_gold"));
			if (g.Gold < price)
			{
				Items.Refuse(s);
				return;
			}
			g.Gold -= price;
			sbyte drawn = req.handle_type == 0 && items.Count > 0 ? (sbyte)Random.Shared.Next(items.Count) : (sbyte)-1;
			for (int i = 0; i < items.Count; i++)
			{
				if (drawn < 0 || drawn == i)
					Items.Give(s, uint.Parse(((XmlElement)items[i]).GetAttribute("type_idx")), 1);
			}
			Items.SendMoney(s);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_INSTANCE_REWARD_RESULT);
			rep.Put(drawn);
			s.Send(rep.GetData());
		}

		// Relive where the client asks, with the time of the limit again (none for an instance without one), for the
		// bound gold that the fail window names: 10 for each relive there so far and the next.
		static void OnRelive(Session s, ByteArray bin)
		{
			if (s.Character == null || s.Character.Scene < kFirstInstance)
				return;
			c2ss.ReqPlayerRelive req = new c2ss.ReqPlayerRelive();
			req.FromBin(bin);
			req.role_id = new UnitID();
			req.position = new Position();
			req.role_id.FromBin(bin);
			bin.Get_(out req.dir);
			req.position.FromBin(bin);
			XmlElement hard = Hard(s.Character.Scene);
			uint time = hard != null && hard.GetAttribute("is_time_limit") == "1" ? uint.Parse(hard.GetAttribute("use_time")) : 0;
			Hook hook = HookOf(s.Character);
			bool paid = Items.Pay(s, (hook.Relives + 1) * 10);
			if (paid)
			{
				hook.Relives++;
				if (time > 0)
					RunClock(s, time);
				hook.Waiting = false;
			}
			// RepPlayerRelive: the unit, success, the time given, where
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_PLAYER_RELIVE);
			rep.Put(req.role_id.ToBin());
			rep.Put((byte)(paid ? 1 : 0));
			rep.Put(time);
			rep.Put(req.position.ToBin());
			s.Send(rep.GetData());
		}

		// Bought time: the three minutes that the reward window offers, on a new clock, for the bound gold it names: 10 for
		// each time bought there so far and the next.
		const uint kBoughtSeconds = 180;

		static void OnBuyTime(Session s, ByteArray bin)
		{
			if (s.Character == null || s.Character.Scene < kFirstInstance)
				return;
			Hook hook = HookOf(s.Character);
			bool paid = Items.Pay(s, (hook.TimesBought + 1) * 10);
			if (paid)
			{
				hook.TimesBought++;
				RunClock(s, kBoughtSeconds);
				hook.Waiting = false;
			}
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_BUY_TIME);
			rep.Put((byte)(paid ? 1 : 0));
			rep.Put(kBoughtSeconds);
			s.Send(rep.GetData());
		}

		// At each scene entry: the character's finished instances (RepInstanceInfosNotify), with no counted runs.
		public static void OnEnterScene(Session s)
		{
			Hook hook = HookOf(s.Character);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_INSTANCE_INFOS_NOTIFY);
			for (int map = 0; map < 30; map++)
			{
				rep.Put((byte)0);    // stars of the map
				for (int slot = 0; slot < 15; slot++)
				{
					rep.Put((byte)0);
					rep.Put(hook.Finished[map, slot]);
				}
			}
			rep.Put(new byte[200]);
			s.Send(rep.GetData());
		}
	}
}
