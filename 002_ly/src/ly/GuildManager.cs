/*
 * Keeps the client-side cache of guild data (the browsable guild list, the player's own guild and
 * membership record, the member roster, guild skills and guild activities) in step with the
 * server. Static Send methods build protocol requests and hand their binary form to the network
 * client. RegisterAllMessages routes server message ids to HandleServerData, which parses each
 * payload and dispatches it to a Process method. Each Process method updates the dictionaries,
 * rebuilds the sorted lists and their rank indices, and then invokes whichever public callback
 * delegates UI code has assigned. One lazily created instance holds this state, while the
 * request-once flags are static so they outlive Clear, which resets them, swaps in a fresh
 * instance and re-registers handlers. Many Process methods ignore a message until the player's own
 * guild info has arrived.
 */
using System;
using zenvodor.protocol;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.c2ws;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.ws2c;
using System.Text;
using zenvodor.app.guild;
using System.Collections.Generic;

namespace ly
{
    public class GuildManager
    {
        /// <summary>
        /// Parameterless callback type shared by the notifications that carry no data; subscribers
        /// read the new state back through the getters.
        /// </summary>
        public delegate void deleVoid();
        // 处理列表返回
        public deleVoid OnRepGuildListCallback;
        /// <summary>
        /// Raised at the end of every accepted member-list reply, after the roster has been sorted
        /// and re-ranked.
        /// </summary>
        public deleVoid OnRepGuildMemberListCallback;
        /// <summary>
        /// Raised after each skill-list reply has rebuilt mSkillMaps and refilled mSkillList.
        /// </summary>
        public deleVoid OnRepSkillListCallback;

        // 基本信息回调
        public deleVoid OnNotifyCharGuildInfoCallback;
        /// <summary>
        /// Raised once mGuildInfo and mMyInfo have both been replaced from a character guild-data
        /// message.
        /// </summary>
        public deleVoid OnNotifyCharGuildDataCallback;
        /// <summary>
        /// Raised when fund or experience change, and also when a list-info update touches the
        /// player's own guild.
        /// </summary>
        public deleVoid OnUpdateGuildInfoCallback;
        /// <summary>
        /// Raised only when a remove-member notice names the local actor, after the guild and
        /// roster caches have been emptied.
        /// </summary>
        public deleVoid OnIWasRemovedCallback;
        /// <summary>
        /// Raised when the deleted guild is the player's own, after the membership state and
        /// request guards have been reset.
        /// </summary>
        public deleVoid OnMyGuildWasRemovedCallback;

        /// <summary>
        /// Receives the obj_idx of the guild whose list entry was inserted or refreshed.
        /// </summary>
        public delegate void deleOnUpdateGuildListInfo(ulong guild_idx);
        public deleOnUpdateGuildListInfo OnUpdateGuildListInfoCallback;

        /// <summary>
        /// Receives the char_id of the member record that was added or replaced.
        /// </summary>
        public delegate void deleNotifyGuildMemberUpdate(uint char_id);
        public deleNotifyGuildMemberUpdate OnNotifyGuildUpdateMemberCallback;

        /// <summary>
        /// Raised after the notice text of the player's guild has been replaced.
        /// </summary>
        public deleVoid OnNotifyGuildNoticeUpdatedCallback;

        /// <summary>
        /// Receives the guild id the server reported an application result for; that guild's cached
        /// list entry, if any, already has is_apply set to 1 when this runs.
        /// </summary>
        public delegate void deleNotifyApplyGuildResult(ulong guild_idx);
        public deleNotifyApplyGuildResult OnNotifyApplyGuildResultCallback;

        /// <summary>
        /// Receives the removed member's cached record, or null if that char id was not in
        /// mMemberList.
        /// </summary>
        public delegate void deleNotifyGuildRemoveMember(GuildMemberInfo member);
        public deleNotifyGuildRemoveMember OnNotifyGuildRemoveMemberCallback;

        /// <summary>
        /// Receives both the guild id and the character id; is_apply and the member entry are
        /// already cleared when this runs.
        /// </summary>
        public delegate void deleNotifyGuildRemoveApplyMember(ulong guild_idx, uint char_idx);
        public deleNotifyGuildRemoveApplyMember OnNotifyGuildRemoveApplyMemberCallback;

        /// <summary>
        /// Receives the deleted guild's id after it has been taken out of both guild lists.
        /// </summary>
        public delegate void deleNotifyGuildDelete(ulong guild_idx);
        public deleNotifyGuildDelete OnNotifyGuildDeleteCallback;

        /// <summary>
        /// Receives a skill id: the server-sent id for guild skill updates, or the event's muiID
        /// when ProcessSkillUp raises it.
        /// </summary>
        public delegate void deleNotifyGuildSkillUpdate(uint dst_skill_idx);
        public deleNotifyGuildSkillUpdate OnNotifyGuildSkillUpdateCallback;

        /// <summary>
        /// Raised whenever mMyInfo is replaced by a roster entry whose char id matches the local
        /// player.
        /// </summary>
        public deleVoid OnUpdateMyInfoCallback;
        

        /// <summary>
        /// Receives the formatted chat line, or an empty string when the event type has no slot in
        /// mMessageID.
        /// </summary>
        public delegate void deleOnNotifyGuildAddEvent(string text);
        public deleOnNotifyGuildAddEvent OnNotifyGuildAddEventCallback;


        /// <summary>
        /// Single shared instance; GetInstance creates it on first use and Clear replaces it with a
        /// new one.
        /// </summary>
        public static GuildManager instance = null;

        /// <summary>
        /// Config tables fetched from DBManager in the constructor; several methods check them for
        /// null before using them.
        /// </summary>
        DBGuildInfo mDBGuildInfo;
        DBGuildSkill mDBGuildSkill;
        DBSkillWindow mDBSkillWindow;
        DBSkillSev mDBSkillSev;


