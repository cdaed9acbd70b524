/*
 * Drives a team panel window that shows the team's name, level, experience, notice and the local
 * member's honor, all read from TeamManager. InitUI finds the widgets by child path and clones a
 * hidden template row once for each team function entry. InitEvent then subscribes the buttons and
 * the TeamManager callbacks, and it relies on those buttons having been found first. Each update
 * callback repaints the window through Update. A function row keeps a method name in its button's
 * Param, and clicking the row uses reflection to invoke the public method of that name on this
 * window. Other buttons open sibling windows as children of the main map window, send leave or
 * notice requests, or enter scenes.
 */
using System;
using UnityEngine;
using ly;
using System.Collections.Generic;
using System.Reflection;

namespace ly.ui
{
    public class UITeamWindow : UIBaseWindow
    {
        /// <summary>
        /// Holds the cloned widgets of one function row; InitFunctionList stores each instance in
        /// mFunList, keyed by the function entry's id.
        /// </summary>
        public class TeamFunctionItemElem
        {
            public Transform          Root;
            public UILabel            LabelName;
            public UILabel            LabelDescription;
            public UITexture tex;
            public UIImageButton      ButtonEnter;
        }

        /// <summary>
        /// These buttons are looked up in InitUI and stay null if their path is missing, but
        /// InitEvent and UnInitEvent use them with no null check.
        /// </summary>
        private UIImageButton mCloseBtn;
        private UIImageButton mRankBtn;
        private UIImageButton mExitBtn;
        private UIImageButton mModifyNoticeBtn;
        private UILabel       mTeamNameLabel;
        private UILabel       mTeamLevelLabel;
        private UILabel       mTeamExpLabel;
        private UILabel       mOwnHonorLabel;
        private UISlider      mTeamExpSlider;
        private UIInput       mNoticeInput;
        private UITexture     TextureNoticeBack;
        private UITable       TableFunction;
        /// <summary>
        /// Hidden template row; InitFunctionList instantiates one copy of it per function entry.
        /// </summary>
        GameObject FunctionItemObject;
        /// <summary>
        /// Dictionary.Add throws on a repeated key, and InitFunctionList adds without clearing, so
        /// two entries with the same id, or a second run on the same instance, throw there.
        /// </summary>
        Dictionary<uint, TeamFunctionItemElem> mFunList = new Dictionary<uint, TeamFunctionItemElem>();
        /// <summary>
        /// Child windows created on first use and then reused, so later clicks toggle the same
        /// instance.
        /// </summary>
        private UITeamListWindow mTeamListWindow;
        private UITeamInfoWindow mTeamInfoWindow;

