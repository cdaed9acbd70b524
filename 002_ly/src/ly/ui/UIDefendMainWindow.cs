/*
 * Adapts the main map window for defend mode. After the base setup it removes the activity,
 * helper, city and team buttons, hides the two task buttons and shows an exit button. The event
 * hooks wire the exit button and subscribe to monster invasion time updates, which turn on the
 * invasion display. Teardown reverses both and turns that display off.
 */
using UnityEngine;

namespace ly.ui
{
    public class UIDefendMainWindow:UIMainmapWindow
    {
        UIButton mExitBtn;

        override protected void InitUI()
        {
            base.InitUI();

            GameObject obj = FindChild("ActivityBtn");
            // The grid is fetched from the button's parent before the button is removed, so
            // Reposition can then lay out the remaining buttons without the gap.
            MenuGrid menuGrid = obj.transform.parent.GetComponent<MenuGrid>();
            Main.DestroyObjImmediate(obj);
            menuGrid.Reposition();

            obj = FindChild("HelperBtn");
            Main.DestroyObjImmediate(obj);

            obj = FindChild("TaskBtn");
            // The task buttons are only deactivated, not removed like the others.
            obj.SetActive(false);

            obj = FindChild("TaskChaseBtn");
            obj.SetActive(false);

            obj = FindChild("CityBtn");
            menuGrid = obj.transform.parent.GetComponent<MenuGrid>();
            Main.DestroyObjImmediate(obj);
            menuGrid.Reposition();

            obj = FindChild("TeamBtn");
            menuGrid = obj.transform.parent.GetComponent<MenuGrid>();
            Main.DestroyObjImmediate(obj);
            menuGrid.Reposition();

            GameObject exitBtnObj = FindChild("ExitBtn");
            exitBtnObj.SetActive(true);
            mExitBtn = exitBtnObj.GetComponent<UIButton>();
            
        }

        override protected void UnInitUI()
        {
            base.UnInitUI();

            UIManager.GetInstance().ShowMonsterInvasion(false, 0);
        }

        override protected void InitEvent()
        {
            base.InitEvent();

            // This relies on mExitBtn being set in InitUI, so InitUI must run before InitEvent.
            mExitBtn.mOnClickBtn = OnClickExitBtn;

            MonsterInvasionManager.GetInstance().NotifyMonsterInvasionTimesCallback += OnMonsterInvationTimesCallback;
        }

        override protected void UnInitEvent()
        {
            base.UnInitEvent();

            // Unsubscribing here keeps the manager from calling back into a window that has been
            // torn down.
            MonsterInvasionManager.GetInstance().NotifyMonsterInvasionTimesCallback -= OnMonsterInvationTimesCallback;

            mExitBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void HideUI()
        {
            base.HideUI();
        }

        void OnClickExitBtn()
        {
            DBMap dbMap = DBManager.GetInstance().GetDB<DBMap>();
            DBMap.City city = dbMap.GetCity(Game.GetInstance().CurSceneTypeID);
            // If the current scene has no city entry or the city has no portal, the click does
            // nothing.
            if (city != null)
            {
                DBMap.PortalData portalData = city.GetFirstMapPortal();
                if (portalData != null)
                {
                    Game.GetInstance().SwitchMap(portalData.city_type_idx, portalData);
                }
            }
        }

        protected void OnMonsterInvationTimesCallback(uint time)
        {
            // The time from the manager is passed on unchanged, and the display is switched on.
            UIManager.GetInstance().ShowMonsterInvasion(true, time);
        }

    }
}
