/*
 * Pet data exchanged with the server: PetDef limits and costs, the full pet stat record, a backup
 * of six secondary stats, and a feeding result. Each FromBin reads fields in sequence from one
 * ByteArray and each ToBin writes them in the same order into a new buffer, so the two must be
 * edited together. PetInfoForClient hands the same buffer on to UnitID, PetInhesions and
 * PetFeedInfos, so their layouts sit inside this record's. PetInfoForClient creates nested objects
 * on first read and reuses them, while FeedOpt2Client makes a new one on every read.
 */
using System;
using Net;

namespace zenvodor.app.unit
{
    public class PetDef
    {
        public const int MAX_STAR = 6;

        public const int MAX_LEVEL = 6;

        public const int MAX_PET_AVATAR_ATTRIBUTR_COUNT = 3;

        /// <summary>
        /// static readonly fixes the array reference but not its elements; code that writes into
        /// foster_cost_value changes it for every user.
        /// </summary>
        public static readonly int[] foster_cost_value = {20000, 10, 100};
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public PetDef()
        {
        }
    }

    public class PetInfoForClient
    {
        public UnitID unit_idx;

        public uint type_idx;
        public uint avatar_idx;
        
        public byte star_level;
        public uint increment_value;
        
        public UInt16 level;
        
        public int exp;
        
        public int power;
        public int hp_max;
        
        public int strength;
        public int intelligence;
        public int stunt;
        
        public int physics_attack;
        public int physics_defence;
        public int magic_attack;
        public int magic_defence;
        public int stunt_attack;
        public int stunt_defence;
        
        public int critical;
        public int tenacity;
        public int block;
        public int brokenarmour;
        public int dodge;
        public int hit;

        public PetInhesions bin_inhesions;
        public PetFeedInfos bin_feedinfos;

        /// <summary>
        /// Reads unit id, type and avatar, star level and increment, level, exp, power and max HP,
        /// the three base stats, six attack and defence values, six secondary stats, and finally
        /// the inhesion and feed blocks. Nested objects are created only when null, so a reused
        /// instance keeps its UnitID and block objects and passes them to their own FromBin.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            if (unit_idx == null)
                    unit_idx = new UnitID();
            unit_idx.FromBin(bin);

            bin.Get_(out this.type_idx);
            bin.Get_(out this.avatar_idx);

            bin.Get_(out this.star_level);
            bin.Get_(out this.increment_value);

            bin.Get_(out this.level);

            bin.Get_(out this.exp);

            bin.Get_(out this.power);
            bin.Get_(out this.hp_max);

            bin.Get_(out this.strength);
            bin.Get_(out this.intelligence);
            bin.Get_(out this.stunt);

            bin.Get_(out this.physics_attack);
            bin.Get_(out this.physics_defence);
            bin.Get_(out this.magic_attack);
            bin.Get_(out this.magic_defence);
            bin.Get_(out this.stunt_attack);
            bin.Get_(out this.stunt_defence);

            bin.Get_(out this.critical);
            bin.Get_(out this.tenacity);
            bin.Get_(out this.block);
            bin.Get_(out this.brokenarmour);
            bin.Get_(out this.dodge);
            bin.Get_(out this.hit);

            if (bin_inhesions == null)
                bin_inhesions = new PetInhesions();
            bin_inhesions.FromBin(bin);

            if (bin_feedinfos == null)
                bin_feedinfos = new PetFeedInfos();
            bin_feedinfos.FromBin(bin);
        }

        /// <summary>
        /// unit_idx must be set before calling, as it is used without a null check. FromBin always
        /// reads both trailing blocks, so for the output to be read back both must be non-null
        /// here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();

            bin.Put(this.unit_idx.ToBin());

            bin.Put(this.type_idx);
            bin.Put(this.avatar_idx);

            bin.Put(this.star_level);
            bin.Put(this.increment_value);

            bin.Put(this.level);

            bin.Put(this.exp);

            bin.Put(this.power);
            bin.Put(this.hp_max);

            bin.Put(this.strength);
            bin.Put(this.intelligence);
            bin.Put(this.stunt);

            bin.Put(this.physics_attack);
            bin.Put(this.physics_defence);
            bin.Put(this.magic_attack);
            bin.Put(this.magic_defence);
            bin.Put(this.stunt_attack);
            bin.Put(this.stunt_defence);

            bin.Put(this.critical);
            bin.Put(this.tenacity);
            bin.Put(this.block);
            bin.Put(this.brokenarmour);
            bin.Put(this.dodge);
            bin.Put(this.hit);

            if (bin_inhesions != null)
                bin.Put(bin_inhesions.ToBin());
            if (bin_feedinfos != null)
                bin.Put(bin_feedinfos.ToBin());

            return bin.GetData();
        }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public PetInfoForClient()
        {
        }
    }

    public class PetTemporary
    {
        /// <summary>
        /// Six int copies of the secondary stats PetInfoForClient carries, read and written in the
        /// same order: critical, tenacity, block, brokenarmour, dodge, hit.
        /// </summary>
        public int critical_backup;
        public int tenacity_backup;
        public int block_backup;
        public int brokenarmour_backup;
        public int dodge_backup;
        public int hit_backup;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.critical_backup);
            bin.Get_(out this.tenacity_backup);
            bin.Get_(out this.block_backup);
            bin.Get_(out this.brokenarmour_backup);
            bin.Get_(out this.dodge_backup);
            bin.Get_(out this.hit_backup);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();

            bin.Put(this.critical_backup);
            bin.Put(this.tenacity_backup);
            bin.Put(this.block_backup);
            bin.Put(this.brokenarmour_backup);
            bin.Put(this.dodge_backup);
            bin.Put(this.hit_backup);

            return bin.GetData();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public PetTemporary()
        {
        }
    }

    public class FeedOpt2Client
    {
        public uint increment_value;
        public PetFeedObjectInfo feed_info;
        public uint cd_time;

        /// <summary>
        /// Replaces feed_info with a new object before reading, so references to the old one held
        /// elsewhere do not see the new values. Order: increment_value, the feed block, cd_time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void FromBin(ByteArray bin)
        {
            this.feed_info = new PetFeedObjectInfo();

            bin.Get_(out this.increment_value);
            this.feed_info.FromBin(bin);
            bin.Get_(out this.cd_time);
        }
        /// <summary>
        /// feed_info is dereferenced directly, so it must be non-null, from FromBin or the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public byte[] ToBin()
        {
            ByteArray bin = new ByteArray();

            bin.Put(this.increment_value);
            bin.Put(this.feed_info.ToBin());
            bin.Put(this.cd_time);

            return bin.GetData();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public FeedOpt2Client()
        {
        }
    }
}
