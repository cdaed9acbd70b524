/*
 * Shows the local pet's level, stats, experience, star rating, six equipment slots and a rotated
 * 3D copy of the pet, and opens the feed, skill, attribute and bag windows from its buttons.
 * InitUI binds widgets by child path under "Panel/", partly by reflection over public fields, and
 * InitEvent then subscribes to item, pet and skill manager events. ResetVar fills the labels from
 * PetManager's PetInfo, while item events redraw slot icons through OnPagePropChange and the
 * per-slot upgrade buttons through OnPropChange. UnInitEvent removes every handler InitEvent
 * added, and UnInitUI clears the static SInstance and destroys the preview clone.
 */
using UnityEngine;
using ly;

namespace ly.ui
{
    public class UIPetMainWindow : UIGuideWindow
    {
        public UILabel LabelLevel;
        public UILabel LabelTribe;//种族
        public UILabel LabelStrength;
        public UILabel LabelIntellent;
        public UILabel LabelStunt;
        public UILabel LabelExp;
        public UILabel LabelRemainTime;//剩余使用时间
        public UILabel LabelLifeTime; //寿命
        public UILabel LabelInhesionScore;
        public UILabel LabelInhesionCount;
        public UIButton ButtonFeed;//喂养
        public UIButton ButtonSkill;// 技能
        public UIButton ButtonAttribute;//资质
        public UIButton ButtonClose;
        public UIButton ButtonBag;
        public UIImageButton ButtonChangeDisplay;
        public UISlider SliderExp;
        public UITexture TextureHero;
        /// <summary>
        /// Six equipment slots indexed by slot number; mBetterButtons and mReelTexFlag use the same
        /// index, and each element is created in InitUI.
        /// </summary>
        public ItemManager.ItemElem[] PetItems = new ItemManager.ItemElem[6];
        UIPropPopUpDlg PropPopUpDlg = null;
        UIPreviewTexture mPreviewTexture = null;
        UIMyButton[] mBetterButtons = new UIMyButton[6];
        UITexture[] mReelTexFlag = new UITexture[6];
        DBPetTemplate mkDBPetTemplate = null;
        DBActorLevel mkDBActorLevel = null;
        /// <summary>
        /// Set in InitUI only after mUIObject is confirmed, and reset to null in UnInitUI.
        /// </summary>
        public static UIPetMainWindow SInstance = null;


        /// <summary>
        /// StarRoot grid holding Star0 to Star5; ResetVar shows the first star_level of them and
        /// re-lays out the grid.
        /// </summary>
        public UIGrid mkStarGrid = null;
        public UnityEngine.GameObject[] mkStars = new UnityEngine.GameObject[6];

        public UIPetMainWindow()
            : base()
        {
            // The name that InitUI's error log reports when mUIObject is missing.
            mPrefabName = "UIPetMainWindow";
        }

        override protected void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_Alpha;

            if (null == mUIObject)
            {
                Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]", mPrefabName));
                return;
            }

            SInstance = this;

            // Both tables are cached here for ResetVar, which reads pet names and per-level
            // experience figures from them.
            mkDBPetTemplate  = DBManager.GetInstance().GetDB<DBPetTemplate>();
            mkDBActorLevel  = DBManager.GetInstance().GetDB<DBActorLevel>();

            
            Transform kTrans = null;

            // Found by hand because the reflection loop below compares exact field types, so a
            // UIImageButton field is never matched as UIButton.
            kTrans = mUIObject.transform.Find("Panel/ButtonChangeDisplay");
            if (kTrans != null)
            {
                ButtonChangeDisplay = kTrans.GetComponent<UIImageButton>();
            }

            System.Type kType = this.GetType();
			// GetFields() with no flags yields public fields only, so private fields such as
			// mBetterButtons are never bound by name here.
			System.Reflection.FieldInfo[] kFields = kType.GetFields();
           