        /// <summary>
        /// Guild list keyed by obj_idx; mSortedGuildList holds the same records in display order,
        /// and UpdateGuildRank writes each one's 1-based position back into its index field.
        /// </summary>
        Dictionary<ulong, GuildInfoForList> mGuildList = new Dictionary<ulong, GuildInfoForList>();
        List<GuildInfoForList> mSortedGuildList = new List<GuildInfoForList>();
        /// <summary>
        /// Roster keyed by char_id, applicants included; mSortedMemberList holds the records in
        /// GuildMemberCompare order.
        /// </summary>
        Dictionary<uint, GuildMemberInfo> mMemberList = new Dictionary<uint, GuildMemberInfo>();
        List<GuildMemberInfo> mSortedMemberList = new List<GuildMemberInfo>();
        /// <summary>
        /// Guild skill levels from the server: the key is the skill type from SkillManager and the
        /// value is the exact skill id the guild holds; on a full reply only the first id seen for
        /// each type is kept.
        /// </summary>
        Dictionary<uint, uint> mSkillList = new Dictionary<uint, uint>();
        /// <summary>
        /// Per-skill-type view built by InitSkillList from the guild skill window table, combining
        /// the player's and the guild's current and next levels.
        /// </summary>
        Dictionary<uint, SkillInfo> mSkillMaps = new Dictionary<uint, SkillInfo>();
        /// <summary>
        /// Rows of the guild_activity CSV keyed by id, loaded once on the first GetGuildActivity
        /// call.
        /// </summary>
        Dictionary<uint, GuildActivityInfo> mGuildActivity = new Dictionary<uint, GuildActivityInfo>();
        GuildInfo mGuildInfo; // 已加入的公会信息
        GuildMemberInfo mMyInfo; // 军团成员信息
        /// <summary>
        /// This class only ever sets these dirty flags to true; clearing them is left to callers
        /// through the property setters.
        /// </summary>
        bool mbMemberListChange = true;
        bool mbGuildListChange = true;
        /// <summary>
        /// Static so it survives instance swaps. ProcessNotifyCharGuildInfo sets it, and it then
        /// makes SendReqGuildInfo a no-op until Clear, self-removal or own-guild deletion resets
        /// it.
        /// </summary>
        static bool mbHasRequestGuildInfo = false;
        public bool IsMemberListChange
        {
            get { return mbMemberListChange; }
            set { mbMemberListChange = value; }
        }
        public bool IsGuildListChange
        {
            get { return mbGuildListChange; }
            set { mbGuildListChange = value; }
        }

        /// <summary>
        /// Guards RegisterAllMessages and UnRegisterAllMessages so each instance subscribes and
        /// unsubscribes at most once.
        /// </summary>
        bool mbRegisterAllMessage = false;

        /// <summary>
        /// Private, so instances come only from GetInstance or Clear.
        /// </summary>
        private GuildManager()
        {
            mDBGuildInfo = DBManager.GetInstance().GetDB<DBGuildInfo>();
            mDBGuildSkill = DBManager.GetInstance().GetDB<DBGuildSkill>();
            mDBSkillWindow = DBManager.GetInstance().GetDB<DBSkillWindow>();
            mDBSkillSev = DBManager.GetInstance().GetDB<DBSkillSev>();
        }

        public static GuildManager GetInstance()
        {
            if (instance == null)
            {
                instance = new GuildManager();
            }
            return instance;
        }

        /// <summary>
        /// Static request guards like mbHasRequestGuildInfo. SendReqGuildSkillList sets its flag
        /// when it sends, and Clear, self-removal and own-guild deletion reset both flags.
        /// </summary>
        static bool mbHasReqMemberList = false;
        static bool mbHasReqSkillList = false;
        /// <summary>
        /// Resets to a blank state by clearing the request guards, detaching this instance's
        /// handlers, and storing and subscribing a fresh instance with empty caches. References to
        /// the old object stay valid but stop receiving updates, so callers must call GetInstance
        /// again. Callback delegates assigned on the old instance are not carried over.
        /// </summary>
        public void Clear()
        {
            mbHasReqMemberList = false;
            mbHasReqSkillList = false;
            mbHasRequestGuildInfo = false;

            UnRegisterAllMessages();
            instance = new GuildManager();
            instance.RegisterAllMessages();
        }

