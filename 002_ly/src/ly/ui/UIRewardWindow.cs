/*
 * Builds and drives a four-page rewards window: login gifts, a fixed day page, activity gifts and
 * VIP gifts, with a code-redemption box on the activity page. InitUI finds the tabs and pages in
 * the loaded UI. It fills each page from the gift database, filtered by a target value stored on
 * that page's tab, and registers each claim button in lookup tables keyed by gift id. InitEvent
 * then subscribes to the reward and activity managers, whose add and delete notifications enable,
 * disable, show or hide rows through those tables. Clicks either send claim requests through the
 * managers or open a shared property popup that lists a gift's contents.
 */
namespace ly.ui
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using zenvodor.app.item;
    using zenvodor.app.mail;
    using zenvodor.app.polis;
    using zenvodor.app.unit;
    using static zenvodor.protocol.c2ss;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    /// <summary>
    /// Tab state, page roots and per-page element tables are kept in fields, so notification
    /// handlers that arrive after setup can find the row for a gift id without searching the scene.
    /// </summary>
    public class UIRewardWindow : UIBaseWindow
    {
        /// <summary>
        /// Number of tabs and pages; mPageItems, mTitleItems and both setup loops in InitUI are
        /// sized for exactly four.
        /// </summary>
        public const int TitlesCount = 4;
        /// <summary>
        /// Slots per login row and icon slots per VIP or activity row; the loops use the literal 5
        /// rather than these names, so changing these constants alone changes nothing.
        /// </summary>
        public const int ItemCountPerLineInLogin = 5;
        public const int ItemCount = 5;
        /// <summary>
        /// Same value as ActivityPage; InitUI formats the literal 2 into the code-input paths
        /// instead of using this name.
        /// </summary>
        public const int MailPageIndex = 2;
        /// <summary>
        /// Gift type that marks the login page's VIP slot; InitRewardsLogin, OnAddGift and
        /// OnDelGift compare against the literal 12 rather than this name.
        /// </summary>
        public const byte VIPType = 12;
        public const int ActivityGiftType = 20;
        /// <summary>
        /// Page indices, which are also the tab indices; InitUI passes 0 to 3 to the page builders
        /// in this order.
        /// </summary>
        public const byte LoginPage = 0;
        public const byte DayPage = 1;
        public const byte ActivityPage = 2;
        public const byte VIPPage = 3;
        /// <summary>
        /// Rows scanned by InitRewardsDay on the day page; its loop uses the literal 1.
        /// </summary>
        public const byte DayLineCount = 1;
        /// <summary>
        /// Resource paths passed to Resources.Load; when a row prefab fails to load, the row
        /// builders that check it create no rows.
        /// </summary>
        public const string LoginRewardPrefabName = "UI/UIRewardLoginItem";
        public const string VipRewardPrefabName = "UI/UIRewardVipItem";
        public const string ActivityRewardPrefabName = "UI/UIRewardActivityItem";
        public const string CodeRewardPrefabName = "UI/UIRewardCodeItem";
        public const string MailRewardPrefabName = "UI/UIRewardMailItem";
        /// <summary>
        /// DrawString is the caption OnAddGift sets when a gift becomes claimable; DrawedString is
        /// the one OnDelGift sets when it is taken away.
        /// </summary>
        public const string DrawString = "领 取";
        public const string DrawedString = "已领取";
        /// <summary>
        /// Caller size given to the popup for gift, mail and polis tooltips; OnClickItem uses the
        /// clicked object's own size instead.
        /// </summary>
        public Vector3 Size = new Vector3(100f, 100f, 0f);
        /// <summary>
        /// One root and UITable per page, indexed by page number; InitUI fills it before any page
        /// builder runs, because the builders parent their rows under these roots.
        /// </summary>
        private PageItemElem[] mPageItems = new PageItemElem[4];
        /// <summary>
        /// One entry per tab; each tab's drag object carries, in Param.callbackVar1, the gift
        /// target value that decides which database gifts belong to that page.
        /// </summary>
        private TitleItemElem[] mTitleItems = new TitleItemElem[4];
        /// <summary>
        /// Set by OnTitlesStateChange to the checked tab index and that tab's target value.
        /// </summary>
        private byte mCurPage;
        private int mCurID;
        /// <summary>
        /// Gift package database fetched once in the constructor; all gift name, type and content
        /// lookups go through it.
        /// </summary>
        private DBGiftPackage mDBGift;
        private Transform PageRoot;
        /// <summary>
        /// Maps a gift id to the element whose button and caption OnAddGift and OnDelGift update;
        /// filled by the login, day and VIP builders. Activity rows are tracked separately in
        /// mActivityRewardItems.
        /// </summary>
        private Dictionary<uint, BaseItemElem> mAll = new Dictionary<uint, BaseItemElem>();
        /// <summary>
        /// Shared popup, fetched on the first click that needs it and reused afterwards.
        /// </summary>
        private UIPropPopUpDlg mPropPopUpDlg;
        /// <summary>
        /// Login slot per gift id; the matching info table is the set of gifts whose target equals
        /// tab 0's value, assigned through InitRewards's out parameter.
        /// </summary>
        private Dictionary<uint, RewardItemElem> mLoginRewardItems = new Dictionary<uint, RewardItemElem>();
        private Dictionary<uint, GiftPackageInfoDB> mLoginRewardsInfo = new Dictionary<uint, GiftPackageInfoDB>();
        /// <summary>
        /// Stays an empty element until InitRewardsLogin replaces it with the login slot whose gift
        /// type is VIPType; OnAddGift and OnDelGift update it for any gift of that type.
        /// </summary>
        private RewardItemElem LoginVipItemElem = new RewardItemElem();
        private Dictionary<uint, RewardItemElem> mDayRewardItems = new Dictionary<uint, RewardItemElem>();
        private Dictionary<uint, GiftPackageInfoDB> mDayRewardsInfo = new Dictionary<uint, GiftPackageInfoDB>();
        private RewardItemElem RewardItemPolis = new RewardItemElem();
        /// <summary>
        /// Claim button in the day page's second slot, found by path in InitUI;
        /// OnVPActivityCallback enables it when its activity starts and disables it when the
        /// activity ends, and a click on it disables it too.
        /// </summary>
        public UIImageButton mFreeVpBtn;
        private Dictionary<uint, VipItemElem> mVipRewardItems = new Dictionary<uint, VipItemElem>();
        private Dictionary<uint, GiftPackageInfoDB> mVipRewardsInfo = new Dictionary<uint, GiftPackageInfoDB>();
        /// <summary>
        /// Activity rows by gift id. A delete hides a row instead of removing it, so a later add
        /// can show the same row again. The info table holds every gift with the activity target,
        /// including gifts not held yet.
        /// </summary>
        private Dictionary<uint, ActivityItemElem> mActivityRewardItems = new Dictionary<uint, ActivityItemElem>();
        private Dictionary<uint, GiftPackageInfoDB> mActivityRewardsInfo = new Dictionary<uint, GiftPackageInfoDB>();
        /// <summary>
        /// Code-redemption widgets on the activity page; OnClickDrawCodeButton reads LabelCode's
        /// text, not a value from InputCode.
        /// </summary>
        private UILabel LabelCode;
        private UIImageButton ButtonDraw;
        private UIInput InputCode;
        private Dictionary<ulong, MailItemElem> mMailRewardItems = new Dictionary<ulong, MailItemElem>();
        private int mMainlIndex;
        private UIImageButton mCloseBtn;
        /// <summary>
        /// The scroll panel pages the content, the shared drag object's Target2 follows the current
        /// page root, and mTabRoot holds the tab grid.
        /// </summary>
        private UIMyScrollPanel mScrollPanel;
        private UIMyDragObject mDragObject;
        private UIGrid mTabRoot;
        private UnityEngine.Object mItemPrefab;
        private UnityEngine.Object ActivityRewardObject;
        private Dictionary<ulong, UIMailItem> mMailItems = new Dictionary<ulong, UIMailItem>();

        /// <summary>
        /// Sets the prefab name for the base window, and loads the mail-row prefab and the gift
        /// database before any Init call uses them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UIRewardWindow()
        {
            this.mPrefabName = "UIRewardWindow";
            this.mItemPrefab = UnityEngine.Resources.Load(MailRewardPrefabName);
            this.mDBGift = DBManager.GetInstance().GetDB<DBGiftPackage>();
        }

        /// <summary>
        /// Creates the row for one activity gift under the given page, or shows the existing row if
        /// that gift id was seen before, then lays out the page's table again so rows close up or
        /// make room. The prefab is loaded once and cached in ActivityRewardObject. The row's draw
        /// button and header carry the gift id, which tells OnClickDrawGiftButton and
        /// OnClickGiftItem which gift to act on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AddOneRewardsActivity(byte page, GiftPackageInfoDB gift)
        {
            if (!this.mActivityRewardItems.ContainsKey(gift.type_idx))
            {
                if (null == this.ActivityRewardObject)
                {
                    this.ActivityRewardObject = UnityEngine.Resources.Load(ActivityRewardPrefabName);
                }
                if (null != this.ActivityRewardObject)
                {
                    // The row is parented first and then its local scale and position are reset,
                    // because setting transform.parent keeps the world transform; a z of -1 places
                    // the row in front of the page.
                    GameObject itemObj = (GameObject) UnityEngine.Object.Instantiate(this.ActivityRewardObject);
                    itemObj.name = "Item";
                    itemObj.transform.parent = this.mPageItems[page].Root;
                    itemObj.transform.localScale = Vector3.one;
                    Vector3 localPos = Vector3.zero;
                    localPos.z = -1f;
                    itemObj.transform.localPosition = localPos;
                    itemObj.layer = LayerMask.NameToLayer("UI");
                    if (null != itemObj)
                    {
                        ActivityItemElem activityElem = new ActivityItemElem();
                        activityElem.Root = itemObj.transform;
                        Transform child = null;
                        RewardItemElem rewardElem = new RewardItemElem();
                        // These child names must match the activity prefab; Find returns null for
                        // a missing name, and the GetComponent calls that follow would then throw.
                        rewardElem.Root = itemObj.transform.Find("UIRewardItem");
                        rewardElem.udo = rewardElem.Root.GetComponent<UIMyDragObject>();
                        child = rewardElem.Root.Find("ButtonDraw");
                        rewardElem.ButtonDraw = child.gameObject.GetComponent<UIImageButton>();
                        rewardElem.LabelButton = child.gameObject.GetComponentInChildren<UILabel>();
                        child = rewardElem.Root.Find("Label");
                        rewardElem.Label = child.gameObject.GetComponent<UILabel>();
                        child = rewardElem.Root.Find("Texture");
                        rewardElem.Tex = child.gameObject.GetComponent<UITexture>();
                        child = activityElem.Root.Find("LabelDes");
                        activityElem.LabelDes = child.gameObject.GetComponent<UILabel>();
                        // Delegate.Combine appends, so any handler already on the prefab button
                        // still runs.
                        rewardElem.ButtonDraw.mOnClickBtnEx = (UIImageButton.OnClickBtnEx) Delegate.Combine(rewardElem.ButtonDraw.mOnClickBtnEx, new UIImageButton.OnClickBtnEx(this.OnClickDrawGiftButton));
                        rewardElem.ButtonDraw.Param = gift.type_idx;
                        rewardElem.udo.OnClickCallBack = (UIMyDragObject.deleOnClick) Delegate.Combine(rewardElem.udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickGiftItem));
                        rewardElem.udo.CommonParam = gift.type_idx;
                        activityElem.RewardItem = rewardElem;
                        activityElem.RewardItem.Label.text = gift.name;
                        activityElem.LabelDes.text = gift.description;
                        // Only contents of type 2 get icon slots; other content types appear only
                        // in the popup built by OnClickGiftItem.
                        List<GiftItem> itemsByType = gift.GetItemsByType(2);
                        // There are always five slots. With three items, slots 3 and 4 are hidden;
                        // items past the fifth get no slot.
                        for (int i = 0; i < 5; i++)
                        {
                            ItemElem itemElem = new ItemElem();
                            itemElem.Root = itemObj.transform.Find("UIBagItem" + i);
                            itemElem.udo = itemElem.Root.GetComponent<UIMyDragObject>();
                            // Target2 is page 2's root whatever page argument was passed.
                            itemElem.udo.Target = this.PageRoot;
                            itemElem.udo.Target2 = this.mPageItems[2].Root;
                            itemElem.Tex = itemElem.Root.GetComponentInChildren<UITexture>();
                            itemElem.Label = itemElem.Root.GetComponentInChildren<UILabel>();
                            activityElem.Items[i] = itemElem;
                            if (i >= itemsByType.Count)
                            {
                                itemElem.Root.gameObject.SetActive(false);
                            }
                            else
                            {
                                GiftItem item = itemsByType[i];
                                itemElem.udo.Param.id = item.gift_item_idx;
                                itemElem.udo.OnClickCallBack = (UIMyDragObject.deleOnClick) Delegate.Combine(itemElem.udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickItem));
                                ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(item.gift_item_idx);
                                if (itemInfo != null)
                                {
                                    if (null != itemElem.Label)
                                    {
                                        // A single item shows no count: amount 1 leaves the label
                                        // empty, amount 3 shows "3".
                                        if (item.amount_value > 1)
                                        {
                                            itemElem.Label.text = item.amount_value.ToString();
                                        }
                                        else
                                        {
                                            itemElem.Label.text = "";
                                        }
                                    }
                                    ItemManager.GetInstance().GetItemIcon(itemElem.Tex, itemInfo.icon);
                                }
                            }
                        }
                        // The row is registered only once it is fully built; the key check at the
                        // top sends a second call for the same gift to the else branch.
                        this.mActivityRewardItems.Add(gift.type_idx, activityElem);
                    }
                }
            }
            else
            {
                // The existing row may have been hidden by OnDelActivity.
                this.mActivityRewardItems[gift.type_idx].Root.gameObject.SetActive(true);
            }
            // Runs in both branches, so the table is laid out after a new row as well as after a
            // row is shown again.
            this.mPageItems[page].Table.repositionNow = true;
            this.mPageItems[page].Table.Reposition();
        }

        /// <summary>
        /// Hooks up the close, page-change and code buttons that InitUI found, so InitUI must run
        /// first or these fields are null. UnInitEvent removes the manager subscriptions made here;
        /// it does not remove the button delegates, which are attached to this window's own
        /// objects. The last step calls PolisManager.SendReqPolisInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitEvent()
        {
            base.InitEvent();
            this.mCloseBtn.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Combine(this.mCloseBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickClose));
            this.mScrollPanel.OnPageChangeCallBack = (UIMyScrollPanel.DelegateOnPageChange) Delegate.Combine(this.mScrollPanel.OnPageChangeCallBack, new UIMyScrollPanel.DelegateOnPageChange(this.OnPageChanged));
            this.ButtonDraw.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Combine(this.ButtonDraw.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickDrawCodeButton));
            RewardManager.GetInstance().OnNotifyDelGiftPackageCallback += new RewardManager.deleOnNotifyAddDelGiftPackage(this.OnNotifyGiftPackageDelCallback);
            RewardManager.GetInstance().OnNotifyAddGiftPackageCallback += new RewardManager.deleOnNotifyAddDelGiftPackage(this.OnNotifyGiftPackageAddCallback);
            ActivityManager.GetInstance().OnActivityChangeCallback += new ActivityManager.deleOnActivityChange(this.OnActivityChange);
            ActivityManager.GetInstance().OnRewardWinVPButtonCallback += new ActivityManager.deleOnRewardWinVPButton(this.OnVPActivityCallback);
            PolisManager.SendReqPolisInfo();
        }

        /// <summary>
        /// Resolves widgets by name, then builds the pages in the order login, day, activity, VIP.
        /// Page roots must exist before the builders run, and tab objects must exist before
        /// InitActivity, InitRewards and InitRewardsVip read their target values. Tab 0 is checked
        /// last, once every page exists, which selects the login page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitUI()
        {
            base.InitUI();
            this.mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
            this.mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;
            GameObject p = base.FindChild("TabRoot");
            this.mTabRoot = p.GetComponentInChildren<UIGrid>();
            p = base.FindChild("PageRoot");
            this.PageRoot = p.transform;
            this.mScrollPanel = p.GetComponentInChildren<UIMyScrollPanel>();
            p = base.FindChild("Btn_Close");
            this.mCloseBtn = p.GetComponentInChildren<UIImageButton>();
            p = base.FindChild("DragObject");
            this.mDragObject = p.GetComponentInChildren<UIMyDragObject>();
            // Each tab starts unchecked. OnTitlesStateChange is attached to every tab and works
            // out which tab is checked on its own.
            for (int i = 0; i < 4; i++)
            {
                p = base.FindChild("Btn_tab" + i);
                TitleItemElem titleElem = new TitleItemElem();
                titleElem.Root = p.transform;
                titleElem.Checkbox = p.GetComponent<UICheckbox>();
                titleElem.Checkbox.SetChecked = false;
                titleElem.Checkbox.onStateChange = (UICheckbox.OnStateChange) Delegate.Combine(titleElem.Checkbox.onStateChange, new UICheckbox.OnStateChange(this.OnTitlesStateChange));
                titleElem.udo = p.GetComponent<UIMyDragObject>();
                this.mTitleItems[i] = titleElem;
            }
            for (int j = 0; j < 4; j++)
            {
                p = base.FindChild("Page" + j);
                PageItemElem pageElem = new PageItemElem();
                pageElem.Root = p.transform;
                pageElem.Table = p.GetComponent<UITable>();
                this.mPageItems[j] = pageElem;
            }
            // The code input and its draw button sit on page 2 at fixed paths; if a child is
            // renamed, Find returns null and the .gameObject access throws.
            p = this.mUIObject.transform.Find(string.Format("Root/ContentRoot/PageRoot/Page{0}/Item/Input", 2)).gameObject;
            this.InputCode = p.GetComponent<UIInput>();
            p = p.transform.Find("Input").gameObject;
            this.LabelCode = p.GetComponent<UILabel>();
            p = this.mUIObject.transform.Find(string.Format("Root/ContentRoot/PageRoot/Page{0}/Item/UIRewardItem/ButtonDraw", 2)).gameObject;
            this.ButtonDraw = p.GetComponent<UIImageButton>();
            // This path reaches straight into the day page layout and does not depend on
            // InitRewardsDay.
            p = this.mUIObject.transform.Find("Root/ContentRoot/PageRoot/Page1/Item0/UIRewardItem1/ButtonDraw").gameObject;
            this.mFreeVpBtn = p.GetComponent<UIImageButton>();
            this.InitRewardsLogin(0);
            this.InitRewardsDay(1);
            this.InitActivity(2);
            this.InitRewardsVip(3);
            this.mTitleItems[0].Checkbox.SetChecked = true;
        }

        /// <summary>
        /// Reads every gift with the activity tab's target, but builds rows only for gifts the
        /// reward manager has package info for right now. The other gifts stay in
        /// mActivityRewardsInfo, so OnAddActivity can build their rows when an add notification
        /// arrives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitActivity(byte page)
        {
            TitleItemElem titleElem = this.mTitleItems[page];
            int callbackVar = titleElem.udo.Param.callbackVar1;
            this.mActivityRewardsInfo = this.mDBGift.GetAllGiftsByTarget((byte) callbackVar);
            foreach (GiftPackageInfoDB gift in this.mActivityRewardsInfo.Values)
            {
                GiftPackageInfo packageInfo = RewardManager.GetInstance().GetPackageInfo(gift.type_idx);
                if (packageInfo != null)
                {
                    this.AddOneRewardsActivity(page, gift);
                }
            }
        }

        /// <summary>
        /// Binds slots already placed in the day page layout instead of instantiating them. Each
        /// active slot's drag object supplies a gift id in Param.callbackVar1, and a negative value
        /// leaves the slot unbound. The button is enabled only if the reward manager holds the
        /// package now. The slot is added to mAll so later add and delete notifications reach it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitRewardsDay(byte page)
        {
            Transform pageTransform = this.mUIObject.transform.Find("Root/ContentRoot/PageRoot/Page" + page);
            Transform slot = null;
            // One row of five slots, found as Item0/UIRewardItem0 through Item0/UIRewardItem4.
            for (int i = 0; i < 1; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    slot = pageTransform.Find("Item" + i + "/UIRewardItem" + j);
                    // Missing or inactive slots are skipped, so the layout decides which slots
                    // take part.
                    if ((null != slot) && slot.gameObject.activeSelf)
                    {
                        RewardItemElem elem = new RewardItemElem();
                        elem.Root = slot;
                        elem.udo = elem.Root.GetComponent<UIMyDragObject>();
                        elem.udo.Target = this.PageRoot;
                        elem.udo.Target2 = this.mPageItems[page].Root;
                        int callbackVar1 = elem.udo.Param.callbackVar1;
                        if (callbackVar1 >= 0)
                        {
                            elem.ButtonDraw = elem.Root.GetComponentInChildren<UIImageButton>();
                            elem.LabelButton = elem.ButtonDraw.transform.GetComponentInChildren<UILabel>();
                            elem.Label = elem.Root.Find("Label").GetComponent<UILabel>();
                            GiftPackageInfo packageInfo = RewardManager.GetInstance().GetPackageInfo((uint) callbackVar1);
                            GiftPackageInfoDB gift = this.mDBGift.GetGiftPackageInfo((uint) callbackVar1);
                            if (gift != null)
                            {
                                elem.Label.text = gift.name;
                            }
                            if (packageInfo == null)
                            {
                                elem.ButtonDraw.enabled = false;
                                elem.ButtonDraw.isEnabled = false;
                            }
                            else
                            {
                                elem.ButtonDraw.enabled = true;
                                elem.ButtonDraw.isEnabled = true;
                            }
                            elem.udo.CommonParam = (uint) callbackVar1;
                            elem.udo.OnClickCallBack = (UIMyDragObject.deleOnClick) Delegate.Combine(elem.udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickGiftItem));
                            elem.ButtonDraw.Param = (uint) callbackVar1;
                            // Plain assignment replaces any handler already on the button; the
                            // other pages use Combine instead.
                            elem.ButtonDraw.mOnClickBtnEx = new UIImageButton.OnClickBtnEx(this.OnClickDrawGiftButton);
                            // Each day gift id must differ from the login ids already in mAll,
                            // because Dictionary.Add throws on a duplicate key.
                            this.mAll.Add((uint) callbackVar1, elem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates enough login rows for every gift whose target equals the tab's value, and
        /// returns their slots in order, row by row. The row count is (count - 1) / 5 + 1: 7 gifts
        /// give 6 / 5 + 1 = 2 rows, or 10 slots, with slots 7 to 9 hidden. With no gifts, -1 / 5
        /// truncates to 0, which gives one row of five hidden slots. The slots get click handlers
        /// but no gift id; the caller binds the ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected RewardItemElem[] InitRewards(byte page, out Dictionary<uint, GiftPackageInfoDB> dic)
        {
            int callbackVar1 = this.mTitleItems[page].udo.Param.callbackVar1;
            dic = this.mDBGift.GetAllGiftsByTarget((byte) callbackVar1);
            int count = dic.Count;
            int rowCount = ((count - 1) / 5) + 1;
            RewardItemElem[] items = new RewardItemElem[5 * rowCount];
            int index = 0;
            // If this prefab fails to load, no rows are built and every array entry stays null.
            UnityEngine.Object original = UnityEngine.Resources.Load(LoginRewardPrefabName);
            for (int i = 0; i < rowCount; i++)
            {
                if (null != original)
                {
                    GameObject rowObj = (GameObject) UnityEngine.Object.Instantiate(original);
                    string rowName = "Item" + i;
                    rowObj.name = rowName;
                    rowObj.transform.parent = this.mPageItems[page].Root;
                    rowObj.transform.localScale = Vector3.one;
                    Vector3 localPos = Vector3.zero;
                    localPos.z = -1f;
                    rowObj.transform.localPosition = localPos;
                    rowObj.layer = LayerMask.NameToLayer("UI");
                    if (null != rowObj)
                    {
                        RewardLoginItemElem loginElem = new RewardLoginItemElem();
                        loginElem.Root = rowObj.transform;
                        for (int j = 0; j < 5; j++)
                        {
                            RewardItemElem rewardElem = new RewardItemElem();
                            rewardElem.Root = rowObj.transform.Find("UIRewardItem" + j);
                            rewardElem.udo = rewardElem.Root.gameObject.GetComponent<UIMyDragObject>();
                            rewardElem.Tex = rewardElem.Root.gameObject.GetComponentInChildren<UITexture>();
                            Transform child = rewardElem.Root.Find("ButtonDraw");
                            rewardElem.ButtonDraw = child.gameObject.GetComponent<UIImageButton>();
                            rewardElem.LabelButton = child.gameObject.GetComponentInChildren<UILabel>();
                            child = rewardElem.Root.Find("Label");
                            rewardElem.Label = child.gameObject.GetComponent<UILabel>();
                            if (index >= count)
                            {
                                rewardElem.Root.gameObject.SetActive(false);
                            }
                            // Hidden slots are still stored, so each index matches the slot's
                            // position in the layout.
                            items[index] = rewardElem;
                            rewardElem.ButtonDraw.mOnClickBtnEx = (UIImageButton.OnClickBtnEx) Delegate.Combine(rewardElem.ButtonDraw.mOnClickBtnEx, new UIImageButton.OnClickBtnEx(this.OnClickDrawGiftButton));
                            rewardElem.udo.OnClickCallBack = (UIMyDragObject.deleOnClick) Delegate.Combine(rewardElem.udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickGiftItem));
                            index++;
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Binds login gifts to the slots from InitRewards in the dictionary's enumeration order,
        /// so the first gift takes slot 0 of row 0. A gift with no current package info gets a
        /// disabled button. The slot whose gift type is VIPType is then pointed at whichever gift
        /// of that type the player holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitRewardsLogin(byte page)
        {
            RewardItemElem[] itemArray = this.InitRewards(page, out this.mLoginRewardsInfo);
            int index = 0;
            foreach (GiftPackageInfoDB gift in this.mLoginRewardsInfo.Values)
            {
                this.mLoginRewardItems.Add(gift.type_idx, itemArray[index]);
                RewardItemElem elem = itemArray[index];
                elem.ButtonDraw.Param = gift.type_idx;
                elem.udo.CommonParam = gift.type_idx;
                elem.udo.Target = this.PageRoot;
                elem.udo.Target2 = this.mPageItems[page].Root;
                elem.Label.text = gift.name;
                if (!this.mAll.ContainsKey(gift.type_idx))
                {
                    this.mAll.Add(gift.type_idx, elem);
                }
                GiftPackageInfo packageInfo = RewardManager.GetInstance().GetPackageInfo(gift.type_idx);
                if (packageInfo == null)
                {
                    // The last two digits of the id are compared with the login day. For example,
                    // id 105 gives 5; if GetLoginDay returns 5, the disabled button reads
                    // DrawedString instead of DrawString.
                    uint packageDay = gift.type_idx % 100;
                    elem.ButtonDraw.enabled = false;
                    elem.ButtonDraw.isEnabled = false;
                    elem.LabelButton.text = DrawString;
                    if ((12 != gift.type) && (packageDay == RewardManager.GetInstance().GetLoginDay()))
                    {
                        elem.LabelButton.text = DrawedString;
                    }
                }
                // All gifts of type 12 share this one slot. The scan takes the first of them that
                // has package info, makes it the slot's gift, enables the button and rewrites the
                // label, the button Param and the click CommonParam.
                if (12 == gift.type)
                {
                    this.LoginVipItemElem = elem;
                    Dictionary<uint, GiftPackageInfoDB> db = this.mDBGift.GetAllGiftsByTypeID(12);
                    using (Dictionary<uint, GiftPackageInfoDB>.Enumerator enumerator = db.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            GiftPackageInfoDB vipGift = enumerator.Current.Value;
                            if (RewardManager.GetInstance().GetPackageInfo(vipGift.type_idx) != null)
                            {
                                this.LoginVipItemElem = elem;
                                this.LoginVipItemElem.ButtonDraw.isEnabled = true;
                                this.LoginVipItemElem.ButtonDraw.enabled = true;
                                this.LoginVipItemElem.LabelButton.text = DrawString;
                                this.LoginVipItemElem.Label.text = vipGift.name;
                                this.LoginVipItemElem.ButtonDraw.Param = vipGift.type_idx;
                                this.LoginVipItemElem.udo.CommonParam = vipGift.type_idx;
                                break;
                            }
                            // Runs for each type-12 gift without package info that comes before a
                            // match. The last such write decides the caption, and it depends only
                            // on whether vip_level is above zero.
                            if (DBActor.LocalActorInfo.vip_level > 0)
                            {
                                this.LoginVipItemElem.LabelButton.text = DrawedString;
                            }
                            else
                            {
                                this.LoginVipItemElem.LabelButton.text = DrawString;
                            }
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Instantiates one VIP row per gift whose target equals tab 3's value, naming the rows
        /// Item0, Item1 and so on. Each row holds a claim element, added to mAll unless the id is
        /// already there, plus five icon slots for the gift's type-2 contents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitRewardsVip(byte page)
        {
            TitleItemElem titleElem = this.mTitleItems[page];
            int callbackVar1 = titleElem.udo.Param.callbackVar1;
            this.mVipRewardsInfo = this.mDBGift.GetAllGiftsByTarget((byte) callbackVar1);
            int index = 0;
            UnityEngine.Object original = UnityEngine.Resources.Load(VipRewardPrefabName);
            foreach (GiftPackageInfoDB gift in this.mVipRewardsInfo.Values)
            {
                if (null != original)
                {
                    GameObject rowObj = (GameObject) UnityEngine.Object.Instantiate(original);
                    string rowName = "Item" + index;
                    rowObj.name = rowName;
                    rowObj.transform.parent = this.mPageItems[page].Root;
                    rowObj.transform.localScale = Vector3.one;
                    Vector3 localPos = Vector3.zero;
                    localPos.z = -1f;
                    rowObj.transform.localPosition = localPos;
                    rowObj.layer = LayerMask.NameToLayer("UI");
                    if (null != rowObj)
                    {
                        VipItemElem vipElem = new VipItemElem();
                        vipElem.Root = rowObj.transform;
                        Transform child = null;
                        RewardItemElem rewardElem = new RewardItemElem();
                        rewardElem.Root = rowObj.transform.Find("UIRewardItem");
                        rewardElem.udo = rewardElem.Root.gameObject.GetComponent<UIMyDragObject>();
                        child = rewardElem.Root.Find("ButtonDraw");
                        rewardElem.ButtonDraw = child.gameObject.GetComponent<UIImageButton>();
                        rewardElem.LabelButton = child.gameObject.GetComponentInChildren<UILabel>();
                        child = rewardElem.Root.Find("Label");
                        rewardElem.Label = child.gameObject.GetComponent<UILabel>();
                        child = rewardElem.Root.Find("Texture");
                        rewardElem.Tex = child.gameObject.GetComponent<UITexture>();
                        rewardElem.ButtonDraw.mOnClickBtnEx = (UIImageButton.OnClickBtnEx) Delegate.Combine(rewardElem.ButtonDraw.mOnClickBtnEx, new UIImageButton.OnClickBtnEx(this.OnClickDrawGiftButton));
                        rewardElem.ButtonDraw.Param = gift.type_idx;
                        rewardElem.udo.OnClickCallBack = (UIMyDragObject.deleOnClick) Delegate.Combine(rewardElem.udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickGiftItem));
                        rewardElem.udo.CommonParam = gift.type_idx;
                        if (!this.mAll.ContainsKey(gift.type_idx))
                        {
                            this.mAll.Add(gift.type_idx, rewardElem);
                        }
                        GiftPackageInfo packageInfo = RewardManager.GetInstance().GetPackageInfo(gift.type_idx);
                        // The last two digits of the id give packageVipLevel; for example, id 1203
                        // gives 3. Without package info, a vip_level of 3 or more shows
                        // DrawedString and a lower level shows DrawString, both on a disabled
                        // button.
                        byte packageVipLevel = (byte) (gift.type_idx % 100);
                        byte vip_level = DBActor.LocalActorInfo.vip_level;
                        if (packageInfo == null)
                        {
                            rewardElem.ButtonDraw.enabled = false;
                            rewardElem.ButtonDraw.isEnabled = false;
                            if (vip_level >= packageVipLevel)
                            {
                                rewardElem.LabelButton.text = DrawedString;
                            }
                            else
                            {
                                rewardElem.LabelButton.text = DrawString;
                            }
                        }
                        vipElem.RewardItem = rewardElem;
                        vipElem.RewardItem.Label.text = gift.name;
                        List<GiftItem> itemsByType = gift.GetItemsByType(2);
                        for (int i = 0; i < 5; i++)
                        {
                            ItemElem itemElem = new ItemElem();
                            itemElem.Root = rowObj.transform.Find("UIBagItem" + i);
                            itemElem.udo = itemElem.Root.GetComponent<UIMyDragObject>();
                            itemElem.udo.Target = this.PageRoot;
                            // Icon slots point at page 3's root.
                            itemElem.udo.Target2 = this.mPageItems[3].Root;
                            itemElem.Tex = itemElem.Root.GetComponentInChildren<UITexture>();
                            itemElem.Label = itemElem.Root.GetComponentInChildren<UILabel>();
                            vipElem.Items[i] = itemElem;
                            if (i >= itemsByType.Count)
                            {
                                itemElem.Root.gameObject.SetActive(false);
                            }
                            else
                            {
                                GiftItem item = itemsByType[i];
                                itemElem.udo.Param.id = item.gift_item_idx;
                                itemElem.udo.OnClickCallBack = (UIMyDragObject.deleOnClick) Delegate.Combine(itemElem.udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickItem));
                                ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(item.gift_item_idx);
                                if (itemInfo != null)
                                {
                                    if (item.amount_value > 1)
                                    {
                                        itemElem.Label.text = item.amount_value.ToString();
                                    }
                                    else
                                    {
                                        itemElem.Label.text = "";
                                    }
                                    ItemManager.GetInstance().GetItemIcon(itemElem.Tex, itemInfo.icon);
                                }
                            }
                        }
                        // Each VIP gift id must be distinct here, as Add throws on a duplicate
                        // key; this runs only when the row was actually created.
                        this.mVipRewardItems.Add(gift.type_idx, vipElem);
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the base hook with an empty body, so fields keep their values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetVar()
        {
        }

        /// <summary>
        /// Subscribed in InitEvent, but its body is empty, so activity change notifications have no
        /// effect on this window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnActivityChange(ushort id)
        {
        }

        /// <summary>
        /// Builds or re-shows the activity row for a gift found in InitActivity's snapshot. Ids
        /// missing from mActivityRewardsInfo are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnAddActivity(uint id)
        {
            if (this.mActivityRewardsInfo.ContainsKey(id))
            {
                GiftPackageInfoDB gift = this.mActivityRewardsInfo[id];
                if (gift != null)
                {
                    this.AddOneRewardsActivity(2, gift);
                }
            }
        }

        /// <summary>
        /// Re-enables the claim button and restores DrawString for a gift registered in mAll. If
        /// the gift's type is VIPType, the shared login VIP slot is also pointed at it, even when
        /// the id is not in mAll.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnAddGift(uint id)
        {
            if (this.mAll.ContainsKey(id))
            {
                BaseItemElem elem = this.mAll[id];
                elem.ButtonDraw.isEnabled = true;
                elem.ButtonDraw.enabled = true;
                elem.LabelButton.text = DrawString;
            }
            GiftPackageInfoDB giftPackageInfo = this.mDBGift.GetGiftPackageInfo(id);
            if ((giftPackageInfo != null) && (12 == giftPackageInfo.type))
            {
                this.LoginVipItemElem.ButtonDraw.isEnabled = true;
                this.LoginVipItemElem.ButtonDraw.enabled = true;
                this.LoginVipItemElem.LabelButton.text = DrawString;
                this.LoginVipItemElem.Label.text = giftPackageInfo.name;
                this.LoginVipItemElem.ButtonDraw.Param = giftPackageInfo.type_idx;
                this.LoginVipItemElem.udo.CommonParam = giftPackageInfo.type_idx;
            }
        }

        /// <summary>
        /// Bound to the close button in InitEvent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickClose()
        {
            this.Hide();
        }

        /// <summary>
        /// Checks the typed code locally before sending it. It must be exactly 16 characters, each
        /// an ASCII digit or a letter of either case. Anything else, including an empty code, shows
        /// notification message 0x34 and sends nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickDrawCodeButton()
        {
            string code = this.LabelCode.text;
            if (code.Length != 0x10)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(0x34);
            }
            else
            {
                // Encoding.ASCII turns non-ASCII characters into '?', which fails the range test,
                // so such codes are rejected as well.
                byte[] bytes = Encoding.ASCII.GetBytes(code);
                foreach (byte ch in bytes)
                {
                    // 0x30 to 0x39 are '0' to '9', 0x61 to 0x7a are 'a' to 'z', and 0x41 to 90 are
                    // 'A' to 'Z'.
                    if (((ch < 0x30) || (ch > 0x39)) && ((ch < 0x61) || (ch > 0x7a)))
                    {
                        if ((ch < 0x41) || (ch > 90))
                        {
                            UINotifyMessageManager.GetInstance().ShowMessage(0x34);
                            return;
                        }
                    }
                }
                RewardManager.SendReqRedeemCode(this.LabelCode.text);
            }
        }

        /// <summary>
        /// Shared handler for each gift claim button; the button's Param holds the gift id. Id
        /// 0x7d01 is handled here: its package info supplies activity_type for a ReqJoinActivity
        /// sent straight through NetClient. The free button is then disabled, the id is removed
        /// from the reward manager's items, and the manager's change callback is invoked. If 0x7d01
        /// has no package info, nothing happens. Any other id goes to SendReqDrawGiftPackage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickDrawGiftButton(UIImageButton caller)
        {
            if (((uint) caller.Param) == 0x7d01)
            {
                ReqJoinActivity activity = new ReqJoinActivity();
                GiftPackageInfo packageInfo = null;
                if (RewardManager.GetInstance().mItems.TryGetValue(0x7d01, out packageInfo))
                {
                    activity.activity_type = packageInfo.gift_amount;
                    Net.NetClient.GetInstance().SendData(activity.ToBin());
                    this.mFreeVpBtn.isEnabled = false;
                    this.mFreeVpBtn.enabled = false;
                    if (RewardManager.GetInstance().mItems.ContainsKey(0x7d01))
                    {
                        RewardManager.GetInstance().mItems.Remove(0x7d01);
                    }
                    if (RewardManager.GetInstance().OnNotifyGiftChangeCallback != null)
                    {
                        RewardManager.GetInstance().OnNotifyGiftChangeCallback();
                    }
                }
            }
            else
            {
                RewardManager.SendReqDrawGiftPackage((uint) caller.Param);
            }
        }

        /// <summary>
        /// The button's Param holds a mail key; taking the items is left to
        /// MailManager.ReqTakeItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickDrawMailButton(UIImageButton caller)
        {
            MailManager.GetInstance().ReqTakeItem((ulong) caller.Param);
        }

        /// <summary>
        /// Opens a popup listing the contents of the gift whose id is in the clicked object's
        /// CommonParam, unless the click ended a drag. Id 0x7d01 shows fixed text. For other gifts,
        /// type-1 contents are listed by unit mod type name and type-2 contents by quality-coloured
        /// item name. Amounts are multiplied by the held package's gift_amount: 10 with gift_amount
        /// 3 shows × 30, and a gift not held uses 1. No popup opens when nothing could be listed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickGiftItem(UIMyDragObject caller)
        {
            if (!caller.HasDraged)
            {
                uint commonParam = (uint) caller.CommonParam;
                if (commonParam == 0x7d01)
                {
                    if (this.mPropPopUpDlg == null)
                    {
                        this.mPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                    }
                    this.mPropPopUpDlg.CallerPos = caller.transform.position;
                    this.mPropPopUpDlg.CallerSize = this.Size;
                    this.mPropPopUpDlg.Param = caller.Param;
                    this.mPropPopUpDlg.baseParam = caller.Param;
                    this.mPropPopUpDlg.SetLabelMaxLength(0);
                    this.mPropPopUpDlg.ShowCommon("每日的以下时间段内可领取60体力\n12:00---14:00\n19:00---21:00");
                }
                else
                {
                    GiftPackageInfoDB giftPackageInfo = this.mDBGift.GetGiftPackageInfo(commonParam);
                    if (giftPackageInfo != null)
                    {
                        GiftPackageInfo packageInfo = RewardManager.GetInstance().GetPackageInfo(commonParam);
                        int amountScale = 1;
                        if (packageInfo != null)
                        {
                            amountScale = packageInfo.gift_amount;
                        }
                        List<GiftItem> itemsByType = giftPackageInfo.GetItemsByType(1);
                        string tip = "";
                        foreach (GiftItem item in itemsByType)
                        {
                            string line = "";
                            line = ItemManager.GetUnitModTypeName((byte) item.gift_item_idx) + " × " + (item.amount_value * amountScale);
                            // Entries are joined by newlines; the empty check keeps the text from
                            // starting with one.
                            if (tip == "")
                            {
                                tip = line;
                            }
                            else
                            {
                                tip = tip + '\n' + line;
                            }
                        }
                        itemsByType = giftPackageInfo.GetItemsByType(2);
                        foreach (GiftItem item in itemsByType)
                        {
                            ItemTypeInfo itemByID = ItemManager.GetInstance().GetItemInfoByID(item.gift_item_idx);
                            if (itemByID != null)
                            {
                                // In NGUI label markup, [-] closes the colour opened by the
                                // quality prefix, so only the name is coloured.
                                string line = string.Format("{0}{1}[-] × {2}", ItemManager.GetInstance().GetItemNameColorByQuality(itemByID.quality), itemByID.name, item.amount_value * amountScale);
                                if (tip == "")
                                {
                                    tip = line;
                                }
                                else
                                {
                                    tip = tip + '\n' + line;
                                }
                            }
                        }
                        if (tip != "")
                        {
                            if (this.mPropPopUpDlg == null)
                            {
                                this.mPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                            }
                            this.mPropPopUpDlg.CallerPos = caller.transform.position;
                            this.mPropPopUpDlg.CallerSize = this.Size;
                            this.mPropPopUpDlg.Param = caller.Param;
                            this.mPropPopUpDlg.baseParam = caller.Param;
                            this.mPropPopUpDlg.SetLabelMaxLength(0);
                            this.mPropPopUpDlg.ShowCommon(tip);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same kind of popup for a mail: mod values first, then items, one per line, with
        /// amounts as stored. A key missing from MailManager.MailSet, or a mail with nothing to
        /// list, shows nothing. This handler does not check HasDraged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickMailItem(UIMyDragObject caller)
        {
            ulong key = (ulong) caller.CommonParam;
            if (MailManager.GetInstance().MailSet.ContainsKey(key))
            {
                NotifyMailInfo mail = MailManager.GetInstance().MailSet[key];
                string tip = "";
                foreach (MailModValue modValue in mail.mail_mod_value)
                {
                    string line = "";
                    line = ItemManager.GetUnitModTypeName(modValue.mod_idx) + " × " + modValue.mod_value;
                    if (tip == "")
                    {
                        tip = line;
                    }
                    else
                    {
                        tip = tip + '\n' + line;
                    }
                }
                foreach (MailItem item in mail.mail_item)
                {
                    ItemTypeInfo itemByID = ItemManager.GetInstance().GetItemInfoByID(item.item_idx);
                    if (itemByID != null)
                    {
                        string line = string.Format("{0}{1}[-] × {2}", ItemManager.GetInstance().GetItemNameColorByQuality(itemByID.quality), itemByID.name, item.item_amount);
                        if (tip == "")
                        {
                            tip = line;
                        }
                        else
                        {
                            tip = tip + '\n' + line;
                        }
                    }
                }
                if (tip != "")
                {
                    if (this.mPropPopUpDlg == null)
                    {
                        this.mPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                    }
                    this.mPropPopUpDlg.CallerPos = caller.transform.position;
                    this.mPropPopUpDlg.CallerSize = this.Size;
                    this.mPropPopUpDlg.Param = caller.Param;
                    this.mPropPopUpDlg.baseParam = caller.Param;
                    this.mPropPopUpDlg.SetLabelMaxLength(0);
                    this.mPropPopUpDlg.ShowCommon(tip);
                }
            }
        }

        /// <summary>
        /// Leaves drawing the polis income to PolisManager.DrawIncome.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickPolisButton()
        {
            PolisManager.GetInstance().DrawIncome();
        }

        /// <summary>
        /// Shows the contents of the polis gift chosen by the current polis level. The gift id
        /// steps up every 30 levels from 0x2711: level 45 gives (44 / 30) + 0x2711 = 0x2712, levels
        /// 1 to 30 give 0x2711, and level 0 keeps 0x2711. Each content with a nonzero type is
        /// listed, its amount multiplied by haved_draw_income_count, so a count of 0 shows × 0. The
        /// popup opens even when the text is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickPolisItem(UIMyDragObject caller)
        {
            DBGiftPackage pnfdb = DBManager.GetInstance().GetDB<DBGiftPackage>();
            PolisObjectInfo polisInfo = PolisManager.GetInstance().GetPolisInfo();
            if (polisInfo != null)
            {
                uint giftID = 0x2711;
                if (pnfdb != null)
                {
                    if (polisInfo.level >= 1)
                    {
                        giftID = ((polisInfo.level - 1) / 30) + 0x2711;
                    }
                    GiftPackageInfoDB giftPackageInfo = pnfdb.GetGiftPackageInfo(giftID);
                    if (giftPackageInfo != null)
                    {
                        string text = "";
                        foreach (GiftItem item in giftPackageInfo.gift_item_info)
                        {
                            if (item.gift_item_type != 0)
                            {
                                if ("" != text)
                                {
                                    text = text + "\n";
                                }
                                text = text + ItemManager.GetUnitModTypeName((byte) item.gift_item_idx) + " × " + (item.amount_value * polisInfo.haved_draw_income_count);
                            }
                        }
                        if (this.mPropPopUpDlg == null)
                        {
                            this.mPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                        }
                        this.mPropPopUpDlg.CallerPos = caller.transform.position;
                        this.mPropPopUpDlg.CallerSize = this.Size;
                        this.mPropPopUpDlg.Param = caller.Param;
                        this.mPropPopUpDlg.baseParam = caller.Param;
                        this.mPropPopUpDlg.SetLabelMaxLength(0);
                        this.mPropPopUpDlg.ShowCommon(text);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the row instead of destroying it, and keeps it in mActivityRewardItems so
        /// AddOneRewardsActivity can show it again; page 2's table is laid out again in either
        /// case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnDelActivity(uint id)
        {
            if (this.mActivityRewardItems.ContainsKey(id))
            {
                this.mActivityRewardItems[id].Root.gameObject.SetActive(false);
            }
            this.mPageItems[2].Table.repositionNow = true;
            this.mPageItems[2].Table.Reposition();
        }

        /// <summary>
        /// Counterpart of OnAddGift: disables the registered button and shows DrawedString. For a
        /// gift of type VIPType, the login VIP slot is disabled too, without changing which gift it
        /// points at.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnDelGift(uint id)
        {
            if (this.mAll.ContainsKey(id))
            {
                BaseItemElem elem = this.mAll[id];
                elem.ButtonDraw.isEnabled = false;
                elem.ButtonDraw.enabled = false;
                elem.LabelButton.text = DrawedString;
            }
            GiftPackageInfoDB giftPackageInfo = this.mDBGift.GetGiftPackageInfo(id);
            if ((giftPackageInfo != null) && (12 == giftPackageInfo.type))
            {
                this.LoginVipItemElem.ButtonDraw.isEnabled = false;
                this.LoginVipItemElem.ButtonDraw.enabled = false;
                this.LoginVipItemElem.LabelButton.text = DrawedString;
            }
        }

        /// <summary>
        /// Empty body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnDrawPolisIncome()
        {
        }

        /// <summary>
        /// Routes an added gift by its target. A gift whose target equals the activity tab's value
        /// goes to the activity page. Anything else, including ids the database does not know, goes
        /// to OnAddGift.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnNotifyGiftPackageAddCallback(uint id)
        {
            GiftPackageInfoDB giftPackageInfo = this.mDBGift.GetGiftPackageInfo(id);
            if ((giftPackageInfo != null) && (giftPackageInfo.target == this.mTitleItems[2].udo.Param.callbackVar1))
            {
                this.OnAddActivity(id);
            }
            else
            {
                this.OnAddGift(id);
            }
        }

        /// <summary>
        /// Same routing for removals, to OnDelActivity or OnDelGift.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnNotifyGiftPackageDelCallback(uint id)
        {
            GiftPackageInfoDB giftPackageInfo = this.mDBGift.GetGiftPackageInfo(id);
            if ((giftPackageInfo != null) && (giftPackageInfo.target == this.mTitleItems[2].udo.Param.callbackVar1))
            {
                this.OnDelActivity(id);
            }
            else
            {
                this.OnDelGift(id);
            }
        }

        /// <summary>
        /// Empty body, and InitEvent does not subscribe it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnNotifyGiftPackageListCallback()
        {
        }

        /// <summary>
        /// Scroll panel callback: checks the tab for the page scrolled to and points the shared
        /// drag object at that page. The page must be 0 to 3, or the array index throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPageChanged(ushort page)
        {
            this.mTitleItems[page].Checkbox.SetChecked = true;
            this.mDragObject.Target2 = this.mPageItems[page].Root;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPolisInfoChange()
        {
        }

        /// <summary>
        /// Ignores the state argument and rescans all tabs, so it gives the same result whether a
        /// tab was checked or unchecked. For each checked tab it records the page and target,
        /// scrolls to that page and points the drag object at it. If several tabs are checked, the
        /// last one wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnTitlesStateChange(bool state)
        {
            byte index = 0;
            foreach (TitleItemElem elem in this.mTitleItems)
            {
                if (elem.Checkbox.isChecked)
                {
                    this.mCurPage = index;
                    this.mCurID = elem.udo.Param.callbackVar1;
                    this.mScrollPanel.ScrollToPage(index);
                    this.mDragObject.Target2 = this.mPageItems[index].Root;
                }
                index = (byte) (index + 1);
            }
        }

        /// <summary>
        /// Removes the four manager subscriptions made in InitEvent. A fresh delegate removes the
        /// earlier one because delegates compare equal by target and method. Without this, the
        /// managers would keep calling into this window after it is torn down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitEvent()
        {
            RewardManager.GetInstance().OnNotifyDelGiftPackageCallback -= new RewardManager.deleOnNotifyAddDelGiftPackage(this.OnNotifyGiftPackageDelCallback);
            RewardManager.GetInstance().OnNotifyAddGiftPackageCallback -= new RewardManager.deleOnNotifyAddDelGiftPackage(this.OnNotifyGiftPackageAddCallback);
            ActivityManager.GetInstance().OnActivityChangeCallback -= new ActivityManager.deleOnActivityChange(this.OnActivityChange);
            ActivityManager.GetInstance().OnRewardWinVPButtonCallback -= new ActivityManager.deleOnRewardWinVPButton(this.OnVPActivityCallback);
        }

        /// <summary>
        /// Empty body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitUI()
        {
        }

        /// <summary>
        /// Handles the start or end of the free button's activity. On start it enables the button
        /// and stores the activity id as its Param. On end it disables the button and removes
        /// 0x7d01 from the reward manager's items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnVPActivityCallback(ushort activityid, bool start)
        {
            if (start)
            {
                this.mFreeVpBtn.isEnabled = true;
                this.mFreeVpBtn.enabled = true;
                this.mFreeVpBtn.Param = (uint) activityid;
            }
            else
            {
                this.mFreeVpBtn.isEnabled = false;
                this.mFreeVpBtn.enabled = false;
                if (RewardManager.GetInstance().mItems.ContainsKey(0x7d01))
                {
                    RewardManager.GetInstance().mItems.Remove(0x7d01);
                }
            }
        }

        /// <summary>
        /// Popup for a single item icon, skipped after a drag. The caller size is scaled by the
        /// window's local scale; for example, width 80 at scale 0.5 becomes 40. Group and index are
        /// reset to 0 after the caller's Param is copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnClickItem(UIMyDragObject caller)
        {
            if (!caller.HasDraged)
            {
                if (this.mPropPopUpDlg == null)
                {
                    this.mPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                }
                this.mPropPopUpDlg.CallerPos = caller.transform.position;
                this.mPropPopUpDlg.CallerSize = caller.Size;
                this.mPropPopUpDlg.CallerSize.x *= this.mUIObject.transform.localScale.x;
                this.mPropPopUpDlg.CallerSize.y *= this.mUIObject.transform.localScale.y;
                this.mPropPopUpDlg.Param = caller.Param;
                this.mPropPopUpDlg.baseParam = caller.Param;
                this.mPropPopUpDlg.Param.group = 0;
                this.mPropPopUpDlg.Param.index = 0;
                this.mPropPopUpDlg.ShowCommon();
            }
        }

        /// <summary>
        /// Adds a description label to the VIP row's fields.
        /// </summary>
        public class ActivityItemElem : UIRewardWindow.VipItemElem
        {
            public UILabel LabelDes;
        }

        /// <summary>
        /// The fields OnAddGift and OnDelGift touch: the claim button and its caption.
        /// </summary>
        public class BaseItemElem
        {
            public UIImageButton ButtonDraw;
            public UILabel LabelButton;
            public Transform Root;
        }

        /// <summary>
        /// Icon slot for one item; udo.Param.id holds the item id that OnClickItem copies into the
        /// popup.
        /// </summary>
        public class ItemElem
        {
            public UILabel Label;
            public Transform Root;
            public UITexture Tex;
            public UIMyDragObject udo;
        }

        /// <summary>
        /// Adds LabelExpire to the activity row's fields.
        /// </summary>
        public class MailItemElem : UIRewardWindow.ActivityItemElem
        {
            public UILabel LabelExpire;
        }

        /// <summary>
        /// A page's content root and the table that lays out rows under it.
        /// </summary>
        public class PageItemElem
        {
            public Transform Root;
            public UITable Table;
        }

        /// <summary>
        /// Claim element: name label, texture and a drag object whose CommonParam holds the gift id
        /// for OnClickGiftItem.
        /// </summary>
        public class RewardItemElem : UIRewardWindow.BaseItemElem
        {
            public UILabel Label;
            public UITexture Tex;
            public UIMyDragObject udo;
        }

        /// <summary>
        /// Root of one instantiated login row.
        /// </summary>
        public class RewardLoginItemElem
        {
            public Transform Root;
        }

        /// <summary>
        /// A tab: a checkbox for selection and a drag object whose Param.callbackVar1 holds the
        /// page's gift target.
        /// </summary>
        public class TitleItemElem
        {
            public UICheckbox Checkbox;
            public Transform Root;
            public UIMyDragObject udo;
        }

        /// <summary>
        /// A row with one claim element and its item icon slots.
        /// </summary>
        public class VipItemElem
        {
            public UIRewardWindow.ItemElem[] Items;
            public Transform Root;
            public UIRewardWindow.RewardItemElem RewardItem;

            /// <summary>
            /// Allocates five icon slots, which the row builders fill.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public VipItemElem()
            {
                this.Items = new UIRewardWindow.ItemElem[5];
            }
        }
    }
}