        public UITeamWindow()
        {
            mPrefabName = "UITeamWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();
            mFadeInFlag  = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            // Each optional widget is assigned only when its path resolves, so a missing child
            // leaves the field null, and Update checks for that before writing.
            Transform trans = mUIObject.transform.Find("Panel/ButtonClose");
            if (null != trans)
            {
                mCloseBtn = trans.GetComponent<UIImageButton>();
            }

            trans = mUIObject.transform.Find("Panel/PanelBaseInfo/ButtonRank");
            if (null != trans)
            {
                mRankBtn = trans.GetComponent<UIImageButton>();
            }

            trans = mUIObject.transform.Find("Panel/PanelBaseInfo/ButtonExit");
            if (null != trans)
            {
                mExitBtn = trans.GetComponent<UIImageButton>();
            }

            trans = mUIObject.transform.Find("Panel/PanelNotice/ButtonModifyNotice");
            if (null != trans)
            {
                mModifyNoticeBtn = trans.GetComponent<UIImageButton>();
            }

            trans = mUIObject.transform.Find("Panel/Labe_TeamName");
            if (null != trans)
            {
                mTeamNameLabel = trans.GetComponent<UILabel>();
            }

            trans = mUIObject.transform.Find("Panel/PanelBaseInfo/LabelLevel");
            if (null != trans)
            {
                mTeamLevelLabel = trans.GetComponent<UILabel>();
            }

            trans = mUIObject.transform.Find("Panel/PanelBaseInfo/Label_Exp");
            if (null != trans)
            {
                mTeamExpLabel = trans.GetComponent<UILabel>();
            }

            trans = mUIObject.transform.Find("Panel/PanelBaseInfo/Label_Honor");
            if (null != trans)
            {
                mOwnHonorLabel = trans.GetComponent<UILabel>();
            }

            trans = mUIObject.transform.Find("Panel/PanelNotice/Input");
            if (null != trans)
            {
                mNoticeInput = trans.GetComponent<UIInput>();
            }

            trans = mUIObject.transform.Find("Panel/PanelBaseInfo/Progress Bar");
            if (null != trans)
            {
                mTeamExpSlider = trans.GetComponent<UISlider>();
            }

            // Unlike the lookups above, these two have no null check, so a missing table or
            // template path throws here and InitUI stops before building any rows.
            TableFunction = mUIObject.transform.Find("Panel/PanelMember/PanelView/PanelTable").GetComponent<UITable>();
            FunctionItemObject = mUIObject.transform.Find("Panel/PanelMember/PanelView/PanelTable/FuncListItem").gameObject;
            // The template is hidden so that only the clones show in the table; each clone is
            // activated on its own.
            FunctionItemObject.gameObject.SetActive(false);

            // Has to run after TableFunction and FunctionItemObject are set, because it clones the
            // template and parents the clones under that table.
            InitFunctionList();

            TextureNoticeBack = FindChild("TextureNoticeBack").GetComponent<UITexture>();
            ItemManager.GetInstance().GetItemIcon(TextureNoticeBack, UIGuildWindow.NoticeBackName);      
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            mCloseBtn.mOnClickBtn += OnClickCloseButton;
            mRankBtn.mOnClickBtn  += OnClickRankButton;
            mExitBtn.mOnClickBtn  += OnClickExitTeamButton;
            mModifyNoticeBtn.mOnClickBtn += OnClickModifyNoticeButton;

            // Each handler added here is removed in UnInitEvent with the same method group, so the
            // TeamManager singleton keeps no delegates pointing at this window.
            TeamManager.GetInstance().OnUpdateMyTeamInfoCallback += OnUpdateMyTeamInfoCallback;
            TeamManager.GetInstance().OnUpdateNoticeCallback     += OnUpdateNoticeCallback;
            TeamManager.GetInstance().OnRemoveTeamCallback       += OnRemoveTeamCallback;
            TeamManager.GetInstance().OnRemoveMemberCallback     += OnRemoveMemberCallback;
            TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback += OnNotifyTeamMemberInfoCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback += HideTeamLikeWindowCallback;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            TeamManager.GetInstance().OnUpdateMyTeamInfoCallback -= OnUpdateMyTeamInfoCallback;
            TeamManager.GetInstance().OnUpdateNoticeCallback     -= OnUpdateNoticeCallback;
            TeamManager.GetInstance().OnRemoveTeamCallback       -= OnRemoveTeamCallback;
            TeamManager.GetInstance().OnRemoveMemberCallback     -= OnRemoveMemberCallback;
            TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback -= OnNotifyTeamMemberInfoCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback -= HideTeamLikeWindowCallback;
            mCloseBtn.mOnClickBtn -= OnClickCloseButton;
            mRankBtn.mOnClickBtn  -= OnClickRankButton;
            mExitBtn.mOnClickBtn  -= OnClickExitTeamButton;
            mModifyNoticeBtn.mOnClickBtn -= OnClickModifyNoticeButton;
        }

        protected override void ResetUI()
        {
            base.ResetUI();
        }

        protected override void ResetVar()
        {
            // Asks for fresh team data and the member list, then repaints at once from the cached
            // state; when the replies come in, the update callbacks call Update again.
            TeamManager.SendReqCharTeamData();
            TeamManager.SendReqTeamMemberList();
            base.ResetVar();
            Update();
        }

