/*
 * Holds the team feature's limits and status codes, together with the plain records the client
 * fills from server messages. Each FromBin reads fields from a ByteArray one after another, so the
 * order of its Get_ calls is the wire layout and must match the sender exactly. Composite records
 * call the FromBin of their parts in sequence. Strings arrive as fixed-size blocks whose lengths
 * come from TeamDef or from the literal 25. TeamInstanceProcess turns a team's daily counters into
 * one of the TeamDef instance status codes.
 */
using System;
using zenvodor.protocol;
using Net;
using zenvodor.app.unit;

namespace zenvodor.app.team
{
    public class TeamDef
    {
        public const int INVALID_TEAM_ID = 0;

        /// <summary>
        /// Name limits are byte counts. The creation window checks a name's UTF-8 length against
        /// MAX_TEAM_NAME_LENGTH, and FromBin reads names as blocks one byte longer than the limit.
        /// </summary>
        public const int MAX_TEAM_NAME_LENGTH = 18; // in byte  
        public const int MAX_TEAM_NOTICE_LENGTH = 60; // in byte    
        public const int MAX_TEAM_APPLY_MEMBER_COUNT = 10;
        public const int MAX_TEAM_REAL_MEMBER_COUNT = 3;
        public const int MAX_TEAM_MEMBER_COUNT = 13; // MAX_TEAM_APPLY_MEMBER_COUNT + MAX_TEAM_REAL_MEMBER_COUNT
        public const int MAX_TEAM_LEVEL = 10;
        public const int TEAM_CREATE_CONSUME_SILVER = 500000;
        public const int TEAM_CREATE_REQ_VIP_LEVEL = 1;
        public const int MIN_TEAM_LEVEL_LIMIT = 20;
        public const int MAX_TEAM_APPLY_AMOUNT = 3;
        public const int MAX_BADGE_SLOT_COUNT = 6;
        public const int INIT_BADGE_SLOT_COUNT = 2;
        public const int MAX_TEAM_LIST_COUNT_PER_PAGE = 10;

        public const int MAX_TEAM_SEQUENCE_INSTANCE_COUNT = 6;
        public const int MAX_TEAM_SEQUENCE_BATTLE_TIME_PER_DAY = 1;
        public const int MAX_TEAM_SEQUENCE_RESET_TIME_PER_DAY = 1;
        public const int TEAM_SEQUENCE_RESET_COST_BIND_GOLD = 50;
        public const int MAX_TEAM_SEQUENCE_INSTANCE_SESSION_LEVEL = 10;

        public const int MAX_TEAM_MEMBER_REWARD_COUNT = 50;
        public const int MAX_ARENA_LOOT_TEAM_COUNTS = 500;
        public const int MAX_PVP_HAVE_TEAM_COUNT = 5;

        public const int MAX_TEAM_CHALLENGE_FERR_BATTLE_TIME = 10;
        public const int MAX_TEAM_CHALLENGE_BUY_BATTLE_TIME = 10;

        /// <summary>
        /// Status codes returned by TeamInstanceProcess.GetStatus, which yields only the first
        /// four; TI_DISABLE is not returned there.
        /// </summary>
        public const int TI_ENTER = 0;
        public const int TI_SWEEP = 1;
        public const int TI_RESET = 2;
        public const int TI_FREEZE = 3;
        public const int TI_DISABLE = 4;

        public const byte MAX_TEAM_SEQUENCE_MEMBER_REWARD_COUNT = 50;

        /// <summary>
        /// MAX_TEAM_STAR_COUNT equals MAX_TEAM_STAR_LEVEL times STAR_COUNT_PER_LEVEL: 10 times 10
        /// gives 100.
        /// </summary>
        public const int MAX_TEAM_STAR_LEVEL = 10;
        public const int MAX_TEAM_STAR_COUNT = 100;
        public const int STAR_COUNT_PER_LEVEL = 10;
    }

    public class TeamTypeInfoDB
    {
        public byte level;
        public int require_exp;
    }

    public class MemberBaseInfo
    {
        public uint char_idx;
        public string char_name;
        public uint char_vocation;
        public ushort char_level;
        public int power_value;
        public MemberBaseInfo()
        {
            char_name = "";
        }

