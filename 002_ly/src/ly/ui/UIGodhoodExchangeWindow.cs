/*
 * Builds and runs a shop window where shop wares are exchanged for godhood chips. InitUI asks
 * ShopManager for all godhood-shop wares and creates one row per ware from a prefab, keeping the
 * rows in mItems at the same index as their wares in mShopItems. UpdateItems walks both lists
 * together and fills each row's name, description and price. It greys out rows the player cannot
 * afford. ResetVar rewrites the chip total and then calls UpdateItems, and it runs again whenever
 * GodhoodManager reports a chip change. A click on a row's exchange button sends a buy request for
 * one unit of that row's ware code.
 */
namespace ly.ui
{
    using static ly.DBShopItem;
    using System;
    using System.Collections.Generic;
    using zenvodor.app.godhood;
    using zenvodor.app.shop;
    using UnityEngine;

    public class UIGodhoodExchangeWindow : UIBaseWindow
    {
        public static string ItemPrefabName;
        public UIImageButton ButtonClose;
        public UILabel LabelChip;
        /// <summary>
        /// One entry per row built in InitUI, in the same order as mShopItems; UpdateItems relies
        /// on that shared order to match rows to wares.
        /// </summary>
        private List<GodhoodExchangeItem> mItems;
        /// <summary>
        /// Filled once in InitUI and never cleared here, so calling InitUI a second time would
        /// append a second copy of the wares.
        /// </summary>
        private List<ShopWare> mShopItems;
        public Transform Page;
        public UIMyScrollPanel ScrollPanel;

        public UIGodhoodExchangeWindow()
        {
            this.mItems = new List<GodhoodExchangeItem>();
            this.mShopItems = new List<ShopWare>();
            this.mPrefabName = "UIGodhoodExchangeWindow";
        }

        protected override void InitEvent()
        {
            if (null != this.ButtonClose)
            {
                this.ButtonClose.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Combine(this.ButtonClose.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCloseButton));
            }
            // Base-info notifications go straight to UpdateItems, while chip notifications go
            // through OnUpdateChip so the chip total label is refreshed as well.
            GodhoodManager.GetInstance().OnNotifyCharGodhoodBaseInfoCallback += new GodhoodManager.deleOnNotifyCharGodhoodBaseInfo(this.UpdateItems);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodChipCallback += new GodhoodManager.deleOnNotifyUpdateGodhoodChip(this.OnUpdateChip);
        }

        protected override void InitUI()
        {
            Transform transform = base.mUIObject.transform.Find("Panel/ButtonClose");
            if (null != transform)
            {
                this.ButtonClose = transform.GetComponent<UIImageButton>();
            }
            transform = base.mUIObject.transform.Find("Panel/LabelChip");
            if (null != transform)
            {
                this.LabelChip = transform.GetComponent<UILabel>();
            }
            transform = base.mUIObject.transform.Find("Panel/PanelView/PanelTable");
            if (null != transform)
            {
                this.ScrollPanel = transform.GetComponent<UIMyScrollPanel>();
            }
            this.Page = base.mUIObject.transform.Find("Panel/PanelView/PanelTable/Page");
            // Fills mShopItems before any row exists; every later step indexes rows by their
            // position in this list.
            ShopManager.GetInstance().GetAllWareTypeByShopType(ShopType.SHOPTYPE_GODHOOD, this.mShopItems);
            int rowIndex = 0;
            string name = "";
            // The prefab is loaded once and reused for every row; if it fails to load, no rows are
            // created and UpdateItems finds no row for any ware.
            UnityEngine.Object original = Resources.Load(ItemPrefabName);
            foreach (ShopWare ware in this.mShopItems)
            {
                if (null != original)
                {
                    GameObject itemObject = (GameObject) UnityEngine.Object.Instantiate(original);
                    name = "Item" + rowIndex;
                    itemObject.name = name;
                    // Setting the parent keeps the world transform, so the scale and local
                    // position are set again afterwards to place the row inside the page.
                    itemObject.transform.parent = this.Page;
                    itemObject.transform.localScale = Vector3.one;
                    Vector3 position = Vector3.zero;
                    position.z = -1f;
                    itemObject.transform.localPosition = position;
                    itemObject.layer = LayerMask.NameToLayer("UI");
                    GodhoodExchangeItem item = new GodhoodExchangeItem {
                        udo = itemObject.GetComponent<UIMyDragObject>(),
                        ButtonExchange = itemObject.GetComponentInChildren<UIImageButton>()
                    };
                    UILabel[] componentsInChildren = itemObject.GetComponentsInChildren<UILabel>();
                    foreach (UILabel label in componentsInChildren)
                    {
                        if (label.name == "LabelChip")
                        {
                            item.LabelChip = label;
                        }
                        else if (label.name == "LabelDes")
                        {
                            item.LabelDes = label;
                        }
                        else if (label.name == "LabelName")
                        {
                            item.LabelName = label;
                        }
                    }
                    if (null != item.ButtonExchange)
                    {
                        // The button carries its row's drag object, so the shared click handler
                        // can tell which ware was clicked without a lookup table.
                        item.ButtonExchange.Param = item.udo;
                        UIImageButton buttonExchange = item.ButtonExchange;
                        buttonExchange.mOnClickBtnEx = (UIImageButton.OnClickBtnEx) Delegate.Combine(buttonExchange.mOnClickBtnEx, new UIImageButton.OnClickBtnEx(this.OnClickExchangeItemButton));
                    }
                    if (null != item.udo)
                    {
                        // Stores the ware code that OnClickExchangeItemButton later sends in the
                        // buy request.
                        item.udo.Param.id = ware.shop_ware_code;
                        item.udo.Target = this.ScrollPanel.transform;
                    }
                    // The row is added only when the prefab loaded, so row i matches ware i only
                    // while every instantiation succeeds.
                    this.mItems.Add(item);
                    rowIndex++;
                }
            }
        }

