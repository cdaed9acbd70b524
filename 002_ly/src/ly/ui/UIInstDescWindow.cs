/*
 * Shows the details of one instance reached through a map hole and lets the player enter it, hook
 * it, buy more tries or buy power. SetHoleInfo stores the map, hole and portal IDs, ResetVar
 * resolves the hole to an instance ID through the map table, and ResetUI fills labels, stars, drop
 * slots and buttons from that instance's first hard entry. InitUI binds the child widgets that
 * InitEvent then wires to click handlers, so InitUI has to run first. Entering passes through
 * try-count and bag-space checks, where each notice dialog's OK callback continues the flow, and
 * ends in OnConfirmOk sending a ReqPveBesidesBattle request.
 */
using ly;
using Net;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zenvodor.app.item;
using static zenvodor.protocol.c2ss;
using UnityEngine;

namespace ly.ui
{
    public class UIInstDescWindow : UIBaseWindow
    {
        private UILabel mInstNameLabel;
        private UILabel mInstDescLabel;
        private UISprite mInstHardSprite;
        private UILabel mInstTargetLabel;
        private UILabel mRemainTimesLabel;
        private UILabel mPowerCostLabel;
        private UILabel mNeedLevelLabel;
        private UILabel mCurPowerValue;
        private UIButton mAddTimesBtn;
        /// <summary>
        /// Sprites Star0 to Star2 under the InstStar child; ResetUI lights the first N of them,
        /// where N is the star count earned for this hole.
        /// </summary>
        private UISprite[] mInstStar;
        /// <summary>
        /// Drop slots Item0 to Item2 under the DropItem child. ResetUI shows one slot per drop item
        /// and hides the rest, and stores the ItemTypeInfo in each slot's UIButton.Param for
        /// OnClickItemBtn to read.
        /// </summary>
        private Transform[] mDropItem;
        private UIImageButton mEnterInstBtn;
        private UIImageButton mHookInstBtn;
        private UIButton mBuyPowerBtn;
        private UIImageButton mCloseBtn;
        /// <summary>
        /// Map index from SetHoleInfo. OnConfirmOk treats -1 as "no map" and sends map_idx 0; the
        /// value is also cast to uint for the star, finish and map-table lookups.
        /// </summary>
        private int mMapId;
        /// <summary>
        /// Hole within the map: ResetVar matches it against InstHole.ID to find mInstId, and
        /// OnConfirmOk sends it as slot_idx.
        /// </summary>
        private uint mHoleId;
        private ushort mPortalId;
        /// <summary>
        /// Instance resolved by ResetVar, or 0 when no hole matches. ResetUI and every click
        /// handler look the instance up by this ID, so it is only valid after ResetVar has run.
        /// </summary>
        private uint mInstId;
        /// <summary>
        /// Static, so one callback is shared by every window of this type; OnClickCloseBtn invokes
        /// it once and then clears it.
        /// </summary>
        public static deleOnHideBuyVpWindow OnHideBuyVpWindowCallback;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UIInstDescWindow()
        {
            base.mPrefabName = "UIInstDescWindow";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitEvent()
        {
            // Every button read here is assigned in InitUI, so this order depends on InitUI having
            // already bound them.
            base.InitEvent();
            this.mEnterInstBtn.mOnClickBtn = new UIImageButton.OnClickBtn(this.OnClickEnterInstBtn);
            this.mHookInstBtn.mOnClickBtn = new UIImageButton.OnClickBtn(this.OnClickHookInstBtn);
            this.mCloseBtn.mOnClickBtn = new UIImageButton.OnClickBtn(this.OnClickCloseBtn);
            this.mBuyPowerBtn.mOnClickBtn = new UIButton.OnClickBtn(this.OnClickBuyPowerBtn);
            this.mAddTimesBtn.mOnClickBtn = new UIButton.OnClickBtn(this.OnClickAddTimesBtn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitUI()
        {
            base.InitUI();
            Transform transform1 = base.FindChild("InstStar").transform;
            this.mInstStar = new UISprite[3];
            // Binds children named Star0, Star1 and Star2; the array size and the loop bound must
            // match the three stars in the prefab.
            for (int i = 0; i < 3; i++)
            {
                object[] objArray1 = new object[] { i };
                string name = string.Format("Star{0}", objArray1);
                this.mInstStar[i] = transform1.FindChild(name).GetComponent<UISprite>();
            }
            Transform transform2 = base.FindChild("DropItem").transform;
            this.mDropItem = new Transform[3];
            for (int j = 0; j < 3; j++)
            {
                object[] objArray2 = new object[] { j };
                string name = string.Format("Item{0}", objArray2);
                this.mDropItem[j] = transform2.FindChild(name).transform;
                UIButton component = this.mDropItem[j].GetComponent<UIButton>();
                // Each slot routes to OnClickItemBtn with the pressed button, so the handler can
                // tell slots apart by their Param.
                component.mOnClickBtnEx = new UIButton.OnClickBtnEx(this.OnClickItemBtn);
            }
            this.mEnterInstBtn = base.FindChild("EnterInstBtn").GetComponent<UIImageButton>();
            this.mHookInstBtn = base.FindChild("HookInstBtn").GetComponent<UIImageButton>();
            this.mCloseBtn = base.FindChild("CloseBtn").GetComponent<UIImageButton>();
            // The field is bound to the child named "BuyTimesBtn", and mCurPowerValue below to
            // "CurCostLabel"; the names in the prefab, not the field names, decide what is found.
            this.mBuyPowerBtn = base.FindChild("BuyTimesBtn").GetComponent<UIButton>();
            this.mInstNameLabel = base.FindChild("InstNameLabel").GetComponent<UILabel>();
            this.mInstDescLabel = base.FindChild("InstDescLabel").GetComponent<UILabel>();
            this.mInstTargetLabel = base.FindChild("InstTargetLabel").GetComponent<UILabel>();
            this.mRemainTimesLabel = base.FindChild("RemainTimesLabel").GetComponent<UILabel>();
            this.mPowerCostLabel = base.FindChild("PowerCostLabel").GetComponent<UILabel>();
            this.mNeedLevelLabel = base.FindChild("NeedLevelLabel").GetComponent<UILabel>();
            this.mCurPowerValue = base.FindChild("CurCostLabel").GetComponent<UILabel>();
            this.mInstHardSprite = base.FindChild("InstHardSprite").GetComponent<UISprite>();
            this.mAddTimesBtn = base.FindChild("AddTimesBtn").GetComponent<UIButton>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickAddTimesBtn()
        {
            // Handles the buy-tries button, which ResetUI shows only for hard ID 2. It works from
            // the instance's first hard entry only and returns quietly when the instance is
            // unknown or its tries are unlimited (index -1).
            DBInstance instance1 = DBManager.GetInstance().GetDB<DBInstance>();
            DBInstance.Instance instance2 = instance1.GetInstance(this.mInstId);
            if (instance2 == null)
            {
                return;
            }
            if (instance2.mHards[0].mHardTimesIndex == -1)
            {
                return;
            }
            // A positive result means tries are still left today, so buying is refused.
            int num = TaskManager.GetInstance().GetHardTimes(instance2.mHards[0].mHardTimesIndex);
            if (num > 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("当日挑战次数还未用尽，无需购买！");
            }
            else
            {
                if (instance2.mHards[0].mID != 2)
                {
                    UIManager.GetInstance().ShowNoticeDlg("今天的副本挑战已经超过次数限制，请明天再来");
                    return;
                }
                // Example: if the row for the player's vip_level holds 5 in
                // elite_instance_total_times and 3 tries have been played, 3 < 5 offers a
                // purchase. A row holding 0 fails that test for any play count of zero or more and
                // falls to the recharge prompt. int.Parse throws if the cell is not an integer.
                int index = TaskManager.GetInstance().GetHasPlayTimes(instance2.mHards[0].mHardTimesIndex);
                DBCSV moneyTree = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
                int totalTimes = int.Parse(moneyTree.Table.Select(DBActor.LocalActorInfo.vip_level.ToString(), "elite_instance_total_times"));
                if (index < totalTimes)
                {
                    // Confirming goes to OnOk, the same path as entering, so accepting the
                    // purchase goes on to the bag check and the battle request.
                    UIManager.GetInstance().ShowNoticeDlg("是否花费[ff9900]20[-]金币，购买[ff9900]1[-]次挑战机会?", new UIManager.OnNoticeDlgOK(this.OnOk), null);
                }
                else if (totalTimes <= 0)
                {
                    // The OK callback here is OnPay, which opens recharge rather than entering.
                    UIManager.GetInstance().ShowNoticeDlg("您还不是[ff9900]VIP2[-]，是否进行充值?", new UIManager.OnNoticeDlgOK(this.OnPay), null);
                }
                else
                {
                    UIManager.GetInstance().ShowNoticeDlg("今天王者副本挑战的可购买次数已用完");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickBuyPowerBtn()
        {
            // Does nothing unless the main map window exists.
            if (UIManager.GetInstance().GetWindow<UIMainmapWindow>() == null)
            {
                return;
            }
            // Reuses an existing UIBuyVpWindow and calls ChangeVisible on it; only a newly created
            // one gets an explicit Show.
            UIBaseWindow window = UIManager.GetInstance().GetWindow("UIBuyVpWindow");
            if (window == null)
            {
                window = UIManager.GetInstance().CreateWindow("UIBuyVpWindow");
                window.Show();
            }
            else
            {
                window.ChangeVisible();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickCloseBtn()
        {
            // The callback is cleared right after it runs, so it fires at most once per assignment
            // even if the window is closed again.
            if (OnHideBuyVpWindowCallback != null)
            {
                OnHideBuyVpWindowCallback();
                OnHideBuyVpWindowCallback = null;
            }
            this.Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickEnterInstBtn()
        {
            // Entry flow: unlimited instances (index -1) and instances with tries left go straight
            // to OnOk. With no tries left, only hard ID 2 can still offer a paid try, using the
            // same vip-level table test as OnClickAddTimesBtn.
            DBInstance.Instance instance = DBManager.GetInstance().GetDB<DBInstance>().GetInstance(this.mInstId);
            if (instance == null)
            {
                return;
            }
            if (instance.mHards[0].mHardTimesIndex != -1)
            {
                int num = TaskManager.GetInstance().GetHardTimes(instance.mHards[0].mHardTimesIndex);
                if (num <= 0)
                {
                    if (instance.mHards[0].mID != 2)
                    {
                        UIManager.GetInstance().ShowNoticeDlg("今天的副本挑战已经超过次数限制，请明天再来");
                        return;
                    }
                    int index = TaskManager.GetInstance().GetHasPlayTimes(instance.mHards[0].mHardTimesIndex);
                    DBCSV moneyTree = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
                    int totalTimes = int.Parse(moneyTree.Table.Select(DBActor.LocalActorInfo.vip_level.ToString(), "elite_instance_total_times"));
                    if (index < totalTimes)
                    {
                        UIManager.GetInstance().ShowNoticeDlg("今天王者副本的挑战已经超过次数限制，是否支付[ff9900]20[-]金币继续挑战?", new UIManager.OnNoticeDlgOK(this.OnOk), null);
                    }
                    else if (totalTimes <= 0)
                    {
                        UIManager.GetInstance().ShowNoticeDlg("今天王者副本的挑战已经超过次数限制\n(VIP2以上可以使用金币购买挑战次数)");
                    }
                    else
                    {
                        UIManager.GetInstance().ShowNoticeDlg("今天王者副本挑战的可购买次数已用完");
                    }
                    // Every out-of-tries branch returns here, so OnOk is never reached without the
                    // player confirming a dialog.
                    return;
                }
                this.OnOk(null);
            }
            else
            {
                this.OnOk(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickHookInstBtn()
        {
            DBInstance.Instance instance = DBManager.GetInstance().GetDB<DBInstance>().GetInstance(this.mInstId);
            if (instance == null)
            {
                return;
            }
            // Bag space is checked before hard ID. A full bag (0) and a nearly full one (1 or 2
            // free) both ask for confirmation, and OnConfrimHook then opens the hook window; with
            // 3 or more free, the hard-ID checks decide.
            int emptyCount = ItemManager.GetInstance().GetEmptyCountInBag();
            if (emptyCount == 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("您的背包已满，无法获得道具，是否继续？", new UIManager.OnNoticeDlgOK(this.OnConfrimHook), null);
                return;
            }
            if (emptyCount < 3)
            {
                UIManager.GetInstance().ShowNoticeDlg("您的背包快满，可能无法获得道具，是否继续？", new UIManager.OnNoticeDlgOK(this.OnConfrimHook), null);
                return;
            }
            if (instance.mHards[0].mID == 2)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("王者副本不能挂机");
                return;
            }
            if (instance.mHards[0].mID == 3)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("深渊副本不能挂机");
                return;
            }
            // Opens the existing hook window or creates one, then hides this window and passes the
            // instance ID before Show.
            UIInstanceHookWindow window = (UIInstanceHookWindow) UIManager.GetInstance().GetWindow("UIInstanceHookWindow");
            if (window == null)
            {
                window = (UIInstanceHookWindow) UIManager.GetInstance().CreateWindow("UIInstanceHookWindow");
            }
            if (window != null)
            {
                this.Hide();
                window.InstanceID = this.mInstId;
                window.Show();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void HideUI()
        {
            base.HideUI();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickItemBtn(UIButton btn)
        {
            // The cast relies on ResetUI having stored an ItemTypeInfo in Param; only slots filled
            // there are active and clickable.
            ItemTypeInfo itemTypeInfo = (ItemTypeInfo) btn.Param;
            UIPropPopUpDlg curWnd = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            if (curWnd != null)
            {
                // Fills the shared pop-up's parameters with fixed group and index values and the
                // item's type_idx. The caller's world position and collider size are passed so the
                // pop-up can place itself next to the slot.
                curWnd.Param.group = 3;
                curWnd.Param.id = itemTypeInfo.type_idx;
                curWnd.Param.index = 0xffff;
                curWnd.CallerPos = btn.transform.position;
                curWnd.CallerSize = btn.GetComponent<BoxCollider>().size;
                curWnd.ShowCommon();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConfirmOk(object param)
        {
            // Builds the battle request from the IDs given to SetHoleInfo. Example: mapId 4,
            // holeId 2, portalId 7 sends map_idx 4, slot_idx 2, src_hole_idx 7; mapId -1 sends
            // map_idx 0 with the same slot and portal.
            ReqPveBesidesBattle battle = new ReqPveBesidesBattle();
            if (this.mMapId != -1)
            {
                battle.map_idx = (byte) this.mMapId;
                battle.slot_idx = (byte) this.mHoleId;
            }
            else
            {
                battle.map_idx = 0;
                battle.slot_idx = (byte) this.mHoleId;
            }
            battle.src_hole_idx = this.mPortalId;
            // Only the request is sent here; this window stays open.
            NetClient.GetInstance().SendData(battle.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConfrimHook(object param)
        {
            // Same open-or-create sequence as the end of OnClickHookInstBtn, reached after the
            // player accepts a bag warning.
            UIInstanceHookWindow window = (UIInstanceHookWindow) UIManager.GetInstance().GetWindow("UIInstanceHookWindow");
            if (window == null)
            {
                window = (UIInstanceHookWindow) UIManager.GetInstance().CreateWindow("UIInstanceHookWindow");
            }
            if (window != null)
            {
                this.Hide();
                window.InstanceID = this.mInstId;
                window.Show();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOk(object param)
        {
            // Same thresholds as the hook check: 0 free slots and 1 to 2 free slots each show a
            // warning whose OK calls OnConfirmOk, and 3 or more send at once.
            int emptyCount = ItemManager.GetInstance().GetEmptyCountInBag();
            if (emptyCount == 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("您的背包已满，无法获得道具，是否继续？", new UIManager.OnNoticeDlgOK(this.OnConfirmOk), null);
            }
            else if (emptyCount < 3)
            {
                UIManager.GetInstance().ShowNoticeDlg("您的背包快满，可能无法获得道具，是否继续？", new UIManager.OnNoticeDlgOK(this.OnConfirmOk), null);
            }
            else
            {
                this.OnConfirmOk(null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPay(object param)
        {
            // On the EP_UC and EP_360 platforms only a notice is shown. Elsewhere recharge is
            // delegated to the main map window's pay button, and nothing happens if that window is
            // absent.
            if ((Game.GetInstance().Platform == Game.EPlatform.EP_UC) || (Game.GetInstance().Platform == Game.EPlatform.EP_360))
            {
                UIManager.GetInstance().ShowNoticeDlg("充值功能暂不开放", null, null, null);
            }
            else
            {
                UIMainmapWindow window = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
                if (window != null)
                {
                    window.OnClickPayBtn();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetUI()
        {
            base.ResetUI();
            DBInstance instance = DBManager.GetInstance().GetDB<DBInstance>();
            // Each early return below leaves the widgets showing whatever the previous instance
            // set. The scene info is looked up by the same ID as the instance.
            DBInstance.Instance instance2 = instance.GetInstance(this.mInstId);
            if (instance2 == null)
            {
                return;
            }
            ly.DBScene.DBSceneInfo sceneInfo = ly.DBScene.GetInstance().GetSceneInfo(this.mInstId);
            if (sceneInfo == null)
            {
                return;
            }
            object[] objArray1 = new object[] { sceneInfo.need_level };
            this.mNeedLevelLabel.text = string.Format("{0}", objArray1);
            Actor localPlayer = Game.GetInstance().GetLocalPlayer();
            if (localPlayer == null)
            {
                return;
            }
            int vp = (int) localPlayer.ActorAttribute.vp;
            // Current vp is shown over a fixed 200, for example "150/200".
            this.mCurPowerValue.text = string.Format("{0}/{1}", vp, 200);
            this.mInstNameLabel.text = instance2.mName;
            // Example: 2 stars sets Star0 and Star1 to "wujiaoxing", and the second loop sets
            // Star2 to "wujiaoxing_an".
            int instStar = TaskManager.GetInstance().GetInstStar((uint) this.mMapId, this.mHoleId);
            int starIndex = 0;
            for (; starIndex < instStar; starIndex++)
            {
                this.mInstStar[starIndex].spriteName = "wujiaoxing";
            }
            for (; starIndex < 3; starIndex++)
            {
                this.mInstStar[starIndex].spriteName = "wujiaoxing_an";
            }
            // Only the first hard entry is read for drops, goal, difficulty, cost and buttons.
            DBInstance.Instance.Hard hard = instance2.mHards[0];
            int itemIndex = 0;
            // Example: two drop IDs fill Item0 and Item1, and the loop below hides Item2, so slots
            // from an earlier instance are not left showing.
            foreach (uint current in hard.itemTypeIds)
            {
                this.mDropItem[itemIndex].gameObject.SetActive(true);
                UITexture componentInChildren = this.mDropItem[itemIndex].GetComponentInChildren<UITexture>();
                ItemTypeInfo itemInfoByID = ItemManager.GetInstance().GetItemInfoByID(current);
                ItemManager.GetInstance().GetItemIcon(componentInChildren, itemInfoByID.icon);
                this.mDropItem[itemIndex].GetComponent<UIButton>().Param = itemInfoByID;
                itemIndex++;
            }
            for (; itemIndex < 3; itemIndex++)
            {
                this.mDropItem[itemIndex].gameObject.SetActive(false);
            }
            string str = "";
            // pass_type 1 and 2 get a goal word and any other value leaves it empty; the
            // time-limit suffix is appended in either case.
            if (hard.pass_type == 1)
            {
                str = "通关";
            }
            else if (hard.pass_type == 2)
            {
                str = "刺杀";
            }
            if (hard.is_time_limit)
            {
                str += "(限时)";
            }
            this.mInstTargetLabel.text = str;
            // Hard IDs 0 to 3 each select a sprite; any other ID keeps the previous sprite name.
            if (hard.mID == 0)
            {
                this.mInstHardSprite.spriteName = "putong";
            }
            else if (hard.mID == 1)
            {
                this.mInstHardSprite.spriteName = "jingying";
            }
            else if (hard.mID == 2)
            {
                this.mInstHardSprite.spriteName = "wangzhe";
            }
            else if (hard.mID == 3)
            {
                this.mInstHardSprite.spriteName = "shenyuan";
            }
            this.mInstDescLabel.text = instance2.desc;
            if (instance2.mHards[0].mHardTimesIndex == -1)
            {
                // -1 means no daily limit, matching the early returns in the click handlers.
                this.mRemainTimesLabel.text = "不限";
            }
            else
            {
                int hardTimes = TaskManager.GetInstance().GetHardTimes(instance2.mHards[0].mHardTimesIndex);
                // The label shows the remaining tries over the daily limit, so GetHardTimes is
                // treated as the count of tries still left. With a limit of 3 and 1 try used it
                // reads "2/3".
                this.mRemainTimesLabel.text = string.Format("{0}/{1}", hardTimes, instance2.mHards[0].mHardTimesValue);
                // The colour check tests whether the value from GetHardTimes is positive and does
                // not compare it with the limit, so it turns red once no tries remain.
                if (hardTimes > 0)
                {
                    this.mRemainTimesLabel.color = new Color(0.41f, 0.41f, 0.06f, 1f);
                }
                else
                {
                    this.mRemainTimesLabel.color = new Color(1f, 0f, 0f, 1f);
                }
            }
            // Hidden first so that a window reused for another instance doesn't keep the button;
            // only hard ID 2 turns it back on.
            this.mAddTimesBtn.gameObject.SetActive(false);
            switch (hard.mID)
            {
                case 0:
                case 1:
                    this.mPowerCostLabel.text = "10";
                    break;

                case 2:
                    this.mPowerCostLabel.text = "20";
                    this.mAddTimesBtn.gameObject.SetActive(true);
                    break;

                case 3:
                    this.mPowerCostLabel.text = "40";
                    break;

                default:
                    this.mPowerCostLabel.text = "0";
                    break;
            }
            // Hard IDs 2 and 3 hide the hook button, matching the refusals in OnClickHookInstBtn;
            // for the others it is shown but enabled only once the instance has been finished.
            if ((hard.mID == 2) || (hard.mID == 3))
            {
                this.mHookInstBtn.gameObject.SetActive(false);
            }
            else
            {
                this.mHookInstBtn.gameObject.SetActive(true);
            }
            this.mHookInstBtn.isEnabled = TaskManager.GetInstance().InstHasFinish((uint) this.mMapId, this.mHoleId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetVar()
        {
            base.ResetVar();
            // Reset before the search so that a hole with no matching entry leaves 0 rather than
            // the previous window's instance.
            this.mInstId = 0;
            // Reads mMapId and mHoleId, so SetHoleInfo has to have set them first. The first hole
            // whose ID equals mHoleId wins, and the using block disposes the enumerator even when
            // the loop breaks early.
            DBMap.TransInstMap transInstMap = DBManager.GetInstance().GetDB<DBMap>().GetTransInstMap ((uint) this.mMapId);
            using (List<DBMap.InstHole>.Enumerator enumerator = transInstMap.insts.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DBMap.InstHole current = enumerator.Current;
                    if (current.ID == this.mHoleId)
                    {
                        this.mInstId = current.instance;
                        break;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            // Clears the five handlers that InitEvent set.
            this.mEnterInstBtn.mOnClickBtn = null;
            this.mHookInstBtn.mOnClickBtn = null;
            this.mCloseBtn.mOnClickBtn = null;
            this.mBuyPowerBtn.mOnClickBtn = null;
            this.mAddTimesBtn.mOnClickBtn = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHoleInfo(int mapId, uint holeId, ushort portalId)
        {
            this.mMapId = mapId;
            this.mHoleId = holeId;
            this.mPortalId = portalId;
        }

        /// <summary>
        /// Parameterless callback type for OnHideBuyVpWindowCallback.
        /// </summary>
        public delegate void deleOnHideBuyVpWindow();
    }
}
