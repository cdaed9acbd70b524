/*
 * Drives a window that shows a sixteen-slot godhood inventory next to two eight-slot equipment
 * pages, one for the player and one for the pet, and lets the user click, drag and drop items
 * between them. InitUI finds or instantiates every slot, binds each to an ItemElem, hooks per-slot
 * click, drag, drop and press handlers and fills the slots from GodhoodManager's stored groups.
 * InitEvent then subscribes to the manager's notifications, so later updates redraw only the
 * affected slots. Every slot array is reached through mGroups, keyed by storage-type byte, which
 * lets any handler holding a group and an index find its slot. Drops become amalgamate, equip,
 * unequip or move requests, and one shared popup window serves the per-item actions.
 */
using System.Collections.Generic;
using UnityEngine;
using zenvodor.app.godhood;

namespace ly.ui{
	public class UIGodhoodBagWindow : UIGuideWindow {

		/// <summary>
		/// Icon name passed to ItemManager.GetItemIcon for slots that are not unlocked yet, so
		/// locked slots show this texture instead of an item.
		/// </summary>
		public static string LockName = "lockalpha";
		public static string ItemPrefabName = "UI/UIGodhoodBagItem";
		/// <summary>
		/// The left scroll panel has two pages. Page 0 holds the player equipment (Panel0) and page
		/// 1 the pet equipment (Panel1), which matches the page numbers used by OnPageChange and
		/// the checkbox handlers.
		/// </summary>
		public static int PageCount = 2;
		/// <summary>
		/// Slot count of each equipment page. It sizes mPlayerItems and mPetItems and bounds the
		/// loops in InitUI and in both equipment unlock updates.
		/// </summary>
		public static int ItemCountPerPage = 8;

		public UIImageButton ButtonClose;
		public UIImageButton ButtonAll;
		public UIImageButton ButtonExchange;
		public UIImageButton ButtonReturn;
		public UIGrid TableBag;
		public UIMyScrollPanel ScrollPanelPalyer;
		public Transform TransformBag;
		public UILabel LabelGodStrength;
		public UILabel LabelChip;
		public UICheckbox CheckBoxPlayer;
		public UICheckbox CheckBoxPet;

		#region contains
		/// <summary>
		/// The sixteen inventory slots. The literal 16 here must stay in step with the
		/// instantiation loop in InitUI and the loop in UpdateBagUnlock, which both hard-code it.
		/// </summary>
		private GodhoodManager.ItemElem[] mBagItems = new GodhoodManager.ItemElem[16];
		private GodhoodManager.ItemElem[] mPlayerItems = new GodhoodManager.ItemElem[ItemCountPerPage];
		private GodhoodManager.ItemElem[] mPetItems = new GodhoodManager.ItemElem[ItemCountPerPage];
		/// <summary>
		/// Maps each storage-type byte to its slot array. The arrays come from the field
		/// initialisers and are added in the constructor, so the entries that InitUI fills later
		/// are visible through this map. Indexing with a group byte that was never added throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<byte, GodhoodManager.ItemElem[]> mGroups = new Dictionary<byte, GodhoodManager.ItemElem[]>();
		private UIGodhoodWindow mGodhoodWindow = null;
		private UIMainmapWindow mMainWindow = null;
		private UIGodhoodExchangeWindow mExchangeWindow = null;
		private UIPreviewTexture mPreviewTexturePlayer = null;
		private UIPreviewTexture mPreviewTexturePet = null;
		/// <summary>
		/// One popup shared by every slot. Each click sets its Caller, position and size before
		/// showing it, so its action callbacks work on the last slot clicked.
		/// </summary>
		private UIGodhoodPopUpWindow mPopUpWnd = null;
		/// <summary>
		/// Set on every OnDragItem call, even when the drag is rejected, so it holds the slot that
		/// was dragged most recently.
		/// </summary>
		private UIMyDragObject mDragingCaller = null;
		/// <summary>
		/// A single floating icon reused for every drag. InitUI binds it to the hidden
		/// Panel/PanelRight/UIGodhoodItem object, OnDragItem fills and moves it, and OnPressItem
		/// hides it when the press is released.
		/// </summary>
		private ItemManager.ItemElem mDraging = new ItemManager.ItemElem();
		private SpringPosition mSpring = null;