        protected override void HideUI()
        {
            base.HideUI();
        }

        protected void InitFunctionList()
        {
            var dic = TeamManager.GetInstance().GetTeamFunctionList();
            int i = 0;
            foreach (var data in dic.Values)
            {
                TeamFunctionItemElem elem = new TeamFunctionItemElem();
                // Clones are named Item0, Item1 and so on, in the order the function dictionary
                // enumerates its values.
                GameObject go = GameObject.Instantiate(FunctionItemObject) as GameObject;
                go.name       = "Item"+i;
                elem.Root     = go.transform;
                elem.Root.gameObject.SetActive(true);
                // Setting Transform.parent keeps the world transform, so the local scale is reset
                // to one and the template's local position is copied to put the clone at the
                // table-relative spot.
                elem.Root.parent = TableFunction.transform;
                // Unity's Destroy takes effect at the end of the frame; it removes any UIPanel
                // copied from the template so the row does not keep a panel of its own.
                GameObject.Destroy(go.GetComponent<UIPanel>());
                elem.Root.localScale    = Vector3.one;
                elem.Root.localPosition = FunctionItemObject.transform.localPosition;
                elem.LabelName          = go.transform.Find("LabelName").GetComponent<UILabel>();
                elem.LabelDescription   = go.transform.Find("LabelDescription").GetComponent<UILabel>();
                elem.ButtonEnter        = go.transform.Find("ButtonEnter").GetComponent<UIImageButton>();
                // The function name is stored as the Param object, and OnClickEnterButton casts it
                // back to string; mOnClickBtnEx is assigned, not added to, so it replaces any
                // earlier handler.
                elem.ButtonEnter.Param  = data.function;
                elem.ButtonEnter.mOnClickBtnEx = OnClickEnterButton;
                elem.tex = go.transform.Find("Texture").GetComponent<UITexture>();

                ItemManager.GetInstance().GetItemIcon(elem.tex , data.icon);

                elem.LabelName.text = data.name;
                elem.LabelDescription.text = data.description;


                mFunList.Add(data.id, elem);
                
                ++i;
            }
            // Lays the rows out once, after all of them are parented, so the table positions them
            // together.
            TableFunction.Reposition();
        }

        protected void Update()
        {
            // When there is no team info the team fields keep their old text, and only the honor
            // label below can change.
            var info = TeamManager.GetInstance().GetMyTeamInformation();
            if (null != info)
            {
                // Level data can be null; the exp label and slider are then left as they are,
                // while the other fields still update.
                var teamDBInfo = TeamManager.GetInstance().GetTeamDBInfoByLevel(info.level);

                if (null != mTeamNameLabel)
                {
                    mTeamNameLabel.text = info.name;
                }

                if (null != mTeamLevelLabel)
                {
                    mTeamLevelLabel.text = info.level.ToString();
                }

                if (null != mTeamExpLabel && null != teamDBInfo)
                {
                    // For example, team_exp 150 and require_exp 300 give the label's prefix
                    // followed by 150/300.
                    mTeamExpLabel.text = "经验值: " + info.team_exp.ToString() + "/" + teamDBInfo.require_exp.ToString();
                }

                if (null != mNoticeInput)
                {
                    mNoticeInput.text = info.notice;
                }

                if (null != mTeamExpSlider && null != teamDBInfo)
                {
                    // The float cast keeps the fraction, so 150 / 300 gives 0.5 instead of
                    // truncating to 0.
                    mTeamExpSlider.sliderValue = (float)info.team_exp / teamDBInfo.require_exp;
                }
                // Only the leader, whose local actor obj_id equals leader_idx, gets the modify
                // button and an editable notice; every other member sees a read-only notice.
                if (DBActor.LocalActorInfo.obj_id != info.leader_idx)
                {
                    if (null != mModifyNoticeBtn)
                    {
                        mModifyNoticeBtn.gameObject.SetActive(false);
                    }

                    if (null != mNoticeInput)
                    {
                        mNoticeInput.enabled = false;
                    }
                }
                else
                {
                    if (null != mModifyNoticeBtn)
                    {
                        mModifyNoticeBtn.gameObject.SetActive(true);
                    }

                    if (null != mNoticeInput)
                    {
                        mNoticeInput.enabled = true;
                    }
                }

            }

            // Honor is read from the member info on its own, so it refreshes even when team info
            // is null.
            var memberInfo = TeamManager.GetInstance().GetMyMemberInfo();
            if (null != memberInfo && null != mOwnHonorLabel)
            {
                mOwnHonorLabel.text = memberInfo.honor_point.ToString();
            }

        }

