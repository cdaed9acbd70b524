/*
 * Runs a character panel that shows either the local player or a friend, chosen by Param.flag (0
 * local, 1 friend), with six equipment slots, a 3D model preview and a "better item" button per
 * slot. InitUI binds widgets, and InitEvent then hooks buttons and global events. Every refresh
 * goes through ResetVar, which calls UpdateActor and then UpdateActorInfo. UpdateActor swaps
 * between the own-player and friend callback sets, each kept registered at most once by its bool
 * flag. It also reloads the model and refreshes the slots. OnPropChange decides which per-slot
 * buttons offer an equip swap or an upgrade-scroll action.
 */
using System;
using UnityEngine;
using zenvodor.app.unit;
using zenvodor.app.item;
using ly;

namespace ly.ui
{
    /// <summary>
    /// Window built from the "UIActorMainWindow" prefab, and the only instance is published through
    /// SInstance while its UI exists.
    /// </summary>
    public class UIActorMainWindow:UIBaseWindow
    {
        // The values of Param.flag.
        public enum PlayerType
        {
            Local = 0,
            Friend = 1,
        }

        /// <summary>
        /// Mode and target for the panel: flag 0 shows the local player and flag 1 shows the friend
        /// whose id is Param.id. The same object is handed to the actor info window and sent with
        /// CE_ACTOR_CHANGE.
        /// </summary>
        public ItemManager.PlayerParam Param = new ItemManager.PlayerParam();
        

        public UILabel LabelUserName;
        public UILabel LabelLevel;
        public UILabel LabelVocation;
        public UILabel LabelStrength;
        public UILabel LabelIntellent;
        public UILabel LabelStunt;
        public UILabel LabelLife;
        public UILabel LabelAchievement;
        public UILabel LabelExp;
        public UIImageButton ButtonActorInfo;
        public UIImageButton ButtonBag;
        public UIImageButton ButtonClose;
        public UISlider SliderExp;
        public UITexture TextureHero;
        /// <summary>
        /// Six equipment slots, indexed 0 to 5 to match the children "Panel/PlayerItem0" to
        /// "PlayerItem5". Each entry is created in InitUI, so the later loops need InitUI to have
        /// run.
        /// </summary>
        public ItemManager.ItemElem[] PlayerItems = new ItemManager.ItemElem[6]; 
        /// <summary>
        /// Fetched on the first item click and reused afterwards.
        /// </summary>
        UIPropPopUpDlg PropPopUpDlg;
        UIPreviewTexture mPreviewTexture;
        /// <summary>
        /// One button per slot under "Panel/PanelBetter/Button{i}". They start hidden and
        /// OnPropChange shows them.
        /// </summary>
        UIMyButton[] mBetterButtons = new UIMyButton[6];
        /// <summary>
        /// The "TextureFlag" child of each slot, whose texture is cleared when an equipment slot is
        /// empty.
        /// </summary>
        UITexture[] mReelTexFlag = new UITexture[6];

        /// <summary>
        /// Set while the own-player ItemManager/DBActor callbacks are attached, so that
        /// InitMyCallback and UnInitMyCallback do nothing when repeated.
        /// </summary>
        bool mbMyCallRegister = false;
        /// <summary>
        /// Set while the friend-mode callbacks are attached, used in the same way by
        /// InitOtherCallback and UnInitOtherCallback.
        /// </summary>
        bool mbOtherCallRegister = false;
        public static UIActorMainWindow SInstance = null;
        public UIActorMainWindow()
        {
            mPrefabName = "UIActorMainWindow";
        }


        protected override void InitUI()
        {
            base.InitUI();
            // Assigned before the mUIObject check, so SInstance is set even when the prefab failed
            // to load.
            SInstance = this;

            
            mFadeInFlag = EFade.F_Alpha;

            if (null == mUIObject)
            {
                Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]", mPrefabName));
                return;
            }
            //用反射绑定
            Type myScriptClass = typeof(UIActorMainWindow);
            // GetFields() returns only public fields, so the private widget arrays are not bound
            // here. Each public field whose name matches a child under "Panel/" gets that child's
            // component; for example LabelLevel binds to "Panel/LabelLevel". A missing child
            // leaves the field null, which is why every label and button is null-checked before
            // use.
            System.Reflection.FieldInfo[] field = myScriptClass.GetFields();
            foreach (System.Reflection.FieldInfo info in field)
            {
                Transform temp = mUIObject.transform.Find("Panel/" + info.Name);
                if (null == temp)
                {
                    continue;
                }
                if (info.FieldType == typeof(UILabel))
                {
                    info.SetValue(this, temp.GetComponent<UILabel>());
                }
                else if (info.FieldType == typeof(UIImageButton))
                {
                    info.SetValue(this, temp.GetComponent<UIImageButton>());
                }
                else if (info.FieldType == typeof(UISlider))
                {
                    info.SetValue(this, temp.GetComponent<UISlider>());
                }
                else if (info.FieldType == typeof(UITexture))
                {
                    info.SetValue(this, temp.GetComponent<UITexture>());
                }
            }

