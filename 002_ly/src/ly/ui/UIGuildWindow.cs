/*
 * Shows the player's own guild: a header of guild figures, an editable notice, a scrolling list of
 * member rows, and buttons that open related guild windows. InitUI finds the widgets by hierarchy
 * path, and InitEvent hooks the buttons and the GuildManager callbacks. UnInitEvent unhooks them
 * and marks the member list as changed, so the next opening redraws the rows. Each reset asks the
 * server for the member list and draws at once from the data GuildManager already holds; later
 * replies and notifications come back through callbacks into Update, UpdateMemberList or the
 * per-member methods. Member rows are cached in mItems by character id, and mbShowManager carries
 * a rank check from Update to the manage-member handler.
 */
using System.Collections.Generic;
using System;
using zenvodor.app.guild;
using UnityEngine;
using ly;
using ly.ui;

namespace ly.ui
{
/// <summary>
/// Window class driven by the UIBaseWindow lifecycle overrides (InitUI, InitEvent, ResetVar,
/// UnInitEvent) and by GuildManager callbacks; it renders the guild data and sends requests, but
/// does not hold the guild data itself.
/// </summary>
public class UIGuildWindow : UIBaseWindow
{
    /// <summary>
    /// Resources path loaded by AddOrUpdateOneMember each time a row is needed for a member that
    /// has none yet.
    /// </summary>
    public static String ItemPrefabName = "UI/UIGuildMemberItem";
    /// <summary>
    /// Icon name handed to ItemManager.GetItemIcon in InitUI to fill TextureNoticeBack.
    /// </summary>
    public static String NoticeBackName = "guild_notice_back";
    public UIImageButton ButtonClose;
    public UIImageButton ButtonManager;                //军团管理
    public UIImageButton ButtonActivity;               //活动
    public UIImageButton ButtonSkill;                  //技能
    public UIImageButton ButtonShop;                   //商店
    public UIImageButton ButtonModifyNotice;           //修改军团公告
    public UIImageButton ButtonRank;                   //军团排行
    public UIImageButton ButtonDonate;                 //捐献军团
    public UIImageButton ButtonLevelup;                //军团升级
    public UILabel LabelGuildName;
    public UILabel LabelMyContribution;
    public UILabel LabelNotice;
    public UILabel LabelLevel;
    public UILabel LabelCount;
    public UILabel LabelExp;
    public UILabel LabelFund;
    public UILabel LabelLeader;
    public UILabel LabelRank;
    public Transform MemberListRoot;
    public UITable MemberTable;
    public UIMyScrollPanel ScrollPanel;

    public UIInput InputNotice;
    public UITexture TextureNoticeBack;

    /// <summary>
    /// One row per character id. Rows are added only after a successful instantiate and removed
    /// only by RemoveMember and ClearAllMembers. UnInitUI is empty, so the map and its rows persist
    /// while the window is closed.
    /// </summary>
    Dictionary<uint, ItemElem> mItems;

    /// <summary>
    /// Child windows are cached after first use so later clicks reuse them, except mManagerWindow,
    /// which is replaced by a newly created window on every permitted click.
    /// </summary>
    UIGuildListWindow mGuildListWindow;
    UIGuildManagerWindow mManagerWindow;
    UIGuildSkillWindow mSkillWindow;
    UIFriendPopUpWindow mPopUpWindow;

    /// <summary>
    /// Written by Update from the member's rank_idx (true for 1 or 2) and read by
    /// OnClickManageMemberButton as its first permission check.
    /// </summary>
    bool mbShowManager;
    /// <summary>
    /// Starts with an empty row map and sets mPrefabName to this window's name for the base class.
    /// </summary>
    public UIGuildWindow() : base()
    {
        mItems = new Dictionary<uint, ItemElem>();
        mPrefabName = "UIGuildWindow";
    }

