/*
 * Shows the current team room from the hall: the room number, the bound instance name, and one
 * grid slot per member with leader mark, ready state, closed-seat mark, level, portrait and
 * network delay. ResetVar rebuilds all of this from UIHallMgr's CurTeamInfo and GVEGroup. The
 * member, seat and team-list event handlers run ResetVar again, and a destroyed team or a kick
 * hides the window. Button clicks only send requests through NetClient, and the view changes only
 * when the matching client events fire. A ping timer made in ResetUI and destroyed in HideUI or
 * UnInitUI polls PingTime, while OnPingTimeNotify rewrites just the delay labels.
 */
using UnityEngine;
using ly;
using Net;
using zenvodor.app.groupdef;
using static zenvodor.protocol.c2ss;

namespace ly.ui
{
	public class UIRoomWindow : UIBaseWindow
	{
		private UIImageButton mCloseBtn;
		private UIImageButton mReadyBtn;
		private UIImageButton mStartBtn;
		private UIImageButton mFindBtn;
		
		private UILabel mInstanceName;
		private UILabel mRoomNum;
		
		private UIItemListGrid mPlayerGrid;
		
		/// <summary>
		/// Set by ResetVar when the local player's obj_idx equals the team's group_leader_idx. It
		/// decides whether the Ready or the Start button is shown and whether slot buttons respond
		/// to clicks.
		/// </summary>
		private bool isLeader;
		/// <summary>
		/// The local player's slot_status as last read in ResetVar, copied only for a non-leader.
		/// It picks the ready button caption, but OnClickReadyBtn reads the team info again instead
		/// of using it.
		/// </summary>
		private byte mReadyStatus;
		/// <summary>
		/// True once the current team ID was found in GVEGroup. ResetUI clears it, and while it is
		/// false OnTeamListChanged keeps calling ResetVar so the instance name can fill in later.
		/// </summary>
		private bool mGetTeamInfoSucc;

        private Timer mBtnTimer;

        /// <summary>
        /// Gates OnPingTimeUpdate. It is set together with the timer in ResetUI and cleared in
        /// HideUI and UnInitUI, so a timer tick after hiding does not poll PingTime.
        /// </summary>
        private bool mCanPing;
        private Timer mPingTimer;

        /// <summary>
        /// Chat window created next to this one in InitUI and layered in front of it on z.
        /// </summary>
        private UIChatWindow mChatWnd;

		public UIRoomWindow() 
		{
			mPrefabName = "UIRoomWindow";
			isLeader = false;
		}
		
		/// <summary>
		/// Caches each widget by its child name, so these names must match the prefab hierarchy.
		/// </summary>
		protected override void InitUI()
		{
			base.InitUI();
			
			GameObject tmpObj;
			
			tmpObj = FindChild("CloseBtn");
			mCloseBtn = tmpObj.GetComponent<UIImageButton>();
			
			tmpObj = FindChild("ReadyBtn");
			mReadyBtn = tmpObj.GetComponent<UIImageButton>();
			
			tmpObj = FindChild("FindBtn");
			mFindBtn = tmpObj.GetComponent<UIImageButton>();
			
			tmpObj = FindChild("StartBtn");
			mStartBtn = tmpObj.GetComponent<UIImageButton>();
			
			tmpObj = FindChild("PlayerGrid");
			mPlayerGrid = tmpObj.GetComponent<UIItemListGrid>();
			
			tmpObj = FindChild("InstanceName");
			mInstanceName = tmpObj.GetComponent<UILabel>();
			tmpObj = FindChild("RoomNum");
			mRoomNum = tmpObj.GetComponent<UILabel>();

            // Re-layers the chat window. Its panel sits 1 unit lower on z than this window (a room
            // at z 0 puts the chat at -1). Its toggle button moves to (20, 10, -2) and its chat
            // panel to z -15, then the chat is shown with its notice hidden.
            mChatWnd = (UIChatWindow)UIManager.GetInstance().CreateWindow("UIChatWindow");
            if (mChatWnd != null)
            {
                // 面板移动
                float zOffset = mUIObject.transform.localPosition.z;
                Vector3 localPos = mChatWnd.UIObject.transform.localPosition;
                localPos.z = zOffset - 1.00f;
                mChatWnd.UIObject.transform.localPosition = localPos;

                // 按钮移动
                Transform tmpTransform = mChatWnd.FindChild("ChatBtnPos").transform;
                localPos = tmpTransform.localPosition;
                localPos.x = 20.00f;
                localPos.y = 10.00f;
                localPos.z = -2.00f;
                tmpTransform.localPosition = localPos;

                // 窗口移动
                tmpTransform = mChatWnd.FindChild("ChatWindow").transform;
                localPos = tmpTransform.localPosition;
                localPos.z = -15.00f;
                tmpTransform.localPosition = localPos;

                // 显示聊天窗口
                mChatWnd.Show();
                mChatWnd.SetChatNoticeVisible(false);
            }
		}
		
