/*
 * Shows an item tooltip popup built with NGUI and places it next to the UI element that opened it.
 * InitUI finds the labels, tables, button slots, divider sprites and collider under the prefab
 * root, and converts the pixel offsets into world units using the UI root scale. Each ShowCommon
 * overload activates the panel and lets the base class set up the buttons. It then fills the text
 * either from the item described by Param (UpdateItemInfo) or from a given string (ResetVar2), and
 * finally schedules _AdjustPosition. That coroutine waits for the end of the frame, sizes the
 * background, dividers and collider to fit the content, and moves the panel beside CallerPos,
 * flipping it left or up so it stays on screen. The button handlers use Param's id, group and
 * index to send item requests or open other windows, and many of them hide the popup when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;			// 使用列表时需要包含这个名字空间 List<T>
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.app.item;

namespace ly.ui
{
    /// <summary>
    /// Overrides the UICommonWindowBase ShowCommon overloads so that the content is refreshed and
    /// repositioned after the base call has set up the buttons.
    /// </summary>
    public class UIPropPopUpDlg : UICommonWindowBase
    {
        /// <summary>
        /// The same instance is kept for the popup's whole life: the Param setter calls Copy on it
        /// instead of replacing the reference, and ignores a null value, so the previous contents
        /// stay.
        /// </summary>
        public ItemParam mParam = new ItemParam();
        public ItemParam Param
        {
            set
            {
                if (null != value)
                {
                    mParam.Copy(value);
                }
            }
            get
            {
                return mParam;
            }
        }
        /// <summary>
        /// CallerPos is the world position of the element that opened the popup. CallerSize is its
        /// size before scaling; _AdjustPosition multiplies it by RootScale.
        /// </summary>
        public Vector3 CallerPos = Vector3.zero;
        public Vector3 CallerSize = Vector3.one;
        /// <summary>
        /// InitUI multiplies XOffset, YOffset, XToScreen and YToScreen by RootScale, turning them
        /// into world units. XOffset is the horizontal gap to the caller, and the ToScreen values
        /// are the margins kept from the screen's right and bottom edges.
        /// </summary>
        public float XOffset = 10;
        public float YOffset;
        public float XToScreen = 10;
        public float YToScreen = 10;
        /// <summary>
        /// XExtend and YExtend are padding added to the measured content bounds to get the
        /// background size. MaxLength is the header label's wrap width.
        /// </summary>
        public int XExtend = 20;
        public int YExtend = 25;
        public int MaxLength = 330;

        /// <summary>
        /// mWidth and mHeight hold the collider size in local units, set in _AdjustPosition.
        /// ScreenRight and ScreenBottom come from converting screen point (Screen.width, 0) to a
        /// world position, so they hold the right and bottom edges.
        /// </summary>
        float mWidth = 0;
        float mHeight = 0;
        float ScreenRight = 0;
        float ScreenBottom = 0;
        Vector3 RootScale = Vector3.one;

        public UILabel LabelTitle;
        public UILabel LabelHeaderInfo;
        public UILabel LabelAura;
        public UILabel LabelOther;
        private UISprite Line1 = null;	
		private UISprite Line2 = null;	
        /// <summary>
        /// panel1 is the root that gets moved on screen and carries the drag object, auto-hide and
        /// collider. panelInner holds the content table whose bounds set the popup size.
        /// </summary>
        private Transform panel1;
        private Transform panelInner;
        private Transform background;
        private Transform panelButtons5;
        private UITable mTableButtons;
        private UITable mInnerTable;
        private BoxCollider mCollider;
        /// <summary>
        /// Filled in InitUI with the drag object, label, texture and sprite found under the
        /// 1UIBagItem child.
        /// </summary>
        private ItemManager.ItemElem ThisItem = new ItemManager.ItemElem();

        private ItemTypeInfo mItemInfo = null;

	    private UIAutoHide mAuto = null;
        /// <summary>
        /// Static, so SetAutoHide changes the deselect-to-hide behavior for every instance of this
        /// popup at once.
        /// </summary>
        private static bool mbAutoHide = true;

        private UIMyDragObject udo = null;

		Vector3 mCommonButtonOriginalPos = new Vector3(0, 0, -5);

        /// <summary>
        /// mPrefabName is also quoted in InitUI's error log when mUIObject is missing.
        /// </summary>
        public UIPropPopUpDlg()
        {
            mPrefabName = "UIPropPopUpDlg";
        }

        protected override void InitUI()
        {
            base.InitUI();

            // Returning here leaves every cached reference null. Later methods that dereference
            // the labels directly then depend on InitUI having succeeded.
            if (null == mUIObject)
            {
				Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]", mPrefabName));
                return;
            }

            // All lookups are paths relative to the prefab root, so renaming or moving these
            // children in the prefab makes the matching Find return null.
            panel1 = mUIObject.transform.Find("Panel");
            udo = panel1.GetComponent<UIMyDragObject>();

            panelInner = mUIObject.transform.Find("Panel/Panel");
            background = mUIObject.transform.Find("Panel/SpriteBackground");

            panel1.gameObject.SetActive(true);
            panelButtons5 = mUIObject.transform.Find("Panel/Panel/PanelButtons5");
            mTableButtons = panelButtons5.GetComponent<UITable>();

            if (null != panel1)
            {
                mAuto = panel1.GetComponent<UIAutoHide>();
                mCollider = panel1.GetComponent<BoxCollider>();
            }

            if (null != panelInner)
            {
                mInnerTable = panelInner.GetComponent<UITable>();
            }

            Transform tran = null;
            tran = mUIObject.transform.Find("Panel/Panel/1LabelTitle");
            if (null != tran)
            {
                LabelTitle = tran.GetComponent<UILabel>();
            }

            tran = mUIObject.transform.Find("Panel/Panel/2LabelHeaderInfo");
            if (null != tran)
            {
                LabelHeaderInfo = tran.GetComponent<UILabel>();
            }

            tran = mUIObject.transform.Find("Panel/Panel/3LabelAura");
            if (null != tran)
            {
                LabelAura = tran.GetComponent<UILabel>();
            }

            tran = mUIObject.transform.Find("Panel/Panel/4LabelOther");
            if (null != tran)
            {
                LabelOther = tran.GetComponent<UILabel>();
            }

            // The child names Button1 to Button3 are stored in the zero-based Button0 to Button2
            // and Label0 to Label2 fields.
            tran = mUIObject.transform.Find("Panel/Panel/PanelButtons5/Button1");
            if (null != tran)
            {
                Button0 = tran.GetComponent<UIImageButton>();
                Label0 = tran.GetComponentInChildren<UILabel>();
            }
            tran = mUIObject.transform.Find("Panel/Panel/PanelButtons5/Button2");
            if (null != tran)
            {
                Button1 = tran.GetComponent<UIImageButton>();
                Label1 = tran.GetComponentInChildren<UILabel>();
            }
            tran = mUIObject.transform.Find("Panel/Panel/PanelButtons5/Button3");
            if (null != tran)
            {
                Button2 = tran.GetComponent<UIImageButton>();
                Label2 = tran.GetComponentInChildren<UILabel>();
            }
            tran = mUIObject.transform.Find("Panel/Panel/1UIBagItem");
            if (null != tran)
            {
                ThisItem.udo = tran.GetComponent<UIMyDragObject>();
                ThisItem.label = tran.GetComponentInChildren<UILabel>();
                ThisItem.tex = tran.GetComponentInChildren<UITexture>();
                ThisItem.us = tran.GetComponentInChildren<UISprite>();
            }

            tran = mUIObject.transform.Find("Panel/Panel/3aSprite");
            if (null != tran)
            {
                Line1 = tran.GetComponent<UISprite>();
            }
			
            tran = mUIObject.transform.Find("Panel/Panel/3xSprite");
            if (null != tran)
            {
                Line2 = tran.GetComponent<UISprite>();
            }


            // Uses the UI root's local scale, so offsets and sizes given in UI pixels can be
            // compared with the world coordinates of ScreenRight and ScreenBottom.
            RootScale = UIManager.GetInstance().UIMain.Root.transform.localScale;

            XOffset *= RootScale.x;
            YOffset *= RootScale.y;
            XToScreen *= RootScale.x;
            YToScreen *= RootScale.y;

            // Unity screen space has y = 0 at the bottom, so this one point gives both the right
            // edge (x) and the bottom edge (y) in the UI camera's world space.
            Vector3 rt = new Vector3(Screen.width, 0, 0);
            rt = UIManager.GetInstance().UIMain.MainCam.ScreenToWorldPoint(rt);

            ScreenRight = rt.x;
            ScreenBottom = rt.y;
        }

        /// <summary>
        /// OnSelect hides the popup when it loses selection, and OnClick hides it on a click.
        /// UnInitEvent removes the same two handlers, so the two methods must stay paired to avoid
        /// duplicate subscriptions.
        /// </summary>
        protected override void InitEvent()
        {
            base.InitEvent();

            if (null != mAuto)
            {
                mAuto.OnSelectedCallback += OnSelect;
            }
            if (null != udo)
            {
                udo.OnClickCallBack += OnClick;
            }
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            if (null != mAuto)
            {
                mAuto.OnSelectedCallback -= OnSelect;
            }
            if (null != udo)
            {
                udo.OnClickCallBack -= OnClick;
            }
        }

        /// <summary>
        /// Fills the title, header, gem-aura and footer labels from the static type info for
        /// Param.id and from the live instance at Param.group/Param.index. The instance supplies
        /// the strengthen level and gem sockets. It ends by re-laying out the inner table.
        /// </summary>
        protected void UpdateItemInfo()
        {
            // The getter returns mParam, so this only triggers if the public mParam field was
            // assigned null directly.
            if (null == Param)
            {
                return;
            }

            mItemInfo = ItemManager.GetInstance().GetItemInfoByID(Param.id);
            // info can be null, for example when nothing is stored at that slot. Then the
            // strengthen, extra sell price and gem sections are skipped, and only type-level text
            // is shown.
            ItemObjectInfo info = ItemManager.GetInstance().GetItemAt((ItemStorageType)Param.group, Param.index);
            ItemStrengthenInfo stin = null;

            if (mItemInfo != null)
            {
                // Extra sell value taken from the strengthen table. It is added to the type's base
                // sell price in the footer.
                uint sell_price = 0;
                byte main_type = mItemInfo.main_type;
                // Prefixes the name with the quality color string and closes it with the NGUI [-]
                // tag, so only the name is colored.
                string sTitle = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(mItemInfo.quality), mItemInfo.name);

                LabelTitle.gameObject.SetActive(true);
                LabelTitle.text = sTitle;

                if (null != LabelHeaderInfo)
                {
                    string sStrengthen = "";
                    string sAura = "";
                    if (main_type == (byte)ItemType.EQUIPMENT_ROLE ||
                       main_type == (byte)ItemType.EQUIPMENT_PET)
                    {
                        if (null != info)
                        {
                            // The strengthen table is looked up by required vocation and
                            // strengthen level. Its per-slot entry, indexed by the item's
                            // equip_slot, gives the extra sell price.
                            sStrengthen = string.Format("{0}[-]", ItemManager.GetInstance().GetStrengthenNickNameByLevel(info.strengthen_up_level));
                            stin = ItemManager.GetInstance().GetItemStrenthenInfo(mItemInfo.need_vocation, info.strengthen_up_level);
                            if (null != stin)
                            {
                                sell_price = stin.elems[(byte)mItemInfo.equip_slot].sell_price;
                            }
                        }
                    }
                    // Up to three static attributes are listed; an attribute is shown only when
                    // both its mod index and its value are non-zero. For equipment, the strengthen
                    // bonus taken from stin at the item's sub_type index is added to each one.
                    // Example: bonus 5 and attribute value 20 show as +25.
                    if (main_type == (byte)ItemType.EQUIPMENT_ROLE ||
                        main_type == (byte)ItemType.GEM ||
                        main_type == (byte)ItemType.EQUIPMENT_PET ||
                        main_type == (byte)ItemType.BADGE)
                    {
                        int add_value = 0;
                        if (null != stin)
                        {
                            add_value += stin.elems[(byte)mItemInfo.sub_type].bonus_value;
                        }
                        for (int i = 0; i < 3; i++)
                        {
                            if (mItemInfo.static_attribute[i].item_mod_idx != 0 && mItemInfo.static_attribute[i].value != 0)
                            {
                                string aura = string.Format("[fb7905]{0}: +{1}{2}[-]", ItemManager.GetAuraName(mItemInfo.static_attribute[i].item_mod_idx), add_value + mItemInfo.static_attribute[i].value, ItemManager.GetAuraTypeName(mItemInfo.static_attribute[i].value_type));
                                if ("" != sAura)
                                {
                                    sAura += string.Format("\n{0}", aura);
                                }
                                else
                                {
                                    sAura = aura;
                                }
                            }
                        }
                    }
                    // Prepends a newline so the attribute block starts on its own line below the
                    // description.
                    if (sAura != "")
                    {
                        sAura = string.Format("\n{0}", sAura);
                    }

                    // Example: with strengthen text "S[-]", description "D" and aura "\nA", the
                    // label gets "S[-]\nD\nA". With no strengthen text, the first newline is
                    // dropped, giving "D\nA".
                    string tip = string.Format("{0}{1}{2}", sStrengthen, sStrengthen == "" ? "" : "\n", mItemInfo.description) + sAura;

                    LabelHeaderInfo.text = tip;
                }

                // The gem section needs equipment plus a live instance, because socket contents
                // exist only on the instance.
                if ((main_type == (byte)ItemType.EQUIPMENT_ROLE ||
                    main_type == (byte)ItemType.EQUIPMENT_PET) &&
                    null != LabelAura && null != info)
                {
                    string tip = "";
                    bool bHave = false;
                    // Merges the attributes of all socketed gems by mod index. Example: two gems
                    // each giving +10 on the same mod index produce one line showing +20.
                    Dictionary<byte, ItemModBonus> auraDic = new Dictionary<byte, ItemModBonus>();
                    for (int i = 0; i < 3; ++i)
                    {
                        if (info.enchase[i].has_hole && info.enchase[i].gem_type_id != 0)
                        {
                            ItemTypeInfo itemInfo2 = ItemManager.GetInstance().GetItemInfoByID(info.enchase[i].gem_type_id);
                            if (null != itemInfo2)
                            {
                                for (int j = 0; j < 3; ++j)
                                {
                                    // Each dictionary entry starts from a fresh ItemModBonus
                                    // filled by Clone. A later gem with the same mod index adds
                                    // its value onto that entry.
                                    ItemModBonus data = new ItemModBonus();
                                    data.Clone(itemInfo2.static_attribute[j]);
                                    
                                    // Entries with value zero still go into the dictionary but are
                                    // skipped when the text is built. bHave only records that at
                                    // least one non-zero value exists.
                                    if (data.value != 0)
                                    {
                                        bHave = true;
                                    }

                                    if (!auraDic.ContainsKey(data.item_mod_idx))
                                    {
                                        auraDic.Add(data.item_mod_idx, data);
                                    }
                                    else
                                    {
                                        auraDic[data.item_mod_idx].value += data.value;
                                    }
                                }
                            }
                        }
                    }
                    if (bHave)
                    {
                        // Lines appear in dictionary enumeration order, not in socket order.
                        foreach (byte tp in auraDic.Keys)
                        {
                            if (auraDic[tp].value != 0)
                            {
                                if ("" != tip)
                                {
                                    tip += "\n";
                                }
                                tip += string.Format("{0}: +{1}{2}", ItemManager.GetAuraName(auraDic[tp].item_mod_idx), auraDic[tp].value, ItemManager.GetAuraTypeName(auraDic[tp].value_type));
                            }
                        }
                        // Adds a colored "gem extra attributes" heading above the merged lines.
                        tip = string.Format("[fb05ed]宝石附加属性\n{0}", tip);
                        LabelAura.gameObject.SetActive(true);
                        LabelAura.text = tip;

                        // The dividers frame the gem section. SetLineScale later resets them to
                        // match LabelAura's active state anyway.
                        if (null != Line1)
                        {
                            Line1.gameObject.SetActive(true);
                        }

                        if (null != Line2)
                        {
                            Line2.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        LabelAura.gameObject.SetActive(false);
                        if (null != Line1)
                        {
                            Line1.gameObject.SetActive(false);
                        }

                        if (null != Line2)
                        {
                            Line2.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    if (null != LabelAura)
                    {
                        LabelAura.gameObject.SetActive(false);
                    }

                    if (null != Line1)
                    {
                        Line1.gameObject.SetActive(false);
                    }

                    if (null != Line2)
                    {
                        Line2.gameObject.SetActive(false);
                    }
                }

                // The requirement lines depend on main type: role equipment shows level and
                // vocation, pet equipment and consumables show level only, and badges show badge
                // level and vocation. Other types show only the price.
                if (null != LabelOther)
                {
                    string tip = "";
                    if (main_type == (byte)ItemType.EQUIPMENT_ROLE)
                    {
                        tip = string.Format("等级需求: {0}\n职业需求: {1}\n", mItemInfo.need_level, ItemManager.GetVocationName(mItemInfo.need_vocation));
                    }
                    else if (main_type == (byte)ItemType.EQUIPMENT_PET || main_type == (byte)ItemType.CONSUMBLE)
                    {
                        tip = string.Format("等级需求: {0}\n", mItemInfo.need_level);
                    }
                    else if (main_type == (byte)ItemType.BADGE)
                    {
                        tip = string.Format("徽章等级: {0}\n职业需求: {1}\n", mItemInfo.need_level, ItemManager.GetVocationName(mItemInfo.need_vocation));
                    }
                    // Example: base sell price 100 plus strengthen sell price 50 gives "150"
                    // silver.
                    tip = tip + string.Format("[c8c800]出售价格: {0}银币[-]", mItemInfo.sell_price + sell_price);

                    LabelOther.gameObject.SetActive(true);
                    LabelOther.text = tip;
                }
            }
            else
            {
                // When no type info is found, all four labels are cleared and the method returns
                // before the table is re-laid out.
                LabelOther.text = "";
                LabelAura.text = "";
                LabelHeaderInfo.text = "";
                LabelTitle.text = "";
                return;
            }

            if (null != mInnerTable)
            {
                // Re-runs the table layout right away so the label positions match the new text
                // and visibility before _AdjustPosition measures them.
                mInnerTable.repositionNow = true;
                mInnerTable.Reposition();
            }
        }

        /// <summary>
        /// Item mode: content comes from Param.
        /// </summary>
        protected void ResetVar1()
        {
            UpdateItemInfo();
        }

        /// <summary>
        /// Text mode: only the header label stays visible and shows the given text. LabelAura being
        /// inactive also makes SetLineScale hide the dividers.
        /// </summary>
        protected void ResetVar2(string text)
        {
            LabelTitle.gameObject.SetActive(false);
            LabelAura.gameObject.SetActive(false);
            LabelOther.gameObject.SetActive(false);

            LabelHeaderInfo.text = text;

            if (null != mInnerTable)
            {
                mInnerTable.repositionNow = true;
                mInnerTable.Reposition();
            }
        }

        public void SetLabelMaxLength(int length)
        {
            // The NGUI label wraps its text at this width, which limits how wide the popup can
            // grow.
            LabelHeaderInfo.lineWidth = length;
        }

        /// <summary>
        /// The order matters. The base call sets up the buttons, then the text width and content
        /// are set, and AdjustPosition runs last so its measurement includes everything.
        /// </summary>
        public override void ShowCommon()
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
                // Turning the button panel off and on again re-runs its Unity OnDisable/OnEnable
                // callbacks.
                panelButtons5.gameObject.SetActive(false);
                panelButtons5.gameObject.SetActive(true);
            }

            base.ShowCommon();

            SetLabelMaxLength(MaxLength);

            ResetVar1();

            AdjustPosition();
        }

        public override void ShowCommon(string name1, deleOnClickButton callback1)
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
                panelButtons5.gameObject.SetActive(true);
            }

            base.ShowCommon(name1, callback1);

            SetLabelMaxLength(MaxLength);

            ResetVar1();

            AdjustPosition();
        }

        public override void ShowCommon(string name1, string name2, deleOnClickButton callback1, deleOnClickButton callback2)
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
				// The two-button overloads detach PanelButtons5 and attach it back under
				// panelInner instead of toggling its active state.
				panelButtons5.parent = null;
				panelButtons5.parent = panelInner;
            }

            base.ShowCommon(name1, name2, callback1, callback2);

            SetLabelMaxLength(MaxLength);

            ResetVar1();

            AdjustPosition();
        }

        public override void ShowCommon(string name1, string name2, string name3, deleOnClickButton callback1, deleOnClickButton callback2, deleOnClickButton callback3)
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
                panelButtons5.gameObject.SetActive(false);
                panelButtons5.gameObject.SetActive(true);
            }

            base.ShowCommon(name1, name2, name3, callback1, callback2, callback3);

            SetLabelMaxLength(MaxLength);

            ResetVar1();

            AdjustPosition();
        }

        /// <summary>
        /// The text overloads do not call SetLabelMaxLength, so the header keeps whatever wrap
        /// width was last set.
        /// </summary>
        public void ShowCommon(string text)
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
                panelButtons5.gameObject.SetActive(false);
                panelButtons5.gameObject.SetActive(true);
            }

            base.ShowCommon();

            ResetVar2(text);

            AdjustPosition();
        }

        public void ShowCommon(string text, string name1, deleOnClickButton callback1)
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
                panelButtons5.gameObject.SetActive(false);
                panelButtons5.gameObject.SetActive(true);
            }

            base.ShowCommon(name1, callback1);

            ResetVar2(text);

            AdjustPosition();
        }

        public void ShowCommon(string text, string name1, string name2, deleOnClickButton callback1, deleOnClickButton callback2)
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
				panelButtons5.parent = null;
				panelButtons5.parent = panelInner;
            }

            base.ShowCommon(name1, name2, callback1, callback2);

            ResetVar2(text);

            AdjustPosition();
        }

        public void ShowCommon(string text, string name1, string name2, string name3, deleOnClickButton callback1, deleOnClickButton callback2, deleOnClickButton callback3)
        {
            if (null != panel1)
            {
                panel1.gameObject.SetActive(true);
            }

            if (null != panelButtons5)
            {
                panelButtons5.gameObject.SetActive(false);
                panelButtons5.gameObject.SetActive(true);
            }

            base.ShowCommon(name1, name2, name3, callback1, callback2, callback3);

            ResetVar2(text);

            AdjustPosition();
        }

        /// <summary>
        /// Waits until the end of the frame so that NGUI has updated the widget sizes for the new
        /// text before the bounds are measured.
        /// </summary>
        IEnumerator _AdjustPosition()
        {
            yield return new WaitForEndOfFrame();

            // Passing Vector3.one gives the dividers a width of 1 - XExtend, which is clamped to
            // 0.01. This shrinks them so they cannot widen the content bounds measured below.
            SetLineScale(Vector3.one);
            if (null != mTableButtons)
            {
                mTableButtons.repositionNow = true;
                mTableButtons.Reposition();
            }

            if (null != mInnerTable)
            {
                mInnerTable.repositionNow = true;
                mInnerTable.Reposition();
            }

            // Example: content bounds of 300 x 200 with the default padding give a background and
            // collider of 320 x 225, and dividers 300 wide.
            Bounds rb = NGUIMath.CalculateRelativeWidgetBounds(panelInner);
            Vector3 myScale = rb.size;
            myScale.x += XExtend;
            myScale.y += YExtend;
            if (null != background)
            {
                background.localScale = myScale;
            }
            SetLineScale(myScale);

            if (null != mCollider)
            {
                mCollider.size = myScale;
                // The center at (w/2, -w/2 in y) means the panel's origin is its top-left corner,
                // with the body extending right and down.
                mCollider.center = new Vector3(myScale.x / 2f, -myScale.y / 2f, 0);
                mWidth = mCollider.size.x;
                mHeight = mCollider.size.y;
            }

            Vector3 size = new Vector3(CallerSize.x * RootScale.x, CallerSize.y * RootScale.y, 0);  // 这两个参数是调用者的大小和位置
            // The default placement puts the popup's top-left corner half a caller width plus
            // XOffset to the right of the caller's center, and half a caller height above it.
            Vector3 pos = CallerPos + new Vector3(size.x / 2f + XOffset, size.y / 2f, 0);             // 将窗口移到合适的位置
            // 如果越出了屏幕的右边界，则移动到左边
            if (pos.x + mWidth * RootScale.x + XToScreen > ScreenRight)
            {
                // Flip case: places the popup's right edge XOffset to the left of the caller's
                // left edge. Example in world units: caller at x 0.8 with half width 0.05, popup
                // width 0.5 and XOffset 0.02 gives x = 0.8 - 0.5 - 0.05 - 0.02 = 0.23.
                pos.x = CallerPos.x - mWidth * RootScale.x - size.x / 2f - XOffset;
            }
            // 如果越出了屏幕的下边界，则移动上边
            if (pos.y - mHeight * RootScale.y - YToScreen < ScreenBottom)
            {
                // Instead of flipping, this clamps the popup upward so its bottom sits exactly
                // YToScreen above the screen's bottom edge.
                pos.y = ScreenBottom + mHeight * RootScale.y + YToScreen;
            }
            // Keeps panel1's current depth so only x and y change.
            pos.z = panel1.position.z;
            panel1.position = pos;
        }

        protected void AdjustPosition()
        {
            // Runs the coroutine on the AssetManager instance rather than on this window object.
            AssetManager.GetInstance().StopCoroutine("_AdjustPosition");
            AssetManager.GetInstance().StartCoroutine(_AdjustPosition());
        }

        /// <summary>
        /// Sets each divider's width to the panel width minus XExtend, with a minimum of 0.01, and
        /// sets its local z to -2. Each divider is shown only while LabelAura is active.
        /// </summary>
        protected void SetLineScale(Vector3 scale)
        {
            Vector3 scale2;
            if (null != Line1)
            {
                scale2 = Line1.transform.localScale;
                scale2.x = scale.x - XExtend;
                if (scale2.x <= 0.01)
                {
                    scale2.x = 0.01f;
                }
                Line1.transform.localScale = scale2;
                scale2 = Line1.transform.localPosition;
                scale2.z = -2f;
                Line1.transform.localPosition = scale2;
                Line1.gameObject.SetActive(LabelAura.gameObject.activeSelf);
            }
            if (null != Line2)
            {
                scale2 = Line2.transform.localScale;
                scale2.x = scale.x - XExtend;
                if (scale2.x <= 0.01)
                {
                    scale2.x = 0.01f;
                }
                Line2.transform.localScale = scale2;
                scale2 = Line2.transform.localPosition;
                scale2.z = -2f;
                Line2.transform.localPosition = scale2;
                Line2.gameObject.SetActive(LabelAura.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Affects every popup of this type because the flag is static.
        /// </summary>
        public static void SetAutoHide(bool val)
        {
            mbAutoHide = val;
        }

        protected void OnSelect(bool selected)
        {
            // Hides the popup only when auto-hide is enabled and the popup has lost selection.
            if (mbAutoHide && !selected)
            {
                Hide();
            }
        }

        /// <summary>
        /// Equips the item at Param.index. Character equipment storage is the default; pet
        /// equipment goes to pet storage and needs a main pet, otherwise message 25 is shown. The
        /// popup hides on every path, even when no type info was loaded.
        /// </summary>
        public void OnClickButtonPutOn(object param)
        {
            if (mItemInfo != null)
            {
                ItemStorageType nType = ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT;
                if ((byte)ItemType.EQUIPMENT_PET == mItemInfo.main_type)
                {
                    nType = ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT;

                    LocalPlayer player = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
                    if (null == player.MainPet)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(25);
                        Hide();
                        return;
                    }
                }
                // The index is narrowed to ushort for the request, together with the slot taken
                // from the type info.
                ItemManager.SendReqItemEquip((ushort)Param.index, nType, mItemInfo.equip_slot);
            }
            Hide();
        }

        public void OnRaffle()
        {
            // Forwards to the main map window's raffle button handler if that window exists, then
            // hides the popup.
            UIBaseWindow ww = UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (null != ww)
            {
                ((UIMainmapWindow)ww).OnClickRaffleBtn();
            }
			Hide();
        }

        /// <summary>
        /// Uses the item at Param.index. It returns without hiding when the type info is missing or
        /// the actor's level is below the item's need_level (message 51). Non-consumables send
        /// nothing and only hide.
        /// </summary>
        public void OnClickButtonUse(object param)
        {
            ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(Param.id);
            if (null == itemInfo)
            {
                return;
            }
            if ((byte)ItemType.CONSUMBLE == itemInfo.main_type)
            {
                if (DBActor.LocalActorInfo.level < itemInfo.need_level)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(51);
                    return;
                }
                else
                {
                    if ((byte)zenvodor.app.item.ConsumableType.SCROLL == itemInfo.sub_type)
                    {
                        SkillManager.GetInstance().SkillActiveByItemID(Param.id);
                    }
                    else if ((byte)zenvodor.app.item.ConsumableType.RAFFLEDRAW == itemInfo.sub_type)
                    {
                        // OnRaffle hides the popup itself, and the Hide below then runs a second
                        // time.
                        OnRaffle();
                    }
                    else if (400289 == itemInfo.type_idx)
                    {
                        // This one item type asks for confirmation first. The use request is sent
                        // later from OnConfirmPet.
                        UIManager.GetInstance().ShowNoticeDlg("获得上古魔龙后，原有宠物外形与天赋将被替换（技能不受影响）。你确定获得吗？", OnConfirmPet, null);
                    }
                    else if (PetManager.IsPetFoodItem(itemInfo.type_idx))
                    {
                        LocalPlayer player = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
                        // Pet food needs a local player with a main pet; otherwise message 29 is
                        // shown. The feed window is created and attached to the main map window
                        // the first time, then made current and its visibility toggled.
                        if (null == player || null == player.MainPet)
                        {
                            UINotifyMessageManager.GetInstance().ShowMessage(29);
                        }
                        else
                        {
                            UIMainmapWindow ww = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
                            if (null == ww)
                            {
                                // Returns without hiding when the main map window is not found.
                                return;
                            }
                            string sName = "UIPetFeedWindow";
                            UIBaseWindow feedWindow = UIManager.GetInstance().GetWindow(sName);
                            if (null == feedWindow)
                            {
                                feedWindow = UIManager.GetInstance().CreateWindow(sName);
                                ww.AddChildWindow(feedWindow);
                            }
                            if (null != feedWindow)
                            {
                                ww.SetCurChildWnd(feedWindow);
                                feedWindow.ChangeVisible();
                            }
                        }
                    }
                    else
                    {
                        ItemManager.SendReqItemUse((ushort)Param.index, 1);
                    }
                }
            }
            Hide();
        }

        protected void OnConfirmPet(object param)
        {
            // Reads Param.index when the confirmation is accepted, not when the dialog opened.
            // DoSell, by contrast, receives its index through the dialog parameter.
            ItemManager.SendReqItemUse((ushort)Param.index, 1);
        }

        /// <summary>
        /// Hides first, then needs team information (otherwise message 94). It obtains the main map
        /// and team bag windows from CreateWindow and shows the bag as the main window's current
        /// child.
        /// </summary>
        public void OnClickOpenBadgeWindow(object param)
        {
            Hide();
            if (null == TeamManager.GetInstance().GetMyTeamInformation())
            {
                UINotifyMessageManager.GetInstance().ShowMessage(94);
                return;
            }

            UIMainmapWindow mainWindow = (UIMainmapWindow)UIManager.GetInstance().CreateWindow("UIMainmapWindow");
            UITeamBagWindow badgeWindow = (UITeamBagWindow)UIManager.GetInstance().CreateWindow("UITeamBagWindow");
            if (null != mainWindow)
            {
                mainWindow.SetCurChildWnd(badgeWindow);
            }
            badgeWindow.Show();
        }

        public void OnClickButtonSale(object param)
        {
			// The checks look only at inventory storage. If nothing is found there at this index,
			// the checks are skipped and the sell request goes out directly.
			var item = ItemManager.GetInstance().GetItemAt(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, (ushort)Param.index);
			if(null != item)
			{
				// 使用/出售有宝石物品的检查要放到这里，不能放到UIMyDragObject检查
				// 因为角色装备栏中的东西出售时，不会经过UIMyDragObject的TransferItem()
				for(int i = 0; i < 3; ++i)
				{
					if(item.enchase[i].has_hole && item.enchase[i].gem_type_id != 0)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(78);
						return;
					}
				}

                // 出售确认
                ItemTypeInfo item_info = ItemManager.GetInstance().GetItemInfoByID(item.type_idx);
                // Items whose type sets sale_confirm show their confirm_content in a dialog. The
                // sell request is sent from DoSell only after confirmation, using the index passed
                // along as the dialog parameter.
                if (null != item_info && item_info.sale_confirm != 0)
                {
                    Hide();

                    UIManager.GetInstance().ShowNoticeDlg(item_info.confirm_content, DoSell, null, Param.index);
                    return;
                }
			}

            ItemManager.SendReqItemSell((ushort)Param.index);
            Hide();
        }

        protected void DoSell(object param)
        {
            // The index arrives as the object parameter that OnClickButtonSale gave to the notice
            // dialog.
            ItemManager.SendReqItemSell((ushort)param);
        }

        public void OnClickButtonUnEquip(object param)
        {
            // The unequip request names the storage group the popup was opened from, plus the slot
            // index.
            ItemManager.SendReqItemUnEquip((ItemStorageType)Param.group, (ushort)Param.index);
            Hide();
        }

        protected void OnClickButtonOk2()
        {
            // Does nothing and keeps the popup open when bound gold is below the unlock cost for
            // this slot index.
            if (DBActor.LocalActorInfo.bind_gold < ItemManager.GetInstance().GetBagUnLockCost(Param.index))
            {
                //金币不足
                return;
            }
            // Converts the bag slot index into a count relative to BagUnLockCount. Example: index
            // 42 with BagUnLockCount 40 gives 3.
            ushort curidx = (ushort)(Param.index - ItemManager.GetInstance().BagUnLockCount + 1);
            ItemManager.SendReqItemUnlockBagSlot(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, curidx);
            Hide();
        }

        protected void OnClickButtonCancel2()
        {
            Hide();
        }

		/// <summary>
		/// Hides first, then calls OnClickDiamondBtn only if the main map window has an active
		/// DiamondBtn child. Otherwise it shows a text message that the gem feature is not yet
		/// open.
		/// </summary>
		public void OnClickButtonDiamond(object param)
        {
            Hide();
            UIMainmapWindow ww = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if (null == ww)
            {
                return;
            }
            GameObject openButton = ww.FindChild("DiamondBtn");

            if(openButton != null && openButton.activeSelf)
            {
                ww.OnClickDiamondBtn();
                return;
            }
            UINotifyMessageManager.GetInstance().ShowMessage("宝石功能还未开启");
        }

        /// <summary>
        /// Looks up a compound recipe by source item id and requests one compound. Nothing is sent
        /// when no recipe matches.
        /// </summary>
        protected void CompoundSkillBook(uint id)
        {
            ItemCompoundInfo citf = ItemManager.GetInstance().GetCompoundInfoBySrcID(id);
            if (null != citf)
            {
                ItemManager.SendReqItemCompound(citf.compound_id, 1);
            }
        }

        /// <summary>
        /// Level checks run first: scrolls compare the actor's level, and pet-culture items compare
        /// the pet's level (message 30 when there is no pet or its level is too low); a failed
        /// check returns without hiding. COMPOSE items are compounded directly without hiding.
        /// Scrolls and pet-culture items open the matching compound window page.
        /// </summary>
        public void OnClickButtonCompoundEquip(object param)
        {
            ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(Param.id);
            if ((byte)ConsumableType.SCROLL == itemInfo.sub_type)
            {
                if (DBActor.LocalActorInfo.level < itemInfo.need_level)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(51);
                    return;
                }
            }
            else if ((byte)ConsumableType.PET_CULTURE == itemInfo.sub_type)
            { 
                var petInfo = PetManager.GetInstance().PetInfo;
                if (null == petInfo || (null != petInfo && petInfo.level < itemInfo.need_level))
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(30);
                    return;
                }
            }

            if (null != itemInfo && (byte)zenvodor.app.item.ConsumableType.COMPOSE == itemInfo.sub_type)
            {
                //合成技能书
                CompoundSkillBook(itemInfo.type_idx);
                return;
            }

            UIMainmapWindow ww = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            if (null != ww)
            {
                if ((byte)ConsumableType.SCROLL == itemInfo.sub_type)
                {
                    UIStrengthenWindow stwin = (UIStrengthenWindow)ww.OnOpenCompoundWindow((int)UIStrengthenWindow.DLGTYPE.COMPOUND, -1);
                }
                else if ((byte)ConsumableType.PET_CULTURE == itemInfo.sub_type)
                {
                    UIStrengthenWindow stwin = (UIStrengthenWindow)ww.OnOpenCompoundWindow((int)UIStrengthenWindow.DLGTYPE.PETEATUP, -1);
                }
            }
            Hide();
        }

        protected void OnClickButtonSaleEquip(object param)
        {
            // Equipment selling goes through the same gem check and sale confirmation as any other
            // sale.
            OnClickButtonSale(param);
        }

        protected void OnClick(UIMyDragObject caller)
        {
            // Any click on the panel's drag object closes the popup.
            Hide();
        }
    }
}
