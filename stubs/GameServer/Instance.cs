// Stand-in of the game server's PvE instance family (see Server.cs): a character that enters an instance (a scene
// id above 10000) gets the game start with its own unit, and the instance plays once the client has loaded it. Not
// the real server's rules: no monsters, drops or rewards are worked out here.
using System.Text;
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
			server.On(c2ss.kMSGIDX_REQ_PVE_GAME_SCENE_LOADED, OnSceneLoaded);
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
