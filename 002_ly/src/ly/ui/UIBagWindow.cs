/*
 * Shows the inventory as a 96-slot grid split into six scrollable pages of 16, building each slot
 * from a prefab in InitUI and filling it from ItemManager's inventory group. InitEvent and
 * UnInitEvent pair up subscriptions to item, level-up and cooldown events. The item event handlers
 * redraw the affected slots and then call UpdateItemStatus, which rewrites the used/unlocked count
 * and, through OnActorLevelUp, the level notice effects. Slots at or past BagUnLockCount start
 * locked. Clicking a locked slot offers an unlock, while clicking a filled slot opens a popup
 * whose buttons depend on the item's type.
 */
namespace ly.ui{
	using UnityEngine;
	using System.Collections.Generic;
	using System;
	using zenvodor.app;


	public class UIBagWindow :  UIBaseWindow{
		private string ItemPrefabName="UI/UIBagItemE";
		private ushort CurPage;

		private Transform TableProp;
		/// <summary>
		/// Six pages; the scroll panel's page number indexes both this array and pageIcons.
		/// </summary>
		private Transform[] Pages=new Transform[6];
		private UISprite[] pageIcons=new UISprite[6];
		/// <summary>
		/// Flat slot table with index = page*16 + slot, so page 2 slot 5 is entry 37; the handlers
		/// index it directly by inventory index.
		/// </summary>
		private ItemManager.ItemElem[] BagItems=new ItemManager.ItemElem[96];
		/// <summary>
		/// Slots currently showing the level notice effect, keyed by item id, so OnActorLevelUp can
		/// switch the old effects off before applying the new list.
		/// </summary>
		private Dictionary<uint,ItemManager.ItemElem> mNoticeItems=new Dictionary<uint, ItemManager.ItemElem>();
		private UIImageButton ButtonClose;
		private UIMyScrollPanel sp;
		private UILabel LabelPageStatus;

		private UIImageButton ButtonPlayer;
		private UIImageButton ButtonOrder;
		private UIPropPopUpDlg mPropPoUpDlg=null;

		private Transform root = null;

		public string PageIconHighLight="icon2";
		public string PageIconGray="icon1";
		/// <summary>
		/// Set in InitUI and cleared in UnInitUI, so it is non-null only while the window's UI
		/// exists.
		/// </summary>
		public static UIBagWindow SInstance = null;

		public UIBagWindow()
		{
			// Filled up front so InitUI can assign widgets to every entry without creating the
			// element itself.
			int count=96;
			mPrefabName="UIBagWindow";
			for (int i=0;i<count;i++)
			{
				BagItems[i]=new ItemManager.ItemElem();
			}
		}
		protected override void InitUI()
		{
			SInstance = this;
			base.InitUI();

			mFadeInFlag=UIBaseWindow.EFade.F_Alpha;

			if (null==mUIObject)
			{
				Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]",mPrefabName));
				return;
			}

			UIManager uiMgr=UIManager.GetInstance();

			Transform t=null;

			root=this.mUIObject.transform.Find("Panel");

			//背包table
			TableProp=mUIObject.transform.Find("Panel/PanelProp/TableProp");

			t=mUIObject.transform.Find("Panel/LabelPageStatus");
			if (null!=t)
			{
				LabelPageStatus=t.GetComponent<UILabel>();
			}

			t=mUIObject.transform.Find("Panel/ButtonPlayer");
			if (null!=t)
			{
				ButtonPlayer=t.GetComponent<UIImageButton>();
			}