    protected override void InitUI()
    {
        base.InitUI();

        mFadeInFlag = EFade.F_AlphaScrollUp;
        mFadeOutFlag = EFade.F_AlphaScrollDown;

        // Each lookup here is null-guarded, so a missing node leaves its field null; the other
        // methods check these fields before using them.
        Transform transform = mUIObject.transform.Find("Panel/ButtonClose");
        if (null != transform)
        {
            ButtonClose = transform.GetComponent<UIImageButton>();
        }
        // The numeric prefixes are part of the node names, so these path strings must match the
        // prefab hierarchy exactly.
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/PanelButtons/2ButtonActivity");
        if (null != transform)
        {
            ButtonActivity = transform.GetComponent<UIImageButton>();
        }
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/PanelButtons/1ButtonManager");
        if (null != transform)
        {
            ButtonManager = transform.GetComponent<UIImageButton>();
        }
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/PanelButtons/4ButtonShop");
        if (null != transform)
        {
            ButtonShop = transform.GetComponent<UIImageButton>();
        }
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/PanelButtons/3ButtonSkill");
        if (null != transform)
        {
            ButtonSkill = transform.GetComponent<UIImageButton>();
        }
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/PanelRank/ButtonRank");
        if (null != transform)
        {
            ButtonRank = transform.GetComponent<UIImageButton>();
        }
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/PanelRank/ButtonDonate");
        if (null != transform)
        {
            ButtonDonate = transform.GetComponent<UIImageButton>();
        }
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/PanelRank/ButtonLevelup");
        if (null != transform)
        {
            ButtonLevelup = transform.GetComponent<UIImageButton>();
        }

        transform = mUIObject.transform.Find("Panel/LabelGuildName");
        if (null != transform)
        {
            LabelGuildName = transform.GetComponent<UILabel>();
        }
        transform = mUIObject.transform.Find("Panel/PanelBaseInfo/LabelMyContribute");
        if (null != transform)
        {
            LabelMyContribution = transform.GetComponent<UILabel>();
        }

        // The same node is the parent of every member row and carries the scroll panel and table
        // components, so rows parented here are scrolled and laid out by it.
        MemberListRoot = mUIObject.transform.Find("Panel/PanelMember/PanelView/PanelTable");
        if (null != MemberListRoot)
        {
            ScrollPanel = MemberListRoot.GetComponent<UIMyScrollPanel>();
            MemberTable = MemberListRoot.GetComponent<UITable>();
        }
        transform = mUIObject.transform.Find("Panel/PanelNotice/Panel/ButtonModifyNotice");
        if (null != transform)
        {
            ButtonModifyNotice = transform.GetComponent<UIImageButton>();
        }
        transform = mUIObject.transform.Find("Panel/PanelNotice/Input");
        if (null != transform)
        {
            InputNotice = transform.GetComponent<UIInput>();
            // LabelNotice is the label inside the input, so its text is what the player typed;
            // OnClickModifyNoticeButton reads it from here.
            LabelNotice = transform.GetComponentInChildren<UILabel>();
        }

        // Unlike the lookups above, these FindChild results are dereferenced without a check, so
        // the prefab must contain all six labels and the texture.
        LabelCount = FindChild("LabelCount").GetComponent<UILabel>();
        LabelExp = FindChild("LabelExp").GetComponent<UILabel>();
        LabelFund = FindChild("LabelFund").GetComponent<UILabel>();
        LabelLeader = FindChild("LabelLeader").GetComponent<UILabel>();
        LabelLevel = FindChild("LabelLevel").GetComponent<UILabel>();
        LabelRank = FindChild("LabelRank").GetComponent<UILabel>();

        TextureNoticeBack = FindChild("TextureNoticeBack").GetComponent<UITexture>();
        // Loads the notice background image once, when the UI is built.
        ItemManager.GetInstance().GetItemIcon(TextureNoticeBack, NoticeBackName);
    }

    protected override void InitEvent()
    {
        if (null != ButtonClose)
        {
            ButtonClose.mOnClickBtn += OnClickCloseButton;
        }
        if (null != ButtonActivity)
        {
            ButtonActivity.mOnClickBtn += OnClickActivityButton;
        }
        if (null != ButtonManager)
        {
            // This button uses the Ex event, which passes the clicked button; OnClickManagerButton
            // needs it to place the pop-up.
            ButtonManager.mOnClickBtnEx += OnClickManagerButton;
        }
        if (null != ButtonShop)
        {
            ButtonShop.mOnClickBtn += OnClickShopButton;
        }
        if (null != ButtonSkill)
        {
            ButtonSkill.mOnClickBtn += OnClickSkillButton;
        }
        if (null != ButtonRank)
        {
            ButtonRank.mOnClickBtn += OnClickRankButton;
        }
        if (null != ButtonModifyNotice)
        {
            ButtonModifyNotice.mOnClickBtn += OnClickModifyNoticeButton;
        }
        if (null != ButtonDonate)
        {
            ButtonDonate.mOnClickBtn += OnClickDonateButton;
        }

        // These subscriptions are on a singleton, so each one must be removed in UnInitEvent;
        // otherwise the manager keeps a reference to this window and keeps calling into it.
        GuildManager.GetInstance().OnNotifyCharGuildInfoCallback += OnNotifyCharGuildInfo;
        GuildManager.GetInstance().OnUpdateGuildListInfoCallback += OnUpdateGuildListInfo;
        GuildManager.GetInstance().OnRepGuildListCallback += OnRepGuildList;
        GuildManager.GetInstance().OnRepGuildMemberListCallback += OnRepGuildMemberList;
        GuildManager.GetInstance().OnRepSkillListCallback += OnRepSkillList;
        GuildManager.GetInstance().OnUpdateGuildInfoCallback += OnUpdateGuildInfo;
        GuildManager.GetInstance().OnNotifyGuildUpdateMemberCallback += OnNotifyGuildUpdateMember;
        GuildManager.GetInstance().OnNotifyGuildNoticeUpdatedCallback += OnNotifyGuildNoticeUpdated;
        GuildManager.GetInstance().OnNotifyApplyGuildResultCallback += OnNotifyApplyGuildResult;
        GuildManager.GetInstance().OnNotifyGuildRemoveMemberCallback += OnNotifyGuildRemoveMember;
        GuildManager.GetInstance().OnNotifyGuildRemoveApplyMemberCallback += OnNotifyGuildRemoveApplyMember;
        GuildManager.GetInstance().OnNotifyGuildDeleteCallback += OnNotifyGuildDelete;
        GuildManager.GetInstance().OnNotifyGuildSkillUpdateCallback += OnNotifyGuildSkillUpdate;
        GuildManager.GetInstance().OnUpdateMyInfoCallback += OnUpdateMyInfo;
        GuildManager.GetInstance().OnIWasRemovedCallback += OnIWasRemoved;
        GuildManager.GetInstance().OnMyGuildWasRemovedCallback += OnMyGuildWasRemoved;
    }

