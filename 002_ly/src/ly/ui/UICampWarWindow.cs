/*
 * Runs the camp war activity screen: two member lists (left and right group), a scrolling battle
 * report, the player's own record and HP, the win-streak ranking and a state countdown. InitUI
 * fills group-keyed dictionaries that map each group to its grid, template row, member dictionary
 * and marker sprite, then builds every list from data CampWarManager already holds. After that,
 * InitEvent subscribes to CampWarManager notifications, which add or remove rows and refresh
 * labels through the same helpers. UnInitEvent removes those handlers. While the window is shown,
 * the shared chat window's button is moved onto this screen and is put back on Hide.
 */
using System.Collections.Generic;
using UnityEngine;

using ly;
using zenvodor.app.activity;

namespace ly.ui
{
    /// <summary>
    /// UICampWarWindow Window
    /// </summary>
    public class UICampWarWindow : UIBaseWindow
    {
        /// <summary>
        /// References to one cloned member row, kept so RemoveOneMember can destroy the row when
        /// its player leaves.
        /// </summary>
        public class MemberItemElem
        {
            public Transform root = null;
            public UILabel label = null;
            public UICheckbox check = null;
            public UIMyDragObject udo = null;
        };

        /// <summary>
        /// References to one cloned report row; AddOneBattleReport fills it but does not store it
        /// anywhere.
        /// </summary>
        public class BattleReportItemElem
        {
            public Transform root = null;
            public UILabel label = null;
        };

        public UIImageButton ButtonClose = null;
        public UIImageButton ButtonAutoJoin = null;
        public UIImageButton ButtonCure = null;
        public UILabel LabelCombo = null;
        public UILabel LabelMyCombo = null;
        public UILabel LabelRestTime = null;
        public UILabel LabelAutoJoin = null;
        public UIGrid Tabel1 = null;
        public UIGrid Tabel2 = null;
        public UITable TableBattleReport = null;
        public GameObject MemberListObject1 = null;
        public GameObject MemberListObject2 = null;
        public GameObject BattleReportObject = null;
        public Transform TransformChat = null;
        public Transform BattleReportRoot = null;
        public Transform ButtonJoinEffect = null;
        public Transform ButtonCureEffect = null;
        public Transform SpriteMyLeft = null;
        public Transform SpriteMyRight = null;
        public UILabel LabelHp = null;
        public UISlider SliderHp = null;

        private UIChatWindow mChatWnd = null;
        /// <summary>
        /// World position of this window's own chat placeholder, read in InitUI; ShowChat moves the
        /// shared chat button here.
        /// </summary>
        private Vector3 ChatButtonPos = Vector3.zero;
        /// <summary>
        /// Where the shared chat button stood before ShowChat moved it; ReSetChat moves it back
        /// here.
        /// </summary>
        private Vector3 OriginalChatButtonPos = Vector3.zero;
        /// <summary>
        /// Counter that names cloned member rows "Item00000", "Item00001" and so on, in creation
        /// order.
        /// </summary>
        private uint memberIndex = 0;
        /// <summary>
        /// Counts down from 999999, so the first report is named "Item999999", the next
        /// "Item999998", and each later report gets a name that sorts before the earlier ones.
        /// </summary>
        private uint reportIndex = 999999u;
        /// <summary>
        /// Countdown for the current activity state; DestroyTimer disposes it before a new one is
        /// created, so at most one is held.
        /// </summary>
        private ly.Timer mTimer = null;
        /// <summary>
        /// State name set by UpdateStateInfo and printed by OnTick in front of the remaining time.
        /// </summary>
        private string state = "";
        /// <summary>
        /// Button captions picked by the combat state byte in UpdateAutoJoinButton; only indices 0
        /// and 1 exist.
        /// </summary>
        private string[] AutoJoinButtonNames = { "参加战斗", "退出战斗" };
        /// <summary>
        /// Prefixes for ranking entries, indexed by the count of non-null entries already written.
        /// </summary>
        private string[] RankLabels = { "①", "②", "③" };
        /// <summary>
        /// Member rows of the left group, keyed by char_id.
        /// </summary>
        private Dictionary<uint, MemberItemElem> mMemberList1 = new Dictionary<uint, MemberItemElem>();
        private Dictionary<uint, MemberItemElem> mMemberList2 = new Dictionary<uint, MemberItemElem>();
        /// <summary>
        /// The five byte-keyed maps below are filled in InitUI with the left and right group types
        /// as keys, so code that knows a member's camp_type can reach its grid, template,
        /// dictionary and marker without branching.
        /// </summary>
        private Dictionary<byte, Transform> mListRoots = new Dictionary<byte, Transform>();
        private Dictionary<byte, GameObject> mMemberObjects = new Dictionary<byte, GameObject>();
        private Dictionary<byte, UIGrid> mTables = new Dictionary<byte, UIGrid>();
        private Dictionary<byte, Dictionary<uint, MemberItemElem>> mGroups = new Dictionary<byte, Dictionary<uint, MemberItemElem>>();
        /// <summary>
        /// Marker sprites, one per group, shown only in the group that contains the local player.
        /// </summary>
        private Dictionary<byte, Transform> mListMyCamp = new Dictionary<byte, Transform>();

