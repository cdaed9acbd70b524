/*
 * Runs the guild-war screen: a three-page scroll of domains, where each page can hold one
 * sub-panel cloned from one of two templates. Data moves by request and notify: RequestPanelInfo
 * shows a waiting notice and sends a fief-info request, and the two subscribed handlers decode
 * replies, hide the notice, set the title area and pass the payload to ShowPanel, which builds,
 * reuses or replaces the single current panel. Paging, a 300-second timer, and reopening or
 * returning from the battle view all go back through RequestPanelInfo, mostly with
 * GuildWarManager.SLastSelectID, which ShowPanel updates. InitUI must run before InitEvent, since
 * the hookup uses the widgets it finds.
 */
using UnityEngine;
using zenvodor.data;
using ly;

namespace ly.ui
{
    public class UIGuildWarWindow : UIBaseWindow
    {
        /// <summary>
        /// Fixed page count: it sizes the panel array, sets the scroll PageNum and bounds the
        /// right-shift button at index 2.
        /// </summary>
        private const uint SDomainPanelCount = 3;
        /// <summary>
        /// Measured in DateTime ticks of 100 ns: 3 × 10^9 ticks × 100 ns = 300 s.
        /// </summary>
        private const long SSendUpdateStep = 3 * 1000 * 1000 * 1000L;       // 每300s自动刷新

        /// <summary>
        /// Set in InitUI and never cleared here, so Instance returns the last window that was
        /// initialized.
        /// </summary>
        private static UIGuildWarWindow SInstance;

        /// <summary>
        /// The only live sub-panel; at most one exists, parented under its fief's page.
        /// </summary>
        private UIGuildWarPanelBase mkCurrentPanel;
        /// <summary>
        /// Page of the fief being shown, -1 until the first ShowPanel; after that ShowPanel drops
        /// replies for other pages and OnPageChangeCB moves it.
        /// </summary>
        private int miLastPageIndex;


        private Transform mkRoot;
        private GameObject mkNoticsWindow;      // 公告面板

        private UIImageButton mkBTNClose;
        private UIImageButton mkBTNHelp;
        private GameObject mkHelpPanel;
        private UIButton mkBTNHelpPanel;


        private GameObject mkPanels;
        private UIImageButton mkBTNLeftShift;
        private UIImageButton mkBTNRightShift;

        private GameObject[] mkPanelTmplates;
        private Transform[] mkAllDomainPanel;
        private UIMyScrollPanel mkDomainScrollPanel;
        private GameObject mkDomainSprite;
        private UILabel mkLabelDomain;

        /// <summary>
        /// Tick count of the last initial or automatic refresh, compared in Update.
        /// </summary>
        private long mlLastUpdateTime;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UIGuildWarWindow()
        {
            this.miLastPageIndex = -1;
            // One slot per real PanelType value, filled from Template0 and Template1 in
            // InitWidget.
            this.mkPanelTmplates = new GameObject[2];
            this.mkAllDomainPanel = new Transform[SDomainPanelCount];
        }

        #region Instance

