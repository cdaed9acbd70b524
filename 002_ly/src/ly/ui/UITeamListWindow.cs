/*
 * Shows a paged list of teams from TeamManager and lets a player without a team apply to join one
 * or cancel an application. InitUI finds the widgets by fixed child paths, and InitEvent hooks the
 * ones it found plus the TeamManager events; UnInitEvent removes the same handlers. ResetVar asks
 * for page 0, and each list reply rebuilds the rows from TeamManager's cached list. Each row is a
 * clone of a hidden template, stored in mItems under the team's obj_idx so later callbacks can
 * update or remove that one row.
 */
using System;
using System.Collections.Generic;
using zenvodor.app.team;
using ly;

namespace ly.ui
{
    public class UITeamListWindow : UIBaseWindow
    {
        /// <summary>
        /// InitUI fills these from fixed child paths; each stays null if its path is missing, and
        /// every later use checks for null first.
        /// </summary>
        public UIImageButton ButtonClose = null;
        public UIImageButton ButtonCreate = null;
        public UIImageButton ButtonPreviouPage = null;
        public UIImageButton ButtonNextPage = null;
        public UICheckbox CheckBoxShowCanJoin = null;

        /// <summary>
        /// Parent of every cloned row; TeamTable lays out its children.
        /// </summary>
        public UnityEngine.Transform TeamListRoot = null;
        public UITable TeamTable = null;
        public UIMyScrollPanel ScrollPanel = null;
        /// <summary>
        /// One row per team id; ClearTeamList destroys and empties them all before a rebuild.
        /// </summary>
        private Dictionary<UInt64, ItemElem> mItems = new Dictionary<ulong, ItemElem>();

        /// <summary>
        /// Inactive template row under TeamListRoot; AddOrUpdateTeamItem clones it for each new
        /// team.
        /// </summary>
        private UnityEngine.Object TeamListItemObject = null;

        /// <summary>
        /// Zero-based page, worked out from ranks at 10 per page (rank 23 gives (23-1)/10 = 2). The
        /// previous and next buttons step from this value.
        /// </summary>
        private uint mCurrPage = 0;

        /// <summary>
        /// Created on the first click of the create button, then reused.
        /// </summary>
        public UITeamCreateWindow mTeamCreateWindow = null;

        public UITeamListWindow()
        {
            // Sets the prefab name used for this window.
            mPrefabName = "UITeamListWindow";
        }

        /// <summary>
        /// Resolves the widgets under the loaded UI object. Any path that is not found leaves its
        /// field null.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            UnityEngine.Transform trans;
            trans = mUIObject.transform.Find("Panel/ButtonClose");
            if (null != trans)
            {
                ButtonClose = trans.GetComponent<UIImageButton>();
            }
            trans = mUIObject.transform.Find("Panel/ButtonCreate");
            if (null != trans)
            {
                ButtonCreate = trans.GetComponent<UIImageButton>();
            }
            trans = mUIObject.transform.Find("Panel/ButtonPreviouPage");
            if (null != trans)
            {
                ButtonPreviouPage = trans.GetComponent<UIImageButton>();
            }
            trans = mUIObject.transform.Find("Panel/ButtonNextPage");
            if (null != trans)
            {
                ButtonNextPage = trans.GetComponent<UIImageButton>();
            }
            trans = mUIObject.transform.Find("Panel/Checkbox_ShowCanJoin");
            if (null != trans)
            {
                CheckBoxShowCanJoin = trans.GetComponent<UICheckbox>();
            }

            TeamListRoot = mUIObject.transform.Find("Panel/PanelView/PanelTable");
            if (null != TeamListRoot)
            {
                TeamTable = TeamListRoot.GetComponent<UITable>();

                ScrollPanel = TeamListRoot.GetComponent<UIMyScrollPanel>();

                // The template is switched off so that only its clones show in the table.
                TeamListItemObject = TeamListRoot.transform.Find("UITeamListItem").gameObject;
                (TeamListItemObject as UnityEngine.GameObject).SetActive(false);
            }
        }

