using UnityEngine;
using System;
using System.Collections.Generic;
using zenvodor.app.item;
using ly;

namespace ly.ui{
	public class UITeamInfoWindow:UIBaseWindow {
		
		//////////////////////////////////////////////////////////////////////////
		public class TeamMateInfoElem
		{
			public Transform mRoot;
			public UIImageButton mActorButton;
			public UITexture mActorIconTex;
			public UILabel mNameLabel;
			public UILabel mVipLabel;
			public UILabel mLevelLabel;
			public UILabel mAtkDataLabel;
			public UILabel[] mBadgeNameLabels = new UILabel[6];
			public UInt32 mCharIdx;
		}
		
		public class ApplyerElem
		{
			public Transform mRoot;
			public UILabel mNameLabel;
			public UILabel mTypeLabel;
			public UILabel mLevelLabel;
			public UILabel mVipLabel;
			public UICheckbox mAddCheckbox;
			public UICheckbox mRemoveCheckbox;
		}

		// components of UITeamInfoWindow
		UIImageButton mCloseBtn;
		UIImageButton mConfirmBtn;
		UICheckbox[] mNavi = new UICheckbox[2];
		Transform[] mPage = new Transform[2];

		public bool mbFirstPage = true; //the first page is team window 
		
		private UITable mTeamMembersTable;
		UnityEngine.Object mTeamMemberItemObject;
		
		Dictionary<UInt32, TeamMateInfoElem> mTeamMembersDict = new Dictionary<uint, TeamMateInfoElem>();
		
		public UITable mApplyerTable;
		public UIMyScrollPanel mScrollPanel;
		UnityEngine.Object mApplyerListItemObject;
		Dictionary<UInt32, ApplyerElem> mApplyerItems = new Dictionary<UInt32, ApplyerElem>();
		
		UILabel mMaxApperCountLabel;
		
		/// <summary>
		/// These hold applicant ids in the order they were ticked. Add eviction depends on that
		/// order and always drops the first entry.
		/// </summary>
		LinkedList<UInt32> mReady2AddList = new LinkedList<UInt32>();
		LinkedList<UInt32> mReady2RemoveList = new LinkedList<UInt32>();
		
		/// <summary>
		/// This starts at 2 and is replaced from the member count when a leader opens the window or
		/// when membership changes.
		/// </summary>
		Int32 mMaxCanAddMember = 2;
		
		//////////////////////////////////////////////////////////////////////////
		public UITeamInfoWindow() {
			mPrefabName = "UITeamInfoWindow";
		}

		protected override void InitUI()
		{
			base.InitUI();

			mFadeInFlag = EFade.F_AlphaScrollUp;
			mFadeOutFlag = EFade.F_AlphaScrollDown;

			//// get component
			Transform t = mUIObject.transform.Find("Panel/common/ButtonClose");
			if (null != t) {
				mCloseBtn = t.GetComponent<UIImageButton>();
			}

			t = mUIObject.transform.Find("Panel/NaviRoot/TabRoot/Btn_tab0");
			if (null != t) {
				mNavi[0] = t.GetComponent<UICheckbox>();
			}
			
			t = mUIObject.transform.Find("Panel/NaviRoot/TabRoot/Btn_tab1");
			if (null != t) {
				mNavi[1] = t.GetComponent<UICheckbox>();
			}
			
			mPage[0] = mUIObject.transform.Find("Panel/PageRoot/Page_0");
			mPage[1] = mUIObject.transform.Find("Panel/PageRoot/Page_1");

			//////////////////////////////////////////
			if (null != mPage[0])
			{
				t = mPage[0].Find("TeamMembersTable");
				if (null != t){
					mTeamMembersTable = t.GetComponent<UITable>();
				}
				// The row template sits inside the table. It is hidden so it never shows as a row
				// itself, and each clone is activated after it is instantiated.
				mTeamMemberItemObject = mPage[0].Find("TeamMembersTable/TeammateInfo").gameObject;
				(mTeamMemberItemObject as GameObject).SetActive(false);
			}

			if (null != mPage[1])
			{
				t = (Transform)mPage[1].Find("PanelView/PanelTable");
				if (null != t){
					mApplyerTable = t.GetComponent<UITable>();
					mScrollPanel = t.GetComponent<UIMyScrollPanel>();
				}
				// The applicant row template is likewise hidden and used only as a source for
				// clones.
				mApplyerListItemObject = t.Find("UIApplyerListItem").gameObject;
				(mApplyerListItemObject as GameObject).SetActive(false);
				
				t = mPage[1].Find("Button_Confirm");
				if (null != t){
					mConfirmBtn = t.GetComponent<UIImageButton>();
				}

				t = mPage[1].Find("Label_MaxApperCount");
				if (null != t){
					mMaxApperCountLabel =  t.GetComponent<UILabel>();
				}
				if (null != mMaxApperCountLabel)
				{
					// This label always shows 10. No count is computed for it here.
					mMaxApperCountLabel.text = 10.ToString();
				}
			}
		}
		
