/*
 * Shows a queue of pop-up notices, one at a time. Each notice is a newly opened skill (Type 1), a
 * newly obtained item (Type 3) or a level gift pack (Type 4). AddNotice either shows a notice at
 * once or queues it, and Update fills the icon and label for the current notice. ResetVar restarts
 * a countdown that starts a fade-out in OnTick. Clicking the item, clicking the close button, or
 * the fade ending all call Hide and then ShowNext, which takes the oldest queued notice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;
using zenvodor.app.item;

namespace ly.ui
{
	public class UIItemShowWindow : UIBaseWindow
	{
        public UIMyDragObject udo;
        public UITexture Tex;
        public UILabel Label;
        public TweenAlpha Alpha;
        public UIImageButton ButtonClose;

        public UIPanel Panel;

        private Timer mTimer;
        /// <summary>
        /// Passed to Timer as both of its numeric arguments.
        /// </summary>
        private int CDTime = 5000;

        /// <summary>
        /// First-in first-out queue of waiting notices; the LevelNoticeParam field holds the one on
        /// screen.
        /// </summary>
        private List<LevelNoticeParam> mNotices = new List<LevelNoticeParam>();
        private LevelNoticeParam LevelNoticeParam;

        /// <summary>
        /// True from the moment Update shows a notice until ShowNext runs. While it is true,
        /// AddNotice queues instead of replacing.
        /// </summary>
        private bool mbIsShowing = false;

        public UIItemShowWindow()
            : base()
        {
            mPrefabName = "UIItemShowWindow";
        }


        public void AddNotice(LevelNoticeParam param)
        {
            if (!mbIsShowing)
            {
                LevelNoticeParam = param;
                Update();
            }
            else
            {
                mNotices.Add(param);
            }
        }
		 
        protected void ShowNext()
        {
            // The current notice is cleared first. With an empty queue it stays null and nothing
            // new is shown, so the window remains hidden until the next AddNotice.
            mbIsShowing = false;
            LevelNoticeParam = null;
            if (mNotices.Count > 0)
            {
                LevelNoticeParam = mNotices[0];

                mNotices.RemoveAt(0);
                Update();
            }
        }
		
		protected override void InitUI()
		{
			Transform trans = mUIObject.transform.Find("Panel/UIBagItem");
			
			Tex = trans.GetComponentInChildren<UITexture>();

            trans = mUIObject.transform.Find("Panel/LabelDes");

            Label = trans.GetComponentInChildren<UILabel>();

            trans = mUIObject.transform.Find("Panel");

            Panel = trans.GetComponent<UIPanel>();

            Alpha = trans.GetComponent<TweenAlpha>();

            udo = trans.GetComponent<UIMyDragObject>();
			
            trans = mUIObject.transform.Find("Panel/ButtonClose");
            ButtonClose = trans.GetComponent<UIImageButton>();
		}
        protected override void UnInitUI()
        {
            // Pending notices are dropped along with the showing flag.
            mbIsShowing = false;
            mNotices.Clear();
        }

        protected override void InitEvent()
        {
            udo.OnClickCallBack += OnClickItem;
            ButtonClose.mOnClickBtn += OnClickCloseButton;
        }
        protected override void UnInitEvent()
        {
            udo.OnClickCallBack -= OnClickItem;
            ButtonClose.mOnClickBtn -= OnClickCloseButton;
			
            // Destroying the timer with the events stops OnTick from starting a fade on a window
            // that is being torn down.
            if (mTimer != null)
            {
                mTimer.Destroy();
                mTimer = null;
            }

        }
        protected override void ResetVar()
        {
            // Opacity is restored and the countdown restarted, so each reset gives a full CDTime
            // before the fade begins.
            Alpha.enabled = false;
            Panel.alpha = 1.0f;
            ResetTimer();
        }
        public override void Hide()
        {
            base.Hide();
        }

        protected void OnClickItem(UIMyDragObject caller)
        {
            UIMainmapWindow ui = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            // The click action depends on Type: 1 opens skills, 3 sends an equip request, and 4
            // opens the bag.
            if (1 == LevelNoticeParam.Type)
            {
                ui.OnClickSkillBtn();
            }
            else if (3 == LevelNoticeParam.Type)
            {
                ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(LevelNoticeParam.param);

                zenvodor.app.item.ItemStorageType dest_container = zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT;

                // Items whose main_type is 2 go to pet equipment; every other item goes to
                // character equipment.
                if (info != null && 2 == info.main_type)
                {
                    dest_container = zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT;
                }

                if (info != null)
                    ItemManager.SendReqItemEquip((ushort)LevelNoticeParam.ID, dest_container, info.equip_slot);
            
            }else if(4 == LevelNoticeParam.Type)
            {
                UIMainmapWindow ui2 = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                ui2.OnClickBagButton();
            }

            // Every click closes this notice and moves to the next, whether or not an action ran.
            Hide();
            ShowNext();
        }

        protected void Update()
        {
            if (LevelNoticeParam == null)
            {
                return;
            }

            // The flag is set before the type checks, so a notice counts as showing even if its
            // lookups fail.
            mbIsShowing = true;

            Show();

            if (1 == LevelNoticeParam.Type)
            {
                LevelNoticeInfo mInfo = LevelNoticeManager.GetInstance().GetLevelNoticeInfo(LevelNoticeParam.ID);
                if (mInfo == null)
                {
                    // With no LevelNoticeInfo for the ID, the window is already shown and keeps
                    // the icon and label from before.
                    return;
                }
                DBSkillSev.SkillInfoSev info = SkillManager.GetInstance().GetSkillInfiByID(LevelNoticeParam.param);
                if (info != null)
                {
                    ItemManager.GetInstance().GetItemIcon(Tex, SkillManager.GetInstance().GetSkillIcon(LevelNoticeParam.param));
                    // [fa8c00] and [-] are NGUI colour markup around the skill name.
                    string str = System.String.Format("开启新技能:\n[[fa8c00]{0}[-]]\n\n点击查看", info.mstrName);
                    Label.text = str;
                }
            }else if(3 == LevelNoticeParam.Type)
            {
                ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(LevelNoticeParam.param);
				if(info != null) {
                	ItemManager.GetInstance().GetItemIcon(Tex, info.icon);
                	// The item name is prefixed with its quality colour and closed with [-].
                	string str = System.String.Format("获得新物品:\n[{0}{1}[-]]\n\n点击装备", ItemManager.GetInstance().GetItemNameColorByQuality(info.quality), info.name);
                	Label.text = str;
				}
            }else if(4 == LevelNoticeParam.Type)
            {
                ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(LevelNoticeParam.param);
                if (info != null)
                {
                    ItemManager.GetInstance().GetItemIcon(Tex, info.icon);
                    string str = System.String.Format("开启等级礼包:\n[{0}{1}[-]]\n\n打开背包", ItemManager.GetInstance().GetItemNameColorByQuality(info.quality), info.name);
                    Label.text = str;
                }
            }
        }

        protected void ResetTimer()
        {
            if (mTimer != null)
            {
                // The old countdown is stopped before a new one replaces it.
                mTimer.Destroy();
            }
            mTimer = new Timer(CDTime, false, (float)CDTime, OnTick);
        }
        protected void OnTick(float remainTime)
        {
            // Each fade runs 2 seconds from full opacity to zero, then OnFinish moves to the next
            // notice.
            Alpha.Reset();
            Alpha.from = 1.0f;
            Alpha.to = 0.0f;
            Alpha.duration = 2.0f;
            Alpha.onFinished = OnFinish;
            Alpha.enabled = true;
        }

        protected void OnFinish(UITweener caller)
        {
            Hide();
            ShowNext();
        }

        protected void OnClickCloseButton()
        {
            Hide();
            ShowNext();
        }		
	}
}
