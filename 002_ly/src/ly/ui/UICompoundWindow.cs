/*
 * Shows a crafting (compound) recipe for one source item: the target item's icon, name, required
 * strengthen nickname, nonzero attribute bonuses and silver cost, plus six ingredient rows with
 * owned and required counts. InitUI clones one template row six times and caches each clone's
 * widgets, and InitEvent hooks the buttons, the effect animation and two ItemManager events.
 * ResetVar fills everything from Param.id and runs again on every OnPropChange. It also recomputes
 * mCost and mbEnoughMaterial, which the compound click reads before sending a request. A success
 * result plays a sprite effect whose finish hides the window.
 */
using UnityEngine;
using zenvodor.app;
using zenvodor.app.item;
using ly;

namespace ly.ui
{
    public class UICompoundWindow : UIBaseWindow
    {
        /// <summary>
        /// Number of ingredient rows; the constructor sizes Items, Labels and ButtonGos with a
        /// literal 6, so those sizes must stay equal to this value or the loops bounded by it index
        /// past the arrays.
        /// </summary>
        public const int MAX_COMPOUND_COUNT = 6;
        /// <summary>
        /// When true, closing the window asks the main map window to reopen the strengthen view;
        /// Hide sets it back to false.
        /// </summary>
        public bool IsFromStrengthenWindow=false;
        /// <summary>
        /// Param.id is the source item's type id used to look up the recipe; a null Param or an id
        /// of 0 leaves the rows unfilled.
        /// </summary>
        public ItemParam Param = new ItemParam();

        /// <summary>
        /// Parallel per-slot arrays: slot i of Items, Labels and ButtonGos all describe ingredient
        /// i of the recipe.
        /// </summary>
        private ItemManager.ItemElem[] Items;
        private ItemManager.ItemLabel[] Labels;
        private UIImageButton[] ButtonGos;

        /// <summary>
        /// Widgets for the target item shown at the top, filled in ResetVar.
        /// </summary>
        private ItemManager.ItemElem ThisItem = new ItemManager.ItemElem();
        private ItemManager.ItemLabel ThisLabel = new  ItemManager.ItemLabel();

        private UIMyScrollPanel mScrollPanel;

        private GameObject mItemObject;

        private UIImageButton ButtonCompound;
        private UILabel LabelDescription;

        //sprite animation
        private UISpriteAnimation SAnimation;
		private UIImageButton ButtonClose;

