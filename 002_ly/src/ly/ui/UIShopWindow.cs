/*
 * Shows the wares of one or more shops, picked by a comma-separated id string, as pages in a
 * horizontally scrolling panel. InitUI finds the widgets by path and parses the ids. It loads the
 * ware list of each shop that ShopManager reports, then builds one shared pool of shop tabs,
 * pages, page icons and goods slots, sized for the largest shop. ResetVar rebuilds the visible
 * shop set only after SetParam changed the parameters or the actor's level or vip level changed;
 * OnChangeShop then refreshes the page icons, arrow buttons and description and fills the slots
 * through a per-shop callback. Buying goes through a popup to ShopManager.SendBuyWare, and limit
 * notifications refresh the remaining-count labels.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using zenvodor.app.shop;
using zenvodor.app.item;
using zenvodor.app.team;

namespace ly.ui
{
	public class UIShopWindow : UIBaseWindow
	{
		public const int ShopCount = 2;
		/// <summary>
		/// Slots per page; the page-count formula (n-1)/9+1 in InitGoods and UpdateShopStatus uses
		/// the literal 9, which has to stay equal to this value.
		/// </summary>
		public const int ItemCountPerPage = 9;
		/// <summary>
		/// Loaded with Resources.Load in InitGoodsItems and instantiated once per goods slot.
		/// </summary>
		public const string GoodsItemPrefabName = "UI/UIShopItem";
		public const string PageIconPrefabName = "UI/UIShopPageIconItem";

		/// <summary>
		/// Cached widgets of one goods slot; UpdateShopItems stores the ware id, shop id, shop type
		/// and ware code in udo.Param for the popup and the limit updates.
		/// </summary>
		public class GoodsItemElem
		{
			public Transform Root;
			public UILabel LabelName;
			public UILabel LabelCost;
			public UILabel LabelCount;
			public UITexture Tex;
			public UIMyDragObject udo;
			public UISprite sprite;
		}

		/// <summary>
		/// Used both for shop title tabs (udo.Param.id holds the shop id) and for page icons
		/// (udo.Param.index holds the page number).
		/// </summary>
		public class CheckItemElem
		{
			public Transform Root;
			public UICheckbox Checkbox;
			public UIMyDragObject udo;
			public UILabel Lable;
		}

		public class PageItemElem
		{
			public Transform Root;
			public UITable Table;
		}

		/// <summary>
		/// Per-shop view state: CurPage is zero-based, PageCount is at least 1, and isOver hides
		/// every slot of that shop while set.
		/// </summary>
		public class ShopStatus
		{
			public int CurPage;
			public int PageCount;
			public bool isOver;
			public DBShop.ShopData shop;

			public ShopStatus()
			{
				shop = new DBShop.ShopData();
			}
		}

		public UIImageButton ButtonClose;
		public UIImageButton ButtonRight;
		public UIImageButton ButtonLeft;

		public UICheckbox CheckboxHot;
		public UICheckbox CheckboxDiscount;

		public UIMyScrollPanel ScrollPanel;
		public UITable PageIconTable;
		public UITable ShopTitleTable;

		public UILabel LabelShopDes;
		public UILabel LabelExpire;

		public Transform PageIconRoot;

		public Transform ShopPagesRoot;
		public Transform ShopTitleRoot;

		public GameObject PageGameObject;
		public GameObject PageIconGameObject;
		public GameObject ShopTitleObject;

		public UIPanel PanelView;

		public UISprite SpriteTitle;

		/// <summary>
		/// ToTitle picks one of these sprite names; an out-of-range ToTitle falls back to index 0.
		/// </summary>
		private string[] TitleNames = new string[2]{"title_shop","shangdian"};

		private List<ushort> mShopIDs = new List<ushort>();
		public string UserString = "";
		/// <summary>
		/// Comma-separated shop ids; InitShopIDs drops entries that do not parse as ushort.
		/// </summary>
		private string Param = "50003";
		/// <summary>
		/// Index into mShopIDs choosing which shop opens first, not a page number.
		/// </summary>
		private byte ToPage;
		private byte ToTitle;
		/// <summary>
		/// Starts true so the first ResetVar builds the shop set even if SetParam is never called.
		/// </summary>
		private bool mbParamChange = true;
		/// <summary>
		/// Returns early when all four values are unchanged, so no rebuild happens. Otherwise it
		/// flags a rebuild for the next ResetVar. LabelExpire is written straight away, so InitUI
		/// must already have found that label.
		/// </summary>
		public void SetParam( string param , byte page , byte title , string userString )
		{
			if( param == Param && page == ToPage && ToTitle == title && userString == UserString)
			{
				return;
			}
			mbParamChange = true;
			Param = param;
			ToPage = (byte)page;
			ToTitle = (byte)title;
			UserString = userString;
			LabelExpire.text = UserString;
		}

		/// <summary>
		/// Largest ware count across all shops; it sizes the goods slot pool and, through
		/// mMaxPageCount, the page and icon pools.
		/// </summary>
		private int mMaxItemCount;
		private int mMaxPageCount;
		/// <summary>
		/// Width of the view's clip range; page a is placed at x = a * mPageWidth.
		/// </summary>
		private float mPageWidth;

		private GoodsItemElem[] mGoodsItems;
		private CheckItemElem[] mPageItems;
		private PageItemElem[] mPages;

		private ushort mCurShop;

		private bool mbActorLevelup = true;
		/// <summary>
		/// Last seen vip level, compared in OnActorInfoChange to detect a change.
		/// </summary>
		private int preVipLevel;

		/// <summary>
		/// Full, unfiltered ware list per shop id; level and vip filtering happens when counting
		/// pages and filling slots.
		/// </summary>
		private Dictionary<ushort, List<DBShopItem.ShopWare>> mMaps = new Dictionary<ushort, List<DBShopItem.ShopWare>>();
		private Dictionary<ushort, ShopStatus> mShopStatus = new Dictionary<ushort, ShopStatus>();
		private Dictionary<ushort, CheckItemElem> mShopItems = new Dictionary<ushort, CheckItemElem>();
		/// <summary>
		/// Each entry is UpdateShopItems; OnChangeShop invokes the one for the chosen shop.
		/// </summary>
		private Dictionary<ushort, deleUpdatShopCallback> mShopCallbacks = new Dictionary<ushort, deleUpdatShopCallback>();

		private UIPropPopUpDlg mPropPopUpDlg;

		private DBShop mDBShop;

		public UIShopWindow()
		{
			mPrefabName = "UIShopWindow";
			mDBShop = DBManager.GetInstance().GetDB<DBShop>();
		}

		/// <summary>
		/// Order matters here: the widgets must be found before InitGoods clones them. Param must
		/// yield at least one id, because mShopIDs[0] is read at the end.
		/// </summary>
		protected override void InitUI()
		{
			base.InitUI();

			mFadeInFlag = EFade.F_AlphaScrollUp;
			mFadeOutFlag = EFade.F_AlphaScrollDown;

			Transform tran;
			tran = mUIObject.transform.Find("Panel/ButtonClose");
			if (null != tran)
			{
				ButtonClose = tran.GetComponent<UIImageButton>();
			}

			tran = mUIObject.transform.Find("Panel/ButtonRight");
			if (null != tran)
			{
				ButtonRight = tran.GetComponent<UIImageButton>();
			}

			tran = mUIObject.transform.Find("Panel/ButtonLeft");
			if (null != tran)
			{
				ButtonLeft = tran.GetComponent<UIImageButton>();
			}

			tran = mUIObject.transform.Find("Panel/LabelShopDes");
			if (null != tran)
			{
				LabelShopDes = tran.GetComponent<UILabel>();
			}
			tran = mUIObject.transform.Find("Panel/LabelExpire");
			if (null != tran)
			{
				LabelExpire = tran.GetComponent<UILabel>();
			}
			tran = mUIObject.transform.Find("Panel/PanelView");
			if (null != tran)
			{
				PanelView = tran.GetComponent<UIPanel>();
			}
			tran = mUIObject.transform.Find("Panel/Title");
			if (null != tran)
			{
				SpriteTitle = tran.GetComponent<UISprite>();
			}

			tran = mUIObject.transform.Find("Panel/PanelView/PanelTable");
			if (null != tran)
			{
				ShopPagesRoot = tran;
				ScrollPanel = tran.GetComponent<UIMyScrollPanel>();
			}

			tran = mUIObject.transform.Find("Panel/PanelView/PanelTable/Page0");
			if (null != tran)
			{
				PageGameObject = tran.gameObject;
			}

			PageIconRoot = mUIObject.transform.Find("Panel/PanelPageIcons");
			if (null != PageIconRoot)
			{
				PageIconTable = PageIconRoot.GetComponent<UITable>();
			}

			tran = mUIObject.transform.Find("Panel/PanelPageIcons/Checkbox0");
			if (null != tran)
			{
				PageIconGameObject = tran.gameObject;
			}

			tran = mUIObject.transform.Find("Panel/PanelTitles/Checkbox");
			if (null != tran)
			{
				ShopTitleObject = tran.gameObject;
			}

			tran = mUIObject.transform.Find("Panel/PanelTitles");
			if (null != tran)
			{
				ShopTitleTable = tran.GetComponent<UITable>();
			}
			// Set even when the Find above returned null.
			ShopTitleRoot = tran;

			if (null != PanelView)
			{
				// The z component of an NGUI clip range is its width.
				mPageWidth = PanelView.clipRange.z;
			}
			InitShopIDs();
			InitGoods();

			mCurShop = mShopIDs[0];
			preVipLevel = DBActor.LocalActorInfo.vip_level;
		}

		protected override void UnInitUI()
		{

		}

		protected override void InitEvent()
		{
			if (null != ButtonClose)
			{
				ButtonClose.mOnClickBtn += OnClickCloseButton;
			}
			if (null != ButtonRight)
			{
				ButtonRight.mOnClickBtn += OnClickRightButton ;
			}
			if (null != ButtonLeft)
			{
				ButtonLeft.mOnClickBtn += OnClickLeftButton;
			}
			if (null != ScrollPanel)
			{
				ScrollPanel.OnPageChangeCallBack+=OnPageChange;
			}

			// Each subscription here has a matching removal in UnInitEvent.
			ShopManager.GetInstance().OnShopExpireCallback += OnShopExpire;
			ShopManager.GetInstance().OnNotifyShopLimitListCallback += OnNotifyShopLimitList;
			ShopManager.GetInstance().OnUpdateShopLimitCallback +=	OnUpdateShopLimit;

			TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback += OnRepTeamMemberListCallback;
			DBActor.GetInstance().OnLevelUpCallback += OnActorLevelup;
			DBActor.GetInstance().OnPlayerInfoModifyCallback += OnActorInfoChange;
		}

		protected override void UnInitEvent()
		{
			if (null != ButtonClose)
			{
				ButtonClose.mOnClickBtn -= OnClickCloseButton;
			}
			if (null != ButtonRight)
			{
				ButtonRight.mOnClickBtn -= OnClickRightButton ;
			}
			if (null != ButtonLeft)
			{
				ButtonLeft.mOnClickBtn -= OnClickLeftButton;
			}
			if (null != ScrollPanel)
			{
				ScrollPanel.OnPageChangeCallBack-=OnPageChange;
			}

			ShopManager.GetInstance().OnShopExpireCallback -= OnShopExpire;
			ShopManager.GetInstance().OnNotifyShopLimitListCallback -= OnNotifyShopLimitList;
			ShopManager.GetInstance().OnUpdateShopLimitCallback -=	OnUpdateShopLimit;

			TeamManager.GetInstance().OnNotifyTeamMemberInfoCallback -= OnRepTeamMemberListCallback;
			DBActor.GetInstance().OnLevelUpCallback -= OnActorLevelup;
			DBActor.GetInstance().OnPlayerInfoModifyCallback -= OnActorInfoChange;
		}

		/// <summary>
		/// Rebuilds only when flagged, so reopening the window with the same parameters and an
		/// unchanged actor keeps the current shop and page.
		/// </summary>
		protected override void ResetVar()
		{
			if(mbParamChange || mbActorLevelup) //是否需要重置商品
			{
				mbParamChange = false;
				mbActorLevelup = false;
				InitShopIDs();
				UpdateShopStatus();
				ShowShopTitles();
			}
		}

		/// <summary>
		/// Recounts pages per shop from the wares the actor qualifies for. C# integer division
		/// truncates toward zero, so 0 eligible wares gives (0-1)/9+1 = 1 page, 9 gives 1 and 10
		/// gives 2. CurPage is clamped only when it exceeds PageCount.
		/// </summary>
		protected void UpdateShopStatus()
		{
			foreach(ushort shopId in mShopIDs)
			{
				if(mMaps.ContainsKey(shopId))
				{
					int count = 0;
					foreach (DBShopItem.ShopWare ware in mMaps[shopId])
					{
						if (DBActor.LocalActorInfo.level >= ware.need_char_level 
							&& DBActor.LocalActorInfo.vip_level >= ware.need_vip_level)
						{
							count ++;
						}
					}
					mShopStatus[shopId].PageCount = (count-1)/9 + 1;
					if(mShopStatus[shopId].CurPage > mShopStatus[shopId].PageCount)
					{
						mShopStatus[shopId].CurPage = mShopStatus[shopId].PageCount;
					}
				}
			}
		}

		/// <summary>
		/// Shows only the tabs whose shop id is in mShopIDs and renames them in Param order before
		/// repositioning. It resets the first shop to page 0, opens the shop chosen by ToPage and
		/// sets the title sprite.
		/// </summary>
		protected void ShowShopTitles() //显示商店类型
		{
			foreach(CheckItemElem item in mShopItems.Values)
			{
				if(mShopIDs.Contains((ushort)item.udo.Param.id))
				{
					item.Root.gameObject.SetActive(true);
				}
				else
				{
					item.Root.gameObject.SetActive(false);
				}
			}

			ushort index = 0;
			foreach(ushort shopId in mShopIDs)
			{
				// Every id in Param must also be a shop from ShopManager.GetAllShopID, otherwise
				// this dictionary lookup throws.
				mShopItems[shopId].Root.gameObject.name = "shop" + index;
				index++;
			}
			ShopTitleTable.repositionNow = true;
			ShopTitleTable.Reposition();

			if(mShopStatus.ContainsKey(mShopIDs[0]))
			{
				mShopStatus[mShopIDs[0]].CurPage = 0;
			}

			// For example, with two ids and ToPage 5, the first shop is shown.
			if(ToPage >= mShopIDs.Count)
				ToPage = 0;
			OnChangeShop( mShopIDs[ToPage] );
			// mCurShop was just set by OnChangeShop, so this checks the tab of the shop being
			// shown.
			mShopItems[mCurShop].Checkbox.SetChecked = true;

			if(ToTitle >= TitleNames.Length)
				ToTitle = 0;
			SpriteTitle.spriteName = TitleNames[ToTitle];
		}

		/// <summary>
		/// Rebuilds mShopIDs from Param in order; for example, "12,abc,7" gives [12, 7].
		/// </summary>
		protected void InitShopIDs()
		{
			mShopIDs.Clear();
			string[] ids = Param.Split(',');
			ushort id;
			foreach(string idstr in ids)
			{
				if(ushort.TryParse(idstr, out id))
				{
					mShopIDs.Add(id);
				}
			}
		}

		/// <summary>
		/// Only flags the shop; its slots are hidden on the next UpdateShopItems. A later
		/// ChangeShopDescription recomputes the flag from the expiry time.
		/// </summary>
		protected void OnShopExpire(ushort id)
		{
			mShopStatus[id].isOver = true;
		}

		/// <summary>
		/// Runs once from InitUI, since mMaps.Add and mShopStatus.Add throw on a repeated id. For
		/// example, if the largest shop has 20 wares, mMaxPageCount = 19/9+1 = 3.
		/// </summary>
		protected void InitGoods()
		{
			List<ushort> shopIds = ShopManager.GetInstance().GetAllShopID();
			foreach(ushort id in shopIds)
			{
				List<DBShopItem.ShopWare> list = new List<DBShopItem.ShopWare>();
				ShopManager.GetInstance().GetWareTypeIdxByShopIdx(id ,list);
				mMaps.Add(id, list);

				ShopStatus status = new ShopStatus();
				mMaxItemCount = Mathf.Max(mMaxItemCount, mMaps[id].Count);
				status.PageCount = (mMaps[id].Count-1) / 9 + 1;
				status.shop = mDBShop.GetShopDataByID(id);
				mShopStatus.Add(id, status);
			}
			mMaxPageCount = (int)((mMaxItemCount-1)/ItemCountPerPage + 1);

			InitGoodsItems();
		}

		/// <summary>
		/// Clones the template tab, page and page icon from the scene and the goods prefab from
		/// Resources. The clones lose any UIPanel component, and the templates are hidden
		/// afterwards. Pools are sized by the largest shop and reused for every shop.
		/// </summary>
		protected void InitGoodsItems()
		{
			int index = 0;
			List<ushort> shopIds = ShopManager.GetInstance().GetAllShopID();
			foreach(ushort id in shopIds)
			{
				GameObject titleItem = UnityEngine.Object.Instantiate(ShopTitleObject) as GameObject;
				UIPanel panel = titleItem.GetComponent<UIPanel>();
				if (null != panel) UnityEngine.Object.Destroy (panel);
				titleItem.name = "Shop" + index;
				CheckItemElem cie = new CheckItemElem();
				cie.Root = titleItem.transform;
				cie.Root.parent = ShopTitleRoot;
				cie.Root.localPosition = ShopTitleRoot.localPosition;
				cie.Root.localScale = Vector3.one;
				cie.Checkbox = cie.Root.GetComponent<UICheckbox>();
				cie.udo = cie.Root.GetComponent<UIMyDragObject>();
				cie.Checkbox.onStateChange += OnShopCheckboxStateChange;
				cie.Lable = cie.Root.GetComponentInChildren<UILabel>();
				DBShop.ShopData data = mDBShop.GetShopDataByID(id);
				if(data != null)
				{
					cie.udo.Param.id = id;
					cie.udo.Param.group = (byte)data.shop_type;
					cie.Lable.text = data.name;
				}
				mShopItems.Add(id, cie);
				mShopCallbacks.Add(id, new deleUpdatShopCallback(UpdateShopItems));
				index++;
			}
			ShopTitleObject.SetActive(false);
			if(null != ShopTitleTable){
				ShopTitleTable.repositionNow = true;
				ShopTitleTable.Reposition();
			}
			mPages = new PageItemElem[mMaxPageCount];
			for (int a=0; a<mMaxPageCount; ++a)
			{
				GameObject page = UnityEngine.Object.Instantiate(PageGameObject) as GameObject;
				page.name = "Page" + a;
				page.transform.parent = ShopPagesRoot;
				page.transform.localScale = Vector3.one;
				// Pages sit side by side at whole multiples of the view width, which lets the
				// scroll panel step one page at a time.
				page.transform.localPosition = new Vector3(a * mPageWidth , page.transform.position.y , page.transform.position.z);
				PageItemElem pie = new PageItemElem();
				pie.Root = page.transform;
				pie.Table = page.GetComponent<UITable>();
				mPages[a] = pie;
			}
			PageGameObject.SetActive(false);

			mPageItems = new CheckItemElem[mMaxPageCount];
			for (int a=0; a<mMaxPageCount; ++a)
			{
				GameObject item = UnityEngine.Object.Instantiate(PageIconGameObject) as GameObject;
				UIPanel panel = item.GetComponent<UIPanel>();
				if (null != panel) UnityEngine.Object.Destroy (panel);
				item.name = "Checkbox" + a;
				CheckItemElem cie = new CheckItemElem();
				cie.Root = item.transform;
				cie.Root.parent = PageIconRoot;
				cie.Root.localScale = Vector3.one;
				cie.Root.localPosition = PageIconGameObject.transform.localPosition;
				cie.Checkbox = item.GetComponent<UICheckbox>();
				cie.udo = item.GetComponent<UIMyDragObject>();
				if (null != cie.udo) cie.udo.Param.index = (ushort)a;
				if(null != cie.Checkbox)
				{
					cie.Checkbox.SetChecked = false;
					cie.Checkbox.onStateChange += OnPageCheckboxStateChange;
				}
				mPageItems[a] = cie;
			}
			PageIconGameObject.SetActive(false);

			int pageIndex = 0;
			UnityEngine.Object goodsItemPrefab = Resources.Load(GoodsItemPrefabName);

			mGoodsItems = new GoodsItemElem[mMaxItemCount];
			for (int a=0; a<mMaxItemCount; ++a)
			{
				// Slot a goes on page a/9; for example, slot 10 lands on page 1.
				pageIndex = (int)(a/(float)ItemCountPerPage);
				// If the prefab fails to load, the slots in mGoodsItems stay null.
				if (null != goodsItemPrefab)
				{
					GameObject gobject = (GameObject)UnityEngine.Object.Instantiate(goodsItemPrefab);
					string name = "Item" + a;
					gobject.name = name;
					gobject.transform.parent = mPages[pageIndex].Root;
					gobject.transform.localScale = Vector3.one;
					Vector3 localPosition = Vector3.zero;
					localPosition.z = -1;
					gobject.transform.localPosition = localPosition;
					gobject.layer = LayerMask.NameToLayer("UI");
					UIPanel panel = gobject.GetComponent<UIPanel>();
					if (null != panel) UnityEngine.Object.Destroy (panel);
					GoodsItemElem goodsE = new GoodsItemElem();
					goodsE.Root = gobject.transform;
					goodsE.udo = gobject.GetComponent<UIMyDragObject>();
					Transform tran;
					tran = gobject.transform.Find("LabelName");
					if (null != tran)
					{
						goodsE.LabelName = tran.GetComponent<UILabel>();
					}
					tran = gobject.transform.Find("LabelCost");
					if (null != tran)
					{
						goodsE.LabelCost = tran.GetComponent<UILabel>();
					}
					tran = gobject.transform.Find("LabelCount");
					if(null != tran)
					{
						goodsE.LabelCount = tran.GetComponent<UILabel>();
					}
					tran = gobject.transform.Find("Texture");
					if (null != tran)
					{
						goodsE.Tex = tran.GetComponent<UITexture>();
					}
					tran = gobject.transform.Find("SpriteGold");
					if( null != tran)
					{
						goodsE.sprite = tran.GetComponent<UISprite>();
					}
					goodsE.udo.Param.index = (ushort)a;
					goodsE.udo.OnClickCallBack+=OnClickItem;
					goodsE.udo.Target = ShopPagesRoot;
					mGoodsItems[a] = goodsE;
				}
				// Repositions at a = 0, 8, 16 and so on; the call after the loop lays out the last
				// page used.
				if((a % 8) == 0) //一行显示8
				{
					mPages[pageIndex].Table.repositionNow = true;
					mPages[pageIndex].Table.Reposition();
				}
			}
			mPages[pageIndex].Table.repositionNow = true;
			mPages[pageIndex].Table.Reposition();
		}

		/// <summary>
		/// Shows the first PageCount page icons and hides the rest, then checks the icon of
		/// CurPage. It tells the scroll panel the page count, scrolls to CurPage, and re-centres
		/// the icon row.
		/// </summary>
		protected void ChangePageStatus(ushort id)
		{
			ShopStatus status = mShopStatus[id];
			for (int a = 0; a < mMaxPageCount; a++)
			{
				if (a < status.PageCount)
				{
					mPageItems[a].Root.gameObject.SetActive(true);
				}
				else
				{
					mPageItems[a].Root.gameObject.SetActive(false);
				}
			}
			mPageItems[status.CurPage].Checkbox.SetChecked = true;

			ScrollPanel.PageNum = status.PageCount;
			ScrollPanel.ScrollToPage((ushort)status.CurPage);
			PageIconTable.repositionNow = true;
			PageIconTable.Reposition();

			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(PageIconRoot);

			// Shifts the row left by half its width; for example, icons 120 units wide put the
			// root at x = -60.
			PageIconRoot.localPosition = new Vector3( -b.size.x / 2, PageIconRoot.localPosition.y, PageIconRoot.localPosition.z);
		}

		/// <summary>
		/// The right arrow is off on the last page (CurPage &gt;= PageCount-1) and the left arrow
		/// is off on page 0; with one page both are off. Both isEnabled and the component's enabled
		/// flag are set together.
		/// </summary>
		protected void ChangePageButton()
		{
			if (mShopStatus[mCurShop].CurPage >= (mShopStatus[mCurShop].PageCount - 1))
			{
				ButtonRight.isEnabled = false;
				ButtonRight.enabled = false;
			}
			else
			{
				ButtonRight.isEnabled = true;
				ButtonRight.enabled = true;
			}

			if (mShopStatus[mCurShop].CurPage == 0)
			{
				ButtonLeft.isEnabled = false;
				ButtonLeft.enabled = false;
			}
			else
			{
				ButtonLeft.isEnabled = true;
				ButtonLeft.enabled = true;
			}
		}

		/// <summary>
		/// Limited shops compare the parsed expire_time string with local DateTime.Now. An expired
		/// shop shows a red expired message and sets isOver; otherwise the label shows the expiry
		/// time and isOver is cleared. Shops that are not limited show their description.
		/// </summary>
		protected void ChangeShopDescription()
		{
			if(mDBShop != null){
				DBShop.ShopData data = mDBShop.GetShopDataByID(mCurShop);
				if(data!=null)
				if(data.isLimit)
				{
					DateTime now = DateTime.Now;
					DateTime expire = DateTime.Parse(data.expire_time);

					if(now.CompareTo(expire) >= 0)
					{
						LabelShopDes.text = "[ff0000]商店已过期[-]";
						mShopStatus[mCurShop].isOver = true;
					}
					else 
					{
						LabelShopDes.text = "到期时间:" + data.expire_time;
						mShopStatus[mCurShop].isOver = false;		
					}
				}
				else
				{
					LabelShopDes.text = data.description;
				}
			}
		}

		/// <summary>
		/// mCurShop is set first because the helpers read it. The description runs before the
		/// callback, so isOver is current when UpdateShopItems decides whether to hide all slots.
		/// </summary>
		protected void OnChangeShop(ushort id)
		{
			mCurShop = id;
			ChangePageStatus(id);
			ChangePageButton();
			ChangeShopDescription();
			if(mShopCallbacks.ContainsKey(id))
			{
				if(mShopCallbacks[id] != null)
					mShopCallbacks[id]();
			}
		}

		/// <summary>
		/// Hides slots from startIndex up to the end of the pool; startIndex 0 hides all of them.
		/// </summary>
		protected void HideTheRestItems(int startIndex)
		{
			for (int a = startIndex; a < mMaxItemCount; a++)
			{
				mGoodsItems[a].Root.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Fills slots in list order with the wares the actor qualifies for, skipping the others so
		/// the shown slots stay contiguous. The remaining slots are then hidden. In udo.Param,
		/// index is overwritten with the shop id, and callbackVar1 holds the ware code that OnBuy
		/// and OnUpdateShopLimit match on.
		/// </summary>
		protected void UpdateShopItems()
		{
			if(mShopStatus[mCurShop].isOver)
			{
				HideTheRestItems(0);
				return;
			}
			int index = 0;
			foreach(DBShopItem.ShopWare ware in mMaps[mCurShop])
			{
				if ( ware.need_char_level <= DBActor.LocalActorInfo.level 
					&& ware.need_vip_level <= DBActor.LocalActorInfo.vip_level)
				{
					mGoodsItems[index].Root.gameObject.SetActive(true);
					ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(ware.ware_type_idx);
					mGoodsItems[index].udo.Param.id = ware.ware_type_idx;
					mGoodsItems[index].udo.Param.index = mCurShop;
					mGoodsItems[index].udo.Param.group = (byte)mShopStatus[mCurShop].shop.shop_type;
					mGoodsItems[index].udo.Param.callbackVar1 = (int)ware.shop_ware_code;
					mGoodsItems[index].LabelCost.text = ly.Maths.Util.MakeItTenThousand((int)ware.price);
					mGoodsItems[index].sprite.spriteName = ItemManager.GetPayTypeSpriteName((byte)ware.pay_type);
					if(info!=null)
					{
						mGoodsItems[index].LabelName.text = string.Format( "{0}{1}[-]" , ItemManager.GetInstance().GetItemNameColorByQuality(info.quality) , info.name);
						ItemManager.GetInstance().GetItemIcon( mGoodsItems[index].Tex , info.icon );
					}
					UpdateShopItemLimit(ware.shop_ware_code , mGoodsItems[index].LabelCount);
					index ++;
				}
			}	
			HideTheRestItems (index);

			foreach(PageItemElem ele in mPages)
			{
				ele.Table.repositionNow = true;
				ele.Table.Reposition();
			}
		}
		/// <summary>
		/// Besides hiding, shops whose param is "1" also trigger the main map window's team button.
		/// </summary>
		protected void OnClickCloseButton()
		{
			Hide();
			if( ("1").Equals( mShopStatus[mCurShop].shop.param ) )
			{
				UIMainmapWindow window = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
				if( window != null )
					window.OnClickTeamBtn();
			}
		}
		protected void OnClickRightButton()
		{
			ScrollPanel.NextPage();
		}
		protected void OnClickLeftButton()
		{
			ScrollPanel.PreviousPage();
		}
		/// <summary>
		/// A click that ends a drag is ignored. The popup is fetched on first use, and its caller
		/// size is scaled by the window's local scale. Group and index are copied and then zeroed
		/// on the popup's Param. An expired shop gets the popup without buy buttons.
		/// </summary>
		protected void OnClickItem(UIMyDragObject caller)
		{
			if(caller.HasDraged) return;

			if (null == mPropPopUpDlg) mPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			mPropPopUpDlg.CallerPos = caller.transform.position;
			mPropPopUpDlg.CallerSize = caller.Size;
			mPropPopUpDlg.CallerSize.x *= mUIObject.transform.localScale.x;
			mPropPopUpDlg.CallerSize.y *= mUIObject.transform.localScale.y;
			mPropPopUpDlg.Param.callbackVar1 = caller.Param.callbackVar1;
			mPropPopUpDlg.Param.group = caller.Param.group;
			mPropPopUpDlg.Param.id = caller.Param.id;
			mPropPopUpDlg.Param.index = caller.Param.index;
			mPropPopUpDlg.Param.locked = caller.Param.locked;
			mPropPopUpDlg.baseParam = caller.Param;
			mPropPopUpDlg.Param.group = 0;
			mPropPopUpDlg.Param.index = 0;
			if(mShopStatus[mCurShop].isOver)
			{
				mPropPopUpDlg.ShowCommon();
			}
			else
			{
				mPropPopUpDlg.ShowCommon("购 买", "批量购买" ,OnBuy , OnClickBuyBatch );
			}
		}

		/// <summary>
		/// Expects an ItemParam whose callbackVar1 is the ware code and buys one; any other
		/// parameter type is ignored.
		/// </summary>
		protected void OnBuy(object param)
		{
			ItemParam ip = param as ItemParam;
			if(null != ip)
			{
				ShopManager.GetInstance().SendBuyWare( (uint)ip.callbackVar1 , 1);
			}
		}

		/// <summary>
		/// Opens an input dialog that passes the same parameter on to OnBuyBatch.
		/// </summary>
		protected void OnClickBuyBatch(object param)
		{
			UIManager.GetInstance().ShowInputDlg( "输入购买数量:" , "购买" , OnBuyBatch , param );
		}

		/// <summary>
		/// Input that does not parse to a positive integer, such as empty text, "abc", "0" or "-3",
		/// leaves count at 0. It shows a message and keeps the dialog open; otherwise the buy
		/// request is sent and the dialog closes.
		/// </summary>
		protected void OnBuyBatch(UIBaseWindow caller , object param , string text)
		{
			uint count = 0;
			uint.TryParse( text ,out count );
			if(count == 0) 
			{
				UINotifyMessageManager.GetInstance().ShowMessage(55);
				return;
			}
			ItemParam ip = param as ItemParam;
			if(null != ip)
			{
				ShopManager.GetInstance().SendBuyWare( (uint)ip.callbackVar1 , count);
			}
			caller.Hide();
		}


		/// <summary>
		/// Called by the scroll panel after a page change; it stores the page for the current shop
		/// and syncs the page icon and arrows.
		/// </summary>
		protected void OnPageChange(ushort page)
		{
			mPageItems[page].Checkbox.SetChecked = true;
			mShopStatus[mCurShop].CurPage = page;
			mPageItems[page].Checkbox.SetChecked = true;
			ChangePageButton();
		}
		/// <summary>
		/// Checkbox changes fire for unchecking too, so only a newly checked state is handled. A
		/// tab with id 0 is skipped; it keeps 0 when its shop data was null at creation.
		/// </summary>
		protected void OnShopCheckboxStateChange(bool state)
		{
			if(!state) return;
			foreach(CheckItemElem ele in mShopItems.Values)
			{
				if (null != ele)
				{
					if ((ele.Checkbox.isChecked) && (ele.udo.Param.id != 0))
					{
						OnChangeShop((ushort)ele.udo.Param.id);
					}
				}
			}
		}

		/// <summary>
		/// Scrolls to the page stored in the checked icon's udo.Param.index at creation.
		/// </summary>
		protected void OnPageCheckboxStateChange(bool state)
		{
			foreach(CheckItemElem ele in mPageItems)
			{
				if(ele.Checkbox.isChecked)
				{
					ScrollPanel.ScrollToPage(ele.udo.Param.index);
				}
			}
		}
		/// <summary>
		/// Only flags the change; slots are refiltered on the next ResetVar.
		/// </summary>
		protected void OnActorLevelup()
		{
			mbActorLevelup = true;
		}
		/// <summary>
		/// Flags a rebuild only when the vip level differs from the last seen one, since wares are
		/// also filtered by vip level.
		/// </summary>
		protected void OnActorInfoChange()
		{
			if(DBActor.LocalActorInfo.vip_level != preVipLevel)
			{
				mbActorLevelup = true;
			}
			preVipLevel = DBActor.LocalActorInfo.vip_level;
		}

		/// <summary>
		/// Refreshes the label of every ware code in the limit list.
		/// </summary>
		protected void OnNotifyShopLimitList()
		{
			Dictionary<uint , LimitItemInfo> limitList = ShopManager.GetInstance().GetLimitList();
			foreach(uint code in limitList.Keys)
			{
				OnUpdateShopLimit(code);
			}
		}

		/// <summary>
		/// Matches slots by the ware code in callbackVar1, so hidden slots holding an old code can
		/// be updated too.
		/// </summary>
		protected void OnUpdateShopLimit( uint ware_code )
		{
			foreach(GoodsItemElem iem in mGoodsItems)
			{
				if(iem.udo.Param.callbackVar1 == ware_code)
				{
					UpdateShopItemLimit(ware_code , iem.LabelCount);
				}
			}
		}

		/// <summary>
		/// Remaining count = limit - bought, with bought 0 when there is no limit record; for
		/// example, a limit of 5 with 2 bought shows 3. A limit of 0 hides the label.
		/// </summary>
		protected void UpdateShopItemLimit( uint ware_code  , UILabel label)
		{
			DBShopItem.ShopWare ware = ShopManager.GetInstance().GetShowWare(ware_code);
			LimitItemInfo limit = ShopManager.GetInstance().GetLimitInfo(ware_code);
			ushort buyCount = 0;
			if( limit != null)
			{
				buyCount = limit.buy_amount;
			}
			int leftCount =ware.limit_buy_count - buyCount;

			if(ware.limit_buy_count == 0)
			{
				label.gameObject.SetActive(false);
			}
			else
			{
				label.gameObject.SetActive(true);
			}
			label.text = string.Format("剩余[c8c800]{0}[-]个" , leftCount);
		}

		/// <summary>
		/// For shops whose param is "1", the expire label is reused to show the player's honor
		/// points once the team member info arrives.
		/// </summary>
		protected void OnRepTeamMemberListCallback( uint id )
		{
			if(("1").Equals( mShopStatus[mCurShop].shop.param ))
			{
				TeamMemberInfoForClient teammember = TeamManager.GetInstance().GetMyMemberInfo();
				if( teammember != null )
				{
					LabelExpire.text = string.Format( "我的荣誉: {0}" , teammember.honor_point);
				}
			}
		}
		/// <summary>
		/// Signature of the per-shop refresh callbacks kept in mShopCallbacks.
		/// </summary>
		public delegate void deleUpdatShopCallback();
	}

}
