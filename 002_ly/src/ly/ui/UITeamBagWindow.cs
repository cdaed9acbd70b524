/*
 * Runs a three-tab team badge window: the equipped badges with the badge bag, badge upgrading, and
 * the star aura with its attribute totals. InitUI finds every control and hooks per-slot
 * callbacks. InitEvent subscribes to team, item, actor and player-info events, and ResetVar fills
 * the equipped slots, the bag and the star display, in that order. Server notifications route back
 * into InitUnLock, InitBag, UpdateStarLevel and UpdateBadgeLevelInfo, which rebuild their views
 * from TeamManager and ItemManager state. Selection is shared through mSelectIndex and mID, and
 * ButtonLevelup.Param carries the material check from UpdateBadgeLevelInfo to the upgrade click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;
using zenvodor.app;
using zenvodor.app.item;
using zenvodor.app.team;

namespace ly.ui
{
    /// <summary>
    /// Holds the controls that InitUI finds, plus the selection and star-tier state that the
    /// refresh methods and event handlers share. Player actions leave this window as equip,
    /// unequip, slot unlock, badge upgrade and star light-up requests.
    /// </summary>
    public class UITeamBagWindow : UIBaseWindow
    {
        #region 常量声明
        /// <summary>
        /// Six pages of sixteen slots make up the 96 bag slots of MAX_ITEM_COUNT. The page and slot
        /// arrays below are sized from these constants.
        /// </summary>
        public const int MAX_PAGE_COUNT		                = 6;	// 最大页数
        /// <summary>
        /// Three tab checkboxes, whose Param values 0, 1 and 2 select the panel sets in
        /// OnPanelPageCheckboxStateChange.
        /// </summary>
        public const int MAX_PANEL_COUNT                    = 3;    // 最大面板数
        /// <summary>
        /// InitBag and CreateItem both divide by this value to map a slot index to its page. For
        /// example, slot 20 lands on page 1.
        /// </summary>
        public const int ITEM_COUNT_PER_PAGE = 16;	// 每页物品数
        public const int MAX_ITEM_COUNT		                = 96;	// 每个包裹最大物品数
        /// <summary>
        /// This is only the starting value of mCurPageCount. InitBag replaces it with the page
        /// count computed from the badges found.
        /// </summary>
        public const int INIT_BAG_PAGE                      = 2;
        /// <summary>
        /// Resources path of the slot prefab that InitUI loads into ItemGameObject and CreateItem
        /// instantiates for each bag slot.
        /// </summary>
        public const string ItemPrefabName					= "UI/UIBagItem";
        public const string StarNormal                      = "lightball_high";
        public const string StarGray						= "lightball_gray";
        public const string BackNormal						= "lightball_blueback";
        public const string BackSel							= "lightball_yellowback";
        public const string LineNormal						= "line_high";
        public const string LineGray						= "line_gray";
        /// <summary>
        /// One sprite per lit-star position. star_level % 10 ranges from 0 to 9, so at most nine of
        /// the ten stars show as lit.
        /// </summary>
        public const int MAX_STAR_COUNT                     = 10;
        /// <summary>
        /// UpdateBadgeLevelInfo fills at most this many material slots, even though the compound
        /// info has six elements.
        /// </summary>
        public const int MAX_NEED_STUFF_COUNT               = 3;
        /// <summary>
        /// Only this many aura attribute rows exist. UpdateAuraDetail leaves any attributes beyond
        /// the sixteenth unshown.
        /// </summary>
        public const int MAX_AURA_COUNT                     = 16;
        /// <summary>
        /// UpdateStarLevel assigns these two sprite names to the star sprites, lit for positions
        /// below the star count and dim for the rest.
        /// </summary>
        public const string StarLighting                    = "wujiaoxing";
        public const string StarLightingAn                  = "wujiaoxing_an";
        #endregion

        #region 窗口控件
        public UIImageButton ButtonClose;
        /// <summary>
        /// Tab checkboxes. Their Param is stored as a boxed int and unboxed as int in the tab
        /// handler.
        /// </summary>
        public UICheckbox[] mCheckboxPanel = new UICheckbox[MAX_PANEL_COUNT];
        /// <summary>
        /// Bag page checkboxes. InitBag shows only the first mCurPageCount of them.
        /// </summary>
        public UICheckbox[] mCheckboxBag = new UICheckbox[MAX_PAGE_COUNT];
        /// <summary>
        /// The six equipped badge slots, with indices 0 to 5 stored in each drag object's
        /// Param.index.
        /// </summary>
        public BadgeItemElem[] mBadgeItems = new BadgeItemElem[6];
        /// <summary>
        /// Bag slots are created lazily by CreateItem, so a null entry means that slot object has
        /// not been made yet.
        /// </summary>
        public BadgeItemElem[] mBadgeBagItems = new BadgeItemElem[MAX_ITEM_COUNT];
        /// <summary>
        /// Material slots on the upgrade panel, filled and hidden by UpdateBadgeLevelInfo.
        /// </summary>
        public BadgeItemElem[] mNeedStuffItems = new BadgeItemElem[MAX_NEED_STUFF_COUNT];
        public UISprite[] mStars = new UISprite[MAX_STAR_COUNT];
        /// <summary>
        /// Rows of the aura detail list, filled by UpdateAuraDetail in dictionary order.
        /// </summary>
        public AuraItemElem[] mAuraItems = new AuraItemElem[MAX_AURA_COUNT];

        /// <summary>
        /// Tab content roots. OnPanelPageCheckboxStateChange switches these on and off per tab.
        /// </summary>
        public GameObject PanelShow;
        public GameObject PanelLevelup;
        public GameObject PanelBag;
        public GameObject PanelAttr;
        public GameObject PanelAuraDetail;
        /// <summary>
        /// Material area, shown only when the selected badge has an upgrade target item.
        /// </summary>
        public GameObject PanelExtend;
        /// <summary>
        /// InitUI hides this star effect object.
        /// </summary>
        public GameObject EffectGameObject;
        /// <summary>
        /// Its Param holds the bool material check written by UpdateBadgeLevelInfo.
        /// </summary>
        public UIImageButton ButtonLevelup;
        public UIImageButton ButtonAttr;
        public UIImageButton ButtonLight;
        public UIImageButton ButtonHelp;
        public UILabel LabelAttrAfter;
        public UILabel LabelAttrBefore;
        public UILabel LabelBadgeName;
        public UILabel LabelAttr;
        public UILabel LabelLightRate;
        public UILabel LabelRequireStuff;
        public UILabel LabelCurStuff;
        /// <summary>
        /// Shows the aura tier text set by UpdateStarLevel, with a special form at tier 10.
        /// </summary>
        public UILabel LabelStarLevel;
        public UILabel LabelAuraCurPercent;
        public UILabel LabelAuraTotalPercent;
        /// <summary>
        /// Grid that holds the ten star sprites. UpdateStarLevel repositions it after each refresh.
        /// </summary>
        public UIGrid mkStarGrid;

        public UIGrid GridBagPanel;
        /// <summary>
        /// Grid of bag page checkboxes. InitBag repositions it after changing which checkboxes are
        /// active.
        /// </summary>
        public UIGrid GridBagPage;
        public UIGrid GridStuffPanel;
        /// <summary>
        /// Paged scroll view over the bag. InitBag sets PageNum, and scrolling reports the new page
        /// to OnScrollPageChange.
        /// </summary>
        public UIMyScrollPanel ScrollPanelBag;
        /// <summary>
        /// Auto-hide component on PanelAuraDetail, whose callback is OnAutoHide.
        /// </summary>
        public UIAutoHide AutoHide;

        /// <summary>
        /// Shows a clone of the local player, built by ReLoadPlayerModel.
        /// </summary>
        public UIPreviewTexture mPreviewTexturePlayer;
        /// <summary>
        /// Shows a clone of the local player carrying its tier effect, built by
        /// ReLoadPlayerStarModel.
        /// </summary>
        public UIPreviewTexture mPreviewStarTexturePlayer;
        public UITexture TextureBack;

        public Transform PanelHelp;
        /// <summary>
        /// Auto-hide component on the help panel, handled by OnHelpPanelAutoHide.
        /// </summary>
        public UIAutoHide PanelHelpAutoHide;
        #endregion

        /// <summary>
        /// 页面单元
        /// </summary>
        public class PageItemElem
        {
            /// <summary>
            /// Parent transform that CreateItem attaches new slot objects to.
            /// </summary>
            public Transform Root;
            /// <summary>
            /// Laid out by CreateItem once the page's sixteenth slot exists.
            /// </summary>
            public UIGrid Grid;
        };
        /// <summary>
        /// One entry per bag page. InitUI fills all six from Page0 to Page5.
        /// </summary>
        public PageItemElem[] mGridBagPages = new PageItemElem[MAX_PAGE_COUNT];

        /// <summary>
        /// InitUI fills its drag object, texture and label from the UIBagItemDrag child.
        /// </summary>
        public veltalix.ItemManager.ItemElem ItemDrag = new ItemManager.ItemElem();
        /// <summary>
        /// Prefab loaded once in InitUI and cloned by CreateItem for every bag slot.
        /// </summary>
        GameObject ItemGameObject;

        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 徽章单元
        /// </summary>
        public class BadgeItemElem
        {
            public Transform Root;
            /// <summary>
            /// Carries the slot's group, index, id and locked flag in Param, and raises the click,
            /// drag and drop callbacks.
            /// </summary>
            public UIMyDragObject udo;
            public UILabel label;
            public UITexture tex;
            /// <summary>
            /// Set only for the equipped slots in InitUI. Bag and material slots leave it null.
            /// </summary>
            public UICheckbox checkbox;
        };

        /// <summary>
        /// 光环属性
        /// </summary>
        public class AuraItemElem
        {
            public Transform Root;
            /// <summary>
            /// Shows the attribute value scaled by the star percentage.
            /// </summary>
            public UILabel Label0;
            /// <summary>
            /// Shows the full summed attribute value.
            /// </summary>
            public UILabel Label1;
        }

        /// <summary>
        /// Bundles the unlock request. It is passed through ShowNoticeDlg as an object and cast
        /// back in UnLock.
        /// </summary>
        class CostParam
        {
            /// <summary>
            /// Number of badge slots to unlock in one request.
            /// </summary>
            public ushort count;
            /// <summary>
            /// Total gold needed, summed from GetCost over each slot.
            /// </summary>
            public int cost;
        }

        /// <summary>
        /// Counts the visible bag pages, which InitBag recomputes from the badge count.
        /// </summary>
        int mCurPageCount = INIT_BAG_PAGE;                                  // 当前申请页数
        /// <summary>
        /// Number of bag slot objects created so far, which is also the next index CreateItem
        /// fills. It only grows.
        /// </summary>
        int mBagItemIndex = 0;                                              // 当前查询包裹的物品索引值

        /// <summary>
        /// Fetched on the first click and reused by all three click handlers.
        /// </summary>
        UIPropPopUpDlg mPropPoUpDlg;                                        // 物品浮动窗口

        /// <summary>
        /// Keyed by attribute mod index, holding values summed across the team. CalculateBadgeAttr
        /// clears and refills it.
        /// </summary>
        Dictionary<byte, int> mAuraValues = new Dictionary<byte, int>();    // 光环属性集合

        /// <summary>
        /// Last id passed to UpdateBadgeLevelInfo, including 0. OnBagItemChangeCallback uses it to
        /// refresh the upgrade view after bag changes.
        /// </summary>
        uint mID;                                                           // 当前选择徽章ID
        /// <summary>
        /// ushort.MaxValue means no badge slot has been selected yet.
        /// </summary>
        ushort mSelectIndex = ushort.MaxValue;
        /// <summary>
        /// The aura tier (star_level / 10) whose effect was last applied to the player.
        /// </summary>
        uint mStarLevel;

        /// <summary>
        /// Only records the prefab name. Controls are looked up later, in InitUI.
        /// </summary>
        public UITeamBagWindow()
        {
            mPrefabName = "UITeamBagWindow";
        }

        #region 基类重载
        /// <summary>
        /// Finds every control by name or path under mUIObject, creates the slot element objects
        /// and hooks their callbacks. Then it starts the local player's star effect and builds both
        /// preview models.
        /// </summary>
        protected override void InitUI()
        {
            // The window fades in and out with an alpha scroll, upward on show and downward on
            // hide.
            mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
            mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;

            // 更新指针
            ButtonClose = FindChild("ButtonClose").GetComponent<UIImageButton>();

            // 分页按钮
            for ( int i = 0; i < MAX_PANEL_COUNT; ++i )
            {
                // Checkbox paths are Checkbox0 to Checkbox2, and Param keeps the tab number as a
                // boxed int.
                mCheckboxPanel[i] = mUIObject.transform.Find( string.Format( "Panel/PanelPage/Checkbox{0}", i ) ).GetComponent<UICheckbox>();
                mCheckboxPanel[i].Param = i;
                mCheckboxPanel[i].onStateChange += OnPanelPageCheckboxStateChange;
            }
            for ( int i = 0; i < MAX_PAGE_COUNT; ++i )
            {
                mCheckboxBag[i] = mUIObject.transform.Find( string.Format( "Panel/PanelBag/PanelBagPage/Checkbox{0}", i ) ).GetComponent<UICheckbox>();
                // Stored as a boxed ushort, because OnBagPageCheckboxStateChange unboxes it as
                // ushort. Unboxing to a different type would throw.
                mCheckboxBag[i].Param = (ushort)i;
                mCheckboxBag[i].onStateChange += OnBagPageCheckboxStateChange;
            }

            // 徽章单元
            Transform t;
            // The literal 6 matches the size of mBadgeItems. Slots are named UIBagItem0 to
            // UIBagItem5.
            for ( int i = 0; i < 6; ++i )
            {
                t = mUIObject.transform.Find( string.Format( "Panel/PanelShow/Panel/UIBagItem{0}", i ) );
                mBadgeItems[i] = new BadgeItemElem();
                mBadgeItems[i].Root = t;
                mBadgeItems[i].udo = t.GetComponent<UIMyDragObject>();
                mBadgeItems[i].tex = t.GetComponentInChildren<UITexture>();
                mBadgeItems[i].label = t.GetComponentInChildren<UILabel>();
                mBadgeItems[i].checkbox = t.GetComponent<UICheckbox>();
                // Group 100 marks the equipped badge slots. Every slot starts locked until
                // InitUnLock reads badge_slot_count.
                mBadgeItems[i].udo.Param.group = 100;
                mBadgeItems[i].udo.Param.index = (ushort)i;
                mBadgeItems[i].udo.Param.id = 0;
                mBadgeItems[i].udo.Param.locked = true;
                // Click, drag and drop all go to handlers on this window. The drag and drop
                // handlers have empty bodies.
                mBadgeItems[i].udo.OnClickCallBack += OnClickBadgeItem;
                mBadgeItems[i].udo.OnDragCallBack += OnDragItem;
                mBadgeItems[i].udo.OnDropCallback += OnDropItem;
                // Plain assignment replaces any handler already on the checkbox, so
                // OnBadgeCheckboxStateChange is its sole handler.
                mBadgeItems[i].checkbox.onStateChange = OnBadgeCheckboxStateChange;
            }

            // 预览面板
            PanelShow = FindChild("PanelShow");

            // 包裹面板
            PanelBag = FindChild("PanelBag");

            // 属性面板
            PanelAttr = FindChild("PanelAttr");

            // 升级面板
            PanelLevelup = FindChild("PanelLevelup");

            // 帮助界面
            PanelHelp = FindChild("PanelHelp").transform;
            // The help panel starts hidden, and OnClickHelpButton toggles it.
            PanelHelp.gameObject.SetActive( false );

            PanelHelpAutoHide = PanelHelp.GetComponent<UIAutoHide>();

            // 升级特效
            EffectGameObject = FindChild("StarEffect");
            EffectGameObject.SetActive( false );

            ButtonLevelup = FindChild("ButtonLevelup").GetComponent<UIImageButton>();

            ButtonHelp = FindChild( "ButtonHelp" ).GetComponent<UIImageButton>();

            LabelAttrAfter = FindChild("LabelAttrAfter").GetComponent<UILabel>();
            LabelAttrBefore = FindChild("LabelAttrBefore").GetComponent<UILabel>();
            LabelBadgeName = FindChild("LabelBadgeName").GetComponent<UILabel>();

            ButtonAttr = FindChild("ButtonAttr").GetComponent<UIImageButton>();
            ButtonLight = FindChild("ButtonLight").GetComponent<UIImageButton>();
            LabelAttr = FindChild("LabelAttr").GetComponent<UILabel>();

            LabelLightRate = FindChild("LabelLightRate").GetComponent<UILabel>();
            LabelRequireStuff = FindChild("LabelRequireStuff").GetComponent<UILabel>();
            LabelCurStuff = FindChild("LabelCurStuff").GetComponent<UILabel>();
            LabelStarLevel = FindChild( "LabelStarLevel" ).GetComponent<UILabel>();

            mPreviewTexturePlayer = FindChild("CameraPreviewPlayer").GetComponent<UIPreviewTexture>();
            mPreviewStarTexturePlayer = FindChild("CameraPreviewStarPlayer").GetComponent<UIPreviewTexture>();
            TextureBack = FindChild( "TextureBack" ).GetComponent<UITexture>();

            // 进度徽章
            Transform transDrag = FindChild("UIBagItemDrag").transform;
            // The drag item element reuses ItemManager's element type and fills only its drag
            // object, texture and label.
            ItemDrag.udo = transDrag.GetComponent<UIMyDragObject>();
            ItemDrag.tex = transDrag.GetComponentInChildren<UITexture>();
			ItemDrag.label = transDrag.GetComponentInChildren<UILabel>();

            // 徽章包裹
            for ( int i = 0; i < MAX_PAGE_COUNT; ++i )
            {
                // Page roots Page0 to Page5. CreateItem parents slots to these.
                transDrag = mUIObject.transform.Find( string.Format( "Panel/PanelBag/PanelView/PanelTable/Page{0}", i ) );
                mGridBagPages[i] = new PageItemElem();
                mGridBagPages[i].Root = transDrag;
                mGridBagPages[i].Grid = transDrag.GetComponent<UIGrid>();
            }

            transDrag = mUIObject.transform.Find("Panel/PanelBag/PanelView/PanelTable");
            // The same PanelTable transform carries both the page grid and the paged scroll panel.
            GridBagPanel = transDrag.GetComponent<UIGrid>();
            ScrollPanelBag = transDrag.GetComponent<UIMyScrollPanel>();

            transDrag = mUIObject.transform.Find("Panel/PanelBag/PanelBagPage");
            GridBagPage = transDrag.GetComponent<UIGrid>();

            // 人气星标
            mkStarGrid = mUIObject.transform.Find( "Panel/PanelAttr/PanelButton/StarRoot" ).GetComponent<UIGrid>();
            // Star0 to Star9, in the order UpdateStarLevel lights them.
            for ( int i = 0; i < MAX_STAR_COUNT; i++ )
            {
                transDrag = mUIObject.transform.Find( string.Format( "Panel/PanelAttr/PanelButton/StarRoot/Star{0}", i ) );
                mStars[i] = new UISprite();
                mStars[i] = transDrag.GetComponent<UISprite>();
            }

            for ( int i = 0; i < MAX_NEED_STUFF_COUNT; ++i )
            {
                // Material slots UIBagItem0 to UIBagItem2. Clicking one shows its item popup.
                transDrag = mUIObject.transform.Find( string.Format("Panel/PanelLevelup/PanelExtend/PanelStuff/UIBagItem{0}", i) );
                mNeedStuffItems[i] = new BadgeItemElem();
                mNeedStuffItems[i].Root = transDrag;
                mNeedStuffItems[i].tex = transDrag.GetComponentInChildren<UITexture>();
                mNeedStuffItems[i].label = transDrag.GetComponentInChildren<UILabel>();
                mNeedStuffItems[i].udo = transDrag.GetComponent<UIMyDragObject>();
                mNeedStuffItems[i].udo.OnClickCallBack += OnClickStuffItem;
            }
            
            for ( int i = 0; i < MAX_AURA_COUNT; ++i )
            {
                // Row names are zero-padded to two digits, from Item00 to Item15.
                transDrag = mUIObject.transform.Find( string.Format( "Panel/PanelAttr/PanelAuraDetail/PanelView/PanelTable/Item{0:D2}",i ) );
                mAuraItems[i] = new AuraItemElem();
                mAuraItems[i].Root = transDrag;
                mAuraItems[i].Label0 = transDrag.Find( "Label0" ).GetComponent<UILabel>();
                mAuraItems[i].Label1 = transDrag.Find( "Label1" ).GetComponent<UILabel>();
            }

            // 升级包面板
            GridStuffPanel = FindChild("PanelStuff").GetComponent<UIGrid>();
            PanelExtend = FindChild("PanelExtend");

            LabelAuraCurPercent = FindChild( "LabelAuraCurPercent" ).GetComponent<UILabel>();
            LabelAuraTotalPercent = FindChild( "LabelAuraTotalPercent" ).GetComponent<UILabel>();

            PanelAuraDetail = FindChild( "PanelAuraDetail" );
            AutoHide = PanelAuraDetail.GetComponent<UIAutoHide>();
            // The aura detail panel starts hidden, and OnClickAttrButton toggles it.
            PanelAuraDetail.SetActive( false );

            // Loaded once here, because CreateItem runs many times from InitBag.
            ItemGameObject = Resources.Load( ItemPrefabName ) as GameObject;

            // Without member info the star effect and both preview models are skipped, and both
            // previews stay without a model.
            TeamMemberInfoForClient mss = veltalix.TeamManager.GetInstance().GetMyMemberInfo();
            if ( mss == null )
            {
                return;
            }

            // star_level packs two values: tens are the aura tier shown as the player's star
            // effect, units are lit stars within the tier. For example, 37 gives tier 3 with 7
            // stars lit.
            uint starlevel = mss.star_level / 10;
            // The tier is narrowed to sbyte for the effect API. UnInitUI destroys the same tier.
            Game.GetInstance().MainInterface.GetLocalPlayer().CreateTeamStarsEffect( (sbyte)starlevel );

            // Both previews clone the live player. The star preview also clones the player's
            // effect object for the current tier when one exists.
            ReLoadPlayerModel();
            ReLoadPlayerStarModel();
        }

        /// <summary>
        /// Tears down what InitUI built: both preview clones and the player's tier star effect.
        /// </summary>
        protected override void UnInitUI()
        {
            // 卸载面板模型
            if ( null != mPreviewTexturePlayer )
            {
                // Destroys the cloned model that the preview holds, not the live player.
                UnityEngine.Object.DestroyObject( mPreviewTexturePlayer.mGameObject );
            }

            if ( null != mPreviewStarTexturePlayer )
            {
                UnityEngine.Object.DestroyObject( mPreviewStarTexturePlayer.mGameObject );
            }

            // Without member info the tier is unknown, so no effect is destroyed.
            TeamMemberInfoForClient mss = veltalix.TeamManager.GetInstance().GetMyMemberInfo();
            if ( mss == null )
            {
                return;
            }

            // The same tier is computed as in InitUI, so the effect destroyed here matches the one
            // created when the window opened.
            uint starlevel = mss.star_level / 10;
            Game.GetInstance().MainInterface.GetLocalPlayer().DestroyTeamStarsEffect( (sbyte)starlevel );
        }

        /// <summary>
        /// Subscribes every handler that UnInitEvent removes. Keep the two lists paired, or
        /// handlers will keep firing on a closed window.
        /// </summary>
        protected override void InitEvent()
        {
            // 监听消息事件
            veltalix.TeamManager.GetInstance().OnRepTeamListCallback += OnRepTeamListCallback;
            veltalix.TeamManager.GetInstance().OnRepTeamMemberListCallback += OnRepTeamMemberListCallback;
            veltalix.TeamManager.GetInstance().OnNotifyTeamCreateCallback += OnNotifyTeamCreateCallback;
            veltalix.TeamManager.GetInstance().OnUpdateMyTeamInfoCallback += OnUpdateMyTeamInfoCallback;
            veltalix.TeamManager.GetInstance().OnUpdateListTeamInfoCallback += OnUpdateListTeamInfoCallback;
            veltalix.TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback += OnNotifyTeamMemberInfoCallback;
            veltalix.TeamManager.GetInstance().OnUpdateNoticeCallback += OnUpdateNoticeCallback;
            veltalix.TeamManager.GetInstance().OnApplyResultCallback += OnApplyResultCallback;
            veltalix.TeamManager.GetInstance().OnApplyResultCallback += OnApplyResultCallback;
            veltalix.TeamManager.GetInstance().OnRemoveMemberCallback += OnRemoveMemberCallback;
            veltalix.TeamManager.GetInstance().OnRemoveApplyMemberCallback += OnRemoveApplyMemberCallback;
            veltalix.TeamManager.GetInstance().OnRemoveTeamCallback += OnRemoveTeamCallback;
            veltalix.TeamManager.GetInstance().OnNotifyCharBadgeInfoCallback += OnNotifyCharBadgeInfoCallback;
            veltalix.TeamManager.GetInstance().OnNotifyBadgeUnLockCallback += OnNotifyBadgeUnLockCallback;
            veltalix.TeamManager.GetInstance().OnStarLevelChangeCallback += OnStarLevelChangeCallback;

            veltalix.TeamManager.GetInstance().HideTeamLikeWindowCallback += HideTeamLikeWindowCallback;
            
            // Any inventory change rebuilds the bag and the upgrade info through
            // OnBagItemChangeCallback.
            veltalix.ItemManager.GetInstance().OnPropChange += OnBagItemChangeCallback;

            // Model and weapon switches rebuild the plain preview through PlayerModelChanged. The
            // star preview is not rebuilt by these events.
            Game.GetInstance().GetLocalPlayer().SubscribeActorEvent( global::Actor.ActorEvent.AE_SwitchModel, new veltalix.EventCtrl.EventProcessFunc( PlayerModelChanged ) );
            Game.GetInstance().GetLocalPlayer().SubscribeActorEvent( global::Actor.ActorEvent.AE_SwitchWeapon, new veltalix.EventCtrl.EventProcessFunc( PlayerModelChanged ) );
            

            // Button and panel callbacks. ButtonAttr toggles the aura detail panel, and
            // ButtonLight requests a star light-up.
            ButtonClose.mOnClickBtn += OnClickCloseButton;
            ButtonAttr.mOnClickBtn += OnClickAttrButton;
            ButtonLight.mOnClickBtn += OnClickLightButton;
            ButtonLevelup.mOnClickBtn += OnClickLevelupButton;
            ScrollPanelBag.OnPageChangeCallBack += OnScrollPageChange;
            AutoHide.OnSelectedCallback += OnAutoHide;
            ButtonHelp.mOnClickBtn += OnClickHelpButton;
            PanelHelpAutoHide.OnSelectedCallback += OnHelpPanelAutoHide;
            
            // 监听玩家属性同步事件
            veltalix.DBActor db = veltalix.DBManager.GetInstance().GetDB<veltalix.DBActor>();
            // Both the static and the per-instance player info events route to OnPlayerInfoChange,
            // which refreshes the star panel.
            if ( db != null )
            {
                veltalix.DBActor.OnPlayerInfoCallback += OnPlayerInfoChange;
                db.OnPlayerInfoModifyCallback += OnPlayerInfoChange;
            }

            // 消息同步
            veltalix.TeamManager.SendReqTeamMemberList();
        }

        /// <summary>
        /// Removes each subscription made in InitEvent. OnClickCloseButton also calls it directly,
        /// before the window is toggled off.
        /// </summary>
        protected override void UnInitEvent()
        {
            // 监听消息事件
            veltalix.TeamManager.GetInstance().OnRepTeamListCallback -= OnRepTeamListCallback;
            veltalix.TeamManager.GetInstance().OnRepTeamMemberListCallback -= OnRepTeamMemberListCallback;
            veltalix.TeamManager.GetInstance().OnNotifyTeamCreateCallback -= OnNotifyTeamCreateCallback;
            veltalix.TeamManager.GetInstance().OnUpdateMyTeamInfoCallback -= OnUpdateMyTeamInfoCallback;
            veltalix.TeamManager.GetInstance().OnUpdateListTeamInfoCallback -= OnUpdateListTeamInfoCallback;
            veltalix.TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback -= OnNotifyTeamMemberInfoCallback;
            veltalix.TeamManager.GetInstance().OnUpdateNoticeCallback -= OnUpdateNoticeCallback;
            veltalix.TeamManager.GetInstance().OnApplyResultCallback -= OnApplyResultCallback;
            veltalix.TeamManager.GetInstance().OnApplyResultCallback -= OnApplyResultCallback;
            veltalix.TeamManager.GetInstance().OnRemoveMemberCallback -= OnRemoveMemberCallback;
            veltalix.TeamManager.GetInstance().OnRemoveApplyMemberCallback -= OnRemoveApplyMemberCallback;
            veltalix.TeamManager.GetInstance().OnRemoveTeamCallback -= OnRemoveTeamCallback;
            veltalix.TeamManager.GetInstance().OnNotifyCharBadgeInfoCallback -= OnNotifyCharBadgeInfoCallback;
            veltalix.TeamManager.GetInstance().OnNotifyBadgeUnLockCallback -= OnNotifyBadgeUnLockCallback;
            veltalix.TeamManager.GetInstance().OnStarLevelChangeCallback -= OnStarLevelChangeCallback;

            veltalix.TeamManager.GetInstance().HideTeamLikeWindowCallback -= HideTeamLikeWindowCallback;

            veltalix.ItemManager.GetInstance().OnPropChange -= OnBagItemChangeCallback;

            ButtonClose.mOnClickBtn -= OnClickCloseButton;
            ButtonAttr.mOnClickBtn -= OnClickAttrButton;
            ButtonLight.mOnClickBtn -= OnClickLightButton;
            ButtonLevelup.mOnClickBtn -= OnClickLevelupButton;
            ScrollPanelBag.OnPageChangeCallBack -= OnScrollPageChange;
            AutoHide.OnSelectedCallback -= OnAutoHide;
            ButtonHelp.mOnClickBtn -= OnClickHelpButton;
            PanelHelpAutoHide.OnSelectedCallback -= OnHelpPanelAutoHide;
           
            veltalix.DBActor db = veltalix.DBManager.GetInstance().GetDB<veltalix.DBActor>();
            if ( db != null )
            {
                veltalix.DBActor.OnPlayerInfoCallback -= OnPlayerInfoChange;
                db.OnPlayerInfoModifyCallback -= OnPlayerInfoChange;
            }

            // The local player may be gone at this point, so its actor events are unsubscribed
            // only when it exists.
            global::Actor act = Game.GetInstance().GetLocalPlayer();
            if ( null != act )
            {
                // New delegate objects are passed here, wrapping the same method and target as the
                // ones subscribed in InitEvent.
                act.UnsubscribeActorEvent( global::Actor.ActorEvent.AE_SwitchModel, new veltalix.EventCtrl.EventProcessFunc( PlayerModelChanged ) );
                act.UnsubscribeActorEvent( global::Actor.ActorEvent.AE_SwitchWeapon, new veltalix.EventCtrl.EventProcessFunc( PlayerModelChanged ) );
            }
        }

        /// <summary>
        /// Order matters: slots first, so selection and level info are set, then the bag, then the
        /// star display.
        /// </summary>
        protected override void ResetVar()
        {
            // 初始化已解锁徽章
            InitUnLock();

            // 初始化徽章包裹
            InitBag();

            // Refreshes the star panel and may swap the player's tier effect, as described in
            // UpdateStarLevel.
            UpdateStarLevel();
        }

        /// <summary>
        /// 地图徽章解锁
        /// </summary>
        protected void InitUnLock()
        {
            // Rebuilds the six equipped slots from badge_slot_count and badge_items, and picks a
            // selected slot. Without member info, nothing changes.
            TeamMemberInfoForClient mss = veltalix.TeamManager.GetInstance().GetMyMemberInfo();
            if ( mss == null )
            {
                return;
            }

            // Becomes true once some slot is known to be selected, so the loop does not select a
            // second one.
            bool haschecked = false;
            // Keeps the user's current selection if that slot still holds a badge and is checked.
            // Otherwise the first filled slot becomes selected in the loop below.
            if ( ushort.MaxValue != mSelectIndex && 0u != mss.badge.badge_items[mSelectIndex] )
            {
                if ( mBadgeItems[mSelectIndex].checkbox.isChecked )
                {
                    haschecked = true;
                }
            }

            foreach ( BadgeItemElem item in mBadgeItems )
            {
                // Param.index was set to 0 through 5 in InitUI, so it doubles as the index into
                // badge_items.
                int index = item.udo.Param.index;

                // Slots below badge_slot_count are unlocked. Higher slots show the lock icon and
                // stay locked, which lets OnClickBadgeItem offer to unlock them.
                if ( index < mss.badge.badge_slot_count )
                {
                    // The texture is cleared first, so an unlocked slot never keeps the lock icon.
                    item.tex.mainTexture = null;
                    item.udo.Param.locked = false;
                    item.checkbox.enabled = true;

                    // A badge_items value of 0 marks an empty slot.
                    if ( 0 != mss.badge.badge_items[index] )
                    {
                        // The slot holds an item id, which is looked up for its icon and type
                        // index.
                        ItemTypeInfo iti = veltalix.ItemManager.GetInstance().GetItemInfoByID( mss.badge.badge_items[index] );
                        if ( iti != null )
                        {
                            veltalix.ItemManager.GetInstance().GetItemIcon( item.tex, iti.icon );
                            // Param.id receives the item type index. The upgrade and popup lookups
                            // use this id.
                            item.udo.Param.id = iti.type_idx;
                            item.checkbox.enabled = true;
                            item.udo.enabled = true;

                            // Selects the first filled slot only when no earlier selection
                            // survived the check above.
                            if ( !haschecked )
                            {
                                // 默认第一个徽章被选中
                                item.checkbox.SetChecked = true;
                                // Loads the upgrade view for the newly selected badge.
                                UpdateBadgeLevelInfo( item.udo.Param.id );
                                haschecked = true;
                                mSelectIndex = item.udo.Param.index;
                            }
                        }
                    }
                    else
                    {
                        // An empty unlocked slot is unchecked and disabled, so it can be neither
                        // selected nor clicked.
                        item.tex.mainTexture = null;
                        item.udo.Param.id = 0;
                        item.checkbox.SetChecked = false;
                        item.checkbox.enabled = false;
                        item.udo.enabled = false;
                    }
                }
                else
                {
                    // 不可选择
                    veltalix.ItemManager.GetInstance().GetItemIcon( item.tex, "lock" );
                    // Locked slots keep their drag object's locked flag set. OnClickBadgeItem uses
                    // that flag to offer the unlock dialog.
                    item.udo.Param.locked = true;
                    item.checkbox.SetChecked = false;
                    item.checkbox.enabled = false;
                    item.udo.enabled = false;
                }
            }

            // With no badge equipped, the window returns to the first tab, because the upgrade tab
            // refuses to open without a badge.
            if ( !TeamManager.GetInstance().HasBadgeOn() )
            {
                // Both isChecked and SetChecked are set, so the tab state and its visuals agree.
                mCheckboxPanel[0].isChecked = true;
                mCheckboxPanel[0].SetChecked = true;
            }
            else
            {
                // A kept selection still gets its upgrade info refreshed, since the materials may
                // have changed.
                if ( mSelectIndex != ushort.MaxValue )
                    UpdateBadgeLevelInfo( mBadgeItems[mSelectIndex].udo.Param.id );
            }
        }

        /// <summary>
        /// 徽章包裹初始化
        /// </summary>
        protected void InitBag()
        {
            // 查询包裹内物品
            ItemObjectInfo[] od = veltalix.ItemManager.GetInstance().GetGroup( ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM );
            // index counts the badges placed so far, which is also the next visible slot to fill.
            int index = 0;
            int nexindex = 0;
            foreach ( ItemObjectInfo item in od )
            {
                nexindex = index / ITEM_COUNT_PER_PAGE;
                // Null entries in the inventory group are skipped without using a slot.
                if ( item != null )
                {
                    ItemTypeInfo iti = veltalix.ItemManager.GetInstance().GetItemInfoByID( item.type_idx );
                    if ( iti != null )
                    {
                        // Only items whose main type is the badge type are shown. Other inventory
                        // items are ignored.
                        if ( (byte)ItemMainType.ITEM_MAIN_TYPE_BADGE_MERIDIAN == iti.main_type )
                        {
                            // Slot objects are created lazily and appended in order by CreateItem.
                            // This relies on mBagItemIndex equalling the first missing slot index,
                            // which holds because slots are filled from 0 upward and never
                            // removed.
                            if ( mBadgeBagItems[index] == null )
                            {
                                CreateItem();
                            }
                            // Param.index keeps the item's position in the inventory, not the
                            // visible slot number. This index is what the equip request sends.
                            mBadgeBagItems[index].udo.Param.index = item.index;
                            // Param.id holds the type index, used for the popup and its item
                            // lookup.
                            mBadgeBagItems[index].udo.Param.id = item.type_idx;

                            // 显示图标
                            veltalix.ItemManager.GetInstance().GetItemIcon( mBadgeBagItems[index].tex, iti.icon );
                            index++;
                        }
                    }
                }
            }

            // 空出其余项
            int nextmax = index;
            // Rounds the filled count up to whole pages, so the bag always shows at least one
            // page. For example, 0 items gives 16 slots, 17 gives 32, and exactly 32 stays at 32.
            if ( index == 0 || index % ITEM_COUNT_PER_PAGE != 0 )
            {
                nextmax = (index / ITEM_COUNT_PER_PAGE + 1) * ITEM_COUNT_PER_PAGE;
            }

            // The page count follows from the rounded slot count. For example, 17 badges give
            // nextmax 32 and so 2 pages.
            nexindex = nextmax / ITEM_COUNT_PER_PAGE;
            // Slots past the badges are cleared and their index set to ushort.MaxValue. Slot
            // objects are created only up to nextmax, and clearing stops at the first slot that
            // was never created.
            for ( int i = index; i < mBadgeBagItems.Length; i++ )
            {
                // Slots below nextmax are created so the last page is complete. Slots beyond it
                // are only cleared if they already exist.
                if ( i < nextmax && mBadgeBagItems[i] == null )
                {
                    CreateItem();
                }

                // Slots are created in order, so the first null one means none follow.
                if ( mBadgeBagItems[i] == null ) { break; }

                // An index of ushort.MaxValue marks an empty bag slot with no inventory position.
                mBadgeBagItems[i].udo.Param.index = ushort.MaxValue;
                mBadgeBagItems[i].udo.Param.id = 0;
                mBadgeBagItems[i].tex.mainTexture = null;
            }

            
            // 设置新的页码
            mCurPageCount = nexindex;
            // Shows exactly the first mCurPageCount page checkboxes and hides the rest.
            for ( int i = 0; i < MAX_PAGE_COUNT; ++i )
            {
                if ( i < mCurPageCount )
                {
                    mCheckboxBag[i].gameObject.SetActive( true );
                }
                else
                {
                    mCheckboxBag[i].gameObject.SetActive( false );
                }
            }

            // The grid is repositioned after the checkbox visibility changes, so the visible
            // checkboxes are laid out again.
            GridBagPage.repositionNow = true;
            GridBagPage.Reposition();

            // The scroll panel gets the same page count, so the checkboxes and the scroll pages
            // match.
            ScrollPanelBag.PageNum = (ushort)mCurPageCount;
        }

        /// <summary>
        /// Appends one slot object at index mBagItemIndex. The caller must keep that index below
        /// MAX_ITEM_COUNT, or the array store fails.
        /// </summary>
        protected void CreateItem()
        {
            // The new object is parented to the page that mBagItemIndex falls in, 16 slots per
            // page.
            int page = (mBagItemIndex) / ITEM_COUNT_PER_PAGE;

            // 创建物品对象
            GameObject itemobj = UnityEngine.Object.Instantiate( ItemGameObject ) as GameObject;
            // Names run from Item00 upward, zero-padded to two digits.
            itemobj.name = string.Format( "Item{0:D2}", mBagItemIndex );
            itemobj.transform.parent = mGridBagPages[page].Root;
            // Scale is reset to one and z to zero after parenting, so the slot sits flat on its
            // page.
            itemobj.transform.localScale = Vector3.one;
            Vector3 lp = itemobj.transform.localPosition;
            lp.z = 0.0f;
            itemobj.transform.localPosition = lp;

            BadgeItemElem ie = new BadgeItemElem();
            ie.Root = itemobj.transform;
            ie.udo = itemobj.GetComponent<UIMyDragObject>();
            ie.label = itemobj.GetComponentInChildren<UILabel>();
            ie.tex = itemobj.GetComponentInChildren<UITexture>();
            // Bag slots use the E_BAG drag group, unlike equipped slots, which use group 100.
            ie.udo.Param.group = (byte)UIMyDragObject.dragGroup.E_BAG;
            ie.udo.Param.id = 0;
            // Clicking a bag slot opens the equip popup through OnClickBagItem.
            ie.udo.OnClickCallBack += OnClickBagItem;
            // Scroll panel transform assigned to the drag object's Target.
            ie.udo.Target = ScrollPanelBag.transform;

            // The slot is stored at mBagItemIndex, which InitBag expects to equal the index it
            // found null.
            mBadgeBagItems[mBagItemIndex] = ie;

            // The page grid is laid out once, when its sixteenth slot is added. A partly filled
            // page is not repositioned here.
            if ( (mBagItemIndex % ITEM_COUNT_PER_PAGE) == (ITEM_COUNT_PER_PAGE - 1) )
            {
                mGridBagPages[page].Grid.Reposition();
            }

            // Advances to the next free index, so the next call fills the following slot.
            mBagItemIndex++;
        }

        /// <summary>
        /// Player info changes can alter the star stone count, so the star panel is refreshed.
        /// </summary>
        protected void OnPlayerInfoChange()
        {
            // Refreshes the star stone cost colors and the light button state.
            UpdateStarLevel();
        }

        /// <summary>
        /// 刷新标签文本
        /// </summary>
        protected void UpdateLabels()
        {
            // 刷新当前星石
            LabelCurStuff.text = string.Format( "当前星石: {0}", veltalix.DBActor.LocalActorInfo.star_stone );
        }

        /// <summary>
        /// 刷新光环等级信息
        /// </summary>
        protected void UpdateStarLevel()
        {
            // Rebuilds the star tab from the member's star_level. It returns early when member
            // info or the local player is missing.
            TeamMemberInfoForClient miss = TeamManager.GetInstance().GetMyMemberInfo();
            if ( miss == null )
            {
                return;
            }

            // The effect calls below need the local player, so the refresh stops without it.
            if ( veltalix.Game.GetInstance().MainInterface.GetLocalPlayer() == null )
            {
                return;
            }

            // newstarlevel is the tier (star_level / 10) and par below is the lit-star count
            // (star_level % 10). The effect is only swapped when the tier rises, and mStarLevel
            // records the tier last applied.
            uint newstarlevel = miss.star_level / 10;
            // A tier at or below mStarLevel leaves the effect alone. For example, going from 37 to
            // 38 stays at tier 3 and swaps nothing.
            if ( newstarlevel > mStarLevel )
            {
                // The previous tier's effect is taken to be newstarlevel - 1, which assumes the
                // tier rises one step at a time.
                Game.GetInstance().MainInterface.GetLocalPlayer().DestroyTeamStarsEffect( (sbyte)(newstarlevel - 1) );
                // The effect is switched to the new tier and then created.
                Game.GetInstance().MainInterface.GetLocalPlayer().SwitchTeamStarsEffect( (sbyte)newstarlevel );
                Game.GetInstance().MainInterface.GetLocalPlayer().CreateTeamStarsEffect( (sbyte)newstarlevel );

                // Remembers the applied tier, so later refreshes at the same tier skip the swap.
                mStarLevel = newstarlevel;
            }

            // Lit stars within the tier, from 0 to 9.
            uint par = miss.star_level % 10;
            // 设置光环等级
            if ( newstarlevel == 10 )
            {
                // Tier 10 uses a color from GetTeamStarLevelColor and notes that the top level has
                // been reached.
                LabelStarLevel.text = string.Format("{0}当前光环等级 {1} (已达到最高等级)[-]", TeamManager.GetInstance().GetTeamStarLevelColor(newstarlevel), newstarlevel);
            }
            else
            {
                LabelStarLevel.text = string.Format("当前光环      [ffff00]{0}级 ",  newstarlevel);
            }
            // 刷新人气的多少
            uint cur = 0;
            // Stars before par are lit, and the rest use the dim sprite. For example, par 7 lights
            // stars 0 to 6 and dims 7 to 9. Both of the remaining branches set the dim sprite.
            foreach ( UISprite item in mStars )
            {
                if ( cur < par )
                {
                    item.spriteName = StarLighting;
                }
                else if ( cur == par )
                {
                    item.spriteName = StarLightingAn;
                }
                else
                {
                    item.spriteName = StarLightingAn;
                }
                cur++;
            }

            // The raw star_level is shown directly as the bonus percent, so 37 displays as 37%.
            LabelAttr.text = string.Format( "当前加成    [ffff00]{0}%", miss.star_level );

            // The config row for the next step is keyed by the raw star_level + 1, not by the
            // tier. No row means there is no next step, so the light button is disabled below.
            TeamStarTypeInfoDB info = TeamManager.GetInstance().GetStarLevelInfo( (byte)(miss.star_level + 1) );
            // A row exists for star_level + 1, so another light-up is possible.
            if ( info != null )
            {
                // 设置所需星石
                if ( info.require_star_stone > veltalix.DBActor.LocalActorInfo.star_stone )
                {
                    // The current stone count shows in red when it is below the requirement and in
                    // yellow otherwise.
                    LabelRequireStuff.text = string.Format("消耗星石    [ffffff]{0}[-]/[ff0000]{1}", info.require_star_stone, veltalix.DBActor.LocalActorInfo.star_stone);
                }
                else
                {
                    LabelRequireStuff.text = string.Format("消耗星石    [ffffff]{0}[-]/[ffff00]{1}", info.require_star_stone, veltalix.DBActor.LocalActorInfo.star_stone);
                }

                // Both rates are stored in hundredths of a percent, so a raw 2500 displays as 25%.
                // The second value is the member's own bonus rate.
                LabelLightRate.text = string.Format("成功率      {0}% [c8c800]+{1}%[-]", (float)(info.ligth_rate) / 100, (float)miss.light_rate / 100 );

                // enabled and isEnabled are both set, so the button both reacts and looks enabled.
                ButtonLight.enabled = true;
                ButtonLight.isEnabled = true;
            }
            else
            {
                // With no next row, the cost and rate labels are blanked and the light button is
                // disabled.
                LabelRequireStuff.text = "";
                LabelLightRate.text = "";

                ButtonLight.enabled = false;
                ButtonLight.isEnabled = false;
            }


            // The star grid is laid out again after the sprite changes.
            mkStarGrid.Reposition();
        }

        /// <summary>
        /// 所需徽章合成信息
        /// </summary>
        protected void UpdateBadgeLevelInfo( uint id )
        {
            // Shows the upgrade path for badge type id: the current and next aura text, the badge
            // name, and up to three materials with their counts. mID is stored first, even for 0
            // or an id with no compound info.
            mID = id;

            // 要升级的徽章
            ItemCompoundInfo iti = veltalix.ItemManager.GetInstance().GetCompoundInfoBySrcWeaponID( id );
            // An id of 0 or no compound info means no upgrade. The labels are cleared and the
            // button is disabled before returning.
            if ( id == 0 || iti == null )
            {
                LabelBadgeName.text = "";
                LabelAttrBefore.text = "";
                LabelAttrAfter.text = "";
                ButtonLevelup.enabled = false;
                ButtonLevelup.isEnabled = false;

                PanelExtend.SetActive( false );
                return;
            }
            
            ItemTypeInfo itibefore = veltalix.ItemManager.GetInstance().GetItemInfoByID( id );
            // compound_id is the item the badge becomes after an upgrade.
            ItemTypeInfo itiafter = veltalix.ItemManager.GetInstance().GetItemInfoByID( iti.compound_id );

            // 徽章加成参数
            LabelAttrBefore.text = veltalix.ItemManager.GetInstance().GetItemAura( itibefore );
            // Without a target item, the text says the top level is reached and the materials area
            // is hidden.
            if ( itiafter != null )
            {
                LabelAttrAfter.text = veltalix.ItemManager.GetInstance().GetItemAura( itiafter );
                ButtonLevelup.enabled = true;
                ButtonLevelup.isEnabled = true;

                PanelExtend.SetActive( true );
            }
            else
            {
                LabelAttrAfter.text = "已达到最高等级";
                ButtonLevelup.enabled = false;
                ButtonLevelup.isEnabled = false;
                PanelExtend.SetActive( false );
            }

            // 徽章名称
            if ( itibefore != null )
            {
                // The name is colored by quality and followed by the item level.
                LabelBadgeName.text = string.Format( "{0}{1}[-] {2}级", veltalix.ItemManager.GetInstance().GetItemNameColorByQuality( itibefore.quality ), itibefore.name, itibefore.item_level );
            }

            // 进度徽章
            // 查找升级需要的物品，并显示在面板上
            int stuffcount = 0;
            // Starts true and is cleared by any material that is short.
            bool ok = true;
            // Collects at most three materials from the six compound elements. An element equal to
            // the badge's own id is skipped, since that is the badge being upgraded.
            for ( int i = 0; i < 6 && stuffcount < MAX_NEED_STUFF_COUNT; ++i )
            {
                // An item id of 0 marks an unused compound element.
                if ( iti.elems[i].item_id != 0 && iti.elems[i].item_id != id )
                {
                    // A material id with no item info is skipped and takes no slot.
                    ItemTypeInfo itemstuff = veltalix.ItemManager.GetInstance().GetItemInfoByID( iti.elems[i].item_id );
                    if ( itemstuff != null )
                    {
                        // 显示升级包
                        mNeedStuffItems[stuffcount].Root.gameObject.SetActive( true );

                        // 显示升级包
                        veltalix.ItemManager.GetInstance().GetItemIcon( mNeedStuffItems[stuffcount].tex, itemstuff.icon );

                        // 保存升级包的物品ID
                        mNeedStuffItems[stuffcount].udo.Param.id = itemstuff.type_idx;

                        // 总数
                        int stuffcountinbag = veltalix.TeamManager.GetInstance().GetBadgeCount( itemstuff.type_idx );
                        // Any material below its required amount clears ok. The result is stored
                        // on ButtonLevelup.Param, and the click handler reads it back.
                        if ( stuffcountinbag < iti.elems[i].item_amount )
                        {
                            // A short material shows its bag count in red against the required
                            // amount.
                            mNeedStuffItems[stuffcount].label.text = string.Format( "[ff0000]{0}[ffffff]/[ff9999]{1}", stuffcountinbag, iti.elems[i].item_amount );
                            ok = false;
                        }
                        else
                        {
                            mNeedStuffItems[stuffcount].label.text = string.Format( "[ff9999]{0}[ffffff]/[ff9999]{1}", stuffcountinbag, iti.elems[i].item_amount );
                        }

                        // Each material gets the next visible slot, so shown materials stay packed
                        // from slot 0.
                        stuffcount++;
                    }
                }
            }

            // Slots past the last material are hidden, so a badge with fewer materials shows no
            // stale ones.
            for ( int i = stuffcount; i < MAX_NEED_STUFF_COUNT; ++i )
            {
                mNeedStuffItems[i].Root.gameObject.SetActive( false );
            }

            // OnClickLevelupButton casts this to bool, so it must be set here before any click.
            // The early return above leaves the button disabled without setting it.
            ButtonLevelup.Param = ok;

            // The material grid is repositioned after the slots are shown or hidden.
            GridStuffPanel.Reposition();
        }

        /// <summary>
        /// 计算属性加成
        /// </summary>
        protected void CalculateBadgeAttr()
        {
            // 清除属性集合
            mAuraValues.Clear();

            // Sums each nonzero static attribute of every equipped badge across all team members
            // into mAuraValues. For example, two members each wearing a badge with value 30 on mod
            // 5 give mAuraValues[5] = 60.
            Dictionary<uint, TeamMemberInfoForClient> members = TeamManager.GetInstance().GetMemberList();
            foreach ( TeamMemberInfoForClient mis in members.Values )
            {
                // Null members are skipped.
                if ( mis != null )
                {
                    // Only slots below badge_slot_count are read. A slot id with no item info
                    // returns null and is skipped.
                    for ( byte i = 0; i < mis.badge.badge_slot_count; i++ )
                    {
                        ItemTypeInfo iti = veltalix.ItemManager.GetInstance().GetItemInfoByID( mis.badge.badge_items[i] );
                        if ( iti != null )
                        {
                            // 加成
                            for ( int j = 0; j < 3; ++j )
                            {
                                // Only the first three static attributes are read, and zero values
                                // add no entry.
                                if ( iti.static_attribute[j].value != 0 )
                                {
                                    // The attribute mod index is the dictionary key, so equal mods
                                    // from different badges add together.
                                    byte pro = iti.static_attribute[j].item_mod_idx;
                                    if ( mAuraValues.ContainsKey( pro ) )
                                    {
                                        mAuraValues[pro] += iti.static_attribute[j].value;
                                    }
                                    else
                                    {
                                        mAuraValues.Add( pro, iti.static_attribute[j].value );
                                    }
                                }
                            }
                        }                        
                    }
                }
            }
        }

        protected void UpdateAuraDetail()
        {
            // Fills the aura detail rows from the team-wide totals, scaled by the member's
            // star_level percent. Without member info the rows are left unchanged.
            TeamMemberInfoForClient mis = TeamManager.GetInstance().GetMyMemberInfo();
            if ( mis == null )
            {
                return;
            }

            // Recomputes the totals on every call, so the rows follow the current team badges.
            CalculateBadgeAttr();

            // The current bonus percent is the raw star_level. The maximum label always says 100%.
            LabelAuraCurPercent.text = string.Format( "当前加成 ({0}%)", mis.star_level );
            LabelAuraTotalPercent.text = string.Format( "最高加成 (100%)" );

            int cur = 0;

            // The aura multiplier is star_level / 100. At star_level 37, a summed value of 200
            // shows as (int)(200 * 0.37) = 74 in Label0, while Label1 shows the full 200.
            float per = (float)mis.star_level / 100.0f;
            // Rows follow the dictionary's enumeration order.
            foreach ( byte item in mAuraValues.Keys )
            {
                // Only the first MAX_AURA_COUNT attributes get a row. cur keeps counting past that
                // limit, so the hide loop below does nothing once the rows are full.
                if ( cur < MAX_AURA_COUNT )
                {
                    mAuraItems[cur].Root.gameObject.SetActive( true );
                    // The cast to int drops the fraction, so 200 × 0.37 = 74.0 shows as 74 and 30
                    // × 0.37 = 11.1 shows as 11.
                    mAuraItems[cur].Label0.text = string.Format( "[0191c9]{0}[-] [c8c800]+{1}[-]", ItemManager.GetAuraName( item ), (int)(mAuraValues[item] * per) );
                    mAuraItems[cur].Label1.text = string.Format( "[0191c9]{0}[-] [c8c800]+{1}[-]", ItemManager.GetAuraName( item ), mAuraValues[item] );
                }
                cur++;
            }

            // Hides the unused rows, so fewer attributes than before leave no stale rows.
            for ( int i = cur; i < MAX_AURA_COUNT; ++i )
            {
                mAuraItems[i].Root.gameObject.SetActive( false );
            }
        }

        #region 基本按钮点击响应
        protected void OnClickCloseButton()
        {
            // Events are unhooked before asking the main map to toggle the team window, so no
            // callback reaches this window while it closes.
            UnInitEvent();

            // The close goes through the main map window's team button. If that window is not
            // found, nothing is toggled, but the events stay unhooked.
            UIMainmapWindow window = (UIMainmapWindow)UIManager.GetInstance().GetWindow( "UIMainmapWindow" );
            if ( window != null )
            {
                window.OnClickTeamBtn();
            }
        }

        /// <summary>
        /// Closes the window through the same main map toggle as the close button, but leaves
        /// unhooking events to the normal teardown.
        /// </summary>
        private void HideTeamLikeWindowCallback()
        {
            UIMainmapWindow window = (UIMainmapWindow)UIManager.GetInstance().GetWindow( "UIMainmapWindow" );
            if ( window != null )
            {
                window.OnClickTeamBtn();
            }
            
        }

        /// <summary>
        /// Sends the upgrade request for the first checked equipped badge once the material check
        /// and level check pass.
        /// </summary>
        protected void OnClickLevelupButton()
        {
            // Cast from the bool stored by UpdateBadgeLevelInfo. Clicking before any Param is set
            // makes this cast fail.
            bool ok = (bool)ButtonLevelup.Param;
            if ( !ok )
            {
                // Short materials show a notice, and no request is sent.
                UINotifyMessageManager.GetInstance().ShowMessage( 8 );
                return;
            }

            foreach(var item in mBadgeItems)
            {
                // The first checked equipped slot decides which badge is upgraded.
                if ( item.checkbox.isChecked )
                {
                    TeamInformation ti = TeamManager.GetInstance().GetMyTeamInformation();
                    ItemTypeInfo iti = ItemManager.GetInstance().GetItemInfoByID( item.udo.Param.id );
                    if ( iti != null && ti != null )
                    {
                        // An upgrade is refused when the badge level already equals the team
                        // level.
                        if ( iti.item_level == ti.level )
                        {
                            UINotifyMessageManager.GetInstance().ShowMessage( 89 );
                            // break leaves the loop without sending anything, and the method then
                            // returns.
                            break;
                        }
                    }

                    // 查询升级包的信息
                    ItemCompoundInfo ic = ItemManager.GetInstance().GetCompoundInfoBySrcWeaponID( item.udo.Param.id );
                    // Without compound info for the badge, no request is sent and the loop moves
                    // on.
                    if ( ic != null )
                    {
                        // The request sends the slot index and the target compound id, and only
                        // the first checked badge is used.
                        veltalix.TeamManager.SendReqTeamBadgeLevelup( (byte)item.udo.Param.index,
                            ic.compound_id );
                        // Returns right after sending, so only one request goes out.
                        return;
                    }
                }
            }

            return;
        }

        protected void OnClickAttrButton()
        {
            // The panel is toggled first, and the rows are refilled even when the panel is being
            // hidden.
            PanelAuraDetail.SetActive( !PanelAuraDetail.activeSelf );
            UpdateAuraDetail();
        }

        /// <summary>
        /// Requests the next star step when a config row exists for star_level + 1 and the player
        /// has enough star stone.
        /// </summary>
        protected void OnClickLightButton()
        {
            // 检查当前是否足够
            TeamMemberInfoForClient miss = TeamManager.GetInstance().GetMyMemberInfo();
            if ( miss != null )
            {
                TeamStarTypeInfoDB ss = TeamManager.GetInstance().GetStarLevelInfo( (byte)(miss.star_level + 1) );
                // No row means there is no next step, so the click does nothing.
                if ( ss != null )
                {
                    // 如果不足提示
                    if ( ss.require_star_stone > veltalix.DBActor.LocalActorInfo.star_stone )
                    {                        
                        // Too little star stone shows a notice and sends nothing.
                        UINotifyMessageManager.GetInstance().ShowMessage( 83 );
                        return;
                    }

                    // The request carries no arguments. The new level comes back through the team
                    // update callbacks.
                    veltalix.TeamManager.SendReqTeamStarLevelup();
                }
            }
        }

        protected void OnClickHelpButton()
        {
            PanelHelp.gameObject.SetActive( !PanelHelp.gameObject.activeSelf );
        }
       
        protected void OnHelpPanelAutoHide( bool b )
        {
            // The button's world bounds are converted to screen space to compare with
            // Input.mousePosition.
            Bounds bd = ButtonHelp.collider.bounds;
            bd.min = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint( bd.min );
            bd.max = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint( bd.max );
            // The screen-space bounds are given a depth of 1 so that a mouse position with z = 0
            // can fall inside.
            bd.size = new Vector3( bd.size.x, bd.size.y, 1 );

            // Clicks on the toggle button itself are ignored. Otherwise the button's own toggle
            // and this auto-hide would both act on the same click.
            if ( bd.Contains( Input.mousePosition ) )
            {
                return;
            }

            // When b is false the help panel is hidden. A true value leaves it as it is.
            if ( !b )
            {
                PanelHelp.gameObject.SetActive( false );
            }
        }
        #endregion

        /// <summary>
        /// 每个状态图标的状态改变了
        /// </summary>
        /// <param name="state"></param>
        protected void OnBadgeCheckboxStateChange( bool state )
        {
            // The state argument is ignored. The slots are scanned instead, and the last checked
            // one wins.
            foreach ( BadgeItemElem badgeitem in mBadgeItems )
            {
                if ( badgeitem.checkbox.isChecked )
                {
                    // The selection is kept as a slot index, which InitUnLock later checks against
                    // badge_items.
                    mSelectIndex = badgeitem.udo.Param.index;
                }
            }
        }

        protected void OnPanelPageCheckboxStateChange( bool state )
        {
            // Shows the panels and previews for whichever tab is checked.
            foreach ( UICheckbox temp in mCheckboxPanel )
            {
                if ( temp.isChecked )
                {
                    // Unboxed as int, matching the boxed int stored in InitUI.
                    int param = (int)temp.Param;
                    if ( param == 0 )
                    {
                        // Tab 0 shows the preview and the bag, and swaps to the plain player
                        // preview.
                        PanelShow.SetActive( true );
                        PanelBag.SetActive( true );
                        PanelLevelup.SetActive( false );
                        PanelAttr.SetActive( false );

                        // The preview models may not exist when InitUI found no member info, hence
                        // the null checks.
                        if ( null != mPreviewTexturePlayer.mGameObject )
                        {
                            mPreviewTexturePlayer.mGameObject.SetActive( true );
                        }
                        if ( null != mPreviewStarTexturePlayer.mGameObject )
                        {
                            mPreviewStarTexturePlayer.mGameObject.SetActive( false );
                        }
                    }
                    else if ( param == 1 )
                    {
                        // 你当前没有装备徽章
                        if ( !veltalix.TeamManager.GetInstance().HasBadgeOn() )
                        {
                            // Without an equipped badge the upgrade tab is refused. Tab 0 is
                            // checked instead and the scan stops.
                            UINotifyMessageManager.GetInstance().ShowMessage( 87 );
                            mCheckboxPanel[0].isChecked = true;
                            mCheckboxPanel[0].SetChecked = true;
                            break;
                        }

                        // Tab 1 shows the preview and upgrade panels and leaves the preview models
                        // as they were.
                        PanelShow.SetActive( true );
                        PanelBag.SetActive( false );
                        PanelLevelup.SetActive( true );
                        PanelAttr.SetActive( false );
                    }
                    else if ( param == 2 )
                    {
                        // Tab 2 shows only the attribute panel and swaps to the star preview.
                        PanelShow.SetActive( false );
                        PanelBag.SetActive( false );
                        PanelLevelup.SetActive( false );
                        PanelAttr.SetActive( true );

                        if ( null != mPreviewTexturePlayer.mGameObject )
                        {
                            mPreviewTexturePlayer.mGameObject.SetActive( false );
                        }
                        if ( null != mPreviewStarTexturePlayer.mGameObject )
                        {
                            mPreviewStarTexturePlayer.mGameObject.SetActive( true );
                        }
                    }
                }
            }
        }

        protected void OnBagPageCheckboxStateChange( bool state )
        {
            // Scrolls the bag to the page of the checked page checkbox.
            foreach ( UICheckbox temp in mCheckboxBag )
            {
                if ( temp.isChecked )
                {
                    // Unboxed as ushort, matching the boxed ushort stored in InitUI.
                    ScrollPanelBag.ScrollToPage( (ushort)temp.Param );
                }
            }
        }

        #endregion

        #region 通知回调函数
        protected void OnRepTeamListCallback()
        {
        }

        /// <summary>
        /// Each member list reply rebuilds the equipped slots.
        /// </summary>
        protected void OnRepTeamMemberListCallback()
        {
            // 成员列表请求
            InitUnLock();
        }

        protected void OnNotifyTeamCreateCallback()
        {
        }

        protected void OnUpdateMyTeamInfoCallback()
        {
            // Syncs the tier and rebuilds both the equipped slots and the star panel.
            TeamMemberInfoForClient miss = TeamManager.GetInstance().GetMyMemberInfo();
            if ( miss == null )
            {
                return;
            }
            // mStarLevel is synced to the current tier before UpdateStarLevel runs, so a team info
            // refresh does not replay the effect swap.
            mStarLevel = miss.star_level / 10;

            // The slots are rebuilt before the star refresh, since badge slots may have changed
            // with the team info.
            InitUnLock();

            UpdateStarLevel();
        }

        protected void OnUpdateListTeamInfoCallback( ulong team_id )
        {
        }

        /// <summary>
        /// Only updates for the local character refresh the star panel. Other members are ignored.
        /// </summary>
        protected void OnNotifyTeamMemberInfoCallback( uint char_id )
        {
            // 自己
            if ( char_id == veltalix.DBActor.LocalActorInfo.obj_id )
            {
                UpdateStarLevel();
            }
        }

        protected void OnUpdateNoticeCallback()
        {
        }

        protected void OnApplyResultCallback( ulong team_id, byte state )
        {
        }

        protected void OnRemoveMemberCallback( uint char_id )
        {
        }

        protected void OnRemoveApplyMemberCallback( uint char_id )
        {
        }

        protected void OnRemoveTeamCallback( ulong team_id )
        {
        }

        /// <summary>
        /// The changed index is not used. All six slots are rebuilt.
        /// </summary>
        protected void OnNotifyCharBadgeInfoCallback( byte index )
        {
            InitUnLock();
        }

        /// <summary>
        /// New slot unlocks change badge_slot_count, so the slots are rebuilt.
        /// </summary>
        protected void OnNotifyBadgeUnLockCallback()
        {
            InitUnLock();
        }


        protected void UnLock( object param )
        {
            // param is the CostParam that OnClickBadgeItem passed through ShowNoticeDlg.
            CostParam cp = (CostParam)param;
            // 是否足够
            if (DBActor.LocalActorInfo.bind_gold + DBActor.LocalActorInfo.gold < cp.cost)
            {
                // Bound and unbound gold together must cover the cost. Otherwise a notice is shown
                // and nothing is sent.
                UINotifyMessageManager.GetInstance().ShowMessage( 34 );
                return;
            }

            // Requests unlocking cp.count badge storage slots in one message.
            veltalix.ItemManager.SendReqItemUnlockBagSlot( zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_BADGE_ITEM, cp.count );
        }
        #endregion

        #region 包裹回调函数
        /// <summary>
        /// A locked slot offers to unlock every slot up to and including it. A filled slot opens
        /// its popup with an unequip action and refreshes the upgrade view.
        /// </summary>
        protected void OnClickBadgeItem( UIMyDragObject caller )
        {
            if ( caller == null || caller.Param == null ) return;

            if ( caller.Param.locked )
            {
                // 未解锁
                int needunlockcount = (caller.Param.index - veltalix.TeamManager.GetInstance().UnLockCount) + 1;
                // Example: with UnLockCount 3, clicking slot 5 needs 5 − 3 + 1 = 3 slots, and the
                // loop sums GetCost(5), GetCost(4) and GetCost(3).
                int tempcount = 0;
                // Walks down from the clicked index, one slot for each slot to unlock.
                for ( int i = caller.Param.index; i > caller.Param.index - needunlockcount; --i )
                {
                    tempcount += veltalix.TeamManager.GetInstance().GetCost( i );
                }
                CostParam cp = new CostParam();
                cp.cost = tempcount;
                cp.count = (ushort)needunlockcount;
                string str = string.Format( "  消耗[c8c800]{0}[-]金币解锁[c8c800]{1}[-]个徽章格\n (优先使用绑定金币)", tempcount, needunlockcount );
                // The confirm dialog calls UnLock with cp when accepted.
                UIManager.GetInstance().ShowNoticeDlg( str, UnLock, null, cp );
            }
            else
            {
                // 非空格子
                if ( caller.Param.id != 0 )
                {
                    // 显示要查看的物品的详细信息
                    // 根据物品所在位置显示不一样的详情
                    if ( mPropPoUpDlg == null )
                    {
                        mPropPoUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                    }
                    if ( mPropPoUpDlg != null )
                    {
                        // Group 3 is used for the popup in all three click handlers.
                        mPropPoUpDlg.Param.group = 3;
                        mPropPoUpDlg.Param.id = caller.Param.id;
                        mPropPoUpDlg.Param.index = caller.Param.index;
                        mPropPoUpDlg.CallerPos = caller.transform.position;
                        mPropPoUpDlg.CallerSize = caller.Size;
                        // The caller size is scaled by the window's local scale, so the popup
                        // positions itself against the slot as it is drawn.
                        mPropPoUpDlg.CallerSize.x *= this.mUIObject.transform.localScale.x;
                        mPropPoUpDlg.CallerSize.y *= this.mUIObject.transform.localScale.y;

                        // The caller is passed as baseParam. OnGetOff casts it back to read the
                        // slot index.
                        mPropPoUpDlg.baseParam = caller;

                        ItemTypeInfo item = veltalix.ItemManager.GetInstance().GetItemInfoByID( caller.Param.id );
                        if ( item == null )
                        {
                            // This return also skips the upgrade refresh below.
                            return;
                        }
                       
                        // The popup's action button unequips the badge through OnGetOff.
                        mPropPoUpDlg.ShowCommon( "卸 下", OnGetOff );
                    }

                    // 查询详细信息
                    UpdateBadgeLevelInfo( caller.Param.id );
                }
            }
        }

        /// <summary>
        /// Opens the equip popup for a bag slot that holds a badge.
        /// </summary>
        protected void OnClickBagItem( UIMyDragObject caller )
        {
            // 是否拖动
            if ( caller.HasDraged == true )
            {
                // A click that ends a drag is ignored, so dragging never opens the popup.
                return;
            }

            if ( caller == null || caller.Param == null ) return;
            // Empty bag slots have id 0 and open nothing.
            if ( caller.Param.id == 0 ) return;

            // 显示要查看的物品的详细信息
            // 根据物品所在位置显示不一样的详情
            if ( mPropPoUpDlg == null )
            {
                mPropPoUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            }
            if ( mPropPoUpDlg != null )
            {
                mPropPoUpDlg.Param.group = 3;
                mPropPoUpDlg.Param.id = caller.Param.id;
                mPropPoUpDlg.Param.index = caller.Param.index;
                mPropPoUpDlg.CallerPos = caller.transform.position;
                mPropPoUpDlg.CallerSize = caller.Size;
                mPropPoUpDlg.CallerSize.x *= this.mUIObject.transform.localScale.x;
                mPropPoUpDlg.CallerSize.y *= this.mUIObject.transform.localScale.y;
                mPropPoUpDlg.baseParam = caller;

                ItemTypeInfo item = veltalix.ItemManager.GetInstance().GetItemInfoByID( caller.Param.id );
                if ( item == null )
                {
                    return;
                }
                
                // The popup's action button equips the badge through OnPutOn.
                mPropPoUpDlg.ShowCommon( "佩 戴", OnPutOn );
            }
        }

        /// <summary>
        /// Shows the popup for a material item.
        /// </summary>
        protected void OnClickStuffItem( UIMyDragObject caller )
        {
            if ( caller == null || caller.Param == null ) return;
            if ( caller.Param.id == 0 ) return;

            // 显示要查看的物品的详细信息
            // 根据物品所在位置显示不一样的详情
            if ( mPropPoUpDlg == null )
            {
                mPropPoUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            }
            if ( mPropPoUpDlg != null )
            {
                mPropPoUpDlg.Param.group = 3;
                mPropPoUpDlg.Param.id = caller.Param.id;
                mPropPoUpDlg.Param.index = caller.Param.index;
                mPropPoUpDlg.CallerPos = caller.transform.position;
                mPropPoUpDlg.CallerSize = caller.Size;
                mPropPoUpDlg.CallerSize.x *= this.mUIObject.transform.localScale.x;
                mPropPoUpDlg.CallerSize.y *= this.mUIObject.transform.localScale.y;
                // Unlike the badge and bag handlers, baseParam here is the popup's own Param and
                // not the caller.
                mPropPoUpDlg.baseParam = mPropPoUpDlg.Param;

                ItemTypeInfo item = veltalix.ItemManager.GetInstance().GetItemInfoByID( caller.Param.id );
                if ( item == null )
                {
                    return;
                }
             
                // Opened through the ShowCommon overload that takes no arguments, unlike the badge
                // and bag handlers.
                mPropPoUpDlg.ShowCommon();
            }
        }

        protected void OnDragItem( UIMyDragObject caller, Vector2 del )
        {
        }

        protected void OnDropItem( UIMyDragObject caller, UIMyDragObject drop )
        {
        }

        protected void OnScrollPageChange( ushort page )
        {
            // page must be below MAX_PAGE_COUNT, because it indexes the checkbox array directly.
            mCheckboxBag[page].isChecked = true;
        }

        /// <summary>
        /// 装备徽章
        /// </summary>
        /// <param name="param"></param>
        protected void OnPutOn( object param )
        {
            // param is the bag slot's drag object, and its Param.index is the inventory position
            // set in InitBag.
            UIMyDragObject uiu = (UIMyDragObject)param;
            // ushort.MaxValue means no free badge slot.
            ushort emptyslot = veltalix.TeamManager.GetInstance().GetEmptySlot();
            if ( emptyslot == ushort.MaxValue )
            {
                // With no free slot a notice is shown and no request is sent.
                UINotifyMessageManager.GetInstance().ShowMessage( 82 );
            }
            else
            {
                // Sends the inventory position, the badge storage type and the free slot to equip
                // into.
                veltalix.ItemManager.SendReqItemEquip( (ushort)uiu.Param.index, ItemStorageType.ITEM_STORAGE_TYPE_BADGE_ITEM, emptyslot );
            }
        }

        /// <summary>
        /// 卸下徽章
        /// </summary>
        /// <param name="param"></param>
        protected void OnGetOff( object param )
        {
            // param is the equipped slot's drag object, so Param.index is the badge slot from 0 to
            // 5.
            UIMyDragObject uiu = (UIMyDragObject)param;
            veltalix.ItemManager.SendReqItemUnEquip( ItemStorageType.ITEM_STORAGE_TYPE_BADGE_ITEM, (ushort)uiu.Param.index );
        }

        /// <summary>
        /// 包裹物品变化回调函数
        /// </summary>
        protected void OnBagItemChangeCallback()
        {
            // The bag is rebuilt first, and the level info is refreshed after it.
            InitBag();
            // The level info is refreshed for the last selected badge id, because material counts
            // depend on the bag contents.
            UpdateBadgeLevelInfo( mID );
        }
        #endregion

        #region
        protected void OnAutoHide( bool bflag )
        {
            // The same button check is used as for the help panel, so clicking the attr button
            // does not also auto-hide the panel it toggles.
            Bounds bd = ButtonAttr.collider.bounds;
            bd.min = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint( bd.min );
            bd.max = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint( bd.max );
            bd.size = new Vector3( bd.size.x, bd.size.y, 1 );
            if ( bd.Contains( Input.mousePosition ) )
            {
                return;
            }
            // Same rule as the help panel: a false flag hides the aura detail panel.
            if ( !bflag )
            {
                PanelAuraDetail.gameObject.SetActive( false );
            }
        }

        #endregion

        #region 模型世界世界

        /// <summary>
        /// 重新载入角色模型数据
        /// </summary>
        protected void ReLoadPlayerModel()
        {
            // The preview is rebuilt only when the preview component was found.
            if ( null != mPreviewTexturePlayer )
            {
                // The live player is cloned for the preview. The LocalPlayer component is stripped
                // so the copy does not act as the player, and its text meshes are cleared first.
                GameObject go = UnityEngine.Object.Instantiate( Game.GetInstance().MainInterface.GetLocalPlayer().gameObject ) as GameObject;
                // The preview takes the clone, and the clone's LocalPlayer component is looked up
                // on it.
                mPreviewTexturePlayer.SetGameObject( go );
                LocalPlayer lp = mPreviewTexturePlayer.mGameObject.GetComponent<LocalPlayer>();
                lp.ClearTextMesh();

                // Destroy removes the component at the end of the frame, after its text meshes
                // have been cleared.
                UnityEngine.Object.Destroy( lp );
            }
        }

        protected void LoadPlayerStarModel()
        {
        }

        protected void ReLoadPlayerStarModel()
        {
            // Builds a player clone with the current tier's effect attached and hides it until the
            // attribute tab is shown.
            if ( null != mPreviewStarTexturePlayer )
            {
                TeamMemberInfoForClient miss = TeamManager.GetInstance().GetMyMemberInfo();
                if ( miss == null )
                {
                    return;
                }

                // The tier is recomputed here instead of read from mStarLevel.
                uint starlevel = miss.star_level / 10;
                GameObject starobj = null;

                // The tier's effect is cloned from the live player's effect array at tier - 1.
                // Tier 0 has no effect, so the preview shows only the model.
                if ( starlevel > 0 &&
                    Game.GetInstance().MainInterface.GetLocalPlayer().mteamStarsEffects[starlevel - 1] != null && 
                    null != Game.GetInstance().MainInterface.GetLocalPlayer().mteamStarsEffects[starlevel - 1].mkEffectObject )
                {
                    starobj = UnityEngine.Object.Instantiate( Game.GetInstance().MainInterface.GetLocalPlayer().mteamStarsEffects[starlevel - 1].mkEffectObject ) as GameObject;
                }

                GameObject go = UnityEngine.Object.Instantiate( Game.GetInstance().MainInterface.GetLocalPlayer().gameObject ) as GameObject;
                if ( null != starobj )
                {
                    // The effect is moved to the clone's position before parenting, so it sits at
                    // the model's origin.
                    starobj.transform.position = go.transform.position;
                    starobj.transform.parent = go.transform;
                }
                // Same clone setup as ReLoadPlayerModel, with the effect attached first.
                mPreviewStarTexturePlayer.SetGameObject( go );
                LocalPlayer lp = mPreviewStarTexturePlayer.mGameObject.GetComponent<LocalPlayer>();
                lp.ClearTextMesh();

                UnityEngine.Object.Destroy( lp );

                // The star preview starts hidden and is shown only by the attribute tab.
                mPreviewStarTexturePlayer.mGameObject.SetActive( false );
            }
        }

        protected void PlayerModelChanged( global::ly.CEventBaseArgs arg )
        {
            // The event argument is ignored. Only the plain preview is rebuilt.
            ReLoadPlayerModel();
        }
        #endregion

        //////////////////////////////////////////////////////////////////////////
        // 人气
        //////////////////////////////////////////////////////////////////////////
        protected void OnStarLevelChangeCallback()
        {
        }
        #region 升星特效
        protected void OnEffectFinishCallback( UISpriteAnimation caller )
        {
            // Hides the animation object that finished playing.
            caller.gameObject.SetActive( false );
        }
        #endregion


    }

}