		protected override void UnInitUI()
		{
			base.UnInitUI();
		}
		
		protected override void InitEvent()
		{
			base.InitEvent();

			if (null != mCloseBtn) {
				mCloseBtn.mOnClickBtn += OnClickCloseButton;
			}

			if (null != mConfirmBtn) {
				mConfirmBtn.mOnClickBtn += this.OnClickConfirmButton;
			}
			
			for (int i = 0; i < mNavi.Length; i++)
			{
				mNavi[i].onStateChange = OnStateChangePageChange;
			}

			// Every manager event subscribed here is detached in UnInitEvent, so a closed window
			// no longer receives team updates.
			TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback += OnNotifyTeamMemberInfoCallback;
			TeamManager.GetInstance().OnRepTeamMemberListCallback += OnRepTeamMemberListCallback;
			TeamManager.GetInstance().OnRemoveMemberCallback += OnRemoveMemberCallback;
			TeamManager.GetInstance().OnRemoveApplyMemberCallback += OnRemoveApplyMemberCallback;
			TeamManager.GetInstance().OnRepApplyListCallback += OnRepApplyListCallback;
			
		}
		
		protected override void UnInitEvent()
		{
			base.UnInitEvent();

			TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback -= OnNotifyTeamMemberInfoCallback;
			TeamManager.GetInstance().OnRepTeamMemberListCallback -= OnRepTeamMemberListCallback;
			TeamManager.GetInstance().OnRemoveMemberCallback -= OnRemoveMemberCallback;
			TeamManager.GetInstance().OnRemoveApplyMemberCallback -= OnRemoveApplyMemberCallback;
			TeamManager.GetInstance().OnRepApplyListCallback -= OnRepApplyListCallback;
			TeamManager.GetInstance().HideTeamLikeWindowCallback -= this.HideTeamLikeWindowCallback;

			if (null != mCloseBtn) {
				mCloseBtn.mOnClickBtn -= OnClickCloseButton;
			}
			
			if (null != mConfirmBtn) {
				mConfirmBtn.mOnClickBtn -= this.OnClickConfirmButton;
			}
		}
		
		protected override void ResetUI()
		{
			base.ResetUI();
		}
		
