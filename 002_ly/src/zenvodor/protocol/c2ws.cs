/*
 * Defines client-to-world-server request message ids and the request packets that carry them. Each
 * packet class derives from PackBaseCTS and sets header to its id in its constructor; its ToBin
 * writes base.ToBin() first, then its own fields in declaration order, and returns the bytes to
 * send. Requests with no payload, such as guild info, disband and level-up, send only the base
 * bytes. The guild and team notice requests send a length prefix followed by at most 61 bytes.
 */
using System;
using System.Text;

namespace zenvodor.protocol 
{
public class c2ws 
{
    //角色登陆游戏 
    public const ushort kMSGIDX_REQ_ENTERGAME = 4001;
    //进入场景
    public const ushort kMSGIDX_ENTER_SCENE = 4002;
    //帮会取消申请
    public const ushort kMSGIDX_REQ_GUILD_CANCEL_APPLY = 4021;
    //帮会信息
    public const ushort kMSGIDX_REQ_GUILD_INFO = 4022;
    //请求帮会任命
    public const ushort kMSGIDX_REQ_GUILD_ADMIN_APPOINT = 4023;
    //公告更新
    public const ushort kMSGIDX_REQ_GUILD_UPDATE_NOTICE = 4024;
    //离开帮会
    public const ushort kMSGIDX_REQ_GUILD_LEAVE = 4025;
    //解散帮会
    public const ushort kMSGIDX_REQ_GUILD_DISBAND = 4026;
	//帮会技能升级
    public const ushort kMSGIDX_REQ_GUILD_SKILL_RESEARCH = 4027;
	//帮会升级
    public const ushort kMSGIDX_REQ_GUILD_LEVELUP = 4028;

    //队伍相关
    public const ushort kMSGIDX_REQ_TEAM_CANCEL_APPLY = 4031;      /// 取消组队申请请求
    public const ushort kMSGIDX_REQ_TEAM_HANDLE_APPLY = 4032;      /// 处理组队申请请求
    public const ushort kMSGIDX_REQ_TEAM_UPDATE_NOTICE = 4033;     /// 更新组队公告请求   
    public const ushort kMSGIDX_REQ_TEAM_LEAVE = 4034;             /// 队伍离开请求

	//活跃度信息请求
	public const ushort kMSGIDX_REQ_ACTIVITY_MSG_LIST = 4010;




    //请求活跃度列表
    public class ReqActivityMsgList : PackBaseCTS
    {
        public ReqActivityMsgList()
        {
            // No payload fields and no ToBin of its own, so serialising uses PackBaseCTS's output
            // with this header.
            header = kMSGIDX_REQ_ACTIVITY_MSG_LIST;
        }

    }


	
	
	
    public class ReqEnterGame : PackBaseCTS
    {
		public  uint	obj_idx;
		public ReqEnterGame()
        {
            header = kMSGIDX_REQ_ENTERGAME;
        }
        /// <summary>
        /// Declared without override, so it hides the base ToBin; the caller must hold a
        /// ReqEnterGame-typed reference for obj_idx to be written.
        /// </summary>
        public Byte[] ToBin()
        {
			Net.ByteArray	bin = new Net.ByteArray();
			bin.Put( base.ToBin() );
			bin.Put( obj_idx ); 
			return  bin.GetData();
        }
    };


    public class ReqGuildCancelApply : PackBaseCTS
    {
        /// <summary>
        /// A 64-bit id, unlike the 32-bit character ids in the other requests here.
        /// </summary>
        public ulong guild_idx;
        public ReqGuildCancelApply()
        {
            header = kMSGIDX_REQ_GUILD_CANCEL_APPLY;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            bin.Put(guild_idx);
            return bin.GetData();
        }
    };


    public class ReqGuildInfo : PackBaseCTS
    {
        public ReqGuildInfo()
        {
            header = kMSGIDX_REQ_GUILD_INFO;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            return bin.GetData();
        }
    };

    public class ReqGuildUpdateNotice : PackBaseCTS
    {
        /// <summary>
        /// The caller sets this to the number of notice bytes to send; it must be at most the
        /// length of notice, 61, or the loop in ToBin indexes past the array and throws.
        /// </summary>
        public ushort    notice_size;
        public byte[]   notice;

        public ReqGuildUpdateNotice()
        {
            // Fixed 61-byte buffer that the caller fills before setting notice_size.
            notice = new byte[61];
            header = kMSGIDX_REQ_GUILD_UPDATE_NOTICE;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            bin.Put(notice_size);
            // Only the first notice_size bytes are written; with notice_size 0 the packet holds
            // just the base bytes and the zero length.
            for (ushort i = 0; i < notice_size; ++i)
            {
                bin.Put(notice[i]);
            }
            return bin.GetData();
        }
    };

