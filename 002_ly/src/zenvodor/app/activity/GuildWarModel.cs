/*
 * Holds the client-side records for the guild war and fief features: fixed limits and costs in
 * GuildWarDef, and plain field classes that each fill themselves from a network ByteArray through
 * FromBin. Every FromBin reads its fields one after another from the shared buffer, so the
 * statement order is the wire order and must match what the sender writes. Name fields are read
 * with GetStringData using width 19 for guild names and 25 for character names, the same widths
 * GuildModel uses. Reset on the bid-up and top-winner records returns them to their constructed
 * state so an instance can be reused.
 */
using System;
using Net;
using zenvodor.app.unit;

namespace zenvodor.app.activity
{
    public class GuildWarDef
    {
        /// <summary>
        /// These are const, so their values are copied into calling code at compile time and
        /// changing one needs every user rebuilt.
        /// </summary>
        public const uint MAX_FIEF_COUNT = 5;
        public const int MAX_BIDUP_RANKING_ITEM_COUNT = 4;
        public const int MAX_GUILD_WAR_TOTAL_MEMBER_COUNT = 240;

        public const uint GUILD_WAR_RELIVE_COST_BASE_GOLD = 200;
        public const uint GUILD_WAR_SUPPLY_HP_COST_BIND_GOLD = 200;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildWarDef()
        {}
    }

    public class FiefObjectInfo
    {
        public uint fief_idx;
        public UInt64 owner_guild_idx;
        public string owner_guild_name;

        /// <summary>
        /// Reads fief_idx, then the 64-bit owner_guild_idx, then the owner's name with the
        /// guild-name width 19; reading them in another order would misassign every later field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.fief_idx);
            bin.Get_(out this.owner_guild_idx);

            this.owner_guild_name = bin.GetStringData(19);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public FiefObjectInfo()
        {
            // Starts the name as empty so it is never null before FromBin runs.
            this.owner_guild_name = string.Empty;
        }
    }

    public class GuildBidupInfoForClient
    {
        public UInt64 guild_idx;
        public string guild_name;
		
		public byte guild_level;
		
        public uint rank_num;
        public uint bidup_money;
        
        public uint abet_count;

        /// <summary>
        /// Reads in wire order: guild id, name, level, rank, bid money, abet count. guild_level is
        /// a single byte, so it holds 0 to 255.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.guild_idx);
            this.guild_name = bin.GetStringData(19);
			
			bin.Get_(out this.guild_level);

            bin.Get_(out this.rank_num);
            bin.Get_(out this.bidup_money);

            bin.Get_(out this.abet_count);
        }

        /// <summary>
        /// Clears every field back to the constructor's state, with the name set to empty rather
        /// than null, so one instance can be refilled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void Reset()
        {
            this.guild_idx = 0;
            this.guild_name = string.Empty;
			
			this.guild_level = 0;
			
            this.rank_num = 0;
            this.bidup_money = 0;

            this.abet_count = 0;
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildBidupInfoForClient()
        {
            this.guild_name = string.Empty;
        }
    }

    public class GuildWarCharCampInfo
    {
        public uint char_idx;
        public string char_name;
        public Int16 char_level;

        public byte camp_idx;

        /// <summary>
        /// char_level is a signed 16-bit value and camp_idx a byte; the Get_ overload is picked by
        /// each field's declared type, so changing a type changes what is taken from bin.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.char_name = bin.GetStringData(25);
            bin.Get_(out this.char_level);

            bin.Get_(out this.camp_idx);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildWarCharCampInfo()
        {
            this.char_name = string.Empty;
        }
    }

    public class GuildWarCharBattleInfo
    {
        public uint total_win_count;
        public uint total_loss_count;

        public byte life_count;
        public uint relive_count;

        public int left_hp;

        /// <summary>
        /// life_count is a single byte while relive_count is 32-bit, and left_hp is signed, so a
        /// negative value is kept as received.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.total_win_count);
            bin.Get_(out this.total_loss_count);

            bin.Get_(out this.life_count);
            bin.Get_(out this.relive_count);

            bin.Get_(out this.left_hp);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildWarCharBattleInfo()
        {
        }
    }

    public class GuildWarTopWinCharInfo
    {
        public uint char_idx;
        public string char_name;
        public uint total_win_count;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.char_name = bin.GetStringData(25);

            bin.Get_(out this.total_win_count);
        }

        /// <summary>
        /// Same reset pattern as GuildBidupInfoForClient.Reset: ids and counts to zero, name to
        /// empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void Reset()
        {
            this.char_idx = 0;
            this.char_name = string.Empty;
            this.total_win_count = 0;
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildWarTopWinCharInfo()
        {
            this.char_name = string.Empty;
        }
    }

    public class GuildWarReportData
    {
        public uint win_obj_idx_0;
        public uint win_obj_idx_1;

        public uint loss_obj_idx_0;
        public uint loss_obj_idx_1;

        /// <summary>
        /// Reads the two winner indices first and then the two loser indices, four uint values in
        /// all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.win_obj_idx_0);
            bin.Get_(out this.win_obj_idx_1);

            bin.Get_(out this.loss_obj_idx_0);
            bin.Get_(out this.loss_obj_idx_1);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildWarReportData()
        {
        }
    }

    public class GuildWarMatchCharInfo
    {
        public uint char_idx;
        public string name;

        public uint type_idx;
        public uint vocation_type;
        public UInt16 level;

        public int power;
        public uint weapon_idx;
        public uint loricae_idx;
        public uint clothing_idx;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildWarMatchCharInfo()
        {
        }

        /// <summary>
        /// Reads char_idx and the name (width 25), then type, vocation and 16-bit level, then power
        /// and the three equipment indices. The constructor leaves name null until this runs,
        /// unlike the other named records in this file, which start it empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.char_idx);
            this.name = bin.GetStringData(25);

            bin.Get_(out this.type_idx);
            bin.Get_(out this.vocation_type);
            bin.Get_(out this.level);

            bin.Get_(out this.power);
            bin.Get_(out this.weapon_idx);
            bin.Get_(out this.loricae_idx);
            bin.Get_(out this.clothing_idx);
        }
    }
}
