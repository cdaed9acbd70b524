/*
 * Runs the gem window: it lists the inventory's gems in paged bag slots, shows character and pet
 * equipment on a two-page grid, and shows the three enchase slots of the selected equipment. It
 * sends the mount, unmount, hole-opening and compound requests to the server. InitUI caches the
 * controls, and InitEvent wires handlers that UnInitEvent removes again. ResetVar clears the
 * selection, then ResetUI calls _ResetUI, which builds the slots from the cached lists and picks
 * an equipment item. Combine staging edits the local gem list (amounts and nulled entries) until
 * UnLoadCombine or OnBagPropChange reloads it from ItemManager.
 */
using UnityEngine;
using System.Collections.Generic;
using ly;
using zenvodor.app.item;
using zenvodor.protocol;
using static zenvodor.protocol.c2ss;

namespace ly.ui
{
	// 宝石界面
	public class UIDiamondWindow : UIBaseWindow
	{
		/// <summary>
		/// Resources path of the slot prefab, loaded once in InitUI and instantiated for every gem
		/// slot and equipment slot.
		/// </summary>
		string ItemPrefabName = "UI/UIDiamondItem";
		/// <summary>
		/// OnPageChange gives this sprite to the current page's button and PageIconGray to every
		/// other page button.
		/// </summary>
		string PageIconHighLight = "icon2";
		string PageIconGray = "icon1";
		/// <summary>
		/// Icon name that GetItemIcon shows for an enchase slot that has no hole opened yet.
		/// </summary>
		string LockedGemSlot = "lockalpha";

		/// <summary>
		/// Number of gem pages from GetDiamondItems, always at least 1; it also bounds how many
		/// PanelPage objects get slots and are cleared in DestroyDiamondSlot.
		/// </summary>
		int mMaxPage;	// 最大页数

		/// <summary>
		/// 0 shows character equipment and 1 shows pet equipment; the page buttons keep it in 0..1,
		/// and it offsets into mEquipItems by CHAR_WEAR_ITEM_MAX.
		/// </summary>
		int mCurEquipPage;	// 当前装备页签
		/// <summary>
		/// Slot index within the current equipment page, or -1 when nothing is selected; it is sent
		/// as the destination index in the enchase, unenchase and hole requests.
		/// </summary>
		int mCurEquipIndex;	// 当前装备索引

		private enum PageType
		{
			/// <summary>
			/// The field mSelectPage starts at the enum's zero value, PAGE_MOUNT, until a checkbox
			/// or the scroll panel changes it.
			/// </summary>
			PAGE_INVAID = -1,
			PAGE_MOUNT,
			PAGE_COMBINE,
		}
		/// <summary>
		/// Decides which popup button a bag click offers, and whether ResetDiamondItemUI keeps the
		/// shown compound result.
		/// </summary>
		PageType mSelectPage;    // 物品区域选择状态
		/// <summary>
		/// Type info of the two staged source gems and of the compound result; a non-null
		/// mCombineItemSrc1Info means the combine slots are occupied, and OnClickDiamondCombineBtn
		/// needs all three set.
		/// </summary>
		ItemTypeInfo mCombineItemSrc1Info;
		ItemTypeInfo mCombineItemSrc2Info;
		ItemTypeInfo mCombineResultItemInfo;
		/// <summary>
		/// Gem type in each of the three enchase slots of the selected equipment, null when the
		/// slot is empty or locked; OnClickMountSrcBtn offers an unmount only when it is set.
		/// </summary>
		ItemTypeInfo mMountItemSrc1Info;
		ItemTypeInfo mMountItemSrc2Info;
		ItemTypeInfo mMountItemSrc3Info;

		/// <summary>
		/// Holds MAX_ITEM_PER_GROUP times mMaxPage entries; slot id = page * MAX_ITEM_PER_GROUP +
		/// position, and slot i shows mDiamondItems[i].
		/// </summary>
		private ItemManager.ItemElem[] mDiamondItemSlots;	// 组成背包的格子列表

		/// <summary>
		/// CHAR_WEAR_ITEM_MAX entries, reused for both the character page and the pet page.
		/// </summary>
		private ItemManager.ItemElem[] mEquipItemSlots;

		/// <summary>
		/// Gem entries from the inventory, in inventory order; combine staging lowers amounts and
		/// sets entries to null, so indices stay in line with slot ids.
		/// </summary>
		private List<ItemObjectInfo> mDiamondItems;
		/// <summary>
		/// Always 2 * CHAR_WEAR_ITEM_MAX entries: character equipment first, then pet equipment,
		/// each padded with null.
		/// </summary>
		private List<ItemObjectInfo> mEquipItems;

		ItemObjectInfo mCurEquipItem;	// 选中的要镶嵌的装备的信息
		ItemObjectInfo mCurDiamondItem;	// 选中的要镶嵌到装备上的宝石的信息

		/// <summary>
		/// Storage group of the selected equipment, kept with mCurEquipPage (character group on
		/// page 0, pet group on page 1) and sent as the request group.
		/// </summary>
		private ItemStorageType mCurEquipBagType;

		// Start of Control 
		private GameObject mBagPropObj;
		private GameObject[] mBagPageObjs;		// 背包页签
		private GameObject[] mPageBtnObj;		// 切换背包列表页签的按钮

		private UnityEngine.Object mItemPrefab;		// 背包的背包项
		/// <summary>
		/// Parent of the equipment slot objects; its UIGrid lays them out once they are created.
		/// </summary>
		private GameObject mEquipItemPageObj;

		/// <summary>
		/// Turned off and then on again after each compound request, so the effect restarts from
		/// the beginning.
		/// </summary>
		private GameObject mCombineEffectObj;
		private GameObject mCombEffect1Obj;
		private GameObject mCombEffect2Obj;
		private GameObject mCombEffect3Obj;

		/// <summary>
		/// Scrolls between gem pages; PageNum is set from mMaxPage, and page changes call
		/// OnPageChange.
		/// </summary>
		private UIMyScrollPanel mBagScrollPanel;
		
		/// <summary>
		/// Popup fetched lazily and shared by bag, enchase-slot and equipment clicks;
		/// Param.callbackVar1 carries a slot index back to the button handler it was shown with.
		/// </summary>
		private UIPropPopUpDlg PropPopUpDlg;

		/// <summary>
		/// Sprites of the page buttons; OnPageChange writes to every entry up to
		/// MAX_ITEM_GROUP_COUNT.
		/// </summary>
		private UISprite[] pageIcons;
		private UIImageButton mCloseBtn;
		private UIImageButton mCombineBtn;

		private UICheckbox mMountCheckbox;
		private UICheckbox mCombineCheckbox;

		private UITexture mCombineItemSrc1;
		private UITexture mCombineItemSrc2;
		private UITexture mCombineResultItem;
		private UILabel mCombineResultDesc;

		private UITexture mMountItemSrc1;
		private UITexture mMountItemSrc2;
		private UITexture mMountItemSrc3;
		private UITexture mMountResultItem;
		/// <summary>
		/// Centers either the child named "Mount" or the child named "Combine"; the checkbox
		/// handlers and OnDiamondPageReposStarted rely on those exact names.
		/// </summary>
		private UIAutoScrollChild mDiamondPageRepos;
		private UIImageButton mEquipPrePageBtn;
		private UIImageButton mEquipNextPageBtn;
		private UIImageButton mUnmountBtn;
		private UIImageButton mDiamounShopBtn;

		private UIButton mMountSrcBtn1;
		private UIButton mMountSrcBtn2;
		private UIButton mMountSrcBtn3;
		private UIButton mMountEquipBtn;

