// Stand-in of the world server's entry family (see Server.cs): entering the game with a character,
// its details, the scene it stands in, its own unit once the scene is loaded, and transfers between
// scenes. Not the real server's rules: any scene asked for is entered. A character's attributes (its details, its
// unit's hp, its battle attributes in an instance or a battle, Pvp.PutPlayer, and another player's panel, Combat.cs)
// are those of its type's row in the game's actor table (Actor.csv, where each vocation's row is a level-1
// character's), at any level; its mp is 100.
using Net;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class World
	{
		public static void Register(Server server)
		{
			server.On(c2ws.kMSGIDX_REQ_ENTERGAME, OnEnterGame);
			server.On(c2ws.kMSGIDX_ENTER_SCENE, OnEnterScene);
			server.On(c2ss.kMSGIDX_SCENE_RES_LOADED, OnSceneLoaded);
			server.On(c2ss.kMSGIDX_REQ_TRANSFER, OnTransfer);
		}

		// ENTER_GAME as Game reads it: id, version, status, and 1 when the character is online.
		static void OnEnterGame(Session s, ByteArray bin)
		{
			if (s.Account == null)
				return;
			c2ws.ReqEnterGame req = new c2ws.ReqEnterGame();
			req.FromBin(bin);
			bin.Get_(out req.obj_idx);
			s.Character = s.Account.Characters.Find(c => c.Id == req.obj_idx);
			if (s.Character != null)
				s.Account.LastSelected = (byte)s.Account.Characters.IndexOf(s.Character);
			ByteArray reply = new ByteArray();
			reply.Put(ReplyTypeDefine.ENTER_GAME);
			reply.Put(0);
			reply.Put((int)(s.Character != null ? ws2c.EEnterGameResult.E_SUCCESS : ws2c.EEnterGameResult.E_FAILED_CHARNOTEXIST));
			reply.Put(s.Character != null ? 1 : 0);
			s.Send(reply.GetData());
		}

		// The character's details, then the scene it stands in.
		internal static void OnEnterScene(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			ss2c.RepCharacterInfo info = new ss2c.RepCharacterInfo();
			info.header = ss2c.kMSGIDX_CHARACTER_INFO;
			Fill(info.character_info, s.Character);
			s.Send(Wire.ToBin(info));
			Items.OnEnterScene(s);
			Skills.OnEnterScene(s);
			Pets.OnEnterScene(s);
			Guild.OnEnterScene(s);
			Quest.OnEnterScene(s);
			Team.OnEnterScene(s);
			Tarot.OnEnterScene(s);
			Goals.OnEnterScene(s);
			Activity.OnEnterScene(s);
			SendScene(s);
		}

		static void SendScene(Session s)
		{
			ss2c.EnterScene scene = new ss2c.EnterScene();
			scene.header = ReplyTypeDefine.CREATE_OR_RECONNECT;
			scene.location.scene_type_idx = s.Character.Scene;
			scene.instance_rule_type = Arena.RuleOf(s.Character.Scene);
			s.Send(scene.ToBin());
		}

		// Once a scene is loaded the character's own unit enters it (the client creates its local
		// player from it). Before the first transfer the client is still on its way to the intro.
		static void OnSceneLoaded(Session s, ByteArray bin)
		{
			if (s.Character == null || (s.Character.Flags & (uint)ActorMyFlags.NEWFLAG_HAVEN_PLAYER) == 0)
				return;
			ss2c.UnitEnterAOI aoi = new ss2c.UnitEnterAOI();
			aoi.header = ReplyTypeDefine.UNIT_ENTER_AOI;
			aoi.unit_idx = new UnitID((byte)EUnitType.UNITTYPE_PLAYER, 0, s.Character.Id);
			aoi.player.type_idx = s.Character.TypeId;
			aoi.player.name = s.Character.Name;
			aoi.player.hp = aoi.player.hp_max = (uint)Attribute(s.Character, "hp");
			aoi.player.level = s.Character.Level;
			s.Send(Wire.ToBin(aoi));
			Combat.EnterView(s);
			Activity.OnSceneLoaded(s);
			Pvp.AfterBattle(s);
		}

		static void OnTransfer(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqTransfer req = new c2ss.ReqTransfer();
			req.FromBin(bin);
			bin.Get_(out req.dst_scene_type_idx);
			Combat.LeaveView(s);
			uint from = s.Character.Scene;
			s.Character.Scene = req.dst_scene_type_idx;
			s.Character.Flags |= (uint)ActorMyFlags.NEWFLAG_HAVEN_PLAYER;
			if (!Cross.SendAway(s, from))
				SendScene(s);
		}

		// The attributes that Actor.csv's columns name (hp_max is its hp), in the order of another player's panel
		// (CharShowInfoForClient), as ActorInfo and PlayerBattleAttr name their fields.
		public static readonly string[] kAttributes = { "hp", "hp_max", "critical", "tenacity", "block", "brokenarmour", "dodge",
			"hit", "physics_attack", "physics_defence", "magic_attack", "magic_defence", "stunt_attack", "stunt_defence" };

		public static int Attribute(Character c, string name)
		{
			return int.Parse(Items.Table("Actor").Select(c.TypeId.ToString(), name == "hp_max" ? "hp" : name));
		}

		// The character's details (ActorInfo) or battle attributes (PlayerBattleAttr): the attributes, and mp 100.
		public static void SetAttributes(object into, Character c)
		{
			foreach (string a in kAttributes)
				into.GetType().GetField(a).SetValue(into, Attribute(c, a));
			into.GetType().GetField("mp").SetValue(into, 100);
			into.GetType().GetField("mp_max").SetValue(into, 100);
		}

		static void Fill(ActorInfo info, Character c)
		{
			info.obj_id = c.Id;
			info.name = c.Name;
			info.type_id = c.TypeId;
			info.loc.scene_type_idx = c.Scene;
			info.vocation_type = c.Vocation;
			info.level = c.Level;
			info.exp = c.Exp;
			SetAttributes(info, c);
			info.flags = c.Flags;
			info.tach_can_finish_times = Quest.Of(c).DailiesFinished;
		}
	}
}