    protected override void UnInitUI()
    {
    }

    protected override void UnInitEvent()
    {
        if (null != ButtonClose)
        {
            ButtonClose.mOnClickBtn -= OnClickCloseButton;
        }
        if (null != ButtonActivity)
        {
            ButtonActivity.mOnClickBtn -= OnClickActivityButton;
        }
        if (null != ButtonManager)
        {
            ButtonManager.mOnClickBtnEx -= OnClickManagerButton;
        }
        if (null != ButtonShop)
        {
            ButtonShop.mOnClickBtn -= OnClickShopButton;
        }
        if (null != ButtonSkill)
        {
            ButtonSkill.mOnClickBtn -= OnClickSkillButton;
        }
        if (null != ButtonRank)
        {
            ButtonRank.mOnClickBtn -= OnClickRankButton;
        }
        if (null != ButtonModifyNotice)
        {
            ButtonModifyNotice.mOnClickBtn -= OnClickModifyNoticeButton;
        }
        if (null != ButtonDonate)
        {
            ButtonDonate.mOnClickBtn -= OnClickDonateButton;
        }

        GuildManager.GetInstance().OnNotifyCharGuildInfoCallback -= OnNotifyCharGuildInfo;
        GuildManager.GetInstance().OnUpdateGuildListInfoCallback -= OnUpdateGuildListInfo;
        GuildManager.GetInstance().OnRepGuildListCallback -= OnRepGuildList;
        GuildManager.GetInstance().OnRepGuildMemberListCallback -= OnRepGuildMemberList;
        GuildManager.GetInstance().OnRepSkillListCallback -= OnRepSkillList;
        GuildManager.GetInstance().OnUpdateGuildInfoCallback -= OnUpdateGuildInfo;
        GuildManager.GetInstance().OnNotifyGuildUpdateMemberCallback -= OnNotifyGuildUpdateMember;
        GuildManager.GetInstance().OnNotifyGuildNoticeUpdatedCallback -= OnNotifyGuildNoticeUpdated;
        GuildManager.GetInstance().OnNotifyApplyGuildResultCallback -= OnNotifyApplyGuildResult;
        GuildManager.GetInstance().OnNotifyGuildRemoveMemberCallback -= OnNotifyGuildRemoveMember;
        GuildManager.GetInstance().OnNotifyGuildRemoveApplyMemberCallback -= OnNotifyGuildRemoveApplyMember;
        GuildManager.GetInstance().OnNotifyGuildDeleteCallback -= OnNotifyGuildDelete;
        GuildManager.GetInstance().OnNotifyGuildSkillUpdateCallback -= OnNotifyGuildSkillUpdate;
        GuildManager.GetInstance().OnUpdateMyInfoCallback -= OnUpdateMyInfo;
        GuildManager.GetInstance().OnIWasRemovedCallback -= OnIWasRemoved;
        GuildManager.GetInstance().OnMyGuildWasRemovedCallback -= OnMyGuildWasRemoved;
        // Forces the next UpdateMemberList to run its pass instead of returning early, so
        // reopening the window refreshes the rows it kept from last time.
        GuildManager.GetInstance().IsMemberListChange = true;
    }

    /// <summary>
    /// Sends the member-list request first, then draws from cached data so the window is not blank
    /// while waiting; the reply redraws the rows through OnRepGuildMemberList.
    /// </summary>
    protected override void ResetVar()
    {
        GuildManager.SendReqGuildMemberList();
        Update();
        UpdateMemberList();
    }

