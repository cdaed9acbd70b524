// Stand-in of the game server's PvP battle family (see Server.cs): a match made of two sides (the
// queued players of a PvP mode, two guilds at war, two teams of the rank battle, a tournament's pair) is taken into the
// first instance of its rule in the game's instance table; its players get the game start with both
// sides, the battle plays once the client has loaded it, and a player who leaves it before its end
// gives it up for its side. Not the real server's rules: no damage (the client leaves it to the
// server in these battles), AI or rewards are worked out here, so no battle is won by fighting, and a
// player who is not online stands in the battle as its own offline unit (in the tournament's, each client fights
// the other player's data itself).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Net;
using zenvodor.app;
using zenvodor.app.scene;
using zenvodor.app.team;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public class Match
	{
		public uint Instance;
		public readonly List<Character>[] Sides = { new List<Character>(), new List<Character>() };
		public int Winner = -1;   // the side that won, -1 while it is fought
	}

	public static class Pvp
	{
		static readonly ConditionalWeakTable<Character, Match> sMatches = new ConditionalWeakTable<Character, Match>();

		// The match that c was last taken into, if any.
		public static Match Of(Character c)
		{
			Match m;
			return sMatches.TryGetValue(c, out m) ? m : null;
		}

		// Whether the scene that s stands in is a battle of two sides, played in the client's PvP state.
		public static bool Plays(Session s)
		{
			byte rule = Arena.RuleOf(s.Character.Scene);
			return rule == (byte)InstanceRuleType.IRT_CHALLENGE || rule == (byte)InstanceRuleType.IRT_GUILD_WAR
				|| rule == (byte)InstanceRuleType.IRT_TEAM_CHALLENGE || rule == (byte)InstanceRuleType.IRT_CROSS_SYSTEM_WAR;
		}

		// The first instance of a rule in the game's instance table, 0 for none.
		public static uint InstanceOf(InstanceRuleType rule)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "XML", "instance.xml"));
			XmlNode n = doc.SelectSingleNode(string.Format("/instances/instance[@type='{0}']/@ID", (int)rule));
			return n != null ? uint.Parse(n.Value) : 0;
		}

		// Two sides meet in the first instance of the rule: each player online is taken into it.
		public static Match Begin(Session s, InstanceRuleType rule, IEnumerable<Character> one, IEnumerable<Character> other)
		{
			Match m = new Match { Instance = InstanceOf(rule) };
			m.Sides[0].AddRange(one);
			m.Sides[1].AddRange(other);
			if (m.Instance == 0)
				return null;
			foreach (List<Character> side in m.Sides)
				foreach (Character c in side)
				{
					sMatches.AddOrUpdate(c, m);
					Session player = Cross.Playing(s, c);
					if (player != null)
						Team.Enter(player, m.Instance);
				}
			return m;
		}

		// RepGVGGameStart (RepPVDGameStart in a cross battle; both read as RepPVEGameStart): both sides' players, their
		// side as their camp and their place among the instance's positions (the sides' places alternate). A cross
		// battle is fought against the other side's data (PlayingPVDCrossState), whose camp is 1 to each player.
		public static void Start(Session s)
		{
			Match m = Of(s.Character);
			if (m == null || m.Instance != s.Character.Scene)
				return;
			bool pvd = Arena.RuleOf(m.Instance) == (byte)InstanceRuleType.IRT_CROSS_SYSTEM_WAR;
			byte mine = (byte)(pvd && m.Sides[1].Contains(s.Character) ? 1 : 0);
			ByteArray rep = Wire.Header(pvd ? ss2c.kMSGIDX_REP_PVD_GAME_START : ss2c.kMSGIDX_REP_GVG_GAME_START);
			rep.Put((byte)0);    // level
			rep.Put((sbyte)0);   // section
			rep.Put((byte)(m.Sides[0].Count + m.Sides[1].Count));
			for (byte camp = 0; camp < 2; camp++)
				for (int i = 0; i < m.Sides[camp].Count; i++)
					PutPlayer(rep, m.Sides[camp][i], Cross.Playing(s, m.Sides[camp][i]) != null, (byte)(camp ^ mine), (byte)(2 * i + camp), EUnitType.UNITTYPE_PLAYER, new Position());
			s.Send(rep.GetData());
		}

		// PlayerAttr: creator, online, type, weapon, robe, face level, pet, unit, name, camp, place, position ...
		internal static void PutPlayer(ByteArray rep, Character c, bool online, byte camp, byte pos, EUnitType unit, Position at)
		{
			rep.Put(c.Id);
			rep.Put((byte)(online ? 1 : 0));
			rep.Put(c.TypeId);
			rep.Put(0u);
			rep.Put(0u);
			rep.Put((byte)0);
			rep.Put(0u);
			rep.Put(new UnitID((byte)unit, 0, c.Id).ToBin());
			byte[] name = new byte[25];
			byte[] utf8 = Encoding.UTF8.GetBytes(c.Name);
			Array.Copy(utf8, name, Math.Min(utf8.Length, name.Length));
			rep.Put(name);
			rep.Put(camp);
			rep.Put(pos);
			rep.Put(at.x);
			rep.Put(at.y);
			rep.Put(0);          // max combo
			rep.Put(0);          // times attacked
			rep.Put((sbyte)0);   // not over
			rep.Put(0);          // lives bought
			rep.Put((byte)0);    // not dead
			PlayerBattleAttr attr = new PlayerBattleAttr();
			attr.level = c.Level;
			World.SetAttributes(attr, c);
			rep.Put(attr.ToBin());
			rep.Put((ushort)0);  // no skills of its own beyond its class's
			for (int i = 0; i < 9; i++)
				rep.Put(0u);
		}

		// The client has loaded the battle and counted down: it is fought.
		public static void OnSceneLoaded(Session s)
		{
			Match m = Of(s.Character);
			if (m != null)
				s.Send(new PackBaseSTC(Arena.RuleOf(m.Instance) == (byte)InstanceRuleType.IRT_CROSS_SYSTEM_WAR
					? ss2c.kMSGIDX_REP_PVD_GAME_SCENE_LOADED : ss2c.kMSGIDX_REP_GVG_GAME_SCENE_LOADED).ToBin());
		}

		// Back out of a battle that has ended, the player hears of the boxes it left (the scene's window
		// is open by now), once.
		public static void AfterBattle(Session s)
		{
			Match m = Of(s.Character);
			if (m == null || m.Winner < 0 || m.Instance == s.Character.Scene)
				return;
			sMatches.Remove(s.Character);
			Arena.SendBoxes(s);
		}

		// A player who leaves the battle while it is fought (UIInstanceWindow's exit) gives it up for its
		// side: each player still in it, the leaver too, hears its side's result (RepGameEnd, with no
		// rewards worked out here), and the leaver goes out with the result window's exit.
		public static bool GiveUp(Session s)
		{
			Match m = Of(s.Character);
			if (m == null || m.Winner >= 0 || m.Instance != s.Character.Scene)
				return false;
			End(s, m, m.Sides[0].Contains(s.Character) ? 1 : 0);
			return true;
		}

		static void End(Session s, Match m, int winner)
		{
			m.Winner = winner;
			// a rank battle leaves each of its players a box to open (with no rewards worked out here)
			if (Arena.RuleOf(m.Instance) == (byte)InstanceRuleType.IRT_TEAM_CHALLENGE)
				foreach (List<Character> side in m.Sides)
					foreach (Character c in side)
						Arena.BoxesOf(c)[(byte)LotteryLootType.LLT_TEAM_CHALLENGE] = new ss2c.ReqLotteryBoxUpdate { loot_type = (byte)LotteryLootType.LLT_TEAM_CHALLENGE, status = 1 };
			for (int side = 0; side < 2; side++)
				foreach (Character c in m.Sides[side])
				{
					Session player = Cross.Playing(s, c);
					if (player == null || c.Scene != m.Instance)
						continue;
					ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_GAME_END);
					rep.Put((byte)0);
					rep.Put((byte)(side == m.Winner ? 1 : 0));
					rep.Put(0u);         // time
					for (int i = 0; i < 11; i++)
						rep.Put(0);      // stars, combo, times attacked, exp, pet exp, silver, honor, stuff, team exp, honor points, star stones
					rep.Put((byte)0);    // no draw
					rep.Put((byte)0);    // no items
					player.Send(rep.GetData());
				}
		}
	}
}