		/// <summary>
		/// Stops ping polling here as well, so it ends even when HideUI did not run first.
		/// </summary>
		protected override void UnInitUI()
		{
			base.UnInitUI();

            if (mPingTimer != null)
            {
                mPingTimer.Destroy();
                mPingTimer = null;
            }
            mCanPing = false;
		}
		
		/// <summary>
		/// Wires the four buttons and subscribes seven client events plus the server cooldown
		/// removal event. Each pairing is undone in UnInitEvent with the same handler, so no
		/// callback reaches a torn-down window.
		/// </summary>
		protected override void InitEvent()
		{
			base.InitEvent();
			
			mCloseBtn.mOnClickBtn = OnClickCloseBtn;
			mReadyBtn.mOnClickBtn = OnClickReadyBtn;
			mStartBtn.mOnClickBtn = OnClickStartBtn;
			mFindBtn.mOnClickBtn = OnClickFindBtn;

			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_TEAM_ADDMEMBER, OnAddMember);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_TEAM_REMOVEMEMBER, OnDelMember);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_TEAM_DESTROY, OnDestroyTeam);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_BEKICKAWAY, OnBeKickAway);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_TEAM_SITESTATE_UPDATE, OnSiteStateUpdate);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_HALL_TEAMLIST_CHANGE, OnTeamListChanged);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PINGTIME_NOTIFY, OnPingTimeNotify);

            // OnCDTimeUp receives the id of each removed cooldown and reacts only to 1005, the
            // same id ResetVar checks before enabling Find.
            Game.GetInstance().mServerCDCtrl.mkEventCtrl.SubscribeEvent(CooldownCtrl.CDEvent.CDE_RemoveCD, OnCDTimeUp);
		}
		
		
		protected override void UnInitEvent()
		{
			base.UnInitEvent();
			
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_TEAM_ADDMEMBER, OnAddMember);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_TEAM_REMOVEMEMBER, OnDelMember);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_TEAM_DESTROY, OnDestroyTeam);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_BEKICKAWAY, OnBeKickAway);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_TEAM_SITESTATE_UPDATE, OnSiteStateUpdate);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_HALL_TEAMLIST_CHANGE, OnTeamListChanged);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PINGTIME_NOTIFY, OnPingTimeNotify);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CD_TIMEUP, OnCDTimeUp);

            Game.GetInstance().mServerCDCtrl.mkEventCtrl.UnSubscribeEvent(CooldownCtrl.CDEvent.CDE_RemoveCD, OnCDTimeUp);
			
			mCloseBtn.mOnClickBtn = null;
			mReadyBtn.mOnClickBtn = null;
			mStartBtn.mOnClickBtn = null;
			mFindBtn.mOnClickBtn = null;
		}
		
		/// <summary>
		/// Replaces any running ping timer with a new one that calls OnPingTimeUpdate, turns
		/// polling on, and forces the GVEGroup lookup in ResetVar to be retried.
		/// </summary>
		protected override void ResetUI()
		{
			base.ResetUI();

            if (mPingTimer != null)
            {
                mPingTimer.Destroy();
            }
            mPingTimer = new Timer(30000, true, 1000.0f, this.OnPingTimeUpdate);
            mCanPing = true;

			mGetTeamInfoSucc = false;
		}
		
		/// <summary>
		/// Rebuilds the whole room from UIHallMgr.CurTeamInfo. The member-added, member-removed,
		/// seat-state and team-list handlers call it again.
		/// </summary>
		protected override void ResetVar()
		{
			base.ResetVar();
			
			
			TeamInfo tmpInfo = UIHallMgr.GetInstance().CurTeamInfo;
			// curTeamID is zero-based, so team 0 is shown as room 1.
			mRoomNum.text = (tmpInfo.curTeamID + 1).ToString();
			var groups = UIHallMgr.GetInstance().GVEGroup;
			RoomGVEGroupInfoForClient tmpInfo2;
			// If the team is not in GVEGroup yet, the instance label keeps its previous text.
			// OnTeamListChanged then calls back here until the lookup succeeds.
			mGetTeamInfoSucc = groups.TryGetValue(tmpInfo.curTeamID, out tmpInfo2);
			if (mGetTeamInfoSucc == true) {
				DBInstance dbInstance = DBManager.GetInstance().GetDB<DBInstance>();
				DBInstance.Instance instanceCfg = dbInstance.GetInstance(tmpInfo2.bind_instance_scene_type_idx);
				if (instanceCfg != null)
				{
					mInstanceName.text = string.Format("副本: {0}   难度：困难", instanceCfg.mName);
				}
			}
	
			// The leader sees Start, and Find is enabled only when no cooldown 1005 instance
			// exists; while that cooldown runs, Find keeps its current state. Other members see
			// Ready and a disabled Find button.
			if (tmpInfo.group_leader_idx == Game.GetInstance().LocalPlayerID.obj_idx)
			{
				mReadyBtn.gameObject.SetActive(false);
				mStartBtn.gameObject.SetActive(true);
				CooldownCtrl serverCDCtrl = Game.GetInstance().mServerCDCtrl;
				if (serverCDCtrl.GetCDInstance(1005) == null)
				{
					mFindBtn.isEnabled = true;
				}
				isLeader = true;
			}
			else
			{
				mReadyBtn.gameObject.SetActive(true);
				mStartBtn.gameObject.SetActive(false);
				mFindBtn.isEnabled = false;
				isLeader = false;
			}
	
			int tmpCount = mPlayerGrid.GetItemCount();
			MemberInfo tmpMemberInfo;
			Transform tmpItem;
			Transform tmpTransform;
			UIButton tmpBtn;
			UILabel tmpLabel;
			UITexture tmpTex;
			UILabel tmpLabel2;
			UILabel tmpLabel4;
			UILabel tmpLabel5;
			float tmpDelayTime;
			string tmpIconName;

            // Pairs members with grid items in slot order. The method returns at the first index
            // past the grid's item count, so members beyond the grid are not drawn.
            for (int i = 0; i < tmpInfo.member_info.GetLength(0); ++i)
            {
                if (i >= tmpCount)
                {
                    return;
                }

                tmpMemberInfo = tmpInfo.member_info[i];
                // Only a non-leader updates the ready caption: slot_status 2 shows the
                // cancel-ready text and any other status shows the ready text.
                if (tmpMemberInfo.char_idx == Game.GetInstance().LocalPlayerID.obj_idx && !isLeader)
                {
                    mReadyStatus = tmpMemberInfo.slot_status;
                    if (mReadyStatus == 0x2)
                    {
                        mReadyBtn.transform.FindChild("Label").GetComponent<UILabel>().text = "取消准备";
                    }
                    else
                    {
                        mReadyBtn.transform.FindChild("Label").GetComponent<UILabel>().text = "准备";
                    }
                }

                tmpItem = mPlayerGrid.GetItem(i).transform;

                // Status 3 shows the SiteDisable overlay and status 0 hides it. Statuses 1 and 2
                // leave the overlay as it was.
                tmpTransform = tmpItem.FindChild("SiteDisable");
                if (tmpMemberInfo.slot_status == 3)
                {
                    tmpTransform.gameObject.SetActive(true);
                }
                else if (tmpMemberInfo.slot_status == 0)
                {
                    tmpTransform.gameObject.SetActive(false);
                }

                // The ready marker shows only for status 2; every other status hides it.
                tmpTransform = tmpItem.FindChild("ReadyLabel");
                if (tmpMemberInfo.slot_status == 2)
                {
                    tmpTransform.gameObject.SetActive(true);
                }
                else if (tmpMemberInfo.slot_status == 1)
                {
                    tmpTransform.gameObject.SetActive(false);
                }
                else
                {
                    tmpTransform.gameObject.SetActive(false);
                }

                tmpBtn = tmpItem.GetComponent<UIButton>();
                // 只有队长可以踢人
                if (isLeader && tmpMemberInfo.char_idx != tmpInfo.group_leader_idx)
                {
                    tmpBtn.isEnabled = true;
                    tmpBtn.mOnClickBtnEx = OnClickRemovePlayerBtn;
                    tmpBtn.Param = i;
                }
                else
                {
                    tmpBtn.mOnClickBtnEx = null;
                    tmpBtn.isEnabled = false;
                }

                if (tmpMemberInfo.char_idx == tmpInfo.group_leader_idx)
                {
                    tmpTransform = tmpItem.FindChild("Master");
                    tmpTransform.gameObject.SetActive(true);
                }
                else
                {
                    tmpTransform = tmpItem.FindChild("Master");
                    tmpTransform.gameObject.SetActive(false);
                }

                tmpLabel = tmpItem.FindChild("PlayerName").GetComponent<UILabel>();
                tmpLabel2 = tmpItem.FindChild("PlayerLevel").GetComponent<UILabel>();
                tmpLabel4 = tmpItem.FindChild("NetPing").GetComponent<UILabel>();
                tmpLabel5 = tmpItem.FindChild("NetStatus").GetComponent<UILabel>();
                tmpTex = tmpItem.FindChild("PlayerImg").GetComponent<UITexture>();
                // char_idx 0 marks an empty slot. Its name, level, delay labels and portrait are
                // hidden.
                if (tmpMemberInfo.char_idx != 0)
                {
                    tmpLabel.gameObject.SetActive(true);
                    tmpLabel2.gameObject.SetActive(true);
                    tmpLabel4.gameObject.SetActive(true);
                    tmpLabel5.gameObject.SetActive(true);
                    tmpTex.gameObject.SetActive(true);

                    tmpLabel.text = tmpMemberInfo.char_name;
                    tmpLabel2.text = string.Format("Lv{0}", tmpMemberInfo.last_level);

                    // Other members' delays come from PingTime per character. The local value is
                    // DelayTime multiplied by 1000, so both use the same millisecond bands.
                    if (tmpMemberInfo.char_idx != Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        tmpDelayTime = PingTime.GetInstance().GetPlayerDelayTime(tmpMemberInfo.char_idx);
                    }
                    else
                    {
                        tmpDelayTime = PingTime.GetInstance().DelayTime * 1000.0f;
                    }

                    // Bands: below 0 prints the number with the unknown text, below 40 is smooth,
                    // 40 up to below 70 is normal, and 70 or more is poor, each with its own color
                    // tag. For example, 55.9 prints 55ms as normal because the int cast truncates.
                    if (tmpDelayTime < 0.0f)
                    {
                        tmpLabel4.text = string.Format("[146f0f]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[146f0f]未知[-]";
                    }
                    else if (tmpDelayTime < 40.0f)
                    {
                        tmpLabel4.text = string.Format("[146f0f]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[146f0f]流畅[-]";
                    }
                    else if (tmpDelayTime < 70.0f)
                    {
                        tmpLabel4.text = string.Format("[fa8c00]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[fa8c00]正常[-]";
                    }
                    else
                    {
                        tmpLabel4.text = string.Format("[ff0000]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[ff0000]较差[-]";
                    }



                    // The portrait icon name is derived from the member's type_idx, and
                    // ItemManager fills the texture with it.
                    tmpIconName = UIManager.GetPlayerIcon(tmpMemberInfo.type_idx, 0x1);
                    ItemManager.GetInstance().GetItemIcon(tmpTex, tmpIconName);
                }
                else
                {
                    tmpLabel.gameObject.SetActive(false);
                    tmpLabel2.gameObject.SetActive(false);
                    tmpLabel4.gameObject.SetActive(false);
                    tmpLabel5.gameObject.SetActive(false);
                    tmpTex.gameObject.SetActive(false);
                }
            }
		}
		
		
		/// <summary>
		/// Timer callback; PingTime.Update runs only while mCanPing is set.
		/// </summary>
		public void OnPingTimeUpdate(float remainTime)
        {
			if (mCanPing)
			{
				PingTime.GetInstance().Update();
			}
		}
		
		
		/// <summary>
		/// Destroys both timers and turns polling off. ResetUI is where the ping timer is created
		/// again.
		/// </summary>
		protected override void HideUI()
		{
			base.HideUI();
			
			if (mBtnTimer != null)
			{
				mBtnTimer.Destroy();
				mBtnTimer = null;
			}

            if (mPingTimer != null)
            {
                mPingTimer.Destroy();
                mPingTimer = null;
            }
			mCanPing = false;
		}

		/// <summary>
		/// Hides locally first, then sends the leave-group request without waiting for any reply.
		/// </summary>
		private void OnClickCloseBtn()
		{
			Hide();
			
			ReqGroupleave tmpReq = new ReqGroupleave();
			NetClient.GetInstance().SendData(tmpReq.ToBin());
		}
		
		/// <summary>
		/// Toggles readiness from the current team data instead of mReadyStatus. Status 2 sends
		/// is_ready false and status 1 sends true; if the local player is not found or has another
		/// status, it sends true.
		/// </summary>
		private void OnClickReadyBtn()
		{
			ReqGVEGroupUpdateReadyStatus tmpReq = new ReqGVEGroupUpdateReadyStatus();
			
			TeamInfo tmpInfo = UIHallMgr.GetInstance().CurTeamInfo;
			MemberInfo[] tmpMemberInfo = tmpInfo.member_info;
			bool tmpIsReady = false;
			for (int i = 0; i < tmpMemberInfo.GetLength(0); ++i)
			{
				if (tmpMemberInfo[i].char_idx == Game.GetInstance().LocalPlayerID.obj_idx)
				{
					if (tmpMemberInfo[i].slot_status == 0x2)
					{
						tmpIsReady = true;
					}
					else if (tmpMemberInfo[i].slot_status == 0x1)
					{
						tmpIsReady = false;
					}
				}
			}
			tmpReq.is_ready = !tmpIsReady;
			NetClient.GetInstance().SendData(tmpReq.ToBin());
		}
		
		/// <summary>
		/// Blocks the start and shows a notice while any slot has status 1. Empty, closed and ready
		/// slots do not block, so statuses {2, 0, 3} start but {2, 1} do not. Otherwise it sends
		/// the start request and fires CE_GVE_ENTER locally at once.
		/// </summary>
		private void OnClickStartBtn()
		{	
			TeamInfo tmpInfo = UIHallMgr.GetInstance().CurTeamInfo;
			MemberInfo[] tmpMemberInfo = tmpInfo.member_info;
			if (tmpMemberInfo != null && tmpMemberInfo.GetLength(0) > 0)
			{
				for (int i = 0; i < tmpMemberInfo.GetLength(0); ++i)
				{
					if (tmpMemberInfo[i].slot_status == 0x1)
					{
						UINotifyMessageManager.GetInstance().ShowMessage("还有队员未准备好");
						return;
					}
				}	
			}
		
			ReqGroupStartGame tmpReq = new ReqGroupStartGame();
			NetClient.GetInstance().SendData(tmpReq.ToBin());
			
			CEventBaseArgs tmpArgs = new CEventBaseArgs();
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GVE_ENTER, tmpArgs);
		}
		
		/// <summary>
		/// Param holds the slot index stored by ResetVar. The bounds check covers a member array
		/// that became shorter after the grid was drawn.
		/// </summary>
		private void OnClickRemovePlayerBtn(UIButton btn)
		{
			int index = (int)(btn.Param);
			
			TeamInfo tmpInfo = UIHallMgr.GetInstance().CurTeamInfo;
			if (index >= tmpInfo.member_info.GetLength(0))
			{
				return;
			}
			
			MemberInfo tmpInfo2 = tmpInfo.member_info[index];
			// An empty slot toggles its seat: status 3 requests is_allow_sit true, and any other
			// status requests false.
			if (tmpInfo2.char_idx == 0)	//开座关座
			{
				ReqGVEGroupUpdateSeatStatus tmpReq = new ReqGVEGroupUpdateSeatStatus();
				tmpReq.slot_idx = (byte)index;
				if (tmpInfo2.slot_status != 0x3)
				{
					tmpReq.is_allow_sit = false;
				}
				else
				{
					tmpReq.is_allow_sit = true;
				}
				NetClient.GetInstance().SendData(tmpReq.ToBin());
			}
			else	//踢掉人
			{
				// An occupied slot sends a remove request for that character's char_idx.
				ReqGVEGroupRemoveMember tmpReq = new ReqGVEGroupRemoveMember();
				tmpReq.dst_char_idx = tmpInfo2.char_idx;
				NetClient.GetInstance().SendData(tmpReq.ToBin());
			}
		}
		
		/// <summary>
		/// Sends the help request and disables the button both as a component and as an interactive
		/// widget. OnCDTimeUp enables both again when cooldown 1005 is removed.
		/// </summary>
		private void OnClickFindBtn()
		{
			ReqGveGroupHelp tmpReq = new ReqGveGroupHelp();
			NetClient.GetInstance().SendData(tmpReq.ToBin());
			
			mFindBtn.enabled = false;
			mFindBtn.isEnabled = false;
			
			if (mBtnTimer != null)
			{
				mBtnTimer.Destroy();
				mBtnTimer = null;
			}
		}
		
		/// <summary>
		/// Member additions, removals and seat changes redraw only while the window is shown.
		/// </summary>
		private void OnAddMember(CEventBaseArgs args)
		{
			if (IsShow == true)
			{
				ResetVar();
			}
		}
		
		private void OnDelMember(CEventBaseArgs args)
		{
			if (IsShow == true)
			{
				ResetVar();
			}
		}
		
		/// <summary>
		/// A destroyed team or a kick only hides the window; unlike the close button, it sends no
		/// leave request.
		/// </summary>
		private void OnDestroyTeam(CEventBaseArgs args)
		{
			Hide();
		}
		
		private void OnBeKickAway(CEventBaseArgs args)
		{
			Hide();
		}
		
		private void OnSiteStateUpdate(CEventBaseArgs args)
		{
			if (IsShow == true)
			{
				ResetVar();
			}
		}
		
		/// <summary>
		/// Redraws only while the window is shown and only while ResetVar's GVEGroup lookup has not
		/// yet succeeded.
		/// </summary>
		private void OnTeamListChanged(CEventBaseArgs args)
		{
			var groups = UIHallMgr.GetInstance().GVEGroup;
			if (IsShow == true && mGetTeamInfoSucc == false)
			{
				ResetVar();
			}
		}

        /// <summary>
        /// Lighter refresh for ping notifications. It rewrites only the delay and status labels
        /// using the same bands as ResetVar and hides them for empty slots. It never shows them
        /// again, so only ResetVar brings them back when a slot is filled.
        /// </summary>
        private void OnPingTimeNotify(CEventBaseArgs data)
        {
            if (IsShow == false)
            {
                return;
            }

            int tmpCount = mPlayerGrid.GetItemCount();
			TeamInfo tmpInfo = UIHallMgr.GetInstance().CurTeamInfo;
            MemberInfo tmpMemberInfo;

            for (int i = 0; i < tmpInfo.member_info.GetLength(0); ++i)
            {
                if (i >= tmpCount)
                {
                    return;
                }

                tmpMemberInfo = tmpInfo.member_info[i];

                Transform tmpItem = mPlayerGrid.GetItem(i).transform;

                UILabel tmpLabel4 = tmpItem.FindChild("NetPing").GetComponent<UILabel>();
                UILabel tmpLabel5 = tmpItem.FindChild("NetStatus").GetComponent<UILabel>();
                if (tmpMemberInfo.char_idx != 0)
                {

                    float tmpDelayTime;
                    if (tmpMemberInfo.char_idx != Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        tmpDelayTime = PingTime.GetInstance().GetPlayerDelayTime(tmpMemberInfo.char_idx);
                    }
                    else
                    {
                        tmpDelayTime = PingTime.GetInstance().DelayTime * 1000.0f;
                    }

                    if (tmpDelayTime < 0.0f)
                    {
                        tmpLabel4.text = string.Format("[146f0f]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[146f0f]未知[-]";
                    }
                    else if (tmpDelayTime < 40.0f)
                    {
                        tmpLabel4.text = string.Format("[146f0f]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[146f0f]流畅[-]";
                    }
                    else if (tmpDelayTime < 70.0f)
                    {
                        tmpLabel4.text = string.Format("[fa8c00]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[fa8c00]正常[-]";
                    }
                    else
                    {
                        tmpLabel4.text = string.Format("[ff0000]{0}ms[-]", (int)tmpDelayTime);
                        tmpLabel5.text = "[ff0000]较差[-]";
                    }
                }
                else
                {
                    tmpLabel4.gameObject.SetActive(false);
                    tmpLabel5.gameObject.SetActive(false);
                }
            }
        }
		
		/// <summary>
		/// args is unboxed as uint, so the event must carry a boxed uint. Only id 1005 enables Find
		/// again, and the null check covers a call before InitUI.
		/// </summary>
		private void OnCDTimeUp(object args)
		{
			uint tmpID = (uint)args;
			if (tmpID == 1005)
			{
				if (mFindBtn != null)
				{
					mFindBtn.enabled = true;
					mFindBtn.isEnabled = true;
				}
			}
		}
		
	}// end of class UIRoomWindow
	
}// end of namespace
