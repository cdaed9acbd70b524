// Stand-in of the game server's PvE instance family (see Server.cs): the instance picked on the instance map is
// entered (a scene id above 10000), the character gets the game start with its own unit, the instance plays once the
// client has loaded it, and its exit leads back to the map it came from; an auto-clear is started and stopped. Not
// the real server's rules: no monsters, drops, rewards or auto-clear results are worked out here.
using System;
using System.IO;
using System.Text;
using System.Xml;
using Net;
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
			server.On(c2ss.kMSGIDX_REQ_EXIT_INSTANCE, OnExit);
		}

		// What the stand-in holds of a character's instances: the map it came from, and the instance that it
		// auto-clears (0 for none) with the runs asked for.
		public class Hook
		{
			public uint City;
			public uint Instance;
			public uint Count;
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
			Hook hook = HookOf(s.Character);
			Transfer(s, hook.City, 0);
		}

		const uint kSecondsPerRun = 60;

		// UIInstanceHookWindow's start: the runs asked for are taken on, with their time.
		static void OnStartHook(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqStartInstanceHook req = new c2ss.ReqStartInstanceHook();
			req.FromBin(bin);
			bin.Get_(out req.instance_type_idx);
			bin.Get_(out req.hook_count);
			Hook hook = HookOf(s.Character);
			hook.Instance = req.instance_type_idx;
			hook.Count = req.hook_count;
			// RepStartInstanceHook: the instance, the runs left and their time
			ByteArray rep = new ByteArray();
			rep.Put(new PackBaseSTC(ss2c.kMSGIDX_REP_START_INSTANCE_HOOK).ToBin());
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
			hook.Instance = 0;
			hook.Count = 0;
			s.Send(new PackBaseSTC(ss2c.KMSGIDX_NOTIFY_STOP_INSTANCE_HOOK).ToBin());
		}

		// The instance at a slot of an instance map, as the game's map table lists it (maps/map/transport).
		static uint InstanceAt(byte map, byte slot)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "XML", "map.xml"));
			XmlNode t = doc.SelectSingleNode(string.Format("/root/maps/map[@ID='{0}']/transport[@ID='{1}']", map, slot));
			return t != null ? uint.Parse(t.Attributes["instance"].Value) : 0;
		}

		// UIInstDescWindow's enter: the character is taken into the instance of that slot, as a transfer does.
		static void OnBattle(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqPveBesidesBattle req = new c2ss.ReqPveBesidesBattle();
			req.FromBin(bin);
			bin.Get_(out req.map_idx);
			bin.Get_(out req.slot_idx);
			bin.Get_(out req.src_hole_idx);
			uint instance = InstanceAt(req.map_idx, req.slot_idx);
			if (instance == 0)
				return;
			HookOf(s.Character).City = s.Character.Scene;
			Transfer(s, instance, req.src_hole_idx);
		}

		// The instance's players as RepPVEGameStart carries them: here the character alone.
		public static void Start(Session s)
		{
			Character c = s.Character;
			ByteArray rep = new ByteArray();
			rep.Put(new PackBaseSTC(ss2c.kMSGIDX_REP_PVE_GAME_START).ToBin());
			rep.Put((byte)0);    // level
			rep.Put((sbyte)0);   // section
			rep.Put((byte)1);    // one player
			// PlayerAttr: creator, online, type, weapon, robe, face level, pet, unit, name, camp, slot
			rep.Put(c.Id);
			rep.Put((byte)1);
			rep.Put(c.TypeId);
			rep.Put(0u);
			rep.Put(0u);
			rep.Put((byte)0);
			rep.Put(0u);
			rep.Put(new UnitID((byte)EUnitType.UNITTYPE_OFFLINEPLAYER, 0, c.Id).ToBin());
			byte[] name = new byte[25];
			byte[] utf8 = Encoding.UTF8.GetBytes(c.Name);
			System.Array.Copy(utf8, name, System.Math.Min(utf8.Length, name.Length));
			rep.Put(name);
			rep.Put((byte)0);
			rep.Put((byte)0);
			Combat.Unit u = Combat.Of(c);
			rep.Put(u.Pos.x);
			rep.Put(u.Pos.y);
			rep.Put(0);          // max combo
			rep.Put(0);          // times attacked
			rep.Put((sbyte)0);   // not over
			rep.Put(0);          // lives bought
			rep.Put((byte)0);    // not dead
			PlayerBattleAttr attr = new PlayerBattleAttr();
			attr.level = c.Level;
			attr.hp = attr.hp_max = attr.mp = attr.mp_max = 100;
			rep.Put(attr.ToBin());
			rep.Put((ushort)0);  // no skills of its own beyond its class's
			for (int i = 0; i < 9; i++)
				rep.Put(0u);
			s.Send(rep.GetData());
		}

		// The client has loaded the instance and counted down: it plays.
		static void OnSceneLoaded(Session s, ByteArray bin)
		{
			if (s.Character == null || s.Character.Scene < kFirstInstance)
				return;
			s.Send(new PackBaseSTC(ss2c.kMSGIDX_REP_PVE_GAME_SCENE_LOADED).ToBin());
		}
	}
}