        //cost
        private uint mDstID=0;
        /// <summary>
        /// Silver price of one compound, compared against the local player's silver on click.
        /// </summary>
        private uint mCost = 0;
        /// <summary>
        /// Starts true in each ResetVar and is cleared by SetItemLabeAt when any ingredient row is
        /// short.
        /// </summary>
        private bool mbEnoughMaterial = true;
        public UICompoundWindow()
        {
            mPrefabName = "UICompoundWindow";
            Items = new ItemManager.ItemElem[6];
            Labels = new ItemManager.ItemLabel[6];
            ButtonGos = new UIImageButton[6];
            // Allocates the holder objects up front so InitUI can store widget references into
            // their fields.
            for (int index = 0; index < 6; )
            {
                Items[index] = new ItemManager.ItemElem();
                Labels[index] = new ItemManager.ItemLabel();
                ++index;
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;
            // Template row; it is cloned below and then deactivated, so only the six clones are
            // visible.
            mItemObject = mUIObject.transform.FindChild("Panel/PanelView/PanelTable/Item").gameObject;

			Transform tran = mUIObject.transform.FindChild("Panel/ButtonClose");
			if (null != tran)
				ButtonClose = tran.GetComponent<UIImageButton>();

            tran = mUIObject.transform.FindChild("Panel/LabelDescription");
            if (null != tran)
                LabelDescription = tran.GetComponent<UILabel>();

            tran = mUIObject.transform.FindChild("Panel/ButtonCompound");
            if (null != tran)
                ButtonCompound = tran.GetComponent<UIImageButton>();

            tran = mUIObject.transform.FindChild("Panel/LabelLevel");
            if (null != tran)
                ThisLabel.level = tran.GetComponent<UILabel>();


            tran = mUIObject.transform.FindChild("Panel/LabelName");
            if (null != tran)
                ThisLabel.name = tran.GetComponent<UILabel>();


            tran = mUIObject.transform.FindChild("Panel/UIBagItem");
            if (null != tran)
            {
                ThisItem.udo = tran.GetComponent<UIMyDragObject>();
                ThisItem.label = tran.GetComponentInChildren<UILabel>();
                ThisItem.us = tran.GetComponentInChildren<UISprite>();
                ThisItem.tex = tran.GetComponentInChildren<UITexture>();
                // Clicking the target icon opens the item popup for mDstID.
                ThisItem.udo.OnClickCallBack += OnClickThisItem;
            }

            for (int index=0;index < MAX_COMPOUND_COUNT;++index)
            {
                // Each clone takes the template's parent and local position.
                GameObject itemObj = (GameObject)GameObject.Instantiate(mItemObject);
                itemObj.name = "Item" + index;
                itemObj.transform.parent = mItemObject.transform.parent;
                itemObj.transform.localScale = Vector3.one;
                itemObj.transform.localPosition = mItemObject.transform.localPosition;
                UIPanel tpanel = itemObj.GetComponent<UIPanel>();
                // The clone's own UIPanel is removed, so its widgets are drawn by an enclosing
                // panel, as NGUI does for widgets without their own panel.
                if (null != tpanel)
                    GameObject.Destroy(tpanel);
                Transform tran1 = itemObj.transform;
                tran = tran1.FindChild("UIBagItem");
                if (null != tran)
                {
                    Items[index].udo = tran.GetComponent<UIMyDragObject>();
                    Items[index].label = tran.GetComponentInChildren<UILabel>();
                    Items[index].us = tran.GetComponentInChildren<UISprite>();
                    Items[index].tex = tran.GetComponentInChildren<UITexture>();
                }

                tran = tran1.FindChild("LabelLevel");
                if (null != tran)
                    Labels[index].level = tran.GetComponent<UILabel>();

                tran = tran1.FindChild("LabelName");
                if (null != tran)
                    Labels[index].name = tran.GetComponent<UILabel>();

                tran = tran1.FindChild("LabelCount");
                if (null != tran)
                    Labels[index].count = tran.GetComponent<UILabel>();

                tran = tran1.FindChild("ButtonGo");
                if (null != tran)
                {
                    ButtonGos[index] = tran.GetComponent<UIImageButton>();
                }
                // Checked separately because GetComponent can yield null even when the child
                // exists.
                if (null != ButtonGos[index])
                {
                    ButtonGos[index].mOnClickBtnEx += OnClickGoButton;
                }
            }
            
            // Not null-checked: InitEvent and UnInitEvent use SAnimation directly, so this child
            // must exist in the prefab.
            tran = mUIObject.transform.FindChild("Panel/UIBagItem/SpriteEffect");
            SAnimation = tran.GetComponent<UISpriteAnimation>();
            SAnimation.enabled = false;
            SAnimation.gameObject.SetActive(false);

            mScrollPanel = FindChild("PanelTable").GetComponent<UIMyScrollPanel>();

            mItemObject.SetActive(false);
        }

        protected override void InitEvent()
        {
			if (null != ButtonClose)
				ButtonClose.mOnClickBtn += OnClickCloseButton;
            if (null != ButtonCompound)
                ButtonCompound.mOnClickBtn += OnClickCompoundButton;

            // These subscriptions are matched one for one in UnInitEvent, so a handler added here
            // must also be removed there.
            ItemManager.GetInstance().OnPropChange += OnPropChange;
            ItemManager.GetInstance().OnCompoundResultCallback += OnCompoundResult;
            SAnimation.OnFinishCallback+=OnAnimationFinish;
        }

        protected override void UnInitEvent()
        {
			if (null != ButtonClose)
				ButtonClose.mOnClickBtn -= OnClickCloseButton;
            if (null != ButtonCompound)
                ButtonCompound.mOnClickBtn -= OnClickCompoundButton;

            ItemManager.GetInstance().OnPropChange -= OnPropChange;
            ItemManager.GetInstance().OnCompoundResultCallback -= OnCompoundResult;
            SAnimation.OnFinishCallback -= OnAnimationFinish;
        }

        /// <summary>
        /// Turns the compound button back on, since OnClickCompoundButton disables it once no
        /// source items remain.
        /// </summary>
        protected override void ResetUI()
        {
            ButtonCompound.enabled = true;
            ButtonCompound.isEnabled = true;
        }

        protected override void ResetVar()
        {
            mCost = 0;
            mbEnoughMaterial = true;

            if (null == Param)
                return;
            if (0 == Param.id)
                return;
            // The recipe depends on both the source item and the local actor's vocation type.
            ItemCompoundInfo compoundInfo = ItemManager.GetInstance().GetCompoundInfoBySrcID(Param.id, veltalix.DBActor.LocalActorInfo.vocation_type);
            if (null != compoundInfo)
            {
                mDstID = compoundInfo.compound_id;

                ItemManager.SetItemIconAt(ThisItem, compoundInfo.compound_id);

                
                ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(compoundInfo.compound_id);
                
                if (null != info)
                {

                    // The player's item for ingredient slot 1 drives the level label shown for the
                    // target.
                    ItemObjectInfo itemInfo = ItemManager.GetInstance().GetItem(compoundInfo.elems[1].item_id);
                    if (null != ThisLabel.name)
                    {
                        ThisLabel.name.text = info.name;
                    }

                    if (null != ThisLabel.level)
                    {
                        if (null!=itemInfo)
                        {
                            // Shown level is five below that item's strengthen level, floored at
                            // 0: level 8 gives 3 and level 3 gives 0.
                            byte needStrengthenLevel = (byte)Mathf.Max(itemInfo.strengthen_up_level - 5, 0);
                            ThisLabel.level.text =ItemManager.GetInstance().GetStrengthenNickNameByLevel(needStrengthenLevel);
                        }
                        else
                            ThisLabel.level.text = ItemManager.GetInstance().GetStrengthenNickNameByLevel((byte)0);
                    }
                    
                    
                    if (null != LabelDescription)
                    {
                        // mCost is assigned only inside this branch, which requires
                        // LabelDescription.
                        mCost = compoundInfo.need_money;
                        string sDesc = "";
                        // Only the first three static attributes are read, and zero values are
                        // skipped. Each line already ends in "\n" and the join adds another, so
                        // two bonuses A and B produce "A\n\nB\n".
                        for (int i = 0; i < 3; i++)
                        {
                            if (info.static_attribute[i].value != 0)
                            {
                                string str = string.Format("{0}:      [c8c800]+{1}[-]\n", ItemManager.GetAuraName(info.static_attribute[i].item_mod_idx), info.static_attribute[i].value);
                                if (sDesc != "")
                                {
                                    sDesc = string.Format("{0}\n{1}", sDesc, str);
                                }else
                                {
                                    sDesc = str;
                                }
                                
                            }
                            
                        }
                        // Appends the silver cost line; [c8c800]…[-] is an NGUI color tag.
                        string s = string.Format("{0}\n合成消耗:  [c8c800]{1}银币[-]", sDesc, compoundInfo.need_money);
                        LabelDescription.text = s;
                    }
                }

                // Fills all six rows, so the recipe's elems must hold at least six entries.
                int index = 0;
                while (index < MAX_COMPOUND_COUNT)
                {
                    ItemManager.SetItemIconAt(Items[index], compoundInfo.elems[index].item_id);
                    info = ItemManager.GetInstance().GetItemInfoByID(compoundInfo.elems[index].item_id);

                    // Passes type_idx, or 0 when the ingredient's info is missing, as the id that
                    // SetItemLabeAt looks up.
                    SetItemLabeAt(index, Labels[index], (null != info) ? info.type_idx : 0, compoundInfo.elems[index].item_amount);
                    index++;
                }

            }
            else
            {
                // With no recipe the window logs and hides, yet the scroll call below still runs.
                Debug.LogError(string.Format("compound info is null id {0}", Param.id));
                Hide();
            }
            // Moves the ingredient scroll panel back a page on every refresh.
            mScrollPanel.PreviousPage();
        }
        public override void Hide()
        {
            base.Hide();
            // Cleared here so the next opening does not return to the strengthen view unless the
            // flag is set again.
            IsFromStrengthenWindow = false;
        }
        /// <summary>
        /// Fires when the success effect ends and closes the window.
        /// </summary>
        protected void OnAnimationFinish(UISpriteAnimation caller)
        {
            caller.gameObject.SetActive(false);
            Hide();
        }

        /// <summary>
        /// Anchors the popup at the clicked icon's world position with a fixed 100×100 size and
        /// shows the target item mDstID.
        /// </summary>
        protected void OnClickThisItem(UIMyDragObject caller)
        {
            UIPropPopUpDlg adlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();

            adlg.CallerPos = caller.transform.position;
            adlg.CallerSize = new Vector3(100, 100, 1);

            adlg.baseParam =(ItemParam) caller.Param;
            adlg.Param.group = 0;
            adlg.Param.id = mDstID;
            adlg.Param.index = 0;
            
            adlg.ShowCommon();
        }
        /// <summary>
        /// id is an item type id. When the player owns such an item and main_type is 1 or 2, the
        /// level line is the description plus a colored strengthen nickname; otherwise it is the
        /// description alone. The check after the owned branch rewrites it for every other type.
        /// </summary>
        protected void SetItemLabeAt(int index,ItemManager.ItemLabel elem, uint id,uint amount)
        {

            if (null == elem)
                return;
            ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(id);

            if (null != info)
            {
                
                ItemObjectInfo item = ItemManager.GetInstance().GetItem(id);
                string strStrengthenLevel = "";
                if (null != item)
                {
                    if (1 == info.main_type || 2 == info.main_type)
                    {
                        strStrengthenLevel = string.Format("  {0}({1})[-]", ItemManager.GetInstance().GetColorByStrengthenLevel(item.strengthen_up_level),
                                                                ItemManager.GetInstance().GetStrengthenNickNameByLevel(item.strengthen_up_level));
                        
                    }
                    elem.level.text =info.description+strStrengthenLevel;

                }
                else
                {
                    elem.level.text = info.description;
                }
                if (1 != info.main_type && 2!=info.main_type)
                {
                    elem.level.text = info.description;
                }

                string str = "";
                
                if (null != elem.name)
                {
                    str = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(info.quality), info.name);
                    elem.name.text = str;
                }
                if (null != elem.count)
                {
                    // The owned count turns red when below the requirement. For example, owning 2
                    // of 5 gives "需要数量 [ff0000]2[-]/5", while owning 5 gives "需要数量 5[-]/5".
                    int count = (int)ItemManager.GetInstance().GetItemCount(id);
                    string scolor = "";
                    if (count < amount)
                    {
                        scolor = "[ff0000]";
                        // A single short row blocks compounding until the next ResetVar.
                        mbEnoughMaterial = false;
                    }

                    str = string.Format("需要数量 {0}{1}[-]/{2}",scolor, count, amount);
                    elem.count.text = str;

                    ItemTypeInfo tinfo = ItemManager.GetInstance().GetItemInfoByID(id);
                    if ((null != tinfo) && (null != ButtonGos[index]))
                    {
                        ButtonGos[index].Param = tinfo.instanceid;
                        // The Go button appears only when the type has a nonzero instanceid and
                        // the row is short; that id is what OnClickGoButton hands to GotoNeedInst.
                        ButtonGos[index].gameObject.SetActive((tinfo.instanceid != 0) && count < amount);
                    }

                }
            }
            else
            {
                elem.name.text = "";
                elem.level.text = "";
                elem.count.text = "";
            }
        }