    /// <summary>
    /// Redraws the header and the permission-dependent controls from GuildManager's current data.
    /// It is called on reset, after list rebuilds and by several notifications, so it must tolerate
    /// missing guild or member data.
    /// </summary>
    protected void Update()
    {
        GuildInfo guild = GuildManager.GetInstance().GetMyGuildInfo();
        GuildMemberInfo member = GuildManager.GetInstance().GetMyMemberInfo();

        bool bRightsModify = false;
        bool bShowManager = false;
        if (null != member)
        {
            // The rank maps to a rights bitmask; notice editing is allowed only when the
            // EGMR_NOTICE bit is set. With no member info, both flags stay false and editing is
            // disabled.
            if (0 != (zenvodor.app.guild.GuildDef.GetGuildMemberRights(member.rank_idx) & (ushort)(zenvodor.app.guild.GuildDef.EGuildMemberRight.EGMR_NOTICE)))
            {
                bRightsModify = true;
            }
            else
            {
                bRightsModify = false;
            }

            // Only rank_idx 1 or 2 gets the manager flag, which gates both the manage-member
            // action and the level-up button.
            if(1 == member.rank_idx || 2 == member.rank_idx)
            {
                bShowManager = true;
            }
        }
        mbShowManager = bShowManager;
        
        if (null != InputNotice)
        {
            InputNotice.enabled = bRightsModify;
        }

        if (null != ButtonModifyNotice)
        {
            ButtonModifyNotice.gameObject.SetActive(bRightsModify);
        }

        // With no guild, the header texts are blanked, but the count, exp, fund, leader and rank
        // labels keep whatever they showed last.
        if (null == guild)
        {
            if (null != LabelGuildName)
            {
                LabelGuildName.text = "";
            }
            if (null != LabelMyContribution)
            {
                LabelMyContribution.text = "";
            }
            if (null != LabelNotice)
            {
                LabelNotice.text = "";
            }
            LabelLevel.text = "";
        }
        else
        {
            // The current level's type row supplies the member cap; if it is missing, the cap
            // stays 0 and the count reads like "12/0".
            GuildTypeInfoDB guildtype = GuildManager.GetInstance().GetGuildTypeInfoByLevel((byte)guild.level);
            GuildTypeInfoDB nextGuildtype = GuildManager.GetInstance().GetGuildTypeInfoByLevel((byte)(guild.level +1));
            ushort memberCountAll = 0;
            if (null != guildtype)
            {
                memberCountAll = guildtype.max_have_member_count;
            }

            if (null != LabelGuildName)
            {
                LabelGuildName.text = guild.name;
            }

            
            if (null != LabelNotice)
            {
                LabelNotice.text = guild.notice;
            }

            GuildMemberInfo myinfo = GuildManager.GetInstance().GetMyMemberInfo();
            // The leader is looked up among the loaded members, so the name stays empty until the
            // member list containing the leader has arrived.
            GuildMemberInfo leader = GuildManager.GetInstance().GetMemberInfo(guild.leader_idx);
            String sleader = "";
            if(null != leader)
            {
                sleader = leader.char_name;
            }
            LabelLevel.text = guild.level.ToString();
            // For example, 12 real members under a cap of 30 render as "12/30".
            LabelCount.text = String.Format("{0}/{1}", guild.real_member_count, memberCountAll);
            LabelExp.text = ly.Maths.Util.MakeItTenThousand(guild.guild_exp);
            LabelFund.text = ly.Maths.Util.MakeItTenThousand(guild.fund);
            LabelLeader.text = sleader;
            LabelRank.text = "";
            if(null != myinfo)
            {
                LabelMyContribution.text = myinfo.guild_contribute_now.ToString();
            }
            else
            {
                LabelMyContribution.text = "";
            }
        }

        // The manager flag is passed along so that the level-up button is also limited to the same
        // ranks.
        UpdateLevelupButton(bShowManager);
    }