			t=mUIObject.transform.Find("Panel/ButtonOrder");
			if (null!=t)
			{
				ButtonOrder=t.GetComponent<UIImageButton>();
			}
			// Builds each page's 16 slots and wires its page icon in the same pass.
			for (int i=0;i<6;i++)
			{
				//Pages
				string pathPages="Panel/PanelProp/TableProp/PanelPage"+i;
				Pages[i]=this.mUIObject.transform.Find(pathPages);
				if (null!=Pages[i])
				{
					UIGrid grid=Pages[i].GetComponent<UIGrid>();

					//手动创建每个grid的里的物品
					UnityEngine.Object obj=Resources.Load(ItemPrefabName);
					for (int j=0;j<16;j++)
					{
						if (null!=obj)
						{
							GameObject gob=(GameObject)UnityEngine.Object.Instantiate(obj);
							gob.name="Item"+j;
							gob.transform.parent=Pages[i];
							gob.transform.localScale=Vector3.one;
							Vector3 localPos=gob.transform.localPosition;
							localPos.z=0;
							gob.transform.localPosition=localPos;
							// Maps the grid position to the flat inventory index, which is also
							// stored in the drag object's Param so click handlers can find the
							// item.
							int index=i*16+j;
							BagItems[index].udo=gob.GetComponent<UIMyDragObject>();
							if (null!=BagItems[index].udo)
							{
								BagItems[index].udo.Size=new Vector3(100,100,100);
								BagItems[index].udo.Target=TableProp;
								BagItems[index].udo.Param.index=(ushort)index;
								BagItems[index].udo.OnClickCallBack+=OnClickItem;
								// Slots below BagUnLockCount are usable; the rest start locked and
								// are reopened by OnNotifyBagUnLock.
								if (index<ly.ItemManager.GetInstance().BagUnLockCount)
								{
									BagItems[index].udo.Param.locked=false;
								}
								else
								{
									BagItems[index].udo.Param.locked=true;
								}
							}

							t=gob.transform.Find("Sprite");
							BagItems[index].us=t.GetComponent<UISprite>();

							t=gob.transform.Find("Effect");
							BagItems[index].effect=t.GetComponent<UISpriteAnimation>();
							// The notice animation stays hidden until OnActorLevelUp turns it on.
							BagItems[index].effect.enabled=false;
							BagItems[index].effect.gameObject.SetActive(false);
							BagItems[index].tex=gob.GetComponentInChildren<UITexture>();
							if (null!=BagItems[index].tex)
							{
								BagItems[index].tex.gameObject.SetActive(true);
								// Unlocked slots start with no texture and are filled later by
								// UpdateCurPageProp, while locked ones show the lock icon.
								if  (index<ly.ItemManager.GetInstance().BagUnLockCount)
								{
									BagItems[index].tex.mainTexture=null;
								}
								else
								{
									ly.ItemManager.GetInstance().GetItemIcon(BagItems[index].tex,"lock");
								}
							}
							BagItems[index].label=gob.GetComponentInChildren<UILabel>();
						}
					}
					// Lays out the new children in grid order once all 16 are added.
					grid.repositionNow=true;
					grid.Reposition();
				}

				//page icon
				string pageIcon="Panel/SpritePage"+i;
				t=mUIObject.transform.Find(pageIcon);
				if (null!=t)
				{
					pageIcons[i]=t.GetComponent<UISprite>();
					UIMyButton btn= t.GetComponent<UIMyButton>();
					if (null!=btn)
					{
						btn.OnClickCallBack=OnClickPageIcon;
					}
				}
			}

			t=mUIObject.transform.Find("Panel/ButtonClose");
			if (null!=t)
			{
				ButtonClose=t.GetComponent<UIImageButton>();
			}
			t=mUIObject.transform.Find("Panel/PanelProp/TableProp");
			if (null!=t)
			{
				sp=t.GetComponent<UIMyScrollPanel>();
			}
			if (null!=sp)
			{
				sp.OnPageChangeCallBack+=OnPageChange;
				// Called once by hand so the icons and slot contents match the panel's starting
				// page before any scroll happens.
				OnPageChange(sp.Page);
			}

			UIAutoAlignWindow autoWnd=UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow();
			if (autoWnd!=null)
			{
				autoWnd.CreateSpringWindow(this);
			}

