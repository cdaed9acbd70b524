/*
 * Runs an equipment window with three tab panels: strengthening, compounding and reel exchange.
 * InitUI finds NGUI components by hierarchy path and builds twelve strengthen slots from a prefab.
 * InitEvent hooks up the buttons, both scroll panels and the ItemManager change callback, and
 * UnInitEvent removes the same handlers. On the strengthen tab, a page change puts the chosen
 * slot's Param into mParam, UpdateSelectedItemInfo fills the preview and cost, and the buttons
 * send strengthen requests after local checks. On the compound tab, the static preComIndex and
 * ComWeapenState carry the selected source weapon between InitComInfoUI, UpdateComPlayerMaterial
 * and the click handlers. The reel section rebuilds its bag slots whenever the reel level changes
 * and sends a drawing exchange request.
 */
using System;
using UnityEngine;
using zenvodor.app.item;
using zenvodor.app.unit;
using static zenvodor.protocol.c2ss;
using System.Collections.Generic;



namespace ly.ui
{
	/// <summary>
	/// The strengthen and compound handlers share state through fields. mParam holds the selected
	/// strengthen slot, the static preComIndex and ComWeapenState hold the compound selection, and
	/// mTransformState names the visible tab, which ResetVar and OnPropChange branch on.
	/// </summary>
	public class UIStrengthenWindow : UIBaseWindow
	{
		/// <summary>
		/// Only records the prefab name; every component reference stays null until InitUI runs
		/// against mUIObject.
		/// </summary>
		public UIStrengthenWindow()
		{
			this.mPrefabName = "UIStrengthenWindow";
		}

