/*
 * A popup window that shows pet entries as rows in a paged, scrolling grid, in one of two modes: a
 * fixed choice of three starter pets, or the player's owned pet skins. ResetUI picks the mode. If
 * the player has a pet, it asks PetManager for the skin list, and InitPetSkinList runs whenever
 * PetManager raises its avatar-list-change event. If not, InitPetChoose fills rows from template
 * ids 1001 to 1003. Rows are cloned from a hidden template and kept in a list that only grows.
 * Surplus rows are hidden, not destroyed. A row's button sends its avatar index to PetManager and
 * closes the window.
 */
using System;
using System.Collections.Generic;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using ly;

namespace ly.ui
{
	public class UIPetShowWindow : UIBaseWindow
	{
		/// <summary>
		/// Wraps the widgets of one cloned row. InitPetShowItem must run first, because every other
		/// method dereferences the fields it fills.
		/// </summary>
		private class PetShowItem
		{
			public UnityEngine.Transform mkRoot;
			public int miIndex;
			public UITexture mkPhoto;
			public UILabel mkName;
			public UIButton mkButton;
			public UILabel mkBTNLabel;
			public UnityEngine.GameObject mkSelectInfoPanel;
			public UILabel mkDescription;
			public UnityEngine.GameObject mkSkinInfoPanel;
			
			/// <summary>
			/// Photo, name and description are looked up with null checks. The button label,
			/// SelectInfoPanel and SkinInfoPanel are not checked, so the row prefab must contain
			/// them or this throws.
			/// </summary>
			public void			InitPetShowItem(int iIndex, UnityEngine.Transform kRoot)
			{
				miIndex = iIndex;
				
				kRoot.name = "PetInfo_" + miIndex;
				mkRoot = kRoot;
				
				UnityEngine.Transform kPhotoTrans = kRoot.Find("PetPhoto");
				if ( kPhotoTrans != null )
				{
					mkPhoto = kPhotoTrans.GetComponent<UITexture>();
				}
				UnityEngine.Transform kNameTrans = kRoot.Find("Name");
				if ( kNameTrans != null )
				{
					mkName = kNameTrans.GetComponent<UILabel>();
				}
				UnityEngine.Transform kButtonTrans = kRoot.Find("CommonButton");
				if ( kButtonTrans != null )
				{
					mkButton = kButtonTrans.GetComponent<UIButton>();
				}
				
				mkBTNLabel = mkButton.transform.Find("Label").GetComponent<UILabel>();
				
				mkSelectInfoPanel = kRoot.Find("SelectInfoPanel").gameObject;
				
				UnityEngine.Transform kTemp = mkSelectInfoPanel.transform.Find("Descripion");
				if ( kTemp != null )
				{
					mkDescription = kTemp.GetComponent<UILabel>();
				}
								
				mkSkinInfoPanel = kRoot.Find("SkinInfoPanel").gameObject;

			}

			public void ClearPhoto()
			{
				if ( null != mkPhoto )
				{
					mkPhoto.mainTexture = null;
				}
			}

			/// <summary>
			/// The two panels are exclusive: true shows the description panel for choosing, false
			/// shows the skin panel with expiry and attributes.
			/// </summary>
			public void Switch2SelectPanel( bool bShow )
			{
				mkSelectInfoPanel.SetActive( bShow );
				mkSkinInfoPanel.SetActive( !bShow );
			}
			
			public void			InitPetItemContent( DBPetTemplate.PetInfo kInfo )
			{
				ItemManager.GetInstance().GetItemIcon( mkPhoto, kInfo.photo );
				mkName.text = kInfo.name;
				mkDescription.text = kInfo.description;
			}

