/*
 * Keeps the client's copy of team state and answers the team screens from it. Server messages
 * arrive through HandleServerData, which sends each message ID to one Process method. That method
 * decodes the message, updates the cached dictionaries or the own and enemy TeamInformation, and
 * then fires the matching public callback so listeners can read the new data through the getters.
 * The static Send methods build requests and write them to the net client, and replies come back
 * through the same dispatch. Star, level and instance rows are read from the CSV tables or
 * instance table resolved when the instance is built. RegisterAllMessage must run before any
 * server data reaches the instance; Clear does this for the fresh instance it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ly
{
public class TeamManager
{
    /// <summary>
    /// Public upper bound for star level; nothing in this class reads it, so any limit it implies
    /// is enforced by its callers.
    /// </summary>
    public const int MAX_STAR_LEVEL = 100;
    // Members who fight a team instance, and the statuses of TeamInstanceProcess.GetStatus that the team instance window acts on.
    public const int MAX_MEMBER = zenvodor.app.team.TeamDef.MAX_TEAM_REAL_MEMBER_COUNT;
    public const int INSTANCE_COMPLETE = zenvodor.app.team.TeamDef.TI_RESET;
    public const int INSTANCE_FAILED = zenvodor.app.team.TeamDef.TI_FREEZE;
    public const int INSTANCE_CLOSE = zenvodor.app.team.TeamDef.TI_DISABLE;
    // Loot types of the team instance's reward boxes (ReqLotteryBoxUpdate.loot_type: 4 is team GVE; the gold box takes the next free number).
    public const byte ITEM_LOOT_TYPE = 4;
    public const byte GOLD_LOOT_TYPE = 6;

    // 单实例成员
    static TeamManager SInstance = null;
    /// <summary>
    /// Static and not const, so it can be reassigned at runtime and keeps its value when Clear
    /// builds a new instance.
    /// </summary>
    public static int COST_RESET_TEAM_INSTANCE = 50;

    #region DATA
    // net
    private Dictionary<ulong, zenvodor.app.team.RepTeamListElem> mTeamList = new Dictionary<ulong, zenvodor.app.team.RepTeamListElem>();
    /// <summary>
    /// Members of the local team keyed by char_idx; the team list above is keyed by the team's
    /// obj_idx. Both are emptied and refilled by their list replies and patched by the single-entry
    /// notifications.
    /// </summary>
    private Dictionary<uint, zenvodor.app.team.TeamMemberInfoForClient> mMemberList = new Dictionary<uint, zenvodor.app.team.TeamMemberInfoForClient>();
    /// <summary>
    /// Applicants to the local team, keyed by char_idx; replaced whole by ProcessRepApplyMemberList
    /// and trimmed by ProcessNotifyTeamRemoveApplyMember.
    /// </summary>
    private Dictionary<uint, zenvodor.app.team.MemberBaseInfo> mApplyMemberList = new Dictionary<uint, zenvodor.app.team.MemberBaseInfo>();
    // db
    private Dictionary<byte, zenvodor.app.team.TeamStarTypeInfoDB> mTeamDBStarList = new Dictionary<byte, zenvodor.app.team.TeamStarTypeInfoDB>();
    private Dictionary<uint, zenvodor.app.team.TeamInstanceTypeInfoDB> mTeamDBInstanceList = new Dictionary<uint, zenvodor.app.team.TeamInstanceTypeInfoDB>();
    private Dictionary<byte, zenvodor.app.team.TeamTypeInfoDB> mTeamDBInfoList = new Dictionary<byte, zenvodor.app.team.TeamTypeInfoDB>();
    // battle
    private Dictionary<uint, zenvodor.app.team.MemberBaseInfo> mBattleInstanceMemberList = new Dictionary<uint, zenvodor.app.team.MemberBaseInfo>();
    /// <summary>
    /// These three dictionaries are also the values of mBattleMemberGroup, so writes made through
    /// the group show up here and the reverse.
    /// </summary>
    private Dictionary<uint, zenvodor.app.team.MemberBaseInfo> mBattleChallengeMemberList = new Dictionary<uint, zenvodor.app.team.MemberBaseInfo>();
    private Dictionary<uint, zenvodor.app.team.MemberBaseInfo> mBattleEnemyMemberList = new Dictionary<uint, zenvodor.app.team.MemberBaseInfo>();
    /// <summary>
    /// Battle type to member dictionary; filled once in the constructor with three entries, and a
    /// battle type outside those three gets no member storage.
    /// </summary>
    private Dictionary<byte, Dictionary<uint, zenvodor.app.team.MemberBaseInfo>> mBattleMemberGroup = new Dictionary<byte, Dictionary<uint, zenvodor.app.team.MemberBaseInfo>>();
    /// <summary>
    /// Team instance progress keyed by instance_type_idx; replaced by the full list message,
    /// patched per instance, and cleared when the local player leaves or the team is deleted.
    /// </summary>
    private Dictionary<uint, zenvodor.app.team.TeamInstanceProcess> mTeamInstanceProcess = new Dictionary<uint, zenvodor.app.team.TeamInstanceProcess>();
    /// <summary>
    /// Battle type to master_idx, written by both the battle member list and the battle master
    /// update; GetHostID reads it.
    /// </summary>
    private Dictionary<byte, uint> mBattleHosts = new Dictionary<byte, uint>();
    // 自己的team information
    private zenvodor.app.team.TeamInformation myTeamInfo = null;
    // 镜像对手的team information
    private zenvodor.app.team.TeamInformation enemyTeamInfo = null;
    // 挑战冷却时间
    private uint mChallengeCDReaminTime = 0;

    //DBs
    DBCSV mDBStar = DBManager.GetInstance().GetDB("DBTeamStar") as DBCSV;
    /// <summary>
    /// These table handles are resolved in field initializers, so they are looked up again for
    /// every new instance, including the one Clear creates.
    /// </summary>
    DBTeamInstance mDBTeamInstance = DBManager.GetInstance().GetDB<DBTeamInstance>();
    DBCSV mDBTeamInfo = DBManager.GetInstance().GetDB("DBTeamInfo") as DBCSV;
    DBTeamFunction mDBTeamFunction = DBManager.GetInstance().GetDB<DBTeamFunction>();

    // UI故事数据
    int[] mUnLockCost = { 0, 0, 100, 200, 400, 800 };
    /// <summary>
    /// Button label per instance status, indexed by the status value; GetTeamInstanceStatusName
    /// returns an empty string past the fifth entry.
    /// </summary>
    string[] mTeamInstanceStatus = { "进入", "扫荡", "重置", "进入", "进入" };

    /// <summary>
    /// Colour tag per star level index 0 to 10; indexes 0-3 share one colour, 4-6 a second and 7-10
    /// a third. Anything higher falls back to white in GetTeamStarLevelColor.
    /// </summary>
    string[] mTeamStarLevelColor = { "[00FF00]", "[00FF00]", "[00FF00]", "[00FF00]",
        "[ff23fa]", "[ff23fa]", "[ff23fa]",
        "[FF6600]", "[FF6600]", "[FF6600]", "[FF6600]"
    };

    /// <summary>
    /// Apply-button label per apply state: index 0 is the plain apply link and index 1 is the red
    /// cancel link.
    /// </summary>
    static string[] mStatusName = { "#u申请加入#n", "[ff0000]#u取消申请#n[-]" };
    #endregion
    #region Message
    /// <summary>
    /// Delegate shapes for the callbacks below: no arguments, a slot or battle type byte, a
    /// character id, a team id, and a team id plus apply state.
    /// </summary>
    public delegate void deleVoid();
    public delegate void deleByte(byte index);
    public delegate void deleUInt(uint char_idx);
    public delegate void deleULong(ulong team_idx);
    public delegate void deleULongByte(ulong team_idx, byte state);

    /// <summary>
    /// Each Process handler checks its callback for null and fires it after the cached data has
    /// been changed, so a listener sees the new state. A fresh instance from Clear starts with
    /// every callback null, and listeners must attach again.
    /// </summary>
    public deleVoid OnRepTeamListCallback = null;
    public deleVoid OnRepApplyListCallback = null;
    public deleVoid OnRepTeamMemberListCallback = null;
    public deleVoid OnNotifyTeamCreateCallback = null;
    public deleVoid OnUpdateMyTeamInfoCallback = null;
    public deleVoid OnStarLevelChangeCallback = null;
    public deleULong OnUpdateListTeamInfoCallback = null;
    public deleUInt OnNotifyTeamMemberInfoCallback = null;
    public deleVoid OnUpdateNoticeCallback = null;
    public deleULongByte OnApplyResultCallback = null;
    public deleUInt OnRemoveMemberCallback = null;
    public deleUInt OnRemoveApplyMemberCallback = null;
    public deleULong OnRemoveTeamCallback = null;
    public deleByte OnNotifyCharBadgeInfoCallback = null;
    public deleVoid OnNotifyBadgeUnLockCallback = null;
    public deleVoid OnNotifyTeamSequenceMemberListCallback = null;
    public deleVoid OnNotifyTeamSequenceProcessListCallback = null;
    public deleVoid OnRepTeamChallengeMatchResultCallback = null;
	public deleByte OnNotifyTeamUpdateBattleMasterCallback = null;
    public deleVoid OnNotifyTeamUpdateChallengeCdCallback = null;


	/// <summary>
	/// Fired when the local player is removed from the team or the local team is deleted, after the
	/// cached team and progress have been cleared.
	/// </summary>
	public delegate void hideTeamLikeWindow();
	public hideTeamLikeWindow HideTeamLikeWindowCallback = null;



    #endregion
	#region FUNC

    /// <summary>
    /// Creates the instance lazily on first use. The constructor subscribes to nothing, so a caller
    /// must also run RegisterAllMessage before server data reaches it.
    /// </summary>
    public static TeamManager GetInstance()
	{
		if (SInstance == null)
		{
			SInstance = new TeamManager();
		}

        // Runs on every call, not only when the instance is first created; InitDB has an empty
        // body, so this currently has no effect.
        SInstance.InitDB();

		return SInstance;
	}

    /// <summary>
    /// Links the three battle types to their member dictionaries; after this the group and the
    /// three fields refer to the same dictionary objects.
    /// </summary>
    private TeamManager()
	{
        // battle
        mBattleMemberGroup.Add((byte)zenvodor.app.EnumDef.TeamBattleType.TeamBattleType_ManorFight, mBattleChallengeMemberList);
        mBattleMemberGroup.Add((byte)zenvodor.app.EnumDef.TeamBattleType.TeamBattleType_TeamSequnce, mBattleInstanceMemberList);
        mBattleMemberGroup.Add((byte)zenvodor.app.EnumDef.TeamBattleType.TeamBattleType_ManorPKEnemy, mBattleEnemyMemberList);
	}

	protected void InitDB()
	{
	}

    #region 行为
	/// <summary>
	/// Unsubscribes the current instance, replaces it with an empty one and subscribes that one,
	/// which discards every cached list, the team info and all callback assignments. It works on
	/// the static instance whichever object it is called on.
	/// </summary>
	public void Clear()
	{
		SInstance.UnRegisterAllMessage();
		SInstance = new TeamManager();
		SInstance.RegisterAllMessage();
	}

    /// <summary>
    /// Both challenge counters read 0 while there is no own team info, so a player not in a team
    /// looks the same as one with nothing left.
    /// </summary>
    public byte LeftChallengeTime
    {
        get
        {
            if (myTeamInfo != null)
                return myTeamInfo.left_challenge_time;
            return 0;
        }
    }

    public byte LeftChallengeBuyTime
    {
        get 
        { 
            if (myTeamInfo != null)
                return myTeamInfo.left_challenge_buy_time;
            return 0;
        }
    }

    /// <summary>
    /// Holds the value set by ProcessNotifyTeamUpdateChallengeCd, which is the server count
    /// multiplied by 1000; the setter lets callers overwrite it in between.
    /// </summary>
    public uint ChallengeCDRaminTime
    {
        get { return mChallengeCDReaminTime; }
        set { mChallengeCDReaminTime = value; }
    }

    /// <summary>
    /// Example: level 5 gives the colour at index 5, the second colour; level 11 or more gives
    /// "[ffffff]".
    /// </summary>
    public string GetTeamStarLevelColor(uint level)
    {
        if (level < mTeamStarLevelColor.Length)
        {
            return mTeamStarLevelColor[level];
        }
        else
            return "[ffffff]";
    }

    /// <summary>
    /// Number of unlocked badge slots of the local member, or 0 when that member is not yet in the
    /// member list; OnNotifyBagUnLockCallback keeps it current.
    /// </summary>
    public int UnLockCount
    {
        get
        {
            zenvodor.app.team.TeamMemberInfoForClient member = GetMyMemberInfo();
            if (member != null)
            {
                return member.badge.badge_slot_count;
            }
            else
                return 0;
        }
    }

    /// <summary>
    /// Reads mUnLockCost, a six-entry price table for slots 0 to 5; for example GetCost(3) is 200,
    /// and any index outside 0-5 costs 0.
    /// </summary>
    public int GetCost(int index)
    {
        if (index < mUnLockCost.Length && index >= 0)
        {
            return mUnLockCost[index];
        }
        return 0;
    }

    /// <summary>
    /// Maps an instance status to its label; a status of 5 or more yields an empty string.
    /// </summary>
    public string GetTeamInstanceStatusName(int status)
    {
        if (status < mTeamInstanceStatus.Length)
        {
            return mTeamInstanceStatus[status];
        }
        return "";
    }

    /// <summary>
    /// A status of 2 or more yields an empty string before the team check is made.
    /// </summary>
    public static string GetStatusName(byte status)
    {
        if (status >= mStatusName.Length)
            return "";

        // A player who already has a team gets "-" for every team, so the apply and cancel links
        // are not offered.
        if (TeamManager.GetInstance().GetMyTeamInformation() != null)
        {
            return "-";
        }
        else
            return mStatusName[status];
    }

    /// <summary>
    /// Returns the live dictionary that ProcessRepTeamList clears and refills, so a reference kept
    /// across a reply sees the new page.
    /// </summary>
    public Dictionary<ulong, zenvodor.app.team.RepTeamListElem> GetTeamList() 
	{
		return mTeamList;
	}

    /// <summary>
    /// Null when the team is not on the last received page or has been deleted.
    /// </summary>
    public zenvodor.app.team.RepTeamListElem GetTeamInfo(ulong id)
    {
        if (mTeamList.ContainsKey(id))
        {
            return mTeamList[id];
        }
        return null;
    }

    /// <summary>
    /// Null until the server sends team data or creation info, and set back to null when the player
    /// is removed or the team is deleted.
    /// </summary>
    public zenvodor.app.team.TeamInformation GetMyTeamInformation()
    {
        return myTeamInfo;
    }

	/// <summary>
	/// Only obj_idx, name and rank_no are filled, by ProcessRepTeamChallengeMatchResult; other
	/// fields keep their defaults.
	/// </summary>
	public zenvodor.app.team.TeamInformation GetEnemyTeamInformation()
	{
		return enemyTeamInfo;
	}

    /// <summary>
    /// Live dictionary, emptied and refilled by each member list reply and patched by member
    /// notifications.
    /// </summary>
    public Dictionary<uint, zenvodor.app.team.TeamMemberInfoForClient> GetMemberList()
    {
        return mMemberList;
    }

    public Dictionary<uint, zenvodor.app.team.MemberBaseInfo> GetApplyMemberList()
    {
        return mApplyMemberList;
    }

	/// <summary>
	/// Returns the shared dictionary for one of the three known battle types, or null for any other
	/// type.
	/// </summary>
	public Dictionary<uint, zenvodor.app.team.MemberBaseInfo> GetBattleMemberList(byte battle_type)
	{
		if (mBattleMemberGroup.ContainsKey(battle_type))
		{
			return mBattleMemberGroup[battle_type];
		}
		return null;
	}

    public zenvodor.app.team.TeamMemberInfoForClient GetMemberInfo(uint id)
    {
        if (mMemberList.ContainsKey(id))
        {
            return mMemberList[id];
        }
        return null;
    }

    /// <summary>
    /// Looks up the local actor's obj_id in the member list, so it is null until a member list or
    /// team data containing the local player has arrived.
    /// </summary>
    public zenvodor.app.team.TeamMemberInfoForClient GetMyMemberInfo()
    {
        return GetMemberInfo(DBActor.LocalActorInfo.obj_id);
    }

    /// <summary>
    /// Builds a new object on every call from the star table row keyed by the level's decimal text.
    /// The light_rate and failed_increase_rate columns go into ligth_rate and fail_increase_rate. A
    /// cell that is not a number makes Parse throw.
    /// </summary>
    public zenvodor.app.team.TeamStarTypeInfoDB GetStarLevelInfo(byte level)
    {
        string strIndex = level.ToString();
        if (mDBStar.Table.RecordExist(strIndex))
        {
            zenvodor.app.team.TeamStarTypeInfoDB info = new zenvodor.app.team.TeamStarTypeInfoDB();
            info.star_level = byte.Parse(mDBStar.Table.Select(strIndex, "star_level"));
            info.require_star_stone = uint.Parse(mDBStar.Table.Select(strIndex, "require_star_stone"));
            info.ligth_rate = uint.Parse(mDBStar.Table.Select(strIndex, "light_rate"));
            info.fail_increase_rate = uint.Parse(mDBStar.Table.Select(strIndex, "failed_increase_rate"));
            return info;
        }
        return null;
    }

    /// <summary>
    /// Reads the team level row keyed by the level's decimal text; null when the row is missing,
    /// and a non-numeric cell makes Parse throw.
    /// </summary>
    public zenvodor.app.team.TeamTypeInfoDB GetTeamDBInfoByLevel(byte level)
    {
        string strIndex = level.ToString();
        if (mDBTeamInfo.Table.RecordExist(level.ToString()))
        {
            zenvodor.app.team.TeamTypeInfoDB data = new zenvodor.app.team.TeamTypeInfoDB();
            data.level = byte.Parse(mDBTeamInfo.Table.Select(strIndex, "level"));
            data.require_exp = int.Parse(mDBTeamInfo.Table.Select(strIndex, "require_exp"));
            return data;
        }
        return null;
    }

    /// <summary>
    /// Looks the id up directly in the instance table's item dictionary; null for an unknown id.
    /// </summary>
    public zenvodor.app.team.TeamInstanceTypeInfoDB GetInstanceDBInfo(uint id)
    {
        if (mDBTeamInstance.mItems.ContainsKey(id))
        {
            return mDBTeamInstance.mItems[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the instance table's own dictionary, so changes made through it change the table for
    /// every caller.
    /// </summary>
    public Dictionary<uint, zenvodor.app.team.TeamInstanceTypeInfoDB> GetTeamInstanceList()
    {
        return mDBTeamInstance.mItems;
    }

    /// <summary>
    /// Progress of one instance, or null if the server has not listed it or it was cleared on
    /// leaving the team.
    /// </summary>
    public zenvodor.app.team.TeamInstanceProcess GetInstanceInfo(uint id)
    {
        if (mTeamInstanceProcess.ContainsKey(id))
        {
            return mTeamInstanceProcess[id];
        }
        return null;
    }

    /// <summary>
    /// Walks the values and returns the one reached at position Count - 1, that is, the last value
    /// in the dictionary's enumeration order; null when there is no progress.
    /// </summary>
    public zenvodor.app.team.TeamInstanceProcess GetLastProcessInfo()
    {
        int index = 0;
        foreach (var temp in mTeamInstanceProcess.Values)
        {
            if (index == mTeamInstanceProcess.Count - 1)
            {
                return temp;
            }
            index++;
        }
        return null;
    }

    public int GetActiveInstanceCount()
    {
        return mTeamInstanceProcess.Count;
    }

	/// <summary>
	/// Returns the index of the first unlocked slot whose badge_items entry is 0; slots past
	/// badge_slot_count are never offered.
	/// </summary>
	public ushort GetEmptySlot()
	{
		zenvodor.app.team.TeamMemberInfoForClient member = GetMyMemberInfo();
		if (member != null)
		{
			for (byte n = 0; n < member.badge.badge_slot_count; n++)
			{
				if (member.badge.badge_items[n] == 0)
				{
					return n;
				}
			}
		}
        // ushort.MaxValue means either no free slot or no member info for the local player, and
        // callers cannot tell which.
        return ushort.MaxValue;
	}

    /// <summary>
    /// Adds the bag count to every badge_items entry equal to id, over the whole array and not only
    /// the unlocked slots. Example: 2 in the bag and one equipped gives 3. Without member info only
    /// the bag count is returned.
    /// </summary>
    public int GetBadgeCount(uint id)
    {
        int count = ItemManager.GetInstance().GetItemCount(id);

        zenvodor.app.team.TeamMemberInfoForClient member = GetMyMemberInfo();
        if (member == null)
        {
            return count;
        }
        foreach (var badgeItem in member.badge.badge_items)
        {
            if (id == badgeItem)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// True only while own team info exists and its leader_idx is the local actor's obj_id.
    /// </summary>
    public bool IsLeader()
    {
        if (myTeamInfo != null && myTeamInfo.leader_idx == DBActor.LocalActorInfo.obj_id)
            return true;
        return false;
    }

    /// <summary>
    /// Full means exactly three entries in the member list.
    /// </summary>
    public bool IsFullMember()
    {
        if (mMemberList.Count == 3)
            return true;
        return false;
    }

	/// <summary>
	/// 0 is returned when no master has been recorded for the battle type.
	/// </summary>
	public uint GetHostID(byte battleType)
	{
		if (mBattleHosts.ContainsKey(battleType))
		{
			return mBattleHosts[battleType];
		}
		return 0;
	}

	/// <summary>
	/// True if any unlocked slot holds a nonzero badge item; false without member info.
	/// </summary>
	public bool HasBadgeOn()
	{
		zenvodor.app.team.TeamMemberInfoForClient member = GetInstance().GetMyMemberInfo();
		if (member != null)
		{
			for (byte n = 0; n < member.badge.badge_slot_count; n++)
			{
				if (member.badge.badge_items[n] != 0)
				{
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// Starts from a fixed header and appends one coloured line for each nonzero currency, always
    /// in the order stuff, honor, honor_point, team_exp, star_stone, silver. Example: honor 5 and
    /// everything else 0 gives the header followed by one line for honor with 5 in yellow.
    /// </summary>
    public string GetRewardInfo(zenvodor.protocol.ss2c.ReqLotteryBoxUpdate rewardInfo)
    {
        string rewardString = "获得奖励\n------------";
        if (rewardInfo.stuff != 0)
        {
            rewardString = string.Format("{0}\n魂石:[c8c800]{1}[-]", rewardString, rewardInfo.stuff);
        }
        if (rewardInfo.honor != 0)
        {
            rewardString = string.Format("{0}\n战功:[c8c800]{1}[-]", rewardString, rewardInfo.honor);
        }
        if (rewardInfo.honor_point != 0)
        {
            rewardString = string.Format("{0}\n荣誉点:[c8c800]{1}[-]", rewardString, rewardInfo.honor_point);
        }
        if (rewardInfo.team_exp != 0)
        {
            rewardString = string.Format("{0}\n战队经验:[c8c800]{1}[-]", rewardString, rewardInfo.team_exp);
        }
        if (rewardInfo.star_stone != 0)
        {
            rewardString = string.Format("{0}\n星石:[c8c800]{1}[-]", rewardString, rewardInfo.star_stone);
        }
        if (rewardInfo.silver != 0)
        {
            rewardString = string.Format("{0}\n银币:[c8c800]{1}[-]", rewardString, rewardInfo.silver);
        }
        // Only the first count entries of reward_item_infos are read; an item id that ItemManager
        // does not know is skipped without a line.
        for (byte n = 0; n < rewardInfo.count; n++)
        {
            var itemInfo = ItemManager.GetInstance().GetItemInfoByID(rewardInfo.reward_item_infos[n].item_type_idx);
            if (itemInfo != null)
            {
                rewardString = string.Format("{0}\n{1}{2}[-] × [c8c800]{3}[-]", rewardString,
                    ItemManager.GetInstance().GetItemNameColorByQuality(itemInfo.quality),
                    itemInfo.name, rewardInfo.reward_item_infos[n].count);
            }
        }
        return rewardString;
    }

	/// <summary>
	/// Passes through to the team function table.
	/// </summary>
	public Dictionary<uint, zenvodor.app.team.TeamFunctionDB> GetTeamFunctionList()
	{
		return mDBTeamFunction.GetTeamFunctionList();
	}

	/// <summary>
	/// Tiers: rank 1 to 3 get fixed values, rank 4 to 9 get 850 and 85000, rank 501 and above get
	/// the floors 220 and 20000, and rank 10 to 500 use the formula at the end.
	/// </summary>
	public zenvodor.app.team.TeamRankReward GetTeamRankReward(uint rank)
	{
		zenvodor.app.team.TeamRankReward reward = new zenvodor.app.team.TeamRankReward();

		if (rank > 500)
		{
			reward.honor_point = 220;
			reward.team_exp = 20000;
		}
		else if (rank == 1)
		{
			reward.honor_point = 1000;
			reward.team_exp = 100000;
		}
		else if (rank == 2)
		{
			reward.honor_point = 950;
			reward.team_exp = 95000;
		}
		else if (rank == 3)
		{
			reward.honor_point = 900;
			reward.team_exp = 90000;
		}
		else if (rank >= 4 && rank <= 9)
		{
			reward.honor_point = 850;
			reward.team_exp = 85000;
		}
		else
		{
			// rank/5 is integer division, so ranks come in bands of five. Rank 10 gives 830 - 6 =
			// 824 points and 82000 - 625 = 81375 exp. Rank 500 gives 830 - 99*6 = 236 and 82000 -
			// 99*625 = 20125. Both stay above the Max floors up to rank 500.
			reward.honor_point = (int)Mathf.Max((830f-((rank/5-1)*6)), 220);
			reward.team_exp = (int)Mathf.Max((82000f-((rank/5-1)*625)), 20000);
		}
		return reward;
	}



    #endregion
    #endregion
    #region net
    /// <summary>
    /// Routes every team message ID to HandleServerData. UnRegisterAllMessage must remove the same
    /// list and delegate, or the replaced instance from Clear would go on receiving data.
    /// </summary>
    public void RegisterAllMessage()
    {
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamList, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamMemberList, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamApplyMemberList, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharTeamData, HandleServerData);

        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharTeamInfo, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_UpdateTeamInfo, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateMember, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamNoticeUpdated, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyApplyTeamResult, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamRemoveMember, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamRemoveApplyMember, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamDelete, HandleServerData);

        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharBadgeInfo, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateMemberInfo, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamBattleMemberList, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateBattleMember, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamDeleteBattleMember, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamSequenceProcessList, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateSequenceInfo, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamChallengeMatchResult, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeTime, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamChallengeMatchResult, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeCd, HandleServerData);
		Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateBattleMaster, HandleServerData);
        Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeRank, HandleServerData);

        // Also listens for bag unlocks, which is how the badge slot count changes without a team
        // message.
        ItemManager.GetInstance().OnNotifyBagUnLockCallback += OnNotifyBagUnLockCallback;
    }

	/// <summary>
	/// Mirror of RegisterAllMessage; Clear calls it on the old instance before replacing it.
	/// </summary>
	public void UnRegisterAllMessage()
    {
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamList, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamMemberList, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamApplyMemberList, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharTeamData, HandleServerData);

        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharTeamInfo, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_UpdateTeamInfo, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateMember, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamNoticeUpdated, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyApplyTeamResult, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamRemoveMember, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamRemoveApplyMember, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamDelete, HandleServerData);

        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharBadgeInfo, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateMemberInfo, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamBattleMemberList, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateBattleMember, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamDeleteBattleMember, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamSequenceProcessList, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateSequenceInfo, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamChallengeMatchResult, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeTime, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamChallengeMatchResult, HandleServerData);
        Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeCd, HandleServerData);
		Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateBattleMaster, HandleServerData);
		Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeRank, HandleServerData);

        ItemManager.GetInstance().OnNotifyBagUnLockCallback -= OnNotifyBagUnLockCallback;
    }

    /// <summary>
    /// Each static Send method builds one request, copies the arguments into it and sends its
    /// binary form. None of them changes local state; the reply arrives later through
    /// HandleServerData.
    /// </summary>
    public static void SendReqTeamList(uint page)
    {
        zenvodor.protocol.c2ss.ReqTeamList msg = new zenvodor.protocol.c2ss.ReqTeamList();
        msg.page_index = page;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamMemberList()
    {
        zenvodor.protocol.c2ss.ReqTeamMemberList msg = new zenvodor.protocol.c2ss.ReqTeamMemberList();
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamApply(ulong teamId)
    {
        zenvodor.protocol.c2ss.ReqTeamApply msg = new zenvodor.protocol.c2ss.ReqTeamApply();
        msg.team_idx = teamId;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamCreate(string teamName)
    {
        zenvodor.protocol.c2ss.ReqTeamCreate msg = new zenvodor.protocol.c2ss.ReqTeamCreate();
        msg.team_name = teamName;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamCancelApply(ulong teamId)
    {
        zenvodor.protocol.c2ws.ReqTeamCancelApply msg = new zenvodor.protocol.c2ws.ReqTeamCancelApply();
        msg.team_idx = teamId;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    /// <summary>
    /// The limit is on UTF-8 bytes, not characters: twenty common Chinese characters take 60 bytes
    /// and pass, while twenty-one take 63 and are refused.
    /// </summary>
    public static void SendReqTeamUpdateNotice(string notice)
    {
        zenvodor.protocol.c2ws.ReqTeamUpdateNotice msg = new zenvodor.protocol.c2ws.ReqTeamUpdateNotice();

        byte[] c = System.Text.Encoding.UTF8.GetBytes(notice);
        if (c.Length > 60)
        {
            // An over-long notice shows the client message and returns without sending anything.
            ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(91);
            return;
        }

        msg.notice = notice;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamLeave(uint char_idx)
    {
        zenvodor.protocol.c2ws.ReqTeamLeave msg = new zenvodor.protocol.c2ws.ReqTeamLeave();
        msg.char_idx = char_idx;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    /// <summary>
    /// handle_type goes to the server unchanged; this code gives it no meaning.
    /// </summary>
    public static void SendReqTeamHandleApply(uint char_idx, byte handle_type)
    {
        zenvodor.protocol.c2ws.ReqTeamHandleApply msg = new zenvodor.protocol.c2ws.ReqTeamHandleApply();
        msg.char_idx = char_idx;
        msg.handle_type = handle_type;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamApplyMemberList()
    {
        zenvodor.protocol.c2ss.ReqTeamApplyMemberList msg = new zenvodor.protocol.c2ss.ReqTeamApplyMemberList();
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamStarLevelup()
    {
        zenvodor.protocol.c2ss.ReqTeamStarLevelup msg = new zenvodor.protocol.c2ss.ReqTeamStarLevelup();
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

	/// <summary>
	/// Asks to place or upgrade a badge in slot index; the result comes back as
	/// NotifyCharBadgeInfo, which writes into that slot.
	/// </summary>
	public static void SendReqTeamBadgeLevelup(byte index, uint badge_id)
	{
		zenvodor.protocol.c2ss.ReqTeamBadgeLevelup msg = new zenvodor.protocol.c2ss.ReqTeamBadgeLevelup();
		msg.slot_index = index;
		msg.dst_badge_idx = badge_id;
		Net.NetClient.GetInstance().SendData(msg.ToBin());
	}

    public static void SendReqTeamSequenceBattle(uint instance_id)
    {
        zenvodor.protocol.c2ss.ReqTeamSequenceBattle msg = new zenvodor.protocol.c2ss.ReqTeamSequenceBattle();
        msg.instance_type_idx = instance_id;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamResetSequenceProcess(uint instance_id)
    {
        zenvodor.protocol.c2ss.ReqTeamResetSequenceProcess msg = new zenvodor.protocol.c2ss.ReqTeamResetSequenceProcess();
        msg.instance_type_idx = instance_id;
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamChallengeMatch()
    {
        zenvodor.protocol.c2ss.ReqTeamChallengeMatch msg = new zenvodor.protocol.c2ss.ReqTeamChallengeMatch();
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqTeamChallengeBattle()
    {
        zenvodor.protocol.c2ss.ReqTeamChallengeBattle msg = new zenvodor.protocol.c2ss.ReqTeamChallengeBattle();
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqCharTeamData()
    {
        zenvodor.protocol.c2ss.ReqCharTeamData msg = new zenvodor.protocol.c2ss.ReqCharTeamData();
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    public static void SendReqBuyTeamChallengeTime()
    {
        zenvodor.protocol.c2ss.ReqBuyTeamChallengeTime msg = new zenvodor.protocol.c2ss.ReqBuyTeamChallengeTime();
        Net.NetClient.GetInstance().SendData(msg.ToBin());
    }

    /// <summary>
    /// Wraps the payload once and hands it to the handler for the protocol ID; an ID with no case
    /// is ignored.
    /// </summary>
    public void HandleServerData(ushort protocol, byte[] data)
	{
        Net.ByteArray byteArray = new Net.ByteArray(data);
		
        switch (protocol)
        {
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamList:
                {
                    this.ProcessRepTeamList(byteArray);
                }
                break;
			case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamMemberList:// 团队队员列表
                {
                    this.ProcessRepTeamMemberList(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamApplyMemberList:// 团队等审核队员列表
                {
                    this.ProcessRepApplyMemberList(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharTeamData:// 获得团队信息
                {
                    this.ProcessNotifyCharTeamData(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharTeamInfo:// 团队创建成功
                {
                    this.ProcessNotifyCharTeamInfo(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_UpdateTeamInfo:
                {
                    this.ProcessUpdateTeamInfo(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateMember:
                {
                    this.ProcessNotifyTeamUpdateMember(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamNoticeUpdated:
                {
                    this.ProcessNotifyTeamNoticeUpdated(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyApplyTeamResult:
                {
                    this.ProcessNotifyApplyTeamResult(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamRemoveMember:
                {
                    this.ProcessNotifyTeamRemoveMember(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamRemoveApplyMember:
                {
                    this.ProcessNotifyTeamRemoveApplyMember(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamDelete:
                {
                    this.ProcessNotifyTeamDelete(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyCharBadgeInfo:
                {
                    this.ProcessNotifyCharBadgeInfo(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateMemberInfo:
                {
                    this.ProcessNotifyTeamUpdateMemberInfo(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamBattleMemberList:
                {
                    this.ProcessNotifyTeamBattleMemberList(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateBattleMember:
                {
                    this.ProcessNotifyTeamUpdateBattleMember(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamDeleteBattleMember:
                {
                    this.ProcessNotifyTeamDeleteBattleMember(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamSequenceProcessList:
                {
                    this.ProcessNotifyTeamSequenceProcessList(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateSequenceInfo:
                {
                    this.ProcessNotifyTeamUpdateSequenceInfo(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_RepTeamChallengeMatchResult:
                {
                    this.ProcessRepTeamChallengeMatchResult(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeTime:
                {
                    this.ProcessNotifyTeamUpdateChallengeTime(byteArray);
                }
                break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeCd:
                {
                    this.ProcessNotifyTeamUpdateChallengeCd(byteArray);
                }
                break;
			case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateBattleMaster:
				{
					this.ProcessNotifyTeamUpdateBattleMaster(byteArray);
				}
				break;
            case (ushort)zenvodor.protocol.ss2c.MessageID.ID_ss2c_NotifyTeamUpdateChallengeRank:
                {
                    this.ProcessNotifyTeamUpdateChallengeRank(byteArray);
                }
                break;
        }
    }

    /// <summary>
    /// Replaces the whole team list with the received page, so teams missing from this page vanish
    /// from the cache.
    /// </summary>
    protected void ProcessRepTeamList(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.RepTeamList msg = new zenvodor.protocol.ss2c.RepTeamList();
        msg.FromBin(bin);

        mTeamList.Clear();

        for (ushort n = 0; n < msg.amount; n++)
        {
            // If the same team appears twice in one reply, the later entry wins instead of Add
            // throwing.
            if (mTeamList.ContainsKey(msg.elem[n].team_info_for_list.obj_idx))
            {
                mTeamList[msg.elem[n].team_info_for_list.obj_idx] = msg.elem[n];
            }
            else
            {
                mTeamList.Add(msg.elem[n].team_info_for_list.obj_idx, msg.elem[n]);
            }

			// Keeps the own team's rank in step with the list when the own team appears on the
			// page.
			if (myTeamInfo != null &&
			    msg.elem[n].team_info_for_list.obj_idx == myTeamInfo.obj_idx)
			{
				myTeamInfo.rank_no = msg.elem[n].team_info_for_list.rank_num;
			}
        }

        if (OnRepTeamListCallback != null)
        {
            OnRepTeamListCallback();
        }
    }

    /// <summary>
    /// Replaces the member list; a repeated char_idx in the reply keeps the later entry.
    /// </summary>
    protected void ProcessRepTeamMemberList(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.RepTeamMemberList msg = new zenvodor.protocol.ss2c.RepTeamMemberList();
        msg.FromBin(bin);

        mMemberList.Clear();

        for (ushort n = 0; n < msg.amount; n++)
        {
            if (mMemberList.ContainsKey(msg.elem[n].char_idx))
            {
                mMemberList[msg.elem[n].char_idx] = msg.elem[n];
            }
            else
            {
                mMemberList.Add(msg.elem[n].char_idx, msg.elem[n]);
            }
        }

        if (OnRepTeamMemberListCallback != null)
        {
            OnRepTeamMemberListCallback();
        }
    }

    /// <summary>
    /// Replaces the applicant list the same way as the member list.
    /// </summary>
    protected void ProcessRepApplyMemberList(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.RepTeamApplyMemberList msg = new zenvodor.protocol.ss2c.RepTeamApplyMemberList();
        msg.FromBin(bin);

        mApplyMemberList.Clear();

        for (ushort n = 0; n < msg.amount; n++)
        {
            if (mApplyMemberList.ContainsKey(msg.elem[n].char_idx))
            {
                mApplyMemberList[msg.elem[n].char_idx] = msg.elem[n];
            }
            else
            {
                mApplyMemberList.Add(msg.elem[n].char_idx, msg.elem[n]);
            }
        }

        if (OnRepApplyListCallback != null)
        {
            OnRepApplyListCallback();
        }
    }

    /// <summary>
    /// Sets own team info and inserts or updates the local member entry, then notifies listeners
    /// before refreshing the player's star effect.
    /// </summary>
    protected void ProcessNotifyCharTeamData(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyCharTeamData msg = new zenvodor.protocol.ss2c.NotifyCharTeamData();
        msg.FromBin(bin);

        myTeamInfo = msg.team_info;

        if (mMemberList.ContainsKey(msg.my_info.char_idx))
        {
            mMemberList[msg.my_info.char_idx] = msg.my_info;
        }
        else
        {
            mMemberList.Add(msg.my_info.char_idx, msg.my_info);
        }
    
        if (OnUpdateMyTeamInfoCallback != null)
        {
            OnUpdateMyTeamInfoCallback();
        }

        // Star level is divided by 10 for the effect tier, for example 37 gives 3; the result goes
        // through an sbyte cast.
        uint level = msg.my_info.star_level / 10;

        if (Game.GetInstance().MainInterface.GetLocalPlayer() != null)
            Game.GetInstance().MainInterface.GetLocalPlayer().SwitchTeamStarsEffect((sbyte)level);
    }

    /// <summary>
    /// Stores the team info sent on creation and fires the create callback rather than the update
    /// callback.
    /// </summary>
    protected void ProcessNotifyCharTeamInfo(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyCharTeamInfo msg = new zenvodor.protocol.ws2c.NotifyCharTeamInfo();
        msg.FromBin(bin);

        myTeamInfo = msg.team_info;

        if (OnNotifyTeamCreateCallback != null)
        {
            OnNotifyTeamCreateCallback();
        }
    }

    /// <summary>
    /// Decodes the same message type as creation info but fires OnUpdateMyTeamInfoCallback.
    /// </summary>
    protected void ProcessUpdateTeamInfo(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyCharTeamInfo msg = new zenvodor.protocol.ws2c.NotifyCharTeamInfo();
        msg.FromBin(bin);

        myTeamInfo = msg.team_info;

        if (OnUpdateMyTeamInfoCallback != null)
        {
            OnUpdateMyTeamInfoCallback();
        }
    }

    /// <summary>
    /// Inserts or replaces one member entry and fires the member callback with its char_idx.
    /// </summary>
    protected void ProcessNotifyTeamUpdateMember(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyTeamUpdateMember msg = new zenvodor.protocol.ws2c.NotifyTeamUpdateMember();
        msg.FromBin(bin);

		// The star change check compares the cached entry before it is overwritten below; if the
		// local member was not yet cached, no star change is reported.
		bool flag = false;
        if (msg.member_info.char_idx == DBActor.LocalActorInfo.obj_id)
        {
            zenvodor.app.team.TeamMemberInfoForClient member = GetMyMemberInfo();
            if (member != null)
            {
                if (member.star_level != msg.member_info.star_level)
                {
					flag = true;
                }
            }
        }

        if (mMemberList.ContainsKey(msg.member_info.char_idx))
        {
            mMemberList[msg.member_info.char_idx] = msg.member_info;
        }
        else
        {
            mMemberList.Add(msg.member_info.char_idx, msg.member_info);
        }
        if (OnNotifyTeamMemberInfoCallback != null)
        {
            OnNotifyTeamMemberInfoCallback(msg.member_info.char_idx);
        }

		// Fires after the member callback, so star listeners run once the new member data is
		// stored.
		if (flag && OnStarLevelChangeCallback != null)
		{
			OnStarLevelChangeCallback();
		}
    }

    /// <summary>
    /// The notice is stored only when own team info exists, but the callback fires either way.
    /// </summary>
    protected void ProcessNotifyTeamNoticeUpdated(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyTeamNoticeUpdated msg = new zenvodor.protocol.ws2c.NotifyTeamNoticeUpdated();
        msg.FromBin(bin);

        if (myTeamInfo != null)
        {
            myTeamInfo.notice = msg.notice;
        }

        if (OnUpdateNoticeCallback != null)
        {
            OnUpdateNoticeCallback();
        }
    }

    /// <summary>
    /// Marks the team as applied (is_apply = 1) if it is on the cached page and reports the
    /// reviewing state for that team id.
    /// </summary>
    protected void ProcessNotifyApplyTeamResult(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyApplyTeamResult msg = new zenvodor.protocol.ws2c.NotifyApplyTeamResult();
        msg.FromBin(bin);

        if (mTeamList.ContainsKey(msg.team_idx))
        {
            mTeamList[msg.team_idx].is_apply = 1;
        }

        if (OnApplyResultCallback != null)
        {
            OnApplyResultCallback(msg.team_idx, (byte)zenvodor.app.EnumDef.TeamApplyState.TeamApplyState_reviewing);
        }
    }

    /// <summary>
    /// Removes the member; when it is the local player, instance progress and own team info are
    /// cleared before any callback runs.
    /// </summary>
    protected void ProcessNotifyTeamRemoveMember(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyTeamRemoveMember msg = new zenvodor.protocol.ws2c.NotifyTeamRemoveMember();
        msg.FromBin(bin);
        mMemberList.Remove(msg.char_idx);
        if (msg.char_idx == DBActor.LocalActorInfo.obj_id)//remove自己
        {
            //清空战队副本进度
            mTeamInstanceProcess.Clear();
            myTeamInfo = null;
			// The removal message is shown only when a hide-window listener is attached.
			if (HideTeamLikeWindowCallback != null)
			{
				HideTeamLikeWindowCallback();
                ly.ui.UINotifyMessageManager.GetInstance().ShowMessage("您已经从战队中被移除!");
			}
        }

        if (OnRemoveMemberCallback != null)
        {
            OnRemoveMemberCallback(msg.char_idx);
        }
    }

    /// <summary>
    /// Removes the applicant; when it is the local player's own application, the apply flag on that
    /// team goes back to 0 and the apply state is reported so the button can offer applying again.
    /// </summary>
    protected void ProcessNotifyTeamRemoveApplyMember(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyTeamRemoveApplyMember msg = new zenvodor.protocol.ws2c.NotifyTeamRemoveApplyMember();
        msg.FromBin(bin);

        mApplyMemberList.Remove(msg.char_idx);

        // Progress is cleared only when the local player is the one removed.
        if (msg.char_idx == DBActor.LocalActorInfo.obj_id)
        {
            // Instance progress is cleared on this path as well.
            mTeamInstanceProcess.Clear();
            if (mTeamList.ContainsKey(msg.team_idx))
            {
                mTeamList[msg.team_idx].is_apply = 0;
            }
            if (OnApplyResultCallback != null)
            {
                OnApplyResultCallback(msg.team_idx, (byte)zenvodor.app.EnumDef.TeamApplyState.TeamApplyState_apply);
            }
        }

        if (OnRemoveApplyMemberCallback != null)
        {
            OnRemoveApplyMemberCallback(msg.char_idx);
        }
    }

    /// <summary>
    /// Drops the team from the list and, when it is the own team, clears progress and own team info
    /// before the removal callback.
    /// </summary>
    protected void ProcessNotifyTeamDelete(Net.ByteArray bin)
    {
        zenvodor.protocol.ws2c.NotifyTeamDelete msg = new zenvodor.protocol.ws2c.NotifyTeamDelete();
        msg.FromBin(bin);
        mTeamList.Remove(msg.team_idx);
        // Computed before myTeamInfo is nulled, because the hide-window step at the end still
        // needs it.
        bool isMyTeam = myTeamInfo != null && myTeamInfo.obj_idx == msg.team_idx;
        if (isMyTeam)
        {
            mTeamInstanceProcess.Clear();
            myTeamInfo = null;
        }

        if (OnRemoveTeamCallback != null)
        {
            OnRemoveTeamCallback(msg.team_idx);
        }
		
		// This runs only when the local team is deleted.
		if (isMyTeam && HideTeamLikeWindowCallback != null)
		{
			// Runs after OnRemoveTeamCallback, so list listeners have updated before the team
			// windows close.
			HideTeamLikeWindowCallback();
            ly.ui.UINotifyMessageManager.GetInstance().ShowMessage("您已经从战队中被移除!");
		}
    }

    /// <summary>
    /// Writes the badge item into slot dst_index of the local member; nothing is stored and no
    /// callback fires if the local member is not cached.
    /// </summary>
    protected void ProcessNotifyCharBadgeInfo(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyCharBadgeInfo msg = new zenvodor.protocol.ss2c.NotifyCharBadgeInfo();
        msg.FromBin(bin);

        zenvodor.app.team.TeamMemberInfoForClient member = GetMyMemberInfo();
        if (member != null)
        {
            // dst_index indexes the badge_items array directly, without comparing it to
            // badge_slot_count.
            member.badge.badge_items[msg.dst_index] = msg.badge_item_idx;

            if (OnNotifyCharBadgeInfoCallback != null)
            {
                OnNotifyCharBadgeInfoCallback(msg.dst_index);
            }
        }
    }

    /// <summary>
    /// Changes honor_point, star_level and light_rate in place on the cached object, so earlier
    /// references see the change; the callback fires even when the member is unknown.
    /// </summary>
    protected void ProcessNotifyTeamUpdateMemberInfo(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamUpdateMemberInfo msg = new zenvodor.protocol.ss2c.NotifyTeamUpdateMemberInfo();
        msg.FromBin(bin);

        if (mMemberList.ContainsKey(msg.char_idx))
        {
            zenvodor.app.team.TeamMemberInfoForClient member = mMemberList[msg.char_idx];
            member.honor_point = msg.honor_point;
            member.star_level = msg.star_level;
            member.light_rate = msg.light_rate;
        }

        if (OnNotifyTeamMemberInfoCallback != null)
        {
            OnNotifyTeamMemberInfoCallback(msg.char_idx);
        }
    }

    /// <summary>
    /// Replaces the member dictionary for the message's battle type and records its master.
    /// </summary>
    protected void ProcessNotifyTeamBattleMemberList(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamBattleMemberList msg = new zenvodor.protocol.ss2c.NotifyTeamBattleMemberList();
        msg.FromBin(bin);
        Dictionary<uint, zenvodor.app.team.MemberBaseInfo> dic = null;
		if (mBattleMemberGroup.ContainsKey(msg.team_battle_type))
        {
            dic = mBattleMemberGroup[msg.team_battle_type];
        }
        if (dic != null)
        {
            // The dictionary is cleared before filling, so battle members missing from the message
            // are dropped.
            dic.Clear();
            for (uint n = 0; n < msg.member_count; n++)
            {
                if (dic.ContainsKey(msg.battle_member_infos[n].char_idx))
                {
                    dic[msg.battle_member_infos[n].char_idx] = msg.battle_member_infos[n];
                }
                else
                {
                    dic.Add(msg.battle_member_infos[n].char_idx, msg.battle_member_infos[n]);
                }
            }
        }
		// The master is recorded even for a battle type that has no member dictionary.
		if (mBattleHosts.ContainsKey(msg.team_battle_type))
		{
			mBattleHosts[msg.team_battle_type] = msg.master_idx; 
		}
		else
		{
			mBattleHosts.Add(msg.team_battle_type,msg.master_idx);
		}

        // The same callback is used for every battle type, including challenge and enemy lists.
        if (OnNotifyTeamSequenceMemberListCallback != null)
        {
            OnNotifyTeamSequenceMemberListCallback();
        }
    }

	/// <summary>
	/// Updates only the master of one battle type and passes that type to the listener.
	/// </summary>
	protected void ProcessNotifyTeamUpdateBattleMaster(Net.ByteArray bin)
	{
		zenvodor.protocol.ss2c.NotifyTeamUpdateBattleMaster msg = new zenvodor.protocol.ss2c.NotifyTeamUpdateBattleMaster();
		msg.FromBin(bin);

		if (mBattleHosts.ContainsKey(msg.team_battle_type))
		{
			mBattleHosts[msg.team_battle_type] = msg.master_idx;
		}
		else
		{
			mBattleHosts.Add(msg.team_battle_type,msg.master_idx);
		}


		if (OnNotifyTeamUpdateBattleMasterCallback != null)
		{
			OnNotifyTeamUpdateBattleMasterCallback(msg.team_battle_type);
		}
	}

    /// <summary>
    /// Inserts or replaces one battle member in its type's dictionary; an unknown type stores
    /// nothing but still fires the callback.
    /// </summary>
    protected void ProcessNotifyTeamUpdateBattleMember(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamUpdateBattleMember msg = new zenvodor.protocol.ss2c.NotifyTeamUpdateBattleMember();
        msg.FromBin(bin);
        Dictionary<uint, zenvodor.app.team.MemberBaseInfo> dic = null;
        if (mBattleMemberGroup.ContainsKey(msg.team_battle_type))
        {
            dic = mBattleMemberGroup[msg.team_battle_type];
        }
        if (dic != null)
        {
            if (dic.ContainsKey(msg.battle_member_info.char_idx))
            {
                dic[msg.battle_member_info.char_idx] = msg.battle_member_info;
            }
            else
            {
                dic.Add(msg.battle_member_info.char_idx, msg.battle_member_info);
            }
        }

        if (OnNotifyTeamSequenceMemberListCallback != null)
        {
            OnNotifyTeamSequenceMemberListCallback();
        }
    }

    /// <summary>
    /// Removes one battle member from its type's dictionary if present; the callback fires whether
    /// or not anything was removed.
    /// </summary>
    public void ProcessNotifyTeamDeleteBattleMember(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamDeleteBattleMember msg = new zenvodor.protocol.ss2c.NotifyTeamDeleteBattleMember();
        msg.FromBin(bin);
        Dictionary<uint, zenvodor.app.team.MemberBaseInfo> dic = null;
        if (mBattleMemberGroup.ContainsKey(msg.team_battle_type))
        {
            dic = mBattleMemberGroup[msg.team_battle_type];
        }
        if (dic != null && dic.ContainsKey(msg.char_idx))
        {
            dic.Remove(msg.char_idx);
        }

        if (OnNotifyTeamSequenceMemberListCallback != null)
        {
            OnNotifyTeamSequenceMemberListCallback();
        }
    }

    /// <summary>
    /// Replaces all instance progress; a repeated instance_type_idx keeps the later entry.
    /// </summary>
    public void ProcessNotifyTeamSequenceProcessList(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamSequenceProcessList msg = new zenvodor.protocol.ss2c.NotifyTeamSequenceProcessList();
        msg.FromBin(bin);

        mTeamInstanceProcess.Clear();

        for (byte n = 0; n < msg.instance_count; n++)
        {
            if (mTeamInstanceProcess.ContainsKey(msg.instance_info[n].instance_type_idx))
            {
                mTeamInstanceProcess[msg.instance_info[n].instance_type_idx] = msg.instance_info[n];
            }
            else
            {
                mTeamInstanceProcess.Add(msg.instance_info[n].instance_type_idx, msg.instance_info[n]);
            }
        }

        if (OnNotifyTeamSequenceProcessListCallback != null)
        {
            OnNotifyTeamSequenceProcessListCallback();
        }
    }

    /// <summary>
    /// Updates progress for a single instance.
    /// </summary>
    public void ProcessNotifyTeamUpdateSequenceInfo(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamUpdateSequenceInfo msg = new zenvodor.protocol.ss2c.NotifyTeamUpdateSequenceInfo();
        msg.FromBin(bin);


        // Only instances already listed are updated; an instance_type_idx not seen in the full
        // list is dropped, though the callback still fires.
        if (mTeamInstanceProcess.ContainsKey(msg.process_info.instance_type_idx))
        {
            mTeamInstanceProcess[msg.process_info.instance_type_idx] = msg.process_info;
        }

        if (OnNotifyTeamSequenceProcessListCallback != null)
        {
            OnNotifyTeamSequenceProcessListCallback();
        }
    }

    /// <summary>
    /// Builds a new enemy team info from the match reply and refills the enemy battle member
    /// dictionary.
    /// </summary>
    public void ProcessRepTeamChallengeMatchResult(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.RepTeamChallengeMatchResult msg = new zenvodor.protocol.ss2c.RepTeamChallengeMatchResult();
        msg.FromBin(bin);

        // A new object is created for each match, so references to the previous enemy info keep
        // the old team.
        enemyTeamInfo = new zenvodor.app.team.TeamInformation();
        enemyTeamInfo.obj_idx = msg.team_idx;
        enemyTeamInfo.name = msg.team_name;
        enemyTeamInfo.rank_no = msg.rank_num;
        Dictionary<uint, zenvodor.app.team.MemberBaseInfo> dic = null;
		if (mBattleMemberGroup.ContainsKey((byte)zenvodor.app.EnumDef.TeamBattleType.TeamBattleType_ManorPKEnemy))
        {
			dic = mBattleMemberGroup[(byte)zenvodor.app.EnumDef.TeamBattleType.TeamBattleType_ManorPKEnemy];
        }
        if (dic != null)
        {
            dic.Clear();
            for (ushort n = 0; n < msg.member_count; n++)
            {
                dic.Add(msg.battle_member_infos[n].char_idx, msg.battle_member_infos[n]);
            }
        }

        if (OnRepTeamChallengeMatchResultCallback != null)
        {
            OnRepTeamChallengeMatchResultCallback();
        }
    }

    /// <summary>
    /// Copies both challenge counters into own team info when it exists and fires the general team
    /// update callback.
    /// </summary>
    protected void ProcessNotifyTeamUpdateChallengeTime(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamUpdateChallengeTime msg = new zenvodor.protocol.ss2c.NotifyTeamUpdateChallengeTime();
        msg.FromBin(bin);


        if (myTeamInfo != null)
        {
            myTeamInfo.left_challenge_time = msg.left_challenge_time;
            myTeamInfo.left_challenge_buy_time = msg.left_challenge_buy_time;
        }

        if (OnUpdateMyTeamInfoCallback != null)
        { 
            OnUpdateMyTeamInfoCallback();
        }
    }

    /// <summary>
    /// Stores the cooldown scaled by 1000, so a server value of 30 is kept as 30000.
    /// </summary>
    protected void ProcessNotifyTeamUpdateChallengeCd(Net.ByteArray bin)
    {
        zenvodor.protocol.ss2c.NotifyTeamUpdateChallengeCd msg = new zenvodor.protocol.ss2c.NotifyTeamUpdateChallengeCd();
        msg.FromBin(bin);

        // The product is uint arithmetic, so values above about 4.29 million wrap around.
        mChallengeCDReaminTime = msg.challenge_cd_remain_time * 1000;

        if (OnNotifyTeamUpdateChallengeCdCallback != null)
            OnNotifyTeamUpdateChallengeCdCallback();
    }

	/// <summary>
	/// Stores the own team's new rank and fires the general team update callback.
	/// </summary>
	protected void ProcessNotifyTeamUpdateChallengeRank(Net.ByteArray bin)
	{
		zenvodor.protocol.ss2c.NotifyTeamUpdateChallengeRank msg = new zenvodor.protocol.ss2c.NotifyTeamUpdateChallengeRank();
		msg.FromBin(bin);

		if(myTeamInfo != null)
		{
			myTeamInfo.rank_no = msg.rank_no;
		}

		if (OnUpdateMyTeamInfoCallback != null)
		{
			OnUpdateMyTeamInfoCallback();
		}
	}

	/// <summary>
	/// Reacts only to badge storage; the new slot count is taken from toIndex.
	/// </summary>
	protected void OnNotifyBagUnLockCallback(zenvodor.app.item.ItemStorageType group, ushort fromIndex, ushort toIndex)
    {
		if (group == zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_BADGE_ITEM)
		{
			zenvodor.app.team.TeamMemberInfoForClient member = GetMyMemberInfo();
			if (member != null)
			{
				// toIndex is cast to byte, so only its low eight bits are kept.
				member.badge.badge_slot_count = (byte)toIndex;
			}
			if (OnNotifyBadgeUnLockCallback != null)
			{
				OnNotifyBadgeUnLockCallback();
			}
		}
    }

    #endregion

    /// <summary>
    /// Sorts teams by level, highest first; for equal levels the team with fewer members comes
    /// first.
    /// </summary>
    public class TeamListCompare : IComparer<zenvodor.app.team.RepTeamListElem>
    {
        public int Compare(zenvodor.app.team.RepTeamListElem x, zenvodor.app.team.RepTeamListElem y)
        {
            // A null element sorts after every non-null one.
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }
            if (x.team_info_for_list.level > y.team_info_for_list.level)
            {
                return -1;
            }
            else if (x.team_info_for_list.level < y.team_info_for_list.level)
            {
                return 1;
            }
            else
            {
                // Equal member counts also return -1 here.
                if (x.team_info_for_list.member_count <= y.team_info_for_list.member_count)
                {
                    return -1;
                }

                return 1;
            }

        }
    }
}
}