		private UIButton mCombineSrcBtn1;
		private UIButton mCombineSrcBtn2;

		/// <summary>
		/// Hidden when the UI is set up and again when the window is closed.
		/// </summary>
		private UIPanel  panelHelp;

		//End of Control

		// constructor
		public UIDiamondWindow() : base()
		{
			mPrefabName = "UIDiamondWindow";
			mMaxPage = 0;

			// -1 marks that no equipment is selected yet.
			mCurEquipIndex = -1;

			// All three arrays are indexed by bag page number, one entry per possible group.
			mBagPageObjs = new GameObject[ItemManager.MAX_ITEM_GROUP_COUNT];
			mPageBtnObj = new GameObject[ItemManager.MAX_ITEM_GROUP_COUNT];
			pageIcons = new UISprite[ItemManager.MAX_ITEM_GROUP_COUNT];
		}

		// InitUI after all UI commponent were instantiated
		protected override void InitUI()
		{
			base.InitUI();

			// The window scrolls up as it fades in and scrolls down as it fades out.
			mFadeInFlag = EFade.F_AlphaScrollUp;
			mFadeOutFlag = EFade.F_AlphaScrollDown;

			// Without the instantiated prefab none of the child lookups below can succeed, so
			// setup stops here.
			if (null == mUIObject)
			{
				Debug.LogError("InitUI Error Null mUIObject [" + mPrefabName + "]");
				return;
			}

			UIManager ui_manager = UIManager.GetInstance();

			GameObject temp_obj = null;

			// The FindChild results below are used directly, so a missing child in the prefab
			// throws during setup.
			temp_obj = FindChild("CloseBtn");
			mCloseBtn = temp_obj.GetComponent<UIImageButton>();


			temp_obj = FindChild("CombineBtn");
			mCombineBtn = temp_obj.GetComponent<UIImageButton>();

			temp_obj = FindChild("MountCheckbox");
			mMountCheckbox = temp_obj.GetComponent<UICheckbox>();
			temp_obj = FindChild("CombineCheckbox");
			mCombineCheckbox = temp_obj.GetComponent<UICheckbox>();

			temp_obj = FindChild("DiamondOpPanelGrid");
			mDiamondPageRepos = temp_obj.GetComponent<UIAutoScrollChild>();

			mEquipItemPageObj = FindChild("EquipItemPage");
			
			mCombineEffectObj = FindChild("CombineEffect");
			mCombEffect1Obj = FindChild("CombEffect1");
			mCombEffect2Obj = FindChild("CombEffect2");
			mCombEffect3Obj = FindChild("CombEffect3");

			temp_obj = FindChild("EquipPrePageBtn");
			mEquipPrePageBtn = temp_obj.GetComponent<UIImageButton>();
			temp_obj = FindChild("EquipNextPageBtn");
			mEquipNextPageBtn = temp_obj.GetComponent<UIImageButton>();
			temp_obj = FindChild("UnmountBtn");
			mUnmountBtn = temp_obj.GetComponent<UIImageButton>();

			temp_obj = FindChild("MountSrcBtn1");
			mMountSrcBtn1 = temp_obj.GetComponent<UIButton>();
			// Param numbers the three enchase slots 0..2; OnClickMountSrcBtn reads it back as the
			// slot index.
			mMountSrcBtn1.Param = 0;
			temp_obj = FindChild("MountSrcBtn2");
			mMountSrcBtn2 = temp_obj.GetComponent<UIButton>();
			mMountSrcBtn2.Param = 1;
			temp_obj = FindChild("MountSrcBtn3");
			mMountSrcBtn3 = temp_obj.GetComponent<UIButton>();
			mMountSrcBtn3.Param = 2;
			temp_obj = FindChild("MountEquipBtn");
			mMountEquipBtn = temp_obj.GetComponent<UIButton>();

			temp_obj = FindChild("CombineSrcBtn1");
			mCombineSrcBtn1 = temp_obj.GetComponent<UIButton>();
			temp_obj = FindChild("CombineSrcBtn2");
			mCombineSrcBtn2 = temp_obj.GetComponent<UIButton>();

			temp_obj = FindChild("CombineItemSrc1");
			mCombineItemSrc1 = temp_obj.GetComponent<UITexture>();
			temp_obj = FindChild("CombineItemSrc2");
			mCombineItemSrc2 = temp_obj.GetComponent<UITexture>();
			temp_obj = FindChild("CombineResultItem");
			mCombineResultItem = temp_obj.GetComponent<UITexture>();
			temp_obj = FindChild("ResultDesc");
			mCombineResultDesc = temp_obj.GetComponent<UILabel>();

			temp_obj = FindChild("MountItemSrc1");
			mMountItemSrc1 = temp_obj.GetComponent<UITexture>();
			temp_obj = FindChild("MountItemSrc2");
			mMountItemSrc2 = temp_obj.GetComponent<UITexture>();
			temp_obj = FindChild("MountItemSrc3");
			mMountItemSrc3 = temp_obj.GetComponent<UITexture>();
			temp_obj = FindChild("MountResultItem");
			mMountResultItem = temp_obj.GetComponent<UITexture>();

			temp_obj = FindChild("DiamondShopBtn");
			mDiamounShopBtn = temp_obj.GetComponent<UIImageButton>();

			temp_obj = FindChild("PanelHelp");
			panelHelp = temp_obj.GetComponent<UIPanel>();
			panelHelp.gameObject.SetActive(false);

			// -------------------------------------------
			mBagPropObj = FindChild("TableProp");
			// Only this lookup is checked for null; the scroll panel is taken from TableProp when
			// it exists.
			if(null != mBagPropObj)
			{
				mBagScrollPanel = mBagPropObj.GetComponent<UIMyScrollPanel>();
			}

			// Page i uses container "PanelPage{i}" and button "SpritePage{i}"; a missing button
			// leaves null in mPageBtnObj and pageIcons.
			for (int i = 0; i < ItemManager.MAX_ITEM_GROUP_COUNT; i++)
			{
				string PageName = "PanelPage" + i;	// 背包页签名称

				// 得到背包页签
				mBagPageObjs[i] = FindChild(PageName);

				PageName = "SpritePage" + i;		// 用于切换背包页签的按钮
				temp_obj = FindChild(PageName);
				if (null != temp_obj)
				{
					mPageBtnObj[i] = temp_obj;

					pageIcons[i] = temp_obj.GetComponent<UISprite>();

					// 注册点击按钮的回调
					UIMyButton mybutton = temp_obj.GetComponent<UIMyButton>();
					if (null != mybutton)
					{
						// The button's IntParam is later read as the page to scroll to.
						mybutton.OnClickCallBack = OnClickPageIcon;
					}
				}
			}

			// Resources.Load gives null for a missing path, and slot creation then makes data
			// entries without objects.
			mItemPrefab = Resources.Load(ItemPrefabName);
		}

