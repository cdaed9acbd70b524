/*
 * Reads a character's instance progress and attempt counts from a Net.ByteArray.
 * CharacterInstanceCompleted reads 30 maps, each a finish_all_star byte followed by 15 star/flag
 * pairs. One call therefore makes 30 × (1 + 15 × 2) = 930 reads in a fixed order. Each FromBin
 * replaces every entry with a new object, discarding the earlier ones.
 */
using System.Runtime.CompilerServices;


namespace zenvodor.app.unit
{
	public class InstanceProgress
	{
		public byte finish_star;
		public byte finish_flag;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.finish_star);
			bin.Get_(out this.finish_flag);
		}
	}

	public class MapInstanceProgress
	{
		public byte finish_all_star;
		public InstanceProgress[] progress;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.finish_all_star);
			// The 15 here must match the array size the constructor allocates.
			for (int i = 0; i < 15; i++)
			{
				this.progress[i] = new InstanceProgress();
				this.progress[i].FromBin(bin);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MapInstanceProgress()
		{
			this.progress = new InstanceProgress[15];
		}
	}

	public class CharacterInstanceCompleted
	{
		public MapInstanceProgress[] map_instance_progress = null;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CharacterInstanceCompleted()
		{
			this.map_instance_progress = new MapInstanceProgress[30];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			for (int i = 0; i < 30; i++)
			{
				this.map_instance_progress[i] = new MapInstanceProgress();
				this.map_instance_progress[i].FromBin(bin);
			}
		}
	}

	public class CharacterInstanceTimes
	{
		public sbyte[] hard_times;
		public sbyte[] pay_hard_times;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CharacterInstanceTimes()
		{
			this.hard_times = new sbyte[100];
			this.pay_hard_times = new sbyte[100];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			// All 100 hard_times values come first, then all 100 pay_hard_times values; they are
			// not interleaved per instance.
			for (int i = 0; i < 100; i++)
			{
				this.hard_times[i] = 0;
				bin.Get_(out this.hard_times[i]);
			}
			for (int i = 0; i < 100; i++)
			{
				this.pay_hard_times[i] = 0;
				bin.Get_(out this.pay_hard_times[i]);
			}
		}
	}

}