		protected override void ResetVar()
		{
			//send all request
			TeamManager.SendReqTeamMemberList();
			TeamManager.SendReqTeamApplyMemberList();
			
			base.ResetVar();
			
			UpdateAllTeamMemberInfo();
			UpdateApplyerList();
			
			if (null != mNavi[0])
			{
				mNavi[0].SetChecked = true;
			}

			zenvodor.app.team.TeamInformation team = TeamManager.GetInstance().GetMyTeamInformation();
			if (null != team){
				// The leader is the player whose obj_id matches leader_idx. If there is no team,
				// the tab state is left untouched.
				if (DBActor.LocalActorInfo.obj_id == team.leader_idx){
					Dictionary<UInt32, zenvodor.app.team.TeamMemberInfoForClient> teamMemberList = TeamManager.GetInstance().GetMemberList();
					if (null != teamMemberList)
					{
						// Free places are 3 minus the current member count. For example, 1 member
						// gives 2, and a full team of 3 gives 0, which blocks all further
						// acceptances.
						mMaxCanAddMember = 3 - teamMemberList.Count;
					}

					
					// For the leader, mbFirstPage decides which tab opens. The tab that is not
					// chosen has its page hidden and its checkbox cleared.
					if (mbFirstPage)
					{
						mPage[1].gameObject.SetActive(false);
						mNavi[0].SetChecked = true;
						mNavi[0].isChecked = true;
						
						mNavi[1].SetChecked = false;
						mNavi[1].isChecked = false;
					}
					else {
						mNavi[0].SetChecked = false;
						mNavi[0].isChecked = false;
						
						mPage[0].gameObject.SetActive(false);
						mNavi[1].SetChecked = true;
						
						mNavi[1].isChecked = true;
					}
				}else{
					// For anyone who is not the leader, the applicant tab and its page are hidden,
					// so only the member list can be reached.
					mNavi[1].gameObject.SetActive(false);
					mPage[1].gameObject.SetActive(false);
					
					mNavi[0].SetChecked = true;
					mNavi[0].isChecked = true;
				}
			}
		}
		
		protected override void HideUI()
		{
			base.HideUI();
		}
		
		protected void UpdateAllTeamMemberInfo()
		{
			Dictionary<UInt32, zenvodor.app.team.TeamMemberInfoForClient> memberDict = TeamManager.GetInstance().GetMemberList();
			if (null != memberDict)
			{
				foreach (zenvodor.app.team.TeamMemberInfoForClient item in memberDict.Values)
				{
					AddOrUpdateTeamMemberItem(item);
				}
				if (null != mTeamMembersTable){
					mTeamMembersTable.repositionNow = true;
				}
			}
		}
		
		protected void AddOrUpdateTeamMemberItem(zenvodor.app.team.TeamMemberInfoForClient teamMemberInfo)
		{
			if (null == teamMemberInfo){
				return;
			}

			uint charId = teamMemberInfo.char_idx;

			TeamMateInfoElem tmpInfo = null;
			
			// Rows are keyed by char_idx. An existing row is only refreshed, so repeated updates
			// for the same member never duplicate a row.
			if (!mTeamMembersDict.TryGetValue(charId, out tmpInfo))
			{
				tmpInfo = new TeamMateInfoElem();
				mTeamMembersDict.Add(charId, tmpInfo);
				
				//create a new items
				if (null != mTeamMemberItemObject)
				{
					GameObject item = UnityEngine.Object.Instantiate(mTeamMemberItemObject) as GameObject;
					string itemName = null;
					if (teamMemberInfo.char_idx == DBActor.LocalActorInfo.obj_id){
						// The local player's row is always named Item00000, while other rows use
						// their zero-padded char_idx. If the table sorts by name, the local
						// player's row comes first.
						itemName = "Item" + 0.ToString("D5");
					}else{
						itemName = "Item" + teamMemberInfo.char_idx.ToString("D5");
					}
					item.name = itemName;
					item.transform.parent = mTeamMembersTable.transform;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = Vector3.zero;
					item.layer = LayerMask.NameToLayer("UI");
					item.SetActive(true);
					
					Transform tmpTran = null;
					tmpInfo.mRoot = item.transform;
					
					tmpTran = item.transform.Find("Icon_Button");
					if (null != tmpTran){
						tmpInfo.mActorButton = tmpTran.GetComponent<UIImageButton>();
						// Only other players' icons get a click handler and carry their member
						// info in Param. The local player's icon stays inert, so no one can be
						// asked to expel themselves.
						if (teamMemberInfo.char_idx != DBActor.LocalActorInfo.obj_id){
							tmpInfo.mActorButton.Param = teamMemberInfo;
							tmpInfo.mActorButton.mOnClickBtnEx += OnClickTickTeamButton;
						}
						tmpTran = item.transform.Find("Icon_Button/Sprite_Icon");
						if (null != tmpTran){
							tmpInfo.mActorIconTex = tmpTran.GetComponent<UITexture>();
						}
					}
					
					tmpTran = item.transform.Find("Label_Name");
					if (null != tmpTran){
						tmpInfo.mNameLabel = tmpTran.GetComponent<UILabel>();
					}
					
					tmpTran = item.transform.Find("Label_VIP");
					if (null != tmpTran){
						tmpInfo.mVipLabel = tmpTran.GetComponent<UILabel>();
					}
					
					tmpTran = item.transform.Find("Label_Level");
					if (null != tmpTran){
						tmpInfo.mLevelLabel = tmpTran.GetComponent<UILabel>();
					}
					
					tmpTran = item.transform.Find("Label_Atk");
					if (null != tmpTran){
						tmpInfo.mAtkDataLabel = tmpTran.GetComponent<UILabel>();
					}
					
					for (int i = 0 ; i < 6; i++)
					{
						tmpTran = item.transform.Find(string.Format("Grid/item_{0}/Label_BadgeName", i));
						if (null != tmpTran){
							tmpInfo.mBadgeNameLabels[i] = tmpTran.GetComponent<UILabel>();
						}
					}
				}
			}
			
			UpdateTeamMemberInfo(teamMemberInfo, tmpInfo);
		}
		