            foreach ( System.Reflection.FieldInfo kField in kFields )
            {
                // A public field is bound only if a child named exactly like the field exists
                // under Panel and the field's type is one of the four listed; arrays, the grid and
                // the static instance are skipped.
                kTrans = mUIObject.transform.Find("Panel/" + kField.Name);

                if ( null == kTrans ) continue;

                if ( kField.FieldType == typeof( UILabel )) 	      kField.SetValue( this, kTrans.GetComponent<UILabel>());
				else if( kField.FieldType == typeof( UIButton ))      kField.SetValue( this, kTrans.GetComponent<UIButton>());
				else if( kField.FieldType == typeof( UISlider ))      kField.SetValue( this, kTrans.GetComponent<UISlider>());
				else if( kField.FieldType == typeof( UITexture))      kField.SetValue( this, kTrans.GetComponent<UITexture>());


            }

            string strText = string.Empty;

            for (ushort i = 0; i < 6; ++i)
            {
                PetItems[i] = new ItemManager.ItemElem();

                // Each slot gets a fresh ItemElem even when its PetItem child is missing, so later
                // SetItemAt calls always have an element to write into.
                kTrans = mUIObject.transform.Find("Panel/PetItem" + i);
                if (null != kTrans)
                {
                    PetItems[i].udo = kTrans.GetComponent<UIMyDragObject>();
                    PetItems[i].label = kTrans.GetComponentInChildren<UILabel>();
                    PetItems[i].tex = kTrans.GetComponentInChildren<UITexture>();
                    PetItems[i].us = kTrans.GetComponentInChildren<UISprite>();
                    if (null != PetItems[i].udo)
                    {
                        PetItems[i].udo.OnClickCallBack += OnClickItem;
                        // The slot number stored here is what OnClickItem uses to fetch the
                        // equipped item for this slot.
                        PetItems[i].udo.Param.index = i;
                    }
                }


                strText = "Panel/PetItem";
                strText += string.Format("{0}", i);
                strText += "/TextureFlag";
                kTrans = mUIObject.transform.Find(strText);
                if (null == kTrans)
                    return;
                mReelTexFlag[i] = kTrans.GetComponent<UITexture>();

                kTrans = mUIObject.transform.Find("Panel/PanelBetter/Button" + i);
                if (null != kTrans)
                {
                    mBetterButtons[i] = kTrans.GetComponent<UIMyButton>();
                    if (null != mBetterButtons[i])
                    {
                        // Upgrade buttons start hidden; OnPropChange decides which ones appear.
                        mBetterButtons[i].gameObject.SetActive(false);
                    }
                    if (null != mBetterButtons[i])
                    {
                        mBetterButtons[i].OnClickCallBack += OnClickExchangeBetterButton;
                    }

                }    
                		
            }


			// Stars are hidden up front and only revealed by ResetVar according to the pet's star
			// level.
			mkStarGrid = mUIObject.transform.Find("Panel/StarRoot").GetComponent<UIGrid>();
            for (int i = 0; i < mkStars.Length; i++)
            {
                mkStars[i] = mkStarGrid.transform.Find("Star" + i).gameObject;
                mkStars[i].SetActive(false);
            }

            Transform kTran = mUIObject.transform.Find("CameraPreview");
            if (null != kTran)
            {
                mPreviewTexture = kTran.GetComponent<UIPreviewTexture>();
            }

            
            // Builds the preview copy as soon as the preview camera has been found.
            ChangePreview();