		// 初始化UI的事件处理
		protected override void InitEvent()
		{
			base.InitEvent();
			// 注册UI组件的事件委托方法，开窗也要要屏蔽下面的方法
			mCloseBtn.mOnClickBtn += OnClickCloseBtn;
			// Handlers added with += here are removed with -= in UnInitEvent, so repeated show
			// cycles don't stack subscriptions.
			mCombineBtn.mOnClickBtn += OnClickDiamondCombineBtn;

			mBagScrollPanel.OnPageChangeCallBack += OnPageChange;

			mMountCheckbox.onStateChange += OnMountCheckboxChanged;
			mCombineCheckbox.onStateChange += OnCombineCheckboxChanged;

			mEquipPrePageBtn.mOnClickBtn += OnClickEquipPrePageBtn;
			mEquipNextPageBtn.mOnClickBtn += OnClickEquipNextPageBtn;
			mUnmountBtn.mOnClickBtn += OnClickUnmountBtn;

			mMountSrcBtn1.mOnClickBtnEx += OnClickMountSrcBtn;
			mMountSrcBtn2.mOnClickBtnEx += OnClickMountSrcBtn;
			mMountSrcBtn3.mOnClickBtnEx += OnClickMountSrcBtn;
			mMountEquipBtn.mOnClickBtnEx += OnClickMountEquipBtn;

			// These use plain assignment, replacing any handler already on the button; UnInitEvent
			// sets the two combine handlers back to null.
			mCombineSrcBtn1.mOnClickBtnEx = OnClickCombineSrcBtn;
			mCombineSrcBtn2.mOnClickBtnEx = OnClickCombineSrcBtn;

			mDiamounShopBtn.mOnClickBtn = OnClickDiamoudShopBtn;

			// ItemManager is a shared instance, so this subscription must be removed in
			// UnInitEvent, or it keeps calling into this window.
			ItemManager.GetInstance().OnPropChange += OnBagPropChange;

			// Fires when the operation panel starts centering (also after a drag), so the
			// checkboxes stay in step with the centered child.
			mDiamondPageRepos.onStarted += OnDiamondPageReposStarted;
		}

		// UnInitUI
		protected override void UnInitUI()
		{
			base.UnInitUI();
		}

		// UnInitEvent
		protected override void UnInitEvent()
		{
			base.UnInitEvent();
			mCloseBtn.mOnClickBtn -= OnClickCloseBtn;
			mCombineBtn.mOnClickBtn -= OnClickDiamondCombineBtn;

			mBagScrollPanel.OnPageChangeCallBack -= OnPageChange;

			mMountCheckbox.onStateChange -= OnMountCheckboxChanged;
			mCombineCheckbox.onStateChange -= OnCombineCheckboxChanged;

			mEquipPrePageBtn.mOnClickBtn -= OnClickEquipPrePageBtn;
			mEquipNextPageBtn.mOnClickBtn -= OnClickEquipNextPageBtn;
			mUnmountBtn.mOnClickBtn -= OnClickUnmountBtn;

			mMountSrcBtn1.mOnClickBtnEx -= OnClickMountSrcBtn;
			mMountSrcBtn2.mOnClickBtnEx -= OnClickMountSrcBtn;
			mMountSrcBtn3.mOnClickBtnEx -= OnClickMountSrcBtn;
			mMountEquipBtn.mOnClickBtnEx -= OnClickMountEquipBtn;

			mCombineSrcBtn1.mOnClickBtnEx = null;
			mCombineSrcBtn2.mOnClickBtnEx = null;

			ItemManager.GetInstance().OnPropChange -= OnBagPropChange;

			mDiamondPageRepos.onStarted -= OnDiamondPageReposStarted;
		}

		// ResetUI
		protected override void ResetUI()
		{
			base.ResetUI();

			// The effect from an earlier compound request is hidden before the slots and selection
			// are rebuilt.
			mCombineEffectObj.SetActive(false);

			_ResetUI();
		}
		
		// ResetVarible
		protected override void ResetVar()
		{
			base.ResetVar();
            
            // Staged combine info, enchase slot info and the equipment selection are cleared, and
            // the equipment page returns to the character group.
            ResetDiamondItemVar();

			mMountItemSrc1Info = null;
			mMountItemSrc2Info = null;
			mMountItemSrc3Info = null;

			mCurDiamondItem = null;
			mCurEquipItem = null;
			mCurEquipPage = 0;
			mCurEquipBagType = ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT;
		}

		protected override void HideUI()
		{
			base.HideUI();

			// Must run while mMaxPage still holds the page count the slots were built with;
			// nulling the lists makes the next _ResetUI re-read the inventory and rebuild every
			// slot.
			DestroyDiamondSlot(mMaxPage);
			mDiamondItemSlots = null;
			mDiamondItems = null;

            DestroyEquipItemSlot();
			mEquipItemSlots = null;
			mEquipItems = null;
		}

        #region 封装的基础方法
        /// <summary>
        /// 得到背包中所有的宝石
        /// </summary>
        /// <returns>宝石总页数</returns>
        int GetDiamondItems()
        {
			// Scans the whole inventory group and keeps only entries whose type has the gem main
			// type, storing Clone() results that the combine staging later edits.
			mDiamondItems = new List<ItemObjectInfo>();

			ItemManager item_manager = ItemManager.GetInstance();
			ItemObjectInfo[] iteminfo_tmp = item_manager.GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM);
			for (int i = 0; i < iteminfo_tmp.GetLength(0); i++)
			{
				if (iteminfo_tmp[i] != null)
				{
					ItemTypeInfo type_info = ItemManager.GetInstance().GetItemInfoByID(iteminfo_tmp[i].type_idx);
					if (null != type_info)
					{
						if (type_info.main_type == (byte)zenvodor.app.item.ItemMainType.ITEM_MAIN_TYPE_GEM)
						{
							ItemObjectInfo info = iteminfo_tmp[i].Clone();
							mDiamondItems.Add(info);
						}
					}
				}
			}

			int items_num = mDiamondItems.Count;
		    // Rounds up: with 20 slots per page, 41 gems give 41 / 20 + 1 = 3 pages, while 40 gems
		    // give exactly 2.
		    int maxPage = (items_num % ItemManager.MAX_ITEM_PER_GROUP == 0)? (items_num / ItemManager.MAX_ITEM_PER_GROUP) : (items_num / ItemManager.MAX_ITEM_PER_GROUP + 1);

			// With no gems a single empty page is still built and shown.
			if (maxPage == 0)
				maxPage = 1;

            return maxPage;
        }

        /// <summary>
        /// 初始化背包格子
        /// </summary>
        void CreateDiamondSlot(int maxPage)
        {
			// Slots are built once per show; HideUI nulls the array to force a rebuild.
			if (mDiamondItemSlots != null)
				return;

			// 创建都是按照最大页面数来创建的
			int max_slot_nums = ItemManager.MAX_ITEM_PER_GROUP * maxPage;
			mDiamondItemSlots = new ItemManager.ItemElem[max_slot_nums];
			for (int i = 0; i < max_slot_nums; i++)
			{
				mDiamondItemSlots[i] = new ItemManager.ItemElem();
			}

			// Pages with no PanelPage object still get data entries, but no slot objects.
			for (int i = 0; i < maxPage; ++i)
			{
				if (null != mBagPageObjs[i])
				{
					for (int j = 0; j < ItemManager.MAX_ITEM_PER_GROUP; ++j)
					{
						if (null != mItemPrefab)
						{
							GameObject itemobj = (GameObject)Object.Instantiate(mItemPrefab);

							itemobj.name = "Item" + j;
							itemobj.transform.parent = mBagPageObjs[i].transform;
							// Scale is reset and z set to 0 after reparenting, so the slot sits
							// flat in the page's plane at normal size.
							itemobj.transform.localScale = Vector3.one;
							Vector3 pos = itemobj.transform.localPosition;
							pos.z = 0.0f;
							itemobj.transform.localPosition = pos;

							// Example with 20 slots per page: page 1, position 3 gives slot id 23.
							int itemSlotId = (int)(i * ItemManager.MAX_ITEM_PER_GROUP + j);

							// 注册拖动的问题
							mDiamondItemSlots[itemSlotId].udo = itemobj.GetComponent<UIMyDragObject>();
							if (null != mDiamondItemSlots[itemSlotId].udo)
							{
								mDiamondItemSlots[itemSlotId].udo.Target = mBagPropObj.transform;
								// OnClickBagItem uses this index directly as the position in
								// mDiamondItems.
								mDiamondItemSlots[itemSlotId].udo.Param.index = (ushort)itemSlotId;
								mDiamondItemSlots[itemSlotId].udo.OnClickCallBack += OnClickBagItem;
							}

							mDiamondItemSlots[itemSlotId].us = itemobj.GetComponentInChildren<UISprite>();

							if (null != mDiamondItemSlots[itemSlotId].us)
							{
								// Slots start with the unlocked background and a hidden icon
								// texture until SetItemAt fills them.
								mDiamondItemSlots[itemSlotId].us.spriteName = ItemManager.ItemUnLockName;
							}

							mDiamondItemSlots[itemSlotId].tex = itemobj.GetComponentInChildren<UITexture>();
							if (null != mDiamondItemSlots[itemSlotId].tex)
							{
								mDiamondItemSlots[itemSlotId].tex.gameObject.SetActive(false);
							}

							mDiamondItemSlots[itemSlotId].label = itemobj.GetComponentInChildren<UILabel>();
						}
					}

					// Lays out the newly added slot objects in the page's table.
					mBagPageObjs[i].GetComponent<UITable>().Reposition();
				}
			}
			return;
        }

