/*
 * Holds guild limits and maps a member's rank to a bit set of rights, which is tested against
 * EGuildMemberRight flags. The rank byte is switched on directly, with no lookup table.
 */
using System;
using System.Runtime.CompilerServices;
using zenvodor.app;
using zenvodor.app.unit;

namespace zenvodor.app.guild
{
    public class GuildDef
    {
        /// <summary>
        /// 无效公会ID
        /// </summary>
        public const int INVALID_GUILD_ID = 0;

        /// <summary>
        /// 公会名称最大长度（8中文 or 18是英）
        /// </summary>
        public const int MAX_GUILD_NAME_LENGTH = 18;

        /// <summary>
        /// 提出时的传播内容长度
        /// </summary>
        public const int MAX_GUILD_NOTICE_LENGTH = 60;

        /// <summary>
        /// 公会满级时，最大的技能个数
        /// </summary>
        public const int MAX_GUILD_SKILL_COUNT = 4;

        public const int MAX_GUILD_MEMBER_COUNT = 60;
        public const int MAX_GUILD_APPLY_MEMBER_COUNT = 30;
        public const int MAX_GUILD_LEVEL = 10;
        public const int MAX_GUILD_VICE_LEADER_COUNT = 2;
        public const int MAX_GUILD_SEC_VICE_LEADER_COUNT = 4;
        public const int GUILD_CREATE_CONSUME_SILVER = 50000;
        public const int MIN_GUILD_LEVEL_LIMIT = 15;
        public const int MAX_GUILD_APPLY_AMOUNT = 3;
        /// <summary>
        /// 2,000,000,000 stays below int.MaxValue (2,147,483,647), so these caps fit in an int.
        /// </summary>
        public const int MAX_GUILD_CONTRIBUTE_AMOUNT = 2000000000;
        public const int MAX_GUILD_FUND_AMOUNT = 2000000000;


        // Bits of GetGuildMemberRights (GuildMemberRights.GMR_APPOINT is 4).
        public enum EGuildMemberRight : ushort
        {
            EGMR_PRIMARY = 1,
            EGMR_NOTICE = 2,
        }

        /// <summary>
        /// 定义所有公会成员各职位的权限
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UInt16 GetGuildMemberRights(byte rank_idx)
        {
            // Each rank gets a fixed mask. For example, 17 (rank 3) has EGMR_PRIMARY (1) set but
            // not EGMR_NOTICE (2). 247 and 239, for ranks 2 and 1, include both bits, and 16, for
            // ranks 4 and 5, includes neither. Any rank outside 1 to 5 gets 0, meaning no rights.
            switch (rank_idx)
            {
                case 5:
                    return 16;
                case 4:
                    return 16;
                case 3:
                    return 17;
                case 2:
                    return 247;
                case 1:
                    return 239;
                default:
                    return 0;
            }

        }
    }
}