			/// <summary>
			/// The expiry label reads 0 as permanent, more than 86400 seconds as days, and between
			/// 3600 and 86400 as hours. Anything else, including exactly 3600 or 86400, gets the
			/// under-one-hour text. For example, 7200 takes the hours branch.
			/// </summary>
			public void InitPetSkinContent( uint avatar_idx, uint expire_time )
			{
				UnityEngine.Transform kExpireTrans = mkSkinInfoPanel.transform.FindChild("LabelExpireTime");
				if ( kExpireTrans == null )
				{
					return;
				}
				UILabel kLable = kExpireTrans.GetComponent<UILabel>();
				if( kLable )
				{
					if (expire_time== 0)
					{
						kLable.text = "永久";
						//解析这个时间，如果是0就是永久
					}
					else if (expire_time>3600*24)
					{
						uint iDay, iHour;
						ly.Maths.Util.SecondToDay (expire_time, out iDay, out iHour);
						kLable.text = string.Format("{0}日", iDay);
					}
					else if (expire_time<3600*24 && expire_time>3600)
					{
						uint iHour, iMinute;
						ly.Maths.Util.SecondToHour( expire_time, out iHour, out iMinute );
						kLable.text = string.Format("{0}小时", iHour);

					}
					else
					{
						kLable.text = string.Format("小于1小时");
					}
				}

				// Each static attribute i of the skin's template fills the child "Attribute_i"
				// with name, "+", value and type suffix. It is hidden when its aura name is empty,
				// and the loop stops at the first missing child.
				UnityEngine.Transform kAttrBoardTrans = mkSkinInfoPanel.transform.FindChild("StaticAttributes");
				if ( kAttrBoardTrans == null )
				{
					return;
				}

				DBPetTemplate kPetTemp = ly.DBManager.GetInstance().GetDB<DBPetTemplate>();
				DBPetTemplate.PetInfo kPetInfo = kPetTemp.GetPetInfo(avatar_idx);
				for( int i = 0; i < kPetInfo.static_attribute.Length; ++i )
				{
					UnityEngine.Transform kAttrTrans = kAttrBoardTrans.FindChild("Attribute_" + i);
					if ( kAttrTrans == null )
					{
						return;
					}

					zenvodor.app.item.ItemModBonus kAttribute = kPetInfo.static_attribute[i];
					string strAttrName = ItemManager.GetAuraName(kAttribute.item_mod_idx);
					if ( !strAttrName.Equals("") )
					{
						kAttrTrans.gameObject.SetActive(true);
						kLable = kAttrTrans.GetComponent<UILabel>();
						if ( kLable != null )
						{
							kLable.text = strAttrName + "+" + kAttribute.value + ItemManager.GetAuraTypeName(kAttribute.value_type);
						}
					}
					else
					{
						kAttrTrans.gameObject.SetActive(false);
					}
				}
			}

			/// <summary>
			/// The avatar index travels as the button's boxed Param, and OnClickChoose casts it
			/// back to uint.
			/// </summary>
			public void			InitPetButtonToChoose( UIButton.OnClickBtnEx kCallback, object kParam )
			{
				mkButton.mOnClickBtnEx = kCallback;
				mkButton.Param = kParam;
				mkBTNLabel.text = "选择";
			}

			/// <summary>
			/// The equipped skin gets a disabled button with the disabled sprite; every other skin
			/// gets an active replace button.
			/// </summary>
			public void			InitPetButtonToReplace( UIButton.OnClickBtnEx kCallback, object kParam, bool equipped )
			{
				mkButton.mOnClickBtnEx = kCallback;
				mkButton.Param = kParam;
				mkBTNLabel.text = equipped ? "已装备" : "替换";
				mkButton.isEnabled = !equipped;
				UnityEngine.Transform bgSpriteTrans = mkButton.transform.FindChild( "Background" );
				if( bgSpriteTrans )
				{
					UISprite spr = bgSpriteTrans.GetComponent<UISprite>();
					if( spr )
					{
						spr.spriteName = equipped ? "com_btn_disable" : "com_btn_normal";
					}
				}
			}

		}

		private enum PetShowType
		{
			PST_None,
			PST_Choose,
			PST_SkinList
		}

		/// <summary>
		/// Rows per page. It also sets the number of starter pets listed by InitPetChoose.
		/// </summary>
		private const int	PetCountInPage = 3;
		private const int	StarCount = 5;
		
		private UnityEngine.Transform mkRoot;
		