        /// <summary>
        /// TeamManager is a shared singleton, so these subscriptions outlive the window unless
        /// UnInitEvent removes the same handlers.
        /// </summary>
        protected override void InitEvent()
        {
            if (null != ButtonClose)
                ButtonClose.mOnClickBtn += OnClickCloseButton;
            if (null != ButtonCreate)
                ButtonCreate.mOnClickBtn += OnClickCreateButton;
            if (null != ButtonPreviouPage)
                ButtonPreviouPage.mOnClickBtn += OnClickPreviouPageButton;
            if (null != ButtonNextPage)
                ButtonNextPage.mOnClickBtn += OnClickNextPageButton;
            if (null != CheckBoxShowCanJoin)
                CheckBoxShowCanJoin.onStateChange += OnStateChange_ShowCanJoin;

            TeamManager.GetInstance().OnRepTeamListCallback += OnRepTeamListCallback;
            TeamManager.GetInstance().OnRemoveTeamCallback += OnRemoveTeamCallback;
            TeamManager.GetInstance().OnApplyResultCallback += OnApplyResultCallback;
            TeamManager.GetInstance().OnUpdateMyTeamInfoCallback += OnUpdateMyTeamInfoCallback;
            TeamManager.GetInstance().OnNotifyTeamCreateCallback += OnNotifyTeamCreateCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback += HideTeamLikeWindowCallback;
        }

        protected override void UnInitUI()
        {
        }

        /// <summary>
        /// Mirrors InitEvent handler for handler, so a hidden window stops getting TeamManager
        /// events.
        /// </summary>
        protected override void UnInitEvent()
        {
            if (null != ButtonClose)
                ButtonClose.mOnClickBtn -= OnClickCloseButton;
            if (null != ButtonCreate)
                ButtonCreate.mOnClickBtn -= OnClickCreateButton;
            if (null != ButtonPreviouPage)
                ButtonPreviouPage.mOnClickBtn -= OnClickPreviouPageButton;
            if (null != ButtonNextPage)
                ButtonNextPage.mOnClickBtn -= OnClickNextPageButton;
            if (null != CheckBoxShowCanJoin)
                CheckBoxShowCanJoin.onStateChange -= OnStateChange_ShowCanJoin;

            TeamManager.GetInstance().OnRepTeamListCallback -= OnRepTeamListCallback;
            TeamManager.GetInstance().OnRemoveTeamCallback -= OnRemoveTeamCallback;
            TeamManager.GetInstance().OnApplyResultCallback -= OnApplyResultCallback;
            TeamManager.GetInstance().OnUpdateMyTeamInfoCallback -= OnUpdateMyTeamInfoCallback;
            TeamManager.GetInstance().OnNotifyTeamCreateCallback -= OnNotifyTeamCreateCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback -= HideTeamLikeWindowCallback;
        }

        /// <summary>
        /// Starts again from page 0 and sends a request. The rows are only rebuilt when the reply
        /// fires OnRepTeamListCallback.
        /// </summary>
        protected override void ResetVar()
        {
            mCurrPage = 0;
            TeamManager.SendReqTeamList(mCurrPage);


            // The create button only shows while the player has no team.
            if (TeamManager.GetInstance().GetMyTeamInformation() != null)
            {
                if (null != ButtonCreate)
                {
                    ButtonCreate.gameObject.SetActive(false);
                }
            }
            else
            {
                if (null != ButtonCreate)
                {
                    ButtonCreate.gameObject.SetActive(true);
                }
            }
        }

        protected override void HideUI()
        {
            base.HideUI();
        }

        #region DUtils

        /// <summary>
        /// Destroys every row. Unity's Object.Destroy takes effect later in the frame, so each row
        /// is detached first to keep it out of TeamListRoot's children during the next reposition.
        /// </summary>
        protected void ClearTeamList()
        {
            foreach (ItemElem item in mItems.Values)
            {
                item.Root.parent = null;
                UnityEngine.Object.Destroy(item.Root.gameObject);
            }
            mItems.Clear();
        }

