/*
 * Holds arena records: an object summary decoded from the wire, challenge and stored ranking
 * records with 25-char name buffers, loot lists, and exchange costs. Only ArenaObjectInfo reads
 * itself, field by field from a ByteArray in a fixed order. The other classes only preallocate
 * arrays in their constructors. ArenaInfo extends the stored record with the last rank and a dirty
 * byte.
 */
using System;

namespace zenvodor.app.arena
{
    public class ArenaObjectInfo
    {
        public bool is_trainer;     // 트레이너정보인가 아니면 아바타정보인가
        public uint obj_idx;        // 트레이너인덱스 또는 아바타인덱스
        public uint type_idx;        // 트레이너 또는 아바타 타입인덱스
        public String name;          // 트레이너이름 또는 아바타이름
        public short level;
        public uint rank_no;
        public int power_value;
		public void FromBin(Net.ByteArray bin)
		{
			bin.Get_(out this.is_trainer);
			bin.Get_(out this.obj_idx);
			bin.Get_(out this.type_idx);
			// The name occupies a fixed 25-byte field, the same width as the char_name buffers in
			// the classes below, and the reads after it depend on that width.
			this.name = bin.GetStringData(25);
			bin.Get_(out this.level);
			bin.Get_(out this.rank_no);
			bin.Get_(out this.power_value);
		}
    }

    public class ArenaChallengeInfo
    {
        public ushort rule_idx;
        public uint char_idx;
        public uint type_idx;      // C_USER[UID]->nType
        public char[] char_name;   // C_USER[UID]->szName
        public short level;        // TRAINER_INFO->leve
        public uint rank;          // C_USER[UID]->dwRank
        public ushort battle_count;
        public ushort win_count;

        public ArenaChallengeInfo()
        {
            char_name = new char[25];            
        }
    }

    public class ArenaDBInfo
    {
        public uint char_idx;
        public uint type_idx;      // C_USER[UID]->nType
        public char[] char_name;   // C_USER[UID]->szName
        public uint rank;          // C_USER[UID]->dwRank
        public ushort continue_win;
        public ushort win_count;
        public ushort battle_count;
        public short level;        // TRAINER_INFO->level

        public ArenaDBInfo()
        {
            char_name = new char[25];            
        }
    }

    public class ArenaInfo : ArenaDBInfo
    {
        public uint last_rank;
        /// <summary>
        /// This level field hides ArenaDBInfo.level, so which one is read depends on the reference
        /// type used.
        /// </summary>
        public short level;
        public byte dirty;
    }

    public class ArenaLootPlayerInfos
    {
        public byte count;
        public uint[] loots;

        public ArenaLootPlayerInfos()
        {
            // Room for 100 loot entries is allocated up front, and count tracks how many are used,
            // starting at zero.
            loots = new uint[100];
            count = 0;
        }
    }

    public class ArenaExchangeModeInfo
    {
        public uint medal_need_amount;
        public uint star_need_amount;
    }

    public class ArenaExchangeItemInfoDB
    {
        public uint item_type_idx;
        public uint base_count;
        private ArenaExchangeModeInfo[] exchange_mode_info;

        public ArenaExchangeItemInfoDB()
        {
            // Three slots are allocated, but their elements stay null until assigned.
            exchange_mode_info = new ArenaExchangeModeInfo[3];
        }
    }
}