		private UnityEngine.Collider mkDragObj;
		private UIMyScrollPanel mkDragPanel;
		private UIGrid mkPageGrid;
		
		private UnityEngine.GameObject mkPetItemTemplate;
		
		private DBPetTemplate mkDBPetTemplate;
		
		private UIButton mkBTNClose;
		
		private UIImageButton mkLeftButton;
		private UIImageButton mkRightButton;
		
		/// <summary>
		/// Row i sits at grid position i and shows avatar i of the current list. Entries are added
		/// but never removed.
		/// </summary>
		private List<PetShowItem> mkPetShowInfoList;
		
		/// <summary>
		/// Set only once InitUI has found the "Panel" root; until then ResetUI does nothing.
		/// </summary>
		private bool mbIsInited;
		
		public UIPetShowWindow()
		{
			mkPetShowInfoList = new List<PetShowItem>();
		}


		/// <summary>
		/// It returns early without a UI object or a "Panel" child. Later lookups are each
		/// null-checked, but InitEvent and the page methods use those fields without checks.
		/// </summary>
		protected override void InitUI()
		{
			base.InitUI();
			mFadeInFlag = EFade.F_Alpha;
			mFadeOutFlag = EFade.F_Alpha;
			if (null == mUIObject)
			{
				return;
			}
			mkRoot = mUIObject.transform.Find("Panel");
			
			if ( mkRoot == null )
			{
				return;
			}

			mkDBPetTemplate = ly.DBManager.GetInstance().GetDB<DBPetTemplate>();
			
			UnityEngine.Transform kTemp = mkRoot.transform.Find("ButtonClose");
			if ( kTemp != null )
			{
				mkBTNClose = kTemp.GetComponent<UIButton>();
			}
			
			kTemp = mkRoot.Find("PanelProp/Background");
			if ( kTemp != null )
			{
				// EnableDragPanel toggles this collider to allow or block swiping between pages.
				mkDragObj = kTemp.gameObject.collider;
			}
			
			kTemp  = mkRoot.Find("PanelProp/TableProp");
			if ( kTemp != null )
			{
				mkDragPanel = kTemp.GetComponent<UIMyScrollPanel>();
			}
			kTemp = mkRoot.Find("PanelProp/TableProp/PageGrid");
			if ( kTemp != null )
			{
				mkPageGrid = kTemp.GetComponent<UIGrid>();
			}
			
			if ( mkDragPanel != null )
			{
				kTemp = mkDragPanel.transform.Find("PageGrid/PetInfoPadTemp");
				if ( kTemp != null )
				{
					mkPetItemTemplate = kTemp.gameObject;
					// The template stays inactive so the grid does not lay it out as a row.
					// CreateNewItem activates each clone.
					mkPetItemTemplate.SetActive(false);
				}
			}
			
			kTemp = mkRoot.Find("IButtonTrunLeft");
			if ( kTemp != null )
			{
				mkLeftButton = kTemp.GetComponent<UIImageButton>();
			}
			kTemp = mkRoot.Find("IButtonTrunRight");
			if ( kTemp != null )
			{
				mkRightButton = kTemp.GetComponent<UIImageButton>();
			}
			
			mbIsInited = true;
		}
		protected override void InitEvent()
		{
			mkBTNClose.mOnClickBtn += OnClickClose;
			mkLeftButton.mOnClickBtn += OnClickLeftButton;
			mkRightButton.mOnClickBtn += OnClickRightButton;
			mkDragPanel.OnPageChangeCallBack += OnPageChanged;
			
			// InitPetSkinList rebuilds the rows on every raise of this event. The handler is
			// removed again in UnInitEvent.
			PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetAvatarsListChange, new EventCtrl.EventProcessFunc(HandlePetAvatarsListChange));
		}

		protected override void UnInitUI()
		{
			base.UnInitUI();
		}
		
		public void HandlePetAvatarsListChange(CEventBaseArgs args)
		{
			InitPetSkinList();
		}

