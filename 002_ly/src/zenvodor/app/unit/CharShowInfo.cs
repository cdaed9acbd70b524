/*
 * Reads another character's displayed profile, and one piece of their equipment, from a
 * Net.ByteArray. CharShowInfoForClient.FromBin reads the id, a 25-byte name, then every stat in
 * declaration order, so its fields and reads must stay in the sender's order. OtherPlayerEquipInfo
 * pairs an equipment slot index with item data; its constructor creates the item data before
 * FromBin fills it.
 */
using System.Runtime.CompilerServices;
using zenvodor.app;
using zenvodor.app.item;
using zenvodor.app.arena;
using zenvodor.app.unit;

namespace zenvodor.app.unit
{
	public class CharShowInfoForClient
	{
		public uint obj_idx;
		public string name;
		public uint type_idx;
		public uint vocation_type;
		public short level;
		public int exp;
		public int power_value;
		public int strength;
		public int intelligence;
		public int stunt;
		public int hp;
		public int hp_max;
		public int critical;
		public int tenacity;
		public int block;
		public int brokenarmour;
		public int dodge;
		public int hit;
		public int physics_attack;
		public int physics_defence;
		public int magic_attack;
		public int magic_defence;
		public int stunt_attack;
		public int stunt_defence;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.obj_idx);
			// The name occupies a fixed 25 bytes of the stream regardless of its real length.
			this.name = bin.GetStringData(25);
			bin.Get_(out this.type_idx);
			bin.Get_(out this.vocation_type);
			// level is the only short field; every read after it targets an int field.
			bin.Get_(out this.level);
			bin.Get_(out this.exp);
			bin.Get_(out this.power_value);
			bin.Get_(out this.strength);
			bin.Get_(out this.intelligence);
			bin.Get_(out this.stunt);
			bin.Get_(out this.hp);
			bin.Get_(out this.hp_max);
			bin.Get_(out this.critical);
			bin.Get_(out this.tenacity);
			bin.Get_(out this.block);
			bin.Get_(out this.brokenarmour);
			bin.Get_(out this.dodge);
			bin.Get_(out this.hit);
			bin.Get_(out this.physics_attack);
			bin.Get_(out this.physics_defence);
			bin.Get_(out this.magic_attack);
			bin.Get_(out this.magic_defence);
			bin.Get_(out this.stunt_attack);
			bin.Get_(out this.stunt_defence);
		}
	}

	public class OtherPlayerEquipInfo
	{
		public ushort equip_index;
		public ItemObjectInfo item_data;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.equip_index);
			// The item data follows the slot index directly and is parsed by ItemObjectInfo
			// itself.
			this.item_data.FromBin(bin);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OtherPlayerEquipInfo()
		{
			this.item_data = new ItemObjectInfo();
		}
	}
}