        public UICampWarWindow()
        {
            mPrefabName = "UICampWarWindow";
        }

        /// <summary>
        /// Step order matters here: the templates are hidden so only clones appear, and the group
        /// maps must be filled before InitMemberList, because AddOneMember looks everything up
        /// through them.
        /// </summary>
        protected override void InitUI()
        {
            // Get object reference
            ButtonClose = FindChild("ButtonClose").GetComponent<UIImageButton>();
            ButtonAutoJoin = FindChild("ButtonAutoJoin").GetComponent<UIImageButton>();
            LabelAutoJoin = ButtonAutoJoin.GetComponentInChildren<UILabel>();
            ButtonJoinEffect = ButtonAutoJoin.transform.Find("SpriteEffect");
            ButtonCure = FindChild("ButtonCure").GetComponent<UIImageButton>();
            ButtonCureEffect = ButtonCure.transform.Find("SpriteEffect");
            TransformChat = FindChild("ButtonChat").transform;
            // Only the placeholder's position is used; the placeholder itself is hidden, and the
            // shared chat button takes its place in ShowChat.
            ChatButtonPos = TransformChat.position;
            TransformChat.gameObject.SetActive(false);
            LabelCombo = FindChild("LabelCombo").GetComponent<UILabel>();
            LabelMyCombo = FindChild("LabelMyCombo").GetComponent<UILabel>();
            LabelRestTime = FindChild("LabelRestTime").GetComponent<UILabel>();
            // Each list keeps an inactive "Item" child as the template that is cloned once per
            // row.
            Transform root = mUIObject.transform.Find("Panel/PanelMemberList1/Table");
            Tabel1 = root.GetComponent<UIGrid>();
            MemberListObject1 = root.Find("Item").gameObject;
            root = mUIObject.transform.Find("Panel/PanelMemberList2/Table");
            Tabel2 = root.GetComponent<UIGrid>();
            MemberListObject2 = root.Find("Item").gameObject;
            MemberListObject1.SetActive(false);
            MemberListObject2.SetActive(false);
            root = mUIObject.transform.Find("Panel/PanelBattleReport/Table");
            TableBattleReport = root.GetComponent<UITable>();
            BattleReportObject = root.Find("Item").gameObject;
            BattleReportRoot = BattleReportObject.transform;
            BattleReportObject.SetActive(false);
            SpriteMyLeft = FindChild("SpriteMyLeft").transform;
            SpriteMyRight = FindChild("SpriteMyRight").transform;
            SliderHp = FindChild("SliderHp").GetComponent<UISlider>();
            LabelHp = FindChild("LabelHp").GetComponent<UILabel>();

            // Init var
            mChatWnd = (UIChatWindow)UIManager.GetInstance().CreateWindow("UIChatWindow");
            mListRoots.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_LEFT, Tabel1.transform);
            mListRoots.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_RIGHT, Tabel2.transform);
            mMemberObjects.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_LEFT, MemberListObject1);
            mMemberObjects.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_RIGHT, MemberListObject2);
            mTables.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_LEFT, Tabel1);
            mTables.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_RIGHT, Tabel2);
            mGroups.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_LEFT, mMemberList1);
            mGroups.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_RIGHT, mMemberList2);
            mListMyCamp.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_LEFT, SpriteMyLeft);
            mListMyCamp.Add((byte)CampWarDef.EC_GROUP_TYPE.ECGT_RIGHT, SpriteMyRight);

            // The lists are built from what CampWarManager already holds, so the window opens
            // showing the current state; later changes come through the callbacks registered in
            // InitEvent.
            InitMemberList();
            InitBattleReport();
            UpdateMyInfo();
            UpdateWinRank();
        }

        protected override void UnInitUI()
        {
        }

        /// <summary>
        /// Registers button clicks and manager notifications; each one must be matched in
        /// UnInitEvent, or the manager keeps calling into this window.
        /// </summary>
        protected override void InitEvent()
        {
            ButtonClose.mOnClickBtn += OnClickCloseButton;
            ButtonAutoJoin.mOnClickBtn += OnClickAutoJoinButton;
            ButtonCure.mOnClickBtn += OnClickCureButton;
            ly.CampWarManager.GetInstance().OnNotifyCampWarInfoCallback += new CampWarManager.deleOnNotifyCampWarInfo(OnNotifyCampWarInfoCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarBattleReportCallback += new CampWarManager.deleOnNotifyCampWarBattleReport(OnNotifyCampWarBattleReportCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarCombatStateCallback += new CampWarManager.deleOnNotifyCampWarCombatState(OnNotifyCampWarCombatStateCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarPlayerLeaveCallback += new CampWarManager.deleOnNotifyCampWarPlayerLeave(OnNotifyCampWarPlayerLeaveCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarPlayerListCallback += new CampWarManager.deleOnNotifyCampWarPlayerList(OnNotifyCampWarPlayerListCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarWinRankCallback += new CampWarManager.deleOnNotifyCampWarVoid(OnNotifyCampWarWinRankCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarStateInfoCallback += new CampWarManager.deleOnNotifyCampWarVoid(OnNotifyCampWarStateInfoCallback);
        }

        protected override void UnInitEvent()
        {
            ButtonClose.mOnClickBtn -= OnClickCloseButton;
            ButtonAutoJoin.mOnClickBtn -= OnClickAutoJoinButton;
            ButtonCure.mOnClickBtn -= OnClickCureButton;
            // Removing a freshly constructed delegate works because C# delegate equality compares
            // the target and method, not the instance.
            ly.CampWarManager.GetInstance().OnNotifyCampWarInfoCallback -= new CampWarManager.deleOnNotifyCampWarInfo(OnNotifyCampWarInfoCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarBattleReportCallback -= new CampWarManager.deleOnNotifyCampWarBattleReport(OnNotifyCampWarBattleReportCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarCombatStateCallback -= new CampWarManager.deleOnNotifyCampWarCombatState(OnNotifyCampWarCombatStateCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarPlayerLeaveCallback -= new CampWarManager.deleOnNotifyCampWarPlayerLeave(OnNotifyCampWarPlayerLeaveCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarPlayerListCallback -= new CampWarManager.deleOnNotifyCampWarPlayerList(OnNotifyCampWarPlayerListCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarWinRankCallback -= new CampWarManager.deleOnNotifyCampWarVoid(OnNotifyCampWarWinRankCallback);
            ly.CampWarManager.GetInstance().OnNotifyCampWarStateInfoCallback -= new CampWarManager.deleOnNotifyCampWarVoid(OnNotifyCampWarStateInfoCallback);
            ly.CampWarManager.GetInstance().ClearMemeberList();
        }

        /// <summary>
        /// Brings the shared chat button onto this screen and refreshes the state countdown and
        /// personal stats from the manager.
        /// </summary>
        protected override void ResetVar()
        {
            ShowChat();
            UpdateStateInfo();
            UpdateMyInfo();
        }

        /// <summary>
        /// The chat button is restored before the window hides, and the countdown is stopped so
        /// OnTick no longer writes to the label.
        /// </summary>
        public override void Hide()
        {
            ReSetChat();
            base.Hide();
            DestroyTimer();
        }

        /// <summary>
        /// The button's UIAnchor is disabled first, because it would otherwise keep pulling the
        /// button back to its anchored spot. The old position is saved before the move so ReSetChat
        /// can restore it.
        /// </summary>
        protected void ShowChat()
        {
            if (mChatWnd != null)
            {
                UIAnchor anchor = mChatWnd.ChatBtnPos.GetComponent<UIAnchor>();
                if (null != anchor)
                {
                    anchor.enabled = false;
                }
                OriginalChatButtonPos = mChatWnd.ChatBtnPos.position;
                mChatWnd.ChatBtnPos.position = ChatButtonPos;
                mChatWnd.Show();
            }
        }

        /// <summary>
        /// Restores the position before re-enabling the anchor. If ShowChat never ran, the stored
        /// position is still Vector3.zero.
        /// </summary>
        protected void ReSetChat()
        {
            if (mChatWnd != null)
            {
                mChatWnd.ChatBtnPos.position = OriginalChatButtonPos;
                UIAnchor anchor = mChatWnd.ChatBtnPos.GetComponent<UIAnchor>();
                if (null != anchor)
                {
                    anchor.enabled = true;
                }
            }
        }

        /// <summary>
        /// Leaves the activity scene, hides the window (restoring chat and stopping the timer) and
        /// then clears the manager's camp war state.
        /// </summary>
        protected void OnClickCloseButton()
        {
            Game.GetInstance().ExitSceneForActivity();
            Hide();
            CampWarManager.GetInstance().Clear();
        }

        /// <summary>
        /// Requests the opposite of the current auto-join state: state 0 sends 1 and state 1 sends
        /// 0, since (1 + 1) % 2 = 0.
        /// </summary>
        protected void OnClickAutoJoinButton()
        {
            byte combatState = CampWarManager.GetInstance().GetAutoJoinState();
            byte isJoin = (byte)((combatState + 1) % 2);
            CampWarManager.SendReqCampWarJoinOrLeaveCombat(isJoin);
        }

        /// <summary>
        /// Confirmation callback; param is ignored. It compares the sum of bind_gold and gold with
        /// the cost for the current blood_count and stops with a message if the sum is lower. When
        /// the manager has no info for the player, the request is sent without any check.
        /// </summary>
        protected void OnCure(object param)
        {
            CampWarPlayerActivityInfo myInfo = CampWarManager.GetInstance().GetMyCampInfo();
            if (null != myInfo)
            {
                uint cureCost = CampWarManager.GetInstance().GetCureCost(myInfo.blood_count);
                if (DBActor.LocalActorInfo.bind_gold + DBActor.LocalActorInfo.gold < cureCost)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage((uint)UIStringDef.EUS_MONEY_NOT_ENOUGH);
                    return;
                }
            }
            CampWarManager.SendReqCampWarCureBlood(1);
        }

        /// <summary>
        /// Checks run in this order: full HP, then the cure limit, then a zero cost that cures at
        /// once, and otherwise a confirmation dialog whose accept calls OnCure. Nothing happens
        /// when the player has no camp info.
        /// </summary>
        protected void OnClickCureButton()
        {
            CampWarPlayerActivityInfo myInfo = CampWarManager.GetInstance().GetMyCampInfo();
            if (null != myInfo)
            {
                uint cureCost = CampWarManager.GetInstance().GetCureCost(myInfo.blood_count);
                if (myInfo.member_info.char_hp == myInfo.member_info.char_hp_max)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage((uint)UIStringDef.EUS_CAMP_WAR_COMBAT_WHOLE);
                    return;
                }
                string s = "";
                if (myInfo.blood_count >= CampWarDef.EC_CURE_MAX_TIMES)
                {
                    s = "已经治疗了[c8c800]3[-]次，不能再治疗";
                    UINotifyMessageManager.GetInstance().ShowMessage(s);
                    return;
                }
                if (0 == cureCost)
                {
                    OnCure(null);
                    return;
                }
                s = string.Format("是否消耗[c8c800]{0}[-]绑定金币治疗?", cureCost);
                UIManager.GetInstance().ShowNoticeDlg(s, OnCure);
            }
        }

        /// <summary>
        /// Clones the group's template row for one member. A char_id already in its group is
        /// ignored, so repeated list notifications do not duplicate rows. camp_type must be one of
        /// the keys added in InitUI. The grid is not repositioned here; callers do that once after
        /// adding.
        /// </summary>
        protected void AddOneMember(CampWarReportCampInfo mem)
        {
            if (mGroups[mem.camp_type].ContainsKey(mem.char_id))
            {
                return;
            }
            Transform root = mListRoots[mem.camp_type];
            GameObject o = GameObject.Instantiate(mMemberObjects[mem.camp_type]) as GameObject;
            o.SetActive(true);
            // The clone is parented beside the template so the grid lays it out with the other
            // rows, and it copies the template's layer, scale and local position.
            o.transform.parent = mMemberObjects[mem.camp_type].transform.parent;
            UIPanel panel = o.GetComponent<UIPanel>();
            if (null != panel)
            {
                // Any UIPanel copied from the template is removed from the clone.
                GameObject.Destroy(panel);
            }
            o.layer = mMemberObjects[mem.camp_type].layer;
            o.transform.localScale = Vector3.one;
            o.transform.localPosition = mMemberObjects[mem.camp_type].transform.localPosition;
            o.name = "Item" + memberIndex.ToString("D5");
            ++memberIndex;
            MemberItemElem elem = new MemberItemElem();
            elem.root = o.transform;
            elem.check = o.GetComponent<UICheckbox>();
            elem.udo = o.GetComponent<UIMyDragObject>();
            // With the grid as radioButtonRoot, NGUI treats the checkboxes of one group as a radio
            // set, so only one row per group stays checked.
            elem.check.radioButtonRoot = root;
            elem.label = o.GetComponentInChildren<UILabel>();
            elem.label.text = mem.name;
            mGroups[mem.camp_type].Add(mem.char_id, elem);
            // Shows the "my camp" marker in the group where the local player's row was just added.
            if (mem.char_id == DBActor.LocalActorInfo.obj_id)
            {                
                mListMyCamp[mem.camp_type].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Searches both groups and stops at the first match; an unknown id removes nothing. The
        /// row is unparented before Destroy because Unity destroys objects only at the end of the
        /// frame, and the Reposition that callers run right after would still count it.
        /// </summary>
        protected void RemoveOneMember(uint id)
        {
            foreach(byte b in mGroups.Keys)
            {
                if (mGroups[b].ContainsKey(id))
                {
                    mGroups[b][id].root.parent = null;
                    GameObject.Destroy(mGroups[b][id].root.gameObject);
                    mGroups[b].Remove(id);
                    break;
                }
            }
            // If the local player left, the markers of both groups are hidden.
            if (id == DBActor.LocalActorInfo.obj_id)
            {
                foreach (Transform t in mListMyCamp.Values)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Clones the report template with the given text next to the template; the caller
        /// repositions the table afterwards.
        /// </summary>
        protected void AddOneBattleReport(string content)
        {
            GameObject o = GameObject.Instantiate(BattleReportObject) as GameObject;
            o.SetActive(true);
            o.transform.parent = BattleReportRoot.transform.parent;
            o.layer = BattleReportObject.layer;
            o.transform.localScale = Vector3.one;
            o.transform.localPosition = BattleReportObject.transform.localPosition;
            o.name = "Item" + reportIndex.ToString("D6");
            --reportIndex;
            BattleReportItemElem elem = new BattleReportItemElem();
            elem.root = o.transform;
            elem.label = o.GetComponentInChildren<UILabel>();
            elem.label.text = content;
        }

        /// <summary>
        /// Adds one row for every report the manager already holds, then lays out the table once.
        /// </summary>
        protected void InitBattleReport()
        {
            List<string> reports = CampWarManager.GetInstance().GetBattleReports();
            foreach (string s in reports)
            {
                AddOneBattleReport(s);
            }
            TableBattleReport.repositionNow = true;
            TableBattleReport.Reposition();
        }

        /// <summary>
        /// All markers are hidden first, and AddOneMember turns on the one for the local player's
        /// group again. Both grids are laid out once, after every member is added.
        /// </summary>
        protected void InitMemberList()
        {
            foreach(Transform t in mListMyCamp.Values)
            {
                t.gameObject.SetActive(false);
            }
            foreach(byte b in mGroups.Keys)
            {
                Dictionary<uint, CampWarReportCampInfo> members = CampWarManager.GetInstance().GetGroupMemberList(b);
                foreach(CampWarReportCampInfo mem in members.Values)
                {
                    AddOneMember(mem);
                }
            }
            Tabel1.repositionNow = true;
            Tabel1.Reposition();
            Tabel2.repositionNow = true;
            Tabel2.Reposition();
        }

        /// <summary>
        /// Null entries are skipped and i counts only the written ones, so the labels stay
        /// consecutive: entries [A with 5, null, B with 3] produce "① A 5" and then "② B 3". The
        /// header is added only when there is at least one entry; otherwise the label is cleared.
        /// </summary>
        protected void UpdateWinRank()
        {
            CampWarContinueWinInfoForClient[] ranks = CampWarManager.GetInstance().GetWinRank();
            string text = "";
            byte i = 0;
            foreach (CampWarContinueWinInfoForClient rank in ranks)
            {
                if (null != rank)
                {
                    text = string.Format("{0}{1} [[FF0000]{2}[-]] [FFFF00]{3}[-]连胜!   ", text, RankLabels[i], rank.name, rank.win_count);
                    ++i;
                }
            }
            if ("" != text)
            {
                text = "[FF8000]   连胜榜:[-] " + text;
            }
            LabelCombo.text = text;
        }

        /// <summary>
        /// Does nothing until the manager has the player's info. The cure effect is shown only
        /// while HP is below maximum and cures remain. The slider gets hp / max, for example 30 /
        /// 120 = 0.25.
        /// </summary>
        protected void UpdateMyInfo()
        {
            CampWarPlayerActivityInfo info = CampWarManager.GetInstance().GetMyCampInfo();
            if (null != info)
            {
                LabelMyCombo.text = string.Format("我的战绩：{0}胜{1}负  最大连胜{2}", info.win_count_total, info.lose_count_total, info.skill_count_max);
                if (info.member_info.char_hp == info.member_info.char_hp_max || info.blood_count >= CampWarDef.EC_CURE_MAX_TIMES)
                {                    
                    ButtonCureEffect.gameObject.SetActive(false);
                }
                else
                {
                    ButtonCureEffect.gameObject.SetActive(true);
                }
                SliderHp.sliderValue = (float)info.member_info.char_hp * 1.0f / (float)info.member_info.char_hp_max;
                LabelHp.text = string.Format("当前血量: {0}/{1}", info.member_info.char_hp, info.member_info.char_hp_max);
            }
        }

        /// <summary>
        /// State 1 selects the second caption and turns on the join button's effect; state 0
        /// selects the first and turns it off.
        /// </summary>
        protected void UpdateAutoJoinButton(byte state)
        {
            LabelAutoJoin.text = AutoJoinButtonNames[state];
            if (1 == state)
            {
                ButtonJoinEffect.gameObject.SetActive(true);
            }
            else
            {
                ButtonJoinEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// With no state info, everything stays as it is. In the audition state, a static red state
        /// name is shown, the buttons are disabled and a notice pops up. Any other state starts a
        /// fresh countdown of state_second_remain seconds, converted to milliseconds (90 s becomes
        /// 90000), ticking every 1000 ms, and enables the buttons.
        /// </summary>
        protected void UpdateStateInfo()
        {
            CampWarManager.CampWarStateInfo info = CampWarManager.GetInstance().GetCampWarStateInfo();
            if (null == info)
            {
                return;
            }
            state = CampWarManager.GetInstance().GetStateName(info.camp_war_state);
            if (((byte)(CampWarDef.EC_ACTIVITY_STATE.ECAS_ROOM_AUDITION)) == info.camp_war_state)
            {
                DestroyTimer();
                LabelRestTime.text = "[ff0000]" + state + "[-]";
                EnableButtons(false);
                UINotifyMessageManager.GetInstance().ShowMessage(state);
            }
            else
            {
                DestroyTimer();
                if (null == mTimer)
                {
                    mTimer = new ly.Timer((int)info.state_second_remain * 1000, false, 1000, OnTick);
                }
                EnableButtons(true);
            }
        }

        /// <summary>
        /// remainTime arrives in milliseconds and is cut to whole seconds, so 65000 shows as 65
        /// seconds in hour-minute-second form. At zero or below the timer is destroyed, but the
        /// label is still written one last time.
        /// </summary>
        protected void OnTick(float remainTime)
        {
            if (remainTime <= 0)
            {
                DestroyTimer();
            }
            ly.Maths.TimeTraslateHMS transTime = new ly.Maths.TimeTraslateHMS();
            transTime.InitBySecond((uint)(remainTime / 1000));
            LabelRestTime.text = string.Format("{0} {1}", state, transTime.ToString());
        }

        /// <summary>
        /// Disposes the countdown and clears the field, so calling this twice is harmless and
        /// UpdateStateInfo can create a new timer.
        /// </summary>
        protected void DestroyTimer()
        {
            if (mTimer != null)
            {
                mTimer.Destroy();
                mTimer = null;
            }
        }

        /// <summary>
        /// Sets both the component's enabled flag and the button's isEnabled state, so the buttons
        /// look disabled and also ignore clicks.
        /// </summary>
        protected void EnableButtons(bool b)
        {
            this.ButtonCure.enabled = b;
            this.ButtonCure.isEnabled = b;
            this.ButtonAutoJoin.enabled = b;
            this.ButtonAutoJoin.isEnabled = b;
        }

        #region Delegate

        /// <summary>
        /// Personal info changed: refresh record, HP and the cure effect.
        /// </summary>
        protected void OnNotifyCampWarInfoCallback()
        {
            UpdateMyInfo();
        }

        /// <summary>
        /// New or updated members: AddOneMember skips ids already listed, then both grids are laid
        /// out because the batch can contain either group.
        /// </summary>
        protected void OnNotifyCampWarPlayerListCallback(Dictionary<uint, CampWarReportCampInfo> members)
        {
            foreach(CampWarReportCampInfo mem in members.Values)
            {
                AddOneMember(mem);
            }
            Tabel1.repositionNow = true;
            Tabel1.Reposition();
            Tabel2.repositionNow = true;
            Tabel2.Reposition();
        }

        /// <summary>
        /// Both grids are relaid out because RemoveOneMember may have emptied a slot in either
        /// group.
        /// </summary>
        protected void OnNotifyCampWarPlayerLeaveCallback(uint id)
        {
            RemoveOneMember(id);
            Tabel1.repositionNow = true;
            Tabel1.Reposition();
            Tabel2.repositionNow = true;
            Tabel2.Reposition();
        }

        protected void OnNotifyCampWarWinRankCallback()
        {
            UpdateWinRank();
        }

        /// <summary>
        /// The manager reports the current auto-join state, which drives the button caption and its
        /// effect.
        /// </summary>
        protected void OnNotifyCampWarCombatStateCallback(byte state)
        {
            UpdateAutoJoinButton(state);
        }

        /// <summary>
        /// Adds the new report row, then lays out the table at once so the row takes its sorted
        /// position.
        /// </summary>
        protected void OnNotifyCampWarBattleReportCallback(string content)
        {
            AddOneBattleReport(content);
            TableBattleReport.repositionNow = true;
            TableBattleReport.Reposition();
        }

        /// <summary>
        /// Activity state changed: restart the countdown or switch to the audition display.
        /// </summary>
        protected void OnNotifyCampWarStateInfoCallback()
        {
            UpdateStateInfo();
        }

        #endregion
    }
}