        /// <summary>
        /// Copies one team's data into a row's widgets and skips any label that was not found.
        /// Member capacity is fixed at 3, so 2 members shows "2/3".
        /// </summary>
        protected void UpdateTeamElemInfo(RepTeamListElem teamListElemInfo, ItemElem itemElem)
        {
            if (null != itemElem.LabelRank)
            {
                itemElem.LabelRank.text = teamListElemInfo.team_info_for_list.rank_num.ToString();
            }
            if (null != itemElem.LabelTeamName)
            {
                itemElem.LabelTeamName.text = teamListElemInfo.team_info_for_list.team_name;
            }
            if (null != itemElem.LabelLevel)
            {
                itemElem.LabelLevel.text = teamListElemInfo.team_info_for_list.level.ToString();
            }
            if (null != itemElem.LabelCount)
            {
                itemElem.LabelCount.text = teamListElemInfo.team_info_for_list.member_count.ToString() + "/" + 3.ToString();
            }
            if (null != itemElem.LabelLeaderName)
            {
                itemElem.LabelLeaderName.text = teamListElemInfo.team_info_for_list.leader_name;
            }

            if (null != itemElem.button)
            {
                if (null != itemElem.LabelButton)
                {
                    // A full team shows "-" on the button; otherwise TeamManager.GetStatusName
                    // turns is_apply into the label.
                    if (teamListElemInfo.team_info_for_list.member_count >= 3)
                    {
                        itemElem.LabelButton.text = "-";
                    }
                    else
                    {
                        itemElem.LabelButton.text = TeamManager.GetStatusName(teamListElemInfo.is_apply);
                    }
                }
                // Only a player without a team gets the join handler. Param keeps the team id so
                // OnClickJoinTeamButton can read it back.
                if (TeamManager.GetInstance().GetMyTeamInformation() == null)
                {
                    itemElem.button.mOnClickBtnEx = OnClickJoinTeamButton;
                    itemElem.button.Param = teamListElemInfo.team_info_for_list.obj_idx;
                }
                else
                {
                    itemElem.button.mOnClickBtn = null;
                }
            }
            // Keeps the data on the row for ShowCanJoinTeamList to read member_count later.
            itemElem.teamListElemInfo = teamListElemInfo;
        }

        /// <summary>
        /// Ignores null. A team id already in mItems reuses its row; a new id gets a cloned row.
        /// Either way UpdateTeamElemInfo then refreshes the contents.
        /// </summary>
        protected void AddOrUpdateTeamItem(RepTeamListElem teamListElemInfo)
        {
            if (teamListElemInfo == null)
            {
                return;
            }

            UInt64 id = teamListElemInfo.team_info_for_list.obj_idx;
            ItemElem itemElem = null;
            if (!mItems.TryGetValue(id, out itemElem))
            {
                // add item
                itemElem = new ItemElem();
                // The entry is stored before cloning, so with no template the row exists with null
                // widgets, which UpdateTeamElemInfo tolerates.
                mItems.Add(id, itemElem);

                if (null != TeamListItemObject)
                {
                    UnityEngine.GameObject TeamListItemCloneObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(TeamListItemObject);
                    // The rank is zero-padded to five digits, so rank 7 gives "Item00007" and the
                    // names sort in rank order. The name is set only when the row is created.
                    string itemName = "Item" + teamListElemInfo.team_info_for_list.rank_num.ToString("D5");
                    TeamListItemCloneObject.name = itemName;
                    // Setting transform.parent keeps the world transform, so the local scale and
                    // position are reset afterwards.
                    TeamListItemCloneObject.transform.parent = TeamListRoot;
                    TeamListItemCloneObject.transform.localScale = UnityEngine.Vector3.one;
                    TeamListItemCloneObject.transform.localPosition = UnityEngine.Vector3.zero;
                    TeamListItemCloneObject.layer = UnityEngine.LayerMask.NameToLayer("UI");
                    TeamListItemCloneObject.SetActive(true);

                    UnityEngine.Transform cloneTrans = null;
                    cloneTrans = TeamListItemCloneObject.transform.Find("LabelRank");
                    if (null != cloneTrans)
                    {
                        itemElem.LabelRank = cloneTrans.GetComponent<UILabel>();
                    }
                    cloneTrans = TeamListItemCloneObject.transform.Find("LabelTeamName");
                    if (null != cloneTrans)
                    {
                        itemElem.LabelTeamName = cloneTrans.GetComponent<UILabel>();
                    }
                    cloneTrans = TeamListItemCloneObject.transform.Find("LabelLevel");
                    if (null != cloneTrans)
                    {
                        itemElem.LabelLevel = cloneTrans.GetComponent<UILabel>();
                    }
                    cloneTrans = TeamListItemCloneObject.transform.Find("LabelCount");
                    if (null != cloneTrans)
                    {
                        itemElem.LabelCount = cloneTrans.GetComponent<UILabel>();
                    }
                    cloneTrans = TeamListItemCloneObject.transform.Find("LabelLeaderName");
                    if (null != cloneTrans)
                    {
                        itemElem.LabelLeaderName = cloneTrans.GetComponent<UILabel>();
                    }
                    cloneTrans = TeamListItemCloneObject.transform.Find("ButtonOp");
                    if (null != cloneTrans)
                    {
                        itemElem.button = cloneTrans.GetComponent<UIButton>();
                        // The button's text is the first UILabel found on ButtonOp or its
                        // children.
                        itemElem.LabelButton = cloneTrans.GetComponentInChildren<UILabel>();
                    }
                    itemElem.Root = TeamListItemCloneObject.transform;
                }
            }
            UpdateTeamElemInfo(teamListElemInfo, itemElem);
        }

