/*
 * Provides shared limits, bit-flag helpers and the combat and tarot records that are decoded from
 * packets. Each decoder reads fields through ByteArray in a fixed order. Nested records are filled
 * by their own FromBin calls, so containers must create them first. UnderAttackerInfo's
 * constructor creates position, and CharacterTarot's constructor sizes its array. FlagOperate
 * works on plain integer bitmasks and changes the caller's value only through ref overloads.
 */
using Net;

namespace zenvodor.app.unit
{
	public class PreDef
	{
		public const byte MAX_ATTACK_PLAYER_COUNT = 15;
		public const byte MAX_HAVE_ACTIVE_SKILL_COUNT = 9;
		public const byte MAX_HAVE_SKILL_COUNT = 64;
		public const byte MAX_HAVE_SKILL_SLOT_COUNT = 3;

		public const byte TAROT_CARD_INDEX_MAX		 = 7;
		public const byte MAX_PET_INHESION_COUNT		   = 6;
	}

	public class FlagOperate
	{
		/// <summary>
		/// 按位表示,判断kSrcState中是否有kTargetState标识
		/// </summary>
		public static bool HasFlag(int kSrcState, int kTargetState)
		{
			// The result is true when any bit of kTargetState is set, not all of them. For
			// example, 0b0110 with 0b0011 shares bit 1, so the result is true.
			return !((kSrcState & kTargetState) == 0);
		}

		/// <summary>
		/// 按位表示,判断kSrcState中是否有kTargetState标识
		/// </summary>
		public static bool HasFlag(uint kSrcState, uint kTargetState)
		{
			return !((kSrcState & kTargetState) == 0);
		}

		public static bool HasFlag(ushort kSrcState, ushort kTargetState)
		{
			return !((kSrcState & kTargetState) == 0);
		}

		public static bool HasFlag(byte kSrcState, byte kTargetState)
		{
			return !((kSrcState & kTargetState) == 0);
		}

		/// <summary>
		/// 增加某种标识
		/// </summary>
		public static void AddFlag(ref int kSrcState, int kAddFlag)
		{
			kSrcState |= kAddFlag;
		}

		/// <summary>
		/// The value-returning overload leaves the caller's variable unchanged. Use the ref
		/// overload to update it in place.
		/// </summary>
		public static int AddFlag(int kSrcState, int kAddFlag)
		{
			kSrcState |= kAddFlag;
			return kSrcState;
		}

		/// <summary>
		/// 删除某种标识
		/// </summary>
		public static void RemoveFlag(ref int kSrcState, int kRemoveFlag)
		{
			// Clears every bit set in kRemoveFlag. For example, 0b0111 with 0b0010 gives 0b0101.
			kSrcState &= ~kRemoveFlag;
		}

		public static int RemoveFlag(int kSrcState, int kRemoveFlag)
		{
			kSrcState &= ~kRemoveFlag;
			return kSrcState;
		}

		public static byte AddFlag(byte kSrcState, byte kAddFlag)
		{
			kSrcState |= kAddFlag;
			return kSrcState;
		}

		public static byte RemoveFlag(byte kSrcState, byte kRemoveFlag)
		{
			// ~ on a byte gives an int, so the mask is cast back to byte before the compound AND.
			kSrcState &= (byte)~kRemoveFlag;
			return kSrcState;
		}
	}

    //战斗单元id
    public class UnitID
    {
        public byte type;
        public uint serial_idx;
        public uint obj_idx;

        public static readonly UnitID Zero = new UnitID(0, 0, 0);
        
        public UnitID()
        {

        }

        public UnitID(byte btType, uint uiSerial_idx, uint uiObj_idx)
        {
            type = btType;
            serial_idx = uiSerial_idx;
            obj_idx = uiObj_idx;
        }

        public override bool Equals(object obj)
        {
            UnitID oKey = obj as UnitID;
            if (oKey == null)
            {
                return false;
            }
            // type is not compared, so IDs that differ only in type count as equal.
            return (serial_idx == oKey.serial_idx && obj_idx == oKey.obj_idx);
        }

        public override int GetHashCode()
        {
            return (((byte)(obj_idx)) 
                    & (((byte)(serial_idx)) << 8) 
                    & (type << 16)) 
                   & 0XFFFFFF;
        }

        /// <summary>
        /// The read order type, serial_idx, obj_idx must match ToBin's write order.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out type);
            bin.Get_(out serial_idx);
            bin.Get_(out obj_idx);
        }

        public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(type);
            bin.Put(serial_idx);
            bin.Put(obj_idx);
            return bin.GetData();
        }

        override public string ToString()
        {
            return string.Format("type={0} serial_idx={1} obj_idx={2}", type, serial_idx, obj_idx);
        }
    }


	public class UnderAttackerInfo
	{
		public UnitID dst_attack = null;
		public uint      damage;
		public byte      state;
		public sbyte     dir;
		public uint      attack_effect;
		public Position  position;	   // 在战斗时所处的地图位置
		public int       height;
		/// <summary>
		/// Fields are read in the order ToBin writes them. position must be non-null, which the
		/// constructor ensures.
		/// </summary>
		public void FromBin(ByteArray bin)
		{
			// 攻击者id 
			dst_attack = new UnitID();
			dst_attack.FromBin(bin);
			// 攻击力
			bin.Get_(out damage);
			// 攻击状态
			bin.Get_(out state);
			// 地图朝向
			bin.Get_(out dir);
			// 战斗特效
			bin.Get_(out attack_effect);
			// 战斗位置
			position.FromBin(bin);
			// 战斗角色的高度, 用于特效偏移
			bin.Get_(out height);
		}
		public byte[] ToBin()
		{
			ByteArray bin = new ByteArray();

			// dst_attack must have been set, either by FromBin or by the caller, before ToBin is
			// called.
			bin.Put(dst_attack.ToBin());
			bin.Put(damage);
			bin.Put(state);
			bin.Put(dir);
			bin.Put(attack_effect);
			bin.Put(position.ToBin());
			bin.Put(height);

			return bin.GetData();
		}

		public UnderAttackerInfo()
		{
			position = new Position();
		}
	}

    //塔罗牌奖品信息
    public class TarotInfo
    {
        public ushort reset_count;
        public byte   card_status;
        public uint   item_id;
        public ushort item_count;

        public void FromBin(ByteArray bin)
        {
            bin.Get_(out reset_count);
            bin.Get_(out card_status);
            bin.Get_(out item_id);
            bin.Get_(out item_count);
        }
    }

    public class CharacterTarot
    {
        public TarotInfo[] tarot_info;
        public byte free_count;

        public void FromBin(ByteArray bin)
        {
            // Exactly TAROT_CARD_INDEX_MAX (7) records are read, with no count prefix, and then
            // free_count.
            for (int i = 0; i < PreDef.TAROT_CARD_INDEX_MAX; ++i)
            {
                TarotInfo tar = new TarotInfo();
                tar.FromBin(bin);
                tarot_info[i] = tar;
            }

            bin.Get_(out free_count);
        }

        public CharacterTarot()
        {
            // The array must exist before FromBin, which writes into it by index.
            tarot_info = new TarotInfo[PreDef.TAROT_CARD_INDEX_MAX];
        }
    }
}