		protected void UpdateTeamMemberInfo(zenvodor.app.team.TeamMemberInfoForClient teamMemberInfo,
		                                    TeamMateInfoElem teamMateElemInfo)
		{
			if (null == teamMemberInfo || null == teamMateElemInfo){
				return;
			}
			
			teamMateElemInfo.mCharIdx = teamMemberInfo.char_idx;
			
			if (null != teamMateElemInfo.mNameLabel)
			{
				teamMateElemInfo.mNameLabel.text = teamMemberInfo.char_name;
			}
			
			if (null != teamMateElemInfo.mVipLabel)
			{
				// VIP always shows "0". No VIP value is read from the member data.
				teamMateElemInfo.mVipLabel.text = "0";
			}
			
			if (null != teamMateElemInfo.mLevelLabel)
			{
				teamMateElemInfo.mLevelLabel.text = teamMemberInfo.char_level.ToString();
			}
			
			if (null != teamMateElemInfo.mAtkDataLabel)
			{
				teamMateElemInfo.mAtkDataLabel.text = teamMemberInfo.power_value.ToString();
			}
			
			if (null != teamMateElemInfo.mActorIconTex)
			{
				ItemManager.GetInstance().GetItemIcon(teamMateElemInfo.mActorIconTex,
				                       DBActor.GetInstance().GetIconByVocation((byte)teamMemberInfo.char_vocation));
			}

			// There are always exactly six badge labels. Slots at or beyond badge_slot_count are
			// hidden. A slot within range with item id 0 is cleared but stays visible. A filled
			// slot is shown again and labelled with a quality colour, name and level.
			for (int i = 0; i < 6; ++i )
			{
				if (i < teamMemberInfo.badge.badge_slot_count){
					if (teamMemberInfo.badge.badge_items[i] != 0)
					{
						ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(teamMemberInfo.badge.badge_items[i]);
						// If the item id is not found in the item table, the label keeps whatever
						// it showed before.
						if (null != itemInfo && null != teamMateElemInfo.mBadgeNameLabels[i])
						{
							teamMateElemInfo.mBadgeNameLabels[i].gameObject.SetActive(true);
							teamMateElemInfo.mBadgeNameLabels[i].text = string.Format("{0}{1}[-] {2}级",
							                                                          ItemManager.GetInstance().GetItemNameColorByQuality(itemInfo.quality),
							                                                          itemInfo.name,
							                                                          itemInfo.item_level);
						}

					}else if (null != teamMateElemInfo.mBadgeNameLabels[i])
					{
						teamMateElemInfo.mBadgeNameLabels[i].text = "";
					}
				}else if (null != teamMateElemInfo.mBadgeNameLabels[i])
				{
					teamMateElemInfo.mBadgeNameLabels[i].gameObject.SetActive(false);
				}
			}
		}
		