        public static UIGuildWarWindow Instance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return UIGuildWarWindow.SInstance;
            }
        }

        #endregion

        #region Init

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitUI()
        {
            // Instance is published before the null check, so it is set even when there is no UI
            // object to build.
            UIGuildWarWindow.SInstance = this;
            if (null == this.mUIObject)
            {
                return;
            }
            // Starts the refresh timer, so the first automatic request comes 300 s after init.
            this.mlLastUpdateTime = (long)System.DateTime.Now.Ticks;
            try
            {
                this.InitWidget();
            }
            catch (System.Exception ex)
            {
                // Lookup failures are reported and swallowed; fields not reached by then stay
                // null.
                Game.GetInstance().SendCoreDump(ex.Message, System.Environment.StackTrace, LogType.Exception);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitWidget()
        {
            this.mkRoot = this.mUIObject.transform.Find("PanelRoot");
            this.mkNoticsWindow = this.mkRoot.Find("NoticsWindow").gameObject;
            this.mkBTNClose = this.mkRoot.Find("CloseAnchor/IBClose").GetComponent<UIImageButton>();
            this.mkBTNHelp = this.mkRoot.Find("HelpBtnAnchor/IBHelp").GetComponent<UIImageButton>();
            this.mkHelpPanel = this.mkRoot.Find("HelpWindow").gameObject;
            this.mkBTNHelpPanel = this.mkHelpPanel.GetComponent<UIButton>();
            Transform kPanels = this.mkRoot.Find("Panels");
            this.mkPanels = kPanels.gameObject;
            this.mkBTNLeftShift = kPanels.Find("LeftShift/IBShift").GetComponent<UIImageButton>();
            this.mkBTNRightShift = kPanels.Find("RightShift/IBShift").GetComponent<UIImageButton>();
            this.mkDomainSprite = kPanels.Find("Title/SpriteDomain").gameObject;
            this.mkLabelDomain = kPanels.Find("Title/LabelDomain").GetComponent<UILabel>();
            Transform kScrollPanelTrans = kPanels.Find("DragPanel/ScrollPanel");
            this.mkDomainScrollPanel = kScrollPanelTrans.GetComponent<UIMyScrollPanel>();
            // Page count matches the domain array so page numbers index mkAllDomainPanel directly.
            this.mkDomainScrollPanel.PageNum = (int)SDomainPanelCount;
            for (int i = 0; i < SDomainPanelCount; ++i)
            {
                // Pages are found by name, DomainPanel0 to DomainPanel2; a missing name leaves
                // null in that slot.
                this.mkAllDomainPanel[i] = kScrollPanelTrans.Find("DomainPanel" + i);
            }
            for (int m = 0; m < 2; ++m)
            {
                GameObject gameObject = kScrollPanelTrans.Find("Template" + m).gameObject;
                // Templates are hidden so only clones appear; ShowPanel activates each clone after
                // parenting it.
                gameObject.SetActive(false);
                this.mkPanelTmplates[m] = gameObject;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void UnInitUI()
        {
            // Teardown also destroys the cloned panel's GameObject through its Destroy.
            if (null != this.mkCurrentPanel)
            {
                this.DestroyCurrentPanel();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitEvent()
        {
            this.mkBTNLeftShift.mOnClickBtn += new UIImageButton.OnClickBtn(this.OnIBLeftShiftClick);
            this.mkBTNRightShift.mOnClickBtn += new UIImageButton.OnClickBtn(this.OnIBRightShiftClick);
            this.mkDomainScrollPanel.OnPageChangeCallBack += this.OnPageChangeCB;
            this.mkBTNClose.mOnClickBtn += new UIImageButton.OnClickBtn(this.OnMainWindowClose);
            this.mkBTNHelp.mOnClickBtn += new UIImageButton.OnClickBtn(this.OnBTNHelpClick);
            this.mkBTNHelpPanel.mOnClickBtn += new UIButton.OnClickBtn(this.OnBTNHelpCloseClick);
            Game instance = Game.GetInstance();
            // Fief-info replies lead to the invasion panel and bid-up list replies to the bid-up
            // panel, both through ShowPanel.
            instance.SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GUILD_WAR_FIEF_INFO, new Game.DataReplyDelegate(this.HandleNotifyGuildWarFiefInfo));
            instance.SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GUILD_WAR_BIDUP_LIST, new Game.DataReplyDelegate(this.HandleNotifyGuildWarBidupRankingInfo));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void UnInitEvent()
        {
            // A new delegate for the same method and target compares equal, so -= removes the
            // handler added in InitEvent.
            this.mkBTNLeftShift.mOnClickBtn -= new UIImageButton.OnClickBtn(this.OnIBLeftShiftClick);
            this.mkBTNRightShift.mOnClickBtn -= new UIImageButton.OnClickBtn(this.OnIBRightShiftClick);
            this.mkDomainScrollPanel.OnPageChangeCallBack -= this.OnPageChangeCB;
            this.mkBTNClose.mOnClickBtn -= new UIImageButton.OnClickBtn(this.OnMainWindowClose);
            this.mkBTNHelp.mOnClickBtn -= new UIImageButton.OnClickBtn(this.OnBTNHelpClick);
            this.mkBTNHelpPanel.mOnClickBtn -= new UIButton.OnClickBtn(this.OnBTNHelpCloseClick);
            Game instance = Game.GetInstance();
            instance.UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GUILD_WAR_FIEF_INFO, new Game.DataReplyDelegate(this.HandleNotifyGuildWarFiefInfo));
            instance.UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GUILD_WAR_BIDUP_LIST, new Game.DataReplyDelegate(this.HandleNotifyGuildWarBidupRankingInfo));
        }
        #endregion

        #region Event OnClicked

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnMainWindowClose()
        {
            // Closing leaves the activity scene through the game instance rather than just hiding
            // this window.
            Game.GetInstance().ExitSceneForActivity();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void ResetUI()
        {
            // The root may have been hidden by OpenGuildWarBattleWindow; showing the window
            // restores it and asks again for the last selected fief.
            this.mkRoot.gameObject.SetActive(true);
            this.RequestPanelInfo(GuildWarManager.SLastSelectID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UIGuildWarBattleWindow OpenGuildWarBattleWindow()
        {
            zenvodor.protocol.c2ss.ReqGuildWarJoinInvasion kReq = new zenvodor.protocol.c2ss.ReqGuildWarJoinInvasion();
            // Joins the invasion of the current panel's domain, so a panel must exist; the request
            // goes out before the battle window is shown.
            kReq.fief_idx = this.mkCurrentPanel.DomainID;
            Net.NetClient.GetInstance().SendData(kReq.ToBin());
            // The guild-war root stays hidden while the battle view is up;
            // CloseGuildWarBattleWindow turns it back on.
            this.mkRoot.gameObject.SetActive(false);
            UIGuildWarBattleWindow kWindow = UIManager.GetInstance().GetWindow<UIGuildWarBattleWindow>();
            if (null == kWindow)
            {
                kWindow = UIManager.GetInstance().CreateWindow<UIGuildWarBattleWindow>();
                // Only a newly created window is added as a child; an existing one is just shown
                // again.
                this.AddChildWindow(kWindow);
            }
            kWindow.Show();
            return kWindow;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CloseGuildWarBattleWindow()
        {
            this.mkRoot.gameObject.SetActive(true);
            // A surviving panel keeps its last data; the last fief is requested only when no panel
            // exists.
            if (null == this.mkCurrentPanel)
            {
                this.RequestPanelInfo(GuildWarManager.SLastSelectID);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowNotics(bool bShow)
        {
            this.mkNoticsWindow.SetActive(bShow);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBTNHelpClick()
        {
            this.mkHelpPanel.SetActive(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBTNHelpCloseClick()
        {
            this.mkHelpPanel.SetActive(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowPanel(uint uiID, UIGuildWarPanelBase.PanelType eType, object kArgs)
        {
            // PT_Max and anything past it have no template or class, so they are ignored.
            if (eType >= UIGuildWarPanelBase.PanelType.PT_Max)
            {
                return;
            }
            DBGuildWarTemplate kDBGuildWar = DBGuildWarTemplate.GetInstance();
            DBGuildWarTemplate.Data kGuildWarData = kDBGuildWar.GetGuildWarDataByID(uiID);
            // An unknown fief ID leaves the current panel and SLastSelectID unchanged.
            if (null == kGuildWarData)
            {
                return;
            }
            // First reply after construction: adopt its fief page and scroll there, writing Page
            // only when it differs.
            if (this.miLastPageIndex == -1)
            {
                this.miLastPageIndex = (int)kGuildWarData.ui_fief_index;
                if (this.mkDomainScrollPanel.Page != (ushort)this.miLastPageIndex)
                {
                    this.mkDomainScrollPanel.Page = (ushort)this.miLastPageIndex;
                }
            }
            else if (this.miLastPageIndex != (int)kGuildWarData.ui_fief_index)   // 当前页切换了，则放弃此次创建请求
            {
                return;
            }
            else 
            {
                // Same page: a panel of the other type is destroyed so the matching one is built
                // below, while one of the same type is kept and only Reset.
                if (null != this.mkCurrentPanel && this.mkCurrentPanel.ThisPanelType != eType)
                {
                    this.DestroyCurrentPanel();
                }
            }
            // Recorded only after the page checks pass, so refreshes and reopening target the fief
            // last shown.
            GuildWarManager.SLastSelectID = uiID;
            if (null == this.mkCurrentPanel)
            {
                switch (eType)
                {
                    case UIGuildWarPanelBase.PanelType.PT_BidupWnd:
                        this.mkCurrentPanel = new UIGuildWarBidupPanel();
                        break;
                    case UIGuildWarPanelBase.PanelType.PT_InvasionWnd:
                        this.mkCurrentPanel = new UIGuildWarInvasionPanel();
                        break;
                }
                // PanelType is the template index: PT_BidupWnd (0) clones Template0,
                // PT_InvasionWnd (1) clones Template1.
                GameObject kGameObject = GameObject.Instantiate(this.mkPanelTmplates[(int)eType]) as GameObject;
                // Parented to the page at the fief's UI index, then local position, rotation and
                // scale are reset so the clone sits at the page origin, unscaled.
                kGameObject.transform.parent = this.mkAllDomainPanel[kGuildWarData.ui_fief_index];
                kGameObject.transform.localPosition = Vector3.zero;
                kGameObject.transform.localRotation = Quaternion.identity;
                kGameObject.transform.localScale = Vector3.one;
                kGameObject.SetActive(true);

                // Init comes before InitEvent so the hooks find their widgets; Reset then fills
                // both new and reused panels with the notify.
                this.mkCurrentPanel.Init(kGameObject.transform, eType);
                this.mkCurrentPanel.InitEvent();
            }
            this.mkCurrentPanel.Reset(kArgs);
            // Shift buttons follow the fief's page: index 0 disables left, index 2 disables right,
            // and index 1 enables both.
            this.EnableLeftShift(kGuildWarData.ui_fief_index != 0);
            this.EnableRightShift(kGuildWarData.ui_fief_index < (SDomainPanelCount-1));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DestroyCurrentPanel() 
        {
            if (null != this.mkCurrentPanel) 
            {
                this.mkCurrentPanel.Destroy();
                // Clearing the field lets the next ShowPanel build a fresh panel.
                this.mkCurrentPanel = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowDomainSprite() 
        {
            this.mkDomainSprite.SetActive(true);
            this.mkLabelDomain.gameObject.SetActive(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowDomainLabel(string strLabel)
        {
            this.mkDomainSprite.SetActive(false);
            this.mkLabelDomain.gameObject.SetActive(true);
            this.mkLabelDomain.text = strLabel;
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnIBLeftShiftClick()
        {
            // Page is unsigned; without this check, page 0 would give -1, which the cast turns
            // into 65535.
            if (this.mkDomainScrollPanel.Page > 0)
            {
                this.mkDomainScrollPanel.ScrollToPage((ushort)(this.mkDomainScrollPanel.Page - 1));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnIBRightShiftClick()
        {
            // Stops at the last page, index 2 (SDomainPanelCount - 1).
            if (this.mkDomainScrollPanel.Page < SDomainPanelCount-1)
            {
                this.mkDomainScrollPanel.ScrollToPage((ushort)(this.mkDomainScrollPanel.Page + 1));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnableLeftShift(bool bEnable)
        {
            // Sets both the behaviour's enabled flag and the button's own isEnabled state.
            this.mkBTNLeftShift.enabled = bEnable;
            this.mkBTNLeftShift.isEnabled = bEnable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnableRightShift(bool bEnable)
        {
            this.mkBTNRightShift.enabled = bEnable;
            this.mkBTNRightShift.isEnabled = bEnable;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPageChangeCB(ushort usPage)
        {
            // The new page becomes the accepted page before any reply arrives, so replies still in
            // flight for the old page are dropped by ShowPanel.
            this.miLastPageIndex = this.mkDomainScrollPanel.Page;
            if (null != this.mkCurrentPanel)
            {
                this.DestroyCurrentPanel();
            }
            // The page index is mapped to a fief through the template table, and that fief is
            // requested.
            DBGuildWarTemplate.Data kData = DBGuildWarTemplate.GetInstance().GetGuildWarDataByUIIndex(usPage);
            this.RequestPanelInfo(kData.fief_idx);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Update()
        {
            base.Update();
            System.DateTime kNow = System.DateTime.Now;
            // Example: with the timer set at tick T, a request goes out once the clock reaches T +
            // 3 × 10^9 ticks, 300 s later, and the timer restarts from that moment.
            if (kNow.Ticks - this.mlLastUpdateTime >= SSendUpdateStep)
            {
                this.mlLastUpdateTime = (long)System.DateTime.Now.Ticks;
                this.RequestPanelInfo(GuildWarManager.SLastSelectID);
            }
        }


        #region NetRequest
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RequestPanelInfo(uint uiDomainID)
        {
            // The notice and placeholder label stay up until a notify handler hides the notice and
            // replaces the title.
            this.ShowNotics(true);
            this.ShowDomainLabel("...正在获取数据");
            zenvodor.protocol.c2ss.ReqGuildWarFiefInfo kReq = new zenvodor.protocol.c2ss.ReqGuildWarFiefInfo(uiDomainID);
            Net.NetClient.GetInstance().SendData(kReq.ToBin());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleNotifyGuildWarFiefInfo(ushort protocol, byte[] data)
        {
            this.ShowNotics(false);
            Net.ByteArray kByteArray = new Net.ByteArray(data);
            zenvodor.protocol.ss2c.NotifyGuildWarFiefInfo kNotify = new zenvodor.protocol.ss2c.NotifyGuildWarFiefInfo();
            kNotify.FromBin(kByteArray);
            // The title shows the owner guild's name, with a disbanded marker added when
            // owner_guild_idx is 0.
            this.ShowDomainLabel(string.Format("{0}{1}的军团领地", kNotify.owner_guild_name, kNotify.owner_guild_idx == 0 ? "(已经解散)" : string.Empty));
            // The decoded notify becomes the argument of the panel's Reset.
            this.ShowPanel(kNotify.fief_idx, UIGuildWarPanelBase.PanelType.PT_InvasionWnd, kNotify);
            // While the battle view is meant to be open but is missing or hidden, the join request
            // is sent again through the invasion panel. It is sent only when ShowPanel has just
            // built or kept an invasion panel, and it is skipped if that reply was dropped for a
            // page mismatch.
            if (UIGuildWarBattleWindow.IsWindowOpen)
            {
                // When my_guild_process equals 1000 the flag is cleared instead, so later replies
                // stop sending the join request again.
                if (kNotify.my_guild_process != 1000)
                {
                    UIGuildWarBattleWindow kUIBattleWindow = UIManager.GetInstance().GetWindow<UIGuildWarBattleWindow>();
                    UIGuildWarInvasionPanel kInvasionPanel = this.mkCurrentPanel as UIGuildWarInvasionPanel;
                    if (null != kInvasionPanel && (null == kUIBattleWindow || !kUIBattleWindow.IsShow))
                    {
                        kInvasionPanel.OnIBIBJoinToInvasionClick();
                        return;
                    }
                }
                else
                {
                    UIGuildWarBattleWindow.IsWindowOpen = false;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleNotifyGuildWarBidupRankingInfo(ushort protocol, byte[] data)
        {
            this.ShowNotics(false);
            Net.ByteArray kByteArray = new Net.ByteArray(data);
            zenvodor.protocol.ss2c.NotifyGuildWarBidupRankingInfo kNotify = new zenvodor.protocol.ss2c.NotifyGuildWarBidupRankingInfo();
            kNotify.FromBin(kByteArray);
            // Bid-up replies show the domain sprite in place of a text title.
            this.ShowDomainSprite();
            this.ShowPanel(kNotify.fief_idx, UIGuildWarPanelBase.PanelType.PT_BidupWnd, kNotify);
        }
        #endregion
    }
}
