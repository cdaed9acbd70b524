/*
 * Drives the hall screen that lists open dungeon group rooms and lets the local player create or
 * join one. The lifecycle overrides work in pairs: InitUI caches widgets from the prefab,
 * InitEvent subscribes to button clicks and client events, and UnInitEvent removes those
 * subscriptions. ResetVar asks UIHallMgr for the room list. ResetUI starts the ping timer, draws
 * player info and the current room list, and places the chat window. Room rows are cloned from a
 * template under the grid, and they are rebuilt whenever the team list changes while the window is
 * shown. Joining sends a ReqGVEGroupJoin with the zero-based table number. mCurChildWnd tracks a
 * single sub-window, so opening another one hides the previous one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;
using zenvodor.app.groupdef;
using zenvodor.app.unit;
using static zenvodor.protocol.c2ss;

namespace ly.ui
{
    public class UIHallWindow : UIBaseWindow
    {
		private UIChatWindow			mChatWnd = null;				// 聊天窗口
		/// <summary>
		/// Holds the sub-window last passed to SetCurChildWnd. It is compared by reference so the
		/// same window is not hidden when shown again.
		/// </summary>
		private UIBaseWindow            mCurChildWnd = null;			// 记录当前子窗口
       
		private UIImageButton			mCloseBtn = null;				// 关闭按钮
		private UIImageButton			mCreateRoomBtn = null;			// 创建房间按钮
		private UIGrid					mItemListGrid = null;		    // Item List
		private UILabel					mPlayerName = null;			    // 玩家名字控件
		private UILabel					mPlayerLevel = null;			// 玩家等级控件
		private UITexture				mPlayerImg = null;			    // 玩家头像控件
		/// <summary>
		/// Template row, the first child of RoomGrid. RefreshTeamList clones it once per room and
		/// keeps the clones in allItemObjs.
		/// </summary>
		private GameObject				mItemObj = null;				// Item 对象
        /// <summary>
        /// Zero-based table number of the last clicked row. It is kept in a field so OnEnter can
        /// still send it after the confirmation dialog returns.
        /// </summary>
        private int                     mTableNumber = 0;               // 房间号

        private List<GameObject>		allItemObjs = null;             // Item 集合

        private Timer                   mPingTimer = null;              // ping计时器
        /// <summary>
        /// Gates OnPingTimeUpdate. ResetUI sets it to true, and hiding, UnInitUI and CE_GVE_ENTER
        /// set it back to false.
        /// </summary>
        private bool                    mCanPing = false;               // 是否可以更新

        public UIHallWindow()
        {
			allItemObjs = new List<GameObject>();
            mPrefabName = "UIHallWindow";
        }

        protected override void InitUI()
        {
			base.InitUI();

            mCloseBtn = FindChild("CloseBtn").GetComponent<UIImageButton>();
			mCreateRoomBtn = FindChild("CreateRoomBtn").GetComponent<UIImageButton>();
			mPlayerName = FindChild("PlayerName").GetComponent<UILabel>();
			mPlayerLevel = FindChild("PlayerLevel").GetComponent<UILabel>();
			mPlayerImg = FindChild("PlayerImg").GetComponent<UITexture>();

			GameObject grid = FindChild("RoomGrid");
			mItemListGrid = grid.GetComponent<UIGrid>();
			// The grid's first child serves as the row template, so the prefab must keep it at
			// index 0.
			mItemObj = grid.transform.GetChild(0).gameObject;
		}
		
		protected override void UnInitUI()
		{
			base.UnInitUI();

            // The same timer teardown as in HideUI, so the timer does not outlive the window
            // whichever path closes it.
            if (mPingTimer != null)
            {
                mPingTimer.Destroy();
                mPingTimer = null;
            }

            mCanPing = false;
        }

        protected override void InitEvent()
        {
			base.InitEvent();

            mCloseBtn.mOnClickBtn += OnClickCloseBtn;
			mCreateRoomBtn.mOnClickBtn += OnClickCreateRoomBtn;

			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_HALL_TEAMLIST_CHANGE,			OnTeamListChanged);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_TEAMINFO,					OnEnterGVETeam);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE,			OnPlayerInfoUpdate);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CHATWND_CHANGE,                OnChatWndChange);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_ENTER, OnGveEnter);
        }

        protected override void UnInitEvent()
        {
			base.UnInitEvent();

			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_HALL_TEAMLIST_CHANGE,		OnTeamListChanged); 
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_TEAMINFO,				OnEnterGVETeam);  
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE,		OnPlayerInfoUpdate); 
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CHATWND_CHANGE, OnChatWndChange);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_ENTER, OnGveEnter);

            mCloseBtn.mOnClickBtn -= OnClickCloseBtn;
			mCreateRoomBtn.mOnClickBtn -= OnClickCreateRoomBtn;
		}

		protected override void ResetUI()
		{
			base.ResetUI();

            // Any earlier timer is destroyed before it is replaced, so repeated ResetUI calls
            // leave only one timer calling OnPingTimeUpdate.
            if (mPingTimer != null)
            {
                mPingTimer.Destroy();
            }

            mPingTimer = new Timer(30 * 1000, true, 1000.0f, OnPingTimeUpdate);
            mCanPing = true;

            // 刷新玩家信息
            SetPlayerInfo();

            // 显示副本房间列表
            Dictionary<ushort, RoomGVEGroupInfoForClient> list = UIHallMgr.GetInstance().GVEGroup;

			RefreshTeamList(list);

			// 小喇叭
			mChatWnd = (UIChatWindow)UIManager.GetInstance().CreateWindow("UIChatWindow");
			if ( mChatWnd != null )
			{
				// Sets the chat window's local z to one less than the hall window's z.
				float z = mUIObject.transform.localPosition.z;
				Vector3 chatWndLocalPos = mChatWnd.UIObject.transform.localPosition;
				chatWndLocalPos.z = z - 1;
				mChatWnd.UIObject.transform.localPosition = chatWndLocalPos;
				
				Transform chatBtnTransform = mChatWnd.FindChild("ChatBtnPos").transform;
				Vector3 chatBtnLocalPos	= chatBtnTransform.localPosition;
				// Fixed local position for the chat button while it sits inside the hall.
				chatBtnLocalPos.x = 20;
				chatBtnLocalPos.y = 10;
				chatBtnLocalPos.z = -2;
				chatBtnTransform.localPosition = chatBtnLocalPos;
				
				Transform chatWnd = mChatWnd.FindChild("ChatWindow").transform;
				Vector3 chatLocalPos	= chatWnd.localPosition;
				chatLocalPos.z = -15;
				chatWnd.localPosition	= chatLocalPos;

				// 显示
				mChatWnd.Show();
                // The chat window is shown with its notice hidden.
                mChatWnd.SetChatNoticeVisible(false);
            }

            // 如果是断线重链导致进入
            if (UIHallMgr.GetInstance().EnterRoomId != -1)
            {
                // EnterRoomId other than -1 marks a room to rejoin after a reconnect. It is sent
                // as the table number and then reset to -1, so the join request goes out only
                // once.
                ReqGVEGroupJoin req = new ReqGVEGroupJoin();
                req.table_number = (byte)UIHallMgr.GetInstance().EnterRoomId;
                Net.NetClient.GetInstance().SendData(req.ToBin());
                UIHallMgr.GetInstance().EnterRoomId = -1;
            }
        }

		protected override void ResetVar()
		{
			base.ResetVar();

            // 请求副本队伍列表信息

            UIHallMgr.GetInstance().RequestRoomList();
        }

		protected override void HideUI()
		{
			base.HideUI();

            if (mPingTimer != null)
            {
                mPingTimer.Destroy();
                mPingTimer = null;
            }

            mCanPing = false;
        }

		/// <summary>
		/// Rebuilds every row from scratch. All previous clones are destroyed, then one clone is
		/// made per dictionary entry in enumeration order. An empty dictionary leaves the grid with
		/// no rows.
		/// </summary>
		private void RefreshTeamList(Dictionary<ushort, RoomGVEGroupInfoForClient> teamList)
		{
			// 先清理上一次生成的Item
            int allItemCount = allItemObjs.Count;
			for (int i = 0; i < allItemCount; i++)
			{
				Main.DestroyObjImmediate(allItemObjs[i]);
			}
			allItemObjs.Clear();

			// 循环生成Item
			Transform itemTransform = null;
			GameObject newObj = null;

            // Instance names come from DBInstance, looked up by each room's
            // bind_instance_scene_type_idx.
            DBInstance db = DBManager.GetInstance().GetDB<DBInstance>();
            DBInstance.Instance instanceInfo = null;
            String instanceName = "";
            foreach (RoomGVEGroupInfoForClient info in teamList.Values)
            {
                newObj = (GameObject)GameObject.Instantiate(mItemObj);
                itemTransform = newObj.transform;
                itemTransform.parent = mItemObj.transform.parent;
                itemTransform.localPosition = Vector3.one;
                itemTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                itemTransform.localScale = mItemObj.transform.localScale;
                newObj.SetActive(true);

                // 设置回调函数参数
                itemTransform.GetComponent<UIImageButton>().mOnClickBtnEx = OnClickItemBtn;

                // 设置房间号
                itemTransform.FindChild("RoomID").GetComponent<UILabel>().text = (info.table_number + 1).ToString();

                // 获取副本名             
                instanceInfo = db.GetInstance(info.bind_instance_scene_type_idx);
                // Reset for every row so a room with no DB entry shows an empty name instead of
                // the previous room's name.
                instanceName = "";
                if (instanceInfo != null)
                {
                    instanceName = instanceInfo.mName;
                }
                itemTransform.FindChild("InstanceName").GetComponent<UILabel>().text = instanceName;

                // 设置副本状态
                itemTransform.FindChild("InstanceState").GetComponent<UILabel>().text = "等待中...";

                // 设置人数
                itemTransform.FindChild("PlayerNum").GetComponent<UILabel>().text = string.Format("{0}/{1}", info.member_count, info.max_allow_member_count);

                allItemObjs.Add(newObj);
            }

			// Lays out the new rows after they are all added.
			mItemListGrid.Reposition();
		}

		/**
		 * 设置玩家信息
		 */
		private void SetPlayerInfo()
		{
            // 名字
			mPlayerName.text = DBActor.LocalActorInfo.name;

            // 等级
			mPlayerLevel.text = string.Format("Lv{0}", DBActor.LocalActorInfo.level);

            // 头像
			string iconName = UIManager.GetPlayerIcon(DBActor.LocalActorInfo.type_id, 1);
			// The avatar icon is chosen from the actor's type_id and loaded into mPlayerImg.
			ItemManager.GetInstance().GetItemIcon(mPlayerImg, iconName);
		}

        /**
         * 设置当前子窗口
         */
        private void SetCurChildWnd(UIBaseWindow wnd)
        {
            // 关闭当前子窗口
			if (mCurChildWnd != null && (object)mCurChildWnd != (object)wnd)
            {
                // The chat window is never hidden as a whole. When it is the previous child, only
                // its chat panel is made invisible.
                if ((object)mCurChildWnd != (object)mChatWnd)
                {
                    mCurChildWnd.Hide();
                }
                else
                {
                    mChatWnd.SetChatWindowVisible(false);
                }
            }

            // 设置为当前窗口
            mCurChildWnd = wnd;
        }

        public void OnPingTimeUpdate(float remainTime)
        {
            // The timer keeps firing after mCanPing turns false, but the callback then does
            // nothing.
            if (mCanPing)
            {
                PingTime.GetInstance().Update();
            }
        }

        // 点击关闭按钮
        private void OnClickCloseBtn()
        {
            // 返回城镇
            uint cityID = Game.GetInstance().LastCityID;

            // Returns to LastCityID through that city's portal. The target portal has ID 0 and
            // goto_hole set to the city portal's ID. If the city has no portal, nothing happens.
            var mapdb = DBManager.GetInstance().GetDB<DBMap>();
            DBMap.City CurCity = mapdb.GetCity(cityID);
            DBMap.PortalData CurDatePortalData = CurCity.GetCityPortal();
            if (CurDatePortalData != null)
            {
                DBMap.PortalData gotoPortalData = new DBMap.PortalData();
                gotoPortalData.ID = 0;
                gotoPortalData.goto_hole = CurDatePortalData.ID;
                Game.GetInstance().SwitchMap(cityID,gotoPortalData);
            }
        }

        /**
         * 点击创建房间按钮
         */
        private void OnClickCreateRoomBtn()
		{
			// 先判断房间创建窗口是否存在
			UIBaseWindow tempWnd = UIManager.GetInstance().GetWindow("UIRoomCreateWindow");
			// Reuses an existing room-creation window, or creates one, then makes it the current
			// child.
			if (tempWnd == null)
			{
				tempWnd = UIManager.GetInstance().CreateWindow("UIRoomCreateWindow");
			}

			if (tempWnd != null)
			{
				tempWnd.Show();
                SetCurChildWnd(tempWnd);
            }
		}

        /**
         * 点击Item按钮
         */
        private void OnClickItemBtn(UIImageButton btn)
        {
            // 先得到房间号
            Transform tmpTransform = btn.transform.FindChild("RoomID");
            if (tmpTransform != null)
            {
                string strRoomId = tmpTransform.GetComponent<UILabel>().text;

                if (strRoomId != null)
                {                    
                    // The label shows table_number + 1, so it is parsed back and reduced by one.
                    // For example, table 0 is shown as "1" and is parsed back to 0. int.Parse
                    // throws if the label is not an integer.
                    mTableNumber = int.Parse(strRoomId) - 1;

                    // Rewarded entries left out of 5. For example, gve_reward_times 3 gives 2, so
                    // the join is sent at once. A value of 5 or more leaves 0, which shows the
                    // confirmation dialog instead.
                    byte valleyRemin = (byte)0;
                    if ((byte)5 > DBActor.LocalActorInfo.gve_reward_times)
                    {
                        valleyRemin = (byte)((byte)5 - DBActor.LocalActorInfo.gve_reward_times);
                    }

                    if (valleyRemin <= 0)
                    {
                        // 弹框确认进入房间
                        UIManager.GetInstance().ShowNoticeDlg("今天已挑战5次,此次进入副本将不会获得奖励，确定进入吗？", OnEnter, null);
                    }else
                    {
                        // 发送协议进入房间
                        ReqGVEGroupJoin req = new ReqGVEGroupJoin();
                        req.table_number = (byte)mTableNumber;
                        Net.NetClient.GetInstance().SendData(req.ToBin());
                    }
                }
            }
        }

        /**
        * 弹框确认进入房间
        */
        private void OnEnter(object param)
        {
            // Sends the table number stored at click time. This is the same request as the direct
            // path in OnClickItemBtn.
            ReqGVEGroupJoin req = new ReqGVEGroupJoin();
            req.table_number = (byte)mTableNumber;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        private void OnTeamListChanged(CEventBaseArgs args)
        {       
            // 刷新
            var teamList = UIHallMgr.GetInstance().GVEGroup;

            // Updates are ignored while hidden, because ResetUI redraws from UIHallMgr.GVEGroup
            // when the window is shown again.
            if (this.IsShow)
            {
                this.RefreshTeamList(teamList);
            }
        }

        /**
         * 进人副本队伍
         */
        private void OnEnterGVETeam(CEventBaseArgs args)
        {
            // 关闭房间创建
            UIBaseWindow roomCreatWindow = UIManager.GetInstance().GetWindow("UIRoomWindow");
            // Once a group is joined, the room window is reused or created, shown, and becomes the
            // current child, which hides the previous sub-window.
            if (roomCreatWindow == null )
            {
                roomCreatWindow = UIManager.GetInstance().CreateWindow("UIRoomWindow");
            }
 
            if (roomCreatWindow != null)
            {
                roomCreatWindow.Show();
                SetCurChildWnd(roomCreatWindow);
            }
        }

		/**
		 * 玩家信息更新
		 */
		private void OnPlayerInfoUpdate(CEventBaseArgs data)
        {
            CEventActorArgs oEventArgs = (CEventActorArgs)data;
            Actor oActor = oEventArgs.Act;
			UnitID oID = Game.GetInstance().LocalPlayerID;
			// Only an update for the local player redraws the name, level and avatar.
			if ( oActor )
			{
				if ( oActor.UID.Equals(oID))
				{
					SetPlayerInfo();
				}
			}
		}

        /**
         * 聊天窗口变化
         */
        private void OnChatWndChange(CEventBaseArgs args)
        {
            CEventWndArgs evntArgs = (CEventWndArgs)args;

            UIBaseWindow roomWindow = UIManager.GetInstance().GetWindow("UIRoomWindow");
            // The chat window becomes the current child only when no room window is visible, so
            // opening chat never hides a shown room window.
            if (roomWindow == null || !roomWindow.IsShow)
            {
                SetCurChildWnd(evntArgs.Wnd);
            }
        }

        /// <summary>
        /// 进入队伍通知
        /// </summary>
        /// <param name="args"></param>
        private void OnGveEnter(CEventBaseArgs args)
        {
            // Stops ping updates once the group enters the dungeon. The timer itself stays alive
            // until hide or UnInitUI.
            mCanPing = false;
        }
    }
}