		protected void OnClickTickTeamButton(UIImageButton caller)
		{
			// Only the leader may expel. For anyone else the click is silently ignored.
			if (!TeamManager.GetInstance().IsLeader()){
				return;
			}
			
			zenvodor.app.team.TeamMemberInfoForClient memberInfo = (zenvodor.app.team.TeamMemberInfoForClient)caller.Param;
			
			// This repeats the self check, because the handler reads Param as the member to expel.
			if (memberInfo.char_idx == DBActor.LocalActorInfo.obj_id){
				return;
			}
			
			string message = string.Format("是否将[ff9900]{0}[ffffff]踢出战队?", memberInfo.char_name);
			UIManager.GetInstance().ShowNoticeDlg(message, OnConfirmTickTeam, null, memberInfo.char_idx);
			
		}
		
		protected void OnConfirmTickTeam(System.Object arg)
		{
			// The argument is the char_idx passed as user data to ShowNoticeDlg in
			// OnClickTickTeamButton.
			UInt32 char_idx = (System.UInt32)arg;
			TeamManager.SendReqTeamLeave(char_idx);
		}
		
		protected void RemoveTeamMemberItem(UInt32 char_idx)
		{
			TeamMateInfoElem tempElem = null;
			if (mTeamMembersDict.TryGetValue(char_idx, out tempElem))
			{
				if (null != tempElem.mRoot)
				{
					UnityEngine.Object.Destroy(tempElem.mRoot.gameObject);
				}
				// The dictionary entry is dropped together with the row, so a later update for
				// this player builds a fresh row.
				mTeamMembersDict.Remove(char_idx);
				
				if (null != mTeamMembersTable)
				{
					mTeamMembersTable.repositionNow = true;
				}
			}
		}
		
		//////////////////////////////////////////////////////////////////////////
		// apply member list
		protected void UpdateApplyerList()
		{
			Dictionary<UInt32, zenvodor.app.team.MemberBaseInfo> applyDict = TeamManager.GetInstance().GetApplyMemberList();
			if (null != applyDict)
			{
				foreach (zenvodor.app.team.MemberBaseInfo item in applyDict.Values)
				{
					AddOrUpdateApplyerListItem(item);
				}
				if (null != mApplyerTable){
					mApplyerTable.repositionNow = true;
				}
			}
		}
		
		protected void AddOrUpdateApplyerListItem(zenvodor.app.team.MemberBaseInfo applyMemberInfo)
		{
			if (null == applyMemberInfo){
				return;
			}
			
			uint charId = applyMemberInfo.char_idx;
			ApplyerElem tempInfo = null;
			
			// Applicant rows follow the same rule as member rows: one per char_idx, refreshed in
			// place after creation.
			if (!mApplyerItems.TryGetValue(charId, out tempInfo))
			{
				tempInfo = new ApplyerElem();
				mApplyerItems.Add(charId, tempInfo);
				
				if (null != mApplyerListItemObject)
				{
					GameObject item = UnityEngine.Object.Instantiate(mApplyerListItemObject) as GameObject;
					string itemName = "Item" + charId.ToString("D5");
					item.name = itemName;
					// Applicant rows are parented to the scroll panel's transform, which is the
					// same object as mApplyerTable.
					item.transform.parent = mScrollPanel.transform;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = Vector3.zero;
					item.layer = LayerMask.NameToLayer("UI");
					item.SetActive(true);
					
					Transform tmpTran = null;
					
					tmpTran = item.transform.Find("Label_Level");
					if (null != tmpTran){
						tempInfo.mLevelLabel = tmpTran.GetComponent<UILabel>();
					}
					
					tmpTran = item.transform.Find("Label_Name");
					if (null != tmpTran){
						tempInfo.mNameLabel = tmpTran.GetComponent<UILabel>();
					}
					
					tmpTran = item.transform.Find("Label_Type");
					if (null != tmpTran){
						tempInfo.mTypeLabel = tmpTran.GetComponent<UILabel>();
					}
					
					tmpTran = item.transform.Find("Label_Vip");
					if (null != tmpTran){
						tempInfo.mVipLabel = tmpTran.GetComponent<UILabel>();
					}
					
					tmpTran = item.transform.Find("RadioRoot/Checkbox_Add");
					if (null != tmpTran){
						tempInfo.mAddCheckbox = tmpTran.GetComponent<UICheckbox>();
					}
					
					tmpTran = item.transform.Find("RadioRoot/Checkbox_Remove");
					if (null != tmpTran){
						tempInfo.mRemoveCheckbox = tmpTran.GetComponent<UICheckbox>();
					}
					
					tempInfo.mRoot = item.transform;
					
				}
			}
			
			UpdateApplyerListItemInfo(applyMemberInfo, tempInfo);
		}
		