        /// <summary>
        /// Called when the local player's team info is gone; it opens the team list window as the
        /// main map's current child.
        /// </summary>
        protected void LevelTeam()
        {
            UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (mTeamListWindow == null)
            {
                // The window is cached only if CreateWindow returned one, so a failed creation is
                // tried again on the next call.
                UITeamListWindow teamwindow = (UITeamListWindow)UIManager.GetInstance().CreateWindow("UITeamListWindow");
                if (teamwindow != null)
                    mTeamListWindow = teamwindow;
            }
            if (wnd != null && mTeamListWindow !=null)
            {
                wnd.SetCurChildWnd(mTeamListWindow);
                mTeamListWindow.ChangeVisible();
            }
        }

        protected void OnClickCloseButton()
        {
            Hide();
        }

        private void HideTeamLikeWindowCallback()
        {
            Hide();
        }

        protected void OnClickRankButton()
        {
            UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (mTeamListWindow == null)
            {
                UITeamListWindow teamwindow = (UITeamListWindow)UIManager.GetInstance().CreateWindow("UITeamListWindow");
                if (teamwindow != null)
                    mTeamListWindow = teamwindow;
            }
            if (wnd != null && mTeamListWindow !=null)
            {
                wnd.SetCurChildWnd(mTeamListWindow);
                mTeamListWindow.ChangeVisible();
            }
        }

        protected void OnClickExitTeamButton()
        {
            // Leaving happens only through OnConfirmExitTeam, after the player confirms the
            // dialog.
            UIManager.GetInstance().ShowNoticeDlg("退出战队需要24小时后才能再次创建或者加入新战队，是否继续退出?",OnConfirmExitTeam, null);
        }

        protected void OnConfirmExitTeam(object arg)
        {
            // The dialog argument is ignored; once the server removes the member, the removal
            // callbacks find no team info and switch to the team list.
            TeamManager.SendReqTeamLeave(DBActor.LocalActorInfo.obj_id);
        }

