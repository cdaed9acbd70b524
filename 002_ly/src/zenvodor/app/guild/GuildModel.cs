/*
 * Defines the guild records the client receives: list entries, full guild details, per-member
 * data, update records and event records, most of which fill themselves by reading fields in order
 * from a ByteArray in FromBin. RepGuilListElem wraps a GuildInfoForList and reads its own apply
 * flag after the nested record, so the nested FromBin must consume exactly its own fields.
 * GuildMemberInfo and GuildInfoForList base Equals and GetHashCode on their id field alone, so
 * hashed collections treat two records with the same id as one entry whatever their other fields
 * hold. GuildMembers, GuildSkills and GuildObjectInfo are plain holders with no reading logic.
 */
using System;
using Net;

namespace zenvodor.app.guild
{
    public class RepGuilListElem
    {
        public GuildInfoForList guild_info;
        ///< 연맹 가입신청 여부.
        public byte is_apply;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public RepGuilListElem()
        {
            this.guild_info = new GuildInfoForList();
        }
        /// <summary>
        /// Nested record first, then is_apply; only the outer is_apply is read here, and
        /// guild_info.is_apply is left untouched by this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
        {
            this.guild_info.FromBin(bin);
            bin.Get_(out this.is_apply);
        }
    };

    public class GuildMembers
    {
        public UInt16 member_count;
        public GuildMemberInfo[] members;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildMembers()
        {
            // Allocates 60 slots whose elements stay null until assigned; member_count is a
            // separate field that this class does not tie to the array length.
            this.members = new GuildMemberInfo[60];
        }
    };

    public class GuildSkills
    {
        public UInt16 skill_count;
        public uint[] skills;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildSkills()
        {
            // Room for four skill ids; skill_count is a separate field that this class does not
            // tie to the array length.
            skills = new uint[4];
        }
    };

    public class GuildMemberInfo
    {
        /// <summary>
        /// index is not read by FromBin and takes no part in Equals or GetHashCode, so it keeps
        /// whatever the caller assigns.
        /// </summary>
        public int index;

        public uint char_id;
        public string char_name;

        public uint char_vocation;
        public UInt16 char_level;

        public byte rank_idx;

        public uint guild_contribute_total;
        public uint guild_contribute_now;

        public uint online_pass_time;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildMemberInfo()
        {
        }

        /// <summary>
        /// Reads id, name (width 25), vocation, 16-bit level, rank byte, both contribution totals
        /// and online_pass_time, in that wire order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
        {
            bin.Get_(out this.char_id);
            this.char_name = bin.GetStringData(25);

            bin.Get_(out this.char_vocation);
            bin.Get_(out this.char_level);

            bin.Get_(out this.rank_idx);

            bin.Get_(out this.guild_contribute_total);
            bin.Get_(out this.guild_contribute_now);

            bin.Get_(out this.online_pass_time);
        }

        /// <summary>
        /// Uses char_id as the hash so it agrees with Equals; the uint-to-int cast wraps large ids,
        /// e.g. char_id 3000000000 hashes to -1294967296, and equal ids still give equal hashes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public override int GetHashCode()
        {
            return (int)this.char_id;
        }

        /// <summary>
        /// Two members are equal exactly when their char_id values match; name, level and the other
        /// fields are ignored, so Contains or a set lookup finds an older record for the same
        /// character.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public override bool Equals(object obj)
        {
            // If the passed object is null, return False.
            if (null == obj)
                return false;

            GuildMemberInfo other_member = obj as GuildMemberInfo;
            // If the passed object is not a member, return False.
            if (null == other_member)
                return false;

            // Return true if the fields match.
            if (this.char_id == other_member.char_id)
                return true;

            return false;
        }
    }

    public class GuildInfoForUpdate
    {
        /// <summary>
        /// obj_idx is signed 64-bit here while GuildInfo and GuildInfoForList hold it unsigned, so
        /// matching against those records needs a cast.
        /// </summary>
        public Int64 obj_idx;

        public uint guild_exp;
        public uint fund;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
        {
            // Reads obj_idx, guild_exp and fund, in that order.
            bin.Get_(out this.obj_idx);

            bin.Get_(out this.guild_exp);
            bin.Get_(out this.fund);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildInfoForUpdate()
        {
        }
    }

    public class GuildInfo
    {
        /// <summary>
        /// is_apply and index are not part of the wire data; FromBin leaves them as the caller set
        /// them.
        /// </summary>
        public byte is_apply;

        public int index;

        public UInt64 obj_idx;
        public string name;

        public uint leader_idx;

        public byte level;
        public UInt16 real_member_count;

        public uint guild_exp;
        public uint fund;
        public string notice;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            // Reads id, name (width 19), leader, level byte, member count, exp and fund, then the
            // notice with width 61. name and notice stay null until this runs, as the constructor
            // sets nothing.
            bin.Get_(out this.obj_idx);
            this.name = bin.GetStringData(19);

            bin.Get_(out this.leader_idx);

            bin.Get_(out this.level);
            bin.Get_(out this.real_member_count);

            bin.Get_(out this.guild_exp);
            bin.Get_(out this.fund);

            this.notice = bin.GetStringData(61);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildInfo()
        {
        }
    }

    public class GuildInfoForList
    {
        public byte is_apply;

        public int index;

        public UInt64 obj_idx;
        public string guild_name;

        public uint leader_idx;
        public string leader_name;

        public byte level;
        public UInt16 member_count;

        public UInt64 guild_create_time;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public void FromBin(ByteArray bin)
        {
            // Reads id, guild name (width 19), leader id, leader name (width 25, the
            // character-name width), level, member count and the 64-bit creation time.
            bin.Get_(out this.obj_idx);

            this.guild_name = bin.GetStringData(19);

            bin.Get_(out this.leader_idx);

            this.leader_name = bin.GetStringData(25);

            bin.Get_(out this.level);
            bin.Get_(out this.member_count);

            bin.Get_(out this.guild_create_time);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public override int GetHashCode()
        {
            // Hashes only the low 32 bits of obj_idx; e.g. ids 5 and 0x100000005 both hash to 5
            // but are still told apart by Equals, which compares all 64 bits.
            int hash = (int)(this.obj_idx & 0xFFFFFFFF);
            return hash;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public override bool Equals(object obj)
        {
            // If the passed object is null, return False.
            if (null == obj)
                return false;

            GuildInfoForList other = obj as GuildInfoForList;
            // If the passed object is not a guild entry, return False.
            if (null == other)
                return false;

            // Return true if the fields match.
            if (this.obj_idx == other.obj_idx)
                return true;

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildInfoForList()
        {
        }
    }

    public class GuildObjectInfo
    {
        public GuildMembers bin_members;
        public GuildSkills bin_skills;
        /// <summary>
        /// Creates neither bin_members nor bin_skills, so both stay null until assigned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildObjectInfo()
        {
        }
    }

    public class GuildEventInfo
    {
        public byte guild_event_type;
        public uint obj_idx;
        public string name;
        public uint param_help;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            // Reads the event type byte first, then obj_idx, a name with the character-name width
            // 25, and param_help.
            bin.Get_(out this.guild_event_type);
            bin.Get_(out this.obj_idx);

            this.name = bin.GetStringData(25);

            bin.Get_(out this.param_help);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public GuildEventInfo()
        {
        }
    }
}