        // 释放宝石格子
		void DestroyDiamondSlot(int maxPage)
		{
            for (int i = 0; i < maxPage; i++)
            {
				// Destroys the slot objects under each of the first maxPage page containers.
				UIManager.GetInstance().UIMain.ClearAllChildWindow(mBagPageObjs[i].transform);
            }
			return;
		}

        // 刷新背包物品，根据数据来做负载，切页面和点击的时候做需要做这个
		void RefreshDiamondItem(int maxPage)
		{
			int itemIndex;
			int num = mDiamondItems.Count;
			// Slot i shows gem i; slots past the list and entries nulled by staging are cleared.
			// Example: 5 gems with 20 slots fills slots 0..4 and clears slots 5..19.
			for (int i = 0; i < mDiamondItemSlots.GetLength(0); i++ )
			{
				itemIndex = i;
				if (itemIndex < num)
				{
					ItemManager.SetItemAt(mDiamondItemSlots[i], mDiamondItems[itemIndex]);
				}
				else
				{
					ItemManager.SetItemAt(mDiamondItemSlots[i], null);
				}
			}
		}

		void GetEquipItems()
		{
			mEquipItems = new List<ItemObjectInfo>();

			ItemManager itemMgr = ItemManager.GetInstance();
			// Each group is cut or padded to exactly CHAR_WEAR_ITEM_MAX entries, so pet equipment
			// always begins at index CHAR_WEAR_ITEM_MAX; the entries are ItemManager's own
			// objects, not clones.
			ItemObjectInfo[] groupEquip = itemMgr.GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
			int itemCount = groupEquip.GetLength(0);
			for (int i = 0; i < (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i++)
			{
				if (i < itemCount)
					mEquipItems.Add(groupEquip[i]);
				else
					mEquipItems.Add(null);
			}

			groupEquip = itemMgr.GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
			itemCount = groupEquip.GetLength(0);
			for (int i = 0; i < (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i++)
			{
				if (i < itemCount)
					mEquipItems.Add(groupEquip[i]);
				else
					mEquipItems.Add(null);
			}
		}

		void CreateEquipItemSlot()
		{
			// Built once per show, like the gem slots; HideUI nulls the array.
			if (mEquipItemSlots != null)
				return;

			int num = (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX;	// 静态宠物和人物的所有节点
			mEquipItemSlots = new ItemManager.ItemElem[num];
			for (int i = 0; i < num; i++)
			{
				mEquipItemSlots[i] = new ItemManager.ItemElem();
			}

			// Data entries exist even without a prefab, but their tex stays unset.
			if (null == mItemPrefab)
			{
				return;
			}

			for (int j = 0; j < (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; ++j)
			{
				GameObject itemobj = (GameObject)Object.Instantiate(mItemPrefab);

				itemobj.name = "EquipItem" + j;
				itemobj.transform.parent = mEquipItemPageObj.transform;
				itemobj.transform.localScale = Vector3.one;
				Vector3 pos = itemobj.transform.localPosition;
				pos.z = 0.0f;
				itemobj.transform.localPosition = pos;

				int itemSlotId = j;

				// 注册拖动的问题
				mEquipItemSlots[itemSlotId].udo = itemobj.GetComponent<UIMyDragObject>();
				if (null != mEquipItemSlots[itemSlotId].udo)
				{
					// The index is page-relative; OnClickEquipItem adds mCurEquipPage *
					// CHAR_WEAR_ITEM_MAX to find the list entry.
					mEquipItemSlots[itemSlotId].udo.Param.index = (ushort)itemSlotId;

					mEquipItemSlots[itemSlotId].udo.OnClickCallBack += OnClickEquipItem;

				}

				mEquipItemSlots[itemSlotId].us = itemobj.GetComponentInChildren<UISprite>();

				if (null != mEquipItemSlots[itemSlotId].us)
				{
					mEquipItemSlots[itemSlotId].us.spriteName = ItemManager.ItemUnLockName;
				}

				mEquipItemSlots[itemSlotId].tex = itemobj.GetComponentInChildren<UITexture>();
				if (null != mEquipItemSlots[itemSlotId].tex)
				{
					mEquipItemSlots[itemSlotId].tex.gameObject.SetActive(false);
				}

				mEquipItemSlots[itemSlotId].label = itemobj.GetComponentInChildren<UILabel>();
			}

			UIGrid uiGrid = mEquipItemPageObj.GetComponent<UIGrid>();
			if (null != uiGrid)
				uiGrid.Reposition();

			return;
		}

		void DestroyEquipItemSlot()
		{
			UIManager.GetInstance().UIMain.ClearAllChildWindow(mEquipItemPageObj.transform);

			return;
		}

		void RefreshEquipItem()
		{
			ItemObjectInfo iteminfo;
			ItemManager.ItemElem item;

			//清理资源
			for (ushort i = 0; i < (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i++)
			{
				mEquipItemSlots[i].tex.mainTexture = null;
			}

			for (ushort i = 0; i < (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i++)
			{
				// Example with CHAR_WEAR_ITEM_MAX = 10: on page 1, slot 3 reads mEquipItems[13], a
				// pet item.
				int itemIndex = i + mCurEquipPage * (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX;
				if (itemIndex < mEquipItems.Count)
				{
					if (null == mEquipItems[itemIndex])
						continue;

					iteminfo = mEquipItems[itemIndex];
					if (i < mEquipItemSlots.GetLength(0) && null != mEquipItemSlots[i])
					{
						item = mEquipItemSlots[i];
						ItemManager.SetItemAt(item, iteminfo);
					}
				}
			}
		}

        /// <summary>
        /// 设置页签按钮的显示
        /// </summary>
		void SetPageBtnObj(int maxPage)
		{
			int i = 0;
            // Shows one button per existing page: with maxPage 2, buttons 0 and 1 show and the
            // rest are hidden.
            for (; i < ItemManager.MAX_ITEM_GROUP_COUNT; ++i)
            {
                if (i < maxPage)
                {
					mPageBtnObj[i].SetActive(true);
                }
                else
                {
					mPageBtnObj[i].SetActive(false);
                }
            }
		}

		#endregion

		#region 界面UI控制
		//资源界面

		private void ResetDiamondItemVar()
		{
			// Clears only the staged data; the textures and label are cleared by
			// ResetDiamondItemUI or UnLoadCombine.
			mCombineItemSrc1Info = null;
			mCombineItemSrc2Info = null;
			mCombineResultItemInfo = null;
		}

		private void ResetDiamondItemUI()
		{
			mCombineItemSrc1.mainTexture = null;
			mCombineItemSrc2.mainTexture = null;

            // 如果是合成的再合成，保留结果
            if (mSelectPage != PageType.PAGE_COMBINE)
            {
                mCombineResultItem.mainTexture = null;
                mCombineResultDesc.text = null;
            }
		}

		private void ResetEquipItemUI(ItemObjectInfo item)
		{
			ItemManager itemMgr = ItemManager.GetInstance();

			// A null item blanks the result icon and all three enchase slots, and forgets their
			// gem info.
			if (null == item)
			{
				mMountItemSrc1.mainTexture = null;
				mMountItemSrc2.mainTexture = null;
				mMountItemSrc3.mainTexture = null;
				mMountResultItem.mainTexture = null;
				mMountItemSrc1Info = null;
				mMountItemSrc2Info = null;
				mMountItemSrc3Info = null;
				return;
			}

			ItemTypeInfo info;
			info = itemMgr.GetItemInfoByID(item.type_idx);
			// The result slot shows the equipment's own icon; the three enchase entries are then
			// shown in turn, and at least three are read.
			itemMgr.GetItemIcon(mMountResultItem, info.icon);

			Enchase enchase;
			enchase = item.enchase[0];
			// An opened hole shows its gem icon, or an empty slot when gem_type_id is 0; an
			// unopened hole shows the lock icon, and in both non-gem cases the slot info stays
			// null.
			if (enchase.has_hole)
			{
				if (0 == enchase.gem_type_id)		// 没宝石的话，显示空的格子
				{
					mMountItemSrc1.mainTexture = null;
					mMountItemSrc1Info = null;
				}
				else
				{
					ItemTypeInfo gemInfo = ItemManager.GetInstance().GetItemInfoByID(enchase.gem_type_id);
					ItemManager.GetInstance().GetItemIcon(mMountItemSrc1, gemInfo.icon);
					mMountItemSrc1Info = gemInfo;
				}
			}
			else
			{
				ItemManager.GetInstance().GetItemIcon(mMountItemSrc1, LockedGemSlot);
				mMountItemSrc1Info = null;
			}

			enchase = item.enchase[1];
			if (enchase.has_hole)
			{
				if (0 == enchase.gem_type_id)		// 没宝石的话，显示空的格子
				{
					mMountItemSrc2.mainTexture = null;
					mMountItemSrc2Info = null;
				}
				else
				{
					ItemTypeInfo gemInfo = ItemManager.GetInstance().GetItemInfoByID(enchase.gem_type_id);
					ItemManager.GetInstance().GetItemIcon(mMountItemSrc2, gemInfo.icon);
					mMountItemSrc2Info = gemInfo;
				}
			}
			else
			{
				ItemManager.GetInstance().GetItemIcon(mMountItemSrc2, LockedGemSlot);
				mMountItemSrc2Info = null;
			}

			enchase = item.enchase[2];
			if (enchase.has_hole)
			{
				if (0 == enchase.gem_type_id)		// 没宝石的话，显示空的格子
				{
					mMountItemSrc3.mainTexture = null;
					mMountItemSrc3Info = null;
				}
				else
				{
					ItemTypeInfo gemInfo = ItemManager.GetInstance().GetItemInfoByID(enchase.gem_type_id);
					ItemManager.GetInstance().GetItemIcon(mMountItemSrc3, gemInfo.icon);
					mMountItemSrc3Info = gemInfo;
				}
			}
			else
			{
				ItemManager.GetInstance().GetItemIcon(mMountItemSrc3, LockedGemSlot);
				mMountItemSrc3Info = null;
			}


		}

		private void _ResetUI()
		{
			// The inventory is read only after HideUI or on first show; otherwise the edited local
			// list, with any staging, is kept.
			if (null == mDiamondItems)
			{
			  mMaxPage = GetDiamondItems();
			  mBagScrollPanel.PageNum = mMaxPage;
			}

			SetPageBtnObj(mMaxPage);

			// Order matters: page buttons, then slot objects (built only if missing), then filling
			// the slots from the list.
			CreateDiamondSlot(mMaxPage);
			RefreshDiamondItem(mMaxPage);

			// Highlights the button of whatever page the scroll panel is on.
			OnPageChange(mBagScrollPanel.Page);

			ResetDiamondItemUI();

			// -------------------
			if (null == mEquipItems)
				GetEquipItems();

			CreateEquipItemSlot();
			RefreshEquipItem();

			// A remembered selection is found again in its group by unit_idx, and the group's
			// current object replaces it so the enchase display shows fresh data; if it is gone,
			// the selection is cleared.
			if (null != mCurEquipItem)
			{
				ushort itemID = ItemManager.GetInstance().GetPropIndex(mCurEquipBagType, mCurEquipItem.unit_idx);
				if (itemID != ItemManager.PROPIDX_INVALID)
				{
					ItemObjectInfo[] itemsinfo = ItemManager.GetInstance().GetGroup(mCurEquipBagType);
					mCurEquipItem = itemsinfo[itemID];
					mCurEquipIndex = itemID;
					ResetEquipItemUI(mCurEquipItem);
					return;
				}

				mCurEquipItem = null;
				mCurEquipIndex = -1;
				ResetEquipItemUI(null);
				return;
			}


			// 模拟选中第一个装备，第一个能够镶嵌宝石的装备，原则上可能需要一些更加便捷的处理，避免调用点击事例，造成性能过剩
			int firstIndex = -1;
			for (int i=mCurEquipPage * (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i < mCurEquipPage * (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX + (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i++)
			{
				if (null != mEquipItems[i])
				{
					firstIndex = i;
					break;
				}
			}

			if (-1 != firstIndex)
			{
				ItemObjectInfo item;
				item = mEquipItems[firstIndex];
				mCurEquipItem = item;
				mCurEquipIndex = firstIndex - mCurEquipPage * (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX;
				ResetEquipItemUI(mCurEquipItem);
				return;
			}
			else
			{
				// No equipment on this page: the index is cleared, and the enchase area is blanked
				// below.
				mCurEquipIndex = -1;
			}

			ResetEquipItemUI(null);
			return;
		}

		// 点击关闭按钮的事件处理
		private void OnClickCloseBtn()
		{
			// 关闭窗口
			panelHelp.gameObject.SetActive(false);
			// The help panel is hidden first, so it is not left showing the next time the window
			// opens.
			Hide();

		}

		void OnClickPageIcon(UIButton caller)
		{
			UIMyButton mybutton = caller as UIMyButton;

			if (null != mBagScrollPanel && null != mybutton)
			{
				// The button's IntParam is cast to ushort as the target page number.
				mBagScrollPanel.ScrollToPage((ushort)mybutton.IntParam);
			}
		}
		#endregion

		#region 界面UI响应

		private void OnPageChange(ushort page)
		{
			for (int i = 0; i < ItemManager.MAX_ITEM_GROUP_COUNT; i++)
			{
				// Exactly one button, the one for the shown page, gets the highlight sprite.
				if (i != page)
				{
					pageIcons[i].spriteName = PageIconGray;
				}
				else
				{
					pageIcons[i].spriteName = PageIconHighLight;
				}
			}
		}
		
		// 道具发生变化的回调响应
		void OnBagPropChange()
		{
            // Changes while hidden are ignored; the next show rebuilds from the inventory anyway.
            if (false == IsShow)
                return;

            // Destroys the slots and drops both lists; staged combine data is cleared too, so
            // _ResetUI rebuilds everything from current ItemManager data.
            HideUI();

            // 平滑过渡 
            ResetDiamondItemVar();
            _ResetUI();
		}
		#endregion 界面UI响应

		#region 装配界面
		// 点击背包中的道具图标
		private void OnClickBagItem(UIMyDragObject caller)
		{
            // Param.index is the slot id; slots past the list, or whose entry was used up by
            // staging, do nothing.
            if (null == mDiamondItems || caller.Param.index >= mDiamondItems.Count)
                return;

            ItemObjectInfo info = mDiamondItems[caller.Param.index];
            if (null == info)
				return;

			// Remembered for OnClickItemMountBtn, which reads this gem when the popup's mount
			// button is pressed.
			mCurDiamondItem = info;

			if (null == PropPopUpDlg)
			{
				PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			}

			if (null != PropPopUpDlg)
			{
				PropPopUpDlg.Param.group = (int)ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM;
				PropPopUpDlg.Param.id = caller.Param.id;
				PropPopUpDlg.Param.index = ItemManager.PROPIDX_INVALID;
				// The slot id rides along in callbackVar1, so OnClickItemCombineBtn can find the
				// clicked gem.
				PropPopUpDlg.Param.callbackVar1 = caller.Param.index;

				PropPopUpDlg.CallerPos = caller.transform.position;
				PropPopUpDlg.CallerSize = caller.Size;

				// The caller size is scaled by the window's own scale so the popup lines up with
				// the slot on screen.
				PropPopUpDlg.CallerSize.x *= mUIObject.transform.localScale.x;
				PropPopUpDlg.CallerSize.y *= mUIObject.transform.localScale.y;

				if (mSelectPage == PageType.PAGE_COMBINE)
				{
					PropPopUpDlg.ShowCommon("合 成", OnClickItemCombineBtn);
				}
				else if (mSelectPage == PageType.PAGE_MOUNT)
				{
					PropPopUpDlg.ShowCommon("镶 嵌", OnClickItemMountBtn);
				}
				else
				{
					PropPopUpDlg.ShowCommon("合 成", "镶 嵌", OnClickItemCombineBtn, OnClickItemMountBtn);
				}
			}
		}

		// 点击装备
		private void OnClickEquipItem(UIMyDragObject caller)
		{
            if (null == mEquipItems || caller.Param.index >= mEquipItems.Count)
                return;

            // The list index adds the page offset to the page-relative slot index.
            ItemObjectInfo info = mEquipItems[mCurEquipPage * (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX + caller.Param.index];
			if (null == info)
				return;

			mCurEquipItem = info;
			mCurEquipIndex = caller.Param.index;
            ResetEquipItemUI(mCurEquipItem);
		}

		// 点击合成按钮
		private void OnClickItemCombineBtn(object param)
		{
			if (null != PropPopUpDlg)
			{
				PropPopUpDlg.Hide();
			}

			ItemManager itemMgr = ItemManager.GetInstance();
			// The popup must have been opened by OnClickBagItem, whose callbackVar1 holds the slot
			// id of the clicked gem.
			ItemObjectInfo item = mDiamondItems[(int)PropPopUpDlg.Param.callbackVar1];
			ItemTypeInfo type_info = itemMgr.GetItemInfoByID(item.type_idx);
			if (null == type_info)
				return;

			// With no compound entry for this source type, there is no higher gem to make.
			ItemCompoundInfo compound_Info = itemMgr.GetCompoundInfoBySrcID(type_info.type_idx);
			if (null == compound_Info)
			{
                UINotifyMessageManager.GetInstance().ShowMessage("宝石等级已满，无法继续合成");
				return;
			}
		
			ushort itemIndex = (ushort)PropPopUpDlg.Param.callbackVar1;
			ushort combineItemIndex = ItemManager.PROPIDX_INVALID;

			// 判断组合是否合理
			if (item.amount < 2)
			{
				for (ushort i = 0; i < mDiamondItems.Count; i++)
				{
					ItemObjectInfo item2 = mDiamondItems[i];
					if (null != item2 && item2.type_idx == type_info.type_idx && i != itemIndex)
					{
						combineItemIndex = i;
						break;
					}
				}
			}
			else
			{
				combineItemIndex = itemIndex;
			}

				

			if (combineItemIndex == ItemManager.PROPIDX_INVALID)
			{
				UINotifyMessageManager.GetInstance().ShowMessage("同类型宝石的数量不足，不能合成");
				return;
			}

			// Staging a different gem type first releases the current staging (UnLoadCombine
			// re-reads the list); staging the same type again is refused.
			if (mCombineItemSrc1Info != null)
			{
				if (mCombineItemSrc1Info.type_idx != type_info.type_idx)
				{
					 UnLoadCombine();		// 清空合成格
				}
				else
				{
					UINotifyMessageManager.GetInstance().ShowMessage("同类型的宝石已在合成格中");
					return;
				}
			}

            // Checking the box moves the operation panel to the combine page through
            // OnCombineCheckboxChanged.
            mCombineCheckbox.isChecked = true;

			itemMgr.GetItemIcon(mCombineItemSrc1, type_info.icon);
			mCombineItemSrc1Info = type_info;
			itemMgr.GetItemIcon(mCombineItemSrc2, type_info.icon);
			mCombineItemSrc2Info = type_info;

			// ---------------
			mCombineResultItemInfo = itemMgr.GetItemInfoByID(compound_Info.compound_id);
			itemMgr.GetItemIcon(mCombineResultItem, mCombineResultItemInfo.icon);

			string desc = "";
			// Lists up to three static attributes, skipping zero values, one colour-tagged line
			// each, below the result name and a blank line.
			for (int i = 0; i < 3; i++)
			{
				if (mCombineResultItemInfo.static_attribute[i].value == 0)
					continue;

				string tmpdesc = string.Format("[fb7905]{0}: +{1}{2}[-]", 
					ItemManager.GetAuraName(mCombineResultItemInfo.static_attribute[i].item_mod_idx),
					mCombineResultItemInfo.static_attribute[i].value,
					ItemManager.GetAuraTypeName(mCombineResultItemInfo.static_attribute[i].value_type));
				if ("" != desc)
				{
					desc = string.Format("{0}\n{1}", desc, tmpdesc);
				}
				else
				{
					desc = tmpdesc;
				}
			}
			desc = string.Format("{0}\n\n{1}", mCombineResultItemInfo.name, desc);
			mCombineResultDesc.text = desc;

			// 参与组合的道具数量--
			if (mDiamondItems[itemIndex].amount <= 1)
				mDiamondItems[itemIndex] = null;
			else
				mDiamondItems[itemIndex].amount--;

			// 参与组合的道具数量--
			if (mDiamondItems[combineItemIndex].amount <= 1)
				mDiamondItems[combineItemIndex] = null;
			else
				mDiamondItems[combineItemIndex].amount--;

			// 刷新一下界面信息
			RefreshDiamondItem(mMaxPage);
        }

        // 合成宝石
		private void OnClickDiamondCombineBtn()
		{
			// All three staged infos are needed; they are set only by OnClickItemCombineBtn.
			if (mCombineItemSrc1Info == null || mCombineItemSrc2Info == null || mCombineResultItemInfo == null)
			{
				UINotifyMessageManager.GetInstance().ShowMessage("找不到要合成的宝石");
				return;
			}

			ReqItemCompound req = new ReqItemCompound();
			req.compound_idx = mCombineResultItemInfo.type_idx;
			// The request asks for one result item of the staged result type; the local staging is
			// not cleared here.
			req.compound_amount = 1;

			Net.NetClient.GetInstance().SendData(req.ToBin());

			mCombineEffectObj.SetActive(false);
			mCombineEffectObj.SetActive(true);
		}

		private int GetCost(int holeIdx)
		{
			int cost = 0;
			// Hole index 1 costs 200 and index 2 costs 400; any other index, including 0, costs 0.
			if (holeIdx == 1)
			{
				cost = 200;
			}
			else if (holeIdx == 2)
			{
				cost = 400;
			}
			return cost;
		}

		// 点击镶嵌按钮
		private void OnClickItemMountBtn(object param)
		{
			if (null != PropPopUpDlg)
			{
				PropPopUpDlg.Hide();
			}

			if (null == mCurDiamondItem)
				return;

			if (null == mCurEquipItem)
			{
				UINotifyMessageManager.GetInstance().ShowMessage("没有选择要镶嵌的装备");
				return;
			}

			ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(mCurDiamondItem.type_idx);
			byte diamondsubType = info.sub_type;
			// A gem with non-zero sub_type is refused when any filled hole already holds a gem of
			// that same sub_type; sub_type 0 skips the check.
			if (0 != diamondsubType)
			{
				for (int i = 0; i < mCurEquipItem.enchase.GetLength(0); i++)
				{
					if (true == mCurEquipItem.enchase[i].has_hole &&
						0 != mCurEquipItem.enchase[i].gem_type_id)
					{
						info = ItemManager.GetInstance().GetItemInfoByID(mCurEquipItem.enchase[i].gem_type_id);
						if (diamondsubType == info.sub_type)
						{
							UINotifyMessageManager.GetInstance().ShowMessage("装备的镶嵌格已镶嵌了同系列的宝石");
							return;
						}
					}
				}
			}

			// 判断当前空格
			int mInvaidIdx = -1;
			int mHoleNum = 0;
			// Stops at the first open hole with no gem, counting open holes up to that point.
			for (int i = 0; i < mCurEquipItem.enchase.GetLength(0); i++)
			{
				if (mCurEquipItem.enchase[i].has_hole)
				{
					mHoleNum++;
					if (0 == mCurEquipItem.enchase[i].gem_type_id)
					{
						mInvaidIdx = i;
						break;
					}
				}
			}

			// No empty hole: with three open holes the equipment is full; otherwise the player is
			// offered hole mHoleNum. Example: holes 0 and 1 open and filled give mHoleNum 2, cost
			// 400.
			if (-1 == mInvaidIdx)
			{
				if (mHoleNum >= 3)
				{
					UINotifyMessageManager.GetInstance().ShowMessage("装备的镶嵌格已满");
					return;
				}

				string noticeText;
                noticeText = "当前镶嵌格数已满，是否消耗[ff9900]" + GetCost(mHoleNum) + "[-]绑定金币开启新的镶嵌格";
				UIManager.GetInstance().ShowNoticeDlg(noticeText, OnOpenEquipSlot, null, mHoleNum);
				return;
			}


			// 发送镶嵌请求
			ushort gemIdx = ItemManager.GetInstance().GetPropIndex(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, mCurDiamondItem.unit_idx);
			ReqItemEquipEnchase req = new ReqItemEquipEnchase();
			req.dst_group = (byte)mCurEquipBagType;
			req.dst_index = (ushort)mCurEquipIndex; // 选中装备的索引
			req.gem_index = gemIdx;
			req.enchase_index = (byte)mInvaidIdx;	// 使用宝石的容量选中索引
			Net.NetClient.GetInstance().SendData(req.ToBin());

			mMountCheckbox.isChecked = true;
		}

		// 开启新的镶嵌位置的回调
		private void OnOpenEquipSlot(object data)
		{
			if (null == data)
				return;

			// data is the hole index passed as the last argument of ShowNoticeDlg, which is an int
			// in both callers.
			int holeIndex = (int)data;

			ReqItemEquipHole req = new ReqItemEquipHole();
			req.item_group = (byte)mCurEquipBagType;
			req.item_index = (ushort)mCurEquipIndex;
			req.hole_index = (byte)holeIndex;
			Net.NetClient.GetInstance().SendData(req.ToBin());

			mMountCheckbox.isChecked = true;
		}

		private void OnClickUnmountBtn()
		{
			if (null == mCurEquipItem)
			{
				UINotifyMessageManager.GetInstance().ShowMessage("没有选中装备");
				return;
			}

			ReqItemEquipUnEnchase req = new ReqItemEquipUnEnchase();
			req.dst_group = (byte)mCurEquipBagType;
			req.dst_index = (ushort)mCurEquipIndex;
			// Sends a fixed enchase_index of 3, unlike the per-slot 0..2 indices that
			// OnClickDiamondUnMountBtn sends.
			req.enchase_index = 3;
			Net.NetClient.GetInstance().SendData(req.ToBin());
		}

		private void OnClickDiamondUnMountBtn(object param)
		{
			if (null != PropPopUpDlg)
			{
				PropPopUpDlg.Hide();
			}

			ReqItemEquipUnEnchase req = new ReqItemEquipUnEnchase();
			req.dst_group = (byte)mCurEquipBagType;
			req.dst_index = (ushort)mCurEquipIndex;
			// callbackVar1 holds the enchase slot 0..2 set by OnClickMountSrcBtn when it showed
			// this popup.
			req.enchase_index = (byte)PropPopUpDlg.Param.callbackVar1;	// 使用宝石的容量选中索引
			Net.NetClient.GetInstance().SendData(req.ToBin());
		}

		private void OnMountCheckboxChanged(bool check)
		{
			// Only the newly checked box acts; unchecking is ignored.
			if (check)
			{
				mSelectPage = PageType.PAGE_MOUNT;
				mDiamondPageRepos.Recenter(true, "Mount");
			}
		}
		private void OnCombineCheckboxChanged(bool check)
		{
			if (check)
			{
				mSelectPage = PageType.PAGE_COMBINE;
				mDiamondPageRepos.Recenter(true, "Combine");
			}
		}

		private void OnDiamondPageReposStarted()
		{
            mCombineEffectObj.SetActive(false);

			// The centered child's name decides which checkbox is set and which operation page is
			// recorded.
			if (mDiamondPageRepos.centeredObject.name == "Mount")
			{
				mMountCheckbox.SetChecked = true;
				mSelectPage = PageType.PAGE_MOUNT;
			} 
			else if (mDiamondPageRepos.centeredObject.name == "Combine")
			{
				mCombineCheckbox.SetChecked = true;
				mSelectPage = PageType.PAGE_COMBINE;
			}
		}

		private void OnClickEquipPrePageBtn()
		{
			// Previous goes only from the pet page (1) back to the character page (0), switching
			// the group to match.
			if (mCurEquipPage < 1)
				return;

			mCurEquipPage--;
			mCurEquipBagType = ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT;
			RefreshEquipItem();
			int firstIndex = -1;
			// Searches 0..CHAR_WEAR_ITEM_MAX-1, the character range, which on page 0 is also the
			// page-relative index.
			for(int i = 0; i < (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i++)
			{
				if (null != mEquipItems[i])
				{
					firstIndex = i;
					break;
				}
			}

			if (-1 != firstIndex)
			{
				ItemObjectInfo item;
				item = mEquipItems[firstIndex];
				mCurEquipItem = item;
				mCurEquipIndex = firstIndex;
				ResetEquipItemUI(mCurEquipItem);
				return;
			}

			mCurEquipItem = null;
			mCurEquipIndex = -1;
			ResetEquipItemUI(null);
		}

		private void OnClickEquipNextPageBtn()
		{
			// Next goes only from page 0 to page 1, switching to the pet group.
			if (mCurEquipPage >= 1)
				return;

			mCurEquipPage++;
			mCurEquipBagType = ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT;
			RefreshEquipItem();
			int firstIndex = -1;
			// Searches the pet range and turns the found position into a page-relative index
			// before storing it.
			for(int i = (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX; i < mEquipItems.Count; i++)
			{
				if (null != mEquipItems[i])
				{
					firstIndex = i - (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX;
					break;
				}
			}

			if (-1 != firstIndex)
			{
				ItemObjectInfo item;
				item = mEquipItems[mCurEquipPage * (int)CHAR_WEAR_ITEM.CHAR_WEAR_ITEM_MAX + firstIndex];
				mCurEquipItem = item;
				mCurEquipIndex = firstIndex;
				ResetEquipItemUI(mCurEquipItem);
				return;
			}

			mCurEquipItem = null;
			mCurEquipIndex = -1;
			ResetEquipItemUI(null);
			return;
		}
		

		private void OnClickMountSrcBtn(UIButton btn)
		{
			int index = -1;
			// Param is the enchase slot 0..2 given to each button in InitUI.
			index = (int)btn.Param;

			if (index != -1)
			{
				if (null == mCurEquipItem)
					return;

				Enchase enchase = mCurEquipItem.enchase[index];
	
				// A locked slot offers to open a hole at GetCost(index); slots 2 and up first need
				// the slot before them opened.
				if (false == enchase.has_hole)
				{
					if(index >= 2 && false == mCurEquipItem.enchase[index-1].has_hole)
					{
						UINotifyMessageManager.GetInstance().ShowMessage("请先开启前一个镶嵌格");
						return;
					}

					string noticeText;
                    noticeText = "   消耗[ff9900]" + GetCost(index) + "[-]金币开启当前镶嵌格\n (优先使用绑定金币)";
					UIManager.GetInstance().ShowNoticeDlg(noticeText, OnOpenEquipSlot, null, index);
					return;
				}
				
				// An open slot with a gem offers a popup to unmount it; an open, empty slot does
				// nothing.
				int unmountIndex = -1;
				ItemTypeInfo info = null;
				switch (index)
				{
				case 0:
					if (null != mMountItemSrc1Info)
					{
						info = mMountItemSrc1Info;
						unmountIndex = 0;
					}
					break;
				case 1:
					if (null != mMountItemSrc2Info)
					{
						info = mMountItemSrc2Info;
						unmountIndex = 1;
					}
					break;
				case 2:
					if (null != mMountItemSrc3Info)
					{
						info = mMountItemSrc3Info;
						unmountIndex = 2;
					}
					break;
				}

				if (-1 != unmountIndex)
				{
					if (null == PropPopUpDlg)
					{
						PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
					}

					if (null != PropPopUpDlg)
					{
						PropPopUpDlg.Param.group = (int)ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM;
						PropPopUpDlg.Param.id = info.type_idx;
						PropPopUpDlg.Param.index = ItemManager.PROPIDX_INVALID;
						PropPopUpDlg.Param.callbackVar1 = unmountIndex;

						PropPopUpDlg.CallerPos = btn.transform.position;
						// The popup is placed from the button's collider size, or a fixed 10 by 10
						// box when the button has no collider.
						BoxCollider box = btn.GetComponent<BoxCollider>();
						if (box != null)
						{
							PropPopUpDlg.CallerSize = box.size;
						}
						else
						{
							PropPopUpDlg.CallerSize = new Vector3(10.0f, 10.0f, 0.0f);
						}
                        

						PropPopUpDlg.ShowCommon("卸 下", OnClickDiamondUnMountBtn);
					}
				}
	
			}				
		}

		private void OnClickMountEquipBtn(UIButton btn)
		{
			if (null == mCurEquipItem)
				return;

			if (null == PropPopUpDlg)
			{
				PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			}

			if (null != PropPopUpDlg)
			{
                // The popup shows the selected equipment, using its group, type and index.
                PropPopUpDlg.Param.group = (byte)mCurEquipBagType;
                PropPopUpDlg.Param.id = mCurEquipItem.type_idx;
                PropPopUpDlg.Param.index = mCurEquipItem.index;

				PropPopUpDlg.CallerPos = btn.transform.position;
				BoxCollider box = btn.GetComponent<BoxCollider>();
				if (box != null)
				{
					PropPopUpDlg.CallerSize = box.size;
				}
				else
				{
					PropPopUpDlg.CallerSize = new Vector3(10.0f, 10.0f, 0.0f);
				}


				PropPopUpDlg.ShowCommon();
			}

			return;
		}
		#endregion


		#region 合成界面


		private void UnLoadCombine()
		{
			// Clears the icons under both combine source buttons and the result, then the staged
			// data.
			if (null != mCombineSrcBtn1)
			{
				UITexture uiTex = mCombineSrcBtn1.GetComponentInChildren<UITexture>();
				if (null != uiTex)
				{
					uiTex.mainTexture = null;
				}
			}

			if (null != mCombineSrcBtn2)
			{
				UITexture uiTex = mCombineSrcBtn2.GetComponentInChildren<UITexture>();
				if (null != uiTex)
				{
					uiTex.mainTexture = null;
				}
			}

			if (null != mCombineResultItem)
			{
				mCombineResultItem.mainTexture = null;
			}

			if (null != mCombineResultDesc)
			{
                mCombineResultDesc.text = "";
			}

			mCombineItemSrc1Info = null;
			mCombineItemSrc2Info = null;
			mCombineResultItemInfo = null;

			// Re-reading the inventory brings back the gem units that staging removed from the
			// local list.
			mMaxPage = GetDiamondItems();
			RefreshDiamondItem(mMaxPage);
		}

		private void OnClickCombineSrcBtn(UIButton btn)
		{
			UITexture uiTex = btn.GetComponentInChildren<UITexture>();
			// Only an occupied source slot (one showing a texture) clears the staging.
			if (null == uiTex || null == uiTex.mainTexture)
				return;

			UnLoadCombine();
		}
		#endregion

		private void OnClickDiamoudShopBtn()
		{
			// The shop opens through the main map window; if it is not open, nothing happens.
			UIMainmapWindow mainWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
			if (null == mainWindow)
				return;

			//商店打开具体页签
			mainWindow.OpenShop("50004,50005", (byte)0,(byte)0);
		}

		//镶嵌技能的动效
		private void OnMountEffectFinished(UISpriteAnimation caller)
		{
			// Turns on the equipment effect, makes it hide itself when done, and restarts it.
			GameObject equipEffectObj = FindChild("EquipEffect");
			equipEffectObj.SetActive(true);
			UISpriteAnimation spriteAni = equipEffectObj.GetComponent<UISpriteAnimation>();
			spriteAni.mFinishHide = true;
			spriteAni.Reset();
		}

		private void OnCombEffect1Finished(UISpriteAnimation caller)
		{
			// Chains the combine effects: the end of effect 1 starts effect 3, which hides itself
			// when done.
			mCombEffect3Obj.SetActive(true);
			UISpriteAnimation spriteAni = mCombEffect3Obj.GetComponent<UISpriteAnimation>();
			spriteAni.mFinishHide = true;
			spriteAni.Reset();
		}


	}
}
