/*
 * Drives the settings window: InitUI looks up every control by child name, InitEvent binds the
 * handlers, and ResetUI fills the controls from GlobalSettings, PortalClient and the version
 * database. Five tab checkboxes each toggle the page object at the same index, so mCheckBoxNavi
 * and mPages must stay parallel. The option checkboxes and sliders write straight into
 * GlobalSettings and save at once. Server buttons, relogin and exit open a confirmation dialog,
 * and the dialog's callback does the work. Server entries are built from a prefab loaded from
 * Resources and carry their server id in the button's Param, which the switch handler reads back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;

namespace ly.ui
{
    public class UISettingWindow : UIBaseWindow
    {
        /// <summary>
        /// Shown through UINotifyMessageManager when the confirmed server id equals the current
        /// login server id; in that case no relogin happens.
        /// </summary>
        private const string SameServer = "已是所选服务器，不需要切换";

        /*Controls For PageUI*/
        #region PageUI
        private UIGrid mkGrid = null;
        private UIImageButton mButtonNotice = null;

        // Page 0
        private UISlider mSliderMusic = null;
        private UISlider mSliderSFX = null;
        private UIButton mBtnClose = null;
        private UIButton mBtnRelogin = null;
        /// <summary>
        /// Index 0, 1 and 2 hold the Checkbox_Low, Checkbox_Middle and Checkbox_High objects. Each
        /// object supplies both the button here and the checkbox in mCheckboxGraphic at the same
        /// index.
        /// </summary>
        private UIButton[] mBtnGraphic = new UIButton[3];
        private UICheckbox[] mCheckboxGraphic = new UICheckbox[3];
        private UICheckbox mCheckboxVol = null;
        private UICheckbox mCheckboxHidePlayers = null;
        private UICheckbox mkCheckboxShowFriendEffects = null;
        private UICheckbox mCheckboxPhysic = null;
        /// <summary>
        /// Scrolling container for the buttons of all servers; its child named DragObject is kept
        /// when the list is cleared.
        /// </summary>
        private UIDraggablePanel mServerListRoot = null;
        /// <summary>
        /// Parents for the single last-used and recommended server buttons; their children are
        /// replaced each time they are set.
        /// </summary>
        private GameObject mLastServer = null;
        private GameObject mRecServer = null;
        // Page 1
        private UILabel mLabelLog = null;
        // Page 2
        private UIButton mBtnDlgChangePsd = null;
        private UIButton mBtnDlgBindAccount = null;
        private UIButton mBtnExitGame = null;
        private UILabel mLabelChangePsd = null;
        private UIImageButton mBtnChangePsdCancel = null;
        private UIImageButton mBtnChangePsdOK = null;
        private UIInput mInputOldPsd = null;
        private UIInput mInputNewPsd = null;
        private UIInput mInputChangePsdConfirmPsd = null;
        private UILabel mCurServerName = null;
        private UILabel mCurRoleName = null;
        private UILabel mCurAccount = null;
        /// <summary>
        /// One checkbox per tab, Btn_tab0 to Btn_tab4; the checkbox at index i toggles mPages[i]
        /// through OnPageChanged.
        /// </summary>
        private UICheckbox[] mCheckBoxNavi = new UICheckbox[5];
        /// <summary>
        /// The values are used as indexes into mCheckBoxNavi and mPages, so each member must stay
        /// below 5.
        /// </summary>
        public enum PageIdx : int
        {
            PI_CustomService = 4,
        }
        /// <summary>
        /// Page_0 to Page_4, parallel to mCheckBoxNavi; ShowButton and OnPageChanged index both
        /// arrays with the same number.
        /// </summary>
        GameObject[] mPages = new GameObject[5];
        #endregion

        public UISettingWindow()
        {
            // Name of the prefab the base window loads; InitUI then finds its controls by child
            // name.
            mPrefabName = "UISettingWindow";
        }

        /// <summary>
        /// Every FindChild result is dereferenced at once, so a prefab that lacks any of these
        /// child names throws here.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;
            // Page 0
            GameObject objSlider_Music = FindChild("Slider_Music");
            mSliderMusic = objSlider_Music.GetComponent<UISlider>();
            GameObject objSlider_SFX = FindChild("Slider_SFX");
            mSliderSFX = objSlider_SFX.GetComponent<UISlider>();

            objSlider_SFX = FindChild("Slider_SFX");
            mSliderSFX = objSlider_SFX.GetComponent<UISlider>();
            GameObject obj = FindChild("Checkbox_Low");
            mBtnGraphic[0] = obj.GetComponent<UIButton>();
            mCheckboxGraphic[0] = obj.GetComponent<UICheckbox>();

            obj = FindChild("Checkbox_Middle");
            mBtnGraphic[1] = obj.GetComponent<UIButton>();
            mCheckboxGraphic[1] = obj.GetComponent<UICheckbox>();

            obj = FindChild("Checkbox_High");
            mBtnGraphic[2] = obj.GetComponent<UIButton>();
            mCheckboxGraphic[2] = obj.GetComponent<UICheckbox>();

            GameObject objBtnClose = FindChild("Btn_Close");
            mBtnClose = objBtnClose.GetComponent<UIButton>();
			
			GameObject objButtonNotice = FindChild("Button_Notice");
            mButtonNotice = objButtonNotice.GetComponent<UIImageButton>();
            // The notice button starts hidden, and nothing in this class shows it again.
            mButtonNotice.gameObject.SetActive(false);
            mkGrid = FindChild("TabRoot").GetComponent<UIGrid>();
			
            GameObject objBtnRelogin = FindChild("Btn_Relogin");
            mBtnRelogin = objBtnRelogin.GetComponent<UIButton>();

            GameObject objPage0Button = FindChild("Btn_tab0");
            mCheckBoxNavi[0] = objPage0Button.GetComponent<UICheckbox>();
            GameObject objPage1Button = FindChild("Btn_tab1");
            mCheckBoxNavi[1] = objPage1Button.GetComponent<UICheckbox>();
            GameObject objPage2Button = FindChild("Btn_tab2");
            mCheckBoxNavi[2] = objPage2Button.GetComponent<UICheckbox>();
            GameObject objPage3Button = FindChild("Btn_tab3");
            mCheckBoxNavi[3] = objPage3Button.GetComponent<UICheckbox>();
            GameObject objPage4Button = FindChild("Btn_tab4");
            mCheckBoxNavi[4] = objPage4Button.GetComponent<UICheckbox>();

            // page0
            GameObject objCheckboxVol = FindChild("Checkbox_Vol");
            mCheckboxVol = objCheckboxVol.GetComponent<UICheckbox>();

            GameObject objCheckboxShowFriendEffects = FindChild("Checkbox_ShowFriendEffect");
            mkCheckboxShowFriendEffects = objCheckboxShowFriendEffects.GetComponent<UICheckbox>();
            GameObject objCheckboxHidePlayers = FindChild("Checkbox_HidePlayer");
            mCheckboxHidePlayers = objCheckboxHidePlayers.GetComponent<UICheckbox>();
            GameObject objCheckboxPhysic = FindChild("Checkbox_Physic");
            mCheckboxPhysic = objCheckboxPhysic.GetComponent<UICheckbox>();

            GameObject objServerList = FindChild("ServerList");
            mServerListRoot = objServerList.GetComponent<UIDraggablePanel>();
            mLastServer = FindChild("LastServer");
            mRecServer = FindChild("RecServer");

            // page1
            GameObject objLabelLog = FindChild("LabelLog");
            mLabelLog = objLabelLog.GetComponent<UILabel>();

            // page2
            GameObject objButton = FindChild("Button_ChangePassword");
            mBtnDlgChangePsd = objButton.GetComponent<UIButton>();
            GameObject objLabel = FindChild("Button_BindAccoundLabel");
            mLabelChangePsd = objLabel.GetComponent<UILabel>();
            GameObject objBindAccount = FindChild("Button_BindAccound");
            mBtnDlgBindAccount = objBindAccount.GetComponent<UIButton>();

            obj = FindChild("BtnChangePsdCancel");
            mBtnChangePsdCancel = obj.GetComponent<UIImageButton>();


            obj = FindChild("BtnChangePsdOK");
            mBtnChangePsdOK = obj.GetComponent<UIImageButton>();

            obj = FindChild("Input_OldPassword");
            mInputOldPsd = obj.GetComponent<UIInput>();
            
            obj = FindChild("Input_NewPassword");
            mInputNewPsd = obj.GetComponent<UIInput>();

            obj = FindChild("Input_ConfirmNewPassword");
            mInputChangePsdConfirmPsd = obj.GetComponent<UIInput>();

            obj = FindChild("Label_ServerName");
            mCurServerName = obj.GetComponent<UILabel>();

            obj = FindChild("Label_RoleName");
            mCurRoleName = obj.GetComponent<UILabel>();

            obj = FindChild("Label_AccountName");
            mCurAccount = obj.GetComponent<UILabel>();
            obj = FindChild("Button_ExitGame");
            mBtnExitGame = obj.GetComponent<UIButton>();

            mPages[0] = FindChild("Page_0");
            mPages[1] = FindChild("Page_1");
            mPages[2] = FindChild("Page_2");
            mPages[3] = FindChild("Page_3");
            mPages[4] = FindChild("Page_4");

            // The second tab, index 1, whose page holds the version log label, starts checked.
            mCheckBoxNavi[1].SetChecked = true;

            // Hiding the customer service entry hides both its tab and its page.
            if( Game.GetInstance().IsDisableCustomServiceInfo() == true )
            {
                ShowButton(PageIdx.PI_CustomService, false);
            }
            // Lays the tab grid out again so the remaining tabs are rearranged after one may have
            // been hidden.
            if (mkGrid != null)
            {
                mkGrid.Reposition();
            }
        }

        private void ShowButton(PageIdx eIdx, bool bShow)
        {
            // Guards the cast enum value against the tab array length; mPages has the same length,
            // so the second index is covered too.
            if ((int)eIdx >= mCheckBoxNavi.Length)
            {
                return;
            }
            mCheckBoxNavi[(int)eIdx].gameObject.SetActive(bShow);
            mPages[(int)eIdx].SetActive(bShow);
        }


		protected override void UnInitUI()
		{
			base.UnInitUI();
		}

        /// <summary>
        /// Closes this window before asking Activity2Manager for the activity message list.
        /// </summary>
        private void OnButtonNotice()
        {
            Hide();
            Activity2Manager.Instance.RequestActivityMsgList(); 
        }

		/// <summary>
		/// Handlers set with = replace whatever delegate the control held. The two set with += are
		/// the ones removed again in UnInitEvent, together with the client event subscription.
		/// </summary>
		protected override void InitEvent()
		{
			base.InitEvent();

            // page0
            mSliderMusic.onValueChange = OnMusicChange;
            mSliderSFX.onValueChange = OnSFXChange;
            mBtnGraphic[0].mOnClickBtn = OnBtnGL_Low;
            mBtnGraphic[1].mOnClickBtn = OnBtnGL_Mid;
            mBtnGraphic[2].mOnClickBtn = OnBtnGL_High;
            mCheckBoxNavi[0].onStateChange = OnPage0Changed;
            mCheckBoxNavi[1].onStateChange = OnPage1Changed;
            mCheckBoxNavi[2].onStateChange = OnPage2Changed;
            mCheckBoxNavi[3].onStateChange = OnPage3Changed;
            mCheckBoxNavi[4].onStateChange = OnPage4Changed;
            mCheckboxVol.onStateChange = OnMuteChanged;
            mCheckboxHidePlayers.onStateChange = OnHidePlayers;
            mCheckboxPhysic.onStateChange = OnPhysicChanged;
            mkCheckboxShowFriendEffects.onStateChange = OnShowFriendEffects;
            // page2
            mBtnDlgBindAccount.mOnClickBtn += OnBtnShowBindAccountDlg;
            mBtnDlgChangePsd.mOnClickBtn = OnBtnShowChangePsdDlg;
            mBtnChangePsdOK.mOnClickBtn = OnBtnChangePsd;
            mBtnChangePsdCancel.mOnClickBtn = OnBtnCloseChangePsdDlg;
            mBtnExitGame.mOnClickBtn = OnBtnGameExit;
			mBtnRelogin.mOnClickBtn = this.OnBtnRelogin;
            mBtnClose.mOnClickBtn += OnBtnClose;
            mButtonNotice.mOnClickBtn = OnButtonNotice;
            // Replies to RequestChangePassword arrive as this client event and are handled by
            // HandleChangePsd.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_CHANGEPASSWORD_REPLY, HandleChangePsd);
        }

		protected override void UnInitEvent()
		{
            base.UnInitEvent();
            mBtnDlgBindAccount.mOnClickBtn -= OnBtnShowBindAccountDlg;
            mBtnClose.mOnClickBtn -= OnBtnClose;
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_CHANGEPASSWORD_REPLY, HandleChangePsd);
		}

        protected override void ResetUI()
        {
            base.ResetUI();

            // page0
            mSliderMusic.sliderValue = GlobalSettings.GetInstance().MusicVolume;
            mSliderSFX.sliderValue = GlobalSettings.GetInstance().SFXVolume;
            // Level order is the reverse of checkbox order: level 0 checks index 2
            // (Checkbox_High), level 1 checks index 1, and any level above 1 checks index 0
            // (Checkbox_Low). A negative level leaves all three unchecked. This matches the
            // OnBtnGL handlers, which pass 2, 1 and 0.
            int nLevel = GlobalSettings.GetInstance().GraphicLevel;
            for (int i = 0; i < 3; i++)
            {
                bool bCheck = false;
                if ((i == 0) && (nLevel > 1))
                {
                    bCheck = true;
                }
                else if ((i == 1) && (nLevel == 1))
                {
                    bCheck = true;
                }
                else if ((i == 2) && (nLevel == 0))
                {
                    bCheck = true;
                }
                mCheckboxGraphic[i].SetChecked = bCheck;
            }
            mCheckboxVol.SetChecked = GlobalSettings.GetInstance().Mute;
            mCheckboxHidePlayers.SetChecked = GlobalSettings.GetInstance().HidePlayers;
            mCheckboxPhysic.SetChecked = GlobalSettings.GetInstance().PhyDeath;
            mkCheckboxShowFriendEffects.SetChecked = GlobalSettings.GetInstance().ShowFriendsEffect;

            // page2
            ClearServerList();
            // Each TryGetValue below overwrites svrInfo through its out parameter.
            PortalClient.ServerInfo svrInfo = new PortalClient.ServerInfo();
            // The last-used and recommended slots are filled only when their ids exist in
            // ServerList; otherwise a slot keeps whatever it held.
            if (PortalClient.GetInstance().ServerList.TryGetValue(PortalClient.GetInstance().PreServerID, out svrInfo))
		    {
			    SetLastServer(svrInfo.id, svrInfo.name, svrInfo.type);
		    }
            if (PortalClient.GetInstance().ServerList.TryGetValue(PortalClient.GetInstance().RecServerID, out svrInfo))
            {
                SetRecServer(svrInfo.id, svrInfo.name, svrInfo.type);
            }
            // The current server label is blanked when the login server id is not in the list.
            if (PortalClient.GetInstance().ServerList.TryGetValue(PortalClient.GetInstance().LoginServerId, out svrInfo))
            {
                mCurServerName.text = svrInfo.name;
            }
            else
            {
                mCurServerName.text = "";
            }
            mCurRoleName.text = (Game.GetInstance().GetLocalPlayer() != null)
                ? Game.GetInstance().GetLocalPlayer().UserName
                : "";
            PortalClient portal = PortalClient.GetInstance();
            string szAccount = portal.User;
            // With a non-empty account on iOS the bind button is shown. On other platforms except
            // the web platform it is hidden. On the web platform the button and labels are left as
            // they were.
            if (string.Empty.Equals(szAccount) == false)
            {
                if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
                {
                    mBtnDlgBindAccount.gameObject.SetActive(true);
                    // A temporary account shows a hint in place of the account name and relabels
                    // the password button for binding; a regular account shows its own name.
                    if (PortalClient.IsTmpAccount(szAccount) == true)
                    {
                        mCurAccount.text = "临时账号(使用绑定账号功能可自定义一个正式账号)";
                        mLabelChangePsd.text = "绑定账号";
                    }
                    else
                    {
                        mCurAccount.text = szAccount;
                        mLabelChangePsd.text = "修改密码";
                    }
                }
                else if (Game.GetInstance().Platform != Game.EPlatform.EP_BELRAVEL_WEB)
                {
                    mBtnDlgBindAccount.gameObject.SetActive(false);
                }
            }
            else
            {
                mCurAccount.text = "";
                mBtnDlgBindAccount.gameObject.SetActive(false);
            }

            // Every server gets a button in the scrolling list, including those also shown in the
            // last-used and recommended slots.
            foreach (PortalClient.ServerInfo info in PortalClient.GetInstance().ServerList.Values)
            {
                AddServer(info.id, info.name, info.type);
            }

			// Must follow the AddServer loop so the table positions the new buttons.
			ReposServerList();

            DBVersion version = DBManager.GetInstance().GetDB<DBVersion>();
			if (version != null)
			{
				// Each version entry adds two lines, prefixed with an NGUI color tag: the
				// mVersionTotals entry for the key, then the pair's value. For example, one pair
				// with value "x" gives "[ccff99]" + total + "\r\n" + "x" + "\r\n".
				string logtest = "";
				foreach (KeyValuePair<string, string> pair in version.mVersions)
				{
					logtest += string.Format("[ccff99]{0}\r\n{1}\r\n", version.mVersionTotals[pair.Key], pair.Value);
				}
				mLabelLog.text = logtest;
			}
			else
			{
				mLabelLog.text = "";
			}

        }

        /// <summary>
        /// Destroys every server button under the scrolling panel except the child named
        /// DragObject.
        /// </summary>
        public void ClearServerList()
        {
            // Children are collected first and detached afterwards, because changing parents while
            // enumerating a transform would change the collection being walked.
            List<GameObject> removelist = new List<GameObject>();
            foreach (Transform obj in mServerListRoot.transform)
            {
                if (obj.name == "DragObject")
                {
                    continue;
                }
                removelist.Add(obj.gameObject);
            }
            foreach (GameObject obj in removelist)
            {
                // Destroy only takes effect at the end of the frame. Clearing the parent first
                // removes the object from the hierarchy at once, so a Reposition in the same frame
                // does not lay it out.
                obj.transform.parent = null;
                GameObject.Destroy(obj);
            }
        }

        /// <summary>
        /// Does nothing if the panel has no UITable component.
        /// </summary>
        public void ReposServerList()
        {
            UITable tab = mServerListRoot.GetComponent<UITable>();
            if (tab != null)
            {
                tab.Reposition();
            }
        }

        public void SetLastServer(uint serverId, string name, int type)
        {
			// The loop ends only because each child is detached. Without setting parent to null,
			// childCount would not drop and GetChild(0) would return the same child forever.
			while (mLastServer.transform.childCount > 0)
			{
				Transform child = mLastServer.transform.GetChild(0);
				child.parent = null;
				GameObject.Destroy(child.gameObject);
			}
			AddServer(mLastServer.transform, serverId, name, type);
        }

		/// <summary>
		/// Same clearing loop as SetLastServer, applied to the recommended-server slot.
		/// </summary>
		public void SetRecServer(uint serverId, string name, int type)
		{
			while (mRecServer.transform.childCount > 0)
			{
				Transform child = mRecServer.transform.GetChild(0);
				child.parent = null;
				GameObject.Destroy(child.gameObject);
			}
			AddServer(mRecServer.transform, serverId, name, type);
		}

        /// <summary>
        /// Adds one button to the scrolling list; callers call ReposServerList afterwards to lay it
        /// out.
        /// </summary>
        public void AddServer(uint serverId, string name, int type)
        {
			AddServer(mServerListRoot.transform, serverId, name, type);
        }

		private void AddServer(Transform parent, uint serverId, string name, int type)
		{
            // The prefab is loaded on every call. If it is missing, no button is made and nothing
            // is reported.
            UnityEngine.Object o = Resources.Load("UI/UIButtonServer");
            if (o != null)
			{
				GameObject newobj = GameObject.Instantiate(o) as GameObject;
				// The local transform is reset after parenting so the new button takes its
				// position, rotation and scale from the parent.
				newobj.transform.parent = parent;
				newobj.transform.localPosition = Vector3.zero;
				newobj.transform.localRotation = Quaternion.identity;
				newobj.transform.localScale = Vector3.one;

				Transform label = newobj.transform.Find("Label_ServerName");
				if (label != null)
				{
					UILabel lbl = label.GetComponent<UILabel>();
					if (lbl != null)
					{
						lbl.text = name;
					}
				}
				UIImageButton btn = newobj.GetComponent<UIImageButton>();
				if (btn != null)
				{
					// The id is stored boxed as a uint, and OnSwitchServer unboxes it with a uint
					// cast, so the stored type and the cast must match.
					btn.Param = serverId;
					btn.mOnClickBtnEx = OnSwitchServer;
				}
                // 新服状态label
                label = newobj.transform.Find("Label_ServerState");
                if (label != null)
                {
                    // Sprite_ServerState is looked up without a null check, so a prefab with the
                    // state label but no such sprite throws here.
                    UISprite sp = newobj.transform.Find("Sprite_ServerState").GetComponent<UISprite>();
                    UILabel lbl = label.GetComponent<UILabel>();
                    if (lbl != null)
                    {
                        // Bit 2 is tested before bit 32. Type 2 or 34 takes the first branch, type
                        // 0 the second and type 32 the third, so a value with bit 2 set never
                        // reaches the bit 32 test.
                        if ((type&2) == 2)
                        {
                            lbl.text = "爆";
                            sp.spriteName = "hongyuan";
                        }
                        else if ((type & 32) == 0)
                        {
                            lbl.text = "维";
                            sp.spriteName = "huiyuan";
                        }
                        else
                        {
                            lbl.text = "闲";
                            sp.spriteName = "lvyuan";
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Each tab wrapper forwards its fixed index and the new checked state.
        /// </summary>
        private void OnPage0Changed(bool check)
        {
            OnPageChanged(0, check);
        }

        private void OnPage1Changed(bool check)
        {
            OnPageChanged(1, check);
        }

        private void OnPage2Changed(bool check)
        {
            OnPageChanged(2, check);
        }

        private void OnPage3Changed(bool check)
        {
            OnPageChanged(3, check);
        }
        private void OnPage4Changed(bool check)
        {
            OnPageChanged(4, check);
        }

        /// <summary>
        /// The page follows its tab's checked state; an empty page slot is skipped.
        /// </summary>
        private void OnPageChanged(int index, bool check)
        {
            GameObject obj = mPages[index];
            if (obj != null)
            {
                obj.SetActive(check);
            }
        }

        /// <summary>
        /// Saves the mute flag, then applies it at once. The core object's AudioSource is disabled
        /// while muted, and NGUI's sound volume is set to 0, or to 1 when unmuted regardless of any
        /// earlier value.
        /// </summary>
        private void OnMuteChanged(bool check)
        {
            GlobalSettings.GetInstance().Mute = check;
            GlobalSettings.GetInstance().Save();
            AudioSource audioSource = Game.GetInstance().MainInterface.CoreObject.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.enabled = !check;
            }
            NGUITools.soundVolume = check ? 0 : 1;
        }

        private void OnShowFriendEffects(bool check)
        {
            GlobalSettings.GetInstance().ShowFriendsEffect = check;
            GlobalSettings.GetInstance().Save();            
        }

        /// <summary>
        /// The checkbox means hide, so the visibility passed to the main interface is its inverse.
        /// </summary>
        private void OnHidePlayers(bool check)
        {
            GlobalSettings.GetInstance().HidePlayers = check;
            GlobalSettings.GetInstance().Save();
            Game.GetInstance().MainInterface.SetRemotePlayersVisible(!check);
        }

        /// <summary>
        /// Only stores and saves PhyDeath; nothing is applied here.
        /// </summary>
        private void OnPhysicChanged(bool check)
        {
            GlobalSettings.GetInstance().PhyDeath = check;
            GlobalSettings.GetInstance().Save();
        }

        private void OnBtnClose()
        {
			Hide();
        }

        /// <summary>
        /// Each reported slider value is saved at once, so a drag saves once per change.
        /// </summary>
        private void OnMusicChange(float val)
        {
            GlobalSettings.GetInstance().MusicVolume = val;
            GlobalSettings.GetInstance().Save();
        }

        private void OnSFXChange(float val)
        {
            GlobalSettings.GetInstance().SFXVolume = val;
            GlobalSettings.GetInstance().Save();
        }

        /// <summary>
        /// Low passes 2 and High passes 0; ResetUI maps levels back to checkboxes in the same
        /// reversed order.
        /// </summary>
        private void OnBtnGL_Low()
        {
            OnGLChanged(2);
        }
        private void OnBtnGL_Mid()
        {
            OnGLChanged(1);
        }
        private void OnBtnGL_High()
        {
            OnGLChanged(0);
        }

        /// <summary>
        /// The level is written through Game's setter, then GlobalSettings is saved; ResetUI reads
        /// the level back from GlobalSettings.
        /// </summary>
        private void OnGLChanged(int level)
        {
            Game.GetInstance().GraphicLevel = level;
            GlobalSettings.GetInstance().Save();
        }

        #region RELOGIN
        /// <summary>
        /// Only asks for confirmation; OnReploginConfirm does the logout.
        /// </summary>
        private void OnBtnRelogin()
        {
            UIManager.GetInstance().ShowNoticeDlg("确定返回登录界面吗？", OnReploginConfirm, null);
        }
        #endregion

        #region Switch Account
        /// <summary>
        /// Reuses an existing bind window if there is one, otherwise creates one.
        /// </summary>
        private void OnBtnShowBindAccountDlg()
        {
            UIManager uiMan = UIManager.GetInstance();
            UIBindAccountWindow bindAccountWindow = uiMan.GetWindow<ly.ui.UIBindAccountWindow>();
            if (bindAccountWindow == null)
            {
                bindAccountWindow = uiMan.CreateWindow<ly.ui.UIBindAccountWindow>();
            }
            bindAccountWindow.Show();
            // Removing before adding keeps exactly one subscription when the dialog is opened
            // several times.
            bindAccountWindow.mkOnBindSuccessed -= OnAccountBindSuccess;
            bindAccountWindow.mkOnBindSuccessed += OnAccountBindSuccess;
        }

        /// <summary>
        /// Unsubscribes itself, shows the account name now held by PortalClient, and swaps the bind
        /// button for the password button.
        /// </summary>
        private void OnAccountBindSuccess()
        {
            UIManager uiMan = UIManager.GetInstance();
            UIBindAccountWindow bindAccountWindow = uiMan.GetWindow<ly.ui.UIBindAccountWindow>();
            if (bindAccountWindow != null)
            {
                bindAccountWindow.mkOnBindSuccessed -= OnAccountBindSuccess;
            }
            mCurAccount.text = PortalClient.GetInstance().User;
            mBtnDlgBindAccount.gameObject.SetActive(false);
            mBtnDlgChangePsd.gameObject.SetActive(true);
        }

        /// <summary>
        /// Logs out through the platform SDK and quits the SDK unless IsExitUIPlatform returns
        /// true, then calls ChangeRole. This is the same logout sequence as OnReploginConfirm.
        /// </summary>
        private void OnBtnShowChangePsdDlg()
        {
        		PlatformSDKManager.GetInstance().DoLogout( true );
				if( !Game.GetInstance().IsExitUIPlatform() )
				{
				    PlatformSDKManager.GetInstance().QuitSDK();
				}	
		        Game.GetInstance().ChangeRole();
        }

        /// <summary>
        /// Hides the change-password panel; also called after a successful reply.
        /// </summary>
        private void OnBtnCloseChangePsdDlg()
        {
            GameObject obj = FindChild("ChangePasswordRoot");
            obj.SetActive(false);
        }

        /// <summary>
        /// A temporary account only opens the panel here. A regular account on iOS has its inputs
        /// checked and sent. Any other case does nothing.
        /// </summary>
        private void OnBtnChangePsd()
        {
            string szAccount = PortalClient.GetInstance().User;
            if (string.Empty.Equals(szAccount) == false)
            {
                if (PortalClient.IsTmpAccount(szAccount) == true)
                {
                    GameObject obj = FindChild("ChangePasswordRoot");
                    obj.SetActive(true);
                }
                else if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
                {
                    string szOldPsd = mInputOldPsd.text;
                    string szNewPsd = mInputNewPsd.text;
                    string szConfirmPsd = mInputChangePsdConfirmPsd.text;

                    // The checks run in order and stop at the first failure: old password empty,
                    // old password not the session's (held as its MD5), new password empty, then
                    // new and confirmation differ. Only the new password is sent in the request.
                    if (szOldPsd.Length == 0)
                    {
                        UIManager.GetInstance().ShowNoticeDlg("密码不能为空");
                        return;
                    }
                    else if (AssetManager.GetMD5(szOldPsd) != PortalClient.GetInstance().Password)
                    {
                        UIManager.GetInstance().ShowNoticeDlg("密码错误");
                        return;
                    }
                    else if (szNewPsd.Length == 0)
                    {
                        UIManager.GetInstance().ShowNoticeDlg("新密码不能为空！");
                        return;
                    }
                    else if (szNewPsd != szConfirmPsd)
                    {
                        UIManager.GetInstance().ShowNoticeDlg("密码输入不一致，请重新输入！");
                        return;
                    }
                    PortalClient.GetInstance().RequestChangePassword(szNewPsd);
                }
            }            
        }

        /// <summary>
        /// The event payload is an int error code. 0 closes the panel and reports success, -3 asks
        /// the user to bind first, and any other value reports failure; a notice is shown in every
        /// case.
        /// </summary>
        private void HandleChangePsd(CEventBaseArgs arg)
        {
            int nErrorCode = (int)arg.arg;
            string szMsg = "";
            if (nErrorCode == 0)
            {
                szMsg = "修改成功";
            }
            else if (nErrorCode == -3)
            {
                szMsg = "请先绑定用户";
            }
            else
            {
                szMsg = "修改失败，请重新尝试";
            }
            if (nErrorCode == 0)
            {
                OnBtnCloseChangePsdDlg();                   
            }
            UIManager.GetInstance().ShowNoticeDlg(szMsg);
        }

        /// <summary>
        /// Logout and the conditional SDK quit run before Relogin, and HavenSwitchAccount is set
        /// after it.
        /// </summary>
        private void OnReploginConfirm(System.Object param)
        {
	        PlatformSDKManager.GetInstance().DoLogout(true);
			if( !Game.GetInstance().IsExitUIPlatform() )
			{
			    PlatformSDKManager.GetInstance().QuitSDK();		
			}     
            Game.GetInstance().Relogin();
            Game.GetInstance().HavenSwitchAccount = true;
        }

        /// <summary>
        /// Reads back the id stored by AddServer and passes it to the dialog as user data, which
        /// comes back to OnSwitchServerConfirm.
        /// </summary>
        private void OnSwitchServer(UIImageButton btn)
        {
            uint serverId = (uint)btn.Param;
            UIManager.GetInstance().ShowNoticeDlg("确定要切换服务器吗？", OnSwitchServerConfirm, null, serverId);
        }

        /// <summary>
        /// PortalClient and Game both get the new id before Relogin. Picking the current server
        /// only shows the SameServer message.
        /// </summary>
        private void OnSwitchServerConfirm(object userData)
        {
            uint serverId = (uint)userData;
            if (PortalClient.GetInstance().LoginServerId != serverId)
            {
                PortalClient.GetInstance().LoginServerId = serverId;
                Game.GetInstance().ServerID = serverId;
                Game.GetInstance().Relogin();
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage(SameServer);
            }
        }
        #endregion

        /// <summary>
        /// The game quits only through OnExitGameConfirm, after the user confirms.
        /// </summary>
        private void OnBtnGameExit()
        {
            UIManager.GetInstance().ShowNoticeDlg("确定要退出游戏吗？", OnExitGameConfirm, null);
        }

        private void OnExitGameConfirm(object userData)
        {
            Game.GetInstance().Quit();
        }
    }
}