        /// <summary>
        /// Reads an index, a name block of length 25, the vocation, a ushort level and an int power
        /// value. TeamMemberInfoForClient.FromBin begins with the same five fields in the same
        /// order.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out char_idx);
            char_name = bin.GetStringData(25);
            bin.Get_(out char_vocation);
            bin.Get_(out char_level);
            bin.Get_(out power_value);
        }
    }

    public class TeamStarTypeInfoDB
    {
        public byte star_level;
        public uint require_star_stone;
        public uint ligth_rate;
        public uint fail_increase_rate;
    }

    [Serializable]
    public class TeamInstanceTypeInfoDB
    {
        public uint instance_id;
        public string name;
    }

    public class BadgeInfo
    {
        public byte badge_slot_count;
        public uint[] badge_items;

        /// <summary>
        /// Starts with a slot count of 2 (INIT_BADGE_SLOT_COUNT) but allocates all 6 entries
        /// (MAX_BADGE_SLOT_COUNT), each zero, so that FromBin can fill every index.
        /// </summary>
        public BadgeInfo()
        {
            badge_slot_count = TeamDef.INIT_BADGE_SLOT_COUNT; ;
            badge_items = new uint[TeamDef.MAX_BADGE_SLOT_COUNT];
            for (int i = 0; i < TeamDef.MAX_BADGE_SLOT_COUNT; ++i)
            {
                badge_items[i] = 0;
            }
        }

        /// <summary>
        /// The slot count is read first, then exactly six item ids whatever the count says, so the
        /// badge block always has the same shape.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out badge_slot_count);
            for (int i = 0; i < TeamDef.MAX_BADGE_SLOT_COUNT; ++i)
            {
                bin.Get_(out badge_items[i]);
            }
        }
    }

    public class TeamInstanceProcess
    {
        public uint instance_type_idx;
        public byte session_level;
        public byte battle_time;
        public byte reset_time;

        public void FromBin(ByteArray bin)
        {
            bin.Get_(out instance_type_idx);
            bin.Get_(out session_level);
            bin.Get_(out battle_time);
            bin.Get_(out reset_time);
        }

        /// <summary>
        /// The battle count is checked before the reset count. Example with per-day limits of 1 and
        /// a session cap of 10: battle_time 0 and session_level 3 give TI_ENTER; battle_time 0 and
        /// session_level 10 give TI_SWEEP; battle_time 1 and reset_time 0 give TI_RESET;
        /// battle_time 1 and reset_time 1 give TI_FREEZE.
        /// </summary>
        public int GetStatus()
        {
            if (battle_time < TeamDef.MAX_TEAM_SEQUENCE_BATTLE_TIME_PER_DAY)
            {
                if (session_level < TeamDef.MAX_TEAM_SEQUENCE_INSTANCE_SESSION_LEVEL)
                {
                    return TeamDef.TI_ENTER;
                }
                else
                {
                    return TeamDef.TI_SWEEP;
                }
            }
            else if (reset_time < TeamDef.MAX_TEAM_SEQUENCE_RESET_TIME_PER_DAY)
            {
                return TeamDef.TI_RESET;
            }
            else
            {
                return TeamDef.TI_FREEZE;
            }
        }
    }

    public class TeamInformation
    {
        public ulong obj_idx;
        public string name;
        public uint leader_idx;
        public byte level;
        public uint team_exp;
        public string notice;
        public uint rank_no;

        public byte left_challenge_time;
        public byte left_challenge_buy_time;
        public TeamInformation()
        {
            name = "";
            notice = "";
        }

        /// <summary>
        /// Reads the id, a name block of length 19 (18 + 1), the leader, the level, the experience
        /// and a notice block of length 61. rank_no and the two challenge counters are not read
        /// here and are left unchanged.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out obj_idx);
            name = bin.GetStringData(TeamDef.MAX_TEAM_NAME_LENGTH + 1);
            bin.Get_(out leader_idx);
            bin.Get_(out level);
            bin.Get_(out team_exp);
            notice = bin.GetStringData(TeamDef.MAX_TEAM_NOTICE_LENGTH + 1);
        }
    }

    public class TeamMemberInfoForClient
    {
        public uint char_idx;
        public string char_name;
        public uint char_vocation;
        public ushort char_level;
        public int power_value;
        public uint online_flag;
        public uint honor_point;

        public uint star_level;
        public uint light_rate;
        public BadgeInfo badge;

        public TeamMemberInfoForClient()
        {
            char_name = "";
            badge = new BadgeInfo();
        }

        /// <summary>
        /// After the five base member fields it reads the online flag, honor, star level and light
        /// rate. It then passes the rest to the badge's FromBin, which reads the slot count and six
        /// item ids.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out char_idx);
            char_name = bin.GetStringData(25);
            bin.Get_(out char_vocation);
            bin.Get_(out char_level);
            bin.Get_(out power_value);
            bin.Get_(out online_flag);
            bin.Get_(out honor_point);

            bin.Get_(out star_level);
            bin.Get_(out light_rate);
            badge.FromBin(bin);
        }
    }

    public class TeamInfoForList
    {
        public ulong obj_idx;
        public string team_name;
        public uint leader_idx;
        public string leader_name;
        public byte level;
        public ushort member_count;
        public uint rank_num;

        public TeamInfoForList()
        {
            team_name = "";
            leader_name = "";
        }

        /// <summary>
        /// The leader name uses the same block length of 25 as member names, while the team name
        /// uses MAX_TEAM_NAME_LENGTH + 1.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            bin.Get_(out obj_idx);
            team_name = bin.GetStringData(TeamDef.MAX_TEAM_NAME_LENGTH + 1);
            bin.Get_(out leader_idx);
            leader_name = bin.GetStringData(25);
            bin.Get_(out level);
            bin.Get_(out member_count);
            bin.Get_(out rank_num);
        }
    }

    public class TeamInfoForSs : TeamInformation
    {
        public ulong create_time;

        /// <summary>
        /// Reads the base fields and then create_time. This FromBin hides the base method instead
        /// of overriding it, so a call through a TeamInformation reference reads only the base
        /// fields and leaves create_time unread.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            bin.Get_(out create_time);
        }
    }

    public class RepTeamListElem
    {
        public TeamInfoForList team_info_for_list;
        public ulong team_create_time;
        public byte is_apply;

        public RepTeamListElem()
        {
            team_info_for_list = new TeamInfoForList();
        }

        /// <summary>
        /// The list entry's own block comes first, followed by the creation time and the apply
        /// flag.
        /// </summary>
        public void FromBin(ByteArray bin)
        {
            team_info_for_list.FromBin(bin);
            bin.Get_(out team_create_time);
            bin.Get_(out is_apply);
        }
    }

    public class MemberRewardItemInfo
    {
        public uint item_type_idx;
        public ushort count;

        public void FromBin(ByteArray bin)
        {
            bin.Get_(out item_type_idx);
            bin.Get_(out count);
        }
    }

    [Serializable]
    public class TeamFunctionDB
    {
        public uint id;
        public string name;
        public string description;
        public string icon;
        public string function;
        public string param;
    }

    public class TeamRankReward
    {
        public int honor_point;
        public int team_exp;
    }
}