    /// <summary>
    /// Shows ButtonLevelup only when a next level exists, the guild's exp and fund both reach the
    /// current level's requirements, and b is true. For example, exp 900 against a required 1000
    /// hides it even for a manager.
    /// </summary>
    protected void UpdateLevelupButton(bool b)
    {
        GuildInfo guild = GuildManager.GetInstance().GetMyGuildInfo();
        if (null != guild)
        {
            GuildTypeInfoDB guildtype = GuildManager.GetInstance().GetGuildTypeInfoByLevel((byte)guild.level);
            GuildTypeInfoDB nextGuildtype = GuildManager.GetInstance().GetGuildTypeInfoByLevel((byte)(guild.level + 1));
            // If there is no guild or no type row for the current level, the method returns
            // without touching the button, so it keeps its previous visibility.
            if (null == guildtype)
            {
                return;
            }
            bool result = true;
            if (null != nextGuildtype)
            {
                if (guild.guild_exp < guildtype.levelup_require_exp)
                {
                    result = false;
                }
                if (guild.fund < guildtype.levelup_require_fund)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            result = result && b;

            if (null != ButtonLevelup)
            {
                ButtonLevelup.gameObject.SetActive(result);
            }
        }
    }

    /// <summary>
    /// Removes one row by character id; an unknown id does nothing.
    /// </summary>
    protected void RemoveMember(uint char_idx)
    {
        if (mItems.ContainsKey(char_idx))
        {
            if (null != mItems[char_idx].Root)
            {
                // Destroy only takes effect at the end of the frame, so the row is detached first
                // to leave the list at once; a later table reposition then no longer counts it.
                mItems[char_idx].Root.gameObject.transform.parent = null;
                GameObject.DestroyObject(mItems[char_idx].Root.gameObject);
            }
            mItems.Remove(char_idx);
        }
    }

    /// <summary>
    /// Reuses the cached row for this character or builds a new one from the prefab, then fills it.
    /// If the prefab fails to load, item stays null and UpdateMemberInfo returns without doing
    /// anything.
    /// </summary>
    protected void AddOrUpdateOneMember(GuildMemberInfo member)
    {
        if (null == member)
        {
            return;
        }
        
        ItemElem item = null;
        if (mItems.ContainsKey(member.char_id))
        {
            item = mItems[member.char_id];
        }
        else
        {
            UnityEngine.Object prefab = Resources.Load(ItemPrefabName);
            if (null != prefab)
            {
                GameObject newObject = (GameObject)GameObject.Instantiate(prefab);

                // The name is the member's index, zero-padded to five digits, e.g. index 7 gives
                // "Item00007". The padding makes name order match numeric order (Item00007 sorts
                // before Item00012), which matters if the table orders its children by name.
                string objName = "Item" + member.index.ToString("D5");
                newObject.name = objName;

                // Setting the parent keeps world scale and position, so local scale and position
                // are reset afterwards to place the row in list space, slightly in front at z -1.
                newObject.transform.parent = MemberListRoot;
                newObject.transform.localScale = Vector3.one;
                Vector3 pos = Vector3.zero;
                pos.z = -1.0f;
                newObject.transform.localPosition = pos;
                newObject.layer = LayerMask.NameToLayer("UI");

                // The prefab's own UIPanel is removed so that the row's widgets are drawn by the
                // list's panel rather than by a separate one.
                UIPanel panel = newObject.GetComponent<UIPanel>();
                if (null != panel)
                {
                    GameObject.Destroy(panel);
                }

                item = new ItemElem();
                item.Root = newObject.transform;
                // Drag and checkbox components are pointed at the list root, so dragging a row
                // acts on the list and the checkboxes behave as one radio group across all rows.
                item.udo = newObject.GetComponent<UIMyDragObject>();
                if (null != item.udo)
                {
                    item.udo.Target = MemberListRoot;
                }
                item.check = newObject.GetComponent<UICheckbox>();
                if (null != item.check)
                {
                    item.check.radioButtonRoot = MemberListRoot;
                }

                UILabel[] labels = newObject.GetComponentsInChildren<UILabel>();

                Transform tt = newObject.transform.Find("LabelContribute");
                if (null != tt)
                {
                    item.LabelContribute = tt.GetComponent<UILabel>();
                }
                tt = newObject.transform.Find("LabelLevel");
                if (null != tt)
                {
                    item.LabelLevel = tt.GetComponent<UILabel>();
                }
                tt = newObject.transform.Find("LabelName");
                if (null != tt)
                {
                    item.LabelName = tt.GetComponent<UILabel>();
                }
                tt = newObject.transform.Find("LabelOffLineTime");
                if (null != tt)
                {
                    item.LabelOffLineTime = tt.GetComponent<UILabel>();
                }
                tt = newObject.transform.Find("LabelPos");
                if (null != tt)
                {
                    item.LabelPos = tt.GetComponent<UILabel>();
                }
                // The row is registered only here, after it was built, so a failed prefab load
                // never leaves a null entry in the map.
                mItems.Add(member.char_id, item);
            }
        }

        UpdateMemberInfo(member, item);
    }
    /// <summary>
    /// Fills one row from member data. The status text defaults to the online text; a positive
    /// online_pass_time, in seconds, is split into days, hours and minutes through chained out
    /// parameters, and only the largest non-zero unit is shown.
    /// </summary>
    protected void UpdateMemberInfo(GuildMemberInfo info, ItemElem elem)
    {
        if (null == info || null == elem)
        {
            return;
        }

        String ss = "[00ff00]在线[-]";
        if (info.online_pass_time > 0)
        {
            UInt32 day = 0;
            UInt32 hour = 0;
            UInt32 minute = 0;
            UInt32 passtime = info.online_pass_time;
            // Example: 90000 s gives 1 day with 3600 s left, then 1 hour, so the day text with 1
            // is shown. 150 s gives 0 days, 0 hours and 2 minutes. 30 s gives all zeros and falls
            // back to the fixed 1-minute text.
            Maths.Util.SecondToDay(passtime, out day, out passtime);
            Maths.Util.SecondToHour(passtime, out hour, out passtime);
            Maths.Util.SecondToMinute(passtime, out minute, out passtime);
            if (day > 0)
            {
                ss = String.Format("{0}天前", day);
            }
            else if (hour > 0)
            {
                ss = String.Format("{0}小时前", hour, minute);
            }
            else if (minute > 0)
            {
                ss = String.Format("{0}分前", minute);
            }
            else
            {
                ss = "1分前";
            }

            if (null != elem.LabelOffLineTime)
            {
                elem.LabelOffLineTime.text = "[5c5c5c]" + ss + "[-]";
            }
            if (null != elem.LabelContribute)
            {
                elem.LabelContribute.text = "[5c5c5c]" + info.guild_contribute_total.ToString() + "[-]";
            }
            if (null != elem.LabelName)
            {
                elem.LabelName.text = "[5c5c5c]" + info.char_name + "[-]";
            }
            if (null != elem.LabelLevel)
            {
                elem.LabelLevel.text = "[5c5c5c]" + info.char_level.ToString() + "[-]";
            }
            if (null != elem.LabelPos)
            {
                elem.LabelPos.text = "[5c5c5c]" + GuildManager.GetPosName(info.rank_idx) + "[-]";
            }
        }

        // Reached for online and offline members alike; ss holds either the online text or the
        // elapsed-time text.
        if (null != elem.LabelOffLineTime)
        {
            elem.LabelOffLineTime.text = ss;
        }

        if (null != elem.LabelContribute)
        {
            elem.LabelContribute.text = info.guild_contribute_total.ToString();
        }
        if (null != elem.LabelName)
        {
            elem.LabelName.text = info.char_name;
        }
        if (null != elem.LabelLevel)
        {
            elem.LabelLevel.text = info.char_level.ToString();
        }
        if (null != elem.LabelPos)
        {
            elem.LabelPos.text = GuildManager.GetPosName(info.rank_idx);
        }
    }
    /// <summary>
    /// Adds or refreshes rows for the official members, but only when GuildManager's change flag is
    /// set. The flag is cleared before the pass, so repeated calls do nothing until something marks
    /// it again. Rows are never removed here; removal goes through OnNotifyGuildRemoveMember and
    /// ClearAllMembers.
    /// </summary>
    protected void UpdateMemberList()
    {
        if (!GuildManager.GetInstance().IsMemberListChange)
        {
            return;
        }
        GuildManager.GetInstance().IsMemberListChange = false;

        List<GuildMemberInfo> members = GuildManager.GetInstance().GetOfficialMembers();
        foreach (GuildMemberInfo member in members)
        {
            // Members with rank_idx 5 or 0 get no row.
            if (5 != member.rank_idx && member.rank_idx != 0)
            {
                AddOrUpdateOneMember(member);
            }
        }

        if (null != MemberTable)
        {
            // Sets repositionNow and also calls Reposition directly, so the layout is applied
            // immediately as well as being flagged.
            MemberTable.repositionNow = true;
            MemberTable.Reposition();
        }

        Update();
    }
    /// <summary>
    /// Reorders existing rows to follow GetOfficialMembers: each row is renamed with its current
    /// index and re-parented. It creates no rows for members that have none.
    /// </summary>
    protected void UpdateMemberRank()
    {
        List<GuildMemberInfo> members = GuildManager.GetInstance().GetOfficialMembers();
        ItemElem item;
        foreach (GuildMemberInfo member in members)
        {
            if (mItems.ContainsKey(member.char_id))
            {
                item = mItems[member.char_id];
                if (null != item.Root)
                {
                    item.Root.gameObject.name = "Item" + member.index.ToString("D5");
                    // Setting the same parent again has no effect, so the row is first detached;
                    // re-attaching then appends it as the last child. Doing this in list order
                    // leaves the sibling order matching the list.
                    item.Root.parent = null;
                    item.Root.parent = MemberListRoot;
                }
            }
        }

        if (null != MemberTable)
        {
            MemberTable.repositionNow = true;
            MemberTable.Reposition();
        }
    }
    /// <summary>
    /// Detaches and destroys every row and empties the map; used when the player no longer has a
    /// guild.
    /// </summary>
    protected void ClearAllMembers()
    {
        ItemElem item;
        foreach (ItemElem item1 in mItems.Values)
        {
            item = item1;
            item.Root.gameObject.transform.parent = null;
            GameObject.DestroyObject(item.Root.gameObject);
        }
        mItems.Clear();
    }

    /// <summary>
    /// Sends a notice change only when the text differs from the guild's current notice; a lone "|"
    /// counts as empty when comparing. Text rejected by the forbidden-keyword table shows a dialog
    /// and clears the input. The label is updated later, by OnNotifyGuildNoticeUpdated, once the
    /// server confirms.
    /// </summary>
    protected void OnClickModifyNoticeButton()
    {
        GuildInfo info = GuildManager.GetInstance().GetMyGuildInfo();
        if (null != LabelNotice)
        {
            string ss = LabelNotice.text;
            if (ss == "|")
            {
                ss = "";
            }
            if (null != info && info.notice == ss)
            {
                return;
            }

            DBForbiddenKeyword db = DBManager.GetInstance().GetDB<DBForbiddenKeyword>();
            if (!db.IsStringVaild(LabelNotice.text))
            {
                UIManager.GetInstance().ShowNoticeDlg("输入的内容非法，请重新输入");
                LabelNotice.text = string.Empty;
                return;
            }

            GuildManager.SendReqGuildUpdateNotice(LabelNotice.text);
        }
    }

    protected void OnClickCloseButton()
    {
        Hide();
    }

    /// <summary>
    /// Creates the guild list window on first use, registers it as a child of the main map window,
    /// then toggles its visibility on each click.
    /// </summary>
    protected void OnClickRankButton()
    {
        UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

        if (null == mGuildListWindow)
        {
            UIGuildListWindow wnd1 = (UIGuildListWindow)UIManager.GetInstance().GetWindowWhenNullCreate("UIGuildListWindow");
            if (null != wnd)
            {
                wnd.AddChildWindow(wnd1);
            }
            mGuildListWindow = wnd1;
        }

        if (null != mGuildListWindow)
        {
            mGuildListWindow.ChangeVisible();
            if (null != wnd)
            {
                wnd.SetCurChildWnd(mGuildListWindow);
            }
        }
    }

    /// <summary>
    /// The pop-up is created once and anchored at the clicked button's world position, opening
    /// upward. Its three options call the manage-member, level-up and quit handlers.
    /// </summary>
    protected void OnClickManagerButton(UIImageButton caller)
    {
        if(null == mPopUpWindow)
        {
            UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            mPopUpWindow = (UIFriendPopUpWindow)UIManager.GetInstance().GetWindowWhenNullCreate("UIFriendPopUpWindow");
            if (null != wnd)
            {
                wnd.AddChildWindow(mPopUpWindow);
            }
        }

        if (null != mPopUpWindow)
        {
            mPopUpWindow.CallerPos = caller.transform.position;
            mPopUpWindow.CallerSize = Vector3.zero;
            mPopUpWindow.PopUpType = UIFriendPopUpWindow.EPopUpType.EPT_UP;
            mPopUpWindow.PositionType = UIFriendPopUpWindow.EPositionType.EP_CALLER_POSITION;

            mPopUpWindow.ShowCommon("管理团员", "军团升级", "退出军团", 
                new UICommonWindowBase.deleOnClickButton(OnClickManageMemberButton),
                new UICommonWindowBase.deleOnClickButton(OnClickLevelUpButton),
                new UICommonWindowBase.deleOnClickButton(OnClickQuitButton));
        }
    }

    /// <summary>
    /// Two separate gates, both showing message 32 on failure: the rank flag computed by Update,
    /// and the EGMR_PRIMARY right bit for the member's rank.
    /// </summary>
    protected void OnClickManageMemberButton(object param)
    {
        if (!mbShowManager)
        {
            UINotifyMessageManager.GetInstance().ShowMessage(32);
            return;
        }

        GuildMemberInfo member = GuildManager.GetInstance().GetMyMemberInfo();
        if (null == member)
        {
            return;
        }

        UInt16 rights = zenvodor.app.guild.GuildDef.GetGuildMemberRights(member.rank_idx);

        if (0 == (rights & (UInt16)(zenvodor.app.guild.GuildDef.EGuildMemberRight.EGMR_PRIMARY)))
        {
            UINotifyMessageManager.GetInstance().ShowMessage(32);
            return;
        }

        UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
        // CreateWindow is called on every permitted click, and the previous manager window
        // reference is replaced.
        UIGuildManagerWindow wnd1 = (UIGuildManagerWindow)UIManager.GetInstance().CreateWindow("UIGuildManagerWindow");
        mManagerWindow = wnd1;
        if (null != wnd)
        {
            wnd.AddChildWindow(wnd1);
        }

        if (null != mManagerWindow)
        {
            mManagerWindow.Show();
        }
    }

    /// <summary>
    /// Looks up the level-up window by name and creates and registers it only if it is not found,
    /// then toggles it. No rank check is made on this path.
    /// </summary>
    protected void OnClickLevelUpButton(object param)
    {
        UIGuildLevelUpWindow wnd = (UIGuildLevelUpWindow)UIManager.GetInstance().GetWindow("UIGuildLevelUpWindow");
        if (null == wnd)
        {
            wnd = (UIGuildLevelUpWindow)UIManager.GetInstance().CreateWindow("UIGuildLevelUpWindow");
            UIMainmapWindow mainmapWnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (null != mainmapWnd)
            {
                mainmapWnd.AddChildWindow(wnd);
            }
        }
        wnd.ChangeVisible();
    }

    /// <summary>
    /// rank_idx 1 with other members present is refused with message 38. A lone rank 1 member is
    /// asked to confirm a disband, and any other rank is asked to confirm leaving. Nothing is sent
    /// before confirmation.
    /// </summary>
    protected void OnClickQuitButton(object param)
    {
        GuildInfo guild = GuildManager.GetInstance().GetMyGuildInfo();
        GuildMemberInfo member = GuildManager.GetInstance().GetMyMemberInfo();
        if (null == guild || null == member)
        {
            return;
        }
        if (1 == member.rank_idx)
        {
            if (guild.real_member_count > 1)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(38);
                return;
            }
            String s = "现在退出军团，军团将解散，是否确认?";
            UIManager.GetInstance().ShowNoticeDlg(s, Disband, null, member.char_id);
        }
        else
        {
            String s = "退出军团后将清空你的军团贡献，并且72小时后才能加入新军团，是否确定退出?";
            UIManager.GetInstance().ShowNoticeDlg(s, Quit, null, member.char_id);
        }
    }

