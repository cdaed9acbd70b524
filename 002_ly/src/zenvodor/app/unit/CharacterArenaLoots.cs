/*
 * Holds a character's arena state and pending arena loot. The constructors size the arrays (5
 * arena objects, 3 loots) but leave every entry null. All counts start at zero, and
 * is_first_respwan starts at 1.
 */
using System;
using System.Runtime.CompilerServices;


namespace zenvodor.app.unit
{
	public class ArenaLootInfo
	{
		public byte type;
		public uint bonus_idx;
		public ushort count;
    }

    public class CharacterArenas
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private CharacterArenas()
		{
			this.arena_objs = new arena.ArenaObjectInfo[5];

            this.is_first_respwan = 1;
			this.last_time_loot = 0;

        }

		public byte is_first_respwan;
		public arena.ArenaObjectInfo[] arena_objs;

		public UInt64 last_time_loot;
	}

	public class CharacterArenaLoots
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CharacterArenaLoots()
		{
			this.loots = new ArenaLootInfo[3];
			this.have_loot = 0;
			this.loot_count = 0;
		}

		public byte have_loot;
		public byte loot_count;
		public ArenaLootInfo[] loots;
	}
}
