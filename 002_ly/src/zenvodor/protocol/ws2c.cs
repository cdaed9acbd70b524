/*
 * Defines server-to-client message ids, the enter-game result codes and one packet class per
 * notification, each built on PackBaseSTC. A receiver creates the packet object and calls its
 * FromBin with a ByteArray. Every FromBin first runs base.FromBin and then pulls its own fields
 * off the same stream in declaration order, so the stream position carries over from one read to
 * the next. Nested records are allocated in constructors and filled in place. Because each FromBin
 * is declared with new rather than override, this decoding only happens when the call is made
 * through the concrete packet type.
 */
using System;
using Net;
using TextEncode;
using zenvodor;
using zenvodor.app;

namespace zenvodor.protocol
{
    public class ws2c
    {
        /// <summary>
        /// Members take implicit values counting from 0 in declaration order, so
        /// E_FAILED_UNKNOWERROR is 0 and E_SUCCESS is 1; inserting or reordering members renumbers
        /// everything after that point.
        /// </summary>
        public enum EEnterGameResult
        {
            E_FAILED_UNKNOWERROR,
            E_SUCCESS,
            E_FAILED_SERVERINTERNALERROR,
            E_FAILED_ACCOUNTNOTEXISTCHAR,
            E_FAILED_CHARNOTEXIST,
            E_FAILED_NOTSSLOADBEARING,
            E_FAILED_SCENENOTEXIST,
            E_FAILED_NEEDRENAME
        }

        /// <summary>
        /// Ids are grouped by feature: guild notifications take 14251 to 14261, team ones 14265 to
        /// 14272 and activity ones 14290 to 14293. A new id must not reuse any existing value.
        /// </summary>
        public const ushort kMSGIDX_REP_ENTERGAME = 14001;

        public const ushort kMSGIDX_REP_CLIENT_HOT_UPDATE = 14010;

        public const ushort kMSGIDX_REP_CHAT = 14098;

        public const ushort kMSGIDX_NOTIFY_MESSAGE = 14099;

        public const ushort kMSGIDX_REP_OTHER_PLAYER_INFO = 14055;

        public const ushort kMSGIDX_NOTIFY_APPLY_GUILD_RESULT = 14251;

        public const ushort kMSGIDX_NOTIFY_GUILD_REMOVE_APPLY_MEMBER = 14252;

        public const ushort kMSGIDX_UPDATE_GUILD_INFO = 14253;

        public const ushort kMSGIDX_NOTIFY_GUILD_NOTICE_UPDATED = 14254;

        public const ushort kMSGIDX_NOTIFY_GUILD_REMOVE_MEMBER = 14255;

        public const ushort kMSGIDX_NOTIFY_GUILD_UPDATE_MEMBER = 14256;

        public const ushort kMSGIDX_NOTIFY_GUILD_DELETE = 14257;

        public const ushort kMSGIDX_NOTIFY_GUILD_ADD_EVENT = 14258;

        public const ushort kMSGIDX_NOTIFY_GUILD_SKILL_UPDATE = 14259;

        public const ushort kMSGIDX_UPDATE_GUILD_LIST_INFO = 14260;

        public const ushort kMSGIDX_NOTIFY_CHAR_GUILD_INFO = 14261;

        public const ushort kMSGIDX_NOTIFY_ACTIVITY_STAT = 14290;

        public const ushort kMSGIDX_NOTIFY_ADD_ACTIVITY_MSG = 14291;

        public const ushort kMSGIDX_NOTIFY_DELETE_ACTIVITY_MSG = 14292;

        public const ushort kMSGIDX_NOTIFY_ACTIVITY_MSG_LIST = 14293;

        public const ushort kMSGIDX_NOTIFY_CROSS_SERVER = 14007;

        public const ushort kMSGIDX_NOTIFY_APPLY_TEAM_RESULT = 14265;

        public const ushort kMSGIDX_NOTIFY_TEAM_NOTICE_UPDATED = 14266;

        public const ushort kMSGIDX_NOTIFY_TEAM_REMOVE_MEMBER = 14267;

        public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_MEMBER = 14268;

        public const ushort kMSGIDX_NOTIFY_TEAM_DELETE = 14269;

        public const ushort kMSGIDX_NOTIFY_CHAR_TEAM_INFO = 14270;

        public const ushort kMSGIDX_NOTIFY_TEAM_REMOVE_APPLY_MEMBER = 14271;

        public const ushort kMSGIDX_UPDATE_TEAM_INFO = 14272;

        public class NotifyAddActivityMsg : PackBaseSTC
        {
            /// <summary>
            /// Allocated in the constructor so FromBin can decode into it in place; calling FromBin
            /// on an instance whose msg is null would throw.
            /// </summary>
            public zenvodor.app.activity.ActivityMsgForClient msg;