		protected override void UnInitEvent()
		{
			base.UnInitEvent();
			mkBTNClose.mOnClickBtn -= OnClickClose;
			mkLeftButton.mOnClickBtn -= OnClickLeftButton;
			mkRightButton.mOnClickBtn -= OnClickRightButton;
			mkDragPanel.OnPageChangeCallBack -= OnPageChanged;
			
			PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetAvatarsListChange, HandlePetAvatarsListChange);
		}
		

		public void InitPetChoose()
		{
			
			// PetCountInPage - 2 gives a single page, so arrows and dragging are switched off.
			SetPageCount(PetCountInPage - 2);
			ShowLeftRight(false);
			EnableDragPanel(false);
			
			// This creates only the rows still missing, so repeated calls reuse earlier rows.
			for ( int i = mkPetShowInfoList.Count; i < PetCountInPage; i++ )
			{
				mkPetShowInfoList.Add(CreateNewItem(i));
			}
			
			mkPageGrid.Reposition();
			
			PetShowItem kItem = null;
			DBPetTemplate.PetInfo kInfo = null;
			for ( int i = 0; i < PetCountInPage; i++ )
			{
				kItem = mkPetShowInfoList[i];
				
				// The starter templates have consecutive ids: rows 0, 1 and 2 get 1001, 1002 and
				// 1003.
				kInfo = mkDBPetTemplate.GetPetInfo((uint)(1001 + i));
				
				kItem.InitPetItemContent(kInfo);
				kItem.InitPetButtonToChoose(OnClickChoose, kInfo.avatar_idx);
				kItem.Switch2SelectPanel( true );
			}
		}
		
		public void InitPetSkinList()
		{
			PetManager kPetManager = PetManager.GetInstance();
			NotifyPetAvatarsList kPetAvatarsList = kPetManager.PetAvatarsList;
			// An empty list shows the notice but still runs the rest, leaving every row hidden and
			// zero pages.
			int count = kPetAvatarsList.count;
			
			// 如果没有皮肤，就提醒
			if( count == 0 )
			{
				UINotifyMessageManager.GetInstance().ShowMessage("您的背包中没有宠物皮肤，请到商店购买！");
			}
			
			// 皮肤数 > 3 则允许左右滑
			if( kPetAvatarsList.count > PetCountInPage )
			{
				ShowLeftRight(true);
				EnableDragPanel(true);
			}
			
			int i;
			int j;
			
			for ( i = mkPetShowInfoList.Count; i < count; i++ )
			{
				mkPetShowInfoList.Add(CreateNewItem(i));
			}
			
			mkPageGrid.Reposition();
			
			// The float division rounds partial pages up: 7 skins give ceil(2.33) = 3 pages, and 6
			// give exactly 2.
			int iCount = UnityEngine.Mathf.CeilToInt((float)count / (float)PetCountInPage);
			SetPageCount(iCount);
			
			// Photos are cleared on every row first, so rows hidden below keep no stale texture
			// from an earlier list.
			for ( j = 0; j < mkPetShowInfoList.Count; j++ )
			{
				mkPetShowInfoList[j].ClearPhoto();
			}
			
			UnityEngine.GameObject kGameObject = null;
			for ( i = 0; i < mkPetShowInfoList.Count; i++ )
			{
				kGameObject = mkPetShowInfoList[i].mkRoot.gameObject;
				if ( kGameObject == null )
				{
					continue;
				}
				
				if ( i < count )
				{
					kGameObject.SetActive(true);
					DBPetTemplate.PetInfo kCSInfoTemp = mkDBPetTemplate.GetPetInfo(kPetAvatarsList.avatars[i].avatar_idx);
					mkPetShowInfoList[i].InitPetItemContent(kCSInfoTemp);

					mkPetShowInfoList[i].InitPetSkinContent(kPetAvatarsList.avatars[i].avatar_idx, kPetAvatarsList.avatars[i].expire_time);

					// The skin is equipped when it matches the current pet's avatar index.
					bool equipped = (PetManager.GetInstance().PetInfo.avatar_idx == kPetAvatarsList.avatars[i].avatar_idx);
					mkPetShowInfoList[i].InitPetButtonToReplace(OnClickChoose, kPetAvatarsList.avatars[i].avatar_idx, equipped);
					mkPetShowInfoList[i].Switch2SelectPanel( false );
				}
				else
				{
					kGameObject.SetActive(false);
				}
			}
			
			// Refreshes arrow states for the page the panel is on now, since the page count may
			// have changed.
			OnPageChanged( mkDragPanel.Page );
		}

		/// <summary>
		/// The clone is parented beside the template, with unit scale and zero local position. The
		/// caller's Reposition on the page grid then places it.
		/// </summary>
		private PetShowItem		CreateNewItem(int i)
		{
			UnityEngine.GameObject kGameObject = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(mkPetItemTemplate);
			kGameObject.SetActive(true);
			kGameObject.name = "PetInfo_" + i;
			kGameObject.transform.parent = mkPetItemTemplate.transform.parent;
			kGameObject.transform.localScale = UnityEngine.Vector3.one;
			kGameObject.transform.localPosition = UnityEngine.Vector3.zero;
			
			PetShowItem kItem = new PetShowItem();
			kItem.InitPetShowItem(i,kGameObject.transform);
			return kItem;
		}

		private void ShowLeftRight(bool bShow)
		{
			mkLeftButton.gameObject.SetActive(bShow);
			mkRightButton.gameObject.SetActive(bShow);
		}
		
		private void EnableRight(bool bEnable)
		{
			mkRightButton.enabled = bEnable;
			mkRightButton.isEnabled = bEnable;
		}
		
		private void EnableLeft(bool bEnable)
		{
			mkLeftButton.enabled = bEnable;
			mkLeftButton.isEnabled = bEnable;
		}
		
		private void EnableDragPanel(bool bEnable)
		{
			mkDragObj.enabled = bEnable;
		}
		
		private void SetPageCount(int iCount)
		{
			mkDragPanel.PageNum = iCount;
		}
		
		/// <summary>
		/// Fills a row from a template entry the same way PetShowItem.InitPetItemContent does, but
		/// from outside the row.
		/// </summary>
		private void InitPetItemContent( PetShowItem kItem, DBPetTemplate.PetInfo kInfo )
		{
			ItemManager.GetInstance().GetItemIcon( kItem.mkPhoto, kInfo.photo );
			kItem.mkName.text = kInfo.name;
			kItem.mkDescription.text = kInfo.description;
		}

		/// <summary>
		/// Both branches assume InitUI succeeded, so nothing is built before mbIsInited is set.
		/// </summary>
		protected override void ResetUI()
		{
			if ( mbIsInited )
			{
				if (PetManager.GetInstance().HasPet() == true)
				{
					PetManager.GetInstance().SendReqPetAvatarsList();
				}
				else
				{
					InitPetChoose();
				}
			}
		}
		
		private void OnClickClose()
		{
			Hide();
		}

		/// <summary>
		/// Param holds the uint avatar index boxed by the InitPetButton methods, so the cast
		/// unboxes it.
		/// </summary>
		private void OnClickChoose( UIButton kButton )
		{
			PetManager.GetInstance ().SendNotifyPetBaseInfo ((uint)kButton.Param);
			Hide ();
		}
		
		private void OnClickLeftButton()
		{
			// OnPageChanged disables this arrow on page 0 and the right arrow on the last page,
			// which keeps these single steps in range.
			mkDragPanel.ScrollToPage((ushort)(mkDragPanel.Page - 1));
		}
		
		private void OnClickRightButton()
		{
			mkDragPanel.ScrollToPage((ushort)(mkDragPanel.Page + 1));
		}
		
		/// <summary>
		/// With PageNum 3, page 0 disables left and enables right, page 1 enables both, and page 2
		/// disables right.
		/// </summary>
		private void OnPageChanged(ushort usPage)
		{
			if ( usPage == 0 )
			{
				EnableLeft(false);
			}
			else
			{
				EnableLeft(true);
			}
			
			if ( usPage == mkDragPanel.PageNum - 1 )
			{
				EnableRight(false);
			}
			else
			{
				EnableRight(true);
			}
		}

	}
}
