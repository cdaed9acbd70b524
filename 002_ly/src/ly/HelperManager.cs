/*
 * A lazily created singleton that reads the helper and helper-item tables from DBManager and turns
 * a chosen helper item into a UI action. Lookups pass straight through to the two DB objects, and
 * GetAllHelperItemByTarget filters items by their target field. OnInvokeItem checks the local
 * actor's level, then uses reflection to find a public method of this class named by the item's
 * function field and calls it. Each such On method forwards to a button handler on the main map
 * window that the same call caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Net;
using System.Reflection;
using ly.ui;
namespace ly
{
    public class HelperManager
    {
        private HelperManager()
        {
            // Both tables are fetched once here and kept for the singleton's lifetime.
            mDBHelper = DBManager.GetInstance().GetDB<DBHelper>();
            mDBHelperItem = DBManager.GetInstance().GetDB<DBHelperItem>();
        }

        public static HelperManager GetInstance()
        {
            if (instance == null)
            {
                instance = new HelperManager();
            }
            return instance;
        }

        public HelperInfo GetHelperInfo(uint id)
        {
            return mDBHelper.GetHelperInfo(id);
        }
        public HelperItemInfo GetHelperItemInfo(uint id)
        {
            return mDBHelperItem.GetHelperItemInfo(id);
        }

        public Dictionary<uint, HelperInfo> GetAllHelper()
        {
            return mDBHelper.GetAllHelper();
        }
        public Dictionary<uint, HelperItemInfo> GetAllHelperItem()
        {
            return mDBHelperItem.GetAllHelperItem();
        }

        public List<HelperItemInfo> GetAllHelperItemByTarget(uint id)
        {
            // Builds a new list on each call by scanning every item. An unmatched id yields an
            // empty list, and the order follows the dictionary's enumeration.
            List<HelperItemInfo> list = new List<HelperItemInfo>();
            Dictionary<uint, HelperItemInfo> all = GetAllHelperItem();
            foreach (var item in all.Values)
            {
                if (item.target == id)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public void OnInvokeItem(HelperItemInfo item)
        {
            // The main map window is looked up before the null check, so the reflected handlers
            // below find main already set.
            main = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (item == null)
            {
                return;
            }

            // Example: an item named X with need_level 20 and an actor at level 15 shows X, then
            // 20, then the level-open text, and nothing is invoked.
            if (item.need_level > DBActor.LocalActorInfo.level)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(string.Format("{0}{1}级开放", item.name, item.need_level));
                return;
            }

            // An empty function name marks an item that has no action.
            if ("" == item.function)
            {
                return;
            }

            System.Type type = this.GetType();
            // GetMethod by name alone finds only public methods. The target must take no
            // parameters, since Invoke passes null arguments. A name shared by overloads makes the
            // lookup throw AmbiguousMatchException.
            MethodInfo fun = type.GetMethod(item.function);
            if (fun == null)
            {
                Debug.LogError(string.Format("HelperItem function [{0}] don't exist", item.function));
            }
            else
            {
                fun.Invoke(this, null);
            }
        }


        /// <summary>
        /// These handlers are reached through OnInvokeItem, which sets main first. Called directly
        /// before any OnInvokeItem, main is still null.
        /// </summary>
        public void OnOpenStrengthenWindow()
        {
            main.OnClickStrengthenButton();
        }
        public void OnOpenSkillWindow()
        {
            main.OnClickSkillBtn();
        }
        public void OnOpenGodhoodWindow()
        {
            main.OnClickGodBtn();
        }
        public void OnOpenPetWindow()
        {
            main.OnClickPetBtn();
        }
        public void OnOpenPolisWindow()
        {
            main.OnClickPolisBtn();
        }
        public void OnOpenTaskWindow()
        {
            main.OnClickTaskBtn();
        }
        public void OnGoToInstance()
        {
            main.GotoInstPortal();
        }
        public void OnOpenActivityWindow()
        {
            main.OnClickActivityBtn();
        }
        public void OnOpenVipWindow()
        {
            main.OnClickVipBtn();
        }
        public void OnOpenArenaWindow()
        {
            main.OnOpenArenaWindow();
        }
        public void OnOpenMoneyTreeWindow()
        {
            main.OnOpenMoneyTreeWindow();
        }
        public void OnOpenTarotWindow()
        {
            main.OnOpenTarotWindow();
        }
        public void OnOpenRewardWindow()
        {
            main.OnClickRewardButton();
        }
        public void OnOpenShareWindow()
        {
            main.OnOpenShareWindow();
        }
        public void OnOpenCompetitiveWindow()
        {
            main.OnClickCompetitiveBtn();
        }
        public void OnOpenDiamondWindow()
        {
            main.OnClickDiamondBtn();
        }
        public void OnOpenBagWindow()
        {
            main.OnClickBagButton();
        }
        public void OnOpenBuyVPWindow()
        {
            main.OnClickBuyVpBtn();
        }
        public void OnOpenUITeamWindow()
        {
            main.OnClickTeamBtn();
        }
        public void OnOpenRaffleWindow()
        {
            main.OnClickRaffleBtn();
        }
        /// <summary>
        /// 单例
        /// </summary>
        private static HelperManager instance;
        private DBHelper mDBHelper;
        private DBHelperItem mDBHelperItem;

        /// <summary>
        /// Reassigned on every OnInvokeItem call from the UIManager window lookup.
        /// </summary>
        private UIMainmapWindow main;
    }
}