            public NotifyAddActivityMsg()
            {
                this.msg = new zenvodor.app.activity.ActivityMsgForClient();
                this.header = kMSGIDX_NOTIFY_ADD_ACTIVITY_MSG;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // msg is decoded right after the base part, continuing from wherever base.FromBin
                // left the stream.
                this.msg.FromBin(bin);
            }
        }

        public class NotifyActivityMsgList : PackBaseSTC
        {
            /// <summary>
            /// Element count sent ahead of the list; it decides how many records follow in the
            /// stream.
            /// </summary>
            public uint count;

            public zenvodor.app.activity.ActivityMsgForClient[] msg_list;

            public NotifyActivityMsgList()
            {
                this.header = kMSGIDX_NOTIFY_ACTIVITY_MSG_LIST;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.count);
                // With a zero count no array is created, so msg_list keeps its previous value,
                // which is null on a fresh object; readers must check for null rather than expect
                // an empty array.
                if (this.count > 0U)
                {
                    this.msg_list = new zenvodor.app.activity.ActivityMsgForClient[this.count];
                    // Both sides are widened to long so the int index and uint count compare
                    // without a signed/unsigned mismatch. For a count of 3, records 0, 1 and 2 are
                    // decoded back to back from the same stream.
                    for (int i = 0; (long)i < (long)((ulong)this.count); i++)
                    {
                        this.msg_list[i] = new zenvodor.app.activity.ActivityMsgForClient();
                        // Records are read sequentially from the shared stream, so each element's
                        // FromBin must leave bin at the start of the next one.
                        this.msg_list[i].FromBin(bin);
                    }
                }
            }
        }

        public class NotifyDeleteActivityMsg : PackBaseSTC
        {
            public uint msg_idx;