        /// <summary>
        /// Checks run in order: materials (message 8), silver (message 1), target info, then a
        /// level rule by target type. Character equipment is compared with the player's level
        /// (message 97) and pet equipment with PetInfo.level (message 98). Other types skip the
        /// level rule. For example, need_level 40 with a level-35 player shows message 97 and sends
        /// nothing.
        /// </summary>
        protected void OnClickCompoundButton()
        {
            //if error show message with result
            if (!mbEnoughMaterial)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(8);
                return;
            }
            else if (mCost > veltalix.Game.GetInstance().GetLocalPlayer().ActorAttribute.silver)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(1);
                return;
            }

            ItemTypeInfo dstItinfo = ItemManager.GetInstance().GetItemInfoByID(mDstID);
            if (null == dstItinfo)
                return;

            switch ((ItemMainType)dstItinfo.main_type)
            {
                case ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT:
                    {
                        Actor player = veltalix.Game.GetInstance().GetLocalPlayer();
                        if (null == player)
                            return;
                        if (dstItinfo.need_level>player.ActorAttribute.level)
                        {
                            UINotifyMessageManager.GetInstance().ShowMessage(97);
                            return;
                        }
                    }
                    break;
                case ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT:
                    {
                        zenvodor.app.unit.PetInfoForClient app = PetManager.GetInstance().PetInfo;
                        if (null == app)
                            return;
                        if (dstItinfo.need_level > app.level)
                        {
                            UINotifyMessageManager.GetInstance().ShowMessage(98);
                            return;
                        }
                    }
                    break;

            }
            if (null != Param)
            {
                // Requests exactly one compound of the target.
                ItemManager.SendReqItemCompound(mDstID, 1);
                // If no source items remain the button is disabled, and ResetUI turns it back on.
                if (ItemManager.GetInstance().GetItemCount(Param.id) <= 0)
                {
                    ButtonCompound.enabled = false;
                    ButtonCompound.isEnabled = false;
                }
            }
        }
		protected void OnClickCloseButton()
		{
            // Reopens the strengthen view through the main map window before hiding, only when
            // this window was opened from there.
            if (IsFromStrengthenWindow)
            {
                //open strengthen window
                UIMainmapWindow window = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                if (null != window)
                {
                    window.OnClickStrengthenButton();
                }
            }
            Hide();
		}
        protected void OnPropChange()
        {
            // Rebuilds the whole window so counts, red marks, mbEnoughMaterial and the Go buttons
            // follow inventory changes.
            ResetVar();
        }
        protected void OnCompoundResult(byte result)
        {
            // Only result 1 is handled: the effect restarts from its first frame and message 53 is
            // shown. Other results are ignored, and the window closes when the animation finishes.
            if (1 == result)
            {
            SAnimation.enabled = true;
            SAnimation.gameObject.SetActive(true);
            SAnimation.Reset();
            UINotifyMessageManager.GetInstance().ShowMessage(53);
          }
        }

        /// <summary>
        /// caller.Param holds the instanceid stored in SetItemLabeAt; it is passed to the main map
        /// window's GotoNeedInst, and then this window closes.
        /// </summary>
        protected void OnClickGoButton(UIImageButton caller)
        {
            UIMainmapWindow window = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            window.GotoNeedInst((uint)caller.Param);
            Hide();
        }
    }
}