            //找到6个item
            string findName = string.Empty;

            // Slot index i is a ushort because it is also stored as the drag object's index.
            for (ushort i = 0; i < 6; i++)
            {
                // Created even when the slot child is missing, so later loops can read
                // itemelem.udo without a null check on the element.
                PlayerItems[i] = new ItemManager.ItemElem();
                Transform temp = mUIObject.transform.Find("Panel/PlayerItem" + i);
                if (null != temp)
                {
                    PlayerItems[i].udo = temp.GetComponent<UIMyDragObject>();
                    PlayerItems[i].label = temp.GetComponentInChildren<UILabel>();
                    PlayerItems[i].tex = temp.GetComponentInChildren<UITexture>();
                    PlayerItems[i].us = temp.GetComponentInChildren<UISprite>();
                    if (null != PlayerItems[i].udo)
                    {
                        PlayerItems[i].udo.OnClickCallBack += this.OnClickItem;
                        // The slot index stored here lets OnClickItem look up the item at (group,
                        // index).
                        PlayerItems[i].udo.Param.index = i;

                    }
                    findName = "Panel/PlayerItem";
                    findName += string.Format("{0}", i);
                    findName += "/TextureFlag";
                    temp = mUIObject.transform.Find(findName);
                    if (null == temp)
                    {
                        // Each slot child that is present needs a TextureFlag child. Otherwise
                        // InitUI returns here, and the remaining slots, the preview lookup and the
                        // event subscriptions below are not set up.
                        return;
                    }
                    mReelTexFlag[i] = temp.GetComponent<UITexture>();
                }
                temp = mUIObject.transform.Find("Panel/PanelBetter/Button" + i);
                if (null != temp)
                {
                    mBetterButtons[i] = temp.GetComponent<UIMyButton>();
                    if (null != mBetterButtons[i])
                    {
                        // Buttons start hidden, and OnPropChange shows them only when an upgrade
                        // or swap is available.
                        mBetterButtons[i].gameObject.SetActive(false);
                    }
                    if (null != mBetterButtons[i])
                    {
                        mBetterButtons[i].OnClickCallBack += this.OnClickExchangeBetterButton;
                    }
                }
            }
            Transform findtransform;
            findtransform = mUIObject.transform.Find("CameraPreview");
            if (null != findtransform)
            {
                mPreviewTexture = findtransform.GetComponent<UIPreviewTexture>();
            }
            // Paired with the unsubscribe in UnInitUI. The handler has an empty body.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_LOCALPLAYER_CREATE, OnLocalPlayerCreate);

            UIAutoAlignWindow SAlginWindow = UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow();
            if (null != SAlginWindow)
            {
                // Registers this window with the auto-align manager's spring window. The close and
                // info buttons later switch windows through that same manager.
                SAlginWindow.CreateSpringWindow(this);
            }
        }

        void OnLocalPlayerCreate(CEventBaseArgs kArgs)
        {
        }
        /// <summary>
        /// Subscribed in InitEvent to the local actor's model and weapon switch events, and it
        /// reloads the local player's model.
        /// </summary>
        void PlayerModelChanged(CEventBaseArgs kArgs)
        {
            ReloadMyModel(); 
        }
        /// <summary>
        /// 重新加载自己的模型
        /// </summary>
        protected void ReloadMyModel()
        {
            Actor actor = Game.GetInstance().MainInterface.GetLocalPlayer();
            if (null == actor)
            {
                return;
            }
            GameObject resObject = Main.CopyActorModel(actor.gameObject);

            mPreviewTexture.SetGameObject(resObject);
        }