		/// <summary>
		/// Binds every field by hierarchy path. Single lookups are null-checked and skipped. Inside
		/// the compound cell and material row loops, however, a missing child returns from the
		/// whole method, so fields bound after that point, such as ComDstWeapenName and
		/// ThisComItem, stay null.
		/// </summary>
		protected override void InitUI()
		{

			base.InitUI();
			// The fade flags are set before the mUIObject check, so they apply even when no UI
			// object exists.
			this.mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
			this.mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;
			if (null == this.mUIObject)
			{
				return;
			}
			Transform transform = null;
			transform = this.mUIObject.transform.Find("Panel/ButtonClose");
			if (null != transform)
			{
				this.ButtonClose = transform.GetComponent<UIButton>();
			}
			this.TransformStrength = this.mUIObject.transform.Find("Panel/PanelStrengthen");
			this.TransformCompound = this.mUIObject.transform.Find("Panel/PanelCompound");
			this.TransformChangeReel = this.mUIObject.transform.Find("Panel/PanelChangeReel");
			// The strengthen panel starts visible. The tab handlers and ResetVar switch all three
			// panels together so that only one is active.
			this.TransformStrength.gameObject.SetActive(true);
			this.TransformCompound.gameObject.SetActive(false);
			this.TransformChangeReel.gameObject.SetActive(false);
			// PanelPage0 and PanelPage1 under this table are the two scroll pages. Player slots go
			// on page 0 and pet slots on page 1, matching the page numbers OnPropPageChange
			// receives.
			this.TransformTable = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelLeft/PanelView/PanelTable");
			this.TransformPage0 = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelLeft/PanelView/PanelTable/PanelPage0");
			this.TransformPage1 = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelLeft/PanelView/PanelTable/PanelPage1");
			if (null != this.TransformTable)
			{
				this.mScrollPanel = this.TransformTable.GetComponent<UIMyScrollPanel>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelLeft/BtnLeft");
			if (null != transform)
			{
				this.ButtonStrengthLeft = transform.GetComponent<UIImageButton>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelLeft/BtnRight");
			if (null != transform)
			{
				this.ButtonStrengthRight = transform.GetComponent<UIImageButton>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelLeft/LabelActor");
			if (null != transform)
			{
				this.LabelStrengthActor = transform.GetComponent<UILabel>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelRight/ButtonStrengthenAll");
			if (null != transform)
			{
				this.ButtonStrengthAll = transform.GetComponent<UIImageButton>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelRight/ButtonStrengthen");
			if (null != transform)
			{
				this.ButtonStrength = transform.GetComponent<UIImageButton>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelRight/LabelInfo");
			if (null != transform)
			{
				this.LabelInfo = transform.GetComponent<UILabel>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelRight/LabelLevel");
			if (null != transform)
			{
				this.ThisItemLabel.level = transform.GetComponent<UILabel>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelRight/LabelName");
			if (null != transform)
			{
				this.ThisItemLabel.name = transform.GetComponent<UILabel>();
			}
			// Each tab header carries its sprite and its button on one transform; the sprite is
			// swapped between PageIconSelect and PageIconGray to mark the current tab.
			transform = this.mUIObject.transform.Find("Panel/SpriteStrength");
			if (null != transform)
			{
				this.SpriteStrength = transform.GetComponent<UISprite>();
				this.ButtonStrengthPage = transform.GetComponent<UIButton>();

			}
			transform = this.mUIObject.transform.Find("Panel/SpriteCompound");
			if (null != transform)
			{
				this.SpriteCompound = transform.GetComponent<UISprite>();
				this.ButtonCompoundPage = transform.GetComponent<UIButton>();

			}
			transform = this.mUIObject.transform.Find("Panel/SpriteChangeReel");
			if (null != transform)
			{
				this.SpriteChangeReel = transform.GetComponent<UISprite>();
				this.ButtonChangeReelPage = transform.GetComponent<UIButton>();

			}
			transform = this.mUIObject.transform.Find("Panel/LabelStrength");
			if (null != transform)
			{
				this.LabelStrength = transform.GetComponent<UILabel>();
			}
			transform = this.mUIObject.transform.Find("Panel/LabelCompound");
			if (null != transform)
			{
				this.LabelCompound = transform.GetComponent<UILabel>();
			}
			transform = this.mUIObject.transform.Find("Panel/LabelChangeReel");
			if (null != transform)
			{
				this.LabelChangeReel = transform.GetComponent<UILabel>();
			}
			// The compound tab header, button and label are turned on only for a local actor of
			// level 10 or higher; below that they keep whatever active state the prefab gives
			// them.
			if (DBActor.LocalActorInfo != null && DBActor.LocalActorInfo.level >= 10)
			{
				this.SpriteCompound.gameObject.SetActive(true);
				this.ButtonCompoundPage.gameObject.SetActive(true);
				this.LabelCompound.gameObject.SetActive(true);
			}
			transform = this.mUIObject.transform.Find("Panel/PanelStrengthen/PanelRight/UIBagItem");
			if (null != transform)
			{
				// This preview cell shows the selected strengthen item. Clicking it opens the item
				// popup through OnClickThisItem, which does nothing until mParam is set.
				this.ThisItem.udo = transform.GetComponent<UIMyDragObject>();
				this.ThisItem.us = transform.GetComponentInChildren<UISprite>();
				this.ThisItem.label = transform.GetComponentInChildren<UILabel>();
				this.ThisItem.tex = transform.GetComponentInChildren<UITexture>();
				this.ThisItem.udo.OnClickCallBack += this.OnClickThisItem;
			}
			string text = "";
			// If the prefab fails to load, the ItemElem and ItemLabel objects are still created so
			// UpdatePlayerProps and UpdatePetProps can index them, but they hold no UI references.
			UnityEngine.Object prefab = Resources.Load(UIStrengthenWindow.ItemPrefabName);
			// Slots are created and parented in display order, so the children under PanelPage0
			// are Item0..Item5 holding slots 2, 4, 0, 1, 3, 5 in that order.
			for (int i = 0; i < 6; i++)
			{
				// slot is the equipment slot index. The GameObject name "Item"+i uses display
				// position i, so the two numbers differ for most slots.
				int slot = this.refe[i];
				this.PlayerItems[slot] = new ItemManager.ItemElem();
				this.PlayerLabels[slot] = new ItemManager.ItemLabel();
				if (null != prefab)
				{
					GameObject itemObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
					if (null != itemObject)
					{
						text = "Item" + i;
						Transform itemTransform = itemObject.transform;
						if (null != itemTransform)
						{
							itemTransform.name = text;
							transform = itemTransform.Find("LabelLevel");
							if (null != transform)
							{
								this.PlayerLabels[slot].level = transform.GetComponent<UILabel>();
							}
							transform = itemTransform.Find("LabelName");
							if (null != transform)
							{
								this.PlayerLabels[slot].name = transform.GetComponent<UILabel>();
							}
							transform = itemTransform.Find("UIBagItem");
							if (null != transform)
							{
								this.PlayerItems[slot].udo = transform.GetComponent<UIMyDragObject>();
							}
							transform = itemTransform.Find("UIBagItem/Label");
							if (null != transform)
							{
								this.PlayerItems[slot].label = transform.GetComponent<UILabel>();
							}
							transform = itemTransform.Find("UIBagItem/Effect");
							if (null != transform)
							{
								this.Checkbox[slot] = transform.GetComponent<UISprite>();
							}
							// Every slot's selection marker starts hidden, and UpdateEffect later
							// shows the one for the selected slot. Player slots use Checkbox 0..5,
							// indexed by slot number.
							this.Checkbox[slot].gameObject.SetActive(false);
							transform = itemTransform.Find("UIBagItem/Texture");
							if (null != transform)
							{
								this.PlayerItems[slot].tex = transform.GetComponent<UITexture>();
							}
							if (null != this.TransformPage0)
							{
								itemTransform.parent = this.TransformPage0;
							}
							if (null != this.PlayerItems[slot].udo)
							{
								this.PlayerItems[slot].udo.Target = this.TransformTable;
								this.PlayerItems[slot].udo.OnClickCallBack += this.OnClickItem;
								// Group 1 marks the player page. OnClickItem stores this Param as
								// mParam and casts group straight to ItemStorageType for the
								// lookup, so the group number doubles as the storage type. The
								// index is the slot, not the display position.
								this.PlayerItems[slot].udo.Param.group = 1;
								this.PlayerItems[slot].udo.Param.index = (ushort)slot;
							}
							itemTransform.localScale = Vector3.one;
							Vector3 localPosition = itemTransform.localPosition;
							localPosition.z = -2f;
							itemTransform.localPosition = localPosition;
						}
					}
				}
			}
			// Builds the pet page the same way as the player page and in the same refe order, but
			// parents it to PanelPage1 and tags it with group 2.
			for (int j = 0; j < 6; j++)
			{
				int slot = this.refe[j];
				this.PetItems[slot] = new ItemManager.ItemElem();
				this.PetLabels[slot] = new ItemManager.ItemLabel();
				if (null != prefab)
				{
					GameObject itemObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
					if (null != itemObject)
					{
						text = "Item" + j;
						Transform itemTransform = itemObject.transform;
						if (null != itemTransform)
						{
							itemTransform.name = text;
							transform = itemTransform.Find("LabelLevel");
							if (null != transform)
							{
								this.PetLabels[slot].level = transform.GetComponent<UILabel>();
							}
							transform = itemTransform.Find("LabelName");
							if (null != transform)
							{
								this.PetLabels[slot].name = transform.GetComponent<UILabel>();
							}
							transform = itemTransform.Find("UIBagItem");
							if (null != transform)
							{
								this.PetItems[slot].udo = transform.GetComponent<UIMyDragObject>();
							}
							transform = itemTransform.Find("UIBagItem/Label");
							if (null != transform)
							{
								this.PetItems[slot].label = transform.GetComponent<UILabel>();
							}
							transform = itemTransform.Find("UIBagItem/Effect");
							if (null != transform)
							{
								// Pet markers are offset by 6, so pet slot 3 uses Checkbox 9;
								// UpdateEffect applies the same 6 + index rule.
								this.Checkbox[6 + slot] = transform.GetComponent<UISprite>();
							}
							this.Checkbox[6 + slot].gameObject.SetActive(false);
							transform = itemTransform.Find("UIBagItem/Texture");
							if (null != transform)
							{
								this.PetItems[slot].tex = transform.GetComponent<UITexture>();
							}
							if (null != this.TransformPage1)
							{
								itemTransform.parent = this.TransformPage1;
							}
							if (null != this.PetItems[slot].udo)
							{
								this.PetItems[slot].udo.Target = this.TransformTable;
								this.PetItems[slot].udo.OnClickCallBack += this.OnClickItem;
								this.PetItems[slot].udo.Param.group = 2;
								this.PetItems[slot].udo.Param.index = (ushort)slot;
							}
							itemTransform.localScale = Vector3.one;
							Vector3 localPosition = itemTransform.localPosition;
							localPosition.z = -1f;
							itemTransform.localPosition = localPosition;
						}
					}
				}
			}
			this.TransformComTable = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/PanelView/PanelTable");
			this.TransformComPage0 = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage0");
			this.TransformComPage1 = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage1");
			if (null != this.TransformComTable)
			{
				// mComScrollPanel is static, so every instance of this window shares it and it
				// outlives any one of them.
				UIStrengthenWindow.mComScrollPanel = this.TransformComTable.GetComponent<UIMyScrollPanel>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelRight/ButtonCompound");
			if (null != transform)
			{
				this.ButtonCompound = transform.GetComponent<UIImageButton>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/BtnLeft");
			if (null != transform)
			{
				this.BtnComActorLeft = transform.GetComponent<UIImageButton>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/BtnRight");
			if (null != transform)
			{
				this.BtnComActorRight = transform.GetComponent<UIImageButton>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/LabelActor");
			if (null != transform)
			{
				this.ComLabelActor = transform.GetComponent<UILabel>();
			}
			string iconPath = string.Empty;
			string flagPath = string.Empty;
			string effectPath = string.Empty;
			string spritePath = string.Empty;
			string labelPath = string.Empty;
			// k runs through both loops. Values 0..5 bind PanelItem0..5 under PanelPage0, then
			// 6..11 bind PanelItem6..11 under PanelPage1, so ComPlayerItems, ComWeapenTexFlag,
			// ComWeapenLevelFlag and ComWeapenSprite all share one 0..11 index.
			int k = 0;
			while (k < 6)
			{
				this.ComPlayerItems[k] = new ItemManager.ItemElem();
				transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage0/" + "PanelItem" + k);
				if (null != transform)
				{
					this.ComPlayerItems[k].udo = transform.GetComponent<UIMyDragObject>();
					this.ComPlayerItems[k].label = transform.GetComponentInChildren<UILabel>();
					iconPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage0/PanelItem";
					flagPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage0/PanelItem";
					labelPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage0/PanelItem";
					spritePath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage0/PanelItem";
					effectPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage0/PanelItem";
					iconPath += string.Format("{0}", k);
					iconPath += "/TextureIcon";
					flagPath += string.Format("{0}", k);
					flagPath += "/TextureFlag";
					labelPath += string.Format("{0}", k);
					labelPath += "/Label";
					spritePath += string.Format("{0}", k);
					spritePath += "/Sprite";
					effectPath += string.Format("{0}", k);
					effectPath += "/Effect";
					// A missing icon, flag, label, sprite or effect child ends InitUI here,
					// leaving all later cells, the material rows and the compound preview unbound.
					transform = this.mUIObject.transform.Find(iconPath);
					if (null == transform)
					{
						return;
					}
					this.ComPlayerItems[k].tex = transform.GetComponent<UITexture>();
					transform = this.mUIObject.transform.Find(flagPath);
					if (null == transform)
					{
						return;
					}
					this.ComWeapenTexFlag[k] = transform.GetComponent<UITexture>();
					transform = this.mUIObject.transform.Find(labelPath);
					if (null == transform)
					{
						return;
					}
					this.ComWeapenLevelFlag[k] = transform.GetComponent<UILabel>();
					transform = this.mUIObject.transform.Find(spritePath);
					if (null == transform)
					{
						return;
					}
					this.ComPlayerItems[k].us = transform.GetComponent<UISprite>();
					transform = this.mUIObject.transform.Find(effectPath);
					if (null == transform)
					{
						return;
					}
					this.ComWeapenSprite[k] = transform.GetComponent<UISprite>();
					if (null != this.ComPlayerItems[k].udo)
					{
						this.ComPlayerItems[k].udo.Target = this.TransformComTable;
						this.ComPlayerItems[k].udo.OnClickCallBack += this.OnClickComItem;
						// All twelve compound cells use group 1. The pet cells are told apart only
						// by index 6..11, which OnClickComItem passes on and
						// UpdateComPlayerMaterial shifts back to 0..5.
						this.ComPlayerItems[k].udo.Param.group = 1;
						this.ComPlayerItems[k].udo.Param.index = (ushort)k;
					}
				}
				k++;
			}
			while (k < 12)
			{
				this.ComPlayerItems[k] = new ItemManager.ItemElem();
				transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage1/" + "PanelItem" + k);
				if (null != transform)
				{
					this.ComPlayerItems[k].udo = transform.GetComponent<UIMyDragObject>();
					this.ComPlayerItems[k].label = transform.GetComponentInChildren<UILabel>();
					iconPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage1/PanelItem";
					flagPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage1/PanelItem";
					labelPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage1/PanelItem";
					spritePath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage1/PanelItem";
					effectPath = "Panel/PanelCompound/PanelLeft/PanelView/PanelTable/PanelPage1/PanelItem";
					iconPath += string.Format("{0}", k);
					iconPath += "/TextureIcon";
					flagPath += string.Format("{0}", k);
					flagPath += "/TextureFlag";
					labelPath += string.Format("{0}", k);
					labelPath += "/Label";
					spritePath += string.Format("{0}", k);
					spritePath += "/Sprite";
					effectPath += string.Format("{0}", k);
					effectPath += "/Effect";
					transform = this.mUIObject.transform.Find(iconPath);
					if (null == transform)
					{
						return;
					}
					this.ComPlayerItems[k].tex = transform.GetComponent<UITexture>();
					transform = this.mUIObject.transform.Find(flagPath);
					if (null == transform)
					{
						return;
					}
					this.ComWeapenTexFlag[k] = transform.GetComponent<UITexture>();
					transform = this.mUIObject.transform.Find(labelPath);
					if (null == transform)
					{
						return;
					}
					this.ComWeapenLevelFlag[k] = transform.GetComponent<UILabel>();
					transform = this.mUIObject.transform.Find(spritePath);
					if (null == transform)
					{
						return;
					}
					this.ComPlayerItems[k].us = transform.GetComponent<UISprite>();
					transform = this.mUIObject.transform.Find(effectPath);
					if (null == transform)
					{
						return;
					}
					this.ComWeapenSprite[k] = transform.GetComponent<UISprite>();
					if (null != this.ComPlayerItems[k].udo)
					{
						this.ComPlayerItems[k].udo.Target = this.TransformComTable;
						this.ComPlayerItems[k].udo.OnClickCallBack += this.OnClickComItem;
						this.ComPlayerItems[k].udo.Param.group = 1;
						this.ComPlayerItems[k].udo.Param.index = (ushort)k;
					}
				}
				k++;
			}
			text = "";
			string materialNumPath = "";
			string materialIconPath = "";
			// Each material row's button routes to OnClickGoButton. UpdateComPlayerMaterial fills
			// its Param with the material's instance id and sets it to null when the row is empty.
			for (int l = 0; l < 6; l++)
			{
				this.ComMaterialItemInfo[l] = new UIStrengthenWindow.ComMaterialItem();
				Transform rowTransform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelRight/PanelView/PanelComRightItem" + l);
				if (null != rowTransform)
				{
					this.ComMaterialItemInfo[l].movebtn = rowTransform.GetComponent<UIButton>();
					UIButton movebtn = this.ComMaterialItemInfo[l].movebtn;
					// mOnClickBtnEx passes the button itself, which OnClickGoButton needs in order
					// to read the row's Param.
					movebtn.mOnClickBtnEx = (UIButton.OnClickBtnEx)Delegate.Combine(movebtn.mOnClickBtnEx, new UIButton.OnClickBtnEx(this.OnClickGoButton));
					text = "Panel/PanelCompound/PanelRight/PanelView/PanelComRightItem";
					materialNumPath = "Panel/PanelCompound/PanelRight/PanelView/PanelComRightItem";
					materialIconPath = "Panel/PanelCompound/PanelRight/PanelView/PanelComRightItem";
					text += string.Format("{0}", l);
					text += "/LabelName";
					rowTransform = this.mUIObject.transform.Find(text);
					if (null == rowTransform)
					{
						return;
					}
					this.ComMaterialItemInfo[l].name = rowTransform.GetComponent<UILabel>();
					materialNumPath += string.Format("{0}", l);
					materialNumPath += "/LabelNum";
					rowTransform = this.mUIObject.transform.Find(materialNumPath);
					if (null == rowTransform)
					{
						return;
					}
					this.ComMaterialItemInfo[l].count = rowTransform.GetComponent<UILabel>();
					materialIconPath += string.Format("{0}", l);
					materialIconPath += "/TextureIcon";
					rowTransform = this.mUIObject.transform.Find(materialIconPath);
					if (null == rowTransform)
					{
						return;
					}
					this.ComMaterialItemInfo[l].icon = rowTransform.GetComponent<UITexture>();
				}
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelRight/LabelName");
			if (null != transform)
			{
				this.ComDstWeapenName = transform.GetComponent<UILabel>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelRight/LabelLevel");
			if (null != transform)
			{
				this.ComDstWeapenLevel = transform.GetComponent<UILabel>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelRight/UIBagItem/Texture");
			if (null != transform)
			{
				this.ComDstWeapenTex = transform.GetComponent<UITexture>();
			}
			transform = this.mUIObject.transform.Find("Panel/PanelCompound/PanelRight/UIBagItem");
			if (null != transform)
			{
				// The compound preview cell shows the destination item; clicking it opens a popup
				// for mDstID through OnClickThisComItem.
				this.ThisComItem.udo = transform.GetComponent<UIMyDragObject>();
				this.ThisComItem.us = transform.GetComponentInChildren<UISprite>();
				this.ThisComItem.label = transform.GetComponentInChildren<UILabel>();
				this.ThisComItem.tex = transform.GetComponentInChildren<UITexture>();
				this.ThisComItem.udo.OnClickCallBack += this.OnClickThisComItem;
			}
		}

		/// <summary>
		/// Every handler added here has a matching removal in UnInitEvent. Both scroll panels get
		/// their page callbacks and are then driven once by hand with their current page, so the
		/// lists are filled without waiting for a scroll.
		/// </summary>
		protected override void InitEvent()
		{
			if (null != this.ButtonClose)
			{
				UIButton buttonClose = this.ButtonClose;
				buttonClose.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Combine(buttonClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickCloseButton));
			}
			if (null != this.mScrollPanel)
			{
				UIMyScrollPanel scrollPanel = this.mScrollPanel;
				scrollPanel.OnPageChangeCallBack = (UIMyScrollPanel.DelegateOnPageChange)Delegate.Combine(scrollPanel.OnPageChangeCallBack, new UIMyScrollPanel.DelegateOnPageChange(this.OnPropPageChange));
				// mPrePage is ushort.MaxValue at this point, so this call takes the full path: it
				// picks the first filled slot of the page and fills the preview.
				this.OnPropPageChange(this.mScrollPanel.Page);
			}
			if (null != UIStrengthenWindow.mComScrollPanel)
			{
				UIMyScrollPanel comScrollPanel = UIStrengthenWindow.mComScrollPanel;
				comScrollPanel.OnPageChangeCallBack = (UIMyScrollPanel.DelegateOnPageChange)Delegate.Combine(comScrollPanel.OnPageChangeCallBack, new UIMyScrollPanel.DelegateOnPageChange(this.OnComPropPageChange));
				this.OnComPropPageChange(UIStrengthenWindow.mComScrollPanel.Page);
			}

			if (null != this.ButtonStrengthPage)
			{
				UIButton buttonStrengthPage = this.ButtonStrengthPage;
				buttonStrengthPage.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Combine(buttonStrengthPage.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickStrengthenPageButton));
			}
			if (null != this.ButtonCompoundPage)
			{
				UIButton buttonCompoundPage = this.ButtonCompoundPage;
				buttonCompoundPage.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Combine(buttonCompoundPage.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickCompoundPageButton));
			}
			if (null != this.ButtonChangeReelPage)
			{
				UIButton buttonChangeReelPage = this.ButtonChangeReelPage;
				buttonChangeReelPage.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Combine(buttonChangeReelPage.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickChangeReelPageButton));
			}
			if (null != this.ButtonCompound)
			{
				UIImageButton buttonCompound = this.ButtonCompound;
				buttonCompound.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(buttonCompound.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCompoundButton));
			}
			if (null != this.ButtonStrength)
			{
				UIImageButton buttonStrength = this.ButtonStrength;
				buttonStrength.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(buttonStrength.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickStrengthenButton));
			}
			if (null != this.ButtonStrengthAll)
			{
				UIImageButton buttonStrengthAll = this.ButtonStrengthAll;
				buttonStrengthAll.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(buttonStrengthAll.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickStrengthenAllButton));
			}
			if (null != this.ButtonStrengthLeft)
			{
				UIImageButton buttonStrengthLeft = this.ButtonStrengthLeft;
				buttonStrengthLeft.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(buttonStrengthLeft.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickPlayerPageButton));
			}
			if (null != this.ButtonStrengthRight)
			{
				UIImageButton buttonStrengthRight = this.ButtonStrengthRight;
				buttonStrengthRight.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(buttonStrengthRight.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickPetPageButton));
			}
			if (null != this.BtnComActorLeft)
			{
				UIImageButton btnComActorLeft = this.BtnComActorLeft;
				btnComActorLeft.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(btnComActorLeft.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickComPlayerPageButton));
			}
			if (null != this.BtnComActorRight)
			{
				UIImageButton btnComActorRight = this.BtnComActorRight;
				btnComActorRight.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(btnComActorRight.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickComPetPageButton));
			}
			// The reel buttons are subscribed only if they were assigned before this runs.
			if (null != this.ReelActorLeftBtn)
			{
				var reelActorLeftBtn = this.ReelActorLeftBtn;
				reelActorLeftBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(reelActorLeftBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelPlayerPageButton));
			}
			if (null != this.ReelPetRightBtn)
			{
				var reelPetRightBtn = this.ReelPetRightBtn;
				reelPetRightBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(reelPetRightBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelPetPageButton));
			}
			if (null != this.ReelLevelLeftBtn)
			{
				var reelLevelLeftBtn = this.ReelLevelLeftBtn;
				reelLevelLeftBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(reelLevelLeftBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelLevelLeftButton));
			}
			if (null != this.ReelLevelRightBtn)
			{
				var reelLevelRightBtn = this.ReelLevelRightBtn;
				reelLevelRightBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(reelLevelRightBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelLevelRightButton));
			}
			if(null != this.ReelChangeBtn)
			{
				var reelChangeBtn = this.ReelChangeBtn;
				reelChangeBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(reelChangeBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelReelChangeButton));
			}
			// ItemManager reports item changes through this callback, and OnPropChange refreshes
			// whichever tab is active.
			ItemManager.GetInstance().OnPageProChangeCallback += this.OnPropChange;
		}

