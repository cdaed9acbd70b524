// Stand-in of the game server's experience (see Server.cs): the exp that a reward brings is added to the
// character's, and each level whose total in the game's level table (character_levelup.csv, require_exp_count:
// the exp gathered by the end of that level) is reached is risen; both go to the client as one modification of
// the character (NotifyCharModification). An operator (or a test) may set a level outright (Operator.cs).
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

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
				c.Level = level;
				Session s = server.Online(c);
				if (s != null)
					Send(s, c, true);
			}
		}

		static void Send(Session s, Character c, bool levelChanged)
		{
			// each change: its type, its size and its value
			ByteArray mods = new ByteArray();
			mods.Put((ushort)UnitModType.UMT_exp);
			mods.Put((byte)4);
			mods.Put(c.Exp);
			if (levelChanged)
			{
				mods.Put((ushort)UnitModType.UMT_level);
				mods.Put((byte)2);
				mods.Put(c.Level);
			}
			byte[] data = mods.GetData();
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CHAR_MODIFICATION);
			bin.Put((ushort)(23 + data.Length));
			bin.Put(new UnitID((byte)EUnitType.UNITTYPE_PLAYER, 0, c.Id).ToBin());
			bin.Put((ushort)(levelChanged ? 2 : 1));
			bin.Put(data);
			s.Send(bin.GetData());
		}
	}
}
