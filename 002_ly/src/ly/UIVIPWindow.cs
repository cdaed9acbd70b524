/*
 * Drives the VIP window, which has a gift pager and a rights pager with one page per VIP level,
 * plus labels and a slider showing the player's charge progress toward the next level. InitUI
 * finds every widget by path in the loaded prefab and then calls Init. Init reads the VIP table
 * and the type-13 gift packages, builds both pagers by cloning a template page, and opens them on
 * the player's current level. The two pagers stay in step, since turning either one scrolls the
 * other. The draw button reflects whether RewardManager holds a package for the level shown and is
 * refreshed when packages are added or removed, while the progress labels follow player-info
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using zenvodor.app.item;
using zenvodor.app.unit;

namespace ly
{
	namespace ui
	{
		public class UIVIPWindow : UIBaseWindow
		{
			/// <summary>
			/// Prefab loaded from Resources for each item shown on a gift page.
			/// </summary>
			public const string	ItemPrefabName	= "UI/UIBagItem";
			public const string	DrawString		= "领 取";
			public const string	DrawedString	= "已领取";
			/// <summary>
			/// Base for VIP gift package IDs: the package for level n is VIPGIFTID + n, e.g. 13003
			/// for VIP3.
			/// </summary>
			public const int	VIPGIFTID		= 13000;
			
			public UIImageButton	ButtonClose;
			public UIImageButton	ButtonCharge;
			public UIImageButton	ButtonDraw;
			public UISlider			SliderVip;
			public UILabel			LabelVip10;
			public UILabel			LabelVipLevel;
			public UILabel			LabelVipLevelInfo;
			public UILabel			LabelVipNextLevel;
			public UILabel			LabelVipGift;
			public UILabel			LabelVipRightsTitle;
			public UILabel			LabelT1;
			public UILabel			LabelButton;
			public UIMyDragObject	udo;
			public UIMyDragObject	udoR;
			public UIMyScrollPanel	ScrollPanel;
			public UIMyScrollPanel	ScrollPanelR;
			public Transform		PageRoot;
			public Transform		PageRootR;
			public GameObject		PageGameObject;
			public GameObject		PageGameObjectR;
			public UIPanel			PanelView;
			public UIPanel			PanelViewR;
			public UITexture		TexVip;
			
			/// <summary>
			/// Table named DBMoneyTree, with rows keyed by VIP level as a string; only its
			/// need_charge_gold and description columns are read.
			/// </summary>
			private DBCSV							mdbVip;
			private DBGiftPackage					mdbGift;
			/// <summary>
			/// Gift packages of type 13; each one whose cloned page has a UITable becomes one gift
			/// page, in dictionary enumeration order.
			/// </summary>
			private Dictionary<uint, GiftPackageInfoDB>	mGifts;
			/// <summary>
			/// Width of one page, taken from the clip width of its view panel, used as the x step
			/// between cloned pages.
			/// </summary>
			private float							PageWidth;
			private float							PageWidthR;
			
			private DBActor mDBActor;
			
			public UIVIPWindow() : base()
			{
				mPrefabName	= "UIVIPWindow";
				
				mDBActor	= DBManager.GetInstance().GetDB<DBActor>();
			}
			
			protected override void InitUI()
			{
				base.InitUI();
				
				mFadeInFlag		= EFade.F_AlphaScrollUp;
				mFadeOutFlag	= EFade.F_AlphaScrollDown;
				
				// Each path must exist in the prefab, because a missing node makes Find return
				// null and the GetComponent call after it throw.
				Transform don4 = mUIObject.transform.Find("Panel/ButtonClose");
				ButtonClose			= don4.GetComponent<UIImageButton>();

				don4 = mUIObject.transform.Find("Panel/ButtonCharge");
				ButtonCharge		= don4.GetComponent<UIImageButton>();

				don4 = mUIObject.transform.Find("Panel/PanelButton/ButtonDraw");
				ButtonDraw			= don4.GetComponent<UIImageButton>();
				LabelButton			= don4.GetComponentInChildren<UILabel>();

				don4 = mUIObject.transform.Find("Panel/BarVipLevel");
				SliderVip			= don4.GetComponent<UISlider>();

				don4 = mUIObject.transform.Find("Panel/LabelVip10");
				LabelVip10			= don4.GetComponent<UILabel>();

				don4 = mUIObject.transform.Find("Panel/LabelVipLevel");
				LabelVipLevel		= don4.GetComponent<UILabel>();
				
				don4 = mUIObject.transform.Find("Panel/LabelVipLevelInfo");
				LabelVipLevelInfo	= don4.GetComponent<UILabel>();
				
				don4 = mUIObject.transform.Find("Panel/LabelVipNextLevel");
				LabelVipNextLevel	= don4.GetComponent<UILabel>();
				
				don4 = mUIObject.transform.Find("Panel/LabelVipGift");
				LabelVipGift		= don4.GetComponent<UILabel>();

				don4 = mUIObject.transform.Find("Panel/PanelView/Background");
				udo = don4.GetComponent<UIMyDragObject>();

				don4 = mUIObject.transform.Find("Panel/PanelView/PanelTable");
				ScrollPanel = don4.GetComponent<UIMyScrollPanel>();
				PageRoot	= don4;

				don4 = mUIObject.transform.Find("Panel/PanelView/PanelTable/Page");
				PageGameObject		= don4.gameObject;
				
				don4 = mUIObject.transform.Find("Panel/PanelView");
				PanelView = don4.GetComponent<UIPanel>();

				don4 = mUIObject.transform.Find("Panel/TextureVip");
				TexVip		= don4.GetComponent<UITexture>();
				TexVip.gameObject.SetActive(false);
				
				don4 = mUIObject.transform.Find("Panel/PanelViewRights");
				PanelViewR = don4.GetComponent<UIPanel>();

				don4 = mUIObject.transform.Find("Panel/PanelViewRights/Background");
				udoR = don4.GetComponent<UIMyDragObject>();
				
				don4 = mUIObject.transform.Find("Panel/PanelViewRights/PanelTable");
				ScrollPanelR	= don4.GetComponent<UIMyScrollPanel>();
				PageRootR	= don4;

				don4 = mUIObject.transform.Find("Panel/PanelViewRights/PanelTable/Page");
				PageGameObjectR	= don4.gameObject;

				don4 = mUIObject.transform.Find("Panel/LabelVipRightsTitle");
				LabelVipRightsTitle = don4.GetComponent<UILabel>();
				
				// Init must run after every widget field is assigned, since it reads the panels'
				// clip ranges and scrolls both pagers.
				Init();
			}
			
			protected override void UnInitUI()
			{
			}
			
			protected override void InitEvent()
			{
				ButtonClose.mOnClickBtn += OnClickCloseButton;
				ButtonDraw.mOnClickBtn += OnClickDrawButton;
				ButtonCharge.mOnClickBtn += OnClickChargeButton;
				ScrollPanel.OnPageChangeCallBack += OnPageChange;
				ScrollPanelR.OnPageChangeCallBack += OnPageChangeR;
				
				// These subscriptions mirror UnInitEvent one for one, so the window stops reacting
				// to player and reward changes once its events are removed.
				mDBActor.OnPlayerInfoModifyCallback	+= OnPalyerInfoChange;
				RewardManager.GetInstance().OnNotifyAddGiftPackageCallback	+= OnAddGiftCallback;
				RewardManager.GetInstance().OnNotifyDelGiftPackageCallback	+= OnDelGiftCallback;
			}
			
			protected override void UnInitEvent()
			{
				ButtonClose.mOnClickBtn -= OnClickCloseButton;
				ButtonDraw.mOnClickBtn -= OnClickDrawButton;
				ButtonCharge.mOnClickBtn -= OnClickChargeButton;
				ScrollPanel.OnPageChangeCallBack -= OnPageChange;
				ScrollPanelR.OnPageChangeCallBack -= OnPageChangeR;
				
				mDBActor.OnPlayerInfoModifyCallback	-= OnPalyerInfoChange;
				RewardManager.GetInstance().OnNotifyAddGiftPackageCallback	-= OnAddGiftCallback;
				RewardManager.GetInstance().OnNotifyDelGiftPackageCallback	-= OnDelGiftCallback;
			}
			
			/// <summary>
			/// Recomputes the level labels and the draw button from current player and reward data.
			/// </summary>
			protected override void ResetVar()
			{
				UpdateLabels();
				UpdateDrawButton();
			}

			protected void Init()
			{
				mdbVip		= DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
				mdbGift		= DBManager.GetInstance().GetDB<DBGiftPackage>();
				mGifts		= mdbGift.GetAllGiftsByTypeID(13);

				// clipRange.z is the clip width, so each page is exactly one view wide.
				PageWidth	= PanelView.clipRange.z;
				PageWidthR	= PanelViewR.clipRange.z;
				
				InitGifts();
				InitLabels();
				
				// Pages are zero-based while VIP levels start at 1: level 3 opens page 2, and
				// level 0 is clamped to page 0, which shows VIP1.
				int index	= DBActor.LocalActorInfo.vip_level;
				--index;
				if (index < 0)
				{
					index	= 0;
				}
				
				ScrollPanel.ScrollToPage((ushort)index);
				ScrollPanelR.ScrollToPage((ushort)index);
				UpdateVipGiftLabel();
				UpdateVipRightsLabel();
			}
			
			protected void UpdateVipGiftLabel()
			{
				// Page is zero-based, so page 0 is titled VIP1.
				LabelVipGift.text	= string.Format("VIP{0}礼包", ScrollPanel.Page + 1);
			}
			
			protected void UpdateVipRightsLabel()
			{
				LabelVipRightsTitle.text	= string.Format("VIP{0}特权", ScrollPanelR.Page + 1);
			}
			
			protected void UpdateLabels()
			{
				string text		= "";
				int cur			= DBActor.LocalActorInfo.vip_level;
				int next		= cur + 1;
				
				// Level 0 has no icon, so the texture is cleared.
				if (cur == 0)
				{
					LabelVipLevel.text		= "0";
					TexVip.mainTexture		= null;
				}
				else
				{
					LabelVipLevel.text		= cur.ToString();
					
					ItemManager.GetInstance().GetItemIcon(TexVip, DBActor.GetVipIcon(cur));
				}
				
				// Level 10 is treated as the top: only the total is shown, and the slider and the
				// level-info label keep whatever values they had.
				if (cur >= 10)
				{
					// VIP MAX
					text					= string.Format("累计充值{0}金币,已达到最高VIP等级", DBActor.LocalActorInfo.total_charge_gold);
					LabelVipNextLevel.text	= text;
				}
				else
				{
					// The next level's need_charge_gold is compared directly with
					// total_charge_gold, and int.Parse throws if the cell is not a number. For
					// example, a total of 300 and a need of 1000 give togo 700, slider 0.3 and the
					// text 300/1000.
					int _nextLevNeed	= int.Parse(mdbVip.Table.Select(next.ToString(), "need_charge_gold"));
					int togo			= _nextLevNeed - DBActor.LocalActorInfo.total_charge_gold;
					int val				= DBActor.LocalActorInfo.total_charge_gold;
					
					text	= string.Format("再充值{0}金币升级到VIP{1}", togo, next);
					
					// Multiplying by 1.0f first keeps the division in floating point; integer
					// division would give 0 whenever the total is below the target.
					float percent		= 1.0f * val / _nextLevNeed;
					
					SliderVip.sliderValue	= percent;
					
					LabelVipNextLevel.text	= text;
					text					= string.Format("{0}/{1}", val, _nextLevNeed);
					
					LabelVipLevelInfo.text	= text;
				}
			}
			
			protected void InitLabels()
			{
				// The level-10 row supplies the threshold shown in the top-level hint.
				int _next10LevNeed= int.Parse(mdbVip.Table.Select(10.ToString(), "need_charge_gold"));
				
				string text = string.Format("累计充值{0}金币    可升级为VIP{1}", _next10LevNeed, 10);

				LabelVip10.text	= text;
				
				text	= "";
				
				// Builds one rights page per level from 1 to 10, placed at x = (i-1) * PageWidthR,
				// so page index i-1 shows level i.
				for (int i = 1; i <= 10; i++)
				{
					GameObject go = (GameObject)GameObject.Instantiate(PageGameObjectR);
					string name2	= "Page" + i.ToString();
				
					go.name					= name2;
					go.transform.parent		= PageRootR;
					go.transform.localScale	= PageGameObjectR.transform.localScale;
					
					Vector3 lp				= PageGameObjectR.transform.localPosition;
					lp.x					= (i - 1) * PageWidthR;
					go.transform.localPosition	= lp;
					go.layer				= PageGameObjectR.layer;

					UILabel label			= go.GetComponentInChildren<UILabel>();
					
					// The table text stores line breaks as a backslash followed by n; these are
					// turned into real newlines.
					label.text				= mdbVip.Table.Select(i.ToString(), "description").Replace(@"\n", "\n");
				}
				
				// The template is hidden only after cloning, so the clones keep its active state.
				PageGameObjectR.SetActive(false);
				
				UpdateVipRightsLabel();
			}
			
			protected void InitGifts()
			{
				// init gift items
				int index		= 0;
				// index advances only for pages that have a UITable. A page without one keeps the
				// same index, so the next package's page is placed at the same x.
				foreach(GiftPackageInfoDB info in mGifts.Values)
				{
					GameObject go	= (GameObject)GameObject.Instantiate(PageGameObject);
					string name		= "Page" + index;
				
					go.name					= name;
					go.transform.parent		= PageRoot;
					go.transform.localScale	= PageGameObject.transform.localScale;
					
					Vector3 lp				= PageGameObject.transform.localPosition;
					lp.x					= index * PageWidth;
					go.transform.localPosition	= lp;
					go.layer				= PageGameObject.layer;

					UITable table 	= go.GetComponent<UITable>();
					
					if (null != table)
					{
						// Only items of type 2 in the package are listed.
						List<GiftItem> items	= info.GetItemsByType(2);
						for (int i = 0; i < items.Count; i++)
						{
							// Each item clone starts at the page origin and is laid out afterwards
							// by the table's Reposition.
							UnityEngine.Object prefab	= Resources.Load(ItemPrefabName);
							GameObject itemGO	= (GameObject)GameObject.Instantiate(prefab);

							// Item objects are named after the page index, so all items on one
							// page share a name.
							name				= "Item" + index;
							
							itemGO.name					= name;
							itemGO.transform.parent		= go.transform;
							itemGO.transform.localScale	= Vector3.one;
							itemGO.transform.localPosition	= Vector3.zero;
							itemGO.layer		= LayerMask.NameToLayer("UI");
							
							UILabel label		= itemGO.GetComponentInChildren<UILabel>();
							UITexture tex		= itemGO.GetComponentInChildren<UITexture>();
							UIMyDragObject udo	= itemGO.GetComponent<UIMyDragObject>();
							// Dragging an item drags the gift scroll panel, and a click goes to
							// OnClickItem.
							udo.Target			= ScrollPanel.transform;
							udo.OnClickCallBack	+= OnClickItem;
							
							GiftItem gi			= items[i];
							ItemTypeInfo item	= ItemManager.GetInstance().GetItemInfoByID(gi.gift_item_idx);
							// An item ID missing from the item table leaves the clone with its
							// prefab label and icon and an unset Param.id.
							if (null != item)
							{
								udo.Param.id	= item.type_idx;
								// The amount is shown only above 1; a single item shows no number.
								if (gi.amount_value > 1)
								{
									label.text		= gi.amount_value.ToString();
								}
								else
								{
									label.text		= "";
								}
								
								ItemManager.GetInstance().GetItemIcon(tex, item.icon);
							}
						}
						
						table.repositionNow		= true;
						table.Reposition();
						
						index++;
					}
				}
				
				PageGameObject.SetActive(false);
			}
			
			protected void UpdateDrawButton()
			{
				// Page 0 maps to VIP1, so page 2 checks package 13003.
				int Page	= ScrollPanel.Page + 1;
				
				uint id	= (uint)(VIPGIFTID + Page);
				GiftPackageInfo info	= RewardManager.GetInstance().GetPackageInfo(id);
				
				// With no package held, the button is disabled and labelled as drawn if the
				// player's VIP level has reached this page's level, otherwise as drawable.
				if (info == null)
				{
					if (DBActor.LocalActorInfo.vip_level >= Page)
					{
						LabelButton.text		= DrawedString;
					}
					else
					{
						LabelButton.text		= DrawString;
					}
					
					// Both isEnabled and the component's enabled flag are cleared here and set
					// again in the branch below.
					ButtonDraw.isEnabled	= false;
					ButtonDraw.enabled		= false;
				}
				else
				{
					LabelButton.text		= DrawString;
					
					ButtonDraw.isEnabled	= true;
					ButtonDraw.enabled		= true;
				}
			}
			
			#region evt handler
			
			/// <summary>
			/// Only the progress labels depend on player info; the draw button follows reward
			/// notifications instead.
			/// </summary>
			protected void OnPalyerInfoChange()
			{
				UpdateLabels();
			}
			
			protected void OnAddGiftCallback(uint id)
			{
				UpdateDrawButton();
			}
			
			protected void OnDelGiftCallback(uint id)
			{
				UpdateDrawButton();
			}
			
			#endregion
			
			#region UI evt handler
			
			protected void OnClickCloseButton()
			{
				Hide();
			}
			
			protected void OnClickDrawButton()
			{
				//发送领取
				int Page	= ScrollPanel.Page + 1;
				// Requests the package for the page shown, using the same ID that UpdateDrawButton
				// checked.
				uint id	= (uint)(VIPGIFTID + Page);
				RewardManager.SendReqDrawGiftPackage(id);
			}
			
			protected void OnClickChargeButton()
			{
				// On these two platforms charging is refused with a notice. Elsewhere the main map
				// window's pay action is used, and nothing happens if that window is not found.
				if (Game.GetInstance().Platform == Game.EPlatform.EP_UC
					|| Game.GetInstance().Platform == Game.EPlatform.EP_360)
				{
					UIManager.GetInstance().ShowNoticeDlg("充值功能暂不开放", null, null, null);
					return;
				}
				
				UIMainmapWindow win = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
				if (win != null)
				{
					win.OnClickPayBtn();
				}
			}
			
			protected void OnPageChange(ushort page)
			{
				UpdateVipGiftLabel();
				UpdateDrawButton();
				// Keeps the rights pager on the same level as the gift pager; OnPageChangeR does
				// the reverse.
				ScrollPanelR.ScrollToPage(page);
			}

			protected void OnPageChangeR(ushort page)
			{
				UpdateVipRightsLabel();
				ScrollPanel.ScrollToPage(page);
			}
			
			#endregion
			
			protected void OnClickItem(UIMyDragObject caller)
			{
				// A click that ended a drag is ignored, so scrolling over items does not open the
				// popup.
				if (caller.HasDraged)
					return;
				
				UIPropPopUpDlg win		= UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
				win.Param.id			= caller.Param.id;
				win.Param.group			= 0;
				win.Param.index			= 0;
				// The popup is positioned from the item's world position, with its size scaled by
				// the window root's local scale.
				win.CallerPos			= caller.transform.position;
				win.CallerSize			= caller.Size;
				win.CallerSize.x		*= mUIObject.transform.localScale.x;
				win.CallerSize.y		*= mUIObject.transform.localScale.y;
				win.ShowCommon();
			}
		}
	}
}