    protected void Quit(object param)
    {
        // Leaves using the local actor's obj_id; the char_id passed through the dialog is not
        // used.
        GuildManager.SendReqGuildLeave(DBActor.LocalActorInfo.obj_id);
    }

    protected void Disband(object param)
    {
        GuildManager.SendReqGuildDisband();
    }

    /// <summary>
    /// Finds or creates the activity window, makes it the main map window's current child, then
    /// shows it.
    /// </summary>
    protected void OnClickActivityButton()
    {
        UIGuildActivityWindow wnd = (UIGuildActivityWindow)UIManager.GetInstance().GetWindow("UIGuildActivityWindow");
        UIMainmapWindow wnd1 = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
        if (null == wnd)
        {
            wnd = (UIGuildActivityWindow)UIManager.GetInstance().CreateWindow("UIGuildActivityWindow");
            if (null != wnd1)
            {
                wnd1.AddChildWindow(wnd);
            }
        }

        if (null != wnd)
        {
            wnd1.SetCurChildWnd(wnd);
            wnd.Show();
        }
    }

    /// <summary>
    /// The shop button only shows message 41; no window is opened.
    /// </summary>
    protected void OnClickShopButton()
    {
        UINotifyMessageManager.GetInstance().ShowMessage(41);
    }

    /// <summary>
    /// Creates the skill window once, then makes it the main map window's current child and shows
    /// it on every click.
    /// </summary>
    protected void OnClickSkillButton()
    {
        UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
        if (null == mSkillWindow)
        {
            UIGuildSkillWindow wnd1 = (UIGuildSkillWindow)UIManager.GetInstance().CreateWindow("UIGuildSkillWindow");
            if (null != wnd)
            {
                wnd.AddChildWindow(wnd1);
            }
            mSkillWindow = wnd1;
        }

        if(null != mSkillWindow)
        {
            if (null != wnd)
            {
                wnd.SetCurChildWnd(mSkillWindow);
            }
            mSkillWindow.Show();
        }
    }

