/*
 * Holds one cooldown definition record, keyed by its type_idx. The constructor starts the type,
 * flags and lifetime at zero.
 */
using System;
using System.Runtime.CompilerServices;

namespace zenvodor.app.cooldown
{
	public class CooldownInfoDB
	{
		/// <summary>
		/// Returns type_idx widened to UInt32.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UInt32 get_id()
		{
			return this.type_idx;
		}

		public UInt16 type_idx;
		public UInt16 cd_sort;
		public uint cd_time_max;
		public byte cd_type;
		public uint cd_flags;
		public uint lifetime;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CooldownInfoDB()
		{
			this.cd_type = 0;
			this.cd_flags = 0;
			this.lifetime = 0;
		}
	};
}
