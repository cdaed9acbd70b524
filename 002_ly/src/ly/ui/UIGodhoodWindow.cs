/*
 * Runs the godhood prayer window. It builds five god entries and sixteen pray-zone slots from
 * prefabs, then wires button clicks and GodhoodManager notifications to them. It keeps the labels,
 * the anger buttons and the slot icons in step with the manager's state. Clicks only send requests
 * through GodhoodManager; the window changes when the matching notification arrives and its
 * handler reads the manager again. Quick pray repeats a pray request on a ly.Timer until the zone
 * is full, silver runs short, the player stops it or the window hides. A slot that is picked up
 * spawns a spring-animated copy that flies to the bag button or the chip label, and Hide destroys
 * any copy still in the list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ly;
using zenvodor.app.godhood;
using ly.Maths;

namespace ly.ui
{
    public class UIGodhoodWindow : UIGuideWindow
    {
        /// <summary>
        /// The public UI fields below are filled by name through reflection in InitUI, so each
        /// field name must match a child directly under "Panel/" in the prefab, except those looked
        /// up by explicit path.
        /// </summary>
        public UISlider AngerBar;
        public UIImageButton ButtonAnger0;
        public UIImageButton ButtonAnger1;
        public UIImageButton ButtonAnger2;
        public UIImageButton ButtonClose;
        public UIImageButton ButtonGodhoodBag;
        public UIImageButton ButtonPickAll;
        public UIImageButton ButtonQuickPray;
        public UIImageButton ButtonCall;
        public UILabel LabelQuickPray;
        public UILabel LabelAnger;
        public UILabel LabelBindGold;
        public UILabel LabelChip;
        public UILabel LabelGold;
        public UILabel LabelSilver;
        public UITable TableGod;
        public UITable TableGodhood;
        public BoxCollider BoxCol;
        /// <summary>
        /// One entry per pray-zone slot; the sixteen here matches the sixteen slots built in InitUI
        /// and the full-zone check in QuickPray.
        /// </summary>
        private GodhoodManager.ItemElem[] mGodhoods = new GodhoodManager.ItemElem[16];
        /// <summary>
        /// One entry per god, indexed 0 to 4; the same index is used for the god's DB lookup (plus
        /// one), for pray requests and for status notifications.
        /// </summary>
        private ItemManager.ItemElem[] mGods = new ItemManager.ItemElem[5];
        private UIMyDragObject[] mCalls = new UIMyDragObject[5];
        /// <summary>
        /// Pray animation for each god, shown only while that god's active status is 1.
        /// </summary>
        private UISpriteAnimation[] mPrays = new UISpriteAnimation[5];
        /// <summary>
        /// Gray overlay for each god, shown only while that god's active status is 0.
        /// </summary>
        private UITexture[] mGrays = new UITexture[5];
        private UILabel[] mLabelCost = new UILabel[5];
        /// <summary>
        /// True while quick pray is running; it drives the button label, the disabled buttons and
        /// whether ticks keep sending pray requests.
        /// </summary>
        private bool mbQuickPraying;
        /// <summary>
        /// Index of the god most recently sent a pray request by quick pray, so the next pass can
        /// skip it unless it is god 0.
        /// </summary>
        private byte mLastGodIndex;
        /// <summary>
        /// ID of the quick-pray timer, kept so CancelQuickPray can cancel it through the server CD
        /// controller.
        /// </summary>
        private uint CDID;
        private ly.Timer mTimer;
        public static string GodItemPrefabName = "UI/UIGodItem";
        public static string GodhoodItemPrefabName = "UI/UIGodhoodItem";
        /// <summary>
        /// God index whose active status hides or shows ButtonCall.
        /// </summary>
        public static uint SummonIndex = 3;
        /// <summary>
        /// Passed to the quick-pray timer's constructor together with the other arguments in
        /// OnClickButtonQuickPray.
        /// </summary>
        public static float CDTime = 300f;
        /// <summary>
        /// Pray-zone slot prefab, loaded once by the first AddOneGodhood call and reused for the
        /// flying copies in OnNotifyRemovePrayGodhood.
        /// </summary>
        private UnityEngine.Object GodhoodItemObject;
        /// <summary>
        /// Spring animations still in flight, so ClearSpringList can destroy their objects when the
        /// window hides.
        /// </summary>
        private List<SpringPosition> mSpringList = new List<SpringPosition>();
        /// <summary>
        /// Item id that sends a removed slot's flying copy to LabelChip instead of the bag button.
        /// </summary>
        public static uint ChipID = 189999;

        public UIGodhoodWindow()
        {
            // Only the prefab name is set here; every scene lookup waits for InitUI.
            this.mPrefabName = "UIGodhoodWindow";
        }

        protected override void InitUI()
        {

            base.InitUI();
            this.mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
            this.mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;
            // GetFields without flags returns only public fields, so the private arrays are never
            // touched here; a field is assigned only when a child of the same name exists and its
            // type is one of the five handled below.
            Type type = typeof(UIGodhoodWindow);
            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo info2 in fields)
            {
                Transform target = base.mUIObject.transform.Find("Panel/" + info2.Name);
                if (null != target)
                {
                    // BoxCollider is not among the handled types, so BoxCol is resolved by
                    // explicit path further down.
                    if (info2.FieldType == typeof(UILabel))
                    {
                        info2.SetValue(this, target.GetComponent<UILabel>());
                    }
                    else if (info2.FieldType == typeof(UIImageButton))
                    {
                        info2.SetValue(this, target.GetComponent<UIImageButton>());
                    }
                    else if (info2.FieldType == typeof(UISlider))
                    {
                        info2.SetValue(this, target.GetComponent<UISlider>());
                    }
                    else if (info2.FieldType == typeof(UITexture))
                    {
                        info2.SetValue(this, target.GetComponent<UITexture>());
                    }
                    else if (info2.FieldType == typeof(UITable))
                    {
                        info2.SetValue(this, target.GetComponent<UITable>());
                    }
                }
            }
            if (null != this.ButtonQuickPray)
            {
                // The quick-pray caption is the button's child label, which SetQuickPrayButton
                // later rewrites.
                this.LabelQuickPray = this.ButtonQuickPray.GetComponentInChildren<UILabel>();
            }
            // The tables and the two buttons inside PanelTable are nested one level deeper than
            // "Panel/<name>", so the reflection pass cannot reach them and they are found by full
            // path.
            Transform t = base.mUIObject.transform.Find("Panel/PanelTable/TableGod");
            if (null != t)
            {
                this.TableGod = t.GetComponent<UITable>();
            }
            t = base.mUIObject.transform.Find("Panel/PanelTable/TableGodhood");
            if (null != t)
            {
                this.TableGodhood = t.GetComponent<UITable>();
            }
            t = base.mUIObject.transform.Find("Panel/PanelTable");
            if (null != t)
            {
                this.BoxCol = t.GetComponent<BoxCollider>();
            }
            if (null != this.BoxCol)
            {
                // The collider starts off and is switched on only while quick pray runs, through
                // SetQuickPrayButton.
                this.BoxCol.enabled = false;
            }
            t = base.mUIObject.transform.Find("Panel/PanelTable/ButtonCall");
            if (null != t)
            {
                this.ButtonCall = t.GetComponent<UIImageButton>();
            }
            t = base.mUIObject.transform.Find("Panel/PanelTable/ButtonGodhoodBag");
            if (null != t)
            {
                this.ButtonGodhoodBag = t.GetComponent<UIImageButton>();
            }
            if (null != this.TableGod)
            {
                string n = "";
                UnityEngine.Object godItemPrefabObject = Resources.Load(GodItemPrefabName);
                // Builds five god entries; a missing prefab skips creation, but the DB data is
                // still applied to whatever mGods holds for that index.
                for (int i = 0; i < 5; i++)
                {
                    if (null != godItemPrefabObject)
                    {
                        GameObject go = UnityEngine.Object.Instantiate(godItemPrefabObject) as GameObject;
                        n = "Item" + i;
                        go.name = n;
                        go.transform.parent = this.TableGod.transform;
                        go.transform.localScale = Vector3.one;
                        Vector3 pos = Vector3.zero;
                        pos.z = -1f;
                        go.transform.localPosition = pos;
                        go.layer = LayerMask.NameToLayer("UI");
                        Transform childT = go.transform.Find("Panel/TextureGray");
                        if (null != childT)
                        {
                            // Each lookup below is optional: a missing child leaves that array
                            // entry null, and later code checks for null before use.
                            this.mGrays[i] = childT.GetComponent<UITexture>();
                        }
                        childT = go.transform.Find("Panel/SpritePray");
                        if (null != childT)
                        {
                            this.mPrays[i] = childT.GetComponent<UISpriteAnimation>();
                        }
                        childT = go.transform.Find("LabelCost");
                        if (null != childT)
                        {
                            this.mLabelCost[i] = childT.GetComponent<UILabel>();
                        }
                        childT = go.transform.Find("Item");
                        if (null != childT)
                        {
                            this.mGods[i] = new ItemManager.ItemElem();
                            this.mGods[i].udo = childT.GetComponent<UIMyDragObject>();
                            this.mGods[i].tex = childT.GetComponentInChildren<UITexture>();
                            this.mGods[i].label = childT.GetComponentInChildren<UILabel>();
                            this.mGods[i].us = childT.GetComponentInChildren<UISprite>();
                        }
                    }
                    // God DB ids are one-based, so entry i reads DB id i + 1; for example, entry 0
                    // reads id 1.
                    GodInfoDB db = GodhoodManager.GetInstance().GetGodInfoDB((byte)(i + 1));
                    if (db != null)
                    {
                        if (null != this.mLabelCost[i])
                        {
                            this.mLabelCost[i].text = db.pray_cost.ToString();
                        }
                        ItemManager.GetInstance().GetItemIcon(this.mGods[i].tex, db.icon);
                        // The gray overlay loads the same icon name with a leading underscore.
                        ItemManager.GetInstance().GetItemIcon(this.mGrays[i], "_" + db.icon);
                        if (null != this.mGods[i].label)
                        {
                            this.mGods[i].label.text = db.name;
                        }
                        if (null != this.mGods[i].udo)
                        {
                            // Delegate.Combine appends OnClickGod to any handler already set on
                            // the drag object.
                            this.mGods[i].udo.OnClickCallBack = (UIMyDragObject.deleOnClick)Delegate.Combine(this.mGods[i].udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickGod));
                            this.mGods[i].udo.Param.id = db.type_idx;
                            this.mGods[i].udo.Param.index = (ushort)i;
                            // For gods, locked means the god cannot be prayed to; OnClickGod sends
                            // a request only when it is false. Only god 0 starts unlocked, and the
                            // status notifications later set the real state.
                            this.mGods[i].udo.Param.locked = true;
                            if (i == 0)
                            {
                                this.mGods[i].udo.Param.locked = false;
                            }
                        }
                    }
                    // Both overlays start hidden until a god status notification says which one
                    // applies.
                    if (null != this.mPrays[i])
                    {
                        this.mPrays[i].gameObject.SetActive(false);
                    }
                    if (null != this.mGrays[i])
                    {
                        this.mGrays[i].gameObject.SetActive(false);
                    }
                }
            }
            // Creates all sixteen pray-zone slots, indexed 0 to 15, each one empty and under
            // TableGodhood.
            for (byte index = 0; index < 0x10; index = (byte)(index + 1))
            {
                this.AddOneGodhood(index);
            }
        }

        /// <summary>
        /// Hooks the buttons first, then the manager and actor callbacks, and only then sends the
        /// requests, so the handlers are in place when the replies call back.
        /// </summary>
        protected override void InitEvent()
        {
            base.InitEvent();
            if (null != this.ButtonClose)
            {
                this.ButtonClose.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonClose.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonClose));
            }
            if (null != this.ButtonAnger0)
            {
                this.ButtonAnger0.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonAnger0.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonAnger0));
            }
            if (null != this.ButtonAnger1)
            {
                this.ButtonAnger1.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonAnger1.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonAnger1));
            }
            if (null != this.ButtonAnger2)
            {
                this.ButtonAnger2.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonAnger2.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonAnger2));
            }
            if (null != this.ButtonGodhoodBag)
            {
                this.ButtonGodhoodBag.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonGodhoodBag.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonGodhoodBag));
            }
            if (null != this.ButtonPickAll)
            {
                this.ButtonPickAll.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonPickAll.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonPickAll));
            }
            if (null != this.ButtonQuickPray)
            {
                this.ButtonQuickPray.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonQuickPray.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonQuickPray));
            }
            if (null != this.ButtonCall)
            {
                this.ButtonCall.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Combine(this.ButtonCall.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCallButton));
            }
            GodhoodManager.GetInstance().OnNotifyPrayGodhoodCallback += new GodhoodManager.deleOnNotifyPrayGodhood(this.OnNotifyPrayGodhood);
            GodhoodManager.GetInstance().OnNotifyRemoveGodhoodCallback += new GodhoodManager.deleOnNotifyRemoveGodhood(this.OnNotifyRemoveGodhood);
            GodhoodManager.GetInstance().OnNotifyRemovePrayGodhoodCallback += new GodhoodManager.deleOnNotifyRemovePrayGodhood(this.OnNotifyRemovePrayGodhood);
            GodhoodManager.GetInstance().OnNotifyUnlockGodhoodBagCallback += new GodhoodManager.deleOnNotifyUnlockGodhoodBag(this.OnNotifyUnlockGodhoodBag);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodChipCallback += new GodhoodManager.deleOnNotifyUpdateGodhoodChip(this.OnNotifyUpdateGodhoodChip);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodTotalExpCallback += new GodhoodManager.deleOnNotifyUpdateGodhoodTotalExp(this.OnNotifyUpdateGodhoodTotalExp);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodXpCallback += new GodhoodManager.deleOnNotifyUpdateGodhoodXp(this.OnNotifyUpdateGodhoodXp);
            GodhoodManager.GetInstance().OnNotifyUpdateGodStatusCallback += new GodhoodManager.deleOnNotifyUpdateGodStatus(this.OnNotifyUpdateGodStatus);
            GodhoodManager.GetInstance().OnRepMoveGodhoodCallback += new GodhoodManager.deleOnRepMoveGodhood(this.OnRepMoveGodhood);
            GodhoodManager.GetInstance().OnNotifyCharGodhoodBaseInfoCallback += new GodhoodManager.deleOnNotifyCharGodhoodBaseInfo(this.OnNotifyCharGodhoodBaseInfo);
            GodhoodManager.GetInstance().OnNotifyGodStatusListCallback += new GodhoodManager.deleOnNotifyGodStatusList(this.OnNotifyGodStatusList);
            GodhoodManager.GetInstance().OnNotifyPrayZoneGodhoodListCallback += new GodhoodManager.deleOnNotifyPrayZoneGodhoodList(this.OnNotifyPrayZoneGodhoodList);
            GodhoodManager.GetInstance().OnRepQueryGodhoodInfoCallback += new GodhoodManager.deleOnRepQueryGodhoodInfo(this.OnRepQueryGodhoodInfo);
            DBActor db = DBManager.GetInstance().GetDB<DBActor>();
            if (db != null)
            {
                // Any change to the local player's info reruns ResetVar to refresh currency and
                // anger displays.
                db.OnPlayerInfoModifyCallback += new DBActor.deleOnPlayerInfoModify(this.ResetVar);
            }
            // These requests fill the god status list, the pray zone and godhood info groups 3, 1
            // and 2; the replies arrive through the handlers subscribed above.
            GodhoodManager.SendReqGodStatusList();
            GodhoodManager.SendReqPrayZoneGodhoodList();
            GodhoodManager.SendReqQueryGodhoodInfo(3);
            GodhoodManager.SendReqQueryGodhoodInfo(1);
            GodhoodManager.SendReqQueryGodhoodInfo(2);
            
        }

        protected override void UnInitUI()
        {

            base.UnInitUI();
        }

        /// <summary>
        /// Mirrors InitEvent. Removing with a new delegate instance works because delegates compare
        /// equal when they share target and method.
        /// </summary>
        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            if (null != this.ButtonClose)
            {
                this.ButtonClose.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonClose.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonClose));
            }
            if (null != this.ButtonAnger0)
            {
                this.ButtonAnger0.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonAnger0.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonAnger0));
            }
            if (null != this.ButtonAnger1)
            {
                this.ButtonAnger1.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonAnger1.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonAnger1));
            }
            if (null != this.ButtonAnger2)
            {
                this.ButtonAnger2.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonAnger2.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonAnger2));
            }
            if (null != this.ButtonGodhoodBag)
            {
                this.ButtonGodhoodBag.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonGodhoodBag.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonGodhoodBag));
            }
            if (null != this.ButtonPickAll)
            {
                this.ButtonPickAll.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonPickAll.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonPickAll));
            }
            if (null != this.ButtonQuickPray)
            {
                this.ButtonQuickPray.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonQuickPray.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickButtonQuickPray));
            }
            if (null != this.ButtonCall)
            {
                this.ButtonCall.mOnClickBtn = (UIImageButton.OnClickBtn)Delegate.Remove(this.ButtonCall.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCallButton));
            }
            GodhoodManager.GetInstance().OnNotifyPrayGodhoodCallback -= new GodhoodManager.deleOnNotifyPrayGodhood(this.OnNotifyPrayGodhood);
            GodhoodManager.GetInstance().OnNotifyRemoveGodhoodCallback -= new GodhoodManager.deleOnNotifyRemoveGodhood(this.OnNotifyRemoveGodhood);
            GodhoodManager.GetInstance().OnNotifyRemovePrayGodhoodCallback -= new GodhoodManager.deleOnNotifyRemovePrayGodhood(this.OnNotifyRemovePrayGodhood);
            GodhoodManager.GetInstance().OnNotifyUnlockGodhoodBagCallback -= new GodhoodManager.deleOnNotifyUnlockGodhoodBag(this.OnNotifyUnlockGodhoodBag);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodChipCallback -= new GodhoodManager.deleOnNotifyUpdateGodhoodChip(this.OnNotifyUpdateGodhoodChip);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodTotalExpCallback -= new GodhoodManager.deleOnNotifyUpdateGodhoodTotalExp(this.OnNotifyUpdateGodhoodTotalExp);
            GodhoodManager.GetInstance().OnNotifyUpdateGodhoodXpCallback -= new GodhoodManager.deleOnNotifyUpdateGodhoodXp(this.OnNotifyUpdateGodhoodXp);
            GodhoodManager.GetInstance().OnNotifyUpdateGodStatusCallback -= new GodhoodManager.deleOnNotifyUpdateGodStatus(this.OnNotifyUpdateGodStatus);
            GodhoodManager.GetInstance().OnRepMoveGodhoodCallback -= new GodhoodManager.deleOnRepMoveGodhood(this.OnRepMoveGodhood);
            GodhoodManager.GetInstance().OnNotifyCharGodhoodBaseInfoCallback -= new GodhoodManager.deleOnNotifyCharGodhoodBaseInfo(this.OnNotifyCharGodhoodBaseInfo);
            GodhoodManager.GetInstance().OnNotifyGodStatusListCallback -= new GodhoodManager.deleOnNotifyGodStatusList(this.OnNotifyGodStatusList);
            GodhoodManager.GetInstance().OnNotifyPrayZoneGodhoodListCallback -= new GodhoodManager.deleOnNotifyPrayZoneGodhoodList(this.OnNotifyPrayZoneGodhoodList);
            GodhoodManager.GetInstance().OnRepQueryGodhoodInfoCallback -= new GodhoodManager.deleOnRepQueryGodhoodInfo(this.OnRepQueryGodhoodInfo);
            DBActor db = DBManager.GetInstance().GetDB<DBActor>();
            if (db != null)
            {
                db.OnPlayerInfoModifyCallback -= new DBActor.deleOnPlayerInfoModify(this.ResetVar);
            }
        }

        /// <summary>
        /// Reads the godhood base info and the local actor to refresh the chip, silver, gold and
        /// bound gold labels and the anger bar. The anger bar is scaled to 300: with 150 xp the
        /// label reads "150/300" and the slider is 0.5.
        /// </summary>
        protected override void ResetVar()
        {
            base.ResetVar();
            GodhoodBaseInfo godhoodBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
            if (null != this.LabelChip)
            {
                this.LabelChip.text = godhoodBaseInfo.godhood_chip_count.ToString();
            }
            if (null != this.LabelSilver)
            {
                this.LabelSilver.text = Util.MakeItTenThousand((long)DBActor.LocalActorInfo.silver);
            }
            if (null != this.LabelGold)
            {
                this.LabelGold.text = Util.MakeItTenThousand((long)DBActor.LocalActorInfo.gold);
            }
            if (null != this.LabelBindGold)
            {
                this.LabelBindGold.text = Util.MakeItTenThousand((long)DBActor.LocalActorInfo.bind_gold);
            }
            if (null != this.LabelAnger)
            {
                this.LabelAnger.text = godhoodBaseInfo.godhood_xp + "/300";
            }
            if (null != this.AngerBar)
            {
                this.AngerBar.sliderValue = ((float)godhoodBaseInfo.godhood_xp) / 300f;
            }
            // Enables anger buttons in tiers of AngerCost. For example, if AngerCost were 100,
            // then 250 xp enables buttons 0 and 1 and disables 2, and 99 xp disables all three.
            if (godhoodBaseInfo.godhood_xp >= (3 * GodhoodManager.AngerCost))
            {
                this.ButtonAnger0.isEnabled = true;
                this.ButtonAnger0.enabled = true;
                this.ButtonAnger1.isEnabled = true;
                this.ButtonAnger1.enabled = true;
                this.ButtonAnger2.isEnabled = true;
                this.ButtonAnger2.enabled = true;
            }
            else if (godhoodBaseInfo.godhood_xp >= (2 * GodhoodManager.AngerCost))
            {
                this.ButtonAnger0.isEnabled = true;
                this.ButtonAnger0.enabled = true;
                this.ButtonAnger1.isEnabled = true;
                this.ButtonAnger1.enabled = true;
                this.ButtonAnger2.isEnabled = false;
                this.ButtonAnger2.enabled = false;
            }
            else if (godhoodBaseInfo.godhood_xp >= GodhoodManager.AngerCost)
            {
                this.ButtonAnger0.isEnabled = true;
                this.ButtonAnger0.enabled = true;
                this.ButtonAnger1.isEnabled = false;
                this.ButtonAnger1.enabled = false;
                this.ButtonAnger2.isEnabled = false;
                this.ButtonAnger2.enabled = false;
            }
            else
            {
                this.ButtonAnger0.isEnabled = false;
                this.ButtonAnger0.enabled = false;
                this.ButtonAnger1.isEnabled = false;
                this.ButtonAnger1.enabled = false;
                this.ButtonAnger2.isEnabled = false;
                this.ButtonAnger2.enabled = false;
            }
        }

        /// <summary>
        /// Hiding stops quick pray and destroys any flying copies, so neither keeps running after
        /// the window closes.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            this.CancelQuickPray();
            this.ClearSpringList();
        }

        /// <summary>
        /// Instantiates one pray-zone slot under TableGodhood, named "Item" plus the index, and
        /// stores its widgets in mGodhoods[index].
        /// </summary>
        protected void AddOneGodhood(byte index)
        {
            // The prefab is loaded once and cached, so sixteen calls cost one Resources.Load.
            if (null == this.GodhoodItemObject)
            {
                this.GodhoodItemObject = Resources.Load(GodhoodItemPrefabName);
            }
            if (null != this.GodhoodItemObject)
            {
                GameObject go = UnityEngine.Object.Instantiate(this.GodhoodItemObject) as GameObject;
                string n = "Item" + Convert.ToString(index);
                go.name = n;
                go.transform.parent = this.TableGodhood.transform;
                go.transform.localScale = Vector3.one;
                Vector3 pos = Vector3.zero;
                pos.z = -1f;
                go.transform.localPosition = pos;
                go.layer = LayerMask.NameToLayer("UI");
                if (null != go)
                {
                    this.mGodhoods[index] = new GodhoodManager.ItemElem();
                    this.mGodhoods[index].Root = go.transform;
                    this.mGodhoods[index].udo = go.GetComponent<UIMyDragObject>();
                    this.mGodhoods[index].tex = go.GetComponentInChildren<UITexture>();
                    this.mGodhoods[index].label = go.GetComponentInChildren<UILabel>();
                    UISprite[] sps = go.GetComponentsInChildren<UISprite>();
                    foreach (UISprite sp in sps)
                    {
                        // The lock sprite is picked out by the name "Lock"; if several sprites
                        // share that name, the last one wins.
                        if ("Lock" == sp.name)
                        {
                            this.mGodhoods[index].Lock = sp;
                        }
                    }
                    this.mGodhoods[index].effect = go.GetComponentInChildren<UISpriteAnimation>();
                    this.mGodhoods[index].us = this.mGodhoods[index].effect.transform.GetComponent<UISprite>();
                    this.mGodhoods[index].effect.gameObject.SetActive(false);
                    // New slots start with the effect and the lock hidden.
                    this.mGodhoods[index].Lock.gameObject.SetActive(false);
                }
            }
            if ((this.mGodhoods[index] != null) && (null != this.mGodhoods[index].udo))
            {
                // Cleared texture plus locked = true; UpdateOnGodhood later sets the real locked
                // value, which for slots means "holds a godhood and can be picked up".
                this.mGodhoods[index].tex.mainTexture = null;
                this.mGodhoods[index].udo.OnClickCallBack = (UIMyDragObject.deleOnClick)Delegate.Combine(this.mGodhoods[index].udo.OnClickCallBack, new UIMyDragObject.deleOnClick(this.OnClickGodhood));
                // The index stored on the drag object is what OnClickGodhood sends back in the
                // pickup request.
                this.mGodhoods[index].udo.Param.index = index;
                this.mGodhoods[index].udo.Param.locked = true;
            }
        }

        /// <summary>
        /// Shows godhood in a slot, or clears the slot when godhood is null. The udo's locked flag
        /// and id record whether the slot holds something and what it is; OnClickGodhood and
        /// OnNotifyRemovePrayGodhood read them.
        /// </summary>
        protected void UpdateOnGodhood(GodhoodTypeInfo godhood, GodhoodManager.ItemElem elem, byte index)
        {
            if (elem != null)
            {
                elem.udo.Param.index = index;
                if (godhood == null)
                {
                    if (null != elem.tex)
                    {
                        elem.tex.mainTexture = null;
                    }
                    if (null != elem.label)
                    {
                        elem.label.text = "";
                    }
                    if (null != elem.udo)
                    {
                        // An empty slot is marked unlocked with id 0, so OnClickGodhood sends no
                        // pickup for it.
                        elem.udo.Param.locked = false;
                        elem.udo.Param.id = 0;
                    }
                    elem.effect.gameObject.SetActive(false);
                }
                else
                {
                    ItemManager.GetInstance().GetItemIcon(elem.tex, godhood.icon);
                    if (null != elem.label)
                    {
                        // The name is wrapped in the quality's color markup and closed with "[-]",
                        // so the color applies only to the name.
                        elem.label.text = string.Format("{0}{1}[-]", ItemManager.GetInstance().GetItemNameColorByQuality(godhood.quality), godhood.name);
                    }
                    if (null != elem.udo)
                    {
                        elem.udo.Param.locked = true;
                        elem.udo.Param.id = godhood.type_idx;
                    }
                    elem.effect.gameObject.SetActive(true);
                    elem.effect.namePrefix = GodhoodManager.GodhoodEffectName;
                    // The effect sprite is tinted by the godhood's effect prefix, using the sprite
                    // cached from the effect object in AddOneGodhood.
                    elem.us.color = GodhoodManager.GetInstance().GetGodhoodEffectColor(godhood.effect_prefix);
                }
            }
        }

        /// <summary>
        /// Reflects mbQuickPraying in the UI: the caption toggles between stop and start text,
        /// pick-all and summon are disabled while praying, and the table collider is on only while
        /// praying.
        /// </summary>
        protected void SetQuickPrayButton()
        {
            if (null != this.LabelQuickPray)
            {
                if (this.mbQuickPraying)
                {
                    this.LabelQuickPray.text = "停止祈愿";
                }
                else
                {
                    this.LabelQuickPray.text = "快速祈愿";
                }
            }
            if (null != this.ButtonPickAll)
            {
                this.ButtonPickAll.isEnabled = !this.mbQuickPraying;
                this.ButtonPickAll.enabled = !this.mbQuickPraying;
            }
            if (null != this.ButtonCall)
            {
                this.ButtonCall.isEnabled = !this.mbQuickPraying;
                this.ButtonCall.enabled = !this.mbQuickPraying;
            }
            if (null != this.BoxCol)
            {
                this.BoxCol.enabled = this.mbQuickPraying;
            }
        }

        /// <summary>
        /// Stops quick pray through the server CD controller using CDID; it does nothing when quick
        /// pray is not running.
        /// </summary>
        protected void CancelQuickPray()
        {
            if (this.mbQuickPraying)
            {
                Game.GetInstance().mServerCDCtrl.CancelCD(this.CDID);
                this.mbQuickPraying = false;
                this.SetQuickPrayButton();
            }
        }

        /// <summary>
        /// Runs one quick-pray step: it stops when the zone holds sixteen or more godhoods, or else
        /// sends one pray request to a chosen active god.
        /// </summary>
        protected void QuickPray()
        {
            uint u = (uint)GodhoodManager.GetInstance().GetGodhoodCountInPrayZone();
            if (u >= 0x10)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(0x18);
                this.mbQuickPraying = false;
                this.SetQuickPrayButton();
            }
            else
            {
                GodInfo[] godStatus = GodhoodManager.GetInstance().GetGodStatus();
                GodInfo godInfo = null;
                // Scans from the highest god index down and takes the first active god that
                // differs from the last one prayed to; god 0 is always allowed. For example, with
                // gods 0, 2 and 4 active and mLastGodIndex 4, god 2 is chosen, and on the next
                // step god 4 is chosen again.
                for (int i = godStatus.Length - 1; i >= 0; i--)
                {
                    godInfo = godStatus[i];
                    if ((godInfo != null) && (1 == godInfo.active_status))
                    {
                        if ((i == 0) || (i != this.mLastGodIndex))
                        {
                            GodInfoDB gdb = GodhoodManager.GetInstance().GetGodInfoDB(godInfo.type_idx);
                            // The loop breaks only after a god whose DB entry and the local actor
                            // both exist. If no god qualifies, no request is sent and
                            // mbQuickPraying stays as it was.
                            if ((gdb != null) && (DBActor.LocalActorInfo != null))
                            {
                                // Too little silver for this god's pray cost ends quick pray; the
                                // refresh after the loop then restores the buttons, and OnTick
                                // destroys the timer.
                                if (gdb.pray_cost > DBActor.LocalActorInfo.silver)
                                {
                                    UINotifyMessageManager.GetInstance().ShowMessage(1);
                                    this.mbQuickPraying = false;
                                }
                                else
                                {
                                    // The index sent is the god's position in the status array,
                                    // which is the same indexing OnClickGod uses.
                                    this.mLastGodIndex = (byte)i;
                                    GodhoodManager.SendReqPrayGodhood((byte)i);
                                }
                                break;
                            }
                        }
                    }
                }
                // Refreshes the buttons after every step, because the flag may have been cleared
                // above.
                this.SetQuickPrayButton();
            }
        }

        protected void OnClickButtonClose()
        {
            this.Hide();
        }

        /// <summary>
        /// Confirm callback for all three anger dialogs. The param is the boxed byte 0, 1 or 2
        /// passed to ShowNoticeDlg; unboxing needs the exact type, which is why the callers cast to
        /// byte.
        /// </summary>
        public void OnAnger(object param)
        {
            GodhoodManager.SendReqGodhoodUseXp((byte)param);
        }

        protected void OnClickButtonAnger0()
        {
            // Each anger dialog shows a cost of one, two or three times AngerCost and passes its
            // tier byte to OnAnger.
            string str = string.Format("确定消耗[ffff00]{0}[-]怒气发动宙斯之怒?\n获得紫色神格[ffff00]*1[-]", GodhoodManager.AngerCost);
            UIManager.GetInstance().ShowNoticeDlg(str, new UIManager.OnNoticeDlgOK(this.OnAnger), null, (byte)0);
        }

        protected void OnClickButtonAnger1()
        {
            string str = string.Format("确定消耗[ffff00]{0}[-]怒气发动盖亚之怒?\n[ffff00]获得紫色或以上品质神格*1\n[ffff00]获得神格碎片*1", 2 * GodhoodManager.AngerCost);
            UIManager.GetInstance().ShowNoticeDlg(str, new UIManager.OnNoticeDlgOK(this.OnAnger), null, (byte)1);
        }

        protected void OnClickButtonAnger2()
        {
            string str = string.Format("确定消耗[ffff00]{0}[-]怒气发动众神之怒?\n[ffff00]较大概率获得金色品质神格*1\n获得神格碎片*1", 3 * GodhoodManager.AngerCost);
            UIManager.GetInstance().ShowNoticeDlg(str, new UIManager.OnNoticeDlgOK(this.OnAnger), null, (byte)2);
        }

        /// <summary>
        /// Opens the godhood bag window, creating it if needed. It is registered as a child of the
        /// main map window only on creation, but it is made the current child each time it is
        /// shown.
        /// </summary>
        protected void OnClickButtonGodhoodBag()
        {
            UIMainmapWindow win = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
            UIBaseWindow w = UIManager.GetInstance().GetWindow("UIGodhoodBagWindow");
            if (w == null)
            {
                w = UIManager.GetInstance().CreateWindow("UIGodhoodBagWindow");
                if (win != null)
                {
                    win.AddChildWindow(w);
                }
            }
            if (w != null)
            {
                if (win != null)
                {
                    win.SetCurChildWnd(w);
                }
                w.Show();
            }
        }

        protected void OnClickButtonPickAll()
        {
            GodhoodManager.SendReqPickupAllGodhood();
        }

        /// <summary>
        /// Quick pray is refused only when both the level and the VIP level are below their
        /// thresholds; meeting either one is enough.
        /// </summary>
        protected void OnClickButtonQuickPray()
        {
            if (DBActor.LocalActorInfo.level < GodhoodManager.FastPrayNeedLevel && 
                DBActor.LocalActorInfo.vip_level < GodhoodManager.FastPrayNeedVIP)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(23);
                return;
            }

            // A second click stops quick pray by destroying the timer and clearing the flag.
            if (this.mbQuickPraying)
            {
                if (this.mTimer != null)
                {
                    this.mTimer.Destroy();
                    this.mTimer = null;
                }
                this.mbQuickPraying = false;
                this.SetQuickPrayButton();
            }
            else
            {
                // Resetting the last index to 0 makes every active god eligible on the first step.
                this.mLastGodIndex = 0;
                this.mbQuickPraying = true;
                // The first request goes out right away; the timer is created only if that step
                // did not already stop quick pray.
                this.QuickPray();
                if (this.mbQuickPraying)
                {
                    // The timer calls OnTick to repeat the step; its ID is kept in CDID for
                    // CancelQuickPray.
                    this.mTimer = new ly.Timer(0x7d0, true, CDTime, new Timer.DetalCallback(this.OnTick));
                    this.CDID = this.mTimer.ID;
                }
            }
        }

        /// <summary>
        /// Checking the dialog's box turns off the confirmation for later summons; the flag is
        /// static, so it holds for every instance of the window.
        /// </summary>
        protected void OnReqSummon(object param, bool isChecked)
        {
            GodhoodManager.IsShowNoticeWhenCallSummon = !isChecked;
            GodhoodManager.SendReqGodhoodSummon();
        }

        protected void OnClickCallButton()
        {
            if (GodhoodManager.IsShowNoticeWhenCallSummon)
            {
                // The tip shows GodhoodManager.CallSummonCost.
                string tip = string.Format("  花费[c8c800]{0}金币[-]直接召唤哈迪斯\n (优先使用绑定金币)", GodhoodManager.CallSummonCost);
                UIManager.GetInstance().ShowNoticeDlgExtend(false, "下次不再提醒", tip, 
                    new UIManager.OnNoticeDlgOKExtend(this.OnReqSummon), null, null, null);
            }
            else
            {
                GodhoodManager.SendReqGodhoodSummon();
            }
        }

        /// <summary>
        /// God clicks pray only on an unlocked god, and send the god's array index.
        /// </summary>
        protected void OnClickGod(UIMyDragObject caller)
        {
            if (!caller.Param.locked)
            {
                GodhoodManager.SendReqPrayGodhood((byte)caller.Param.index);
            }
        }

        /// <summary>
        /// Slot clicks pick up only from a slot marked locked, meaning one that holds a godhood.
        /// </summary>
        protected void OnClickGodhood(UIMyDragObject caller)
        {
            if (caller.Param.locked)
            {
                GodhoodManager.SendReqPickupGodhood((byte)caller.Param.index);
            }
        }

        /// <summary>
        /// Refreshes only the slot at index from the manager's pray zone, then lays the table out
        /// again.
        /// </summary>
        protected void OnNotifyPrayGodhood(byte index)
        {
            GodhoodTypeInfo ti = GodhoodManager.GetInstance().GetGodhoodInPrayZoneByIndex(index);
            this.UpdateOnGodhood(ti, this.mGodhoods[index], index);
            if (null != this.TableGodhood)
            {
                this.TableGodhood.Reposition();
            }
        }

        /// <summary>
        /// Animates the removed godhood toward its destination, then redraws every slot. The
        /// animation must come first because it reads the slot's old texture name and item id
        /// before UpdateOnGodhood overwrites them.
        /// </summary>
        protected void OnNotifyRemovePrayGodhood(byte index)
        {
            GameObject parent = UnityEngine.Object.Instantiate(this.GodhoodItemObject) as GameObject;
            
            GodhoodManager.ItemElem itemElem = this.mGodhoods[(int)index];
            if (parent != null && itemElem != null && this.ButtonGodhoodBag != null && this.LabelChip != null)
            {
                // The copy keeps only its texture and the sprite named "Effect"; every other
                // sprite, including the lock, is destroyed.
                UISprite[] objs = parent.GetComponentsInChildren<UISprite>();
                UITexture tex = parent.GetComponentInChildren<UITexture>();
                UISpriteAnimation spa = parent.GetComponentInChildren<UISpriteAnimation>();
                foreach(var tmp in objs)
                {
                    if (tmp != null && !tmp.name.Equals("Effect"))
                    {
                        UnityEngine.Object.Destroy(tmp.gameObject);
                    }
                }
                if (null != tex)
                {
                    ItemManager.GetInstance().GetItemIcon(tex, itemElem.tex.mainTexture.name);
                }
                if (null != spa)
                {
                    spa.namePrefix = GodhoodManager.GodhoodEffectName;
                    spa.gameObject.SetActive(true);
                }
                // The copy is parented to the window root so it can move across panels. It sits at
                // local z -4, then is moved to the slot's world x and y while keeping that z.
                parent.transform.parent = mUIObject.transform;
                {
                    Vector3 pos = Vector3.zero;
                    pos.z = -4f;
                    parent.transform.localPosition = pos;
                    pos = itemElem.Root.transform.position;
                    pos.z = parent.transform.position.z;
                    parent.transform.position = pos;

                    parent.transform.localScale = Vector3.one;
                    SpringPosition sp = parent.AddComponent<SpringPosition>();
                    pos.x = ButtonGodhoodBag.transform.position.x;
                    pos.y = ButtonGodhoodBag.transform.position.y;

                    // Chip items fly to the chip label; everything else flies to the bag button.
                    if(ChipID == itemElem.udo.Param.id)
                    {
                        pos.x = LabelChip.transform.position.x;
                        pos.y = LabelChip.transform.position.y;
                    }
                    sp.target = pos;
                    // The spring destroys the copy when it arrives, and the list entry lets
                    // ClearSpringList destroy it earlier if the window hides.
                    sp.DestroyAfterFinish = true;
                    sp.worldSpace = true;
                    sp.mThreshold = 0.01f;
                    sp.strength = 3f;
                    sp.enabled = true;
                    this.mSpringList.Add(sp);
                }
            }

            GodhoodTypeInfo[] tis = GodhoodManager.GetInstance().GetGodhoodInPrayZone();
            if (tis != null)
            {
                // Entries map to slots by position, so the manager's array must not be longer than
                // the sixteen slots.
                for (byte i = 0; i < tis.Length; i++)
                {
                    this.UpdateOnGodhood(tis[i], this.mGodhoods[i], i);
                }
            }
            if (null != this.TableGodhood)
            {
                this.TableGodhood.Reposition();
            }
        }

        protected void OnNotifyRemoveGodhood(byte group, byte index)
        {
        }

        protected void OnRepMoveGodhood(byte src_group, byte src_index, byte dst_group, byte dst_index)
        {
        }

        /// <summary>
        /// Applies one god's status. Active 1 unlocks the god and shows its pray animation; 0 locks
        /// it and shows the gray overlay. Any other value unlocks the god and hides both.
        /// </summary>
        protected void OnNotifyUpdateGodStatus(byte god_index, byte active)
        {
            if (null != this.mGods[god_index].udo)
            {
                this.mGods[god_index].udo.Param.locked = active == 0;
            }
            if (null != this.mPrays[god_index])
            {
                this.mPrays[god_index].gameObject.SetActive(active == 1);
            }
            if (null != this.mGrays[god_index])
            {
                this.mGrays[god_index].gameObject.SetActive(active == 0);
            }
            // At SummonIndex, an active god hides the summon button and an inactive god shows it.
            if ((SummonIndex == god_index) && (null != this.ButtonCall))
            {
                if (active == 1)
                {
                    this.ButtonCall.gameObject.SetActive(false);
                    this.ButtonCall.gameObject.SetActive(false);
                }
                else
                {
                    this.ButtonCall.gameObject.SetActive(true);
                    this.ButtonCall.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Xp, chip and base info changes all just redraw the labels and anger buttons from the
        /// manager through ResetVar.
        /// </summary>
        protected void OnNotifyUpdateGodhoodXp(ushort vp_count)
        {
            this.ResetVar();
        }

        protected void OnNotifyUpdateGodhoodChip(uint chip_count)
        {
            this.ResetVar();
        }

        protected void OnNotifyUnlockGodhoodBag(byte group, byte total_unlock_count)
        {
        }

        protected void OnNotifyUpdateGodhoodTotalExp(uint godhood_total_exp)
        {
        }

        protected void OnNotifyCharGodhoodBaseInfo()
        {
            this.ResetVar();
        }

        /// <summary>
        /// Applies the status of all five gods with the same rules as OnNotifyUpdateGodStatus; a
        /// god with no status entry keeps its current display.
        /// </summary>
        protected void OnNotifyGodStatusList()
        {
            for (byte i = 0; i < 5; i = (byte)(i + 1))
            {
                GodInfo godInfo = GodhoodManager.GetInstance().GetGodStatus(i);
                if (godInfo != null)
                {
                    if (null != this.mGods[i].udo)
                    {
                        this.mGods[i].udo.Param.locked = godInfo.active_status == 0;
                    }
                    if (null != this.mPrays[i])
                    {
                        this.mPrays[i].gameObject.SetActive(godInfo.active_status == 1);
                    }
                    if (null != this.mGrays[i])
                    {
                        this.mGrays[i].gameObject.SetActive(godInfo.active_status == 0);
                    }
                    if ((SummonIndex == i) && (null != this.ButtonCall))
                    {
                        if (godInfo.active_status == 1)
                        {
                            this.ButtonCall.gameObject.SetActive(false);
                            this.ButtonCall.gameObject.SetActive(false);
                        }
                        else
                        {
                            this.ButtonCall.gameObject.SetActive(true);
                            this.ButtonCall.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws every slot from the manager's pray-zone array in order, then lays the table out
        /// again.
        /// </summary>
        protected void OnNotifyPrayZoneGodhoodList()
        {
            GodhoodTypeInfo[] tis = GodhoodManager.GetInstance().GetGodhoodInPrayZone();
            byte index = 0;
            foreach (GodhoodTypeInfo ti in tis)
            {
                this.UpdateOnGodhood(ti, this.mGodhoods[index], index);
                index = (byte)(index + 1);
            }
            if (null != this.TableGodhood)
            {
                this.TableGodhood.Reposition();
            }
        }

        protected void OnRepQueryGodhoodInfo(byte godhood_group)
        {
        }

        /// <summary>
        /// The remaining time is not used; each tick runs one quick-pray step and destroys the
        /// timer once the step has cleared mbQuickPraying.
        /// </summary>
        protected void OnTick(float remainTime)
        {
            this.QuickPray();
            if (!this.mbQuickPraying)
            {
                if (this.mTimer != null)
                {
                    this.mTimer.Destroy();
                    this.mTimer = null;
                }
            }
        }

        /// <summary>
        /// Destroys the whole flying copy, not just its spring. The null check skips copies that
        /// finished and destroyed themselves, since Unity's null test is true for destroyed
        /// objects.
        /// </summary>
        protected void ClearSpringList()
        {
            foreach (SpringPosition sp in this.mSpringList)
            {
                if (null != sp)
                {
                    UnityEngine.Object.Destroy(sp.gameObject);
                }
            }
            this.mSpringList.Clear();
        }

    }
}