    /// <summary>
    /// Finds or creates the donate window by name and shows it.
    /// </summary>
    protected void OnClickDonateButton()
    {
        UIGuildDonateWindow wnd = (UIGuildDonateWindow)UIManager.GetInstance().GetWindow("UIGuildDonateWindow");
        UIMainmapWindow mainmapWnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
        if(null == wnd)
        {
            wnd = (UIGuildDonateWindow)UIManager.GetInstance().CreateWindow("UIGuildDonateWindow");
            if (null != mainmapWnd)
            {
                mainmapWnd.AddChildWindow(wnd);
            }
        }
        if(null != wnd)
        {
            wnd.Show();
        }
    }

    public void OnNotifyCharGuildInfo()
    {
        Update();
    }

    /// <summary>
    /// The empty handlers below still have to exist, because InitEvent subscribes every callback by
    /// method.
    /// </summary>
    public void OnUpdateGuildListInfo(UInt64 guild_idx)
    { }

    public void OnRepGuildList()
    { }

    /// <summary>
    /// UpdateMemberList already calls Update, so Update runs twice on this path; only the list part
    /// depends on the change flag.
    /// </summary>
    public void OnRepGuildMemberList()
    {
        UpdateMemberList();
        Update();
    }

    public void OnRepSkillList()
    { }