		#endregion
		#region init_uninit
		public UIGodhoodBagWindow(){
			mPrefabName = "UIGodhoodBagWindow";
			
			// The three storage types registered here are the only keys mGroups ever holds. The
			// notification and drag handlers look slots up by these keys.
			mGroups.Add((byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_INVENTORY, mBagItems);
			mGroups.Add((byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_CHAR_EQUIPMENT, mPlayerItems);
			mGroups.Add((byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_PET_EQUIPMENT, mPetItems);
		}
		protected override void InitUI(){
			base.InitUI();
			
			mFadeInFlag = EFade.F_AlphaScrollUp;
			mFadeOutFlag = EFade.F_AlphaScrollDown;

			mGodhoodWindow = (UIGodhoodWindow)UIManager.GetInstance().GetWindow("UIGodhoodWindow");
			// Looked up once here. The close and return buttons both route through this window.
			mMainWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

			// Each widget lookup below leaves its field unchanged when the child is missing. Most
			// of the code that uses these fields checks them for null first.
			Transform tempTransform = mUIObject.transform.Find("Panel/ButtonClose");
			if(null != tempTransform){
				ButtonClose = tempTransform.GetComponent<UIImageButton>();
			}

			tempTransform = mUIObject.transform.Find("Panel/PanelRight/ButtonAll");
			if(null != tempTransform){
				ButtonAll = tempTransform.GetComponent<UIImageButton>();
			}

			tempTransform = mUIObject.transform.Find("Panel/ButtonExchange");
			if(null != tempTransform){
				ButtonExchange = tempTransform.GetComponent<UIImageButton>();
			}
			
			tempTransform = mUIObject.transform.Find("Panel/PanelRight/ButtonReturn");
			if(null != tempTransform){
				ButtonReturn = tempTransform.GetComponent<UIImageButton>();
			}
			
			tempTransform = mUIObject.transform.Find("Panel/LabelChip");
			if(null != tempTransform){
				LabelChip = tempTransform.GetComponent<UILabel>();
			}
			
			tempTransform = mUIObject.transform.Find("Panel/LabelGodStrength");
			if(null != tempTransform){
				LabelGodStrength = tempTransform.GetComponent<UILabel>();
			}

			tempTransform = mUIObject.transform.Find("Panel/PanelRight/PanelTable");
			if(null != tempTransform){
				TableBag = tempTransform.GetComponent<UIGrid>();
			}
			// The bag table's transform is the parent for the sixteen instantiated bag slots and
			// for the drag icon while it moves.
			TransformBag = tempTransform;

			tempTransform = mUIObject.transform.Find("Panel/PanelLeft/PanelTable");
			if(null != tempTransform){
				ScrollPanelPalyer = tempTransform.GetComponent<UIMyScrollPanel>();
			}

			tempTransform = mUIObject.transform.Find("Panel/PanelRight/UIGodhoodItem");
			if(null != tempTransform){
				mSpring = tempTransform.GetComponent<SpringPosition>();
				mDraging.udo = tempTransform.GetComponent<UIMyDragObject>();
				mDraging.label = tempTransform.GetComponentInChildren<UILabel>();
				mDraging.tex = tempTransform.GetComponentInChildren<UITexture>();
				mDraging.effect = tempTransform.GetComponentInChildren<UISpriteAnimation>();
				// The drag icon's colour sprite sits on the same object as its effect animation.
				// OnDragItem copies the source slot's sprite colour onto it. The effect and the
				// whole icon start hidden until a drag begins.
				mDraging.us = mDraging.effect.transform.GetComponent<UISprite>();
				mDraging.effect.gameObject.SetActive(false);
				tempTransform.gameObject.SetActive(false);
			}

			tempTransform = mUIObject.transform.Find("Panel/PanelLeft/PanelPageIcon/CheckboxPlayer");
			if(null != tempTransform){
				CheckBoxPlayer = tempTransform.GetComponent<UICheckbox>();
			}

			tempTransform = mUIObject.transform.Find("Panel/PanelLeft/PanelPageIcon/CheckboxPet");
			if(null != tempTransform){
				CheckBoxPet = tempTransform.GetComponent<UICheckbox>();
			}
			
			// Stored player equipment records. playerGroup[loop] below pairs each slot with the
			// record of the same index, so the group needs at least eight entries.
			GodhoodObjectInfo[] playerGroup = GodhoodManager.GetInstance().GetGroup(EGodhoodStorageType.GODHOOD_STORAGE_TYPE_CHAR_EQUIPMENT);
			
			Transform panelTransform = mUIObject.transform.Find("Panel/PanelLeft/PanelTable/Panel0");
			if(null != panelTransform){
				for (byte loop=0; loop<ItemCountPerPage; loop++){
					tempTransform = panelTransform.Find("Item"+loop.ToString());
					if(null != tempTransform){
						mPlayerItems[loop] = new GodhoodManager.ItemElem();
						mPlayerItems[loop].udo = tempTransform.GetComponent<UIMyDragObject>();
						mPlayerItems[loop].label = tempTransform.GetComponentInChildren<UILabel>();
						mPlayerItems[loop].tex = tempTransform.GetComponentInChildren<UITexture>();
						// A child sprite becomes the slot's lock sprite only if its name is
						// exactly "Lock"; when several match, the last one is kept. The SetActive
						// call further down expects one to exist.
						UISprite[] lock供品props = tempTransform.GetComponentsInChildren<UISprite>();
						foreach(UISprite prop in lock供品props){
							if("Lock" == prop.name){
								mPlayerItems[loop].Lock = prop;
							}
						}
						mPlayerItems[loop].effect = tempTransform.GetComponentInChildren<UISpriteAnimation>();
						mPlayerItems[loop].us = mPlayerItems[loop].effect.transform.GetComponent<UISprite>();

						mPlayerItems[loop].udo.OnClickCallBack += OnClickPlayerItem;
						mPlayerItems[loop].udo.OnDragCallBack += OnDragItem;
						mPlayerItems[loop].udo.OnDropCallback += OnDropItem;
						mPlayerItems[loop].udo.OnPressCallBack += OnPressItem;
						
						// Every handler identifies a slot by these Param values: group picks the
						// array in mGroups and index picks the position in it. The id starts at 0
						// until SetItemAt binds the stored record.
						mPlayerItems[loop].udo.Param.group = (byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_CHAR_EQUIPMENT;
						mPlayerItems[loop].udo.Param.index = loop;
						mPlayerItems[loop].udo.Param.id = 0;
						mPlayerItems[loop].udo.LimitScrollDir = false;
						mPlayerItems[loop].Lock.gameObject.SetActive(false);
						mPlayerItems[loop].effect.gameObject.SetActive(false);

						// Draws the stored record for this index into the slot.
						GodhoodManager.GetInstance().SetItemAt(mPlayerItems[loop], playerGroup[loop]);
					}
				}
			}
			// Must run after the loop above, because it writes into all eight player slots.
			UpdatePlayerUnLock();

			GodhoodObjectInfo[] petGroup = GodhoodManager.GetInstance().GetGroup(EGodhoodStorageType.GODHOOD_STORAGE_TYPE_PET_EQUIPMENT);
			
			panelTransform = mUIObject.transform.Find("Panel/PanelLeft/PanelTable/Panel1");
			if(null != panelTransform){
				for (int loop=0; loop<ItemCountPerPage; loop++){
					tempTransform = panelTransform.Find("Item"+loop.ToString());
					if(null != tempTransform){
						mPetItems[loop] = new GodhoodManager.ItemElem();
						mPetItems[loop].udo = tempTransform.GetComponent<UIMyDragObject>();
						mPetItems[loop].label = tempTransform.GetComponentInChildren<UILabel>();
						mPetItems[loop].tex = tempTransform.GetComponentInChildren<UITexture>();
						UISprite[] lockprops = tempTransform.GetComponentsInChildren<UISprite>();
						foreach(UISprite prop in lockprops){
							if("Lock" == prop.name){
								mPetItems[loop].Lock = prop;
							}
						}
						mPetItems[loop].effect = tempTransform.GetComponentInChildren<UISpriteAnimation>();
						mPetItems[loop].us = mPetItems[loop].effect.transform.GetComponent<UISprite>();

						// Pet slots also use OnClickPlayerItem, so they get the same two-action
						// popup as player slots.
						mPetItems[loop].udo.OnClickCallBack += OnClickPlayerItem;
						mPetItems[loop].udo.OnDragCallBack += OnDragItem;
						mPetItems[loop].udo.OnDropCallback += OnDropItem;
						mPetItems[loop].udo.OnPressCallBack += OnPressItem;
						
						mPetItems[loop].udo.Param.group = (byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_PET_EQUIPMENT;
						mPetItems[loop].udo.Param.index = (byte)loop;
						mPetItems[loop].udo.Param.id = 0;
						mPetItems[loop].udo.LimitScrollDir = false;
						mPetItems[loop].Lock.gameObject.SetActive(false);
						mPetItems[loop].effect.gameObject.SetActive(false);

						GodhoodManager.GetInstance().SetItemAt(mPetItems[loop], petGroup[loop]);
					}
				}
			}
			// Like the player update, this must follow the loop that builds the pet slots.
			UpdatePetUnLock();

			GodhoodManager.GetInstance().GetGodhoodBaseInfo();

			GodhoodObjectInfo[] bagGruop = GodhoodManager.GetInstance().GetGroup(EGodhoodStorageType.GODHOOD_STORAGE_TYPE_INVENTORY);
			string temp;
			// The prefab is loaded once and instantiated sixteen times. When the load returns
			// null, no bag slot is created.
			UnityEngine.Object gridItemPrefab = Resources.Load(ItemPrefabName);
			for (int loop = 0; loop < 16; loop++){
				if(null != gridItemPrefab){					
					GameObject temp2 = GameObject.Instantiate(gridItemPrefab) as GameObject;
					// The names Item0 to Item15 mirror the child names that Find looks up in the
					// equipment panels.
					temp = "Item" + loop;
					temp2.name = temp;
					temp2.transform.parent = TransformBag;
					temp2.transform.localScale = Vector3.one;
					Vector3 v3Temp = Vector3.zero;
					// Each slot starts at the table origin with z -1. TableBag.Reposition below
					// then lays the slots out once all of them are parented.
					v3Temp.z = -1f;
					temp2.transform.localPosition = v3Temp;
					temp2.layer = LayerMask.NameToLayer("UI");
					mBagItems[loop] = new GodhoodManager.ItemElem();
					mBagItems[loop].udo = temp2.GetComponent<UIMyDragObject>();
					mBagItems[loop].label = temp2.GetComponentInChildren<UILabel>();
					mBagItems[loop].tex = temp2.GetComponentInChildren<UITexture>();
					UISprite[] props = temp2.GetComponentsInChildren<UISprite>();
					foreach(UISprite prop in props){
						if("Lock" == prop.name){
							mBagItems[loop].Lock = prop;
						}
					}
					mBagItems[loop].effect = temp2.GetComponentInChildren<UISpriteAnimation>();
					mBagItems[loop].us = mBagItems[loop].effect.transform.GetComponent<UISprite>();
					// The effect on each bag slot starts hidden, as it does on the equipment
					// slots.
					mBagItems[loop].effect.gameObject.SetActive(false);
					
					if(null != mBagItems[loop].udo){
						mBagItems[loop].udo.OnClickCallBack += OnClickBagItem;
						mBagItems[loop].udo.OnDragCallBack += OnDragItem;
						mBagItems[loop].udo.OnDropCallback += OnDropItem;
						mBagItems[loop].udo.OnPressCallBack += OnPressItem;
						
						mBagItems[loop].udo.Param.group = (byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_INVENTORY;
						mBagItems[loop].udo.Param.index = (byte)loop;
						mBagItems[loop].udo.Param.id = 0;
						mBagItems[loop].udo.LimitScrollDir = false;
						mBagItems[loop].Lock.gameObject.SetActive(false);
					}
					
					GodhoodManager.GetInstance().SetItemAt(mBagItems[loop], bagGruop[loop]);
				}
			}//for
			// Runs only after all sixteen bag slots exist, since it reads every one of them.
			UpdateBagUnlock();

			if (null != TableBag){
				TableBag.Reposition ();
			}

			//>选中玩家
			Transform tr = mUIObject.transform.Find("CameraPreviewPlayer");
			if(null != tr){
				
				// Rotation is turned off on both previews. The models they show are clones made by
				// ReLoadPlayerModel and ReLoadPetModel.
				mPreviewTexturePlayer = tr.GetComponent<UIPreviewTexture>();
				if(null != mPreviewTexturePlayer){
					mPreviewTexturePlayer.EnableRotate(false);
				}
			}

			//>选中宠物
			tr = mUIObject.transform.Find("CameraPreviewPet");
			if(null != tr){
				
				mPreviewTexturePet = tr.GetComponent<UIPreviewTexture>();
				if(null != mPreviewTexturePet){
					mPreviewTexturePet.EnableRotate(false);
				}
			}

			// Both previews have to be found first, because the reload methods do nothing while
			// their preview field is null.
			ReLoadPlayerModel();
			ReLoadPetModel();

			// The popup is created once, here, and kept for this window's lifetime. It is added as
			// a child of the main map window when that window exists.
			mPopUpWnd = (UIGodhoodPopUpWindow)UIManager.GetInstance().CreateWindow("UIGodhoodPopUpWindow");
			UIMainmapWindow mw = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
			if(null != mw){
				mw.AddChildWindow(mPopUpWnd);
			}
			if(null != mPopUpWnd){
				mPopUpWnd.LabelDes.text = "UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n" +
					"UUUUUUUUUUUUUUU\n";
				mPopUpWnd.LabelName.text = "OOOOOOOOOOO";
				mPopUpWnd.CallerPos = new Vector3(100000.0f,100000.0f,0.0f);
				mPopUpWnd.CallerSize = Vector3.one;
				mPopUpWnd.ShowCommon("UUUUUUU","UUUUUUU","UUUUUUU",null,null,null);
			}
		}
		/// <summary>
		/// The button, scroll-panel, manager, DBActor, local-player and pet subscriptions made here
		/// each have a matching removal in UnInitEvent. Any change here has to be mirrored there.
		/// </summary>
		protected override void InitEvent(){
			base.InitEvent();
			
			if (null != ButtonClose){
				ButtonClose.mOnClickBtn += OnClickCloseButton;
			}

			if (null != ButtonAll){
				ButtonAll.mOnClickBtn += OnClickAllButton;
			}

			if (null != ButtonExchange){
				ButtonExchange.mOnClickBtn += OnClickExchangeButton;
			}

			if (null != ButtonReturn){
				ButtonReturn.mOnClickBtn += OnClickReturnButton;
			}

			if(null != ScrollPanelPalyer){
				ScrollPanelPalyer.OnPageChangeCallBack += OnPageChange;
			}

			if(null != CheckBoxPet){
				CheckBoxPet.onStateChange += OnPetCheckboxStateChange;
			}

			if(null != CheckBoxPlayer){
				CheckBoxPlayer.onStateChange += OnPlayerCheckboxStateChange;
			}
			//>
			GodhoodManager.GetInstance().OnNotifyPrayGodhoodCallback += OnNotifyPrayGodhood;
			GodhoodManager.GetInstance().OnNotifyRemoveGodhoodCallback += OnNotifyRemoveGodhood;
			GodhoodManager.GetInstance().OnNotifyRemovePrayGodhoodCallback += OnNotifyRemovePrayGodhood;
			GodhoodManager.GetInstance().OnNotifyUnlockGodhoodBagCallback += OnNotifyUnlockGodhoodBag;
			GodhoodManager.GetInstance().OnNotifyUpdateGodhoodChipCallback += OnNotifyUpdateGodhoodChip;
			GodhoodManager.GetInstance().OnNotifyUpdateGodhoodTotalExpCallback += OnNotifyUpdateGodhoodTotalExp;
			GodhoodManager.GetInstance().OnNotifyUpdateGodhoodXpCallback += OnNotifyUpdateGodhoodVp;
			GodhoodManager.GetInstance().OnNotifyUpdateGodStatusCallback += OnNotifyUpdateGodStatus;
			GodhoodManager.GetInstance().OnRepMoveGodhoodCallback += OnRepMoveGodhood;
			GodhoodManager.GetInstance().OnNotifyCharGodhoodBaseInfoCallback += OnNotifyCharGodhoodBaseInfo;
			GodhoodManager.GetInstance().OnNotifyGodStatusListCallback += OnNotifyGodStatusList;
			GodhoodManager.GetInstance().OnNotifyPrayZoneGodhoodListCallback += OnNotifyPrayZoneGodhoodList;
			GodhoodManager.GetInstance().OnRepQueryGodhoodInfoCallback += OnRepQueryGodhoodInfo;
			
			DBActor tempActor = DBManager.GetInstance().GetDB<DBActor>();
			if(null != tempActor){
				tempActor.OnPlayerInfoModifyCallback += OnPlayerIntoChange;
			}
			
			Actor LocalPlayer = Game.GetInstance().GetLocalPlayer();
			// A model switch and a weapon switch both rebuild the player preview through
			// PlayerModelChanged.
			LocalPlayer.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, PlayerModelChanged);
			LocalPlayer.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, PlayerModelChanged);

			// OnPetChange clears the pet preview's HasLoaded flag before reloading, so a new pet
			// gets a new clone.
			PetManager.GetInstance().RegisterEvent (PetManager.PetEvent.PE_PetDisplayChange, OnPetChange);
		}

		/// <summary>
		/// After the base teardown, destroys the model clones that the two reload methods handed to
		/// the preview textures.
		/// </summary>
		protected override void UnInitUI(){
			base.UnInitUI();

			//>destory the model
			if(null != mPreviewTexturePlayer){
				UnityEngine.Object.DestroyObject(mPreviewTexturePlayer.mGameObject);
			}

			if(null != mPreviewTexturePet){
				UnityEngine.Object.DestroyObject(mPreviewTexturePet.mGameObject);
			}
		}

		protected override void UnInitEvent(){
			base.UnInitEvent();

			if (null != ButtonClose){
				ButtonClose.mOnClickBtn -= OnClickCloseButton;
			}
			
			if (null != ButtonAll){
				ButtonAll.mOnClickBtn -= OnClickAllButton;
			}
			
			if (null != ButtonExchange){
				ButtonExchange.mOnClickBtn -= OnClickExchangeButton;
			}
			
			if (null != ButtonReturn){
				ButtonReturn.mOnClickBtn -= OnClickReturnButton;
			}

			if(null != ScrollPanelPalyer){
				ScrollPanelPalyer.OnPageChangeCallBack -= OnPageChange;
			}
			
			//<
			GodhoodManager.GetInstance().OnNotifyPrayGodhoodCallback -= OnNotifyPrayGodhood;
			GodhoodManager.GetInstance().OnNotifyRemoveGodhoodCallback -= OnNotifyRemoveGodhood;
			GodhoodManager.GetInstance().OnNotifyRemovePrayGodhoodCallback -= OnNotifyRemovePrayGodhood;
			GodhoodManager.GetInstance().OnNotifyUnlockGodhoodBagCallback -= OnNotifyUnlockGodhoodBag;
			GodhoodManager.GetInstance().OnNotifyUpdateGodhoodChipCallback -= OnNotifyUpdateGodhoodChip;
			GodhoodManager.GetInstance().OnNotifyUpdateGodhoodTotalExpCallback -= OnNotifyUpdateGodhoodTotalExp;
			GodhoodManager.GetInstance().OnNotifyUpdateGodhoodXpCallback -= OnNotifyUpdateGodhoodVp;
			GodhoodManager.GetInstance().OnNotifyUpdateGodStatusCallback -= OnNotifyUpdateGodStatus;
			GodhoodManager.GetInstance().OnRepMoveGodhoodCallback -= OnRepMoveGodhood;
			GodhoodManager.GetInstance().OnNotifyCharGodhoodBaseInfoCallback -= OnNotifyCharGodhoodBaseInfo;
			GodhoodManager.GetInstance().OnNotifyGodStatusListCallback -= OnNotifyGodStatusList;
			GodhoodManager.GetInstance().OnNotifyPrayZoneGodhoodListCallback -= OnNotifyPrayZoneGodhoodList;
			GodhoodManager.GetInstance().OnRepQueryGodhoodInfoCallback -= OnRepQueryGodhoodInfo;
			
			DBActor tempActor = DBManager.GetInstance().GetDB<DBActor>();
			if(null != tempActor){
				tempActor.OnPlayerInfoModifyCallback -= OnPlayerIntoChange;
			}

			Actor LocalPlayer = Game.GetInstance().GetLocalPlayer();
			
			if(null != LocalPlayer){
				LocalPlayer.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, PlayerModelChanged);
				LocalPlayer.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, PlayerModelChanged);
			}

			PetManager.GetInstance().UnregisterEvent (PetManager.PetEvent.PE_PetDisplayChange, OnPetChange);
		}

		/// <summary>
		/// Refreshes the strength and chip labels and tries the pet model again. The pet model only
		/// loads if its preview has not loaded yet.
		/// </summary>
		protected override void ResetVar(){
			base.ResetVar();
			UpdateGodBaseInfo();
			ReLoadPetModel();
		}

		protected void PlayerModelChanged(CEventBaseArgs arg){
			ReLoadPlayerModel();
		}

		/// <summary>
		/// Clones the live local player's GameObject for the preview. Object.Destroy is deferred to
		/// the end of the frame, so the clone's LocalPlayer component clears its text mesh first
		/// and is removed afterwards. The preview keeps the clone until UnInitUI destroys it.
		/// </summary>
		protected void ReLoadPlayerModel(){
			if(null != mPreviewTexturePlayer){
				GameObject lplayer = Game.GetInstance().MainInterface.GetLocalPlayer().gameObject;
				GameObject go = UnityEngine.Object.Instantiate(lplayer.gameObject) as GameObject;
				mPreviewTexturePlayer.SetGameObject(go);
				// to dispose useless component
				LocalPlayer player = mPreviewTexturePlayer.mGameObject.GetComponent<LocalPlayer>();
				player.ClearTextMesh();
    			UnityEngine.Object.Destroy(player);
			}
		}

		/// <summary>
		/// Skips while HasLoaded is true. It also needs the pet preview, PetManager reporting a pet
		/// and a MainPet on the local player. The clone is turned -90 degrees about the up axis
		/// before its Pet component is destroyed.
		/// </summary>
		protected void ReLoadPetModel(){
			if(null != mPreviewTexturePet && (false == mPreviewTexturePet.HasLoaded) && PetManager.GetInstance().HasPet() && null != Game.GetInstance().MainInterface.GetLocalPlayer().MainPet){
				GameObject pet = Game.GetInstance().MainInterface.GetLocalPlayer().MainPet.gameObject;
				GameObject go = UnityEngine.Object.Instantiate(pet.gameObject) as GameObject;
				mPreviewTexturePet.SetGameObject(go);
				// to dispose useless component
    			Pet player = mPreviewTexturePet.mGameObject.GetComponent<Pet>();
    			player.transform.rotation = Quaternion.AngleAxis (-90, Vector3.up);
    			UnityEngine.Object.Destroy(player);
			}

		}
		#endregion

		#region ui_refresh
		/// <summary>
		/// Reads the base info fresh on each call and writes the total exp and chip count into the
		/// two labels. A missing label is skipped.
		/// </summary>
		protected void UpdateGodBaseInfo(){
			GodhoodBaseInfo godBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
			if(null != LabelGodStrength){
				LabelGodStrength.text = string.Format("神力值 : [c8c800]{0}点[-]", godBaseInfo.godhood_total_exp);
			}
			
			if(null != LabelChip){
				LabelChip.text = string.Format("神格碎片 : [c8c800]{0}[-]", godBaseInfo.godhood_chip_count);
			}	
		}

		/// <summary>
		/// Slots at index &gt;= godhood_char_equip_slot_count are locked and show their unlock
		/// level plus the lock icon. Lower slots are unlocked and cleared only if empty. With a
		/// count of 5, for example, slots 0-4 unlock and slots 5-7 show their levels. Occupied
		/// unlocked slots keep what SetItemAt drew.
		/// </summary>
		protected void UpdatePlayerUnLock(){
			GodhoodBaseInfo godBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
			for(byte loopUnlock = 0; loopUnlock < ItemCountPerPage; loopUnlock++){
				if(loopUnlock >= godBaseInfo.godhood_char_equip_slot_count){
					mPlayerItems[loopUnlock].udo.Param.locked = true;
					
					mPlayerItems[loopUnlock].label.text = string.Format("{0}级解锁", GodhoodManager.GetInstance().GetPlayerUnLockLevelBySlotIndex(loopUnlock));
					ItemManager.GetInstance().GetItemIcon(mPlayerItems[loopUnlock].tex, LockName);
					
				}else{
					mPlayerItems[loopUnlock].udo.Param.locked = false;
					if(0 == mPlayerItems[loopUnlock].udo.Param.id){
						mPlayerItems[loopUnlock].label.text = "";
						mPlayerItems[loopUnlock].tex.mainTexture = null;
					}
					
				}
			}
		}

		/// <summary>
		/// Same rule as UpdatePlayerUnLock, checked against godhood_pet_equip_slot_count and using
		/// the pet unlock levels.
		/// </summary>
		protected void UpdatePetUnLock(){
			GodhoodBaseInfo godBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
			for(byte loopUnlock = 0; loopUnlock < ItemCountPerPage; loopUnlock++){
				if(loopUnlock >= godBaseInfo.godhood_pet_equip_slot_count){
					mPetItems[loopUnlock].udo.Param.locked = true;
					
					mPetItems[loopUnlock].label.text = string.Format("{0}级解锁", GodhoodManager.GetInstance().GetPetUnLockLevelBySlotIndex(loopUnlock));
					ItemManager.GetInstance().GetItemIcon(mPetItems[loopUnlock].tex, LockName);
					
				}else{
					mPetItems[loopUnlock].udo.Param.locked = false;
					if(0 == mPetItems[loopUnlock].udo.Param.id){
						mPetItems[loopUnlock].label.text = "";
						mPetItems[loopUnlock].tex.mainTexture = null;
					}
				}
			}
		}

		/// <summary>
		/// Bag slots below godhood_slot_count are unlocked and the rest get the lock icon. With a
		/// count of 10, slots 0-9 unlock and slots 10-15 are locked. Unlike the equipment pages,
		/// locked bag slots get no label text.
		/// </summary>
		protected void UpdateBagUnlock(){
			GodhoodBaseInfo godBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
			for(byte loopUnlock = 0; loopUnlock < 16; loopUnlock++){
				if(loopUnlock < godBaseInfo.godhood_slot_count){
					if (null != mBagItems[loopUnlock].udo) {
						mBagItems[loopUnlock].udo.Param.locked = false;
					}
					if(0 == mBagItems[loopUnlock].udo.Param.id){
						mBagItems[loopUnlock].tex.mainTexture = null;
					}
					
				}else{
					if (null != mBagItems[loopUnlock].udo) {
						mBagItems[loopUnlock].udo.Param.locked = true;
					}
					ItemManager.GetInstance().GetItemIcon(mBagItems[loopUnlock].tex, LockName);
				}
			}
		}
		/// <summary>
		/// Checkbox to scroll direction. OnPageChange handles the reverse direction, so the
		/// checkboxes and the page stay in step.
		/// </summary>
		protected void OnPlayerCheckboxStateChange(bool state){
			if(true == state && null != ScrollPanelPalyer){
				ScrollPanelPalyer.ScrollToPage(0);
			}
		}
		protected void OnPetCheckboxStateChange(bool state){
			if(true == state && null != ScrollPanelPalyer){
				ScrollPanelPalyer.ScrollToPage(1);
			}
		}

		/// <summary>
		/// Marks the checkbox that matches the new page. Reaching page 1 also tries to load the pet
		/// model.
		/// </summary>
		protected void OnPageChange(ushort page){
			if(0 == page){
				if(null != CheckBoxPlayer){
					CheckBoxPlayer.SetChecked = true;
				}
			}else if(1 == page){
				if(null != CheckBoxPet){
					CheckBoxPet.SetChecked = true;
				}
				ReLoadPetModel();
			}
		}
		#endregion

		#region ui_operate
		/// <summary>
		/// Closing goes through the main map window's god button handler instead of hiding this
		/// window directly. The return button takes the same path.
		/// </summary>
		protected void OnClickCloseButton(){
			if(null != mMainWindow){
				mMainWindow.OnClickGodBtn();
			}
		}

		/// <summary>
		/// Sends the all-amalgamate request straight away, with no confirmation dialog.
		/// </summary>
		protected void OnClickAllButton(){
			GodhoodManager.SendReqGodhoodAllAmalgamate();
		}

		/// <summary>
		/// Each click asks UIManager for a new exchange window and attaches it to the main map
		/// window when that window exists.
		/// </summary>
		protected void OnClickExchangeButton(){
			mExchangeWindow = (UIGodhoodExchangeWindow)UIManager.GetInstance().CreateWindow("UIGodhoodExchangeWindow");
			UIMainmapWindow mw = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
			if(null != mw){
				mw.AddChildWindow(mExchangeWindow);
			}
			if(null != mExchangeWindow){
				mExchangeWindow.Show();
			}
		}

		protected void OnClickReturnButton(){
			OnClickCloseButton();
		}

		#region bag_operate
		/// <summary>
		/// Confirm callback for the unlock dialog. param1 carries the slot count and param2 the
		/// cost, both set in OnClickBagItem. The cost is checked against bound and unbound gold
		/// added together.
		/// </summary>
		protected void OnUnLockBag(object param){
			GodhoodManager.GodhoodParam gpParam = param as GodhoodManager.GodhoodParam;
			if(null == gpParam){
				return;
			}
			GodhoodManager.GetInstance().GetGodhoodBaseInfo();
			if(gpParam.param2 > (DBActor.LocalActorInfo.bind_gold + DBActor.LocalActorInfo.gold)){
				// Shows notify message 34 and returns without sending the unlock request.
				UINotifyMessageManager.GetInstance().ShowMessage(34);
				return;
			}
			GodhoodManager.SendReqUnlockGodhoodBag((byte)(gpParam.param1));
		}
		#endregion
		//>bag item
		protected void OnClickBagItem(UIMyDragObject caller){
			// A click that ended a drag is ignored. A locked slot offers to unlock every slot up
			// to and including itself. A filled unlocked slot opens the popup with equip, sell and
			// lock actions. An empty unlocked slot does nothing.
			if(caller.HasDraged){
				return;
			}
			if(true == caller.Param.locked){
				GodhoodBaseInfo godBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
				// Counts from the first locked slot up to this one. With godhood_slot_count 10 and
				// index 12, that is 12 - 10 + 1 = 3 slots. The cost comes from GetUnLockCost for
				// the clicked index.
				byte unLockCount = (byte)(caller.Param.index - godBaseInfo.godhood_slot_count + 1);
				int temp = GodhoodManager.GetInstance().GetUnLockCost((byte)caller.Param.index);
				GodhoodManager.GodhoodParam param = new GodhoodManager.GodhoodParam();
				param.param1 = unLockCount;
				param.param2 = temp;
				string msg = string.Format("   消耗[c8c800]{0}金币[-]解锁[c8c800]{1}[-]个神格格子\n (优先使用绑定金币)", temp, unLockCount);
				UIManager.GetInstance().ShowNoticeDlg(msg, OnUnLockBag, null, param);
			}else if(0 != caller.Param.id){
				if(null != mPopUpWnd){
					GodhoodObjectInfo info = GodhoodManager.GetInstance().GetGodhoodObjectInfo((EGodhoodStorageType)caller.Param.group, (byte)caller.Param.index);
					// The third button's label depends on whether the stored record's locked field
					// equals 1.
					string lockstr = "锁 定";
					if(null != info && (1 == info.locked)){
						lockstr = "解 锁";
					}
					mPopUpWnd.Caller = caller;
					mPopUpWnd.CallerPos = caller.transform.position;
					mPopUpWnd.CallerSize = caller.Size;
					// Scales the slot size by the window root's local scale. Only bag clicks apply
					// this scaling; equipment clicks pass the raw size.
					mPopUpWnd.CallerSize.x *= mUIObject.transform.localScale.x;
					mPopUpWnd.CallerSize.y *= mUIObject.transform.localScale.y;
					if(null != ScrollPanelPalyer){
						// Stores the left panel's current page in the caller's callbackVar1 so
						// that it travels with the popup's Caller.
						mPopUpWnd.Caller.Param.callbackVar1 = ScrollPanelPalyer.Page;
					}
					mPopUpWnd.ShowCommon("装 备","出 售",lockstr,mPopUpWnd.OnEquipGodhood,mPopUpWnd.OnSellGodhood,mPopUpWnd.OnLockGodhood);
				}
			}
		}
		//> player item
		protected void OnClickPlayerItem(UIMyDragObject caller){
			// Handles both player and pet slots. Empty slots and clicks that ended a drag are
			// ignored and locked slots do nothing. Any other slot opens the two-button popup wired
			// to OnUnEquipGodhood and OnFosterGodhood.
			if(0 == caller.Param.id){
				return;
			}
			if(caller.HasDraged){
				return;
			}
			if(true == caller.Param.locked){
				
			}else{
				
				if(null != mPopUpWnd){
					
					mPopUpWnd.Caller = caller;
					mPopUpWnd.CallerPos = caller.transform.position;
					mPopUpWnd.CallerSize = caller.Size;
					string temp = "卸 下";
					mPopUpWnd.ShowCommon(temp,"培 养",mPopUpWnd.OnUnEquipGodhood,mPopUpWnd.OnFosterGodhood);
				}
			}
		}

		/// <summary>
		/// Same flow as OnClickPlayerItem.
		/// </summary>
		protected void OnClickPetItem(UIMyDragObject caller){
			if(0 == caller.Param.id){
				return;
			}
			if(caller.HasDraged){
				return;
			}
			if(true == caller.Param.locked){
				
			}else{
				
				if(null != mPopUpWnd){
					
					mPopUpWnd.Caller = caller;
					mPopUpWnd.CallerPos = caller.transform.position;
					mPopUpWnd.CallerSize = caller.Size;
					string temp = "卸 下";
					mPopUpWnd.ShowCommon(temp,"培 养",mPopUpWnd.OnUnEquipGodhood,mPopUpWnd.OnFosterGodhood);
				}
			}
		}
		#endregion
		#region callback
		/// <summary>
		/// Clears HasLoaded so that ReLoadPetModel builds a new clone for the current pet.
		/// </summary>
		protected void OnPetChange(CEventBaseArgs kArgs){
			mPreviewTexturePet.HasLoaded = false;
			ReLoadPetModel ();
		}
		protected void OnNotifyPrayGodhood(byte index){
			
		}
		
		protected void OnNotifyRemovePrayGodhood(byte index){
			
		}
		
		/// <summary>
		/// Clears one slot by binding it to no record. group must be one of the three registered
		/// storage types and index must fall inside that array.
		/// </summary>
		protected void OnNotifyRemoveGodhood(byte group, byte index){
			GodhoodManager.GetInstance().SetItemAt(mGroups[group][index], null);
		}
		
		/// <summary>
		/// Redraws both ends of a move from the manager's stored records, so each slot shows
		/// whatever it holds now.
		/// </summary>
		protected void OnRepMoveGodhood(byte src_group, byte src_index, byte dst_group, byte dst_index){
			GodhoodManager.GetInstance().SetItemAt(mGroups[src_group][src_index], src_group, src_index);
			GodhoodManager.GetInstance().SetItemAt(mGroups[dst_group][dst_index], dst_group, dst_index);
		}
		
		protected void OnNotifyUpdateGodStatus(byte god_index, byte active){
			
		}
		
		protected void OnNotifyUpdateGodhoodVp(ushort vp_count){
			
		}
		
		protected void OnNotifyUpdateGodhoodChip(uint chip_count){
			UpdateGodBaseInfo();
		}
		
		/// <summary>
		/// Only the group that changed is redrawn. The update methods reread the slot counts from
		/// the base info.
		/// </summary>
		protected void OnNotifyUnlockGodhoodBag(byte group, byte total_unlock_count){
			if((byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_INVENTORY == group){
				UpdateBagUnlock();
			}else if((byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_CHAR_EQUIPMENT == group){
				UpdatePlayerUnLock();
			}else if((byte)EGodhoodStorageType.GODHOOD_STORAGE_TYPE_PET_EQUIPMENT == group){
				UpdatePetUnLock();
			}
		}
		
		protected void OnNotifyUpdateGodhoodTotalExp(uint godhood_total_exp){
			UpdateGodBaseInfo();
		}
		
		protected void OnNotifyCharGodhoodBaseInfo(){
			UpdateGodBaseInfo();
		}
		
		protected void OnNotifyGodStatusList(){
			
		}
		
		protected void OnNotifyPrayZoneGodhoodList(){
			
		}
		
		/// <summary>
		/// Rebinds every slot of the queried group in index order: 16 slots for the inventory and 8
		/// for either equipment page.
		/// </summary>
		protected void OnRepQueryGodhoodInfo(byte godhood_group){
			GodhoodManager.ItemElem[] items = mGroups[godhood_group];
			for(byte loop = 0; loop < items.Length; loop++){
				GodhoodManager.GetInstance().SetItemAt(items[loop], godhood_group, loop);
			}
		}

		protected void OnPlayerIntoChange(){
		}

		/// <summary>
		/// Releasing any press hides the floating drag icon, whichever slot was pressed.
		/// </summary>
		protected void OnPressItem(UIMyDragObject caller, bool press){
			if(false == press){
				if(null != mDraging.udo){
					mDraging.udo.gameObject.SetActive(false);
				}
			}
		}
		#endregion

		#region drag
		/// <summary>
		/// Locked or empty slots cannot be dragged. On every drag event the floating icon is
		/// parented under the bag table at local z -20 and takes the source slot's icon name,
		/// effect colour and layer. It is then moved to the mouse position, converted through the
		/// UI main camera.
		/// </summary>
		protected void OnDragItem(UIMyDragObject caller, Vector2 del){

			mDragingCaller = caller;
			if(caller.Param.locked || 0 == caller.Param.id){
				return;
			}
			if(null != caller && null != mDraging.udo){
				GodhoodManager.ItemElem item = mGroups[caller.Param.group][(byte)caller.Param.index];
				if(null != item){
					mDraging.udo.gameObject.SetActive(true);
					ItemManager.GetInstance().GetItemIcon(mDraging.tex, item.tex.mainTexture.name);
					mDraging.effect.gameObject.SetActive(true);
					mDraging.effect.namePrefix = GodhoodManager.GodhoodEffectName;
					mDraging.us.color = item.us.color;
					mDraging.udo.transform.parent = TransformBag;
					Vector3 v3Temp = Vector3.zero;
					v3Temp.z = -20f;
					mDraging.udo.transform.localPosition = v3Temp;
					mDraging.udo.transform.localScale = Vector3.one;
					mDraging.udo.gameObject.layer = item.tex.gameObject.layer;
				}
			}
			if(null != mDraging.udo){
				Vector3 v3 = Input.mousePosition;
				v3.z = mDraging.udo.transform.position.z;
				v3 = UIManager.GetInstance().UIMain.MainCam.ScreenToWorldPoint(v3);
				mDraging.udo.transform.position = v3;
			}
		}
		#endregion

		#region drop
		/// <summary>
		/// Confirm callback for the merge dialog. param1 to param4 are the drop group, drop index,
		/// caller group and caller index set in OnDropItem, each narrowed to a byte.
		/// </summary>
		protected void OnAmalgamate(object param){
			GodhoodManager.GodhoodParam gpParam = param as GodhoodManager.GodhoodParam;
			if(null == gpParam){
				return;
			}
			GodhoodManager.SendReqGodhoodAmalgamate((byte)gpParam.param1, (byte)gpParam.param2, (byte)gpParam.param3, (byte)gpParam.param4);
		}

		/// <summary>
		/// Ignores any drop that involves a locked slot or has an empty drop object. When both
		/// slots hold items, the pair becomes a merge request behind a confirmation dialog.
		/// Otherwise the group numbers choose between equip, unequip and move.
		/// </summary>
		protected void OnDropItem(UIMyDragObject caller, UIMyDragObject drop){
			if(null == caller || null == drop){
				return;
			}
			if(caller.Param.locked || drop.Param.locked || 0 == drop.Param.id){
				return;
			}
			if(caller.Param.id != 0 && drop.Param.id != 0){
				uint baseID = drop.Param.id;
				uint dropedID = caller.Param.id;
				GodhoodObjectInfo dropedInfo = GodhoodManager.GetInstance().GetGodhoodObjectInfo((EGodhoodStorageType)drop.Param.group, (byte)drop.Param.index);
				GodhoodObjectInfo baseInfo = GodhoodManager.GetInstance().GetGodhoodObjectInfo((EGodhoodStorageType)caller.Param.group, (byte)caller.Param.index);
				// IsBetter decides which id is treated as the base and which as the dropped one.
				// When dropedInfo is not better, both the ids and the infos are swapped.
				if(false == GodhoodManager.GetInstance().IsBetter(dropedInfo, baseInfo)){
					baseID = caller.Param.id;
					dropedID = drop.Param.id;
					GodhoodObjectInfo gInfo = dropedInfo;
					dropedInfo = baseInfo;
					baseInfo = gInfo;
				}
				GodhoodTypeInfo baseType = GodhoodManager.GetInstance().GetGodhoodTypeInfo(baseID);
				GodhoodTypeInfo dropedType = GodhoodManager.GetInstance().GetGodhoodTypeInfo(dropedID);

				if(null == baseType || null == dropedType || null == baseInfo){
					return;
				}
				// The experience shown is the dropped type's base_exp plus the cur_exp of baseInfo
				// after any swap. For example, a base_exp of 50 and a cur_exp of 20 show 70.
				string msg = string.Format("神格[ff0000]{1}[-]将被融合，增加神格[ff0000]{0}[-][ff0000]{2}[-]点经验", baseType.name, dropedType.name, dropedType.base_exp + baseInfo.cur_exp);
				GodhoodManager.GodhoodParam param = new GodhoodManager.GodhoodParam();
				// The request always lists the drop slot first and the caller slot second,
				// whatever the swap above decided.
				param.param1 = drop.Param.group;
				param.param2 = drop.Param.index;
				param.param3 = caller.Param.group;
				param.param4 = caller.Param.index;
				UIManager.GetInstance().ShowNoticeDlg(msg, OnAmalgamate, null, param);
			}else{
				// Drops with drop id 0 already returned above, so this branch runs only with
				// caller id 0 and this test always holds here.
				if(0 == caller.Param.id){//caller is empty grid
					//only equipment accept
					if((1 == caller.Param.group) || (2 == caller.Param.group)){
						// A caller in group 1 or 2 accepts only a drop that comes from group 3.
						if(3 != drop.Param.group){
							return;
						}
					}
					
					
					// A caller in group 1 or 2 sends an equip with the caller slot and the drop
					// index. A caller in group 3 sends an unequip when the drop came from group 1
					// or 2, or a move otherwise. Any other caller group sends nothing.
					if( (1 == caller.Param.group) || (2 == caller.Param.group) ){
						GodhoodManager.SendReqGodhoodEquip(caller.Param.group, (byte)caller.Param.index, (byte)drop.Param.index);
					}else if( 3 == caller.Param.group ){
						if(1 == drop.Param.group || 2 == drop.Param.group){
							GodhoodManager.SendReqGodhoodUnEquip(drop.Param.group, (byte)drop.Param.index, (byte)caller.Param.index);
						}else if(3 == drop.Param.group){//only bag capacity accept
							GodhoodManager.SendReqGodhoodMove((byte)drop.Param.index, (byte)caller.Param.index);
						}
					}
				}
			}
			
		}
		#endregion
	}
}