            UIAutoAlignWindow kUIAutoAlignWindow = UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow();
            if (kUIAutoAlignWindow != null)
            {
                // Registers this window with the auto-align manager, which OnClickAttribute and
                // OnClickCloseButton later use to switch windows.
                kUIAutoAlignWindow.CreateSpringWindow(this);
            }
        }

        private void ChangePreview()
        {
            if (null != mPreviewTexture)
            {
                // Assumes the local player is a Player; a null MainPet leaves the preview
                // unchanged.
                Pet pet = (Game.GetInstance().GetLocalPlayer() as Player).MainPet;
                if (pet != null)
                {
                    // A clone is shown instead of the live pet, so the world pet is never
                    // reparented or moved by the preview.
                    GameObject pGameObject = GameObject.Instantiate(pet.gameObject) as GameObject;
                    mPreviewTexture.SetGameObject(pGameObject);
                    Pet pPreviewPet = mPreviewTexture.mGameObject.GetComponent<Pet>();
                    float fValid = 1.0f;
                    // The clone faces -90 degrees about the up axis when x is exactly 100 and +90
                    // degrees in every other case.
                    if (pPreviewPet.transform.position.x == 100f)
                    {
                        fValid = -1.0f;
                    }
                    else if (pPreviewPet.transform.position.x == 400f)
                    {
                        fValid = 1.0f;
                    }
                    pPreviewPet.transform.rotation = Quaternion.AngleAxis(fValid * 90, Vector3.up);
                    // Destroying the component rather than the object keeps the clone's visuals
                    // but drops its Pet behaviour.
                    GameObject.Destroy(pPreviewPet);
                }               
            }
        }

        private void PlayerModelChanged(CEventBaseArgs kArgs)
        {
            // Expects CEventActorArgs and shows a clone of that actor; the clone's text mesh is
            // cleared and its LocalPlayer component removed so only the model remains.
            Actor act = (kArgs as CEventActorArgs).Act;
            GameObject pGameObject = GameObject.Instantiate(act.gameObject) as GameObject;
            mPreviewTexture.SetGameObject(pGameObject);
            LocalPlayer pPreviewPlayer = mPreviewTexture.mGameObject.GetComponent<LocalPlayer>();
            pPreviewPlayer.ClearTextMesh();
            GameObject.Destroy(pPreviewPlayer);
        }

        /// <summary>
        /// Gets or creates the feed window as a child of the main map, makes it the current child
        /// and toggles its visibility; without a main map window nothing happens.
        /// </summary>
        public void OnButtonFeed()	//喂养
         {
            UIMainmapWindow pMainMapWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if( pMainMapWindow == null ) return;

            string strChildWindowName = "UIPetFeedWindow";
            UIBaseWindow pFeedWindow = UIManager.GetInstance().GetWindow(strChildWindowName);
            if (pFeedWindow == null)
            {
                pFeedWindow = UIManager.GetInstance().CreateWindow(strChildWindowName);
                pMainMapWindow.AddChildWindow(pFeedWindow);
            }

            if (pFeedWindow != null)
            {
                pMainMapWindow.SetCurChildWnd(pFeedWindow);
                pFeedWindow.ChangeVisible();
            }
		}

		override protected void InitEvent(){

			if (null != ButtonFeed)	ButtonFeed.mOnClickBtn += OnButtonFeed;
            if (null != ButtonChangeDisplay) ButtonChangeDisplay.mOnClickBtn += OnClickChangeDisplay;
			if(null != ButtonAttribute) ButtonAttribute.mOnClickBtn += OnClickAttribute;
			if(null != ButtonClose)	ButtonClose.mOnClickBtn += OnClickCloseButton;
			
			if(null != ButtonSkill)	ButtonSkill.mOnClickBtn	+= OnClickSkill;
            if (null != ButtonBag) ButtonBag.mOnClickBtn += OnClickBagButton;

            ItemManager.GetInstance().OnPageProChangeCallback += OnPagePropChange;
            ItemManager.GetInstance().OnRepItemDeleteCallback += OnRepItemDelete;
            ItemManager.GetInstance().OnRepItemMoveCallback += OnRepItemMove;
            ItemManager.GetInstance().OnRepItemExchangePosCallback += OnRepItemExchangePos;
            ItemManager.GetInstance().OnPropChange += OnPropChange;
            // Called once at subscription time so the upgrade buttons match the current equipment
            // before any item event arrives.
            OnPropChange();


            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, HandlePetBaseInfoChange);
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetDisplayChange, HandlePetDisplayChange);

            SkillManager.GetInstance().RegisterEvent(SkillManager.ChangeEvent.CE_PetInhesionChange, HandlePetInhesionChange);
            
		}

        override protected void UnInitUI()
        {
            SInstance = null;

            base.UnInitUI();
            // Runs after the base teardown and destroys the preview clone made by ChangePreview.
            OnDestroy();
		}

		override protected void UnInitEvent(){

			// Mirrors InitEvent one for one; a handler left attached would keep the managers
			// calling into a closed window.
			if (null != ButtonFeed)	ButtonFeed.mOnClickBtn -= OnButtonFeed;		
            if (null != ButtonChangeDisplay) ButtonChangeDisplay.mOnClickBtn -= OnClickChangeDisplay;
			if(null != ButtonAttribute) ButtonAttribute.mOnClickBtn -= OnClickAttribute;
			if(null != ButtonClose)	ButtonClose.mOnClickBtn -= OnClickCloseButton;	

			if(null != ButtonSkill)	ButtonSkill.mOnClickBtn	-= OnClickSkill;
			if(null != ButtonBag) ButtonBag.mOnClickBtn	-= OnClickBagButton;

            ItemManager.GetInstance().OnPageProChangeCallback -= OnPagePropChange;
            ItemManager.GetInstance().OnRepItemDeleteCallback -= OnRepItemDelete;
            ItemManager.GetInstance().OnRepItemMoveCallback -= OnRepItemMove;
            ItemManager.GetInstance().OnRepItemExchangePosCallback -= OnRepItemExchangePos;
            ItemManager.GetInstance().OnPropChange -= OnPropChange;

            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, HandlePetBaseInfoChange);
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetDisplayChange, HandlePetDisplayChange);

            SkillManager.GetInstance().UnregisterEvent(SkillManager.ChangeEvent.CE_PetInhesionChange, HandlePetInhesionChange);
		}

		override protected void ResetUI(){
			ResetVar();
		}

		override protected void ResetVar(){

            // Every label here comes from the manager's current PetInfo snapshot, and the method
            // is rerun whenever a base-info change event fires.
            zenvodor.app.unit.PetInfoForClient pet = PetManager.GetInstance().PetInfo;
            LabelLevel.text = pet.level.ToString();

            UpdateInhesionInfo();
			LabelStrength.text= pet.strength.ToString();
			LabelIntellent.text = pet.intelligence.ToString();
            LabelStunt.text = pet.stunt.ToString();
			
            zenvodor.app.unit.ActorLevels kLevelInfo = mkDBActorLevel.GetLevelInfo((short) pet.level);
			if( kLevelInfo != null)
			{
				// Experience accumulates across levels, so the total required for earlier levels
				// is subtracted. Example: pet_require_exp_count 300 and pet_require_exp 200 give
				// 100 needed before this level; exp 150 then shows 50/200 and a slider value of
				// 0.25.
				uint previre_exp = 0;
				if (pet.level != 1)
					previre_exp = kLevelInfo.pet_require_exp_count - kLevelInfo.pet_require_exp;
				uint cur_exp = (uint)pet.exp - previre_exp;

				SliderExp.sliderValue =(float)cur_exp/(float)kLevelInfo.pet_require_exp;
				LabelExp.text ="经验值 "+cur_exp +"/"+kLevelInfo.pet_require_exp;
			}

            DBPetTemplate.PetInfo kPetInfo = mkDBPetTemplate.GetPetInfo(pet.avatar_idx);
            byte starLevel = pet.star_level;  
            if (pet != null)
            {
                // The quality colour tag is chosen by star level and closed by "[-]" after the
                // template name.
                LabelTribe.text = ItemManager.GetInstance().GetItemNameColorByQuality(starLevel) + kPetInfo.name + "[-]";
                for (int i = 0; i < mkStars.Length; ++i)
                {
                    // With star_level 3, Star0 to Star2 are shown and Star3 to Star5 are hidden.
                    mkStars[i].SetActive(i < starLevel);
                }
                mkStarGrid.Reposition();
            }

            // Redraws slot icons and upgrade buttons along with the stats, since a base-info
            // change can come together with equipment changes.
            OnPagePropChange(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT, 0);
            OnPropChange();
        }

        private void UpdateInhesionInfo()
        {
            zenvodor.app.unit.PetInfoForClient pet = PetManager.GetInstance().PetInfo;
            // Only these two labels change on an inhesion event, so that event skips the full
            // ResetVar.
            LabelInhesionScore.text = pet.star_level.ToString();
            LabelInhesionCount.text = pet.power.ToString();
        }

        private void OnClickChangeDisplay()
        {
            UIMainmapWindow pMainMapWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if (null != pMainMapWindow)
            {
                pMainMapWindow.OpenPetShowWindow();
            }
        }

		private void OnClickAttribute(){

            UIAutoAlignWindowManager kUIAutoAlignWindowManager = UIAutoAlignWindowManager.GetInstance();

            UIBaseWindow pPetInfoWindow = UIManager.GetInstance().GetWindow("UIPetInfoWindow");
            UIMainmapWindow pkMainMapWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

            if (null == pPetInfoWindow)
            {
                pPetInfoWindow = UIManager.GetInstance().CreateWindow("UIPetInfoWindow");
                // Assumes the main map window exists, because the new info window is parented to
                // it.
                pkMainMapWindow.AddChildWindow(pPetInfoWindow);
            }

            // Pairs the pet main and pet info windows in the align manager before switching, so
            // the switch swaps within that pair.
            kUIAutoAlignWindowManager.InitPetMainPetInfoPair();
            kUIAutoAlignWindowManager.GetAutoAlignWindow().SwitchWindow(pPetInfoWindow);

        }
        private void OnClickSkill()
        {
            UIMainmapWindow pMainMapWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if (null == pMainMapWindow) return;
            UIBaseWindow pChildWindow = UIManager.GetInstance().GetWindow("UIPetSkillWindow");
            if (null == pChildWindow)
            {
                pChildWindow = UIManager.GetInstance().CreateWindow("UIPetSkillWindow");
                pMainMapWindow.AddChildWindow(pChildWindow);
            }
            if (null != pChildWindow)
            {
                pMainMapWindow.SetCurChildWnd(pChildWindow);
                pChildWindow.ChangeVisible();
            }        
        }

        private void OnClickBagButton()
        {
            UIMainmapWindow pMainMapWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            pMainMapWindow.OnClickBagButton();

        }
		/// <summary>
		/// An empty slot is passed to ItemManager instead of opening the popup; a filled slot opens
		/// the shared popup with an unequip action aimed at this slot.
		/// </summary>
		protected void OnClickItem(UIMyDragObject caller){
            if (null == caller) return;
            if (PropPopUpDlg == null)
            {
                PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            }
            if (PropPopUpDlg != null)
            {
                zenvodor.app.item.ItemObjectInfo item = ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT, caller.Param.index);
                if (item == null)
                {
                    ItemManager.GetInstance().OnClickEmptyItemWithPet();
                    return;
                }

                PropPopUpDlg.Param.group = (byte)zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT;
            
			    PropPopUpDlg.Param.id =caller.Param.id;			    
                PropPopUpDlg.Param.index = caller.Param.index;
			    PropPopUpDlg.CallerPos = caller.transform.position;
			    PropPopUpDlg.CallerSize = caller.Size;
                // The caller's size is scaled by the window's local scale so the popup is placed
                // against the slot's on-screen size.
                PropPopUpDlg.CallerSize.x = PropPopUpDlg.CallerSize.x * mUIObject.transform.localScale.x;
                PropPopUpDlg.CallerSize.y = PropPopUpDlg.CallerSize.y * mUIObject.transform.localScale.y;
                PropPopUpDlg.ShowCommon("卸 下", PropPopUpDlg.OnClickButtonUnEquip);
            }
        }

		protected void OnClickCloseButton(){
            // Closing goes through the align window's SwitchWindow with this window rather than
            // through a direct hide.
            UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(this);
		}

		protected void OnPlayerInfo(){
			ResetVar ();
		}

		protected void OnPlayerInfoModify ()
		{
			ResetVar();
		}

		protected void OnPagePropChange(zenvodor.app.item.ItemStorageType dst_group,ushort page)
        {
			// Events for other storage groups are ignored; the whole pet equipment group is
			// redrawn and not only the given page.
			if(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == dst_group)
            {
                zenvodor.app.item.ItemObjectInfo[] item_list = ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
                if (item_list == null) return;
                for (int i = 0; i < 6; ++i)
                {
					if(item_list[i] == null)
					{
						if (null != PetItems[i].tex)
	                    {
	                        // An empty slot shows the default icon for its slot number and loses
	                        // any reel flag texture.
	                        PetItems[i].tex.gameObject.SetActive(true);
	                        ItemManager.GetInstance().GetItemIcon(PetItems[i].tex, ItemManager.GetInstance().GetDefaultIcon(i));
							
							if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == dst_group) {
								mReelTexFlag[i].mainTexture = null;
							}

	                    }
					}
					else
					{
						ItemManager.SetItemAt(PetItems[i], item_list[i]);
					}
                }
			}
		}

		protected void OnPropChange()
        {
            // Recomputes the best bag candidates before the per-slot lookups below read them.
            ItemManager.GetInstance().FindPetBestItems();
            zenvodor.app.item.ItemObjectInfo[] item_list = ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
            if (item_list == null) return;
            {
                ushort index = 0;
                for (int i = 0; i < 6; ++i)
                {
                    zenvodor.app.item.ItemObjectInfo item = item_list[i];
                    // The slot number is cast to the equipment subtype, so slot i only ever
                    // compares against bag items of subtype i.
                    index = ItemManager.GetInstance().GetBestItemIndexInBag( zenvodor.app.item.ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT, (zenvodor.app.item.ItemSubType_Equipment)i);
                    // 65535 means there is no candidate in the bag. The button is hidden when the
                    // slot is empty or holds an item with no compound reel.
                    if (65535 == index && (item == null || ItemManager.GetInstance().GetCompoundReelNum(item.type_idx) <= 0))
                    {
                        if (null != mBetterButtons[i])
                        {
                            mBetterButtons[i].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        zenvodor.app.item.ItemObjectInfo item1 = ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, index);
                        if (item1 != null || item != null)
                        {
                            // In equip mode the button stores the bag index and callbackVar1 -1.
                            // It appears when the slot is empty, or when the bag candidate is
                            // better than the equipped item.
                            if (item == null || (item != null && item1 != null && ItemManager.GetInstance().IsItemBetter(item1.unit_idx, item.unit_idx)))
                            {
                                if (null != mBetterButtons[i])
                                {
                                    mBetterButtons[i].gameObject.SetActive(true);
                                    mBetterButtons[i].Param.index = index;
                                    mBetterButtons[i].Param.id = item1.type_idx;
                                    mBetterButtons[i].Param.callbackVar1 = -1;
                                    mBetterButtons[i].Param.group = (byte)zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT;
                                }
                            }
                            else
                            {
                                if (null != mBetterButtons[i])
                                {
                                    mBetterButtons[i].gameObject.SetActive(false);
                                }
                            }
                            // A slot item that has compound reels switches the button to compound
                            // mode with callbackVar1 1 and the slot index. Because this runs after
                            // the equip check, it replaces any equip-mode settings set just above.
                            if (item != null && ItemManager.GetInstance().GetCompoundReelNum(item.type_idx) > 0)
                            {
                                mBetterButtons[i].gameObject.SetActive(true);
                                mBetterButtons[i].Param.index = (ushort)i;
                                mBetterButtons[i].Param.id = item.type_idx;
                                mBetterButtons[i].Param.callbackVar1 = 1;
                                mBetterButtons[i].Param.group = (byte)zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT;
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Slots on the pet side of the move are redrawn first, then everything is refreshed in
		/// full; the indices are used directly on the six-element PetItems.
		/// </summary>
		protected void OnRepItemMove( zenvodor.app.item.ItemStorageType src_group,  ushort src_index, zenvodor.app.item.ItemStorageType dst_group,  ushort dst_index)
        {
            zenvodor.app.item.ItemObjectInfo[] item_list = ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
            if (item_list == null) return;
            if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == src_group)
            {
                ItemManager.SetItemAt(PetItems[src_index], item_list[src_index]);
            }
			if(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == dst_group)
            {
                ItemManager.SetItemAt(PetItems[dst_index], item_list[dst_index]);
			}
            OnPagePropChange(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT, 0);
            OnPropChange();
        }

		protected void OnRepItemExchangePos(zenvodor.app.item.ItemStorageType src_group,  ushort src_index, zenvodor.app.item.ItemStorageType dst_group,  ushort dst_index)
        {
            zenvodor.app.item.ItemObjectInfo[] item_list = ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
            if (item_list == null) return;
            if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == src_group)
            {
                ItemManager.SetItemAt(PetItems[src_index], item_list[src_index]);
            }
			if(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == dst_group)
            {
                ItemManager.SetItemAt(PetItems[dst_index], item_list[dst_index]);
			}
            OnPagePropChange(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT, 0);
            OnPropChange();
        }

		/// <summary>
		/// Clears the deleted slot's display before the full refresh redraws it with its default
		/// icon.
		/// </summary>
		protected void OnRepItemDelete(zenvodor.app.item.ItemStorageType group,  ushort index)
        {
            zenvodor.app.item.ItemObjectInfo[] item_list = ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
            if (item_list == null) return;
            if (zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT == group)
            {
                ItemManager.SetItemAt(PetItems[index], null);
            }
            OnPagePropChange(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT,0);
            OnPropChange();
        }

        /// <summary>
        /// callbackVar1 selects the action set by OnPropChange: 1 opens the compound window for the
        /// stored slot if reels are still available, and any other value sends an equip request for
        /// the stored bag index into the slot given by the item type's equip_slot.
        /// </summary>
        protected void OnClickExchangeBetterButton(UIMyButton caller)
        {
            uint id = caller.Param.id;
            int nType = caller.Param.callbackVar1;
            if (1 == nType)
            {
                if (ItemManager.GetInstance().GetCompoundReelNum(id) > 0)
                {
                    UIMainmapWindow pMainMapWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                    if (null != pMainMapWindow)
                    {
                        // Reels are counted again at click time, so a button left over from before
                        // reels ran out does nothing.
                        UIStrengthenWindow pStrengthWindow = (UIStrengthenWindow)pMainMapWindow.OnOpenCompoundWindow(2, caller.Param.index);
                    }
                }
            }
            else
            {
                zenvodor.app.item.ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(id);
                if (itemInfo != null)
                {
                    ItemManager.SendReqItemEquip(caller.Param.index, (zenvodor.app.item.ItemStorageType)caller.Param.group, itemInfo.equip_slot);
                }
            }
        }

        private void HandlePetDisplayChange(CEventBaseArgs kArgs)
        {
            ChangePreview();
        }

        private void HandlePetBaseInfoChange(CEventBaseArgs kArgs)
        {
            ResetVar();
        }

        private void HandlePetInhesionChange(CEventBaseArgs kArgs)
        {
            UpdateInhesionInfo();
        }

        /// <summary>
        /// Destroys whichever clone the preview texture currently holds, which is the last one set
        /// by ChangePreview or PlayerModelChanged.
        /// </summary>
        private void OnDestroy()
        {
            GameObject.Destroy(mPreviewTexture.mGameObject);
        }
	}
}