        /// <summary>
        /// Rebuilds mSkillMaps with one SkillInfo per guild skill window row, keyed by skill type.
        /// Each row's FirstID is the base id of its skill line and seeds the config and default
        /// next entries. The id the player currently holds, resolved through SkillManager, selects
        /// MySkill and, when it is known, the real next levels. A row whose type is already present
        /// is dropped, but index still counts it, so index always equals the row position.
        /// </summary>
        public void InitSkillList()
        {
            mSkillMaps.Clear();
            if (mDBSkillWindow != null && mDBSkillSev != null)
            {
                int index = 0;
                SkillInfo info;
                uint id;
                foreach (DBSkillWindow.Data skillData in mDBSkillWindow.mkGuildSkillInfos)
                {
                    info = new SkillInfo();
                    info.index = index;
                    info.SkillData = skillData;
                    info.SkillType = SkillManager.GetInstance().GetSkillType(skillData.FirstID);
                    // Resolves the id of the level the player actually holds in this skill line,
                    // starting from the line's base id.
                    id = SkillManager.GetInstance().GetCurrentSkillIDInAllByIDPre(skillData.FirstID);
                    info.MySkill = SkillManager.GetInstance().GetSkillInfoInAllSkill(id);
                    info.GuildNextSkill = mDBSkillSev.GetSkillInfo(skillData.FirstID);
                    info.GuildNextSkillInfo = mDBGuildSkill.GetSkillInfo(skillData.FirstID);
                    // These defaults for the next level treat the base entry as the next step; the
                    // branches below override them when the player already has a level.
                    info.MyNextSkillInfo = mDBGuildSkill.GetSkillInfo(skillData.FirstID);

                    info.MyNextSkill = mDBSkillSev.GetSkillInfo(skillData.FirstID);
                    info.ConfigSkill = mDBSkillSev.GetSkillInfo(skillData.FirstID);

                    if (info.MySkill != null)
                    {
                        // With a learned level, the next server-side skill is the entry that
                        // muiNextSkill points to.
                        info.MyNextSkill = mDBSkillSev.GetSkillInfo(info.MySkill.muiNextSkill);
                    }
                    if (mDBGuildSkill != null)
                    {
                        info.MyCurSkillInfo = mDBGuildSkill.GetSkillInfo(id);
                        if (info.MyCurSkillInfo != null)
                        {
                            info.MyNextSkillInfo = mDBGuildSkill.GetSkillInfo(info.MyCurSkillInfo.next_skill_idx);
                        }
                    }
                    // A repeated skill type keeps the first row's entry, since Dictionary.Add
                    // would throw on a duplicate key.
                    if (!mSkillMaps.ContainsKey(info.SkillType))
                    {
                        mSkillMaps.Add(info.SkillType, info);
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Makes InitGuildActivity a one-shot load for this instance.
        /// </summary>
        private bool mbInitActivity = false;
        public GuildActivityInfo GetGuildActivityInfo(uint id)
        {
            if (mGuildActivity.ContainsKey(id))
            {
                return mGuildActivity[id];
            }
            return null;
        }

        /// <summary>
        /// Reads every row of the guild_activity table into mGuildActivity, parsing the id column
        /// with ParseUI_s and copying the text columns as they are. Dictionary.Add throws on a
        /// repeated id, so every id in the table must be unique.
        /// </summary>
        private void InitGuildActivity()
        {
            if (mbInitActivity)
                return;
            mbInitActivity = true;
            DBCSV db = DBManager.GetInstance().GetDB("guild_activity") as DBCSV;

            int max = db.Table.Count;
            for (int row = 0; row < max; row++)
            {
                GuildActivityInfo info = new GuildActivityInfo();

                info.id = DBTextResource.ParseUI_s(db.Table.Select(row, "id"), 0);
                info.name = db.Table.Select(row, "name");
                info.time = db.Table.Select(row, "time");
                info.function = db.Table.Select(row, "function");
                info.icon = db.Table.Select(row, "icon");
                info.description = db.Table.Select(row, "description");

                mGuildActivity.Add(info.id, info);
            }
        }

        /// <summary>
        /// Triggers the lazy load, then returns the live dictionary rather than a copy.
        /// </summary>
        public Dictionary<uint, GuildActivityInfo> GetGuildActivity()
        {
            InitGuildActivity();
            return mGuildActivity;
        }

        /// <summary>
        /// Rank names indexed by rank_idx. Entry 0 is empty, and index 5 is the rank that
        /// GetApplyMembers treats as an applicant.
        /// </summary>
        static string[] mPosName = { "", "军团长", "副团长", "执事", "团员", "申请" };

        /// <summary>
        /// Out-of-range ranks map to an empty string instead of throwing; for example, pos 6
        /// returns "".
        /// </summary>
        static public string GetPosName(byte pos)
        {
            if (pos >= mPosName.Length)
            {
                return "";
            }
            return mPosName[pos];
        }

        /// <summary>
        /// Display labels for the application status shown in the guild list, indexed by status
        /// byte; the first two include inline formatting tags.
        /// </summary>
        static string[] mStatusName = { "#u申请加入#n", "[ff0000]#u取消申请#n[-]", "已拒绝", "已加入" };
        /// <summary>
        /// Returns "" for an unknown status. For any valid status it returns "-" once the player
        /// belongs to a guild, so the join and cancel labels disappear after joining.
        /// </summary>
        static public string GetStatusName(byte status)
        {
            if (status >= mStatusName.Length)
            {
                return "";
            }
            if (GetInstance().GetMyGuildInfo() != null)
            {
                return "-";
            }
            return mStatusName[status];
        }

        /// <summary>
        /// Null when the guild info table failed to load; otherwise delegates the lookup by level.
        /// </summary>
        public GuildTypeInfoDB GetGuildTypeInfoByLevel(byte level)
        {
            if (mDBGuildInfo == null)
                return null;
            return mDBGuildInfo.GetGuildTypeInfoByLevel(level);
        }

        /// <summary>
        /// Returns the live dictionary, so any change a caller makes alters the cache itself.
        /// </summary>
        public Dictionary<uint, uint> GetSkillList()
        {
            return mSkillList;
        }

        public Dictionary<uint, SkillInfo> GetSkillMap()
        {
            return mSkillMaps;
        }

        /// <summary>
        /// Lookup by skill type, the same key that ProcessSkillUp and the skill messages use; null
        /// when InitSkillList produced no entry for that type.
        /// </summary>
        public SkillInfo GetSkillInfoByType(uint id)
        {
            if (mSkillMaps.ContainsKey(id))
            {
                return mSkillMaps[id];
            }
            return null;
        }
        /// <summary>
        /// Null until character guild data or info arrives, and set back to null when the player is
        /// removed or the guild is deleted.
        /// </summary>
        public GuildInfo GetMyGuildInfo()
        {
            return mGuildInfo;
        }
        public GuildInfoForList GetGuildInfo(ulong id)
        {
            if (mGuildList.ContainsKey(id))
            {
                return mGuildList[id];
            }
            return null;
        }

        public int GetGuildCount()
        {
            return mGuildList.Count;
        }

        public int GetMemberCount()
        {
            return mMemberList.Count;
        }

        public Dictionary<ulong, GuildInfoForList> GetGuildList()
        {
            return mGuildList;
        }

        public GuildMemberInfo GetMemberInfo(uint id)
        {
            if (mMemberList.ContainsKey(id))
            {
                return mMemberList[id];
            }
            return null;
        }
        /// <summary>
        /// The local player's roster record, taken from character guild data or from any roster
        /// entry whose char id matches the local player.
        /// </summary>
        public GuildMemberInfo GetMyMemberInfo()
        {
            return mMyInfo;
        }

        /// <summary>
        /// Collects applicants (rank_idx 5) from the unsorted dictionary, so their order follows
        /// dictionary enumeration rather than the sorted roster.
        /// </summary>
        public List<GuildMemberInfo> GetApplyMembers()
        {
            List<GuildMemberInfo> members = new List<GuildMemberInfo>();
            foreach (GuildMemberInfo memberInfo in mMemberList.Values)
            {
                if (5 == memberInfo.rank_idx)
                {
                    members.Add(memberInfo);
                }
            }
            return members;
        }

        /// <summary>
        /// Walks the sorted roster and skips rank 5 and rank 0, keeping display order; for example,
        /// members with ranks 1, 2, 4 and 5 give three entries.
        /// </summary>
        public List<GuildMemberInfo> GetOfficialMembers()
        {
            List<GuildMemberInfo> members = new List<GuildMemberInfo>();
            foreach (GuildMemberInfo memberInfo in mSortedMemberList)
            {
                if (5 != memberInfo.rank_idx && 
                        memberInfo.rank_idx != 0)
                {
                    members.Add(memberInfo);
                }
            }
            return members;
        }

        public Dictionary<uint, GuildMemberInfo> GetMemberList()
        {
            return mMemberList;
        }

        /// <summary>
        /// Replaces the guild list window with the guild window, but only when the list window is
        /// currently showing, so a player who joins while browsing the list is moved straight into
        /// the guild view. The guild window is created on first use and added as a child of the
        /// main map window, then made its current child and shown.
        /// </summary>
        protected void ShowGuildWindow()
        {
            ly.ui.UIGuildListWindow guildListWindow = ly.ui.UIManager.GetInstance().GetWindow<ly.ui.UIGuildListWindow>();
            if (guildListWindow != null && guildListWindow.IsShow)
            {
                guildListWindow.Hide();
            }
            else
            {
                return;
            }
            ly.ui.UIMainmapWindow mainWindow = ly.ui.UIManager.GetInstance().GetWindow<ly.ui.UIMainmapWindow>();
            if (mainWindow == null)
            {
                return;
            }
            ly.ui.UIBaseWindow wnd = ly.ui.UIManager.GetInstance().GetWindow("UIGuildWindow");
            if (wnd == null)
            {
                wnd = ly.ui.UIManager.GetInstance().CreateWindow("UIGuildWindow");
                mainWindow.AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                if (mainWindow != null)
                {
                    mainWindow.SetCurChildWnd(wnd);
                }
                wnd.Show();
            }
        }
        /// <summary>
        /// Writes 1-based positions from mSortedGuildList into the dictionary entries and, when it
        /// appears, into the player's own guild record, which is a separate object; for example,
        /// the third sorted guild gets index 3.
        /// </summary>
        protected void UpdateGuildRank()
        {
            int index = 1;
            foreach (GuildInfoForList guildInfoInList in mSortedGuildList)
            {
                if (mGuildList.ContainsKey(guildInfoInList.obj_idx))
                {
                    mGuildList[guildInfoInList.obj_idx].index = index;
                }
                if (mGuildInfo != null && mGuildInfo.obj_idx == guildInfoInList.obj_idx)
                {
                    mGuildInfo.index = index;
                }
                index++;
            }
        }
        /// <summary>
        /// Stores each member's 1-based position in the sorted roster on its dictionary record.
        /// </summary>
        protected void UpdateGuildMemberRank()
        {
            int index = 1;
            foreach (GuildMemberInfo memberInfo in mSortedMemberList)
            {
                if (mMemberList.ContainsKey(memberInfo.char_id))
                {
                    mMemberList[memberInfo.char_id].index = index;
                }
                index++;
            }
        }

        /// <summary>
        /// Orders members by ascending rank_idx, then by smaller online_pass_time, then by larger
        /// guild_contribute_total; null entries sort last. For example, two rank-4 members with
        /// pass times 0 and 300 put the one with 0 first.
        /// </summary>
        public class GuildMemberCompare : IComparer<GuildMemberInfo>
        {
            public int Compare(GuildMemberInfo x, GuildMemberInfo y)
            {
                if (x == null)
                    return 1;
                if (y == null)
                    return -1;
                if (x.rank_idx < y.rank_idx)
                    return -1;
                if (x.rank_idx > y.rank_idx)
                    return 1;

                if (x.online_pass_time < y.online_pass_time)
                    return -1;
                if (x.online_pass_time > y.online_pass_time)
                    return 1;

                if (x.guild_contribute_total > y.guild_contribute_total)
                    return -1;
                if (x.guild_contribute_total < y.guild_contribute_total)
                    return 1;
                return 0;
            }
        }

        /// <summary>
        /// Orders guilds by higher level first, then by earlier guild_create_time; null entries
        /// sort last.
        /// </summary>
        public class GuildCompare : IComparer<GuildInfoForList>
        {
            public int Compare(GuildInfoForList x, GuildInfoForList y)
            {
                if (x == null)
                    return 1;
                if (y == null)
                    return -1;
                if (x.level > y.level)
                    return -1;
                if (x.level < y.level)
                    return 1;
                if (x.guild_create_time < y.guild_create_time)
                {
                    return (-1);
                }
                return 1;
            }
        } 

        #region send_protocol
        /// <summary>
        /// Each Send method builds one protocol request, fills its fields and sends its binary
        /// form; the replies come back through HandleServerData.
        /// </summary>
        public static void SendReqGuildList()
        {
            ReqGuildList req = new ReqGuildList();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        /// <summary>
        /// Does nothing while mbHasReqMemberList is true.
        /// </summary>
        public static void SendReqGuildMemberList()
        {
            if (mbHasReqMemberList)
                return;
            ReqGuildMemberList req = new ReqGuildMemberList();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        /// <summary>
        /// Copies the UTF-8 bytes of name into the fixed guild_name buffer and stops at whichever
        /// is shorter, so a longer name is cut to the buffer length in bytes.
        /// </summary>
        public static void SendReqGuildCreate(string name)
        {
            ReqGuildCreate req = new ReqGuildCreate();
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            for (int i = 0; i < req.guild_name.Length && i < bytes.Length; i++)
            {
                req.guild_name[i] = bytes[i];
            }
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildContribute(byte contribute_type, uint contribute_amount)
        {
            ReqGuildContribute req = new ReqGuildContribute();
            req.contribute_type = contribute_type;
            req.contribute_count = contribute_amount;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        /// <summary>
        /// Sends at most once until Clear, self-removal or own-guild deletion resets the guard.
        /// </summary>
        public static void SendReqGuildSkillList()
        {
            if (mbHasReqSkillList)
                return;
            mbHasReqSkillList = true;
            ReqGuildSkillList req = new ReqGuildSkillList();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildSkillUp(uint skill_idx)
        {
            ReqGuildSkillUp req = new ReqGuildSkillUp();
            req.skill_idx = skill_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildJoin(ulong guild_idx)
        {
            ReqApplyGuild req = new ReqApplyGuild();
            req.guild_idx = guild_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildCancelApply(ulong guild_idx)
        {
            ReqGuildCancelApply req = new ReqGuildCancelApply();
            req.guild_idx = guild_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        /// <summary>
        /// Sends nothing once ProcessNotifyCharGuildInfo has set the guard.
        /// </summary>
        public static void SendReqGuildInfo() // 查询个人公会信息
        {
            if (mbHasRequestGuildInfo)
                return;
            ReqGuildInfo req = new ReqGuildInfo();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        /// <summary>
        /// Refuses a notice longer than 60 UTF-8 bytes by showing notify message 91 and sending
        /// nothing. Otherwise it copies the bytes and stores how many were copied in notice_size.
        /// For example, 20 Chinese characters encode to 60 bytes and pass, while 21 encode to 63
        /// and are refused.
        /// </summary>
        public static void SendReqGuildUpdateNotice(string notice)
        {
            ReqGuildUpdateNotice req = new ReqGuildUpdateNotice();
            byte[] bytes = Encoding.UTF8.GetBytes(notice);
            if (bytes.Length > 60)
            {
                ui.UINotifyMessageManager.GetInstance().ShowMessage(91);
                return;
            }
            int i;
            for (i = 0; i < bytes.Length && i < req.notice.Length; i++)
            {
                req.notice[i] = bytes[i];
            }
            // i ends at the number of bytes copied, bounded by both the encoded length and the
            // buffer size.
            req.notice_size = (ushort)i;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildLeave(uint char_idx)
        {
            ReqGuildLeave req = new ReqGuildLeave();
            req.char_idx = char_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildAdminAppoint(uint char_idx, byte rank_idx)
        {
            ReqGuildAdminAppoint req = new ReqGuildAdminAppoint();
            req.char_idx = char_idx;
            req.rank_idx = rank_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildDisband()
        {
            ReqGuildDisband req = new ReqGuildDisband();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        /// <summary>
        /// The skill id argument is sent in the request's skill_type field.
        /// </summary>
        public static void SendReqGuildSkillResearch(uint skill_idx)
        {

			ReqGuildSkillResearch req = new ReqGuildSkillResearch();
            req.skill_type = skill_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        public static void SendReqGuildLevelup()
        {
            ReqGuildLevelup req = new ReqGuildLevelup();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        #endregion



        #region subscribe

        /// <summary>
        /// Subscribes HandleServerData to each guild message id and ProcessSkillUp to the client
        /// skill level-up event; the flag makes repeated calls on the same instance do nothing.
        /// </summary>
        public void RegisterAllMessages()
        {
            if (mbRegisterAllMessage)
            {
                return;
            }

            mbRegisterAllMessage = true;

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_GUILD_LIST, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_GUILD_MEMBER_LIST, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_GUILD_SKILL_LIST, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_CHAR_GUILD_DATA, HandleServerData);

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_APPLY_GUILD_RESULT, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_REMOVE_APPLY_MEMBER, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_UPDATE_GUILD_INFO, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_NOTICE_UPDATED, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_REMOVE_MEMBER, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_UPDATE_MEMBER, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_DELETE, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_ADD_EVENT, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_DELETE, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_SKILL_UPDATE, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_UPDATE_GUILD_LIST_INFO, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_CHAR_GUILD_INFO, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_ADD_EVENT, HandleServerData);

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_SKILL_LEVEL_UP, ProcessSkillUp);
        }

        /// <summary>
        /// Mirrors RegisterAllMessages id for id, so the two lists must be edited together; Clear
        /// relies on this to detach the old instance.
        /// </summary>
        public void UnRegisterAllMessages()
        {
            if (!mbRegisterAllMessage)
            {
                return;
            }

            mbRegisterAllMessage = false;


            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_GUILD_LIST, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_GUILD_MEMBER_LIST, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_GUILD_SKILL_LIST, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_CHAR_GUILD_DATA, HandleServerData);

            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_APPLY_GUILD_RESULT, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_REMOVE_APPLY_MEMBER, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_UPDATE_GUILD_INFO, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_NOTICE_UPDATED, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_REMOVE_MEMBER, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_UPDATE_MEMBER, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_DELETE, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_ADD_EVENT, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_DELETE, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_SKILL_UPDATE, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_UPDATE_GUILD_LIST_INFO, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_CHAR_GUILD_INFO, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_ADD_EVENT, HandleServerData);

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_SKILL_LEVEL_UP, ProcessSkillUp);
        }

        /// <summary>
        /// When the player levels up a skill, refreshes that skill type's personal current and next
        /// entries from the event's SkillInfoSev. The next levels are found through the guild skill
        /// table's next_skill_idx, so they keep their old values when the new id is missing from
        /// that table. The skill update callback fires even when the type is not in mSkillMaps.
        /// </summary>
        public void ProcessSkillUp(CEventBaseArgs arg)
        {
            DBSkillSev.SkillInfoSev info = arg.arg as DBSkillSev.SkillInfoSev;
            if (info == null)
            {
                return;
            }
            uint index = SkillManager.GetInstance().GetSkillType(info.muiID);
            if (mSkillMaps.ContainsKey(index))
            {
                SkillInfo data = mSkillMaps[index];
                if (mDBGuildSkill != null)
                {
                    data.MyCurSkillInfo = mDBGuildSkill.GetSkillInfo(info.muiID);
                    if (data.MyCurSkillInfo != null)
                    {
                        data.MyNextSkillInfo = mDBGuildSkill.GetSkillInfo(data.MyCurSkillInfo.next_skill_idx);
                    }
                }
                if (mDBSkillSev != null)
                {
                    data.MySkill = mDBSkillSev.GetSkillInfo(info.muiID);
                    if (data.MyCurSkillInfo != null)
                    {
                        data.MyNextSkill = mDBSkillSev.GetSkillInfo(data.MyCurSkillInfo.next_skill_idx);
                    }
                }
            }
            
            if (OnNotifyGuildSkillUpdateCallback != null)
            {
                OnNotifyGuildSkillUpdateCallback(info.muiID);
            }
        }

        /// <summary>
        /// Wraps the payload in a ByteArray and dispatches on the message id; ids without a case
        /// are ignored.
        /// </summary>
        public void HandleServerData(UInt16 protocol, byte[] data)
        {
            Net.ByteArray bin = new Net.ByteArray(data);
            switch (protocol)
            {
                case kMSGIDX_REP_GUILD_LIST: ProcessRepGuilList(bin); break;
                case kMSGIDX_REP_GUILD_MEMBER_LIST: ProcessRepGuildMemberList(bin); break;
                case kMSGIDX_REP_GUILD_SKILL_LIST: ProcessRepGuildSkillList(bin); break;
                case kMSGIDX_NOTIFY_CHAR_GUILD_DATA: ProcessNotifyCharGuildData(bin); break;

                case kMSGIDX_NOTIFY_APPLY_GUILD_RESULT: ProcessNotifyApplyGuildResult(bin); break;
                case kMSGIDX_NOTIFY_GUILD_REMOVE_APPLY_MEMBER: ProcessNotifyGuildRemoveApplyMember(bin); break;
                case kMSGIDX_NOTIFY_CHAR_GUILD_INFO: ProcessNotifyCharGuildInfo(bin); break;
                case kMSGIDX_NOTIFY_GUILD_NOTICE_UPDATED: ProcessNotifyGuildNoticeUpdated(bin); break;
                case kMSGIDX_NOTIFY_GUILD_REMOVE_MEMBER: ProcessNotifyGuildRemoveMember(bin); break;
                case kMSGIDX_NOTIFY_GUILD_UPDATE_MEMBER: ProcessNotifyGuildUpdateMember(bin); break;
                case kMSGIDX_NOTIFY_GUILD_DELETE: ProcessNotifyGuildDelete(bin); break;
                case kMSGIDX_NOTIFY_GUILD_SKILL_UPDATE: ProcessNotifyGuildSkillUpdate(bin); break;
                case kMSGIDX_UPDATE_GUILD_INFO: ProcessUpdateGuildInfo(bin); break;
                case kMSGIDX_UPDATE_GUILD_LIST_INFO: ProcessUpdateGuildListInfo(bin); break;
                case kMSGIDX_NOTIFY_GUILD_ADD_EVENT: ProcessNotifyGuildAddEvent(bin); break;
                default: break;
            }
        }
        /// <summary>
        /// Merges one batch of the paged guild list into mGuildList, copying each element's
        /// is_apply onto its guild record and replacing records by obj_idx. Only the batch marked
        /// lastPackage == 1 rebuilds the sorted list from the whole dictionary, re-ranks and raises
        /// the callback, so earlier batches accumulate without notice. Guilds absent from a newer
        /// list stay in the dictionary.
        /// </summary>
        protected void ProcessRepGuilList(Net.ByteArray bin)
        {
            mbGuildListChange = true;
            RepGuilList rep = new RepGuilList();
            rep.FromBin(bin);
            for (int index = 0; index < rep.amount; index++)
            {
                if (rep.elems[index] != null)
                {
                    rep.elems[index].guild_info.is_apply = rep.elems[index].is_apply;
                    if (mGuildList.ContainsKey(rep.elems[index].guild_info.obj_idx))
                    {
                        mGuildList[rep.elems[index].guild_info.obj_idx] = rep.elems[index].guild_info;
                    }
                    else
                    {
                        mGuildList.Add(rep.elems[index].guild_info.obj_idx, rep.elems[index].guild_info);
                    }
                }
            }
            if (1 == rep.lastPackage)
            {
                mSortedGuildList.Clear();
                foreach (GuildInfoForList gl in mGuildList.Values)
                {
                    mSortedGuildList.Add(gl);
                }
                mSortedGuildList.Sort(new GuildCompare());
                UpdateGuildRank();

                if (OnRepGuildListCallback != null)
                {
                    OnRepGuildListCallback();
                }
            }
        }
        /// <summary>
        /// Ignored until the player's guild is known. Each roster entry replaces the dictionary
        /// record with its char_id and is appended to the sorted list when that list does not
        /// already contain it. The local player's entry also becomes mMyInfo. The roster is sorted
        /// and re-ranked once per message, and the guild info callback fires again when the batch
        /// included the leader.
        /// </summary>
        protected void ProcessRepGuildMemberList(Net.ByteArray bin)
        {
            if (mGuildInfo == null)
                return;
            mbMemberListChange = true;
            RepGuildMemberList rep = new RepGuildMemberList();
            rep.FromBin(bin);
            bool findLeader = false;
            for (int index = 0; index < rep.amount; index++)
            {
                if (rep.elems[index] != null)
                {
                    if (mMemberList.ContainsKey(rep.elems[index].char_id))
                    {
                        mMemberList[rep.elems[index].char_id] = rep.elems[index];
                    }
                    else
                    {
                        mMemberList.Add(rep.elems[index].char_id, rep.elems[index]);
                    }
                    if (!mSortedMemberList.Contains(rep.elems[index]))
                    {
                        mSortedMemberList.Add(rep.elems[index]);
                    }

                    // Matches through LocalPlayerID here, while the member update handler compares
                    // against DBActor.LocalActorInfo.
                    if (rep.elems[index].char_id == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        mMyInfo = rep.elems[index];
                        if (OnUpdateMyInfoCallback != null)
                        {
                            OnUpdateMyInfoCallback();
                        }
                    }
                    if (mGuildInfo != null && rep.elems[index].char_id == mGuildInfo.leader_idx)
                    {
                        findLeader = true;
                    }
                }
            }
            mSortedMemberList.Sort(new GuildMemberCompare());
            UpdateGuildMemberRank();

            if (OnRepGuildMemberListCallback != null)
            {
                OnRepGuildMemberListCallback();
            }
            if (findLeader && OnNotifyCharGuildInfoCallback != null)
            {
                OnNotifyCharGuildInfoCallback();
            }
        }
        /// <summary>
        /// Rebuilds mSkillMaps from config on every reply, then refills mSkillList and adds the
        /// guild's current and next levels for each type. For example, if the guild holds a skill
        /// id whose type is 3, mSkillList[3] becomes that id, and mSkillMaps[3] gets
        /// GuildCurSkillInfo for it plus GuildNextSkillInfo and GuildNextSkill from its
        /// next_skill_idx.
        /// </summary>
        protected void ProcessRepGuildSkillList(Net.ByteArray bin)
        {
            if (mGuildInfo == null)
                return;
            // InitSkillList runs first so the personal levels are read again before the guild
            // levels are layered on top.
            InitSkillList();
            RepGuildSkillList rep = new RepGuildSkillList();
            rep.FromBin(bin);
            mSkillList.Clear();
            for (int i = 0; i < rep.amount; i++)
            {
				uint index = SkillManager.GetInstance().GetSkillType(rep.elems[i]);
				if (!mSkillList.ContainsKey(index))
                {
					mSkillList.Add(index, rep.elems[i]);
                }
				uint skillIndex = SkillManager.GetInstance().GetSkillType(rep.elems[i]);
				if (mSkillMaps.ContainsKey(skillIndex))
                {
					SkillInfo data = mSkillMaps[skillIndex];
                    if (mDBGuildSkill != null)
                    {
						data.GuildCurSkillInfo = mDBGuildSkill.GetSkillInfo(rep.elems[i]);
                        if (data.GuildCurSkillInfo != null)
                        {
                            data.GuildNextSkillInfo = mDBGuildSkill.GetSkillInfo(data.GuildCurSkillInfo.next_skill_idx);
                        }
                    }
                    if (mDBSkillSev != null)
                    {
						data.GuildSkill = mDBSkillSev.GetSkillInfo(rep.elems[i]);
                        if (data.GuildCurSkillInfo != null)
                        {
                            data.GuildNextSkill = mDBSkillSev.GetSkillInfo(data.GuildCurSkillInfo.next_skill_idx);
                        }
                    }
                }
            }

            if (OnRepSkillListCallback != null)
            {
                OnRepSkillListCallback();
            }
        }
        /// <summary>
        /// Replaces both the player's guild and membership record from one message and sets
        /// is_apply to 0 on that guild's list entry when it is cached.
        /// </summary>
        protected void ProcessNotifyCharGuildData(Net.ByteArray bin)
        {
            NotifyCharGuildData rep = new NotifyCharGuildData();
            rep.FromBin(bin);
            mbGuildListChange = true;

            mGuildInfo = rep.guild_info;
            mMyInfo = rep.member_info;

            if (mGuildList.ContainsKey(rep.guild_info.obj_idx))
            {
                mGuildList[rep.guild_info.obj_idx].is_apply = 0;
            }
            if (OnNotifyCharGuildDataCallback != null)
            {
                OnNotifyCharGuildDataCallback();
            }
        }
        /// <summary>
        /// Stores the player's guild, marks the info request as done and notifies, then may swap an
        /// open guild list window for the guild window.
        /// </summary>
        protected void ProcessNotifyCharGuildInfo(Net.ByteArray bin)
        {
            mbGuildListChange = true;
            mbHasRequestGuildInfo = true;
            NotifyCharGuildInfo rep = new NotifyCharGuildInfo();
            rep.FromBin(bin);
            mGuildInfo = rep.guild_info;
            if (OnNotifyCharGuildInfoCallback != null)
            {
                OnNotifyCharGuildInfoCallback();
            }
            ShowGuildWindow();
        }
        /// <summary>
        /// Copies only guild_exp and fund from the update; all other fields of mGuildInfo keep
        /// their values.
        /// </summary>
        protected void ProcessUpdateGuildInfo(Net.ByteArray bin)
        {
            if (mGuildInfo == null)
                return;
            UpdateGuildInfo rep = new UpdateGuildInfo();
            rep.FromBin(bin);
            mGuildInfo.guild_exp = rep.base_info.guild_exp;
            mGuildInfo.fund = rep.base_info.fund;
            if (OnUpdateGuildInfoCallback != null)
            {
                OnUpdateGuildInfoCallback();
            }
        }
        /// <summary>
        /// Inserts or refreshes one guild list entry: an existing record has six fields copied into
        /// it in place, while a new id is inserted as the received object. The received object is
        /// then re-added to the sorted list, which is sorted and re-ranked, so UpdateGuildRank
        /// rewrites index from sorted positions. When the entry is the player's guild, leader,
        /// member count and level are also copied into mGuildInfo.
        /// </summary>
        protected void ProcessUpdateGuildListInfo(Net.ByteArray bin)
        {
            mbGuildListChange = true;
            UpdateGuildListInfo rep = new UpdateGuildListInfo();
            rep.FromBin(bin);
            if (mGuildList.ContainsKey(rep.base_info.obj_idx))
            {
                mGuildList[rep.base_info.obj_idx].leader_idx = rep.base_info.leader_idx;
                mGuildList[rep.base_info.obj_idx].guild_name = rep.base_info.guild_name;
                mGuildList[rep.base_info.obj_idx].index = rep.base_info.index;
                mGuildList[rep.base_info.obj_idx].leader_name = rep.base_info.leader_name;
                mGuildList[rep.base_info.obj_idx].level = rep.base_info.level;
                mGuildList[rep.base_info.obj_idx].member_count = rep.base_info.member_count;
            }
            else
            {
                mGuildList.Add(rep.base_info.obj_idx, rep.base_info);
            }
            if (mSortedGuildList.Contains(rep.base_info))
            {
                mSortedGuildList.Remove(rep.base_info);
                mSortedGuildList.Add(rep.base_info);
            }
            else
            {
                mSortedGuildList.Add(rep.base_info);
            }
            mSortedGuildList.Sort(new GuildCompare());
            UpdateGuildRank();

            if (OnUpdateGuildListInfoCallback != null)
            {
                OnUpdateGuildListInfoCallback(rep.base_info.obj_idx);
            }
            if (mGuildInfo != null && mGuildInfo.obj_idx == rep.base_info.obj_idx)
            {
                mGuildInfo.leader_idx = rep.base_info.leader_idx;
                mGuildInfo.real_member_count = rep.base_info.member_count;
                mGuildInfo.level = rep.base_info.level;
                if (OnUpdateGuildInfoCallback != null)
                {
                    OnUpdateGuildInfoCallback();
                }
            }
        }
        /// <summary>
        /// Needs the local actor to compare ids. Replaces or inserts the member by char_id, moves
        /// it to the end of the sorted list before sorting again, re-ranks, and refreshes mMyInfo
        /// when the member is the local actor. Unlike the roster reply, this runs even when no
        /// guild is known.
        /// </summary>
        protected void ProcessNotifyGuildUpdateMember(Net.ByteArray bin)
        {
            if (DBActor.LocalActorInfo == null)
            {
                return;
            }
            mbMemberListChange = true;
            NotifyGuildUpdateMember rep = new NotifyGuildUpdateMember();
            rep.FromBin(bin);
            if (mMemberList.ContainsKey(rep.member_info.char_id))
            {
                mMemberList[rep.member_info.char_id] = rep.member_info;
            }
            else
            {
                mMemberList.Add(rep.member_info.char_id, rep.member_info);
            }
            if (mSortedMemberList.Contains(rep.member_info))
            {
                mSortedMemberList.Remove(rep.member_info);
                mSortedMemberList.Add(rep.member_info);
            }
            else
            {
                mSortedMemberList.Add(rep.member_info);
            }
            mSortedMemberList.Sort(new GuildMemberCompare());
            UpdateGuildMemberRank();

            if (rep.member_info.char_id == DBActor.LocalActorInfo.obj_id)
            {
                mMyInfo = rep.member_info;
                if (OnUpdateMyInfoCallback != null)
                {
                    OnUpdateMyInfoCallback();
                }
            }
            if (OnNotifyGuildUpdateMemberCallback != null)
            {
                OnNotifyGuildUpdateMemberCallback(rep.member_info.char_id);
            }
        }
        /// <summary>
        /// Ignored without a known guild; only the notice text is replaced.
        /// </summary>
        protected void ProcessNotifyGuildNoticeUpdated(Net.ByteArray bin)
        {
            if (mGuildInfo == null)
                return;
            NotifyGuildNoticeUpdated rep = new NotifyGuildNoticeUpdated();
            rep.FromBin(bin);
            if (mGuildInfo != null)
            {
                mGuildInfo.notice = rep.notice;
            }

            if (OnNotifyGuildNoticeUpdatedCallback != null)
            {
                OnNotifyGuildNoticeUpdatedCallback();
            }
        }
        /// <summary>
        /// Marks the cached list entry as applied (is_apply = 1) when that guild is present; the
        /// callback fires either way.
        /// </summary>
        protected void ProcessNotifyApplyGuildResult(Net.ByteArray bin)
        {
            NotifyApplyGuildResult rep = new NotifyApplyGuildResult();
            rep.FromBin(bin);
            if (mGuildList.ContainsKey(rep.guild_idx))
            {
                mGuildList[rep.guild_idx].is_apply = 1;
            }
            if (OnNotifyApplyGuildResultCallback != null)
            {
                OnNotifyApplyGuildResultCallback(rep.guild_idx);
            }
        }
        /// <summary>
        /// Removes one member from both roster collections and reports the removed record. When the
        /// removed id is the local actor's, the request guards reset, the guild and roster are
        /// cleared and OnIWasRemovedCallback fires.
        /// </summary>
        protected void ProcessNotifyGuildRemoveMember(Net.ByteArray bin)
        {
            if (DBActor.LocalActorInfo == null)
            {
                return;
            }
            if (mGuildInfo == null)
                return;
            NotifyGuildRemoveMember rep = new NotifyGuildRemoveMember();
            rep.FromBin(bin);
            GuildMemberInfo memberInfo = null;
            if (mMemberList.ContainsKey(rep.char_idx))
            {
                memberInfo = mMemberList[rep.char_idx];
            }
            mMemberList.Remove(rep.char_idx);
            // memberInfo is null when the id was unknown, in which case no member record is
            // removed here.
            mSortedMemberList.Remove(memberInfo);

            if (OnNotifyGuildRemoveMemberCallback != null)
            {
                OnNotifyGuildRemoveMemberCallback(memberInfo);
            }
            if (DBActor.LocalActorInfo.obj_id == rep.char_idx)
            {
                mbHasReqMemberList = false;
                mbHasRequestGuildInfo = false;
                mbHasReqSkillList = false;
                mbGuildListChange = true;
                mGuildInfo = null;
                mMemberList.Clear();
                mSortedMemberList.Clear();

                if (OnIWasRemovedCallback != null)
                {
                    OnIWasRemovedCallback();
                }
            }
        }
        /// <summary>
        /// Withdraws an application by clearing is_apply on the guild's list entry and removing the
        /// applicant from mMemberList, then reports both ids.
        /// </summary>
        protected void ProcessNotifyGuildRemoveApplyMember(Net.ByteArray bin)
        {
            NotifyGuildRemoveApplyMember rep = new NotifyGuildRemoveApplyMember();
            rep.FromBin(bin);
            if (mGuildList.ContainsKey(rep.guild_idx))
            {
                mGuildList[rep.guild_idx].is_apply = 0;
            }
            if (mMemberList.ContainsKey(rep.char_idx))
            {
                mMemberList.Remove(rep.char_idx);
            }
            if (OnNotifyGuildRemoveApplyMemberCallback != null)
            {
                OnNotifyGuildRemoveApplyMemberCallback(rep.guild_idx, rep.char_idx);
            }
        }
        /// <summary>
        /// Removes a deleted guild from both lists and re-ranks the remaining guilds. When it is
        /// the player's own guild, the membership state and request guards are reset too, and
        /// OnMyGuildWasRemovedCallback runs after OnNotifyGuildDeleteCallback.
        /// </summary>
        protected void ProcessNotifyGuildDelete(Net.ByteArray bin)
        {
            NotifyGuildDelete rep = new NotifyGuildDelete();
            rep.FromBin(bin);
            mbGuildListChange = true;
            GuildInfoForList guildInfoInList = null;
            if (mGuildList.ContainsKey(rep.guild_idx))
            {
                guildInfoInList = mGuildList[rep.guild_idx];
            }
            mGuildList.Remove(rep.guild_idx);
            mSortedGuildList.Remove(guildInfoInList);
            UpdateGuildRank();
            if (OnNotifyGuildDeleteCallback != null)
            {
                OnNotifyGuildDeleteCallback(rep.guild_idx);
            }
            if (mGuildInfo != null && mGuildInfo.obj_idx == rep.guild_idx)
            {
                mGuildInfo = null;
                mMyInfo = null;
                mMemberList.Clear();
                mSortedMemberList.Clear();
                mbHasReqMemberList = false;
                mbHasRequestGuildInfo = false;
                mbHasReqSkillList = false;
                if (OnMyGuildWasRemovedCallback != null)
                {
                    OnMyGuildWasRemovedCallback();
                }
            }
        }
        /// <summary>
        /// Applies one guild skill change. mSkillList is overwritten only for a type it already
        /// holds, while mSkillMaps receives the new current level and, through next_skill_idx, the
        /// next one.
        /// </summary>
        protected void ProcessNotifyGuildSkillUpdate(Net.ByteArray bin)
        {
            if (mGuildInfo == null)
                return;
            NotifyGuildSkillUpdate rep = new NotifyGuildSkillUpdate();
            rep.FromBin(bin);
            uint index = SkillManager.GetInstance().GetSkillType(rep.skill_idx);
            if (mSkillList.ContainsKey(index))
            {
                mSkillList[index] = rep.skill_idx;
            }
            if (mSkillMaps.ContainsKey(index))
            {
                SkillInfo data = mSkillMaps[index];
                if (mDBGuildSkill != null)
                {
                    data.GuildCurSkillInfo = mDBGuildSkill.GetSkillInfo(rep.skill_idx);
                    if (data.GuildCurSkillInfo != null)
                    {
                        data.GuildNextSkillInfo = mDBGuildSkill.GetSkillInfo(data.GuildCurSkillInfo.next_skill_idx);
                    }
                }
                if (mDBSkillSev != null)
                {
                    data.GuildSkill = mDBSkillSev.GetSkillInfo(rep.skill_idx);
                    if (data.GuildCurSkillInfo != null)
                    {
                        data.GuildNextSkill = mDBSkillSev.GetSkillInfo(data.GuildCurSkillInfo.next_skill_idx);
                    }
                }
            }
            if (OnNotifyGuildSkillUpdateCallback != null)
            {
                OnNotifyGuildSkillUpdateCallback(rep.skill_idx);
            }
        }

        /// <summary>
        /// Chat message ids indexed by guild event type; slot 0 is unused, as its comment says. An
        /// event type past the last slot produces no chat line.
        /// </summary>
        static uint[] mMessageID = {
            0, /*不会用到*/
                60,
                61,
                62,
                63,
                64,
                65,
                66,
                67,
                68,
                79
        };
        /// <summary>
        /// Builds format arguments for a guild event's chat line. Most events pass the member name;
        /// the fund and material contribution events add param_help as text, and the rank change
        /// events add a rank name from mPosName. Skill research passes the skill's name and level,
        /// and guild level-up passes this guild's name and level. Unknown event types return before
        /// any callback; the others are formatted through mMessageID, sent to guild chat and passed
        /// to the callback.
        /// </summary>
        protected void ProcessNotifyGuildAddEvent(Net.ByteArray bin)
        {
            if (mGuildInfo == null)
                return;
            NotifyGuildAddEvent rep = new NotifyGuildAddEvent();
            rep.FromBin(bin);
            string text = "";
            // Up to three format arguments; any slot left unused stays null.
            string[] parameter = { null, null, null };
            switch (rep.event_info.guild_event_type)
            {
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_JOIN:
                    {
                        parameter[0] = rep.event_info.name;
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_LEAVE:
                    {
                        parameter[0] = rep.event_info.name;
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_CONTRIBUTE_FUND:
                    {
                        parameter[0] = rep.event_info.name;
                        parameter[1] = rep.event_info.param_help.ToString();
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_CONTRIBUTE_MATERIAL:
                    {
                        parameter[0] = rep.event_info.name;
                        parameter[1] = rep.event_info.param_help.ToString();
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_CONTRIBUTE_IDENTITY:
                    {
                        parameter[0] = rep.event_info.name;
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_IDENTITY:
                    {
                        parameter[0] = rep.event_info.name;
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_UP_IDENTITY:
                    {
                        parameter[0] = rep.event_info.name;
                        // param_help is used as a rank index here; a value out of range leaves the
                        // second argument null.
                        if (rep.event_info.param_help < mPosName.Length)
                            parameter[1] = mPosName[rep.event_info.param_help];
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_LOSS_IDENTITY:
                    {
                        parameter[0] = rep.event_info.name;
                        if (rep.event_info.param_help < mPosName.Length)
                            parameter[1] = mPosName[rep.event_info.param_help];
                    } break;
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_SKILL_RESEARCH:
                    {
                        DBSkillSev.SkillInfoSev skillInfo = SkillManager.GetInstance().GetSkillInfiByID(rep.event_info.param_help);
                        if (skillInfo != null)
                        {
                            parameter[0] = skillInfo.mstrName;
                            parameter[1] = skillInfo.mbtSkillLevel.ToString();
                        }
                    } break; 
                case (byte)GUILD_GAME_EVENT_TYPE.GUILD_GAME_EVENT_TYPE_LEVELUP:
                    {
                        zenvodor.app.guild.GuildInfo guildInfo = GetInstance().GetMyGuildInfo();
                        if (guildInfo != null)
                        {
                            parameter[0] = guildInfo.name;
                            parameter[1] = guildInfo.level.ToString();
                        }
                    } break; 
                default: return;
            }
            // The event type byte is checked against the table length before it is used as an
            // index.
            if (rep.event_info.guild_event_type < mMessageID.Length)
            {
                text = ui.UINotifyMessageManager.GetInstance().GetGuildEventFormatString(mMessageID[rep.event_info.guild_event_type], parameter);
                UIChatMgr.GetInstance().SendGuildMsg(text);
            }
            if (OnNotifyGuildAddEventCallback != null)
                OnNotifyGuildAddEventCallback(text);
        }
        /// <summary>
        /// Per-skill-type view. The My fields follow the player's own level and the Guild fields
        /// the guild's researched level, each with a current and next entry from both the server
        /// skill table and the guild skill table. ConfigSkill is the base entry for the row's
        /// FirstID, and SkillData is the window row itself.
        /// </summary>
        public class SkillInfo
        {
            public int index;
            public uint SkillType;
            public DBSkillSev.SkillInfoSev GuildSkill = null;
            public DBSkillSev.SkillInfoSev GuildNextSkill = null;

            public DBSkillSev.SkillInfoSev MySkill = null;
            public DBSkillSev.SkillInfoSev MyNextSkill = null;

            public DBSkillSev.SkillInfoSev ConfigSkill = null;

            public DBSkillWindow.Data SkillData;

            public GuildSkillInfoDB MyCurSkillInfo = null;
            public GuildSkillInfoDB MyNextSkillInfo = null;
            public GuildSkillInfoDB GuildCurSkillInfo = null;
            public GuildSkillInfoDB GuildNextSkillInfo = null;
        }

        /// <summary>
        /// One row of the guild_activity table; the text columns are stored as read.
        /// </summary>
        public class GuildActivityInfo
        {
            public uint id;
            public string name;
            public string time;
            public string function;
            public string icon;
            public string description;
        }
        #endregion

    }
}