            public NotifyDeleteActivityMsg()
            {
                this.header = kMSGIDX_NOTIFY_DELETE_ACTIVITY_MSG;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.msg_idx);
            }
        }

        public class NotifyClientHotUpdate : PackBaseSTC
        {
            public NotifyClientHotUpdate()
            {
                this.header = kMSGIDX_REP_CLIENT_HOT_UPDATE;
            }

            /// <summary>
            /// Reads only the base part; this packet carries no fields of its own.
            /// </summary>
            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
            }
        }

        public class NotifyCharGuildInfo : PackBaseSTC
        {
            public zenvodor.app.guild.GuildInfo guild_info;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // guild_info must already exist, which the constructor ensures, and its FromBin
                // reads straight on from the end of the base part.
                this.guild_info.FromBin(bin);
            }

            public NotifyCharGuildInfo()
            {
                this.guild_info = new zenvodor.app.guild.GuildInfo();
            }
        }

        public class UpdateGuildInfo : PackBaseSTC
        {
            public zenvodor.app.guild.GuildInfoForUpdate base_info;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                this.base_info.FromBin(bin);
            }

            public UpdateGuildInfo()
            {
                this.base_info = new zenvodor.app.guild.GuildInfoForUpdate();
            }
        }

        public class UpdateGuildListInfo : PackBaseSTC
        {
            public zenvodor.app.guild.GuildInfoForList base_info;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                this.base_info.FromBin(bin);
            }

            public UpdateGuildListInfo()
            {
                this.base_info = new zenvodor.app.guild.GuildInfoForList();
            }
        }

        public class NotifyGuildUpdateMember : PackBaseSTC
        {
            public zenvodor.app.guild.GuildMemberInfo member_info;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // Decodes into the same member_info instance on every call rather than allocating
                // a new one.
                this.member_info.FromBin(bin);
            }

            public NotifyGuildUpdateMember()
            {
                this.member_info = new zenvodor.app.guild.GuildMemberInfo();
            }
        }

        public class NotifyGuildNoticeUpdated : PackBaseSTC
        {
            /// <summary>
            /// Length prefix read before the text; its value is passed to GetStringData as the
            /// amount to read.
            /// </summary>
            public ushort notice_size;

            /// <summary>
            /// Stays null until FromBin runs, since this class has no constructor.
            /// </summary>
            public string notice;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.notice_size);
                // The ushort is widened to int for GetStringData, so any length from 0 to 65535
                // passes through unchanged.
                this.notice = bin.GetStringData((int)this.notice_size);
            }
        }

        public class NotifyApplyGuildResult : PackBaseSTC
        {
            public ulong guild_idx;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.guild_idx);
            }
        }

        public class NotifyGuildRemoveMember : PackBaseSTC
        {
            public uint char_idx;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.char_idx);
            }
        }

        public class NotifyGuildRemoveApplyMember : PackBaseSTC
        {
            public ulong guild_idx;

            public uint char_idx;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // The guild id is read before the character id, and their out types differ (ulong,
                // then uint), so swapping the calls would select different Get_ overloads and
                // misalign both values.
                bin.Get_(out this.guild_idx);
                bin.Get_(out this.char_idx);
            }
        }

        public class NotifyGuildDelete : PackBaseSTC
        {
            public ulong guild_idx;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.guild_idx);
            }
        }

        public class NotifyGuildSkillUpdate : PackBaseSTC
        {
            public uint skill_idx;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.skill_idx);
            }
        }

        public class NotifyActivityStat : PackBaseSTC
        {
            public ushort activity_type;

            public ushort activity_stat;

            public ushort activity_section;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // The three ushort fields are read in this fixed order; each Get_ overload is
                // chosen by the field's type, so changing a field's type changes what is read.
                bin.Get_(out this.activity_type);
                bin.Get_(out this.activity_stat);
                bin.Get_(out this.activity_section);
            }
        }

        public class NotifyGuildAddEvent : PackBaseSTC
        {
            public zenvodor.app.guild.GuildEventInfo event_info;

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                this.event_info.FromBin(bin);
            }

            public NotifyGuildAddEvent()
            {
                this.event_info = new zenvodor.app.guild.GuildEventInfo();
            }
        }

        public class NotifyCrossServer : PackBaseSTC
        {
            /// <summary>
            /// Fixed 33-byte buffers; FromBin uses their current Length as the read size, so this
            /// allocation sets how many bytes each field consumes.
            /// </summary>
            private byte[] account;

            private byte[] password;

            /// <summary>
            /// Decodes the stored account bytes through TextEncode.Convert.Utf82Unicode on every
            /// get; nothing is cached.
            /// </summary>
            public string Accout
            {
                get
                {
                    return TextEncode.Convert.Utf82Unicode(this.account);
                }
            }

            public string Password
            {
                get
                {
                    return TextEncode.Convert.Utf82Unicode(this.password);
                }
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // Account is read before password, each for the length of its current array; on a
                // fresh object that is 33 bytes apiece, 66 bytes after the base part.
                this.account = bin.GetByteArray_(this.account.Length);
                this.password = bin.GetByteArray_(this.password.Length);
            }

            public NotifyCrossServer()
            {
                this.account = new byte[33];
                this.password = new byte[33];
            }
        }

        public class NotifyCharTeamInfo : PackBaseSTC
        {
            public zenvodor.app.team.TeamInformation team_info;

            public NotifyCharTeamInfo()
            {
                this.team_info = new zenvodor.app.team.TeamInformation();
                this.header = kMSGIDX_NOTIFY_CHAR_TEAM_INFO;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                this.team_info.FromBin(bin);
            }
        }

        public class NotifyTeamUpdateMember : PackBaseSTC
        {
            public zenvodor.app.team.TeamMemberInfoForClient member_info;

            public NotifyTeamUpdateMember()
            {
                this.member_info = new zenvodor.app.team.TeamMemberInfoForClient();
                this.header = kMSGIDX_NOTIFY_TEAM_UPDATE_MEMBER;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                this.member_info.FromBin(bin);
            }
        }

        public class NotifyTeamNoticeUpdated : PackBaseSTC
        {
            public ushort notice_size;

            public string notice;

            public NotifyTeamNoticeUpdated()
            {
                // Starts as an empty string so notice is non-null before the first FromBin.
                this.notice = "";
                this.header = kMSGIDX_NOTIFY_TEAM_NOTICE_UPDATED;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.notice_size);
                // Same length-prefixed layout as the guild notice: the ushort size first, then the
                // text.
                this.notice = bin.GetStringData((int)this.notice_size);
            }
        }

        public class NotifyApplyTeamResult : PackBaseSTC
        {
            public ulong team_idx;

            public NotifyApplyTeamResult()
            {
                this.header = kMSGIDX_NOTIFY_APPLY_TEAM_RESULT;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.team_idx);
            }
        }

        public class NotifyTeamRemoveMember : PackBaseSTC
        {
            public uint char_idx;

            public NotifyTeamRemoveMember()
            {
                this.header = kMSGIDX_NOTIFY_TEAM_REMOVE_MEMBER;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.char_idx);
            }
        }

        public class NotifyTeamRemoveApplyMember : PackBaseSTC
        {
            public ulong team_idx;

            public uint char_idx;

            public NotifyTeamRemoveApplyMember()
            {
                this.header = kMSGIDX_NOTIFY_TEAM_REMOVE_APPLY_MEMBER;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // Team id then character id, the same layout as the guild remove-apply packet;
                // keep this order in step with the sender.
                bin.Get_(out this.team_idx);
                bin.Get_(out this.char_idx);
            }
        }

        public class NotifyTeamDelete : PackBaseSTC
        {
            public ulong team_idx;

            public NotifyTeamDelete()
            {
                this.header = kMSGIDX_NOTIFY_TEAM_DELETE;
            }

            public new void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out this.team_idx);
            }
        }
    }
}