    public void OnUpdateGuildInfo()
    {
        Update();
    }

    /// <summary>
    /// Refreshes or creates a single member's row, then reorders all rows. It skips rank_idx 5 as
    /// UpdateMemberList does, but a member with rank_idx 0 still gets a row here.
    /// </summary>
    public void OnNotifyGuildUpdateMember(UInt32 id)
    {
        GuildMemberInfo member = GuildManager.GetInstance().GetMemberInfo(id);
        if (null == member || 5 == member.rank_idx)
        {
            return;
        }
        AddOrUpdateOneMember(member);
        UpdateMemberRank();
    }

    public void OnUpdateMyInfo()
    {
        Update();
    }

    /// <summary>
    /// Takes the notice from GuildManager rather than from the input, so the label shows the
    /// confirmed text, or empty when there is no guild.
    /// </summary>
    public void OnNotifyGuildNoticeUpdated()
    {
        GuildInfo info = GuildManager.GetInstance().GetMyGuildInfo();
        if (null != LabelNotice)
        {
            if (null != info)
            {
                LabelNotice.text = info.notice;
            }
            else
            {
                LabelNotice.text = "";
            }
        }
    }

    public void OnNotifyApplyGuildResult(UInt64 guild_idx)
    { }
    /// <summary>
    /// Drops the removed member's row and lays out the rest of the list again.
    /// </summary>
    public void OnNotifyGuildRemoveMember(GuildMemberInfo member)
    {
        if (null == member)
        {
            return;
        }

        RemoveMember(member.char_id);
        if (null != MemberTable)
        {
            MemberTable.Reposition();
        }
    }
    public void OnNotifyGuildRemoveApplyMember(UInt64 guild_idx, UInt32 char_idx)
    { }
    public void OnNotifyGuildDelete(UInt64 guild_idx)
    { }
    public void OnNotifyGuildSkillUpdate(UInt32 dst_skill_idx)
    { }
    /// <summary>
    /// When the player is removed from the guild, every row is destroyed and the window closes.
    /// </summary>
    public void OnIWasRemoved()
    {
        ClearAllMembers();
        Hide();
    }
    /// <summary>
    /// Same response as OnIWasRemoved, here for the guild itself being removed.
    /// </summary>
    public void OnMyGuildWasRemoved()
    {
        ClearAllMembers();
        Hide();
    }
    /// <summary>
    /// Cached references to one row's transform, labels and components, so that updates do not
    /// search the row's hierarchy again. Any field may be null when the prefab lacks that node,
    /// which is why UpdateMemberInfo checks each label.
    /// </summary>
    public class ItemElem
    {
        public Transform Root;
        public UILabel LabelName;
        public UILabel LabelPos;
        public UILabel LabelLevel;
        public UILabel LabelContribute;
        public UILabel LabelOffLineTime;

        public UIMyDragObject udo;
        public UICheckbox check;
    }
}
}