		protected void UpdateApplyerListItemInfo(zenvodor.app.team.MemberBaseInfo applyMemberInfo,
		                                         ApplyerElem applyerListElem)
		{
			if (null == applyMemberInfo || null == applyerListElem){
				return;
			}
			
			if (null != applyerListElem.mNameLabel)
			{
				applyerListElem.mNameLabel.text = applyMemberInfo.char_name;
			}
			
			if (null != applyerListElem.mTypeLabel)
			{
				applyerListElem.mTypeLabel.text = ItemManager.GetVocationName((byte)applyMemberInfo.char_vocation);
			}
			
			if (null != applyerListElem.mLevelLabel)
			{
				applyerListElem.mLevelLabel.text = applyMemberInfo.char_level.ToString();
			}
			
			if (null != applyerListElem.mVipLabel)
			{
				// VIP always shows "0" for applicants as well.
				applyerListElem.mVipLabel.text = "0";
			}
			
			if (null != applyerListElem.mAddCheckbox)
			{
				applyerListElem.mAddCheckbox.Param = applyMemberInfo.char_idx;
				applyerListElem.mAddCheckbox.onStateChange = OnStateChangeAddCheckbox;
				// Each refresh unticks both boxes and sets up the handlers again. Param holds the
				// applicant's char_idx, which the handlers read through UICheckbox.current.
				applyerListElem.mAddCheckbox.SetChecked = false;
			}
			
			if (null != applyerListElem.mRemoveCheckbox)
			{
				applyerListElem.mRemoveCheckbox.Param = applyMemberInfo.char_idx;
				applyerListElem.mRemoveCheckbox.onStateChange = OnStateChangeRemoveCheckbox;
				applyerListElem.mRemoveCheckbox.SetChecked = false;
			}
		}
		