        /// <summary>
        /// Resolves a prefab name from the friend's type id and loads it into the preview through a
        /// helper. An empty name skips the load. Completion is handled by OnLoadFinishCallback,
        /// which InitOtherCallback attaches to mPreviewTexture in friend mode.
        /// </summary>
        protected void ReloadFriendModel(uint type_id)
        {
            string prefab = Game.GetInstance().MainInterface.GetPrefabName(type_id);
            //加载玩家模型
            UIPreviewHelper previewHelper = new UIPreviewHelper();
            previewHelper.PreviewTexture = mPreviewTexture;
            if ("" != prefab)
            {
                previewHelper.LoadPrefab(prefab);
            }
        }
        /// <summary>
        /// Prepares a loaded friend model for display. It ensures an Actor component exists, turns
        /// off its updates and freezes it with uint.MaxValue. It then dresses it from the friend
        /// item storage rather than the local equipment.
        /// </summary>
        protected void OnLoadFinishCallback(GameObject obj)
        {
            if (null == obj)
            {
                return;
            }
            Actor playerActor = obj.GetComponent<Actor>();
            if (null == playerActor)
            {
                playerActor = obj.AddComponent<Actor>();
            }
            
            playerActor.NoUpdate = true; 

            playerActor.Freeze(uint.MaxValue);

           
            // Only in friend mode is the vocation copied from the cached friend info, and only
            // when that info exists.
            if (Param != null && 1 == Param.flag)
            {
                ActorInfo info =  ItemManager.GetInstance().GetFriendInfo(Param.id);
                if (info != null)
                {
                    playerActor.VocationID = (Actor.EVocationType)info.vocation_type;
                }
            }

           // A fresh AvatarCtrl is created so that the model and weapon come from
           // ITEM_STORAGE_TYPE_FRIEND_ITEM.
           playerActor.AvatarCtrl=new AvatarCtrl(playerActor);
           playerActor.AvatarCtrl.UpdateModel( ItemStorageType.ITEM_STORAGE_TYPE_FRIEND_ITEM);
           playerActor.AvatarCtrl.UpdateWeapon(ItemStorageType.ITEM_STORAGE_TYPE_FRIEND_ITEM);
        }
        /// <summary>
        /// Hooks the three buttons, the local actor's model and weapon switches, base-info updates
        /// and pet info changes. UnInitEvent removes each one of these.
        /// </summary>
        protected override void InitEvent()
        {
            if (null != ButtonActorInfo)
            {
                ButtonActorInfo.mOnClickBtn += this.OnClickActorInfoButton;
            }
            if (null != ButtonBag)
            {
                ButtonBag.mOnClickBtn += this.OnClickBagButton;
            }
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn += this.OnClickCloseButton;
            }
            Actor actor = Game.GetInstance().GetLocalPlayer();
            if (null != actor)
            {
                actor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, this.PlayerModelChanged);
                actor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, this.PlayerModelChanged);
            }
            // Evaluates the better-item buttons once at setup, before any own-player callbacks are
            // attached.
            OnPropChange();
            ClientEventMgr kMgr = ClientEventMgr.GetInstance();
            kMgr.SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, OnPetInfoUpdate);
        }

        /// <summary>
        /// Destroys the preview's game object, drops the local-player-create subscription and
        /// clears SInstance.
        /// </summary>
        protected override void UnInitUI()
        {
            base.UnInitUI();

            if (null != mPreviewTexture)
            {
                UnityEngine.Object.DestroyObject(mPreviewTexture.mGameObject);
            }
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_LOCALPLAYER_CREATE, OnLocalPlayerCreate);
            SInstance = null; 
        }

        /// <summary>
        /// Detaches both callback sets as well. Their flags make these calls no-ops when nothing
        /// was attached.
        /// </summary>
        protected override void UnInitEvent()
        {
            if (null != ButtonActorInfo)
            {
                ButtonActorInfo.mOnClickBtn -= this.OnClickActorInfoButton;
            }
            if (null != ButtonBag)
            {
                ButtonBag.mOnClickBtn -= this.OnClickBagButton;
            }
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn -= this.OnClickCloseButton;
            }
            UnInitMyCallback();
            UnInitOtherCallback();
            Actor actor = Game.GetInstance().GetLocalPlayer();
            if (null != actor)
            {
                actor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, this.PlayerModelChanged);
                actor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, this.PlayerModelChanged);
            }
            ClientEventMgr kMgr = ClientEventMgr.GetInstance();
            kMgr.UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
            PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, OnPetInfoUpdate);
        }

        protected override void ResetUI()
        {
        }

        /// <summary>
        /// Full refresh entry point, also called when player info arrives or changes. UpdateActor
        /// runs first so that callbacks, model and slots match the mode before the labels are
        /// filled.
        /// </summary>
        protected override void ResetVar()
        {
            UpdateActor();
            UpdateActorInfo();
        }

        /// <summary>
        /// Own mode attaches the local callbacks, detaches the friend ones, enables the bag and
        /// reloads the local model. Friend mode does the reverse and loads the friend's model by
        /// type id. A flag other than 0 or 1 matches neither branch, but CE_ACTOR_CHANGE is still
        /// fired.
        /// </summary>
        protected void UpdateActor()
        {
            ActorInfo localinfo = DBActor.LocalActorInfo;
            if (Param.flag == 0)
            {
                InitMyCallback();
                UnInitOtherCallback();

                InitMyInfoUI();
                ReloadMyModel();
            }
            else if (1 == Param.flag)
            {
                UnInitMyCallback();
                InitOtherCallback();

                InitOtherInfoUI();
                localinfo = ItemManager.GetInstance().GetFriendInfo(Param.id);

                // Friend info that is missing or has type_id 0 returns here, which skips the slot
                // refresh and the CE_ACTOR_CHANGE broadcast.
                if (null == localinfo || localinfo.type_id == 0)
                {
                    return;
                }

                ReloadFriendModel(localinfo.type_id);
            }


            if (Param.flag == 0)
            {
                // Own mode refreshes the equipment slots and then the better-item buttons. Friend
                // mode refreshes only the slots, because InitOtherInfoUI has already hidden the
                // buttons.
                OnPagePropChange(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0);
                OnPropChange();
            }
            else if (1 == Param.flag)
            {
                OnPagePropChange(ItemStorageType.ITEM_STORAGE_TYPE_FRIEND_ITEM, 0);
            }

            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ACTOR_CHANGE, new CEventBaseArgs(Param));
        }

        /// <summary>
        /// Fills the name, level, vocation, life, achievement, attribute and experience widgets.
        /// Local info must exist even in friend mode, or nothing is updated. Friend mode then
        /// switches to the cached friend info and drops the pet info.
        /// </summary>
        protected void UpdateActorInfo()
        {
            ActorInfo localinfo = DBActor.LocalActorInfo;
            if (null == localinfo)
            {
                return;
            }
            PetInfoForClient petinfo = PetManager.GetInstance().PetInfo;
            if (1 == Param.flag)
            {
                localinfo = ItemManager.GetInstance().GetFriendInfo(Param.id);
                petinfo = null; //查看好友是没有宠物属性的
                if (null == localinfo)
                {
                    return;
                }
            }
            // Both the current level row and the previous level row are read. Experience is shown
            // relative to the previous row's cumulative require_exp_count.
            DBActorLevel actorleveldb = DBManager.GetInstance().GetDB<DBActorLevel>() ;
            ActorLevels levelinfo = null;
            ActorLevels levelinfolast = null;
            if (null!=actorleveldb)
            {
                levelinfo = actorleveldb.GetLevelInfo(localinfo.level);
                levelinfolast = actorleveldb.GetLevelInfo((short)(localinfo.level - 1));
            }
            
            int showexp = 0;
            // Example: a previous row with require_exp_count 1000, exp 1250 and a current
            // require_exp of 500 gives showexp 250, a label of 250/500 and a slider value of 0.5.
            if (levelinfolast != null && localinfo != null)
            {
                showexp = (int)(localinfo.exp - levelinfolast.require_exp_count);
            }

            //设置角色属性
            UpdateFirstProperty(localinfo,petinfo);
            if (null != LabelUserName)
            {
                LabelUserName.text = localinfo.name;
            }
            if (null != LabelLevel)
            {
                LabelLevel.text = localinfo.level.ToString();
            }
            if (null != LabelVocation)
            {
                LabelVocation.text =ItemManager.GetVocationName((byte)localinfo.vocation_type);
            }
            if (null != LabelLife)
            {
                LabelLife.text = localinfo.hp_max.ToString();
            }
            if (null != LabelAchievement)
            {
                LabelAchievement.text = localinfo.power_value.ToString();
            }
            if (null != levelinfo)
            {
                if (null != LabelExp)
                {
                    LabelExp.text = "经验值:"+ showexp.ToString() + "/" + levelinfo.require_exp.ToString();
                }
                if (null != SliderExp)
                {
                    if (levelinfolast != null)
                    {
                        // The subtraction is done in long and then divided as float, so the slider
                        // gets a fraction rather than an integer quotient.
                        SliderExp.sliderValue = (localinfo.exp - (long)levelinfolast.require_exp_count) / (float)levelinfo.require_exp;
                    }
                    else
                    {
                        // When there is no previous level row, the slider uses the total exp
                        // against the current level's requirement.
                        SliderExp.sliderValue = (((float)localinfo.exp * 1.0f) / levelinfo.require_exp);
                    }
                }
            }
        }

        /// <summary>
        /// Sets strength, intelligence and stunt from DBActor using the actor info and pet info.
        /// The pet info is null in friend mode.
        /// </summary>
        private void UpdateFirstProperty(ActorInfo kActorInfo, PetInfoForClient kPetInfo)
        {
            if (null != LabelStrength)
            {
                LabelStrength.text = DBActor.GetStrengthValue(kActorInfo, kPetInfo).ToString();
            }
            if (null != LabelIntellent)
            {
                LabelIntellent.text = DBActor.GetIntelligenceValue(kActorInfo, kPetInfo).ToString();
            }
            if (null != LabelStunt)
            {
                LabelStunt.text = DBActor.GetStuntValue(kActorInfo, kPetInfo).ToString();
            }
        }
        /// <summary>
        /// Attaches the own-player callbacks: slot page changes, delete, move, exchange, player
        /// info load and modify, and property change. Each of them leads back to a slot refresh or
        /// a full ResetVar.
        /// </summary>
        protected void InitMyCallback()
        {
            if (mbMyCallRegister)
            {
                return;
            }
            mbMyCallRegister = true;
            ItemManager.GetInstance().OnPageProChangeCallback += this.OnPagePropChange;
            ItemManager.GetInstance().OnRepItemDeleteCallback += this.OnRepItemDelete;
            ItemManager.GetInstance().OnRepItemMoveCallback += this.OnRepItemMove;
            ItemManager.GetInstance().OnRepItemExchangePosCallback += this.OnRepItemExchangePos;
            DBActor.OnPlayerInfoCallback += this.OnPlayerInfo;
            // The modify callback lives on the DBActor instance from DBManager, while
            // OnPlayerInfoCallback above is static on DBActor.
            DBManager.GetInstance().GetDB<DBActor>().OnPlayerInfoModifyCallback += this.OnPlayerInfoModify;
            ItemManager.GetInstance().OnPropChange += this.OnPropChange;
        }
        protected void UnInitMyCallback()
        {
            if (!mbMyCallRegister)
            {
                return;
            }
            mbMyCallRegister = false;
            ItemManager.GetInstance().OnPageProChangeCallback -= this.OnPagePropChange;
            ItemManager.GetInstance().OnRepItemDeleteCallback -= this.OnRepItemDelete;
            ItemManager.GetInstance().OnRepItemMoveCallback -= this.OnRepItemMove;
            ItemManager.GetInstance().OnRepItemExchangePosCallback -= this.OnRepItemExchangePos;
            DBActor.OnPlayerInfoCallback -= this.OnPlayerInfo;
            DBManager.GetInstance().GetDB<DBActor>().OnPlayerInfoModifyCallback -= this.OnPlayerInfoModify;
            ItemManager.GetInstance().OnPropChange -= this.OnPropChange;
        }


        /// <summary>
        /// Attaches the friend-mode callbacks: the other-player info reply and the preview's
        /// load-finish event.
        /// </summary>
        protected void InitOtherCallback()
        {
            if (mbOtherCallRegister)
            {
                return;
            }
            mbOtherCallRegister = true;
            ItemManager.GetInstance().OnRepOtherPlayerInfoCallback += this.OnRepOtherPlayerInfo;
           
            // When mPreviewTexture is null the flag is still set, so the load callback stays
            // unattached until UnInitOtherCallback runs.
            if (null != mPreviewTexture)
            {
                mPreviewTexture.OnLoadFinishCallback += this.OnLoadFinishCallback; 
            }
        }
        protected void UnInitOtherCallback()
        {
            if (!mbOtherCallRegister)
            {
                return;

            }
            mbOtherCallRegister = false;
            ItemManager.GetInstance().OnRepOtherPlayerInfoCallback -= this.OnRepOtherPlayerInfo;
            if (null != mPreviewTexture)
            {
                mPreviewTexture.OnLoadFinishCallback -= this.OnLoadFinishCallback; 
            }
        }

        /// <summary>
        /// Enables the bag button and sets each slot's drag group to 1. OnClickItem casts that
        /// group to ItemStorageType to choose where the slot's item is read from.
        /// </summary>
        protected void InitMyInfoUI()
        {
            if (null != ButtonBag)
            {
                ButtonBag.isEnabled = true;
                ButtonBag.enabled = true;
            }
            foreach (ItemManager.ItemElem itemelem in PlayerItems)
            {
                if (null != itemelem.udo)
                {
                    itemelem.udo.Param.group = 1;
                }
            }
        }

        /// <summary>
        /// Disables the bag, sets each slot's drag group to 101 and hides every better-item button,
        /// because friend gear cannot be swapped.
        /// </summary>
        protected void InitOtherInfoUI()
        {
            if (null != ButtonBag)
            {
                ButtonBag.isEnabled = false;
                ButtonBag.enabled = false;
            }
            foreach (ItemManager.ItemElem itemelem in PlayerItems)
            {
                if (null != itemelem.udo)
                {
                    itemelem.udo.Param.group = 101;
                }
            }

           for(int i =0;i<mBetterButtons.Length;++i)
           {
               if (null != mBetterButtons[i])
               {
                   mBetterButtons[i].gameObject.SetActive(false);
               }
           }
        }

        /// <summary>
        /// Opens the actor info window on top of this one. It copies this window's position, sets z
        /// to 5 less than this window's z, shares Param and pairs the two windows before switching
        /// to it.
        /// </summary>
        protected void OnClickActorInfoButton()
        {
            UIAutoAlignWindowManager kManager = UIAutoAlignWindowManager.GetInstance();
            UIActorInfoWindow kWindow =kManager.GetActorInfoWindow();
            Vector3 vTemp = kWindow.UIObject.transform.localPosition;
            vTemp.z = UIObject.transform.localPosition.z - 5f;
            kWindow.UIObject.transform.localPosition = vTemp;
            kWindow.Param = Param;
            kManager.InitActorMainActorInfoPair();
            kManager.GetAutoAlignWindow().SwitchWindow(kWindow);
        }

        /// <summary>
        /// Forwards to the main map window's bag handler, found by name through UIManager.
        /// </summary>
        protected void OnClickBagButton()
        {
            UIMainmapWindow mainmapwindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            mainmapwindow.OnClickBagButton();
        }

        /// <summary>
        /// 点击属性框
        /// </summary>
        /// <param name="caller"></param>
        protected void OnClickItem(UIMyDragObject caller)
        {
            if (null == caller)
            {
                return;
            }
            if (PropPopUpDlg == null)
            {
                PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            }
            if (PropPopUpDlg != null)
            {
                ItemObjectInfo iteminfo = ItemManager.GetInstance().GetItemAt((ItemStorageType)caller.Param.group, caller.Param.index);
                if (null == iteminfo)
                {
                    ItemManager.GetInstance().OnClickEmptyItemWithActor();
                    return;
                }

                PropPopUpDlg.Param.group = caller.Param.group;
                PropPopUpDlg.Param.id = caller.Param.id;
                PropPopUpDlg.Param.index = caller.Param.index;
                PropPopUpDlg.CallerPos = caller.transform.position;
                PropPopUpDlg.CallerSize = caller.Size;
                // Scales the caller size by this window's local scale; for example 80 by 80 at
                // scale 0.5 becomes 40 by 40 for positioning.
                PropPopUpDlg.CallerSize.x = PropPopUpDlg.CallerSize.x * mUIObject.transform.localScale.x;
                PropPopUpDlg.CallerSize.y = PropPopUpDlg.CallerSize.y * mUIObject.transform.localScale.y;

                if (Param.flag == 0)
                {
                    PropPopUpDlg.ShowCommon("卸 下", PropPopUpDlg.OnClickButtonUnEquip);
                }
                else if (1 == Param.flag)
                {
                    PropPopUpDlg.ShowCommon();
                }
            }
        }

        /// <summary>
        /// Hands this window to the auto-align window's SwitchWindow, the same call the info button
        /// uses for its target.
        /// </summary>
        protected void OnClickCloseButton()
        {
            UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(this);
        }

       

        /// <summary>
        /// A friend's info has arrived, so the id is stored before the full refresh reads it.
        /// </summary>
        protected void OnRepOtherPlayerInfo(uint id)
        {
            
            Param.id = id;
            ResetVar();
            
        }

        protected void OnPlayerInfo()
        {
            ResetVar();
        }

        protected void OnPlayerInfoModify()
        {
            ResetVar();
        }

        /// <summary>
        /// Redraws the six slots from the equipment or friend group and ignores any other group and
        /// the page value. The group array needs at least six entries.
        /// </summary>
        protected void OnPagePropChange(ItemStorageType dst_group, UInt16 page)
        {
            if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == dst_group
                || ItemStorageType.ITEM_STORAGE_TYPE_FRIEND_ITEM == dst_group)
            {
                //更新UI
                ItemObjectInfo[] info = ItemManager.GetInstance().GetGroup(dst_group);
                if (null == info)
                {
                    return;
                }
                for (ushort i = 0; i < 6; i++)
                {
                    if (null == info[i])
                    {
                      
                        // An empty slot shows the default icon for its index. Only for the local
                        // equipment group is the flag texture cleared.
                        if (null != PlayerItems[i].tex)
                        {
                            
                            PlayerItems[i].tex.gameObject.SetActive(true);
                            ItemManager.GetInstance().GetItemIcon(PlayerItems[i].tex, ItemManager.GetInstance().GetDefaultIcon(i));
                            if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == dst_group)
                            {
                                mReelTexFlag[i].mainTexture = null;
                            }
                        }
                        continue;
                    }
                    ItemManager.SetItemAt(PlayerItems[i], info[i]);
                }
            }
        }

        /// <summary>
        /// 属性发生变化的时候 
        /// </summary>
        protected void OnPropChange()
        {
            //代表属性计算要初始化
            ItemManager.GetInstance().FindPlayerBestItems();
            ItemObjectInfo[] info = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
            if (null == info)
            {
                return;
            }
            for (int i = 0; i < 6; i++)
            {
                ItemObjectInfo equip_info = info[i];
                ushort index_better =
                    ItemManager.GetInstance().GetBestItemIndexInBag(ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT, (ItemSubType_Equipment)i);
                // The button is hidden when there is no better bag item and the slot is empty or
                // no upgrade scroll is held for the equipped item.
                if (index_better == ushort.MaxValue && (null == equip_info || ItemManager.GetInstance().GetCompoundReelNum(equip_info.type_idx) <= 0))
                {
                    if (null != mBetterButtons[i])
                    {
                        mBetterButtons[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    ItemObjectInfo bag_info = ItemManager.GetInstance().GetItemAt(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, index_better);
                    if (null != bag_info || null != equip_info)
                    {
                        // The swap branch is taken when the slot is empty or the bag item beats
                        // the equipped one. The button then stores the bag index, the bag item's
                        // type, callbackVar1 -1 and group 1 for OnClickExchangeBetterButton.
                        if (null == equip_info || (null != equip_info && null != bag_info &&  ItemManager.GetInstance().IsItemBetter(bag_info.unit_idx, equip_info.unit_idx)))
                        {
                            if (null != mBetterButtons[i])
                            {
                                mBetterButtons[i].gameObject.SetActive(true);
                                mBetterButtons[i].Param.index = index_better;
                                mBetterButtons[i].Param.id = bag_info.type_idx;
                                mBetterButtons[i].Param.callbackVar1 = -1; //没有碎片兑换
                                mBetterButtons[i].Param.group = 1;
                            }
                        }
                        else
                        {
                            if (null != mBetterButtons[i])
                            {
                                mBetterButtons[i].gameObject.SetActive(false);
                            }
                        }


                        // When the equipped item has upgrade scrolls, this block runs after the
                        // swap branch and overwrites it. For example, slot 2 with 3 scrolls and a
                        // better bag item at index 7 ends with id set to the equipped type,
                        // callbackVar1 1 and index 2.
                        if (null != equip_info && ItemManager.GetInstance().GetCompoundReelNum(equip_info.type_idx) > 0)
                        {
                            mBetterButtons[i].gameObject.SetActive(true);
                            mBetterButtons[i].Param.id = equip_info.type_idx;
                            mBetterButtons[i].Param.callbackVar1 = 1; //有碎片兑换 
                            mBetterButtons[i].Param.index = (ushort)i; //装备的索引
                            mBetterButtons[i].Param.group = 1;
                        }


                    }
                }
            }
        }

        /// <summary>
        /// A move that touches the equipment group refreshes the affected source and destination
        /// slots. It then redraws every slot and re-evaluates the better-item buttons.
        /// </summary>
        protected void OnRepItemMove(ItemStorageType src_group, UInt16 src_index, ItemStorageType dst_group, UInt16 dst_index)
        {
            ItemObjectInfo[] info = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
            if (null == info)
            {
                return;
            }
            if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == src_group)
            {
                ItemManager.SetItemAt(PlayerItems[src_index], info[src_index]);
            }
            if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == dst_group)
            {
                ItemManager.SetItemAt(PlayerItems[dst_index], info[dst_index]);
            }

            OnPagePropChange(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0);
            OnPropChange();
        }

        /// <summary>
        /// Handled the same way as a move: the affected equipment slots are redrawn first, then all
        /// slots and buttons.
        /// </summary>
        protected void OnRepItemExchangePos(ItemStorageType src_group, UInt16 src_index, ItemStorageType dst_group, UInt16 dst_index)
        {
            ItemObjectInfo[] info = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
            if (null == info)
            {
                return;
            }
            if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == src_group)
            {
                ItemManager.SetItemAt(PlayerItems[src_index], info[src_index]);
            }
            if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == dst_group)
            {
                ItemManager.SetItemAt(PlayerItems[dst_index], info[dst_index]);
            }

            OnPagePropChange(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0);
            OnPropChange();
        }

        /// <summary>
        /// Clears the slot only when the deleted item was in the equipment group. The full redraw
        /// and button check run for a deletion from any group.
        /// </summary>
        protected void OnRepItemDelete(ItemStorageType group, UInt16 index)
        {
            ItemObjectInfo[] info = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
            if (null == info)
            {
                return;
            }
            if (ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == group)
            {
                ItemManager.SetItemAt(PlayerItems[index], null);
            }


            OnPagePropChange(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0);
            OnPropChange();
        }

         /// <summary>
         /// Acts on a better-item button according to callbackVar1. A value of 1 rechecks the
         /// scroll count and requires level 10, otherwise it shows a notice. It then opens the
         /// compound window at the equipped slot index. Any other value looks up the item type and
         /// sends an equip request that moves the bag item at Param.index into the type's
         /// equip_slot.
         /// </summary>
         protected void OnClickExchangeBetterButton(UIMyButton caller)
         {
             UInt32 equip_id = caller.Param.id;
            int equip_or_reel = caller.Param.callbackVar1;
            if (1 == equip_or_reel)
            {
                //点击是碎片;
                if (ItemManager.GetInstance().GetCompoundReelNum(equip_id) > 0)
                {
                    if (DBActor.LocalActorInfo.level < 10)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage("装备进阶10级开放");
                        return;
                    }
                    else
                    {
                        UIMainmapWindow mainmapwindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
                        if (mainmapwindow != null)
                        {
                            UIStrengthenWindow wnd = (UIStrengthenWindow)mainmapwindow.OnOpenCompoundWindow(1, caller.Param.index );
                        }
                    }
                }
            }
            else 
            {
                ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(equip_id);
                if (null != info)
                {
                    UInt16 index = caller.Param.index;
                    ItemManager.SendReqItemEquip(index, (ItemStorageType)caller.Param.group, info.equip_slot);
                }
            }
         }

         /// <summary>
         /// Base-info updates refresh only the three attributes, and only in own mode. Friend mode
         /// keeps its values until the next ResetVar.
         /// </summary>
         void OnActorInfoUpdate(CEventBaseArgs kArgs)
         {
             if (Param.flag == 0)
             {
                 UpdateFirstProperty(DBActor.LocalActorInfo, PetManager.GetInstance().PetInfo);
             }
         }

         /// <summary>
         /// Pet changes also affect the attributes through the pet info, so they refresh the same
         /// way as base-info updates.
         /// </summary>
         void OnPetInfoUpdate(object kArgs)
         {
             if (Param.flag == 0)
             {
                 UpdateFirstProperty(DBActor.LocalActorInfo, PetManager.GetInstance().PetInfo);
             }
         }
    }
}
