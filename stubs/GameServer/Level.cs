// Stand-in of the game server's experience (see Server.cs): the exp that a reward brings is added to the
// character's, and each level whose total in the game's level table (character_levelup.csv, require_exp_count:
// the exp gathered by the end of that level) is reached is risen; both go to the client as one modification of
// the character (NotifyCharModification). An operator (or a test) may set a level outright (Operator.cs), at the
// exp that the table gives its start (the total by the end of the level below). A change of level is told with the
// goals' state (Goals.cs).
using System.Collections.Generic;
using zenvodor.app.unit;

namespace GameServer
{
	public static class Level
	{
		public static void AddExp(Session s, int exp)
		{
			Character c = s.Character;
			if (c == null || exp <= 0)
				return;
			csv.Table levels = Items.Table("character_levelup");
			short level = c.Level;
			c.Exp += exp;
			while (levels.RecordExist((c.Level + 1).ToString()) && c.Exp >= long.Parse(levels.Select(c.Level.ToString(), "require_exp_count")))
				c.Level++;
			Send(s, c, c.Level != level);
		}

		// c at that level; its client is told while it plays.
		public static void Set(Server server, Character c, short level)
		{
			lock (server.Store)
			{
				int start;   // 0 at level 1 and past the table's last level
				int.TryParse(Items.Table("character_levelup").Select((level - 1).ToString(), "require_exp_count"), out start);
				c.Exp = start;
				c.Level = level;
				Session s = server.Online(c);
				if (s != null)
					Send(s, c, true);
			}
		}

		static void Send(Session s, Character c, bool levelChanged)
		{
			Dictionary<UnitModType, int> mods = new Dictionary<UnitModType, int> { { UnitModType.UMT_exp, c.Exp } };
			if (levelChanged)
				mods[UnitModType.UMT_level] = c.Level;
			Items.SendModification(s, mods);
			if (levelChanged)
				Goals.OnEnterScene(s);
		}
	}
}