		protected void RemoveApplyerListItem(UInt32 char_idx)
		{
			ApplyerElem tempElem = null;
			if (mApplyerItems.TryGetValue(char_idx, out tempElem))
			{
				if (null != tempElem.mRoot)
				{
					UnityEngine.Object.Destroy(tempElem.mRoot.gameObject);
				}
				
				mApplyerItems.Remove(char_idx);
				if (null != mApplyerTable)
				{
					mApplyerTable.repositionNow = true;
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////
		// callback
		private void OnClickCloseButton()
		{
			// Closing does not hide this window directly. It makes the team window the main map's
			// current child and toggles that window's visibility.
			UITeamWindow teamWindow = (UITeamWindow)UIManager.GetInstance().CreateWindow("UITeamWindow");
			UIMainmapWindow teamInfoWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
			
			if (null != teamInfoWindow && null != teamWindow){
				teamInfoWindow.SetCurChildWnd(teamWindow);
				teamWindow.ChangeVisible();
			}

		}
		private void HideTeamLikeWindowCallback()
		{
			UITeamWindow teamWindow = (UITeamWindow)UIManager.GetInstance().CreateWindow("UITeamWindow");
			UIMainmapWindow teamInfoWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
			
			if (null != teamInfoWindow && null != teamWindow){
				teamInfoWindow.SetCurChildWnd(teamWindow);
				teamWindow.Hide();
			}
		}

		private void OnClickConfirmButton()
		{
			// Agree requests are sent before refuse requests. A player ticked in both lists gets
			// both requests, in that order. Nothing here clears either list after sending.
			foreach (UInt32 item in mReady2AddList)
			{
				TeamManager.SendReqTeamHandleApply(item, (int)zenvodor.data.TeamHandleType.THT_agree);
			}
			
			foreach (UInt32 item in mReady2RemoveList)
			{
				TeamManager.SendReqTeamHandleApply(item, (int)zenvodor.data.TeamHandleType.THT_refuse);
			}
		}
		
		private void OnStateChangeAddCheckbox(bool state)
		{
			// With no free places left, any tick or untick is ignored and only a notice is shown.
			// The pending add list is left as it was.
			if (mMaxCanAddMember == 0) {
				UINotifyMessageManager.GetInstance().ShowMessage("战队成员已达到上限!");
				return ;
			}
			
			UInt32 charId = (System.UInt32)UICheckbox.current.Param;

			if (state)
			{
				if (!mReady2AddList.Contains(charId))
				{
					mReady2AddList.AddLast(charId);
				}
			}else {
				if (mReady2AddList.Contains(charId))
				{
					mReady2AddList.Remove(charId);
				}
			}

			// If ticking this box takes the selection over the cap, the oldest pick is dropped and
			// its box is unticked. For example, with 1 member the cap is 2; ticking A, B and then
			// C leaves B and C selected, and A's box is cleared.
			if (mReady2AddList.Count > mMaxCanAddMember)
			{
				charId = mReady2AddList.First.Value;
				mReady2AddList.RemoveFirst();
				ApplyerElem tempElem = null;
				if (mApplyerItems.TryGetValue(charId, out tempElem))
				{
					if (null != tempElem.mAddCheckbox)
					{
						tempElem.mAddCheckbox.SetChecked = false;
					}
				}
			}
		}
		
		private void OnStateChangeRemoveCheckbox(bool state)
		{
			UInt32 charId = (UInt32)UICheckbox.current.Param;
			if (state)
			{
				if (!mReady2RemoveList.Contains(charId))
				{
					mReady2RemoveList.AddLast(charId);
				}
			}else {
				if (mReady2RemoveList.Contains(charId))
				{
					mReady2RemoveList.Remove(charId);
				}
			}
		}
		
		protected void OnStateChangePageChange(bool state)
		{

		}
		
		protected void OnRepTeamMemberListCallback()
		{
			UpdateAllTeamMemberInfo();
		}
		
		protected void OnRepApplyListCallback()
		{
			UpdateApplyerList();
		}
		
		protected void OnNotifyTeamMemberInfoCallback(UInt32 char_idx)
		{
			zenvodor.app.team.TeamMemberInfoForClient teamMemberInfo = TeamManager.GetInstance().GetMemberInfo(char_idx);
			AddOrUpdateTeamMemberItem(teamMemberInfo);
			// A single member update may add a new row, so the table is asked to lay itself out
			// again.
			if (null != mTeamMembersTable)
			{
				mTeamMembersTable.repositionNow = true;
			}

			Dictionary<UInt32, zenvodor.app.team.TeamMemberInfoForClient> teamMemberList = TeamManager.GetInstance().GetMemberList();
			if (null != teamMemberList)
			{
				// A member update can change the member count, so the free-place cap is recomputed
				// here. It uses the same rule: 3 minus the count.
				mMaxCanAddMember = 3 - teamMemberList.Count;
			}


		}
		
		protected void OnRemoveMemberCallback(UInt32 char_idx)
		{
			this.RemoveTeamMemberItem(char_idx);

			Dictionary<UInt32, zenvodor.app.team.TeamMemberInfoForClient> teamMemberList = TeamManager.GetInstance().GetMemberList();
			if (null != teamMemberList)
			{
				// This recomputes the cap after a removal. For example, going from 3 members to 2
				// raises it from 0 to 1.
				mMaxCanAddMember = 3 - teamMemberList.Count;
			}
		}
		
		protected void OnRemoveApplyMemberCallback(UInt32 char_idx)
		{
			this.RemoveApplyerListItem(char_idx);
		}
	}
}
