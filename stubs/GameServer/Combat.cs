// Stand-in of the game server's unit family (see Server.cs): what a character's own unit does in a scene (moves,
// walks, skills) is kept and passed on to the other players in the same scene, and the players of a scene see each
// other enter and leave it (UNIT_ENTER_AOI / UNIT_LEAVE_AOI). Not the real server's rules: no damage, no AI.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Combat
	{
		// What the stand-in holds of a character's unit: where it stands and what it last did.
		public class Unit
		{
			public bool InScene;             // its scene is loaded and it was shown to the others
			public Position Pos = new Position();
			public sbyte Dir;
			public int Moves;                // moves and walks received
			public uint LastSkill;           // the skill of the last ReqSkillStartNotify
			public int Skills;
		}

		static readonly ConditionalWeakTable<Character, Unit> sUnits = new ConditionalWeakTable<Character, Unit>();

		public static Unit Of(Character c)
		{
			return sUnits.GetOrCreateValue(c);
		}

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_MOVE, OnMove);
			server.On(c2ss.kMSGIDX_REQ_WALK, OnWalk);
			server.On(c2ss.kMSGIDX_REQ_WALK_STOP, OnWalkStop);
			server.On(c2ss.kMSGIDX_REQ_SKILL_START_NOTIFY, OnSkillStart);
			server.On(c2ss.kMSGIDX_REQ_OTHER_PLAYER_INFO, OnOtherPlayerInfo);
		}

		public static UnitID IdOf(Character c)
		{
			return new UnitID((byte)EUnitType.UNITTYPE_PLAYER, 0, c.Id);
		}

		// The other players whose units stand in the same scene as s's.
		static List<Session> Others(Session s)
		{
			List<Session> others = new List<Session>();
			foreach (Account a in s.Server.Store.Accounts)
			{
				Session o = s.Server.Online(a);
				if (o != null && o != s && o.Character != null && o.Character.Scene == s.Character.Scene && Of(o.Character).InScene)
					others.Add(o);
			}
			return others;
		}

		static void ToOthers(Session s, byte[] data)
		{
			foreach (Session o in Others(s))
				o.Send(data);
		}

		// The unit as the others see it enter their view.
		static byte[] EnterOf(Character c)
		{
			Unit u = Of(c);
			ss2c.UnitEnterAOI aoi = new ss2c.UnitEnterAOI();
			aoi.header = ReplyTypeDefine.UNIT_ENTER_AOI;
			aoi.unit_idx = IdOf(c);
			aoi.pos = u.Pos;
			aoi.dir = u.Dir;
			aoi.player.type_idx = c.TypeId;
			aoi.player.name = c.Name;
			aoi.player.hp = aoi.player.hp_max = (uint)World.Attribute(c, "hp");
			aoi.player.level = c.Level;
			return Wire.ToBin(aoi);
		}

		// s's unit entered its scene (World sends it its own unit): it and the others see each other.
		public static void EnterView(Session s)
		{
			List<Session> others = Others(s);
			foreach (Session o in others)
			{
				s.Send(EnterOf(o.Character));
				o.Send(EnterOf(s.Character));
			}
			Of(s.Character).InScene = true;
			if (s.Character.Scene >= Instance.kFirstInstance)
				Instance.Start(s);
			else
				Instance.HookOf(s.Character).City = s.Character.Scene;   // where an instance's exit leads back
		}

		// s's unit leaves its scene: the others see it go.
		public static void LeaveView(Session s)
		{
			if (s.Character == null || !Of(s.Character).InScene)
				return;
			ByteArray bin = Wire.Header(ReplyTypeDefine.UNIT_LEAVE_AOI);
			bin.Put(IdOf(s.Character).ToBin());
			byte[] leave = bin.GetData();
			foreach (Session o in Others(s))
			{
				o.Send(leave);
				ByteArray other = Wire.Header(ReplyTypeDefine.UNIT_LEAVE_AOI);
				other.Put(IdOf(o.Character).ToBin());
				s.Send(other.GetData());
			}
			Of(s.Character).InScene = false;
		}

		static void OnMove(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqMove req = new c2ss.ReqMove();
			req.FromBin(bin);
			req.uid.FromBin(bin);
			bin.Get_(out req.speed);
			req.src_pos.FromBin(bin);
			req.dst_pos.FromBin(bin);
			Unit u = Of(s.Character);
			u.Pos = req.dst_pos;
			u.Moves++;
			// RepMove: the unit, speed, from and to
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_MOVE_NOTIFY);
			rep.Put(req.uid.ToBin());
			rep.Put(req.speed);
			rep.Put(req.src_pos.ToBin());
			rep.Put(req.dst_pos.ToBin());
			ToOthers(s, rep.GetData());
		}

		static void OnWalk(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqWalk req = new c2ss.ReqWalk();
			req.FromBin(bin);
			req.uid.FromBin(bin);
			bin.Get_(out req.type);
			req.src_pos.FromBin(bin);
			req.dir.FromBin(bin);
			bin.Get_(out req.speed);
			bin.Get_(out req.up_speed);
			Unit u = Of(s.Character);
			u.Pos = req.src_pos;
			u.Moves++;
			// RepWalk: the unit, type, start time, from, direction, speeds
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_WALK_NOTIFY);
			rep.Put(req.uid.ToBin());
			rep.Put(req.type);
			rep.Put((uint)System.Environment.TickCount);
			rep.Put(req.src_pos.ToBin());
			rep.Put(req.dir.ToBin());
			rep.Put(req.speed);
			rep.Put(req.up_speed);
			ToOthers(s, rep.GetData());
		}

		static void OnWalkStop(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqWalkStop req = new c2ss.ReqWalkStop();
			req.FromBin(bin);
			req.uid.FromBin(bin);
			req.stop_pos.FromBin(bin);
			req.dir.FromBin(bin);
			Of(s.Character).Pos = req.stop_pos;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_WALK_STOP_NOTIFY);
			rep.Put(req.uid.ToBin());
			rep.Put(req.stop_pos.ToBin());
			rep.Put(req.dir.ToBin());
			ToOthers(s, rep.GetData());
		}

		static void OnSkillStart(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqSkillStartNotify req = new c2ss.ReqSkillStartNotify();
			req.FromBin(bin);
			req.unit_idx.FromBin(bin);
			bin.Get_(out req.skill_idx);
			bin.Get_(out req.emitter_obj_idx);
			bin.Get_(out req.dir);
			req.position.FromBin(bin);
			bin.Get_(out req.use_way);
			Unit u = Of(s.Character);
			u.Pos = req.position;
			u.Dir = req.dir;
			u.LastSkill = req.skill_idx;
			u.Skills++;
			// RepSkillStartNotify: the unit, skill, emitter, direction, position
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_SKILL_START_NOTIFY);
			rep.Put(req.unit_idx.ToBin());
			rep.Put(req.skill_idx);
			rep.Put(req.emitter_obj_idx);
			rep.Put(req.dir);
			rep.Put(req.position.ToBin());
			ToOthers(s, rep.GetData());
		}
	
		// Another player's panel: the character of that name as the stand-in holds it, with no equipment.
		static void OnOtherPlayerInfo(Session s, ByteArray bin)
		{
			c2ss.ReqOtherPlayerInfo req = new c2ss.ReqOtherPlayerInfo();
			req.FromBin(bin);
			string name = bin.GetStringData(req.name.Length);
			Character c = s.Server.Store.FindCharacter(name);
			if (c == null)
				return;
			// RepOtherPlayerInfo: the show data, then the count of equipment entries
			ByteArray rep = Wire.Header(ws2c.kMSGIDX_REP_OTHER_PLAYER_INFO);
			rep.Put(c.Id);
			rep.Put(c.Name, req.name.Length);
			rep.Put(c.TypeId);
			rep.Put(c.Vocation);
			rep.Put(c.Level);
			rep.Put(0);      // exp
			rep.Put(0);      // power_value
			for (int i = 0; i < 3; i++)
				rep.Put(0);  // strength, intelligence, stunt
			foreach (string a in World.kAttributes)   // hp .. stunt_defence, as World gives them
				rep.Put(World.Attribute(c, a));
			rep.Put((byte)0);
			s.Send(rep.GetData());
		}
	}
}
