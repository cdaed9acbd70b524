/*
 * A window showing up to four helper items for target 1 that the local actor's level allows. A
 * close button and item clicks both hide it. InitUI binds the BagItem0 to BagItem3 slots and their
 * click callback. Each ResetVar filters the items by level, shuffles them when there are at least
 * four, fills the slots in order, and hides slots that get no item. Clicking an item hands the
 * HelperItemInfo stored in that slot to HelperManager.OnInvokeItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ly.ui
{
    public class UIGrowUpWindow : UIBaseWindow
    {
        public UIImageButton ButtonClose;

		public Transform ItemRoot;
        public UIGrid Grid;
        private UITexture mMainTex;

        // 背包
        private static int Num = 4;
        /// <summary>
        /// Sized from Num, so the array, the setup loop and the fill loop all share one slot count.
        /// </summary>
        private ItemManager.ItemElem[] mItems = new ItemManager.ItemElem[Num];

        public UIGrowUpWindow()
		{
			// Prefab name used by the base window.
			mPrefabName = "UIGrowUpWindow";
		}
		
		override protected void InitUI()
		{
			base.InitUI();
            ButtonClose = FindChild("ButtonClose").GetComponent<UIImageButton>();
            ItemRoot = FindChild("ItemRoot").transform;
            Grid = ItemRoot.GetComponent<UIGrid>();

            for (int i = 0; i < Num; i++)
            {
                // Each slot needs Texture and Label children and a UIMyDragObject on itself, or a
                // lookup below returns null.
                Transform item = FindChild("BagItem" + i).transform;
                mItems[i] = new ItemManager.ItemElem();
                mItems[i].tex = item.Find("Texture").GetComponent<UITexture>();
                mItems[i].label = item.Find("Label").GetComponent<UILabel>();
                mItems[i].udo = item.GetComponent<UIMyDragObject>();
                // Plain assignment, so running InitUI again replaces the callback rather than
                // stacking it.
                mItems[i].udo.OnClickCallBack = OnClickItem;
            }

            mMainTex = mUIObject.transform.Find("ShareRoot/TexturePanel/Texture").GetComponent<UITexture>();
            // The large texture is loaded once, from a fixed icon name.
            ItemManager.GetInstance().GetItemIcon(mMainTex, "duihuarenwu6");
        }

		override protected void UnInitUI()
		{
			base.UnInitUI();
		}
		
		override protected void InitEvent()
		{
			base.InitEvent();

            ButtonClose.mOnClickBtn += OnClickCloseButton;
        }
		
		override protected void UnInitEvent()
		{
			base.UnInitEvent();

            // Mirrors InitEvent so that each subscription is removed.
            ButtonClose.mOnClickBtn -= OnClickCloseButton;
        }

        override protected void ResetVar()
        {
            base.ResetVar();
            // 筛选
            List<HelperItemInfo> all =  HelperManager.GetInstance().GetAllHelperItemByTarget(1u);

            List<HelperItemInfo> fillterList = new List<HelperItemInfo>();
            List<HelperItemInfo> resultList = new List<HelperItemInfo>();

            foreach (var item in all)
            {
                // An item is kept when its required level is at or below the local actor's level.
                if (item.need_level <= DBActor.LocalActorInfo.level)
                {
                    fillterList.Add(item);
                }
            }

            // Below four items, the filter order is kept as it is.
            if (fillterList.Count < Num)
            {
                resultList = fillterList;
            }
            else
            {
                int index = 0;
                System.Random ro = new System.Random();
                // Draws random indexes and skips ones already taken until every filtered item has
                // been added. The result is a full shuffle, and only its first four are shown; for
                // example, with 6 eligible items, 4 random ones appear.
                while (resultList.Count < fillterList.Count)
                {
                    index = ro.Next(0, fillterList.Count);
                    if (!resultList.Contains(fillterList[index]))
                    {
                        resultList.Add(fillterList[index]);
                    }
                }
            }

            //default Num  == 4
            for (int i = 0; i < Num; i++)
            {
                if (i < resultList.Count)
                {
                    mItems[i].udo.gameObject.SetActive(true);
                    ItemManager.GetInstance().GetItemIcon(mItems[i].tex, resultList[i].icon);
                    mItems[i].label.text = resultList[i].name;

                    // OnClickItem reads back the item stored here.
                    mItems[i].udo.CommonParam = resultList[i];
                }
                else
                {
                    // Slots past the result count are hidden. With 2 items, slots 2 and 3 are off.
                    mItems[i].udo.gameObject.SetActive(false);
                }
            }
            // Lays the grid out again after slots change their active state.
            Grid.Reposition();
        }

        protected void OnClickCloseButton()
        {
            Hide();
        }

        protected void OnClickItem(UIMyDragObject caller)
        {
            // The cast relies on CommonParam having been set from a HelperItemInfo in ResetVar.
            HelperItemInfo info = (HelperItemInfo)caller.CommonParam;

            HelperManager.GetInstance().OnInvokeItem(info);

            Hide();
        }
    }
}
