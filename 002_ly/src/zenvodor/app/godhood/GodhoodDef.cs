/*
 * Defines godhood limits and the records for godhood types, owned godhood objects, gods and
 * per-character godhood totals. GodhoodTypeInfo has a symmetric binary format: WriteIntoWritter
 * and ReadFromReader must keep the same field order, so any change to one needs the same change to
 * the other. The other records fill themselves from a Net.ByteArray in declaration order.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;

namespace zenvodor.app.godhood
{
	public class GodhoodDef
	{
		//用于数据库表中 或者 defines.h 配置文件 中的默认值
		public const UInt32 INVALID_GODHOOD_TYPE_IDX = 0;

		//神格属性最大值
		public const int MAX_GODHOOD_ATTRIBUTR_COUNT = 2;

		public const int MAX_GODHOOD_NAME_LIMIT_LENGTH = 24;

		public const int MAX_GOD_NAME_LIMIT_LENGTH = 15;

		public const int MAX_GODHOOD_VP_VAULE = 300; //神格VP

		public const int GODHOOD_SUMMON_COST = 200; //神格召唤花费元宝数

		public const int PER_CHIP_FOSTER_EXP = 300; //一级神格碎片 培养exp

		public const int MAX_GODHOOD_LEVEL = 25; //神格等级上限

		//存储信息
		public const byte INVALID_GODHOOD_STORAGE_TYPE = 255;
		public const byte INVALID_GODHOOD_INTERNAL_INDEX = 255;

		//神格存储规划
		public const int MAX_GODHOOD_PRAY_ZONE_TOTALSIZE = 5 + 11 * 1;//每个神格位有一个祈福栏，该神格下有X个主、次祈福栏 ，神格Type们有总大小的数组
		public const int MAX_GODHOOD_EQUIP_SLOT_TOTALSIZE = 8;
		public const int MAX_GODHOOD_STORAGE_SLOT_TOTALSIZE = 16;
		public const int GODHOOD_SLOT_TOTALSIZE = 32;

		public const int MAX_GOD_COUNT = 5;
	};

	public class GodhoodModBonus
	{
		public byte mod_idx;
		public int value = 0;
		public byte value_type;
	};

	public class GodhoodTypeInfo
	{
		public UInt32 type_idx;
		public string name;
		public string icon;
		public string effect_prefix;
		public byte godhood_type;
		public byte godhood_level = 0;
	    public byte quality;
		public uint base_exp = 0;
		public uint max_exp = 0; //技能exp上限
		public GodhoodModBonus[] static_attribute;


		[MethodImpl(MethodImplOptions.NoInlining)]
		public GodhoodTypeInfo()
		{
			// Pre-fills both attribute slots with empty bonuses, so ReadFromReader can reuse them
			// instead of allocating new ones.
			this.static_attribute = new GodhoodModBonus[ GodhoodDef.MAX_GODHOOD_ATTRIBUTR_COUNT];
			for (byte i = 0; i < GodhoodDef.MAX_GODHOOD_ATTRIBUTR_COUNT; ++i)
			{
				this.static_attribute[i] = new GodhoodModBonus();
			}
		}


		/// <summary>
		/// Writes the fields in a fixed order. Null strings are written as empty, so a null name
		/// reads back as an empty string after a round trip.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteIntoWritter(ref BinaryWriter binWriter)
		{
			binWriter.Write(type_idx);

			binWriter.Write(name == null ? String.Empty : name);
			binWriter.Write(icon == null ? String.Empty : icon);
			binWriter.Write(effect_prefix == null ? String.Empty : effect_prefix);

			binWriter.Write(godhood_type);
			binWriter.Write(godhood_level);
			binWriter.Write(quality);
			binWriter.Write(base_exp);
			binWriter.Write(max_exp);

			// The count is written before the bonuses so the reader knows how many byte, Int32,
			// byte triples follow. A freshly constructed object writes 2 triples; a null array
			// writes a count of 0 and nothing after it.
			int sa_count = (static_attribute == null) ? 0 : static_attribute.Length;

			binWriter.Write(sa_count);
			for (int i = 0; i < sa_count; ++i)
			{
				binWriter.Write(static_attribute[i].mod_idx);
				binWriter.Write(static_attribute[i].value);
				binWriter.Write(static_attribute[i].value_type);


			}
		}

		/// <summary>
		/// Must read in exactly the order WriteIntoWritter wrote. Strings come back through
		/// BinaryReader.ReadString, which expects the length prefix that BinaryWriter.Write(string)
		/// produces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReadFromReader(ref BinaryReader binReader)
		{
			type_idx = binReader.ReadUInt32();

			name = binReader.ReadString();
			icon = binReader.ReadString();
			effect_prefix = binReader.ReadString();

			godhood_type = binReader.ReadByte();
			godhood_level = binReader.ReadByte();
			quality = binReader.ReadByte();
			base_exp = binReader.ReadUInt32();
			max_exp = binReader.ReadUInt32();

			int sa_count = binReader.ReadInt32();
			// A count of zero or less leaves static_attribute as it was, so old bonuses are not
			// cleared.
			if (sa_count > 0)
			{
				// An existing array is reused, not resized. Only a null array is allocated, with
				// exactly sa_count slots.
				if (static_attribute == null)
				{
					static_attribute = new GodhoodModBonus[sa_count];
				}

				for (int i = 0; i < sa_count; ++i)
				{
					// Null slots get a new bonus, and existing ones are overwritten in place.
					if (static_attribute[i] == null)
					{
						static_attribute[i] = new GodhoodModBonus();
					}
					static_attribute[i].mod_idx = binReader.ReadByte();
					static_attribute[i].value = binReader.ReadInt32();
					static_attribute[i].value_type = binReader.ReadByte();
				}
			}
		}
	};

	public class GodhoodObjectInfo
	{
		public byte index;
		public UInt32 type_idx;
		public app.unit.UnitID unitID;
		public uint cur_exp = 0; //当前经验值
		public byte locked = 0; //神格是否锁定，不可被拆解 0:unlock 1:lock

		/// <summary>
		/// index is not part of the wire data, so it keeps whatever value the caller set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.type_idx);
			this.unitID.FromBin(bin);
			bin.Get_(out this.cur_exp);
			bin.Get_(out this.locked);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GodhoodObjectInfo()
		{
			// unitID is created up front because FromBin fills it in place through its own
			// FromBin.
			this.unitID = new app.unit.UnitID();
		}
	};

	public class GodInfo
	{
		public byte type_idx;
		public byte active_status;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.type_idx);
			bin.Get_(out this.active_status);
		}
	};

	public class GodInfoDB
	{
		public byte type_idx;
		public string name;
		public string icon;
		public ushort rate;			//激活率
		public ushort pray_fail_rate; //祈福失败率，敬请期待
		public UInt32 pray_cost;
		public UInt32 pray_back;
		public byte vp;				//每次祈福获得的vp
		public UInt32 drop_idx;		//激活神对应的drop package id
	};

	public class GodhoodBaseInfo
	{
		public byte godhood_char_equip_slot_count;
		public byte godhood_pet_equip_slot_count;
		public byte godhood_slot_count;
		public UInt32 godhood_chip_count;
		public UInt16 godhood_xp = 0;
		public UInt32 godhood_total_exp = 0;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.godhood_char_equip_slot_count);
			bin.Get_(out this.godhood_pet_equip_slot_count);
			bin.Get_(out this.godhood_slot_count);
			bin.Get_(out this.godhood_chip_count);
			bin.Get_(out this.godhood_xp);
			bin.Get_(out this.godhood_total_exp);
		}
	};
}