        protected void OnClickCloseButton()
        {
            base.Hide();
        }

        protected void OnClickExchangeItemButton(UIImageButton caller)
        {
            // The cast gives null for a button whose Param was not set to a drag object, and then
            // no request is sent.
            UIMyDragObject param = caller.Param as UIMyDragObject;
            if (null != param)
            {
                ShopManager.GetInstance().SendBuyWare(param.Param.id, 1);
            }
        }

        /// <summary>
        /// The count passed in is not used; ResetVar reads the current total back from
        /// GodhoodManager.
        /// </summary>
        protected void OnUpdateChip(uint chip_count)
        {
            this.ResetVar();
        }

        /// <summary>
        /// Refreshes the chip total and then every row, so price colours and button states follow
        /// the new total.
        /// </summary>
        protected override void ResetVar()
        {
            GodhoodBaseInfo godhoodBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
            uint godhood_chip_count = godhoodBaseInfo.godhood_chip_count;
            if (null != this.LabelChip)
            {
                this.LabelChip.text = string.Format("碎片数量: {0}", godhood_chip_count);
            }
            this.UpdateItems();
        }

        protected override void UnInitEvent()
        {
            if (null != this.ButtonClose)
            {
                this.ButtonClose.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Remove(this.ButtonClose.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCloseButton));
            }
            // Removes the same handlers InitEvent added, so a closed window stops receiving
            // GodhoodManager notifications.
            GodhoodManager.GetInstance().OnNotifyCharGodhoodBaseInfoCallback -= new GodhoodManager.deleOnNotifyCharGodhoodBaseInfo(this.UpdateItems);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodChipCallback -= new GodhoodManager.deleOnNotifyUpdateGodhoodChip(this.OnUpdateChip);
        }

        protected override void UnInitUI()
        {
        }

        protected void UpdateItems()
        {
            int index = 0;
            foreach (ShopWare ware in this.mShopItems)
            {
                // Wares that have no row at their index are skipped, but index still advances so
                // later wares stay matched to their own rows.
                if ((index < this.mItems.Count) && (this.mItems[index] != null))
                {
                    GodhoodExchangeItem item = this.mItems[index];
                    string text = "";
                    GodhoodTypeInfo godhoodTypeInfo = GodhoodManager.GetInstance().GetGodhoodTypeInfo(ware.ware_type_idx);
                    // Looks up the entry at the next multiple of ten, e.g. ware type 23 gives 20 +
                    // 10 = 30, and type 30 gives 40; the description shows its first attribute.
                    GodhoodTypeInfo fullLevelInfo = GodhoodManager.GetInstance().GetGodhoodTypeInfo(((ware.ware_type_idx / 10u) * 10u) + 10u);
                    if (godhoodTypeInfo != null)
                    {
                        text = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(godhoodTypeInfo.quality), godhoodTypeInfo.name);
                        if (null != item.LabelName)
                        {
                            item.LabelName.text = text;
                        }
                    }
                    if ((fullLevelInfo != null) && (null != item.LabelDes))
                    {
                        // The aura name comes from the current type and the value and unit from
                        // the level-10 entry; if godhoodTypeInfo is null while fullLevelInfo is not,
                        // this line throws.
                        item.LabelDes.text = string.Format("满级增加{1}{0}{2}", ItemManager.GetAuraName(godhoodTypeInfo.static_attribute[0].mod_idx), fullLevelInfo.static_attribute[0].value, ItemManager.GetAuraTypeName(fullLevelInfo.static_attribute[0].value_type));
                    }
                    GodhoodBaseInfo godhoodBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
                    string priceColor = "[ffffff]";
                    if (null != item.ButtonExchange)
                    {
                        // The button is enabled first on every pass, so a row disabled earlier
                        // becomes usable again once the player has enough chips.
                        item.ButtonExchange.isEnabled = true;
                        item.ButtonExchange.enabled = true;
                    }
                    // Example: a price of 50 against 30 chips turns the price red and disables the
                    // button; a price equal to the chip count stays white and usable.
                    if (ware.price > godhoodBaseInfo.godhood_chip_count)
                    {
                        priceColor = "[ff0000]";
                        if (null != item.ButtonExchange)
                        {
                            item.ButtonExchange.isEnabled = false;
                            item.ButtonExchange.enabled = false;
                        }
                    }
                    text = string.Format("×{0}{1}[-]", priceColor, ware.price);
                    if (null != item.LabelChip)
                    {
                        item.LabelChip.text = text;
                    }
                }
                index++;
            }
        }

        static UIGodhoodExchangeWindow()
        {
            ItemPrefabName = "UI/UIGodhoodExchangeItem";
        }

        public class GodhoodExchangeItem
        {
            public UIImageButton ButtonExchange;
            public UILabel LabelChip;
            public UILabel LabelDes;
            public UILabel LabelName;
            public UIMyDragObject udo;
        }
    }
}