			// Sets the count label and notice effects for the initial state.
			UpdateItemStatus();
		}
		/// <summary>
		/// Every subscription here is removed in UnInitEvent; keep the two lists in step so no
		/// handler stays attached to a closed window.
		/// </summary>
		protected override void InitEvent()
		{
			ly.ItemManager.GetInstance().OnPageProChangeCallback+=OnPagePropChange;
			ly.ItemManager.GetInstance().OnNotifyBagUnLockCallback+=OnNotifyBagUnLock;
			ly.ItemManager.GetInstance().OnRepItemMoveCallback+=OnRepItemMove;
			ly.ItemManager.GetInstance().OnRepItemExchangePosCallback+=OnRepItemExchangePos;
			ly.ItemManager.GetInstance().OnRepItemDeleteCallback+=OnRepItemDelete;
			ly.DBActor.GetInstance().OnLevelUpCallback+=OnActorLevelUp;
			Game.GetInstance().mServerCDCtrl.mkEventCtrl.SubscribeEvent(CooldownCtrl.CDEvent.CDE_RemoveCD, OnCDTimeUp);


			if (null!=ButtonClose)
			{
				ButtonClose.mOnClickBtn += this.OnClickCloseButton;
			}
			if (null!=ButtonPlayer)
			{
				ButtonPlayer.mOnClickBtn += this.OnClickPlayerButton;
			}
			if (null!=ButtonOrder)
			{
				ButtonOrder.mOnClickBtn += this.OnClickOrderButton;
			}
		}

		protected override void UnInitUI ()
		{
			base.UnInitUI ();

			SInstance = null;
		}

		protected override void UnInitEvent()
		{
			ly.ItemManager.GetInstance().OnPageProChangeCallback-=OnPagePropChange;
			ly.ItemManager.GetInstance().OnNotifyBagUnLockCallback-=OnNotifyBagUnLock;
			ly.ItemManager.GetInstance().OnRepItemMoveCallback-=OnRepItemMove;
			ly.ItemManager.GetInstance().OnRepItemExchangePosCallback-=OnRepItemExchangePos;
			ly.ItemManager.GetInstance().OnRepItemDeleteCallback-=OnRepItemDelete;
			ly.DBActor.GetInstance().OnLevelUpCallback-=OnActorLevelUp;
			Game.GetInstance().mServerCDCtrl.mkEventCtrl.UnSubscribeEvent(CooldownCtrl.CDEvent.CDE_RemoveCD , OnCDTimeUp);


			if (null!=ButtonClose)
			{
				ButtonClose.mOnClickBtn -= this.OnClickCloseButton;
			}
			if (null!=ButtonPlayer)
			{
				ButtonPlayer.mOnClickBtn -= this.OnClickPlayerButton;
			}
			if (null!=ButtonOrder)
			{
				ButtonOrder.mOnClickBtn -= this.OnClickOrderButton;
			}

		}