		protected override void UnInitUI()
		{
			base.UnInitUI();
		}

		/// <summary>
		/// Delegate.Remove with a new delegate for the same method and target removes the one added
		/// in InitEvent, because delegates compare equal by target and method.
		/// </summary>
		protected override void UnInitEvent()
		{
			if (null != this.ButtonClose)
			{
				UIButton buttonClose = this.ButtonClose;
				buttonClose.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Remove(buttonClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickCloseButton));
			}
			if (null != this.mScrollPanel)
			{
				UIMyScrollPanel scrollPanel = this.mScrollPanel;
				scrollPanel.OnPageChangeCallBack = (UIMyScrollPanel.DelegateOnPageChange)Delegate.Remove(scrollPanel.OnPageChangeCallBack, new UIMyScrollPanel.DelegateOnPageChange(this.OnPropPageChange));
			}
			if (null != UIStrengthenWindow.mComScrollPanel)
			{
				UIMyScrollPanel comScrollPanel = UIStrengthenWindow.mComScrollPanel;
				comScrollPanel.OnPageChangeCallBack = (UIMyScrollPanel.DelegateOnPageChange)Delegate.Remove(comScrollPanel.OnPageChangeCallBack, new UIMyScrollPanel.DelegateOnPageChange(this.OnComPropPageChange));
			}
			if (null != this.ButtonStrengthPage)
			{
				UIButton buttonStrengthPage = this.ButtonStrengthPage;
				buttonStrengthPage.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Remove(buttonStrengthPage.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickStrengthenPageButton));
			}
			if (null != this.ButtonCompoundPage)
			{
				UIButton buttonCompoundPage = this.ButtonCompoundPage;
				buttonCompoundPage.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Remove(buttonCompoundPage.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickCompoundPageButton));
			}
			if (null != this.ButtonChangeReelPage)
			{
				UIButton buttonChangeReelPage = this.ButtonChangeReelPage;
				buttonChangeReelPage.mOnClickBtn = (UIButton.OnClickBtn)Delegate.Remove(buttonChangeReelPage.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickChangeReelPageButton));
			}
			if (null != this.ButtonCompound)
			{
				UIImageButton buttonCompound = this.ButtonCompound;
				buttonCompound.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(buttonCompound.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCompoundButton));
			}
			if (null != this.ButtonStrength)
			{
				UIImageButton buttonStrength = this.ButtonStrength;
				buttonStrength.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(buttonStrength.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickStrengthenButton));
			}
			if (null != this.ButtonStrengthAll)
			{
				UIImageButton buttonStrengthAll = this.ButtonStrengthAll;
				buttonStrengthAll.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(buttonStrengthAll.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickStrengthenAllButton));
			}
			if (null != this.ButtonStrengthLeft)
			{
				UIImageButton buttonStrengthLeft = this.ButtonStrengthLeft;
				buttonStrengthLeft.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(buttonStrengthLeft.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickPlayerPageButton));
			}
			if (null != this.ButtonStrengthRight)
			{
				UIImageButton buttonStrengthRight = this.ButtonStrengthRight;
				buttonStrengthRight.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(buttonStrengthRight.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickPetPageButton));
			}
			if (null != this.BtnComActorLeft)
			{
				UIImageButton btnComActorLeft = this.BtnComActorLeft;
				btnComActorLeft.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(btnComActorLeft.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickComPlayerPageButton));
			}
			if (null != this.BtnComActorRight)
			{
				UIImageButton btnComActorRight = this.BtnComActorRight;
				btnComActorRight.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(btnComActorRight.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickComPetPageButton));
			}
			if (null != this.ReelActorLeftBtn)
			{
				var reelActorLeftBtn = this.ReelActorLeftBtn;
				reelActorLeftBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(reelActorLeftBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelPlayerPageButton));
			}
			if (null != this.ReelPetRightBtn)
			{
				var reelPetRightBtn = this.ReelPetRightBtn;
				reelPetRightBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(reelPetRightBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelPetPageButton));
			}
			if (null != this.ReelLevelLeftBtn)
			{
				var reelLevelLeftBtn = this.ReelLevelLeftBtn;
				reelLevelLeftBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(reelLevelLeftBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelLevelLeftButton));
			}
			if (null != this.ReelLevelRightBtn)
			{
				var reelLevelRightBtn = this.ReelLevelRightBtn;
				reelLevelRightBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(reelLevelRightBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelLevelRightButton));
			}
			if (null != this.ReelChangeBtn)
			{
				var reelChangeBtn = this.ReelChangeBtn;
				reelChangeBtn.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(reelChangeBtn.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickReelReelChangeButton));
			}
			// Dropping this subscription stops the ItemManager singleton from calling back into a
			// window whose events have been torn down.
			ItemManager.GetInstance().OnPageProChangeCallback -= this.OnPropChange;


		}

		protected override void HideUI()
		{
			base.HideUI();
		}

		/// <summary>
		/// Activates obj and restarts every child Animation and ParticleSystem from the beginning.
		/// Calling Stop before Play makes an effect that is already running start over instead of
		/// continuing.
		/// </summary>
		protected void PlayEffect(GameObject obj)
		{
			obj.SetActive(true);
			Animation[] animations = obj.GetComponentsInChildren<Animation>();
			ParticleSystem[] particleSystems = obj.GetComponentsInChildren<ParticleSystem>();
			foreach (Animation animation in animations)
			{
				animation.Stop();
				animation.Play();
			}
			foreach (ParticleSystem particleSystem in particleSystems)
			{
				particleSystem.Stop();
				particleSystem.Play();
			}
		}

		/// <summary>
		/// preIndex is the Checkbox index of the marked slot: the player slot number for group 1,
		/// or 6 plus the slot for group 2. Example: a pet Param with index 3 gives 9. The old
		/// marker is hidden only when the index changes, so re-selecting the same slot leaves it
		/// shown. A group other than 1 or 2 keeps the previous preIndex.
		/// </summary>
		protected void UpdateEffect()
		{
			if (null == this.mParam)
			{
				// With no selection, the last marked slot is hidden and preIndex keeps its value.
				this.Checkbox[(int)this.preIndex].gameObject.SetActive(false);
				return;
			}
			uint oldIndex = this.preIndex;
			if (1 == this.mParam.group)
			{
				this.preIndex = (uint)this.mParam.index;
			}
			else if (2 == this.mParam.group)
			{
				this.preIndex = 6U + (uint)this.mParam.index;
			}
			if (oldIndex != this.preIndex)
			{
				this.Checkbox[(int)oldIndex].gameObject.SetActive(false);
			}
			this.Checkbox[(int)this.preIndex].gameObject.SetActive(true);
		}

		/// <summary>
		/// Fills the preview cell, its labels and LabelInfo for mParam. The table row for the
		/// current strengthen level gives the attribute bonus, and the row for the next level gives
		/// the cost; both are picked by the item's sub_type. The cost is also stored in mCost for
		/// OnClickStrengthenButton. The method ends by moving the selection marker.
		/// </summary>
		protected void UpdateSelectedItemInfo()
		{
			if (null != this.mParam)
			{
				ItemObjectInfo itemObjInfo = ItemManager.GetInstance().GetItemAt((ItemStorageType)this.mParam.group, this.mParam.index);
				ItemTypeInfo itemInfo = null;
				ItemStrengthenInfo strengthenCurInfo = null;
				ItemStrengthenInfo strengthenNextInfo = null;
				if (null != itemObjInfo)
				{
					itemInfo = ItemManager.GetInstance().GetItemInfoByID(itemObjInfo.type_idx);
					Actor localPlayer = Game.GetInstance().GetLocalPlayer();
					int vocationType = 0;
					if (null != itemInfo && null != localPlayer)
					{
						vocationType = (int)localPlayer.ActorAttribute.vocation_type;
						// Pet equipment uses the vocation 0 row of the strengthen table rather
						// than the player's vocation.
						if (2 == this.mParam.group)
						{
							vocationType = 0;
						}
						strengthenCurInfo = ItemManager.GetInstance().GetItemStrenthenInfo(vocationType, itemObjInfo.strengthen_up_level);
						// The next level is strengthen_up_level + 1 cast to byte. At level 50 this
						// row goes unused, because the cost branch below stops at 50.
						strengthenNextInfo = ItemManager.GetInstance().GetItemStrenthenInfo(vocationType, (byte)(itemObjInfo.strengthen_up_level + 1));
					}
					this.ThisItem.udo.Param.id = itemObjInfo.type_idx;
				}
				ItemManager.SetItemAt(this.ThisItem, itemObjInfo);
				ItemManager.SetItemLabelAt(this.ThisItemLabel, itemObjInfo);
				if (null != this.LabelInfo && null != itemInfo)
				{
					string costText = "";
					string attrText = "";
					// Level 50 is the cap used here and in both strengthen buttons. At the cap
					// mCost is not refreshed and keeps the cost of the last item shown below it.
					if (itemObjInfo.strengthen_up_level >= 50)
					{
						costText = "已经强化到最高等级";
					}
					else if (null != strengthenNextInfo)
					{
						this.mCost = strengthenNextInfo.elems[(int)itemInfo.sub_type].cost_silver;
						costText = string.Format("强化消耗:  [c8c800]{0}银币[-]", this.mCost);
					}
					// Lists up to three static attributes, skipping zero values. Each shows the
					// base value plus the current level's bonus; example: a base of 120 with a
					// bonus_value of 30 shows +150. Without a current-level row, only the base
					// value is shown.
					for (int i = 0; i < 3; i++)
					{
						if (0 != itemInfo.static_attribute[i].value)
						{
							int attrValue = itemInfo.static_attribute[i].value;
							if (null != strengthenCurInfo)
							{
								attrValue += strengthenCurInfo.elems[(int)itemInfo.sub_type].bonus_value;
							}
							string attrLine = string.Format("{0}      [c8c800]+{1}[-]", ItemManager.GetAuraName(itemInfo.static_attribute[i].item_mod_idx), attrValue);
							if ("" != attrText)
							{
								attrText = string.Format("{0}\n{1}", attrText, attrLine);
							}
							else
							{
								attrText = attrLine;
							}
						}
					}
					// Attributes and the cost line are joined by a newline, so an item with no
					// listed attributes shows a blank first line before the cost.
					string infoText = string.Format("{0}\n{1}", attrText, costText);
					this.LabelInfo.text = infoText;
				}
			}
			else
			{
				ItemManager.SetItemAt(this.ThisItem, null);
				ItemManager.SetItemLabelAt(this.ThisItemLabel, null);
				if (null != this.LabelInfo)
				{
					this.LabelInfo.text = null;
				}
				this.ThisItem.udo.Param.id = 0U;
			}
			this.UpdateEffect();
		}

		/// <summary>
		/// Restores the tab named by mTransformState when the window is reset. State 1 refreshes
		/// both equipment lists and sets mPrePage to ushort.MaxValue, which forces OnPropPageChange
		/// to pick a fresh selection. State 2 redraws the headers and panels for the compound tab
		/// and refreshes its current page. State 3 only switches the reel side back to the player.
		/// </summary>
		protected override void ResetVar()
		{
			if (this.mTransformState == 1)
			{
				// mCost is zeroed so the silver check in OnClickStrengthenButton starts from no
				// cost until UpdateSelectedItemInfo sets it.
				this.mCost = 0U;
				this.mPrePage = ushort.MaxValue;
				this.UpdatePlayerProps();
				this.UpdatePetProps();
				if (null != this.mScrollPanel)
				{
					this.OnPropPageChange(this.mScrollPanel.Page);
				}
			}
			else if (this.mTransformState == 2)
			{
				if (null != this.SpriteStrength)
				{
					this.SpriteStrength.spriteName = UIStrengthenWindow.PageIconGray;
				}
				if (null != this.SpriteCompound)
				{
					this.SpriteCompound.spriteName = UIStrengthenWindow.PageIconSelect;
				}
				if (null != this.SpriteChangeReel)
				{
					this.SpriteChangeReel.spriteName = UIStrengthenWindow.PageIconGray;
				}
				this.TransformStrength.gameObject.SetActive(false);
				this.TransformCompound.gameObject.SetActive(true);
				this.TransformChangeReel.gameObject.SetActive(false);
				this.mPreComPage = ushort.MaxValue;
				if (null != UIStrengthenWindow.mComScrollPanel)
				{
					this.OnComPropPageChange(UIStrengthenWindow.mComScrollPanel.Page);
				}
			}
			else if (this.mTransformState == 3)
			{
				this.mCurReelPlayerOrPet = 1;
			}

		}

		/// <summary>
		/// Fills the compound cells for the player (cells 0..5) or the pet (cells 6..11) from the
		/// matching equipment group, then shows the material list for preComIndex. If preComIndex
		/// is already set the selection is kept; if it is -1 a new one is chosen. Each filled cell
		/// gets a colored level text, plus the havenreel flag icon when the first material of its
		/// compound recipe is in the bag.
		/// </summary>
		protected void InitComInfoUI(ItemStorageType storage_type)
		{
			if (storage_type == ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT)
			{
				// ComWeapenState is static and records which side is shown: 1 for player, 2 for
				// pet. It also sets the cell range, since end is 6 * state.
				UIStrengthenWindow.ComWeapenState = 1;
			}
			else
			{
				UIStrengthenWindow.ComWeapenState = 2;
			}
			ItemObjectInfo[] group = ItemManager.GetInstance().GetGroup(storage_type);
			if (group == null)
			{
				return;
			}
			// All twelve selection highlights are hidden first, so that only preComIndex is marked
			// again at the end.
			for (byte b = 0; b < 12; b += 1)
			{
				this.ComWeapenSprite[(int)b].gameObject.SetActive(false);
			}
			// Keeps the current selection and only redraws the cells of the shown side; the level
			// text in this branch uses need_level.
			if (UIStrengthenWindow.preComIndex != -1)
			{
				int slotIndex = 0;
				int groupIndex = 0;
				// end is 6 for the player and 12 for the pet. Pet slots 6..11 read group entries
				// 0..5 through groupIndex = slotIndex - 6.
				int end = 6 * UIStrengthenWindow.ComWeapenState;
				if (UIStrengthenWindow.ComWeapenState == 1)
				{
					slotIndex = 0;
				}
				else if (UIStrengthenWindow.ComWeapenState == 2)
				{
					slotIndex = 6;
				}
				while (slotIndex < end)
				{
					if (UIStrengthenWindow.ComWeapenState == 2)
					{
						groupIndex = slotIndex - 6;
					}
					else
					{
						groupIndex = slotIndex;
					}
					this.ComWeapenTexFlag[slotIndex].mainTexture = null;
					ItemManager.SetItemAt(this.ComPlayerItems[slotIndex], group[groupIndex]);
					if (null != group[groupIndex])
					{
						ItemTypeInfo itemInfoByID = ItemManager.GetInstance().GetItemInfoByID(group[groupIndex].type_idx);
						string levelText = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(itemInfoByID.quality), itemInfoByID.need_level);
						this.ComWeapenLevelFlag[slotIndex].text = levelText;
						ItemCompoundInfo compoundInfoBySrcWeaponID = ItemManager.GetInstance().GetCompoundInfoBySrcWeaponID(group[groupIndex].type_idx);
						if (compoundInfoBySrcWeaponID != null)
						{
							ItemTypeInfo materialInfo = ItemManager.GetInstance().GetItemInfoByID(compoundInfoBySrcWeaponID.elems[0].item_id);
							// A recipe whose first material is missing from the item table ends
							// the whole method, so the remaining cells and the material list are
							// not redrawn.
							if (null == materialInfo)
							{
								return;
							}
							int itemCount = ItemManager.GetInstance().GetItemCount(materialInfo.type_idx);
							if (itemCount > 0)
							{
								ItemManager.GetInstance().GetItemIcon(this.ComWeapenTexFlag[slotIndex], "havenreel");
							}
						}
					}
					slotIndex++;
				}
			}
			else
			{
				// Fresh selection: the first filled cell of the shown side. Example: on the pet
				// side with slot 0 empty and slot 1 filled, preComIndex becomes 7. If the side is
				// empty it stays -1. In this branch the level text uses item_level.
				UIStrengthenWindow.preComIndex = -1;
				if (UIStrengthenWindow.ComWeapenState == 1)
				{
					for (int i = 0; i < 6; i++)
					{
						if (group[i] != null)
						{
							UIStrengthenWindow.preComIndex = i;
							break;
						}
					}
				}
				else if (UIStrengthenWindow.ComWeapenState == 2)
				{
					for (int i = 6; i < 12; i++)
					{
						if (group[i - 6] != null)
						{
							UIStrengthenWindow.preComIndex = i;
							break;
						}
					}
				}
				int groupIndex = 0;
				int slotIndex = 0;
				int end = 6 * UIStrengthenWindow.ComWeapenState;
				if (UIStrengthenWindow.ComWeapenState == 1)
				{
					slotIndex = 0;
				}
				else if (UIStrengthenWindow.ComWeapenState == 2)
				{
					slotIndex = 6;
				}
				while (slotIndex < end)
				{
					if (UIStrengthenWindow.ComWeapenState == 2)
					{
						groupIndex = slotIndex - 6;
					}
					else
					{
						groupIndex = slotIndex;
					}
					this.ComWeapenTexFlag[slotIndex].mainTexture = null;
					ItemManager.SetItemAt(this.ComPlayerItems[slotIndex], group[groupIndex]);
					if (null != group[groupIndex])
					{
						ItemTypeInfo itemInfoByID = ItemManager.GetInstance().GetItemInfoByID(group[groupIndex].type_idx);
						string levelText = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(itemInfoByID.quality), itemInfoByID.item_level);
						this.ComWeapenLevelFlag[slotIndex].text = levelText;
						ItemCompoundInfo compoundInfoBySrcWeaponID = ItemManager.GetInstance().GetCompoundInfoBySrcWeaponID(group[groupIndex].type_idx);
						if (compoundInfoBySrcWeaponID != null)
						{
							ItemTypeInfo materialInfo = ItemManager.GetInstance().GetItemInfoByID(compoundInfoBySrcWeaponID.elems[0].item_id);
							if (null == materialInfo)
							{
								return;
							}
							int itemCount = ItemManager.GetInstance().GetItemCount(materialInfo.type_idx);
							if (itemCount > 0)
							{
								ItemManager.GetInstance().GetItemIcon(this.ComWeapenTexFlag[slotIndex], "havenreel");
								// While preComIndex is 0, a cell whose first material is owned
								// takes over the selection; once the index moves off 0, no later
								// cell changes it. On the pet side preComIndex is never 0 here, so
								// this does not apply.
								if (UIStrengthenWindow.preComIndex == 0)
								{
									if (UIStrengthenWindow.ComWeapenState == 1)
									{
										UIStrengthenWindow.preComIndex = groupIndex;
									}
									else if (UIStrengthenWindow.ComWeapenState == 2)
									{
										UIStrengthenWindow.preComIndex = groupIndex + 6;
									}
								}
							}
						}
					}
					slotIndex++;
				}
			}
			if (UIStrengthenWindow.preComIndex != -1)
			{
				this.ComWeapenSprite[UIStrengthenWindow.preComIndex].gameObject.SetActive(true);
			}
			// preComIndex is still in cell numbering, 0..11 or -1; UpdateComPlayerMaterial
			// converts pet cells back to group indices.
			this.UpdateComPlayerMaterial(storage_type, UIStrengthenWindow.preComIndex);
		}

		/// <summary>
		/// Shows the compound recipe for the selected source weapon: six material rows with icon,
		/// colored name and owned/needed count, plus the destination item's name, level text and
		/// icon. mbEnoughMaterial starts true and is cleared when nothing is selected or any
		/// material count falls short. OnClickCompoundButton refuses to send while it is false.
		/// </summary>
		protected void UpdateComPlayerMaterial(ItemStorageType storage_type, int _selectParam)
		{
			this.mbEnoughMaterial = true;
			if (storage_type == ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT)
			{
				this.ComLabelActor.text = "人      物";
				UIStrengthenWindow.ComWeapenState = 1;
			}
			else
			{
				this.ComLabelActor.text = "宠      物";
				UIStrengthenWindow.ComWeapenState = 2;
				// Pet cells arrive as 6..11 and are shifted to group indices 0..5; example: cell 8
				// becomes 2.
				if (_selectParam >= 6)
				{
					_selectParam -= 6;
				}
			}
			// Values outside -1..5 return before anything is cleared, so the previous material list
			// stays on screen.
			if ((-1 > _selectParam || _selectParam > 5))
			{
				return;
			}
			ItemObjectInfo[] group = ItemManager.GetInstance().GetGroup(storage_type);
			if (group == null)
			{
				return;
			}
			// -1 means no source weapon. The rows and destination are cleared, mDstID is zeroed
			// and the compound button is blocked.
			if (_selectParam == -1)
			{
				for (int i = 0; i < 6; i++)
				{
					this.ComMaterialItemInfo[i].icon.mainTexture = null;
					this.ComMaterialItemInfo[i].name.text = "";
					this.ComMaterialItemInfo[i].count.text = "";
					this.ComMaterialItemInfo[i].movebtn.Param = null;
				}
				this.ComDstWeapenName.text = "";
				this.ComDstWeapenLevel.text = "";
				this.ComDstWeapenTex.mainTexture = null;
				this.mDstID = 0U;
				this.mbEnoughMaterial = false;
			}
			else
			{
				// The rows are cleared before any early return below, so a missing weapon or
				// recipe leaves an empty list rather than stale rows.
				for (int i = 0; i < 6; i++)
				{
					this.ComMaterialItemInfo[i].icon.mainTexture = null;
					this.ComMaterialItemInfo[i].name.text = "";
					this.ComMaterialItemInfo[i].count.text = "";
					this.ComMaterialItemInfo[i].movebtn.Param = null;
				}
				this.ComDstWeapenName.text = "";
				this.ComDstWeapenLevel.text = "";
				this.ComDstWeapenTex.mainTexture = null;
				if (group[_selectParam] == null)
				{
					return;
				}
				ItemCompoundInfo compoundInfoBySrcWeaponID = ItemManager.GetInstance().GetCompoundInfoBySrcWeaponID(group[_selectParam].type_idx);
				if (compoundInfoBySrcWeaponID == null)
				{
					return;
				}
				for (int i = 0; i < 6; i++)
				{
					ItemTypeInfo materialInfo = ItemManager.GetInstance().GetItemInfoByID(compoundInfoBySrcWeaponID.elems[i].item_id);
					if (materialInfo == null)
					{
						return;
					}
					ItemManager.GetInstance().GetItemIcon(this.ComMaterialItemInfo[i].icon, materialInfo.icon);
					string nameText = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(materialInfo.quality), materialInfo.name);
					this.ComMaterialItemInfo[i].name.text = nameText;
					int item_amount = (int)compoundInfoBySrcWeaponID.elems[i].item_amount;
					int itemCount = ItemManager.GetInstance().GetItemCount(materialInfo.type_idx);
					string countColor = "";
					// A short material turns its owned count red. Example: owning 3 of 5 gives
					// [ff0000]3[-]/5 and blocks compounding; owning 7 of 5 gives 7[-]/5.
					if (itemCount < item_amount)
					{
						countColor = "[ff0000]";
						this.mbEnoughMaterial = false;
					}
					this.ComMaterialItemInfo[i].count.text = string.Format("{0}{1}[-]/{2}", countColor, itemCount, item_amount);
					ItemTypeInfo srcWeaponInfo = ItemManager.GetInstance().GetItemInfoByID(group[_selectParam].type_idx);
					if (srcWeaponInfo != null && null != this.ComMaterialItemInfo[i].movebtn)
					{
						// The row's Param becomes the material's instanceid, which OnClickGoButton
						// casts to uint.
						this.ComMaterialItemInfo[i].movebtn.Param = materialInfo.instanceid;
					}
				}
				// The destination is found by the first material's id and the local actor's
				// vocation. Its compound_id becomes mDstID, which OnClickCompoundButton and
				// OnClickThisComItem use.
				ItemCompoundInfo compoundInfoBySrcID = ItemManager.GetInstance().GetCompoundInfoBySrcID(compoundInfoBySrcWeaponID.elems[0].item_id, DBActor.LocalActorInfo.vocation_type);
				if (compoundInfoBySrcID == null)
				{
					return;
				}
				this.mDstID = compoundInfoBySrcID.compound_id;
				ItemTypeInfo dstWeaponInfo = ItemManager.GetInstance().GetItemInfoByID(compoundInfoBySrcID.compound_id);
				if (dstWeaponInfo == null)
				{
					return;
				}
				string dstName = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(dstWeaponInfo.quality), dstWeaponInfo.name);
				this.ComDstWeapenName.text = dstName;
				// The level text comes from the item found by the second element's id, at its
				// strengthen level minus 5 with a floor of 0. Example: 12 gives 7 and 3 gives 0.
				// Without such an item, the level 0 text is shown.
				ItemObjectInfo item = ItemManager.GetInstance().GetItem(compoundInfoBySrcID.elems[1].item_id);
				if (item != null)
				{
					byte dstLevel = (byte)Mathf.Max((int)item.strengthen_up_level - 5, 0);
					this.ComDstWeapenLevel.text = ItemManager.GetInstance().GetStrengthenNickNameByLevel(dstLevel);
				}
				else
				{
					this.ComDstWeapenLevel.text = ItemManager.GetInstance().GetStrengthenNickNameByLevel(0);
				}
				ItemManager.GetInstance().GetItemIcon(this.ComDstWeapenTex, dstWeaponInfo.icon);
			}
		}

		/// <summary>
		/// Index i here is the slot number. PlayerItems and PlayerLabels were stored by slot in
		/// InitUI, so each group entry lands in its own display position.
		/// </summary>
		protected void UpdatePlayerProps()
		{
			ItemObjectInfo[] group = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
			if (null == group)
			{
				return;
			}
			for (int i = 0; i < 6; i++)
			{
				ItemManager.SetItemAt(this.PlayerItems[i], group[i]);
				ItemManager.SetItemLabelAt(this.PlayerLabels[i], group[i]);
			}
		}

		/// <summary>
		/// Same as UpdatePlayerProps, but for the pet equipment group and the pet cells.
		/// </summary>
		protected void UpdatePetProps()
		{
			ItemObjectInfo[] group = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
			if (null == group)
			{
				return;
			}
			for (int i = 0; i < 6; i++)
			{
				ItemManager.SetItemAt(this.PetItems[i], group[i]);
				ItemManager.SetItemLabelAt(this.PetLabels[i], group[i]);
			}
		}

		/// <summary>
		/// Clicks on empty cells, whose Param id is 0, are ignored. Otherwise the old highlight at
		/// preComIndex is hidden and the clicked one shown, and the material list is rebuilt for
		/// the clicked cell. preComIndex is updated last, to the clicked index 0..11.
		/// </summary>
		protected void OnClickComItem(UIMyDragObject caller)
		{
			if (null == caller || null == caller.Param || 0U == caller.Param.id)
			{
				return;
			}
			this.mComParam = caller.Param;
			this.ComWeapenSprite[UIStrengthenWindow.preComIndex].gameObject.SetActive(false);
			this.ComWeapenSprite[(int)caller.Param.index].gameObject.SetActive(true);
			if (UIStrengthenWindow.ComWeapenState == 1)
			{
				this.UpdateComPlayerMaterial(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, (int)caller.Param.index);
			}
			else
			{
				this.UpdateComPlayerMaterial(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT, (int)caller.Param.index);
			}
			UIStrengthenWindow.preComIndex = (int)this.mComParam.index;
		}

		/// <summary>
		/// Opens the shared item popup for the compound destination. The group and index come from
		/// the last clicked source cell, and the id is mDstID.
		/// </summary>
		protected void OnClickThisComItem(UIMyDragObject caller)
		{
			if (null == this.mComParam)
			{
				return;
			}
			UIPropPopUpDlg propPopUpWindow = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			propPopUpWindow.CallerPos = caller.transform.position;
			propPopUpWindow.CallerSize = caller.Size;
			propPopUpWindow.baseParam = this.mComParam;
			propPopUpWindow.Param.group = this.mComParam.group;
			propPopUpWindow.Param.index = this.mComParam.index;
			propPopUpWindow.Param.id = this.mDstID;
			propPopUpWindow.ShowCommon();
		}

		/// <summary>
		/// Clearing mIsReturnShow makes the next compound page change start a fresh selection.
		/// </summary>
		protected void OnClickCloseButton()
		{
			this.Hide();
			UIStrengthenWindow.mIsReturnShow = false;
		}

		/// <summary>
		/// Does nothing if the strengthen tab is already shown. Otherwise it resets mPrePage so
		/// OnPropPageChange picks a new selection from the refreshed lists.
		/// </summary>
		protected void OnClickStrengthenPageButton()
		{
			if (this.mTransformState != 1)
			{
				if (null != this.SpriteStrength)
				{
					this.SpriteStrength.spriteName = UIStrengthenWindow.PageIconSelect;
				}
				if (null != this.SpriteCompound)
				{
					this.SpriteCompound.spriteName = UIStrengthenWindow.PageIconGray;
				}
				if (null != this.SpriteChangeReel)
				{
					this.SpriteChangeReel.spriteName = UIStrengthenWindow.PageIconGray;
				}
				this.TransformStrength.gameObject.SetActive(true);
				this.TransformCompound.gameObject.SetActive(false);
				this.TransformChangeReel.gameObject.SetActive(false);
				this.mTransformState = 1;
				this.mPrePage = ushort.MaxValue;
				this.UpdatePlayerProps();
				this.UpdatePetProps();
				if (null != this.mScrollPanel)
				{
					this.OnPropPageChange(this.mScrollPanel.Page);
				}
			}
		}

		/// <summary>
		/// Unlike the strengthen tab, this runs even when the compound tab is already shown.
		/// Setting preComIndex to -1 and mPreComPage to ushort.MaxValue makes InitComInfoUI choose
		/// a fresh selection.
		/// </summary>
		protected void OnClickCompoundPageButton()
		{

			if (null != this.SpriteStrength)
			{
				this.SpriteStrength.spriteName = UIStrengthenWindow.PageIconGray;
			}
			if (null != this.SpriteCompound)
			{
				this.SpriteCompound.spriteName = UIStrengthenWindow.PageIconSelect;
			}
			if (null != this.SpriteChangeReel)
			{
				this.SpriteChangeReel.spriteName = UIStrengthenWindow.PageIconGray;
			}
			this.TransformStrength.gameObject.SetActive(false);
			this.TransformCompound.gameObject.SetActive(true);
			this.TransformChangeReel.gameObject.SetActive(false);
			this.mTransformState = 2;
			UIStrengthenWindow.preComIndex = -1;
			this.mPreComPage = ushort.MaxValue;
			if (null != UIStrengthenWindow.mComScrollPanel)
			{
				this.OnComPropPageChange(UIStrengthenWindow.mComScrollPanel.Page);
			}
		}

		protected void OnClickChangeReelPageButton()
		{
		}

		/// <summary>
		/// Only scrolls the panel. The selection and caption are updated in OnPropPageChange, which
		/// is registered as the panel's page change callback.
		/// </summary>
		protected void OnClickPlayerPageButton()
		{
			if (null != this.mScrollPanel)
			{
				this.mScrollPanel.ScrollToPage(0);
			}
		}

		protected void OnClickPetPageButton()
		{
			if (null != this.mScrollPanel)
			{
				this.mScrollPanel.ScrollToPage(1);
			}
		}

		/// <summary>
		/// Clearing mIsReturnShow before scrolling makes OnComPropPageChange reset preComIndex for
		/// the new page.
		/// </summary>
		protected void OnClickComPlayerPageButton()
		{
			UIStrengthenWindow.mIsReturnShow = false;
			if (null != UIStrengthenWindow.mComScrollPanel)
			{
				UIStrengthenWindow.mComScrollPanel.ScrollToPage(0);
			}
		}

		protected void OnClickComPetPageButton()
		{
			UIStrengthenWindow.mIsReturnShow = false;
			if (null != UIStrengthenWindow.mComScrollPanel)
			{
				UIStrengthenWindow.mComScrollPanel.ScrollToPage(1);
			}
		}

		/// <summary>
		/// Checks run in this order before a request is sent: a slot is selected, silver covers
		/// mCost, the item is below level 50, a player item's strengthen level is below the actor's
		/// level, and a pet item's is below the pet's level. Example: at actor level 30, an item at
		/// strengthen 30 is refused but 29 is allowed. If the item lookup fails, the level checks
		/// are skipped and the request is still sent.
		/// </summary>
		protected void OnClickStrengthenButton()
		{
			if (null == this.mParam)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(4U);
				return;
			}
			int silver = (int)Game.GetInstance().GetLocalPlayer().ActorAttribute.silver;
			// mCost is widened through ulong to long before the comparison with the signed silver,
			// so a large uint cost is never read as negative.
			if ((long)((ulong)this.mCost) > (long)silver)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(1U);
				return;
			}
			if (null != this.mParam)
			{
				ItemObjectInfo itemObjInfo = ItemManager.GetInstance().GetItemAt((ItemStorageType)this.mParam.group, this.mParam.index);
				if (null != itemObjInfo)
				{
					if (50 <= itemObjInfo.strengthen_up_level)
					{
						UINotifyMessageManager.GetInstance().ShowMessage(6U);
						return;
					}
					if (1 == this.mParam.group && DBActor.LocalActorInfo.level <= (int)itemObjInfo.strengthen_up_level)
					{
						UINotifyMessageManager.GetInstance().ShowMessage(7U);
						return;
					}
					if (2 == this.mParam.group && null != PetManager.GetInstance().PetInfo && (int)itemObjInfo.strengthen_up_level >= PetManager.GetInstance().PetInfo.level)
					{
						UINotifyMessageManager.GetInstance().ShowMessage(49U);
						return;
					}
				}
				ItemManager.SendReqItemStrengthenUp(this.mParam.group, this.mParam.index);
			}
		}

		/// <summary>
		/// Param holds the material instanceid set by UpdateComPlayerMaterial; empty rows have null
		/// and are ignored. The main map window's compound callback is set before GotoNeedInst is
		/// called with that id, and then this window hides.
		/// </summary>
		protected void OnClickGoButton(UIButton caller)
		{
			if (null == caller.Param)
			{
				return;
			}
			UIMainmapWindow.OnShowCompoundWindowCallback = new UIMainmapWindow.deleOnShowCompoundWindow(UIMainmapWindow.OnStaticClickCompoundBtn);
			UIMainmapWindow uimainmapWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
			uimainmapWindow.GotoNeedInst((uint)caller.Param);
			this.Hide();
		}

		/// <summary>
		/// Blocked while mbEnoughMaterial is false. Player equipment needs the actor's level to
		/// reach need_level and pet equipment needs the pet's level to reach it; other main types
		/// are sent without a level check. The request uses mDstID from UpdateComPlayerMaterial.
		/// </summary>
		protected void OnClickCompoundButton()
		{
			if (!this.mbEnoughMaterial)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(8U);
				return;
			}
			ItemTypeInfo itemInfoByID = ItemManager.GetInstance().GetItemInfoByID(this.mDstID);
			if (null == itemInfoByID)
			{
				return;
			}
			switch ((ItemMainType)itemInfoByID.main_type)
			{
			case ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT:
			{
				Actor localPlayer = Game.GetInstance().GetLocalPlayer();
				if (null == localPlayer)
				{
					return;
				}
				if ((int)itemInfoByID.need_level > (int)localPlayer.ActorAttribute.level)
				{
					UINotifyMessageManager.GetInstance().ShowMessage(97U);
					return;
				}
				break;
			}
			case ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT:
			{
				PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;
				if (null == petInfo)
				{
					return;
				}
				if ((int)itemInfoByID.need_level > petInfo.level)
				{
					UINotifyMessageManager.GetInstance().ShowMessage(98U);
					return;
				}
				break;
			}
			}
			ItemManager.SendReqItemCompound(this.mDstID, 1);
		}

		/// <summary>
		/// The page shown on the strengthen scroll panel picks player or pet equipment, with player
		/// as the default when there is no panel. The next-level cost of every item below level 50
		/// is summed using the player's vocation. Example: two items costing 200 and 350 silver
		/// need 550. An empty page and a fully capped page each get their own message before the
		/// silver check.
		/// </summary>
		protected void OnClickStrengthenAllButton()
		{
			ItemStorageType type = ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT;
			if (null != this.mScrollPanel)
			{
				type = ((this.mScrollPanel.Page != 0) ? ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT : ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
			}
			ItemObjectInfo[] group = ItemManager.GetInstance().GetGroup(type);
			if (null == group)
			{
				return;
			}
			Actor localPlayer = Game.GetInstance().GetLocalPlayer();
			uint totalCost = 0U;
			bool pageEmpty = true;
			bool allMaxed = true;
			ItemTypeInfo itemInfoByID;
			ItemStrengthenInfo itemStrenthenInfo;
			foreach (ItemObjectInfo itemObjectInfo in group)
			{
				if (null != itemObjectInfo)
				{
					// pageEmpty stays true only if the page has no items. allMaxed stays true
					// only if every item is at level 50.
					pageEmpty = false;
					if (itemObjectInfo.strengthen_up_level < 50)
					{
						allMaxed = false;
						itemInfoByID = ItemManager.GetInstance().GetItemInfoByID(itemObjectInfo.type_idx);
						itemStrenthenInfo = ItemManager.GetInstance().GetItemStrenthenInfo((int)localPlayer.ActorAttribute.vocation_type, (byte)(itemObjectInfo.strengthen_up_level + 1));
						if (null != itemInfoByID && null != itemStrenthenInfo)
						{
							totalCost += itemStrenthenInfo.elems[(int)itemInfoByID.sub_type].cost_silver;
						}
					}
				}
			}
			if (pageEmpty)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(4U);
				return;
			}
			if (allMaxed)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(5U);
				return;
			}
			int silver = (int)localPlayer.ActorAttribute.silver;
			if ((long)((ulong)totalCost) > (long)silver)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(1U);
				return;
			}
			// Sends mParam's group with index 65535 in place of a slot number.
			ItemManager.SendReqItemStrengthenUp(this.mParam.group, 65535);
		}

		protected void OnClickThisItem(UIMyDragObject caller)
		{
			if (null == this.mParam)
			{
				return;
			}
			UIPropPopUpDlg propPopUpWindow = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			propPopUpWindow.CallerPos = caller.transform.position;
			propPopUpWindow.CallerSize = caller.Size;
			propPopUpWindow.baseParam = this.mParam;
			propPopUpWindow.Param.group = this.mParam.group;
			propPopUpWindow.Param.index = this.mParam.index;
			propPopUpWindow.Param.id = this.mParam.id;
			propPopUpWindow.ShowCommon();
		}

		/// <summary>
		/// Ignores empty cells and clicks that ended a drag. The clicked Param becomes mParam
		/// before the item is looked up, so a failed lookup still leaves the slot selected but
		/// skips the popup and the preview refresh.
		/// </summary>
		protected void OnClickItem(UIMyDragObject caller)
		{
			if (null == caller || null == caller.Param || 0U == caller.Param.id)
			{
				return;
			}
			if (caller.HasDraged)
			{
				return;
			}
			this.mParam = caller.Param;
			ItemObjectInfo itemAt = ItemManager.GetInstance().GetItemAt((ItemStorageType)this.mParam.group, this.mParam.index);
			if (null == itemAt)
			{
				return;
			}

				UIPropPopUpDlg propPopUpWindow = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
				propPopUpWindow.Param = this.mParam;
				propPopUpWindow.CallerPos = caller.transform.position;
				propPopUpWindow.CallerSize = caller.Size;
				propPopUpWindow.ShowCommon();



			this.UpdateSelectedItemInfo();
		}

		/// <summary>
		/// Called by ItemManager when items change. On the strengthen tab it refreshes the changed
		/// group and re-runs OnPropPageChange, which keeps the current selection because the page
		/// and mParam are unchanged. On the compound tab it rebuilds the side named by
		/// ComWeapenState and keeps preComIndex if it is set.
		/// </summary>
		protected void OnPropChange(ItemStorageType group, ushort page)
		{
			if (this.mTransformState == 1)
			{
				if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == group)
				{
					this.UpdatePlayerProps();
				}
				else if (ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == group)
				{
					this.UpdatePetProps();
				}
				if (null != this.mScrollPanel)
				{
					this.OnPropPageChange(this.mScrollPanel.Page);
				}
			}
			else if (this.mTransformState == 2)
			{
				if (UIStrengthenWindow.ComWeapenState == 1)
				{
					this.InitComInfoUI(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
				}
				else
				{
					this.InitComInfoUI(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
				}
			}
		}

		/// <summary>
		/// Page 0 is the player side and page 1 the pet side; any other page only updates
		/// mPreComPage. preComIndex is reset to -1 unless mIsReturnShow is set, in which case the
		/// earlier selection carries over.
		/// </summary>
		protected void OnComPropPageChange(ushort page)
		{
			this.mPreComPage = page;
			switch (page)
			{
			case 0:
				if (!UIStrengthenWindow.mIsReturnShow)
				{
					UIStrengthenWindow.preComIndex = -1;
				}
				this.InitComInfoUI(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
				this.ComLabelActor.text = "人      物";
				break;
			case 1:
				if (!UIStrengthenWindow.mIsReturnShow)
				{
					UIStrengthenWindow.preComIndex = -1;
				}
				this.InitComInfoUI(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
				this.ComLabelActor.text = "宠      物";
				break;
			}
		}

		/// <summary>
		/// If the page is unchanged and a slot is selected, only the preview is refreshed.
		/// Otherwise the selection is cleared and the first filled slot in refe display order is
		/// chosen. Example: with player slot 2 empty and slot 4 filled, slot 4 is selected. If that
		/// slot has no drag object, the search stops with nothing selected. The caption is set on
		/// either path.
		/// </summary>
		protected void OnPropPageChange(ushort page)
		{
			if (this.mPrePage == page && null != this.mParam)
			{
				this.UpdateSelectedItemInfo();
			}
			else
			{
				this.mPrePage = page;
				ItemObjectInfo[] group = null;
				this.mParam = null;
				switch (page)
				{
				case 0:
					group = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
					if (null != group)
					{
						for (int i = 0; i < this.refe.Length; i++)
						{
							int slot = this.refe[i];
							if (null != group[slot])
							{
								if (!(null != this.PlayerItems[slot].udo))
								{
									break;
								}
								this.mParam = this.PlayerItems[slot].udo.Param;
								break;
							}
						}
					}
					break;
				case 1:
					group = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
					if (null != group)
					{
						for (int j = 0; j < 6; j++)
						{
							int slot = this.refe[j];
							if (null != group[slot])
							{
								if (!(null != this.PetItems[slot].udo))
								{
									break;
								}
								this.mParam = this.PetItems[slot].udo.Param;
								break;
							}
						}
					}
					break;
				}
				this.UpdateSelectedItemInfo();
			}	
				if (page == 0)
			{
				if (null != this.LabelStrengthActor)
				{
					this.LabelStrengthActor.text = "人     物";
				}
			}
			else if (1 == page && null != this.LabelStrengthActor)
			{
				this.LabelStrengthActor.text = "宠      物";
			}
		}

		#region  强化卷轴

		/// <summary>
		/// Both reel lists are set to null so that GetReelItems and CreateReelSlot build them
		/// again; CreateReelSlot returns early while mReelItemSlots is set.
		/// </summary>
		public void ClearReelData()
		{
			if (null != this.mReelItems)
			{
				this.mReelItems.Clear();
				this.mReelItems = null;
			}
			if (null != this.mReelItemSlots)
			{
				this.mReelItemSlots =null;
			}
		}

		/// <summary>
		/// Maps the pet level to a reel level band: 10..24 gives 15, 25..34 gives 25, 35..44 gives
		/// 35 and 45..54 gives 45. No pet, or a level outside 10..54, gives 0. Example: level 30
		/// gives 25.
		/// </summary>
		public byte GetReelLevelFromPetLevel()
		{
			PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;
			if (null == petInfo)
			{
				return 0;
			}
			int level = petInfo.level;
			if (level >= 10 && level <= 24)
			{
				return 15;
			}
			if (level >= 25 && level <= 34)
			{
				return 25;
			}
			if (level >= 35 && level <= 44)
			{
				return 35;
			}
			if (level >= 45 && level <= 54)
			{
				return 45;
			}
			return 0;
		}

		/// <summary>
		/// Uses the same banding as GetReelLevelFromPetLevel, applied to the local player's level;
		/// returns 0 when there is no player or no attribute object.
		/// </summary>
		public byte GetReelLevelFromActorLevel()
		{
			Actor localPlayer = Game.GetInstance().GetLocalPlayer();
			if (null == localPlayer || localPlayer.ActorAttribute == null)
			{
				return 0;
			}
			int level = (int)localPlayer.ActorAttribute.level;
			if (level >= 10 && level <= 24)
			{
				return 15;
			}
			if (level >= 25 && level <= 34)
			{
				return 25;
			}
			if (level >= 35 && level <= 44)
			{
				return 35;
			}
			if (level >= 45 && level <= 54)
			{
				return 45;
			}
			return 0;
		}

		/// <summary>
		/// Shows the first maxPage of the six page buttons and hides the rest; example: maxPage 2
		/// shows buttons 0 and 1.
		/// </summary>
		private void SetPageBtnObj(int maxPage)
		{
			for (int i = 0; i < 6; i++)
			{
				if (i < maxPage)
				{
					this.mPageBtnObj[i].SetActive(true);
				}
				else
				{
					this.mPageBtnObj[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Only UIMyButton callers carry a page number in IntParam; other buttons are ignored.
		/// </summary>
		private void OnClickReelPageIcon(UIButton caller)
		{
			UIMyButton uimyButton = caller as UIMyButton;
			if (null != this.mBagScrollPanel && null != uimyButton)
			{
				this.mBagScrollPanel.ScrollToPage((ushort)uimyButton.IntParam);
			}
		}

		/// <summary>
		/// Highlights the icon for the current page and greys out the other five.
		/// </summary>
		private void OnPageReelChange(ushort page)
		{
			for (int i = 0; i < 6; i++)
			{
				if (i != (int)page)
				{
					this.ReelPageIcons[i].spriteName = this.ReelPageIconGray;
				}
				else
				{
					this.ReelPageIcons[i].spriteName = this.ReelPageIconHighLight;
				}
			}
		}

		/// <summary>
		/// Rebuilds mReelItems from the inventory with drawing items whose sub_type and item_level
		/// match. Returns the page count at 16 items per page, with a minimum of 1. Example: 17
		/// items give 2 pages, 16 give 1, and none give 1.
		/// </summary>
		private int GetReelItems(byte subtype, byte itemlevel)
		{
			this.mReelItems = new List<ItemObjectInfo>();
			ItemManager instance = ItemManager.GetInstance();
			ItemObjectInfo[] group = instance.GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM);
			for (int i = 0; i < group.GetLength(0); i++)
			{
				if (group[i] != null)
				{
					ItemTypeInfo itemInfoByID = ItemManager.GetInstance().GetItemInfoByID(group[i].type_idx);
					if (null != itemInfoByID && (ItemMainType)itemInfoByID.main_type == ItemMainType.ITEM_MAIN_TYPE_DRAWING)
					{
						if (itemInfoByID.sub_type == subtype)
						{
							if (itemInfoByID.item_level == itemlevel)
							{
								ItemObjectInfo itemObjectInfo = group[i].Clone();
								this.mReelItems.Add(itemObjectInfo);
							}
						}
					}
				}
			}
			int count = this.mReelItems.Count;
			int pageCount = (count % 16 == 0) ? (count / 16) : (count / 16 + 1);
			if (pageCount == 0)
			{
				pageCount = 1;
			}
			return pageCount;
		}

		/// <summary>
		/// Returns at once if slots already exist, so ClearReelData must run first for a rebuild.
		/// Pages whose mBagPageObjs entry is null keep plain ItemElem objects with no UI.
		/// </summary>
		private void CreateReelSlot(int maxPage)
		{
			if (null != this.mReelItemSlots)
			{
				return;
			}
				// 16 slots per page, so 2 pages give 32 slots. Slot index is
				// page * 16 + position.
				int slotCount = 16 * maxPage;
				this.mReelItemSlots = new ItemManager.ItemElem[slotCount];
			for (int i = 0; i < slotCount; i++)
			{
				this.mReelItemSlots[i] = new ItemManager.ItemElem();
			}
			for (int j = 0; j < maxPage; j++)
			{
				if (null != this.mBagPageObjs[j])
				{
					for (int k = 0; k < 16; k++)
					{
						if (null != this.mItemPrefab)
						{
							GameObject itemObject = (GameObject)UnityEngine.Object.Instantiate(this.mItemPrefab);
							itemObject.name = "Item" + k;
							itemObject.transform.parent = this.mBagPageObjs[j].transform;
							itemObject.transform.localScale = Vector3.one;
							Vector3 localPosition = itemObject.transform.localPosition;
							localPosition.z = 0f;
							itemObject.transform.localPosition = localPosition;
							int slotIndex = j * 16 + k;
							this.mReelItemSlots[slotIndex].udo = itemObject.GetComponent<UIMyDragObject>();
							if (null != this.mReelItemSlots[slotIndex].udo)
							{
								this.mReelItemSlots[slotIndex].udo.Target = this.mBagPropObj.transform;
								this.mReelItemSlots[slotIndex].udo.Param.index = (ushort)slotIndex;
								// Assigned with = rather than +=, so OnClickReelBagItem replaces
								// any handler the drag object already had.
								this.mReelItemSlots[slotIndex].udo.OnClickCallBack = new UIMyDragObject.deleOnClick(this.OnClickReelBagItem);
							}
							this.mReelItemSlots[slotIndex].us = itemObject.GetComponentInChildren<UISprite>();
							if (null != this.mReelItemSlots[slotIndex].us)
							{
								this.mReelItemSlots[slotIndex].us.spriteName = ItemManager.ItemUnLockName;
							}
							this.mReelItemSlots[slotIndex].tex = itemObject.GetComponentInChildren<UITexture>();
							if (null != this.mReelItemSlots[slotIndex].tex)
							{
								this.mReelItemSlots[slotIndex].tex.gameObject.SetActive(false);
							}
							this.mReelItemSlots[slotIndex].label = itemObject.GetComponentInChildren<UILabel>();
						}
					}
					// Reposition runs after all 16 children are added, so the table lays them out
					// in one pass.
					this.mBagPageObjs[j].GetComponent<UITable>().Reposition();
				}
			}
		}

		/// <summary>
		/// Calls ClearAllChildWindow on each of the first maxPage bag pages. Pass the old page
		/// count, before mMaxReelPage is recomputed.
		/// </summary>
		private void DestroyReelSlot(int maxPage)
		{
			for (int i = 0; i < maxPage; i++)
			{
				UIManager.GetInstance().UIMain.ClearAllChildWindow(this.mBagPageObjs[i].transform);
			}
		}

		/// <summary>
		/// Only the four band levels set the label; any other mCurReelLevel leaves the previous
		/// text.
		/// </summary>
		public void RefreshReelLabelInfoUI()
		{
			if (this.mCurReelLevel == 15)
			{
				this.ReelLevelLabel.text = "15级装备卷轴";
			}
			else if (this.mCurReelLevel == 25)
			{
				this.ReelLevelLabel.text = "25级装备卷轴";
			}
			else if (this.mCurReelLevel == 35)
			{
				this.ReelLevelLabel.text = "35级装备卷轴";
			}
			else if (this.mCurReelLevel == 45)
			{
				this.ReelLevelLabel.text = "45级装备卷轴";
			}
		}

		/// <summary>
		/// Fills the equipment icons for the current side and reel level from the item table; entry
		/// i of the list goes to mReelEquipItems[i].
		/// </summary>
		public void RefreshReelEquipInfoUI()
		{
			DBItem dbItem = DBManager.GetInstance().GetDB<DBItem>();
			if (null == dbItem)
			{
				return;
			}
			List<ItemTypeInfo> reelItemsByLevelAndSubType = dbItem.GetReelItemsByLevelAndSubType(this.mCurReelPlayerOrPet, this.mCurReelLevel);
			for (ushort i = 0; i < reelItemsByLevelAndSubType.Count; i += 1)
			{
				ItemManager.GetInstance().GetItemIcon(this.mReelEquipItems[(int)i].icon, reelItemsByLevelAndSubType[(int)i].icon);
			}
		}

		/// <summary>
		/// Fills each bag slot from mReelItems at the same index and clears the slots past the end
		/// of the list.
		/// </summary>
		public void RefreshReelInfoUI()
		{
			int count = this.mReelItems.Count;
			int length = this.mReelItemSlots.GetLength(0);
			for (ushort i = 0; i < length; i += 1)
			{
				if ((int)i < count)
				{
					ItemManager.SetItemAt(this.mReelItemSlots[(int)i], this.mReelItems[(int)i]);
				}
				else
				{
					ItemManager.SetItemAt(this.mReelItemSlots[(int)i], null);
				}
			}
		}

		/// <summary>
		/// Remembers the clicked reel and opens the shared popup with a put-in button. Group 3 and
		/// index ushort.MaxValue are set in place of an equipment group and slot, and callbackVar1
		/// carries the bag slot index for OnClickItemReelPutBtn. The caller size is scaled by the
		/// window's local scale.
		/// </summary>
		private void OnClickReelBagItem(UIMyDragObject caller)
		{
			if (null == this.mReelItems || (int)caller.Param.index >= this.mReelItems.Count)
			{
				return;
			}
			ItemObjectInfo itemObjectInfo = this.mReelItems[(int)caller.Param.index];
			if (null == itemObjectInfo)
			{
				return;
			}
			this.mCurReelItem = itemObjectInfo;
			if (null == this.ReelPropPopUpDlg)
			{
				this.ReelPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			}
			if (null != this.ReelPropPopUpDlg)
			{
				this.ReelPropPopUpDlg.Param.group = 3;
				this.ReelPropPopUpDlg.Param.id = caller.Param.id;
				this.ReelPropPopUpDlg.Param.index = ushort.MaxValue;
				this.ReelPropPopUpDlg.Param.callbackVar1 = caller.Param.index;
				this.ReelPropPopUpDlg.CallerPos = caller.transform.position;
				this.ReelPropPopUpDlg.CallerSize = caller.Size;
				this.ReelPropPopUpDlg.CallerSize.x *= this.mUIObject.transform.localScale.x;
				this.ReelPropPopUpDlg.CallerSize.y *= this.mUIObject.transform.localScale.y;
				this.ReelPropPopUpDlg.ShowCommon("放 入", new UICommonWindowBase.deleOnClickButton(this.OnClickItemReelPutBtn));
			}
		}

		/// <summary>
		/// Hides the popup, then places the reel in the first of the four selection entries whose
		/// id is 0. That entry stores the reel's type_idx, its icon is shown, and the bag slot the
		/// reel came from is emptied on screen. The mReelItems list itself is not changed.
		/// </summary>
		private void OnClickItemReelPutBtn(object param)
		{
			if (null != this.ReelPropPopUpDlg)
			{
				this.ReelPropPopUpDlg.Hide();
			}
			if (null == this.mCurReelItem)
			{
				return;
			}
			byte freeEntry = 0;
			for (byte entry = 0; entry < 4; entry += 1)
			{
				if (this.mSelectedReelIdList[(int)entry] == 0U)
				{
					freeEntry = entry;
					break;
				}
			}
			if (freeEntry > 3)
			{
				UINotifyMessageManager.GetInstance().ShowMessage("已经选择了4 个");
				return;
			}
			ItemManager instance = ItemManager.GetInstance();
			ItemObjectInfo itemObjectInfo = this.mReelItems[(int)this.ReelPropPopUpDlg.Param.callbackVar1];
			ItemTypeInfo itemInfoByID = instance.GetItemInfoByID(itemObjectInfo.type_idx);
			if (null == itemInfoByID)
			{
				return;
			}
			this.mSelectedReelIdList[(int)freeEntry] = itemObjectInfo.type_idx;
			ItemManager.GetInstance().GetItemIcon(this.ReelHavenSelectInfo[(int)freeEntry].icon, itemInfoByID.icon);
			ItemManager.SetItemAt(this.mReelItemSlots[(int)this.ReelPropPopUpDlg.Param.callbackVar1], null);
		}

		/// <summary>
		/// caller.Param holds a selection entry 0..3. For a filled entry, this opens a popup with a
		/// take-off button whose callbackVar1 is the entry. The caller size comes from its
		/// BoxCollider, or 10 by 10 when it has none, and is scaled by the window's local scale.
		/// </summary>
		protected void OnClickHavenSelectReel(UIButton caller)
		{
			byte entry = (byte)caller.Param;
			uint reelId = this.mSelectedReelIdList[(int)entry];
			ItemManager instance = ItemManager.GetInstance();
			ItemTypeInfo itemInfoByID = instance.GetItemInfoByID(reelId);
			if (null == itemInfoByID)
			{
				return;
			}
			if (this.mSelectedReelIdList[(int)entry] != 0U)
			{
				if (null == this.SelectedReelPropPopUpDlg)
				{
					this.SelectedReelPropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
				}
				if (null != this.SelectedReelPropPopUpDlg)
				{
					this.SelectedReelPropPopUpDlg.Param.group = 3;
					this.SelectedReelPropPopUpDlg.Param.id = (uint)entry;
					this.SelectedReelPropPopUpDlg.Param.index = ushort.MaxValue;
					this.SelectedReelPropPopUpDlg.Param.callbackVar1 = entry;
					this.SelectedReelPropPopUpDlg.CallerPos = caller.transform.position;
					BoxCollider component = caller.GetComponent<BoxCollider>();
					if (null != component)
					{
						this.SelectedReelPropPopUpDlg.CallerSize = component.size;
					}
					else
					{
						this.SelectedReelPropPopUpDlg.CallerSize = new Vector3(10f, 10f, 0f);
					}
					this.SelectedReelPropPopUpDlg.CallerSize.x *= this.mUIObject.transform.localScale.x;
					this.SelectedReelPropPopUpDlg.CallerSize.y *= this.mUIObject.transform.localScale.y;
					this.SelectedReelPropPopUpDlg.ShowCommon("拆  下", new UICommonWindowBase.deleOnClickButton(this.OnClickItemReelPutDownBtn));
				}
			}
		}

		/// <summary>
		/// param is the selection entry. The entry is zeroed and its icon cleared, and every bag
		/// slot holding a reel of the same type is drawn again, stopping at the first null entry in
		/// mReelItems.
		/// </summary>
		private void OnClickItemReelPutDownBtn(object param)
		{
			if (null != this.ReelPropPopUpDlg)
			{
				this.ReelPropPopUpDlg.Hide();
			}
			byte entry = (byte)param;
			uint reelId = this.mSelectedReelIdList[(int)entry];
			ItemManager instance = ItemManager.GetInstance();
			ItemTypeInfo itemInfoByID = instance.GetItemInfoByID(reelId);
			if (null == itemInfoByID)
			{
				return;
			}
			this.mSelectedReelIdList[(int)entry] = 0U;
			ItemManager.GetInstance().GetItemIcon(this.ReelHavenSelectInfo[(int)entry].icon, (string)null);
			for (int i = 0; i < this.mReelItems.Count; i++)
			{
				if (null == this.mReelItems[i])
				{
					break;
				}
				ItemTypeInfo bagReelInfo = instance.GetItemInfoByID(this.mReelItems[i].type_idx);
				if (bagReelInfo.type_idx == reelId)
				{
					ItemManager.SetItemAt(this.mReelItemSlots[i], this.mReelItems[i]);
				}
			}
		}

		/// <summary>
		/// Switches the reel side to player (1) only when it is on pet (2), then redraws the
		/// equipment icons.
		/// </summary>
		protected void OnClickReelPlayerPageButton()
		{
			if (this.mCurReelPlayerOrPet == 2)
			{
				this.mCurReelPlayerOrPet = 1;		
				this.RefreshReelEquipInfoUI();
			}
		}

		/// <summary>
		/// Switches the reel side to pet (2) only when it is on player (1), then redraws the
		/// equipment icons.
		/// </summary>
		protected void OnClickReelPetPageButton()
		{
			if (this.mCurReelPlayerOrPet == 1)
			{
				this.mCurReelPlayerOrPet = 2;
				this.RefreshReelEquipInfoUI();
			}
		}

		/// <summary>
		/// Steps the reel level down by 10 within 15..45; example: 25 becomes 15. The old slots are
		/// destroyed with the old page count before ClearReelData runs. Then the items are
		/// recounted, the scroll panel is resized, and the slots, page icons and labels are rebuilt
		/// in that order.
		/// </summary>
		protected void OnClickReelLevelLeftButton()
		{
			if (this.mCurReelLevel > 15)
			{
				this.mCurReelLevel -= 10;
				this.DestroyReelSlot(this.mMaxReelPage);
				this.ClearReelData();
				if (null == this.mReelItems)
				{
					this.mMaxReelPage = this.GetReelItems(this.mCurReelPlayerOrPet, this.mCurReelLevel);
					this.mBagScrollPanel.PageNum = this.mMaxReelPage;
				}
				this.SetPageBtnObj(this.mMaxReelPage);
				this.CreateReelSlot(this.mMaxReelPage);
				this.OnPageReelChange(this.mBagScrollPanel.Page);
				this.RefreshReelLabelInfoUI();
				this.RefreshReelEquipInfoUI();
				this.RefreshReelInfoUI();
			}
		}

		/// <summary>
		/// Mirrors OnClickReelLevelLeftButton, stepping up by 10 while the level is below 45;
		/// example: 35 becomes 45.
		/// </summary>
		protected void OnClickReelLevelRightButton()
		{
			if (this.mCurReelLevel < 45)
			{
				this.mCurReelLevel += 10;
				this.DestroyReelSlot(this.mMaxReelPage);
				this.ClearReelData();
				if (null == this.mReelItems)
				{
					this.mMaxReelPage = this.GetReelItems(this.mCurReelPlayerOrPet, this.mCurReelLevel);
					this.mBagScrollPanel.PageNum = this.mMaxReelPage;
				}
				this.SetPageBtnObj(this.mMaxReelPage);
				this.CreateReelSlot(this.mMaxReelPage);
				this.OnPageReelChange(this.mBagScrollPanel.Page);
				this.RefreshReelLabelInfoUI();
				this.RefreshReelEquipInfoUI();
				this.RefreshReelInfoUI();
			}
		}

		/// <summary>
		/// caller.Param indexes the reel item list for the current side and level, and the chosen
		/// item's type_idx becomes mDstReelID for the exchange request.
		/// </summary>
		protected void OnClickDoneReel(UIButton caller)
		{
			if (null == caller)
			{
				return;
			}
			byte index = (byte)caller.Param;
			DBItem dbItem = DBManager.GetInstance().GetDB<DBItem>();
			if (null == dbItem)
			{
				return;
			}
			List<ItemTypeInfo> reelItemsByLevelAndSubType = dbItem.GetReelItemsByLevelAndSubType(this.mCurReelPlayerOrPet, this.mCurReelLevel);
			this.mDstReelID = reelItemsByLevelAndSubType[(int)index].type_idx;
		}

		/// <summary>
		/// Builds the drawing exchange request with mDstReelID as the destination type, serializes
		/// it with ToBin and sends it through NetClient.
		/// </summary>
		protected void OnClickReelReelChangeButton()
		{
			ReqDrawingExchange reqDrawingExchange = new ReqDrawingExchange();
			for (byte entry = 0; entry < 4; entry += 1)
			{
				uint reelId = this.mSelectedReelIdList[(int)entry];
			}
			reqDrawingExchange.dst_type_idx = this.mDstReelID;
			Net.NetClient.GetInstance().SendData(reqDrawingExchange.ToBin());
		}

		#endregion
		public const int MAX_Item_COUNT = 6;

		public static string ItemPrefabName = "UI/UIStrengthenItem";

		public UnityEngine.Transform TransformStrength;

		public UnityEngine.Transform TransformCompound;

		public UnityEngine.Transform TransformChangeReel;

		/// <summary>
		/// 1 shows the strengthen tab, 2 the compound tab and 3 the reel tab; ResetVar and
		/// OnPropChange branch on this value.
		/// </summary>
		public byte mTransformState = 1;

		public UnityEngine.Transform TransformTable;

		public UnityEngine.Transform TransformPage0;

		public UnityEngine.Transform TransformPage1;

		/// <summary>
		/// Indexed by slot number, not display position; InitUI fills these arrays through refe.
		/// </summary>
		public ItemManager.ItemElem[] PlayerItems = new ItemManager.ItemElem[6];

		public ItemManager.ItemElem[] PetItems = new ItemManager.ItemElem[6];

		/// <summary>
		/// Entries 0..5 mark player slots and 6..11 mark pet slots; preIndex indexes into this
		/// array.
		/// </summary>
		public UISprite[] Checkbox = new UISprite[12];

		public ItemManager.ItemElem ThisItem = new ItemManager.ItemElem();

		public ItemManager.ItemLabel[] PlayerLabels = new ItemManager.ItemLabel[6];

		public ItemManager.ItemLabel[] PetLabels = new ItemManager.ItemLabel[6];

		public ItemManager.ItemLabel ThisItemLabel = new ItemManager.ItemLabel();

		public UILabel LabelInfo;

		public UIButton ButtonClose;

		public UIImageButton ButtonStrength;

		public UIImageButton ButtonStrengthLeft;

		public UIImageButton ButtonStrengthRight;

		public UILabel LabelStrengthActor;

		public UIImageButton ButtonStrengthAll;

		public UISprite SpriteStrength;

		public UISprite SpriteCompound;

		public UISprite SpriteChangeReel;

		public UILabel LabelStrength;

		public UILabel LabelCompound;

		public UILabel LabelChangeReel;

		public UIButton ButtonStrengthPage;
		public UIButton ButtonCompoundPage;

		public UIButton ButtonChangeReelPage;

		private UIMyScrollPanel mScrollPanel;

		/// <summary>
		/// Param of the selected strengthen slot, holding group 1 or 2 and the slot index. Null
		/// means nothing is selected.
		/// </summary>
		private ItemParam mParam;

		/// <summary>
		/// Last page OnPropPageChange handled; ushort.MaxValue forces a fresh selection.
		/// </summary>
		private ushort mPrePage = ushort.MaxValue;

		private Color ColorPageSelected = new Color(255f, 255f, 0f);

		private Color ColorPageNormal = new Color(255f, 255f, 255f);

		/// <summary>
		/// Next-level silver cost of the selected item, set by UpdateSelectedItemInfo.
		/// </summary>
		private uint mCost;

		/// <summary>
		/// Maps display position to slot number: position 0 shows slot 2, position 1 shows slot 4,
		/// and so on. It also sets the order in which OnPropPageChange looks for the first filled
		/// slot.
		/// </summary>
		private int[] refe = new int[]
		{
			2,
			4,
			0,
			1,
			3,
			5
		};

		/// <summary>
		/// Checkbox index of the currently marked slot, in the range 0..11.
		/// </summary>
		private uint preIndex;

		public Transform TransformComTable;

		public Transform TransformComPage0;

		public Transform TransformComPage1;

		public static UIMyScrollPanel mComScrollPanel = null;

		/// <summary>
		/// Last page OnComPropPageChange received; ushort.MaxValue before the first one.
		/// </summary>
		private ushort mPreComPage = ushort.MaxValue;

		/// <summary>
		/// False blocks OnClickCompoundButton; UpdateComPlayerMaterial sets it.
		/// </summary>
		private bool mbEnoughMaterial = true;

		/// <summary>
		/// Destination item type of the selected compound recipe, or 0 when nothing is selected.
		/// </summary>
		private uint mDstID;

		/// <summary>
		/// Cells 0..5 are the player compound page and cells 6..11 the pet page.
		/// </summary>
		public ItemManager.ItemElem[] ComPlayerItems = new ItemManager.ItemElem[12];

		public UITexture[] ComWeapenTexFlag = new UITexture[12];

		public UILabel[] ComWeapenLevelFlag = new UILabel[12];

		public UISprite[] ComWeapenSprite = new UISprite[12];

		public UIImageButton BtnComActorLeft;

		public UIImageButton BtnComActorRight;

		public UILabel ComLabelActor;

		public UIImageButton ButtonCompound;

		/// <summary>
		/// Static side of the compound tab, 1 for player or 2 for pet. InitComInfoUI and
		/// UpdateComPlayerMaterial set it, and OnPropChange and OnClickComItem read it.
		/// </summary>
		public static byte ComWeapenState = 1;

		/// <summary>
		/// The ComWeapenState values that OnOpenCompoundWindow opens the window with: the
		/// player's compound page and the pet's.
		/// </summary>
		public enum DLGTYPE
		{
			COMPOUND = 1,
			PETEATUP = 2,
		}

		/// <summary>
		/// Static selected compound cell, 0..11, or -1 for none. It survives compound page changes
		/// only while mIsReturnShow is true.
		/// </summary>
		public static int preComIndex = -1;

		/// <summary>
		/// While true, OnComPropPageChange keeps preComIndex; the close button and the compound
		/// page buttons clear it.
		/// </summary>
		public static bool mIsReturnShow = false;

		/// <summary>
		/// Param of the last clicked compound cell; OnClickThisComItem does nothing while it is
		/// null.
		/// </summary>
		private ItemParam mComParam;

		public UIStrengthenWindow.ComMaterialItem[] ComMaterialItemInfo = new UIStrengthenWindow.ComMaterialItem[6];

		public ItemManager.ItemElem ThisComItem = new ItemManager.ItemElem();

		public UILabel ComDstWeapenName;

		public UILabel ComDstWeapenLevel;

		public UITexture ComDstWeapenTex;

		public static string PageIconGray = "item_not_selected";

		public static string PageIconSelect = "item_selected";

		private const int MaxSelectReelNum = 4;

		/// <summary>
		/// Bag page count from GetReelItems; DestroyReelSlot needs the old value before it is
		/// recomputed.
		/// </summary>
		private int mMaxReelPage;

		private string ReelItemPrefabName = "UI/UIBagItem";

		private GameObject mBagPropObj;

		private GameObject[] mBagPageObjs = new GameObject[6];

		private GameObject[] mPageBtnObj = new GameObject[6];

		private string ReelPageIconHighLight = "icon2";

		private string ReelPageIconGray = "icon1";

		private UnityEngine.Object mItemPrefab;

		private UIMyScrollPanel mBagScrollPanel;

		private UIPropPopUpDlg ReelPropPopUpDlg;

		private UIPropPopUpDlg SelectedReelPropPopUpDlg;

		private ItemObjectInfo mCurReelItem;

		private UISprite[] ReelPageIcons = new UISprite[6];

		/// <summary>
		/// 16 slots per page, created by CreateReelSlot and dropped by ClearReelData.
		/// </summary>
		private ItemManager.ItemElem[] mReelItemSlots;

		/// <summary>
		/// Matching inventory reels for the current side and level; slot i shows entry i.
		/// </summary>
		private List<ItemObjectInfo> mReelItems;

		/// <summary>
		/// Reel level band, stepped by 10 between 15 and 45.
		/// </summary>
		private byte mCurReelLevel;

		/// <summary>
		/// 1 for player reels and 2 for pet reels; it is passed as the sub_type filter to
		/// GetReelItems.
		/// </summary>
		private byte mCurReelPlayerOrPet = 1;

		public UIImageButton ReelActorLeftBtn;

		public UIImageButton ReelPetRightBtn;

		public UIImageButton ReelLevelLeftBtn;

		public UIImageButton ReelLevelRightBtn;

		public UILabel ReelLevelLabel;

		public UIImageButton ReelChangeBtn;

		/// <summary>
		/// Four entries, all 0 at start. 0 marks a free entry, and any other value is the type_idx
		/// of a chosen reel.
		/// </summary>
		private List<uint> mSelectedReelIdList = new List<uint>(new uint[MaxSelectReelNum]);

		/// <summary>
		/// One UI entry for each selection entry in mSelectedReelIdList.
		/// </summary>
		public UIStrengthenWindow.ReelItem[] ReelHavenSelectInfo = new UIStrengthenWindow.ReelItem[4];

		public UIStrengthenWindow.ReelItem[] mReelEquipItems = new UIStrengthenWindow.ReelItem[6];

		public UIStrengthenWindow.ReelItem mCurReelEquipItem;

		/// <summary>
		/// Target reel type for the exchange request, set by OnClickDoneReel.
		/// </summary>
		public uint mDstReelID;

		/// <summary>
		/// UI parts of one material row on the compound tab, filled in by InitUI.
		/// </summary>
		public class ComMaterialItem
		{
			public ComMaterialItem()
			{
			}

			public UIButton movebtn;

			public UILabel name;

			public UILabel count;

			public UITexture icon;
		}

		/// <summary>
		/// UI parts of one reel entry: a button and its icon.
		/// </summary>
		public class ReelItem
		{
			public ReelItem()
			{
			}

			public UIButton SelectBtn;

			public UITexture icon;
		}
	}
}