        protected void OnClickModifyNoticeButton()
        {
            if (null != mNoticeInput)
            {
                string notice = mNoticeInput.text;
                // The trimmed text is compared with the stored notice, so an unchanged notice, or
                // one that differs only by surrounding spaces, sends nothing.
                notice = notice.Trim();
                var info = TeamManager.GetInstance().GetMyTeamInformation();
                if (null != info && !info.notice.Equals(notice))
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(notice);
                    // The limit counts UTF-8 bytes, not characters: 20 CJK characters at 3 bytes
                    // each make 60 bytes and pass, while 21 make 63 and show message 91.
                    if (bytes.Length > 60)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(91);
                        return;
                    }

                    // The keyword check reads the untrimmed input, while the length check and the
                    // request use the trimmed string; a failed check clears the input.
                    if (!DBManager.GetInstance().GetDB<DBForbiddenKeyword>().IsStringVaild(mNoticeInput.text))
                    {
                        UIManager.GetInstance().ShowNoticeDlg("输入的内容非法，请重新输入");
                        mNoticeInput.text = string.Empty;
                        return;
                    }

                    // The stored notice changes only when the server replies and
                    // OnUpdateNoticeCallback repaints.
                    TeamManager.SendReqTeamUpdateNotice(notice);
                }
            }
        }

        /// <summary>
        /// Public so that the reflection lookup in OnClickEnterButton can reach it;
        /// Type.GetMethod(string) searches public members only.
        /// </summary>
        public void OnClickTeamMgrButton()
        {
            if (mTeamInfoWindow == null)
            {
                // Unlike the list window, whatever CreateWindow returns is cached here, null
                // included.
                UITeamInfoWindow teamWinfoWindow = (UITeamInfoWindow)UIManager.GetInstance().CreateWindow("UITeamInfoWindow");
                mTeamInfoWindow = teamWinfoWindow;
            }
            UIMainmapWindow ParentWnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (ParentWnd != null && mTeamInfoWindow != null)
            {
                ParentWnd.SetCurChildWnd(mTeamInfoWindow);
                mTeamInfoWindow.ChangeVisible();
            }
        }

        public void OnClickBadgeButton()
        {
            // The bag window is requested from UIManager on every click and is not cached.
            UITeamBagWindow teamBagWindow = (UITeamBagWindow)UIManager.GetInstance().CreateWindow("UITeamBagWindow");
            UIMainmapWindow ParentWnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (ParentWnd != null && teamBagWindow != null)
            {
                ParentWnd.SetCurChildWnd(teamBagWindow);
                teamBagWindow.ChangeVisible();
            }
        }

        public void OnClickRankBattleButton()
        {
            // Switches scenes through Game, passing the window name to show there.
            Game.GetInstance().EnterFakeScene(2222, "UITeamChallengeWindow");
        }

        public void OnClickTeamEmigratedButton()
        {
            Game.GetInstance().EnterFakeScene(3333, "UITeamInstanceWindow");
        }

        public void OnClickTeamShopButton()
        {
            // A member who is not a full member gets message 84 and no shop.
            if (!TeamManager.GetInstance().IsFullMember())
            {
                UINotifyMessageManager.GetInstance().ShowMessage(84);
                return;
            }

            UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (null != wnd)
            {
                var info = TeamManager.GetInstance().GetMyMemberInfo();
                if (null != info)
                {
                    // The member's honor balance is formatted into the text passed to OpenShop, so
                    // the shop can show it.
                    string honorString = string.Format("我的荣誉: {0}", info.honor_point);
                    wnd.OpenShop("50008", 0, 1, honorString);
                }
            }
        }

        protected void OnUpdateMyTeamInfoCallback()
        {
            Update();
        }

        protected void OnUpdateNoticeCallback()
        {
            Update();
        }

        /// <summary>
        /// team_idx is unused; the window leaves only when the cached team info has become null, so
        /// the removal of some other team changes nothing here.
        /// </summary>
        protected void OnRemoveTeamCallback(ulong team_idx)
        {
            if (null == TeamManager.GetInstance().GetMyTeamInformation())
            {
                LevelTeam();
            }
        }

        /// <summary>
        /// char_idx is unused; a removed member is handled the same way as a removed team, by
        /// checking whether the local team info still exists.
        /// </summary>
        protected void OnRemoveMemberCallback(uint char_idx)
        {
            if (null == TeamManager.GetInstance().GetMyTeamInformation())
            {
                LevelTeam();
            }
        }

        /// <summary>
        /// The member id is ignored, and any member notification repaints the whole window.
        /// </summary>
        protected void OnNotifyTeamMemberInfoCallback(uint id)
        {
            Update();
        }


        /// <summary>
        /// Dispatches a function row click: an empty function string does nothing, otherwise the
        /// named method is looked up on this window and invoked.
        /// </summary>
        protected void OnClickEnterButton(UIImageButton caller)
        {
            string function = (string)caller.Param;
            if ("" == function)
            {
                return;
            }

            // GetType returns the runtime type, so public methods declared on a subclass are found
            // as well.
            var t = GetType();
            var m = t.GetMethod(function);
            if (m == null)
            {
                Debug.LogError(string.Format(("UITeamWindow function [{0}] don't exist"), function));
                return;
            }

            // Passes no arguments, so the named method must take no parameters, or Invoke throws a
            // parameter count exception.
            m.Invoke(this, null);
        }

    }
}