		protected void	UpdateItemStatus()
		{
			if (null!=LabelPageStatus)
			{
				// Shows items held over unlocked capacity, for example "12/40".
				LabelPageStatus.text=ly.ItemManager.GetInstance().GetItemCountInGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM)
					+"/"+ly.ItemManager.GetInstance().BagUnLockCount;
			}
			// Any item change can move or remove a notice item, so the effects are recomputed
			// along with the count.
			OnActorLevelUp();
		}
		protected void UpdateCurPageProp()
		{
			uint index;
			// First flat index of the page; page 2 starts at 32.
			index=(uint)CurPage*16u;
			zenvodor.app.item.ItemObjectInfo[] group=ly.ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM);
			for (uint i=0;i<16u;i++)
			{
				uint itemIndex=index+i;
				uint lockCount=ly.ItemManager.GetInstance().BagUnLockCount;

				// Stops at the first locked slot and leaves it and the rest of the page untouched;
				// with 40 unlocked, page 2 fills slots 32 to 39 and returns at 40.
				if (itemIndex>=lockCount)
				{
					return;
				}
				ItemManager.SetItemAt(BagItems[itemIndex],group[itemIndex]);
			}
		}
		protected void OnClickCloseButton()
		{
			UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(this);
	
		}
		protected void OnClickPlayerButton()
		{
			UIMainmapWindow wnd = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            wnd.OnClickPlayerButton();
		}
		protected void OnClickOrderButton()
		{
			ly.ItemManager.GetInstance().SendOrderBag();
			// The button stays disabled until OnCDTimeUp sees this operation's cooldown removed.
			ButtonOrder.enabled = false;
			ButtonOrder.isEnabled = false;
			Game.GetInstance().mServerCDCtrl.StartCD((uint)CooldownCtrl.OperationType.OT_OrderItemBag ,1000u);
		}
		protected void OnPageChange(ushort page)
		{
			for (int i=0;i<6;i++)
			{
				// Highlights only the selected page's icon and grays the other five.
				if (i!=page)
				{
					pageIcons[i].spriteName=PageIconGray;
				}
				else
				{
					pageIcons[i].spriteName=PageIconHighLight;
				}
			}
			CurPage=page;

			// CurPage is set first because UpdateCurPageProp reads it.
			UpdateCurPageProp();
		}
		protected void OnClickPageIcon(UIMyButton caller)
		{
			if (null!=sp)
			{
				// The clicked icon's IntParam is taken as the target page.
				sp.ScrollToPage((ushort)caller.IntParam);
			}
		}
		protected void OnPagePropChange(zenvodor.app.item.ItemStorageType dst_group,ushort page)
		{
			// Other storage groups aren't shown here, so for them only the count and effects are
			// refreshed.
			if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM==dst_group)
			{
				UpdateCurPageProp();
			}
			UpdateItemStatus();
		}
		protected void OnUnLockBag(object param)
		{
			// param is the boxed slot index that OnClickItem passes to ShowNoticeDlg.
			ushort needUnLockIndex=(ushort)param;

			// Unlocking runs from the first locked slot up to and including the clicked one: with
			// 40 unlocked, clicking index 45 requests 6 slots.
			int unlockCount=needUnLockIndex-ly.ItemManager.GetInstance().BagUnLockCount+1;


			int bagCost=ly.ItemManager.GetInstance().GetBagUnLockCost(needUnLockIndex);
			// The cost is checked against gold and bound gold together; if that is short, a notice
			// message is shown and no request is sent.
			if (bagCost>ly.DBActor.LocalActorInfo.gold+ly.DBActor.LocalActorInfo.bind_gold)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(34);
				return ;
			}



			ly.ItemManager.SendReqItemUnlockBagSlot(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, (ushort)unlockCount);
		}
		protected void OnClickItem(UIMyDragObject caller)
		{
			if (caller.HasDraged)
			{
				return;
			}
			if (null==caller||null==caller.Param)
			{
				return;
			}

			// An empty unlocked slot has nothing to act on, but a locked slot goes on to the
			// unlock prompt even though it is empty.
			if (null==ly.ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM,caller.Param.index)&&!caller.Param.locked)
			{
				return;
			}
 
			if (mPropPoUpDlg == null)
			{
                mPropPoUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			}
			if (null!=mPropPoUpDlg)
			{
				mPropPoUpDlg.Param.group=3;
				mPropPoUpDlg.Param.id=caller.Param.id;
				mPropPoUpDlg.Param.index=caller.Param.index;
				mPropPoUpDlg.CallerPos=caller.transform.position;
				mPropPoUpDlg.CallerSize=caller.Size;
				// The slot size is scaled by the window's local scale so that the popup is placed
				// against the slot's displayed size.
				mPropPoUpDlg.CallerSize.x=mPropPoUpDlg.CallerSize.x*mUIObject.transform.localScale.x;
				mPropPoUpDlg.CallerSize.y=mPropPoUpDlg.CallerSize.y*mUIObject.transform.localScale.y;

				if (caller.Param.locked)
				{
					// The same count as in OnUnLockBag, which the dialog calls with this index
					// when the player confirms.
					int unlockCount=caller.Param.index-ly.ItemManager.GetInstance().BagUnLockCount+1;
					string msg=string.Format("是否花费[ffff00]{0}[-]金币开启[ffff00]{1}[-]个背包格?\n(优先使用绑定金币)",
						ly.ItemManager.GetInstance().GetBagUnLockCost(caller.Param.index),unlockCount);

					UIManager.GetInstance().ShowNoticeDlg(msg,OnUnLockBag, null, (object)caller.Param.index);


					return;
				}
				else
				{
					zenvodor.app.item.ItemTypeInfo item=ly.ItemManager.GetInstance().GetItemInfoByID(caller.Param.id);
					if (item==null)
					{
						return;
					}
					// The item's main_type, and for main_type 4 also its sub_type, chooses which
					// buttons the popup offers.
					if (item.main_type==5)
					{
                        mPropPoUpDlg.ShowCommon("宝石界面", "出 售", new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickButtonDiamond),                 
                                      new UICommonWindowBase.deleOnClickButton( 
                                      mPropPoUpDlg.OnClickButtonSale));
                    }
					else if(item.main_type==7)
					{
						mPropPoUpDlg.ShowCommon("徽章界面","出 售",new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickOpenBadgeWindow), new UICommonWindowBase.deleOnClickButton( mPropPoUpDlg.OnClickButtonSale));
					}
					else if (item.main_type==4)
					{
						// Sub_types 1 and 3 share a handler with sub_type 2 but use a different
						// label; any other sub_type gets only a sale button.
						if (item.sub_type==1||item.sub_type==3)
						{
							 mPropPoUpDlg.ShowCommon("进 阶","出 售",new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickButtonCompoundEquip), new UICommonWindowBase.deleOnClickButton( mPropPoUpDlg.OnClickButtonSale));
							return;
						}
						if (item.sub_type==2)
						{
							 mPropPoUpDlg.ShowCommon("合 成","出 售",new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickButtonCompoundEquip), new UICommonWindowBase.deleOnClickButton( mPropPoUpDlg.OnClickButtonSale));
							return;
						}
						mPropPoUpDlg.ShowCommon("出 售",
							new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickButtonSale));
					}
					else
					{
						if (item.main_type==1||item.main_type==2)
						{
							// With the player flag bit clear, only the equip button is offered;
							// with it set, sale is offered as well.
							if ((ly.DBActor.LocalActorInfo.flags & (uint)PlayerFlags.PLAYER_FLAG_LOCKED_TEMP_BAG) == 0)
							{
								mPropPoUpDlg.ShowCommon("装 备",
									new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickButtonPutOn));
							}
							else
							{
								mPropPoUpDlg.ShowCommon("装 备", "出 售",new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickButtonPutOn), new UICommonWindowBase.deleOnClickButton( mPropPoUpDlg.OnClickButtonSale));
							}
						}
						else if (item.main_type==3)
						{
							mPropPoUpDlg.ShowCommon("使 用", "出 售",new UICommonWindowBase.deleOnClickButton(mPropPoUpDlg.OnClickButtonUse), new UICommonWindowBase.deleOnClickButton( mPropPoUpDlg.OnClickButtonSale));
						}
						else
						{
							 // Types not matched above fall back to the parameterless ShowCommon
							 // overload.
							 mPropPoUpDlg.ShowCommon();
						}
					}

				}
			}
		}
		protected void OnNotifyBagUnLock(zenvodor.app.item.ItemStorageType group,ushort fromIndex,ushort toIndex)
		{
			// toIndex is exclusive; each slot is unlocked and its lock icon cleared.
			for (int i=fromIndex;i<toIndex;i++)
			{
				if (null != BagItems[i].udo)
				{
					BagItems[i].udo.Param.locked=false;
				}
				if (null!=BagItems[i].tex)
				{
					BagItems[i].tex.mainTexture=null;
				}
			}
			UpdateItemStatus();
		}
		protected void OnRepItemMove(zenvodor.app.item.ItemStorageType src_group,ushort src_index,
			zenvodor.app.item.ItemStorageType dst_group,ushort dst_index)
		{
			// Only the inventory group is fetched, so a side in another group is skipped and a
			// move between the bag and elsewhere redraws just the bag slot.
			zenvodor.app.item.ItemObjectInfo[] group=ly.ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM);
			if (null==group)
			{
				return;
			}
			if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM==src_group&&
				null!=group)
			{
				ItemManager.SetItemAt(BagItems[src_index],group[src_index]);
			}
			if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM==dst_group&&
				null!=group)
			{
				ItemManager.SetItemAt(BagItems[dst_index],group[dst_index]);
			}
			UpdateItemStatus();
		}
		protected void OnRepItemExchangePos(zenvodor.app.item.ItemStorageType src_group,ushort src_index,
			zenvodor.app.item.ItemStorageType dst_group,ushort dst_index)
		{
			// Handled exactly like a move: each inventory side is redrawn from the current group.
			zenvodor.app.item.ItemObjectInfo[] group=ly.ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM);
			if (null==group)
			{
				return;
			}
			if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM==src_group&&
				null!=group)
			{
				ItemManager.SetItemAt(BagItems[src_index],group[src_index]);
			}
			if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM==dst_group&&
				null!=group)
			{
				ItemManager.SetItemAt(BagItems[dst_index],group[dst_index]);
			}
			UpdateItemStatus();
		}
		protected void OnRepItemDelete(zenvodor.app.item.ItemStorageType group,ushort index)
		{
			if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM==group)
			{
				// Clears the slot's display by passing null in place of an item.
				ItemManager.SetItemAt(BagItems[index],null);
			}
			UpdateItemStatus();
		}
		protected void OnActorLevelUp()
		{

			// Turns off every effect lit on the last pass, so ids dropped from the notice list
			// lose their effect.
			foreach (ly.ItemManager.ItemElem item in mNoticeItems.Values)
			{
				item.effect.enabled=false;
				item.effect.gameObject.SetActive(false);
			}
			uint[] NoticeItemIDs=ly.LevelNoticeManager.GetInstance().NoticeItemIDs;
			foreach (uint id in NoticeItemIDs)
			{
				zenvodor.app.item.ItemObjectInfo itemObject=ly.ItemManager.GetInstance().GetItem(id);
				if (itemObject!=null)
				{
					zenvodor.app.item.ItemTypeInfo itemInfo=ly.ItemManager.GetInstance().GetItemInfoByID(id);
					// Items whose need_level the actor now meets light their slot's effect and are
					// recorded; the others are switched off and forgotten.
					if (ly.DBActor.LocalActorInfo.level>=itemInfo.need_level)
					{
						BagItems[itemObject.index].effect.enabled=true;
						BagItems[itemObject.index].effect.gameObject.SetActive(true);

						// An id that is already recorded is overwritten, since its slot may have
						// changed since the last pass.
						if (mNoticeItems.ContainsKey(id))
						{
							mNoticeItems[id]=BagItems[itemObject.index];
						}
						else
						{
							mNoticeItems.Add(id,BagItems[itemObject.index]);
						}
					}
					else
					{
						BagItems[itemObject.index].effect.enabled=false;
						BagItems[itemObject.index].effect.gameObject.SetActive(false);
						mNoticeItems.Remove(id);
					}
				}
			}
		}

		private void OnCDTimeUp(object args)
		{
			// args carries the operation type of the removed cooldown; only the bag-order cooldown
			// re-enables the button.
			if((uint)CooldownCtrl.OperationType.OT_OrderItemBag  == (uint)args && ButtonOrder != null)
			{
				ButtonOrder.enabled = true;
				ButtonOrder.isEnabled = true;
			}
		}
	}
}
