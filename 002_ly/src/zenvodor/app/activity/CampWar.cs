/*
 * Decodes camp-war activity records sent by the server from a Net.ByteArray. Each record class has
 * public fields and a FromBin that takes them off the buffer one call after another in declaration
 * order, so the order of those calls is the wire layout. CampWarPlayerActivityInfo embeds a
 * CampWarMemberInfo and reads it first, before its own win, reward and healing counters. Player
 * names are fixed 25-byte fields read with GetStringData. CampWarDef holds a shared limit and the
 * enums for the window's two sides and a room's state.
 */
using Net;

namespace zenvodor.app.activity
{
public class CampWarDef
{
	/// <summary>
	/// Declared static rather than const, so its value can be reassigned at run time.
	/// </summary>
	public static 	int	EC_CURE_MAX_TIMES = 3;

	// The two camps' sides in the window.
	public enum EC_GROUP_TYPE
	{
		ECGT_LEFT = 1,
		ECGT_RIGHT = 2,
	}

	// camp_war_state of a room.
	public enum EC_ACTIVITY_STATE
	{
		ECAS_ROOM_AUDITION = 1,
	}
}	

public class CampWarMemberInfo
{
	public uint				char_id;			// 用户id
	public string			char_name;			// 用户昵称
	public ushort			char_level;			// 用户等级
	public byte				camp_war_type;		// 玩家活动相关定义为cametype+4 1:敢死队 5:治疗师
	public uint				char_hp;			// 玩家血量
	public uint				char_hp_max;		// 玩家血量上限
	public byte				char_interval;		// 1资源矿 2活动场景

	/// <summary>
	/// The name takes a fixed 25 bytes between char_id and char_level; every later read depends on
	/// that width matching the sender's.
	/// </summary>
	public void FromBin(ByteArray bin)
	{
		bin.Get_(out char_id);
		char_name = bin.GetStringData(25);
		bin.Get_(out char_level);
		bin.Get_(out camp_war_type);
		bin.Get_(out char_hp);
		bin.Get_(out char_hp_max);
		bin.Get_(out char_interval);
	}

}

public class CampWarPlayerActivityInfo
{
	public CampWarMemberInfo	member_info;			// 自己信息
	public ushort				skill_count_max;		// 技能最大使用次数
	public ushort				cur_win_count;			// 当前连胜场次
	public ushort				win_count_total;		// 胜利场次
	public ushort				lose_count_total;		// 失败场次
	public uint					honor;					// 荣誉
	public uint					silver;					// 银币
	public byte					blood_count;			// 已经回血次数： 0未回血，1 已小回血，2已大回血	
	public byte					state;					// 活动场景状态

	/// <summary>
	/// Allocates member_info here because FromBin fills the existing object in place rather than
	/// creating one.
	/// </summary>
	public CampWarPlayerActivityInfo()
	{
		member_info = new CampWarMemberInfo();
	}

	public void FromBin(ByteArray bin)
	{
		// The member block comes first on the wire, so it must be read before the counters that
		// follow.
		member_info.FromBin(bin);
		bin.Get_(out skill_count_max);
		bin.Get_(out cur_win_count);
		bin.Get_(out win_count_total);
		bin.Get_(out lose_count_total);
		bin.Get_(out honor);
		bin.Get_(out silver);
		bin.Get_(out blood_count);
		bin.Get_(out state);
	}

}

public class CampWarContinueWinInfoForClient
{
	public uint				char_id;		 // 用户id
	public string			name;			 // 用户昵称
	public ushort			win_count;		 // 连胜场次
	public ushort			rank;			 // 连胜排名

	/// <summary>
	/// Same id, 25-byte name layout as the member record, followed by two ushort counters.
	/// </summary>
	public void FromBin(ByteArray bin)
	{
		bin.Get_(out char_id);
		name = bin.GetStringData(25);
		bin.Get_(out win_count);
		bin.Get_(out rank);
	}
	
}


public class CampWarBattleReportScoreInfo
{
	public	ushort			continue_win;	// 本次连胜场次
	public	uint			honor;			// 荣誉
	public	uint			silver;			// 银币
	public	ushort			loser_win_count;// 击败的玩家连胜场次

	/// <summary>
	/// Four fields with no name; reads two ushorts around two uints in this exact order.
	/// </summary>
	public void FromBin(ByteArray bin)
	{
		bin.Get_(out continue_win);
		bin.Get_(out honor);
		bin.Get_(out silver);
		bin.Get_(out loser_win_count);
	}
};

public class CampWarReportCampInfo
{
	public	uint			char_id;
	public	string			name;
	public	byte			camp_type;

	/// <summary>
	/// The one-byte camp_type is the last field, read after the 25-byte name.
	/// </summary>
	public void FromBin(ByteArray bin)
	{
		bin.Get_(out char_id);
		name = bin.GetStringData(25);
		bin.Get_(out camp_type);
	}
}
};