        /// <summary>
        /// Rebuilds every row from TeamManager's list rather than merging into the old rows.
        /// </summary>
        protected void UpdateTeamList()
        {
            ClearTeamList();
            Dictionary<UInt64, RepTeamListElem> taems = TeamManager.GetInstance().GetTeamList();
            foreach (RepTeamListElem info in taems.Values)
            {
                AddOrUpdateTeamItem(info);
                // Ends up with the page of the last team enumerated. All ranks on one page give
                // the same value, for example ranks 11 to 20 all give 1. An empty list leaves
                // mCurrPage unchanged.
                mCurrPage = (info.team_info_for_list.rank_num - 1) / 10u;
            }
            // The rebuilt rows all start active, so a ticked filter is applied again here.
            if (null != CheckBoxShowCanJoin && CheckBoxShowCanJoin.isChecked)
            {
                ShowCanJoinTeamList(true);
            }
            if (null != TeamTable)
            {
                TeamTable.repositionNow = true;
            }
        }

        /// <summary>
        /// An id not in mItems is ignored. No reposition is asked for here.
        /// </summary>
        protected void RemoveTeamItem(UInt64 team_idx)
        {
            ItemElem item = null;
            if (mItems.TryGetValue(team_idx, out item))
            {
                if (null != item.Root)
                    UnityEngine.Object.Destroy(item.Root.gameObject);
                mItems.Remove(team_idx);
            }
        }

        /// <summary>
        /// UpdateTeamList reapplies the filter after rebuilding; a row added singly elsewhere starts
        /// active.
        /// </summary>
        protected void ShowCanJoinTeamList(bool isShowCanJoin)
        {
            foreach (ItemElem item in mItems.Values)
            {
                // Only full teams (3 or more members) are toggled. Passing false shows them again,
                // and rows with no data are left as they are.
                if (item.teamListElemInfo != null && item.teamListElemInfo.team_info_for_list.member_count >= 3)
                {
                    // 团队人数满
                    item.Root.gameObject.SetActive(!isShowCanJoin);
                }
            }
            // Asks the table to lay out again after the visibility changes.
            if (null != TeamTable)
            {
                TeamTable.repositionNow = true;
            }
        }

        #endregion

        #region UI Event
        /// <summary>
        /// A player who is in a team is sent to the team window as the main map's current child.
        /// Hide is only called when the player has no team.
        /// </summary>
        protected void OnClickCloseButton()
        {
            if (TeamManager.GetInstance().GetMyTeamInformation() != null)
            {
                UITeamWindow teamWindow = (UITeamWindow)UIManager.GetInstance().CreateWindow("UITeamWindow");
                UIMainmapWindow MainmapWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                if (MainmapWindow != null && teamWindow != null)
                {
                    MainmapWindow.SetCurChildWnd(teamWindow);
                    teamWindow.ChangeVisible();
                }
            }
            else
            {
                Hide();
            }
        }

        protected void OnClickCreateButton()
        {
            // The create window is made and added to the main map once. Later clicks only show the
            // cached window.
            if (null == mTeamCreateWindow)
            {
                UIMainmapWindow MainmapWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                UITeamCreateWindow teamCreateWindow = (UITeamCreateWindow)UIManager.GetInstance().CreateWindow("UITeamCreateWindow");
                if (null != MainmapWindow)
                {
                    MainmapWindow.AddChildWindow(teamCreateWindow);
                }
                mTeamCreateWindow = teamCreateWindow;
            }
            if (null != mTeamCreateWindow)
            {
                mTeamCreateWindow.Show();
            }
        }