    public class ReqGuildLeave : PackBaseCTS
    {
        public uint char_idx;

        public ReqGuildLeave()
        {
            header = kMSGIDX_REQ_GUILD_LEAVE;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            bin.Put(char_idx);
            return bin.GetData();
        }
    };

    public class ReqGuildAdminAppoint : PackBaseCTS
    {
        public uint     char_idx;       // 被任命人
        public byte     rank_idx;       // 被任命职位

        public ReqGuildAdminAppoint()
        {
            header = kMSGIDX_REQ_GUILD_ADMIN_APPOINT;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            bin.Put(char_idx);
            // The appointed rank goes after the character id as a single byte.
            bin.Put(rank_idx);
            return bin.GetData();
        }
    };

    public class ReqGuildDisband : PackBaseCTS
    {
        public ReqGuildDisband()
        {
            header = kMSGIDX_REQ_GUILD_DISBAND;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            return bin.GetData();
        }
    };

	
	
    public class ReqGuildSkillResearch : PackBaseCTS
    {
        public uint skill_type;
        public ReqGuildSkillResearch()
        {
            header = kMSGIDX_REQ_GUILD_SKILL_RESEARCH;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            bin.Put(skill_type);
            return bin.GetData();
        }
    };
	public class ReqGuildLevelup : PackBaseCTS
    {
        public ReqGuildLevelup()
        {
            header = kMSGIDX_REQ_GUILD_LEVELUP;
        }
        public Byte[] ToBin()
        {
            Net.ByteArray bin = new Net.ByteArray();
            bin.Put(base.ToBin());
            return bin.GetData();
        }
    };
	
	
	
/// 取消组队申请请求
public class ReqTeamCancelApply : PackBaseCTS
{
	/// <summary>
	/// A 64-bit team id, written after the base bytes just like the guild id in the guild cancel
	/// request.
	/// </summary>
	public ulong team_idx;
    public ReqTeamCancelApply()
    {
        header = kMSGIDX_REQ_TEAM_CANCEL_APPLY;
    }
    public Byte[] ToBin()
    {
        Net.ByteArray bin = new Net.ByteArray();
        bin.Put(base.ToBin());
        bin.Put(team_idx);
        return bin.GetData();
    }
}

/// 队伍处理组队申请请求
public class ReqTeamHandleApply : PackBaseCTS
{
    public uint		char_idx;	/// 申请组队的对方角色索引
	public byte		handle_type;/// 处理类型（0：拒绝；1：接受；2：忽略）
    public ReqTeamHandleApply()
    {
        header = kMSGIDX_REQ_TEAM_HANDLE_APPLY;
    }
    public Byte[] ToBin()
    {
        Net.ByteArray bin = new Net.ByteArray();
        bin.Put(base.ToBin());
        bin.Put(char_idx);
        // One byte for the handling choice, written after the applicant's id.
        bin.Put(handle_type);
        return bin.GetData();
    }
}

/// 队伍公告更新请求
public class ReqTeamUpdateNotice : PackBaseCTS
{
    public const int MAX_NOTICE_LENGTH = 61;

    /// <summary>
    /// Private and recomputed on every ToBin call from the encoded notice, so callers cannot set
    /// it.
    /// </summary>
    private ushort		notice_size;
	public string	notice;
    public ReqTeamUpdateNotice()
    {
        notice = "";
        header = kMSGIDX_REQ_TEAM_UPDATE_NOTICE;
    }
    public Byte[] ToBin()
    {
        Net.ByteArray bin = new Net.ByteArray();
		byte[]  notice_bin  = System.Text.Encoding.UTF8.GetBytes(notice);
        // The length counts UTF-8 bytes, capped at 61: a 20-letter ASCII notice sends 20, while 30
        // three-byte characters encode to 90 bytes and send 61.
        notice_size = (ushort)Math.Min(MAX_NOTICE_LENGTH, notice_bin.Length);
        bin.Put(base.ToBin());
		bin.Put(notice_size);
        // Uses the same cap as notice_size, so the length prefix always equals the number of bytes
        // written after it.
        for (int i = 0; i < MAX_NOTICE_LENGTH && i < notice_bin.Length; ++i)
            bin.Put(notice_bin[i]);
        return bin.GetData();
    }
}

/// 队伍成员离开请求
public class ReqTeamLeave : PackBaseCTS
{
	public uint		char_idx;	/// 离开的角色索引  （可为本人或队长）
    public ReqTeamLeave()
    {
        header = kMSGIDX_REQ_TEAM_LEAVE;
    }
    public Byte[] ToBin()
    {
        Net.ByteArray bin = new Net.ByteArray();
        bin.Put(base.ToBin());
        // Only the departing character's id follows the base bytes.
        bin.Put(char_idx);
        return bin.GetData();
    }
}
};
}
