/*
 * Builds a two-pane help window: a list of topic buttons, one per helper entry from HelperManager,
 * and a list of item rows for the selected topic. InitUI clones the title template once per topic,
 * creates as many item rows as the largest topic needs, then selects the first topic. UpdateItems
 * fills rows for one topic and hides the rest. Clicking an item's button passes its HelperItemInfo
 * to HelperManager.OnInvokeItem and closes the window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ly;

namespace ly.ui
{
	public class UIHelperWindow : UIBaseWindow
	{
		/// <summary>
		/// References into one cloned topic button.
		/// </summary>
		public class TitleElem
		{
			public Transform Root;
			public UIImageButton Button;
			public UILabel Label;
			public UICheckbox Check;
		}

		/// <summary>
		/// References into one cloned item row.
		/// </summary>
		public class ItemElem
		{
			public Transform Root;
			public UILabel LabelName;
			public UILabel LabelDes;
			public UIImageButton ButtonGo;
			public UITexture Tex;
		}

		public UIHelperWindow()
		{
			mTitleItems = new Dictionary<uint, TitleElem>();
			mItems = new List<ItemElem>();
			mPrefabName = "UIHelperWindow";
		}
		
		public UIImageButton ButtonClose;
		public UITable TableTitle;
		public UITable TableItem;
		public Transform TitleRoot;
		public Transform ItemRoot;
		public GameObject TitleGameObject;
		public GameObject ItemGameObject;
		public UIMyScrollPanel ScrollPanel;

		/// <summary>
		/// Topic buttons keyed by helper id. Add throws on a duplicate id.
		/// </summary>
		private Dictionary<uint, TitleElem> mTitleItems;
		/// <summary>
		/// Row pool sized once to the largest topic and reused for every topic.
		/// </summary>
		private List<ItemElem> mItems;
		private UIMainmapWindow main;

		protected override void InitUI()
		{
			base.InitUI();

			mFadeInFlag = EFade.F_AlphaScrollUp;
			mFadeOutFlag = EFade.F_AlphaScrollDown;

			Transform tf0;
			tf0 = mUIObject.transform.Find("Panel/ButtonClose");
			ButtonClose = tf0.GetComponent<UIImageButton>();

			tf0 = mUIObject.transform.Find("Panel/PanelTitleTable/Table");
			TableTitle = tf0.GetComponent<UITable>();
			TitleRoot = tf0;

			tf0 = mUIObject.transform.Find("Panel/PanelItemTable/Table");
			TableItem = tf0.GetComponent<UITable>();
			ScrollPanel = tf0.GetComponent<UIMyScrollPanel>();
			ItemRoot = tf0;

			tf0 = mUIObject.transform.Find("Panel/PanelTitleTable/Table/Button");
			TitleGameObject = tf0.gameObject;

			tf0 = mUIObject.transform.Find("Panel/PanelItemTable/Table/Item");
			ItemGameObject = tf0.gameObject;

			// 创建列表
			int maxItemCount = 0;
			int i = 0;
			TitleElem firstItem = null;
			Dictionary<uint, HelperInfo> temp = HelperManager.GetInstance().GetAllHelper();
			foreach (HelperInfo helperInfo in temp.Values)
			{
				// Tracks the largest item count over all topics. For example, topics with 2, 5 and
				// 3 items give 5 rows.
				maxItemCount = Mathf.Max(maxItemCount, HelperManager.GetInstance().GetAllHelperItemByTarget(helperInfo.id).Count);
				GameObject obj = GameObject.Instantiate(TitleGameObject) as GameObject;
				TitleElem elem = new TitleElem();
				obj.name = "Item" + i;
				elem.Root = obj.transform;
				elem.Root.parent = TitleRoot;
				// Removes the UIPanel component copied from the template from each clone.
				GameObject.Destroy(obj.GetComponent<UIPanel>());				
				elem.Root.localScale = Vector3.one;
				elem.Root.localPosition = TitleGameObject.transform.localPosition;
				
				elem.Button = obj.GetComponentInChildren<UIImageButton>();
				elem.Label = obj.GetComponentInChildren<UILabel>();
				elem.Check = obj.GetComponentInChildren<UICheckbox>();

				elem.Label.text = helperInfo.name;
				// The helper id is stored on the button and cast back to uint in
				// OnClickTitleButton.
				elem.Button.Param = helperInfo.id;
				elem.Button.mOnClickBtnEx += OnClickTitleButton;

				mTitleItems.Add(helperInfo.id, elem);

				++i;

				// The first topic in dictionary enumeration order is checked and later displayed.
				if (firstItem == null)
				{
					firstItem = elem;
					firstItem.Check.SetChecked = true;
				}
			}

			// The template is hidden only after cloning, so the clones stay active while the
			// template stays out of the table.
			TitleGameObject.SetActive(false);
			TableTitle.repositionNow = true;
			TableTitle.Reposition();

			main = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

			InitItems(maxItemCount);
			// With no helpers there is no first topic, and the item list stays empty.
			if (firstItem != null)
			{
				OnClickTitleButton(firstItem.Button);
			}
		}

		protected override void UnInitUI()
		{
		}

		protected override void InitEvent()
		{
			ButtonClose.mOnClickBtn += OnClickCloseButton;
		}
		
		protected override void UnInitEvent()
		{
			ButtonClose.mOnClickBtn -= OnClickCloseButton;
		}

		protected override void ResetVar()
		{
		}

		protected void InitItems(int maxCount)
		{
			for (int i = 0; i < maxCount; ++i)
			{
				GameObject obj = GameObject.Instantiate(ItemGameObject) as GameObject;
				Transform tmpTransform = null;
				ItemElem elem = new ItemElem();
				obj.name = "Item" + i;
				elem.Root = obj.transform;
				elem.Root.parent = ItemRoot;
				GameObject.Destroy(obj.GetComponent<UIPanel>());
				elem.Root.localScale = Vector3.one;
				elem.Root.localPosition = ItemGameObject.transform.localPosition;

				tmpTransform = obj.transform.Find("LabelName");
				elem.LabelName = tmpTransform.GetComponent<UILabel>();
				tmpTransform = obj.transform.Find("LabelDes");
				elem.LabelDes = tmpTransform.GetComponent<UILabel>();
				tmpTransform = obj.transform.Find("ButtonGo");
				elem.ButtonGo = tmpTransform.GetComponent<UIImageButton>();
				elem.ButtonGo.mOnClickBtnEx += OnClickItemButton;
				tmpTransform = obj.transform.Find("BagItem/Texture");
				elem.Tex = tmpTransform.GetComponent<UITexture>();
				mItems.Add(elem);
			}

			ItemGameObject.SetActive(false);
			TableItem.repositionNow = true;
			TableItem.Reposition();
		}

		protected void UpdateItems(uint id)
		{
			List<HelperItemInfo> list = HelperManager.GetInstance().GetAllHelperItemByTarget(id);
			int i = 0;
			// Indexing mItems is in range because InitItems created rows for the largest topic.
			for (; i < list.Count; i++)
			{
				HelperItemInfo info = list[i];
				mItems[i].Root.gameObject.SetActive(true);
				mItems[i].LabelName.text = info.name;
				mItems[i].LabelDes.text = info.description;
				// The whole info object rides on the button and is read back in OnClickItemButton.
				mItems[i].ButtonGo.Param = info;
				ItemManager.GetInstance().GetItemIcon(mItems[i].Tex, info.icon);
			}

			// Leftover rows from a larger topic are hidden rather than destroyed.
			for (; i < mItems.Count; i++)
			{
				mItems[i].Root.gameObject.SetActive(false);
			}

			TableItem.repositionNow = true;
			TableItem.Reposition();
			ScrollPanel.PreviousPage();
		}

		protected void OnClickCloseButton()
		{
			Hide();
		}

		protected void OnClickTitleButton(UIImageButton caller)
		{
			uint id = (uint)caller.Param;
			UpdateItems(id);
		}

		protected void OnClickItemButton(UIImageButton caller)
		{
			HelperItemInfo info = (HelperItemInfo)caller.Param;
			HelperManager.GetInstance().OnInvokeItem(info);
			Hide();
		}
	}
}
