/*
 * Builds the guild activity list window and dispatches each activity row's button to a handler
 * method of the same class. InitUI finds the close button and the item table, then InitItems
 * clones a hidden template row once per activity that GuildManager reports. Each clone's button
 * carries the activity's function name as its Param. OnClickItemButton looks that name up by
 * reflection and calls it, so the names in the activity data must match public parameterless
 * methods here, such as OnDonate or OnGuildWar. Closing the window hides it and hands control back
 * to the main map window's guild handler.
 */
using ly;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ly.ui
{
    public class UIGuildActivityWindow : UIBaseWindow
    {
        //========================================================
        public class ItemElem
        {
            public Transform Root;
            public UITexture Tex;
            public UIImageButton Button;
            public UILabel LabelDes;
            public UILabel LabelName;
        }

        public UIImageButton ButtonClose;

        public UITable TableItem;
        public GameObject ItemGameObject;
        public Transform ItemRoot;

        /// <summary>
        /// One entry per cloned activity row, appended in the order the rows are created in
        /// InitItems.
        /// </summary>
        private List<ItemElem> mItems;

        //========================================================

        public UIGuildActivityWindow()
            : base()
        {
            mItems = new List<ItemElem>();
            mPrefabName = "UIGuildActivityWindow";
        }


        protected override void InitUI()
        {
            base.InitUI();

            // The window scrolls up with alpha on show and scrolls down on hide.
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            ButtonClose = mUIObject.transform.Find("Panel/ButtonClose").GetComponent<UIImageButton>();

            TableItem = mUIObject.transform.Find("Panel/PanelItemTable/Table").GetComponent<UITable>();
            ItemRoot = TableItem.transform;

            // The template row sits under the table itself; InitItems clones it and then
            // deactivates it.
            ItemGameObject = TableItem.transform.Find("Item").gameObject;

            InitItems();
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
            base.ResetVar();
        }

        /// <summary>
        /// Hides this window first, then, if the main map window exists, calls its guild button
        /// handler so the user returns to the guild view instead of closing everything.
        /// </summary>
        protected void OnClickCloseButton()
        {
            this.Hide();

            UIMainmapWindow mm = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (null != mm)
            {
                mm.OnClickGuildBtn();
            }
        }

        /// <summary>
        /// Creates one table row per activity in the order the dictionary's Values enumerate, which
        /// a Dictionary does not guarantee. Rows are named Item0, Item1 and so on by a running
        /// counter. With no activities, no clones are made, but the template is still hidden and
        /// the table repositioned.
        /// </summary>
        protected void InitItems()
        {
            Dictionary<uint, GuildManager.GuildActivityInfo> activities = GuildManager.GetInstance().GetGuildActivity();
            int count = 0;
            foreach (GuildManager.GuildActivityInfo info in activities.Values)
            {
                // Instantiate copies the template's active state, so the clones are active because
                // the template is only deactivated after the loop.
                GameObject tmp = GameObject.Instantiate(ItemGameObject) as GameObject;
                Transform tChilds = null;
                ItemElem itemElem = new ItemElem();

                // 设置Root信息
                tmp.name = "Item" + count;
                itemElem.Root = tmp.transform;
                itemElem.Root.parent = ItemRoot;
                // Removes the UIPanel copied from the template, so the clone has no panel of its
                // own; Destroy takes effect at the end of the frame.
                GameObject.Destroy(tmp.GetComponent<UIPanel>());
                itemElem.Root.localScale = Vector3.one;
                // Each clone starts at the template's position; the Reposition call after the loop
                // lays the rows out.
                itemElem.Root.localPosition = ItemGameObject.transform.localPosition;

                // 获取其下的Label和Button
                tChilds = tmp.transform.Find("LabelName");
                itemElem.LabelName = tChilds.GetComponent<UILabel>();
                tChilds = tmp.transform.Find("LabelDes");
                itemElem.LabelDes = tChilds.GetComponent<UILabel>();
                tChilds = tmp.transform.Find("ButtonGo");
                itemElem.Button = tChilds.GetComponent<UIImageButton>();
                // The extended click event passes the button itself, so one handler can read each
                // row's own Param.
                itemElem.Button.mOnClickBtnEx += this.OnClickItemButton;

                tChilds = tmp.transform.Find("BagItem/Texture");
                itemElem.Tex = tChilds.GetComponent<UITexture>();

                mItems.Add(itemElem);

                itemElem.LabelName.text = info.name;
                // The description label shows the activity time on its first line and the
                // description below it.
                itemElem.LabelDes.text = string.Format("参与时间: {0}\n{1}", info.time, info.description);
                // The function name stored here is what OnClickItemButton resolves by reflection.
                itemElem.Button.Param = info.function;

                ItemManager.GetInstance().GetItemIcon(itemElem.Tex, info.icon);

                ++count;
            }

            // Hidden only after every clone is made, so the clones remain visible while the
            // template itself does not show.
            ItemGameObject.SetActive(false);

            TableItem.repositionNow = true;
            TableItem.Reposition();
        }

        /// <summary>
        /// Resolves the clicked row's Param to a method on this window and invokes it with no
        /// arguments. An empty name does nothing. A name that does not match a public method logs
        /// an error and returns. A matched method that takes parameters would make Invoke throw.
        /// </summary>
        public void OnClickItemButton(UIImageButton caller)
        {
            string func = (string)caller.Param;
            if ("" == func)
            {
                return;
            }

            Type type = this.GetType();
            System.Reflection.MethodInfo fn = type.GetMethod(func);
            if (null == fn)
            {
                Debug.LogError(string.Format("UIGuildActivityWindow function [{0}] don't exist", func));
                return;
            }
            fn.Invoke(this, null);
        }

        /// <summary>
        /// Reuses an existing donate window if UIManager has one. Otherwise it creates one and,
        /// when the main map window exists, registers it as that window's child before showing it.
        /// </summary>
        public void OnDonate()
        {
            UIGuildDonateWindow gdw = (UIGuildDonateWindow)UIManager.GetInstance().GetWindow("UIGuildDonateWindow");
            UIMainmapWindow mm = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (null == gdw)
            {
                gdw = (UIGuildDonateWindow)UIManager.GetInstance().CreateWindow("UIGuildDonateWindow");
                if (null != mm)
                {
                    mm.AddChildWindow(gdw);
                }
            }
            if (null != gdw)
            {
                gdw.Show();
            }
        }

        /// <summary>
        /// Blocks entry when the local actor's level is below the guild war's needLevel, showing
        /// the activity name and required level. Otherwise it enters the activity's scene using the
        /// type and UI taken from ActivityInfo.
        /// </summary>
        public void OnGuildWar()
        {
            ActivityManager.GetInstance().GetActivityState((int)zenvodor.app.activity.ActivityType.GUILD_WAR_ACTIVITY);
            ActivityInfo actInfo = ActivityManager.GetInstance().GetActivityInfo((int)zenvodor.app.activity.ActivityType.GUILD_WAR_ACTIVITY);

            string str = "";

            if (actInfo.needLevel > DBActor.LocalActorInfo.level)
            {
                str = string.Format("{0}活动{1}级开放", actInfo.name, actInfo.needLevel);
                UINotifyMessageManager.GetInstance().ShowMessage(str);
                return;
            }

            //显示活动
            Game.GetInstance().EnterFakeSceneForActivity((zenvodor.app.activity.ActivityType)actInfo.type, actInfo.UI);
        }

    }
}
