/*
 * Holds a character's quest state. The finished, active and acceptable quest lists sit in
 * fixed-size arrays (300, 20 and 20 entries). Each array's used length is tracked by its matching
 * count field, which starts at zero.
 */
using System;
using System.Runtime.CompilerServices;


namespace zenvodor.app.unit
{
	public class ActvieQuest
	{
		public ushort quest_type_idx;
		public byte status;
		public short[] complete_value;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActvieQuest()
		{
			// Each active quest tracks up to 4 completion values, all starting at zero.
			this.complete_value = new short[4];
			this.quest_type_idx = 0;
		}
	}

	public class CharacterQuests
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private CharacterQuests()
		{
			this.finished_quest = new UInt16[300];
			// Active quest entries stay null until filled; only active_quest_count says how many
			// slots hold data.
			this.active_quest = new ActvieQuest[20];
			this.can_accpet_quest = new UInt16[20];

			this.is_first_init = true;
			this.finish_trunk_quest_idx = 0;
			this.finished_quest_count = 0;
			this.active_quest_count = 0;
			this.can_accept_quest_count = 0;

			this.last_daily_reset_time = 0;
			this.have_tach_times_count = 0;

			this.last_auto_refresh_reset_time = 0;
		}

		public bool is_first_init;
		public uint finish_trunk_quest_idx;

		public UInt16 finished_quest_count;
		public UInt16[] finished_quest;

		public byte active_quest_count;
		public ActvieQuest[] active_quest;

		public byte can_accept_quest_count;
		public UInt16[] can_accpet_quest;

		public ulong last_daily_reset_time;
		public byte have_tach_times_count;

		public ulong last_auto_refresh_reset_time;
	}
}
