/*
 * Runs the guild management window, where three tab checkboxes switch between a join-request
 * panel, a guild level-up panel and a member-position panel. InitUI finds widgets by path and
 * builds rows from the data GuildManager already holds. InitEvent wires button and checkbox
 * handlers plus GuildManager callbacks, and UnInitEvent removes exactly the same set. Applicant
 * rows and official-member rows are kept in two dictionaries keyed by character id, so each
 * character has at most one row per list. ResetVar asks the server for the member list, and the
 * reply and later push notifications come back through the callbacks, which add, update or remove
 * rows and reposition the tables. Popup and button handlers check the local member's rank and
 * rights before sending appoint, leave, level-up or disband requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using zenvodor;
using zenvodor.app;
using zenvodor.app.guild;
using ly;

namespace ly.ui
{
    public class UIGuildManagerWindow : UIBaseWindow
    {
        public UIGuildManagerWindow()
        {
            mPrefabName = "UIGuildManagerWindow";
		}

        /// <summary>
        /// Resources.Load path of the applicant row prefab. It is loaded once and cached in
        /// MemberListItemObject.
        /// </summary>
        public static string ApplyMemberItemPrefabName = "UI/UIGuildApplyMemberItem";
        /// <summary>
        /// Resources.Load path of the member-position row prefab. Unlike the applicant prefab, it
        /// is loaded again for every new row.
        /// </summary>
        public static string MemberPosItemPrefabName = "UI/UIGuildMemberPosItem";
        public UIImageButton ButtonClose;

        // 按钮
        public UICheckbox CheckboxApplyManager;
        /// <summary>
        /// The three tab checkboxes. Each is paired with the panel below it through
        /// mCheckboxPanels.
        /// </summary>
        public UICheckbox CheckboxLevelUp;
        public UICheckbox CheckboxPosManager;

        // 按钮内容
        public Transform PanelApplyManager;
        public Transform PanelLevelUp;
        public Transform PanelPosManager;

        // 请求加入的玩家
        public UIImageButton ButtonPass;
        public UIImageButton ButtonRefuse;
        public UICheckbox CheckboxAll;
        public UITable ApplyTable;
        public UIMyScrollPanel ApplyScrollPanel;
        /// <summary>
        /// Parent transform that new applicant rows are attached to. It is also the drag target and
        /// checkbox root of each row.
        /// </summary>
        public Transform ApplyListRoot;

        // 升级
        public UIImageButton ButtonLevelUp;
        public UILabel LabelLevelUpInfo;

        // 职位
        public UIImageButton ButtonQuit;
        public UITable PosTable;
        public UIMyScrollPanel PosScrollPanel;
        /// <summary>
        /// Parent transform of member-position rows, used the same way as ApplyListRoot.
        /// </summary>
        public Transform PosListRoot;

        /// <summary>
        /// Applicant rows keyed by char_id. AddOneApplyMember skips ids already present, and the
        /// Remove and Clear methods destroy the row object before dropping the entry.
        /// </summary>
        private Dictionary<uint, GuildApplyMemberItemElem> mApplyItems = new Dictionary<uint, GuildApplyMemberItemElem>();
        /// <summary>
        /// Cached widget references of one applicant row. Checkbox is the child named "Checkbox"
        /// that Pass, Refuse and CheckboxAll read and set. check is the UICheckbox on the row root
        /// itself.
        /// </summary>
        public class GuildApplyMemberItemElem
        {
            public Transform Root;
            public UICheckbox Checkbox;
            public UILabel LabelLevel;
            public UILabel LabelName;
            public UILabel LabelVocation;
            public UIMyDragObject udo;
            public UICheckbox check;
        }

        /// <summary>
        /// Official-member rows keyed by char_id. AddOrUpdateOneMember reuses an existing entry
        /// instead of creating a second row.
        /// </summary>
        private Dictionary<uint, GuildMemberPosItemElem> mPosItems = new Dictionary<uint, GuildMemberPosItemElem>();
        /// <summary>
        /// Cached widget references of one member row. op is the child "Op" drag object whose
        /// Param.id holds the member's char_id, and clicking it opens the appoint/fire popup.
        /// </summary>
        public class GuildMemberPosItemElem
        {
            public Transform Root;
            public UILabel LabelPos;
            public UILabel LabelName;
            public UIMyDragObject udo;
            public UIMyDragObject op;
            public UICheckbox check;
        }

        /// <summary>
        /// Maps each tab checkbox to its content panel. OnCheckboxManagerStateChange walks this map
        /// to show one panel per checked box.
        /// </summary>
        private Dictionary<UICheckbox, Transform> mCheckboxPanels = new Dictionary<UICheckbox, Transform>();
        //---------------------------------------------------------------------
        UIFriendPopUpWindow mPopUpWindow = null;
        /// <summary>
        /// Cache of the applicant row prefab, filled by the first AddOneApplyMember that needs it.
        /// </summary>
        UnityEngine.Object MemberListItemObject = null;
        //---------------------------------------------------------------------
        protected override void InitUI()
        {
            // 关闭
            {
                // Transform.Find returns null for a missing path, and every lookup here leaves its
                // field null in that case. Later code checks these fields for null before use.
                Transform obj = mUIObject.transform.Find("Panel/ButtonClose");
                if (null != obj)
                {
                    ButtonClose = obj.GetComponent<UIImageButton>();
                }
            }

            //////////////////////////////////
            // 按钮

            // Apply
            {
                Transform obj = mUIObject.transform.Find("Panel/PanelButtons/CheckboxApplyManager");
                if (null != obj)
                {
                    CheckboxApplyManager = obj.GetComponent<UICheckbox>();
                }
            }

            // LevelUp
            {
                Transform obj = mUIObject.transform.Find("Panel/PanelButtons/CheckboxLevelUp");
                if (null != obj)
                {
                    CheckboxLevelUp = obj.GetComponent<UICheckbox>();
                }
            }

            // PosManager
            {
                Transform obj = mUIObject.transform.Find("Panel/PanelButtons/CheckboxPosManager");
                if (null != obj)
                {
                    CheckboxPosManager = obj.GetComponent<UICheckbox>();
                }
            }

            //-------------------------------------------------------
            PanelApplyManager = mUIObject.transform.Find("Panel/PanelContent/PanelApplyManager");
            PanelLevelUp = mUIObject.transform.Find("Panel/PanelContent/PanelLevelUp");
            PanelPosManager = mUIObject.transform.Find("Panel/PanelContent/PanelPosManager");

            mCheckboxPanels.Add(CheckboxApplyManager, PanelApplyManager);
            mCheckboxPanels.Add(CheckboxLevelUp, PanelLevelUp);
            mCheckboxPanels.Add(CheckboxPosManager, PanelPosManager);

            // 请求加入的玩家
            if (null != PanelApplyManager)
            {
                Transform obj = PanelApplyManager.Find("ButtonPass");
                if (null != obj)
                {
                    ButtonPass = obj.GetComponent<UIImageButton>();
                }

                obj = PanelApplyManager.Find("ButtonRefuse");
                if (null != obj)
                {
                    ButtonRefuse = obj.GetComponent<UIImageButton>();
                }

                obj = PanelApplyManager.Find("CheckboxAll");
                if (null != obj)
                {
                    CheckboxAll = obj.GetComponent<UICheckbox>();
                }

                obj = PanelApplyManager.Find("PanelView/PanelTable");
                if (null != obj)
                {
                    ApplyListRoot = obj;

                    ApplyTable = obj.GetComponent<UITable>();
                    ApplyScrollPanel = obj.GetComponent<UIMyScrollPanel>();
                }
            }

            // 升级
            if (null != PanelLevelUp)
            {
                Transform obj = PanelLevelUp.Find("ButtonLevelUp");
                if (null != obj)
                {
                    ButtonLevelUp = obj.GetComponent<UIImageButton>();
                }

                obj = PanelLevelUp.Find("LabelLevelUpInfo");
                if (null != obj)
                {
                    LabelLevelUpInfo = obj.GetComponent<UILabel>();
                }
            }

            // 职位
            if (null != PanelPosManager)
            {
                Transform obj = PanelPosManager.Find("ButtonQuit");
                if (null != obj)
                {
                    ButtonQuit = obj.GetComponent<UIImageButton>();
                }

                obj = PanelPosManager.Find("PanelView/PanelTable");
                if (null != obj)
                {
                    PosListRoot = obj;

                    PosTable = obj.GetComponent<UITable>();
                    PosScrollPanel = obj.GetComponent<UIMyScrollPanel>();
                }
            }

            if (null != CheckboxAll)
            {
                // Select-all starts unticked, so new rows, which are also created unticked, match
                // it.
                CheckboxAll.SetChecked = false;
            }

            // 更新
            UpdateApplyMemberList();
            UpdateMemberList();
        }

        protected override void InitEvent()
        {
            if (null != ButtonClose)
            {
                // Each += here has a matching -= in UnInitEvent. A handler left on the
                // GuildManager singleton would keep this window referenced and would still run
                // after the window is hidden.
                ButtonClose.mOnClickBtn += OnClickCloseButton;
            }

            if (null != CheckboxApplyManager)
            {
                CheckboxApplyManager.onStateChange += OnCheckboxManagerStateChange;
            }

            if (null != CheckboxLevelUp)
            {
                CheckboxLevelUp.onStateChange += OnCheckboxManagerStateChange;
            }

            if (null != CheckboxPosManager)
            {
                CheckboxPosManager.onStateChange += OnCheckboxManagerStateChange;
            }

            // 请求加入
            if (null != ButtonPass)
            {
                ButtonPass.mOnClickBtn += OnClickPassButton;
            }

            if (null != ButtonRefuse)
            {
                ButtonRefuse.mOnClickBtn += OnClickRefuseButton;
            }

            if (null != CheckboxAll)
            {
                CheckboxAll.onStateChange += OnCheckboxAllStateChange;
            }

            // 升级
            if (null != ButtonLevelUp)
            {
                ButtonLevelUp.mOnClickBtn += OnClickLevelUpButton;
            }

            // 退出
            if (null != ButtonQuit)
            {
                ButtonQuit.mOnClickBtn += OnClickQuitButton;
            }

            // The guild callbacks are subscribed here even where the handler below has an empty
            // body.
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
            GuildManager.GetInstance().OnIWasRemovedCallback += OnIWasRemoved;
            GuildManager.GetInstance().OnMyGuildWasRemovedCallback += OnMyGuildWasRemoved;
        }

        /// <summary>
        /// Nothing to release here: rows are only destroyed by the removal handlers and
        /// ClearAllMembers.
        /// </summary>
        protected override void UnInitUI()
        {

        }

        protected override void UnInitEvent()
        {
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn -= OnClickCloseButton;
            }

            if (null != CheckboxApplyManager)
            {
                CheckboxApplyManager.onStateChange -= OnCheckboxManagerStateChange;
            }

            if (null != CheckboxLevelUp)
            {
                CheckboxLevelUp.onStateChange -= OnCheckboxManagerStateChange;
            }

            if (null != CheckboxPosManager)
            {
                CheckboxPosManager.onStateChange -= OnCheckboxManagerStateChange;
            }

            // 请求加入
            if (null != ButtonPass)
            {
                ButtonPass.mOnClickBtn -= OnClickPassButton;
            }

            if (null != ButtonRefuse)
            {
                ButtonRefuse.mOnClickBtn -= OnClickRefuseButton;
            }

            if (null != CheckboxAll)
            {
                CheckboxAll.onStateChange -= OnCheckboxAllStateChange;
            }

            // 升级
            if (null != ButtonLevelUp)
            {
                ButtonLevelUp.mOnClickBtn -= OnClickLevelUpButton;
            }

            // 退出
            if (null != ButtonQuit)
            {
                ButtonQuit.mOnClickBtn -= OnClickQuitButton;
            }

            // Mirrors InitEvent exactly. Keep the two lists in step when adding a callback.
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
            GuildManager.GetInstance().OnIWasRemovedCallback -= OnIWasRemoved;
            GuildManager.GetInstance().OnMyGuildWasRemovedCallback -= OnMyGuildWasRemoved;
        }

        /// <summary>
        /// Refreshes the level-up text from cached guild info and asks the server for the member
        /// list. The reply arrives through OnRepGuildMemberList, which rebuilds both lists.
        /// </summary>
        protected override void ResetVar()
        {
            UpdateLevelUpInfo();
            GuildManager.SendReqGuildMemberList();
        }

        /// <summary>
        /// Builds the level-up summary from the current level's table entry and the next level's
        /// entry. It also enables ButtonLevelUp only when a next level exists and both exp and fund
        /// reach the current level's requirement.
        /// </summary>
        protected void UpdateLevelUpInfo()
        {
            GuildInfo myGInfo = GuildManager.GetInstance().GetMyGuildInfo();

            if (null != LabelLevelUpInfo)
            {
                // The label is cleared first. If there is no guild or no table entry for the
                // current level, it stays empty and the button keeps its previous state.
                LabelLevelUpInfo.text = "";
            }

            if(null != myGInfo)
            {
                GuildTypeInfoDB TypeInfo = GuildManager.GetInstance().GetGuildTypeInfoByLevel(myGInfo.level);
                // The byte cast wraps at level 255: (byte)(255 + 1) is 0, so the lookup asks for
                // level 0.
                GuildTypeInfoDB NextTypeInfo = GuildManager.GetInstance().GetGuildTypeInfoByLevel((byte)(myGInfo.level + 1));

                if (null == TypeInfo)
                {
                    return;
                }

                bool LevelUpFlag = true;
                string str = "";
                if (null != NextTypeInfo)
                {
                    // The requirement values come from the current level's row, not the next
                    // level's. They are the cost of leaving the current level.
                    string RequireExpStr = TypeInfo.levelup_require_exp.ToString();
                    string RequireFundStr = TypeInfo.levelup_require_fund.ToString();

                    // Example: guild_exp 500 against levelup_require_exp 800 wraps "800" in a red
                    // color tag and clears LevelUpFlag. The fund check works the same way, and
                    // either shortfall alone disables the button.
                    if ((long)myGInfo.guild_exp < TypeInfo.levelup_require_exp)
                    {
                        RequireExpStr = "[ff0000]" + RequireExpStr + "[-]";
                        LevelUpFlag = false;
                    }

                    if ((long)myGInfo.fund < TypeInfo.levelup_require_fund)
                    {
                        RequireFundStr = "[ff0000]" + RequireFundStr + "[-]";
                        LevelUpFlag = false;
                    }

                    // Arguments {4} to {7} print each requirement next to the guild's current
                    // amount. Arguments {8} and {9} reuse the current and next level numbers for
                    // the skill research cap.
                    str = string.Format("等级 : {0}→[c8c800]{1}[-]\n\n人数 : {2}→[c8c800]{3}[-]\n\n需要经验 : {4}/{5}\n\n需要资金 : {6}/{7}\n\n技能可研究等级 : {8}→[c8c800]{9}[-]",
                        TypeInfo.level, NextTypeInfo.level, TypeInfo.max_have_member_count, NextTypeInfo.max_have_member_count, RequireExpStr, myGInfo.guild_exp, RequireFundStr, myGInfo.fund, TypeInfo.level, NextTypeInfo.level);
                }
                else
                {
                    // No next-level entry means the maximum level, so the button is always
                    // disabled and the text shows only current values.
                    LevelUpFlag = false;
                    str = string.Format("已达到最高等级\n\n等级 : {0}\n\n人数 : {1}\n\n技能可研究等级 : {2}", TypeInfo.level, TypeInfo.max_have_member_count, TypeInfo.level);
                }

                if (null != LabelLevelUpInfo)
                {
                    LabelLevelUpInfo.text = str;
                }


                if (null != ButtonLevelUp)
                {
                    // Both isEnabled and the component's enabled flag are set, so the button looks
                    // disabled and its component also stops running.
                    ButtonLevelUp.isEnabled = LevelUpFlag;
                    ButtonLevelUp.enabled = LevelUpFlag;
                }
            }
        }

        /// <summary>
        /// Adds a row for every applicant GuildManager reports. Ids that already have a row are
        /// skipped, so this never removes stale rows or refreshes labels of existing ones.
        /// </summary>
        protected void UpdateApplyMemberList()
        {
            List<GuildMemberInfo> ApplyMembers = GuildManager.GetInstance().GetApplyMembers();

            foreach(GuildMemberInfo member in ApplyMembers)
            {
                AddOneApplyMember(member);
            }

            if (null != ApplyTable)
            {
                // The table is repositioned once after all rows are added, rather than once per
                // row.
                ApplyTable.repositionNow = true;
                ApplyTable.Reposition();
            }           
        }

        /// <summary>
        /// Creates one applicant row from the cached prefab and registers it under mem.char_id. A
        /// null member, an id that already has a row, or a prefab that fails to load adds nothing.
        /// </summary>
        protected void AddOneApplyMember(GuildMemberInfo mem)
        {
            if(mem == null)
            {
                return;
            }

            if(mApplyItems.ContainsKey(mem.char_id))
            {
                return;
            }

            if (null == MemberListItemObject)
            {
                MemberListItemObject = Resources.Load(ApplyMemberItemPrefabName);
            }
            if (null != MemberListItemObject)
            {
                GameObject NewMemberListItemObject = (GameObject)GameObject.Instantiate(MemberListItemObject);

                string szName = "Item";
                // Every applicant row gets the same name "Item". The rows are told apart only
                // through mApplyItems.
                NewMemberListItemObject.name = szName;

                // The row is parented under the table root with unit scale and z = -1. The table's
                // Reposition call later sets its final place.
                NewMemberListItemObject.transform.parent = ApplyListRoot;
                NewMemberListItemObject.transform.localScale = Vector3.one;
                Vector3 vPos = Vector3.zero;
                vPos.z = -1;
                NewMemberListItemObject.transform.localPosition = vPos;
                // 设置层
                NewMemberListItemObject.layer = LayerMask.NameToLayer("UI");

                // 初始化数据
                GuildApplyMemberItemElem newMemberElem = new GuildApplyMemberItemElem();

                newMemberElem.Root = NewMemberListItemObject.transform;

                newMemberElem.udo = NewMemberListItemObject.GetComponent<UIMyDragObject>();
                if (null != newMemberElem.udo)
                {
                    newMemberElem.udo.Target = ApplyListRoot;

                }

                newMemberElem.check = NewMemberListItemObject.GetComponent<UICheckbox>();
                // check is used without a null test, so the prefab root must carry a UICheckbox.
                newMemberElem.check.radioButtonRoot = ApplyListRoot;


                Transform trCheckbox = NewMemberListItemObject.transform.Find("Checkbox");
                if (null != trCheckbox)
                {
                    newMemberElem.Checkbox = trCheckbox.GetComponent<UICheckbox>();
                }

                if (null != newMemberElem.Checkbox)
                {
                    // New rows start unticked, so a row arriving after CheckboxAll was ticked is
                    // not selected until CheckboxAll changes again.
                    newMemberElem.Checkbox.SetChecked = false;
                }

                Transform trLabelName = NewMemberListItemObject.transform.Find("LabelName");
                if (null != trLabelName)
                {
                    newMemberElem.LabelName = trLabelName.GetComponent<UILabel>();
                }

                Transform trLabelLevel = NewMemberListItemObject.transform.Find("LabelLevel");
                if (null != trLabelLevel)
                {
                    newMemberElem.LabelLevel = trLabelLevel.GetComponent<UILabel>();
                }


                Transform trLabelVocation = NewMemberListItemObject.transform.Find("LabelVocation");
                if (null != trLabelVocation)
                {
                    newMemberElem.LabelVocation = trLabelVocation.GetComponent<UILabel>();
                }

                // The row is registered before its labels are filled. Every later update, removal
                // or selection finds it by char_id.
                mApplyItems.Add(mem.char_id, newMemberElem);

                // 赋值
                if (null != newMemberElem.LabelName)
                {
                    newMemberElem.LabelName.text = mem.char_name;
                }

                if (null != newMemberElem.LabelLevel)
                {
                    newMemberElem.LabelLevel.text = mem.char_level.ToString();
                }

                if (null != newMemberElem.LabelVocation)
                {
                    // char_vocation is cast to byte for the vocation name lookup.
                    newMemberElem.LabelVocation.text = ItemManager.GetVocationName((byte)mem.char_vocation);
                }
            }
        }

        /// <summary>
        /// Adds or refreshes a row for each official member. The loop index is passed so newly
        /// created rows are named Item0, Item1 and so on in list order. Rows of members no longer
        /// in the list are left in place.
        /// </summary>
        protected void UpdateMemberList()
        {
            // myGuild is fetched but not read in this method.
            GuildInfo myGuild = GuildManager.GetInstance().GetMyGuildInfo();

            List<GuildMemberInfo> OfficialMembers = GuildManager.GetInstance().GetOfficialMembers();
            int index = 0;
            foreach (GuildMemberInfo member in OfficialMembers)
            {
                AddOrUpdateOneMember(member, index);
                index++;
            }

            if (null != PosTable)
            {
                PosTable.repositionNow = true;
                PosTable.Reposition();
            }
        }

        /// <summary>
        /// Destroys the applicant row for id and drops its entry. An unknown id does nothing.
        /// Unity's Destroy takes effect at the end of the frame, so the object remains a child of
        /// the table until then.
        /// </summary>
        protected void RemoveOneApplyMember(uint id)
        {
            if(mApplyItems.ContainsKey(id))
            {
                if(null != mApplyItems[id].Root)
                {
                    GameObject.Destroy(mApplyItems[id].Root.gameObject);
                }

                mApplyItems.Remove(id);
            }
        }

        /// <summary>
        /// Finds the row for mem.char_id or creates one from the prefab, then refreshes its name,
        /// rank label and op id. Existing rows keep their original name, and a failed prefab load
        /// leaves no row, so the label step is skipped.
        /// </summary>
        protected void AddOrUpdateOneMember(GuildMemberInfo mem, int index)
        {
            if (mem == null)
            {
                return;
            }            

            GuildMemberPosItemElem memberElem = null;
            if(mPosItems.ContainsKey(mem.char_id))
            {
                memberElem = mPosItems[mem.char_id];
            }
            else
            {
                UnityEngine.Object prefab = Resources.Load(MemberPosItemPrefabName);
                if (null != prefab)
                {
                    GameObject NewMemberListItemObject = (GameObject)GameObject.Instantiate(prefab);

                    // Only a non-negative index names the row. OnNotifyGuildUpdateMember passes 0,
                    // so rows created there are all named Item0.
                    if (index >= 0)
                    {
                        string szName = "Item" + index.ToString();
                        NewMemberListItemObject.name = szName;
                    }

                    NewMemberListItemObject.transform.parent = PosListRoot;
                    NewMemberListItemObject.transform.localScale = Vector3.one;
                    Vector3 vPos = Vector3.zero;
                    vPos.z = -1;
                    NewMemberListItemObject.transform.localPosition = vPos;
                    // 设置层
                    NewMemberListItemObject.layer = LayerMask.NameToLayer("UI");

                    // 初始化数据
                    memberElem = new GuildMemberPosItemElem();

                    memberElem.Root = NewMemberListItemObject.transform;

                    memberElem.udo = NewMemberListItemObject.GetComponent<UIMyDragObject>();
                    if (null != memberElem.udo)
                    {
                        memberElem.udo.Target = PosListRoot;
                    }

                    memberElem.check = NewMemberListItemObject.GetComponent<UICheckbox>();
                    // Like the applicant row, the prefab root must carry a UICheckbox because
                    // check is used without a null test.
                    memberElem.check.radioButtonRoot = PosListRoot;

                    // Label
                    Transform trLabelName = NewMemberListItemObject.transform.Find("LabelName");
                    if (null != trLabelName)
                    {
                        memberElem.LabelName = trLabelName.GetComponent<UILabel>();
                    }

                    Transform trLabelRank = NewMemberListItemObject.transform.Find("LabelPos");
                    if (null != trLabelRank)
                    {
                        memberElem.LabelPos = trLabelRank.GetComponent<UILabel>();
                    }

                    Transform trOp = NewMemberListItemObject.transform.Find("Op");
                    if (null != trOp)
                    {
                        memberElem.op = trOp.GetComponent<UIMyDragObject>();
                    }

                    if (null != memberElem.op)
                    {
                        // The click handler is attached once, when the row is created. The id it
                        // reads is refreshed on every update below.
                        memberElem.op.OnClickCallBack += OnClickOp;
                    }

                    mPosItems.Add(mem.char_id, memberElem);
                }
            }

            if (memberElem != null)
            {
                if(null != memberElem.LabelName)
                {
                    memberElem.LabelName.text = mem.char_name;
                }
                if(null != memberElem.LabelPos)
                {
                    // rank_idx is turned into display text by GuildManager.GetPosName, so this
                    // label changes whenever a member update brings a new rank.
                    memberElem.LabelPos.text = GuildManager.GetPosName(mem.rank_idx);
                }
                if(null != memberElem.op)
                {
                    // OnClickOp reads this id back from the clicked drag object to know which
                    // member the popup acts on.
                    memberElem.op.Param.id = mem.char_id;
                }
            }            
        }

        /// <summary>
        /// Destroys the member row for id and drops its entry. An unknown id does nothing.
        /// </summary>
        protected void RemoveOneMember(uint id)
        {
            if (mPosItems.ContainsKey(id))
            {
                if (null != mPosItems[id].Root)
                {
                    GameObject.Destroy(mPosItems[id].Root.gameObject);
                }

                mPosItems.Remove(id);
            }
        }

        /// <summary>
        /// Opens the five-choice popup next to the clicked row, but only if the local member's rank
        /// grants the appoint right. The choices map in order to the five OnSelect handlers below,
        /// and each receives the row's char_id as its param.
        /// </summary>
        protected void OnClickOp(UIMyDragObject caller)
        {
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            if (null == myInfo)
            {
                return;
            }

            // Checks a bit flag: the rights mask of the local rank, ANDed with GMR_APPOINT, must
            // equal GMR_APPOINT. Any rank without that bit gets message 39 and no popup.
            if ((int)GuildMemberRights.GMR_APPOINT != (GuildDef.GetGuildMemberRights(myInfo.rank_idx) & (int)GuildMemberRights.GMR_APPOINT))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(39);
                return;
            }


            if (null == mPopUpWindow)
            {
                // The popup is created through UIManager and added as a child of the main map
                // window when that window exists. Later clicks reuse it.
                UIMainmapWindow MainWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

                mPopUpWindow = (UIFriendPopUpWindow)UIManager.GetInstance().GetWindowWhenNullCreate("UIFriendPopUpWindow");

                if (null != MainWindow)
                {
                    MainWindow.AddChildWindow(mPopUpWindow);
                }
            }

            if (null != mPopUpWindow)
            {
                // The target char_id is written to both baseParam and Obj_ID, and the clicked
                // row's position and size anchor the popup below it.
                mPopUpWindow.baseParam = caller.Param.id;
                mPopUpWindow.Obj_ID = caller.Param.id;
                mPopUpWindow.CallerPos = caller.transform.position;
                mPopUpWindow.CallerSize = caller.Size;
                mPopUpWindow.PopUpType = UIFriendPopUpWindow.EPopUpType.EPT_DOWN;
                mPopUpWindow.PositionType = UIFriendPopUpWindow.EPositionType.EP_CALLER_POSITION;
                // The labels and callbacks are matched by position: leader, vice leader, the third
                // rank, member, and fire.
                mPopUpWindow.ShowCommon("军团长", "副团长", "执事", "团员", "[ff0000]开除[-]", 
                    OnSelectLeader, OnSelectViceLeader, OnSelectSecViceLeader, OnSelectMember, OnSelectFire);
            }
        }

        /// <summary>
        /// Confirmation callback from OnSelectLeader. It sends the appoint request that makes param
        /// the new leader.
        /// </summary>
        public void SelectLeader(object param)
        {
            GuildManager.SendReqGuildAdminAppoint((uint)param, (int)GuildMemberPos.GP_LEADER);
        }

        /// <summary>
        /// Only the current leader may hand over leadership. Picking oneself is ignored. Otherwise
        /// a confirmation dialog runs SelectLeader with the same param.
        /// </summary>
        public void OnSelectLeader(object param)
        {
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            if (null == myInfo)
            {
                return;
            }

            if ((int)GuildMemberPos.GP_LEADER != myInfo.rank_idx)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(39);    // 无权限
                return;
            }

            if (myInfo.char_id == (uint)param)
            {
                return;
            }

            string szContent = "确定要把团长职位转让给别人吗?";
            UIManager.GetInstance().ShowNoticeDlg(szContent, SelectLeader, null, param);
        }

        /// <summary>
        /// Requires the appoint right, and blocks a non-leader from changing the leader's position.
        /// The same check is repeated in the next three handlers. param is compared with the
        /// guild's leader_idx as a char id.
        /// </summary>
        public void OnSelectViceLeader(object param)
        {
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            GuildInfo myGuild = GuildManager.GetInstance().GetMyGuildInfo();
            if (null == myInfo || null == myGuild)
            {
                return;
            }

            if ((int)GuildMemberRights.GMR_APPOINT != (GuildDef.GetGuildMemberRights(myInfo.rank_idx) & (int)GuildMemberRights.GMR_APPOINT)
                || (((uint)param == myGuild.leader_idx) && ((int)GuildMemberPos.GP_LEADER != myInfo.rank_idx)))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(39);							// 无权限
                return;
            }

            // No confirmation dialog: the appoint request is sent at once.
            GuildManager.SendReqGuildAdminAppoint((uint)param, (int)GuildMemberPos.GP_VICE_LEADER);
        }

        /// <summary>
        /// Same checks as OnSelectViceLeader, then appoints the target to GP_THEHEAD_GUARD.
        /// </summary>
        public void OnSelectSecViceLeader(object param)
        {
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            GuildInfo myGuild = GuildManager.GetInstance().GetMyGuildInfo();
            if (null == myInfo || null == myGuild)
            {
                return;
            }

            if ((int)GuildMemberRights.GMR_APPOINT != (GuildDef.GetGuildMemberRights(myInfo.rank_idx) & (int)GuildMemberRights.GMR_APPOINT)
                || (((uint)param == myGuild.leader_idx) && ((int)GuildMemberPos.GP_LEADER != myInfo.rank_idx)))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(39);							// 无权限
                return;
            }

            GuildManager.SendReqGuildAdminAppoint((uint)param, (int)GuildMemberPos.GP_THEHEAD_GUARD);
        }

        /// <summary>
        /// Same checks as OnSelectViceLeader, then appoints the target as a plain member.
        /// </summary>
        public void OnSelectMember(object param)
        {
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            GuildInfo myGuild = GuildManager.GetInstance().GetMyGuildInfo();
            if (null == myInfo || null == myGuild)
            {
                return;
            }

            if ((int)GuildMemberRights.GMR_APPOINT != (GuildDef.GetGuildMemberRights(myInfo.rank_idx) & (int)GuildMemberRights.GMR_APPOINT)
                || (((uint)param == myGuild.leader_idx) && ((int)GuildMemberPos.GP_LEADER != myInfo.rank_idx)))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(39);							// 无权限
                return;
            }

            GuildManager.SendReqGuildAdminAppoint((uint)param, (int)GuildMemberPos.GP_MEMBER);
        }

        /// <summary>
        /// Confirmation callback of OnSelectFire. It sends a leave request for the chosen char_id.
        /// </summary>
        public void Fire(object param)
        {
            GuildManager.SendReqGuildLeave((uint)param);
        }

        /// <summary>
        /// The leader can never be fired: that case returns silently before the rights check. Other
        /// targets need the appoint right and a confirmation dialog.
        /// </summary>
        public void OnSelectFire(object param)
        {
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            GuildInfo myGuild = GuildManager.GetInstance().GetMyGuildInfo();
            if (null == myInfo || null == myGuild)
            {
                return;
            }

            if ((uint)param == myGuild.leader_idx)
            {
                return;
            }

            if ((int)GuildMemberRights.GMR_APPOINT != (GuildDef.GetGuildMemberRights(myInfo.rank_idx) & (int)GuildMemberRights.GMR_APPOINT)
                || (((uint)param == myGuild.leader_idx) && ((int)GuildMemberPos.GP_LEADER != myInfo.rank_idx)))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(39);							// 无权限
                return;
            }

            string szContent = "确定开除该成员吗?";
            UIManager.GetInstance().ShowNoticeDlg(szContent, Fire, null, param);
        }

        protected void OnClickCloseButton()
        {
            Hide();
        }

        /// <summary>
        /// Acts only when a box becomes checked. Every panel is then shown or hidden to match its
        /// own checkbox, so uncheck events change nothing on their own.
        /// </summary>
        protected void OnCheckboxManagerStateChange(bool state)
        {
            if (state)
            {
                foreach (UICheckbox cb in mCheckboxPanels.Keys)
                {
                    mCheckboxPanels[cb].gameObject.SetActive(cb.isChecked);
                }
            }
        }

        /// <summary>
        /// Shows or hides the position panel to match state.
        /// </summary>
        protected void OnCheckboxPosManagerStateChange(bool state)
        {
            if (null != PanelPosManager)
            {
                PanelPosManager.gameObject.SetActive(state);
            }
        }

        /// <summary>
        /// Shows or hides the level-up panel to match state.
        /// </summary>
        protected void OnCheckboxLevelUpStateChange(bool state)
        {
            if (null != PanelLevelUp)
            {
                PanelLevelUp.gameObject.SetActive(state);
            }
        }
        
        // 请求加入	
        protected void OnClickPassButton()
        {
            // The ticked ids are collected before any request is sent. Changing mApplyItems while
            // its keys are being enumerated would throw, so the loop over the dictionary is kept
            // separate from the sends.
            List<UInt32> CheckedMembers = new List<uint>();
            foreach(uint id in mApplyItems.Keys)
            {
                if(null != mApplyItems[id].Checkbox && mApplyItems[id].Checkbox.isChecked)
                {
                    CheckedMembers.Add(id);
                }
            }

            foreach (uint id in CheckedMembers)
            {
                // Accepting an applicant is done by appointing them to GP_MEMBER. One request is
                // sent per ticked row, and none when nothing is ticked.
                GuildManager.SendReqGuildAdminAppoint(id, (int)GuildMemberPos.GP_MEMBER);
            }
        }

        protected void OnClickRefuseButton()
        {
            List<UInt32> CheckedMembers = new List<uint>();
            foreach (uint id in mApplyItems.Keys)
            {
                if (null != mApplyItems[id].Checkbox && mApplyItems[id].Checkbox.isChecked)
                {
                    CheckedMembers.Add(id);
                }
            }

            foreach (uint id in CheckedMembers)
            {
                // Refusing sends the same leave request used for firing, once per ticked
                // applicant.
                GuildManager.SendReqGuildLeave(id);
            }
        }

        /// <summary>
        /// Copies the select-all state onto every applicant row's checkbox. Rows without a Checkbox
        /// child are skipped.
        /// </summary>
        protected void OnCheckboxAllStateChange(bool state)
        {
            foreach(GuildApplyMemberItemElem elem in mApplyItems.Values)
            {
                if(null != elem.Checkbox)
                {
                    elem.Checkbox.SetChecked = state;
                }
            }
        }

        protected void OnClickLevelUpButton()
        {
            GuildManager.SendReqGuildLevelup();
        }

        /// <summary>
        /// Confirmation callback for a lone leader. It requests disbanding the guild, and param is
        /// not used.
        /// </summary>
        protected void Quit(object param)
        {
            GuildManager.SendReqGuildDisband();
        }

        /// <summary>
        /// Confirmation callback for a vice leader leaving. param is the local char_id.
        /// </summary>
        protected void Leave(object param)
        {
            GuildManager.SendReqGuildLeave((UInt32)param);
        }

        // 退出|解散
        protected void OnClickQuitButton()
        {
            GuildInfo myGuild = GuildManager.GetInstance().GetMyGuildInfo();
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            if (null != myGuild && null != myInfo)
            {
                if ((int)GuildMemberPos.GP_LEADER == myInfo.rank_idx)
                {
                    if (myGuild.real_member_count > 1)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(38);
                        return;
                    }
                    else
                    {
                        string szContent = "现在退出军团，军团将解散，是否确认?";
                        UIManager.GetInstance().ShowNoticeDlg(szContent, Quit, null, myInfo.char_id);
                    }
                }
                else if ((int)GuildMemberPos.GP_VICE_LEADER == myInfo.rank_idx)
                {
                    string szContent = "确认退出军团吗?";
                    UIManager.GetInstance().ShowNoticeDlg(szContent, Leave, null, myInfo.char_id);
                }
            }
        }

        /// <summary>
        /// No action for this event. The window reacts only to member list, guild info, member
        /// update and removal events.
        /// </summary>
        public void OnNotifyCharGuildInfo()
        {
        }

        public void OnUpdateGuildListInfo(UInt64 guild_idx)
        {
        }

        public void OnRepGuildList()
        {
        }

        /// <summary>
        /// Reply to the request sent in ResetVar: adds any new applicants and adds or refreshes
        /// official members.
        /// </summary>
        public void OnRepGuildMemberList()
        {
            UpdateApplyMemberList();
            UpdateMemberList();
        }

        public void OnRepSkillList()
        {
        }

        /// <summary>
        /// Guild info changes can alter exp, fund or level, so the level-up text and button state
        /// are rebuilt.
        /// </summary>
        public void OnUpdateGuildInfo()
        {
            UpdateLevelUpInfo();
        }

        /// <summary>
        /// A member whose rank is not GP_NEW has been accepted or changed, so any applicant row is
        /// dropped and the member row is added or refreshed. A GP_NEW member is an applicant, so
        /// the old row is removed first. That way AddOneApplyMember, which skips existing ids,
        /// builds a fresh row.
        /// </summary>
        public void OnNotifyGuildUpdateMember(UInt32 id)
        {
            // memberInfo is read without a null check, so GuildManager must already know this id
            // when it raises the event.
            GuildMemberInfo memberInfo = GuildManager.GetInstance().GetMemberInfo(id);

            if((byte)GuildMemberPos.GP_NEW != memberInfo.rank_idx)        // 申请通过 or 初始化
            {
                RemoveOneApplyMember(id);
                AddOrUpdateOneMember(memberInfo, 0);
            }
            else                    // 申请加入
            {
                RemoveOneApplyMember(id);
                AddOneApplyMember(memberInfo);
            }
            
            GuildMemberInfo myInfo = GuildManager.GetInstance().GetMyMemberInfo();
            if(null != myInfo && id == myInfo.char_id)
            {
                // If the update is about the local player and they are no longer leader, the
                // window hides at once and skips repositioning.
                if((byte)GuildMemberPos.GP_LEADER != myInfo.rank_idx)
                {
                    Hide();
                    return;
                }
            }

            if (null != PosTable)
            {
                PosTable.repositionNow = true;
                PosTable.Reposition();
            }

            if(null != ApplyTable)
            {
                ApplyTable.repositionNow = true;
                ApplyTable.Reposition();
            }
        }

        public void OnUpdateMyInfo()
        {
        }

        public void OnNotifyGuildNoticeUpdated()
        {
        }

        public void OnNotifyApplyGuildResult(UInt64 guild_idx)
        {
        }

        /// <summary>
        /// A removed member loses its row in both lists, and both tables are repositioned.
        /// </summary>
        public void OnNotifyGuildRemoveMember(GuildMemberInfo member)
        {
            RemoveOneMember(member.char_id);
            RemoveOneApplyMember(member.char_id);

            if (null != PosTable)
            {
                PosTable.repositionNow = true;
                PosTable.Reposition();
            }

            if (null != ApplyTable)
            {
                ApplyTable.repositionNow = true;
                ApplyTable.Reposition();
            }
        }

        /// <summary>
        /// Only the applicant list changes here. guild_idx is not checked.
        /// </summary>
        public void OnNotifyGuildRemoveApplyMember(UInt64 guild_idx, UInt32 char_idx)
        {
            RemoveOneApplyMember(char_idx);

            if (null != ApplyTable)
            {
                ApplyTable.repositionNow = true;
                ApplyTable.Reposition();
            }
        }

        /// <summary>
        /// Only repositions the applicant table. No rows are removed here.
        /// </summary>
        public void OnNotifyGuildDelete(UInt64 guild_idx)
        {
            if (null != ApplyTable)
            {
                ApplyTable.repositionNow = true;
                ApplyTable.Reposition();
            }
        }

        public void OnNotifyGuildSkillUpdate(UInt32 dst_skill_idx)
        {
        }

        /// <summary>
        /// Destroys every row in both lists and empties both dictionaries. Each row is detached
        /// from its parent first, because the destroy happens only at frame end and detaching takes
        /// the row off the table at once.
        /// </summary>
        protected void ClearAllMembers()
        {
            foreach(GuildMemberPosItemElem elem in mPosItems.Values)
            {
                elem.Root.parent = null;
                GameObject.DestroyObject(elem.Root.gameObject);
            }

            mPosItems.Clear();

            foreach (GuildApplyMemberItemElem elem in mApplyItems.Values)
            {
                elem.Root.parent = null;
                GameObject.DestroyObject(elem.Root.gameObject);
            }

            mApplyItems.Clear();
        }

        /// <summary>
        /// Called when the local player leaves the guild: all rows are cleared so a later open
        /// starts empty, then the window hides.
        /// </summary>
        public void OnIWasRemoved()
        {
            ClearAllMembers();

            Hide();
        }

        /// <summary>
        /// Same cleanup as OnIWasRemoved, for when the player's guild itself is removed.
        /// </summary>
        public void OnMyGuildWasRemoved()
        {
            ClearAllMembers();

            Hide();
        }
    }
}