        protected void OnClickPreviouPageButton()
        {
            // The guard keeps the unsigned page from wrapping below 0. mCurrPage itself only
            // changes when the reply rebuilds the list.
            if (mCurrPage > 0)
            {
                TeamManager.SendReqTeamList(mCurrPage - 1);
            }
        }

        protected void OnClickNextPageButton()
        {
            // The guard keeps mCurrPage + 1 from wrapping past uint.MaxValue.
            if (mCurrPage < uint.MaxValue)
            {
                TeamManager.SendReqTeamList(mCurrPage + 1);
            }
        }

        /// <summary>
        /// Toggles an application. It does nothing if the player already has a team or the button
        /// has no Param.
        /// </summary>
        protected void OnClickJoinTeamButton(UIButton sender)
        {
            if (TeamManager.GetInstance().GetMyTeamInformation() != null)
            {
                return;
            }

            if (null == sender || sender.Param == null)
            {
                return;
            }
            UInt64 team_idx = (UInt64)sender.Param;
            // The team is looked up again in TeamManager instead of trusting the row's copy; full
            // or unknown teams are ignored.
            RepTeamListElem teamInfo = TeamManager.GetInstance().GetTeamInfo(team_idx);
            if (teamInfo != null && teamInfo.team_info_for_list.member_count < 3)
            {
                // is_apply 0 sends an application; any other value cancels the existing one.
                if (teamInfo.is_apply == (byte)0)
                {
                    TeamManager.SendReqTeamApply(team_idx);
                }
                else
                {
                    TeamManager.SendReqTeamCancelApply(team_idx);
                }
            }
        }

        protected void OnStateChange_ShowCanJoin(bool selected)
        {
            ShowCanJoinTeamList(selected);
        }

        /// <summary>
        /// 团队列表更新回调
        /// </summary>
        void OnRepTeamListCallback()
        {
            UpdateTeamList();
        }
        /// <summary>
        /// Removes only that row; the others keep their place until the next rebuild.
        /// </summary>
        protected void OnRemoveTeamCallback(UInt64 team_idx)
        {
            RemoveTeamItem(team_idx);
        }

        /// <summary>
        /// 申请团队回调
        /// </summary>
        void OnApplyResultCallback(UInt64 team_idx, byte state)
        {
            // State 0 refreshes just that team's row; any other state rebuilds the whole list.
            if (state == (byte)0)
            {
                AddOrUpdateTeamItem(TeamManager.GetInstance().GetTeamInfo(team_idx));
            }
            else
            {
                UpdateTeamList();
            }
        }

        void OnUpdateMyTeamInfoCallback()
        {
            // Same rule as ResetVar: the create button shows only while the player has no team.
            if (TeamManager.GetInstance().GetMyTeamInformation() != null)
            {
                if (null != ButtonCreate)
                {
                    ButtonCreate.gameObject.SetActive(false);
                }
            }
            else
            {
                if (null != ButtonCreate)
                {
                    ButtonCreate.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Goes through the close handler, so if TeamManager already reports the player's team, the
        /// team window opens.
        /// </summary>
        protected void OnNotifyTeamCreateCallback()
        {
            OnClickCloseButton();
        }
        #endregion
        /// <summary>
        /// Lets TeamManager hide this window on request.
        /// </summary>
        private void HideTeamLikeWindowCallback()
        {
            this.Hide();
        }
        /// <summary>
        /// Widget references for one cloned row, plus the last data written to it. Any widget stays
        /// null if its child was not found.
        /// </summary>
        public class ItemElem
        {
            public UnityEngine.Transform Root = null;
            public UILabel LabelRank = null;
            public UILabel LabelTeamName = null;
            public UILabel LabelLevel = null;
            public UILabel LabelCount = null;
            public UILabel LabelLeaderName = null;
            public UIButton button = null;
            public UILabel LabelButton = null;

            public RepTeamListElem teamListElemInfo = null;
        }
    }
}
