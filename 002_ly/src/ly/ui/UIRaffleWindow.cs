/*
 * Runs a raffle window. The player picks normal or high mode with two checkboxes and asks the
 * server for 1, 10 or 50 draws, then watches a highlight sprite circle ten item cells before it
 * stops on the won item. A draw request locks the mode and draw controls. A raffle-list message
 * from the server then picks the landing cell, fills mNewRecord and starts a timer whose
 * OnTimeUpdate moves the highlight and slows it through four speeds. When the highlight lands, or
 * the window hides mid-animation, the pending records go to the record list. A buy panel orders
 * more maps from the shop, and bag and player-info events keep the count labels current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;
using zenvodor.app.item;

namespace ly.ui
{
    public class UIRaffleWindow : UIBaseWindow
    {
    	/// <summary>
    	/// Daily draw cap for each mode; the remaining count shown is this minus the server-side
    	/// counter. OnClickIncreaseBtn also uses it as the largest purchase quantity.
    	/// </summary>
    	const int max_raffle_times_per_day = 100;

        /// <summary>
        /// Item ids of the normal and high raffle maps, counted in the bag by EnoughRaffle and the
        /// count labels.
        /// </summary>
        const int NORMAL_RAFFLEMAP_ID = 300110;
        const int HIGH_RAFFLERMAP_ID = 300111;

        /// <summary>
        /// Shop ware ids of the two maps; ResetBuyPanelUI reads their prices and OnClickConfirmBtn
        /// orders them.
        /// </summary>
        const int NORMAL_RAFFLEMAP_SHOPID = 5000193;
        const int HIGH_RAFFLERMAP_SHOPID = 5000194;

        UIImageButton mCloseBtn = null;

        UIButton mRaffleBtn = null;
        UIImageButton mRaffle10Btn = null;
        UIImageButton mRaffle50Btn = null;

        UIImageButton mBuyBtn = null;

        UIButton mRuleBtn = null;
        UICheckbox mLuckTypeChk = null;
        UICheckbox mHighTypeChk = null;

        UILabel mRemainCountLable = null;
        UILabel TodayRemainCountLabel = null;
        UITextList mRecordList = null;

        UIImageButton mBuyConfirmBtn = null;
        UIImageButton mBuyCancelBtn = null;
        UIButton mIncreaseBtn = null;
        UIButton mDecreaseBtn = null;
        Transform mAllItemTrans = null;
        Transform mSelectItemSpriteTrans = null;

        Transform mBuyPanel = null;
        GameObject mRulePanel = null;
        /// <summary>
        /// 0 selects the normal mode and 1 the high mode. It picks the map id, the shop ware and
        /// the raffle table rows, and it is sent in each draw request.
        /// </summary>
        protected byte mRaffleType = 0;

        /// <summary>
        /// Animation state: mCurSpeed runs from 1 up to MAX_SLOW_SPEED, mCurItemIdx is the
        /// highlighted cell out of MAX_ITEM_COUNT, mCurTurn counts full laps at the current speed,
        /// and mCurCount counts timer ticks.
        /// </summary>
        protected int MAX_SLOW_SPEED = 4;
        protected int MAX_ITEM_COUNT = 10;
        protected int mCurSpeed = 1;
        protected int mCurItemIdx = 0;
        protected int mCurTurn = 0;
        protected int mCurCount = 0;
        /// <summary>
        /// Cell index the highlight must stop on once it reaches the slowest speed;
        /// HandleServerData sets it from the won item.
        /// </summary>
        protected int fixed_item_idx = 3;
        /// <summary>
        /// Both tables are keyed by speed. mUpdateCount holds the ticks per highlight step and
        /// mTurnsCount holds the laps before the highlight slows down.
        /// </summary>
        Dictionary<int, int> mUpdateCount = new Dictionary<int,int>();
        Dictionary<int, int> mTurnsCount = new Dictionary<int,int>();
        protected ly.Timer mRaffleTimer = null;
        /// <summary>
        /// Record lines built from the latest server list; they reach mRecordList only when the
        /// animation ends or the window hides, so the history doesn't reveal the prize early.
        /// </summary>
        List<string> mNewRecord = new List<string>();
        public UIRaffleWindow()
        {
            mPrefabName = "UIRaffleWindow";
            // Speed 1 steps every tick for 5 laps, speed 2 every 2nd tick for 3 laps, speed 3
            // every 5th tick for 1 lap, and speed 4 every 10th tick until it lands.
            mUpdateCount[1] = 1;
            mUpdateCount[2] = 2;
            mUpdateCount[3] = 5;
            mUpdateCount[4] = 10;
            mTurnsCount[1] = 5;
            mTurnsCount[2] = 3;
            mTurnsCount[3] = 1;
            mTurnsCount[4] = 1;
            fixed_item_idx = 3;
            mRaffleTimer = null;
            mRaffleType = 0;

            mNewRecord = new List<string>();
            raffleDoing = false;
        }


        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            GameObject obj = FindChild("CloseBtn");
            mCloseBtn = obj.GetComponent<UIImageButton>();

            obj = FindChild("RaffleBtn");
            mRaffleBtn = obj.GetComponent<UIButton>();

            obj = FindChild("Raffle10Btn");
            mRaffle10Btn = obj.GetComponent<UIImageButton>();
            
            obj = FindChild("Raffle50Btn");
            mRaffle50Btn = obj.GetComponent<UIImageButton>();

            obj = FindChild("LuckTypeChk");
            mLuckTypeChk = obj.GetComponent<UICheckbox>();

            obj = FindChild("HighTypeChk");
            mHighTypeChk = obj.GetComponent<UICheckbox>();

            obj = FindChild("RemainCountLabel");
            mRemainCountLable = obj.GetComponent<UILabel>();

            obj = FindChild("TodayRemainCountLabel");
            TodayRemainCountLabel = obj.GetComponent<UILabel>();

            obj = FindChild("RecordList");
            mRecordList = obj.GetComponent<UITextList>();

            obj = FindChild("BuyBtn");
            mBuyBtn = obj.GetComponent<UIImageButton>();

            obj = FindChild("RuleBtn");
            mRuleBtn = obj.GetComponent<UIButton>();

            mAllItemTrans = FindChild("AllItem").transform;
            mRulePanel = FindChild("RulePanel");

            mBuyPanel = FindChild("BuyPanel").transform;
            // The four buy panel buttons are looked up under the BuyPanel transform, so they must
            // be its children in the prefab.
            mBuyConfirmBtn = mBuyPanel.FindChild("BuyConfirmBtn").GetComponent<UIImageButton>();
            mBuyCancelBtn = mBuyPanel.FindChild("BuyCancelBtn").GetComponent<UIImageButton>();
            mIncreaseBtn = mBuyPanel.FindChild("IncreaseBtn").GetComponent<UIButton>();
            mDecreaseBtn = mBuyPanel.FindChild("DecreaseBtn").GetComponent<UIButton>();

            mSelectItemSpriteTrans = FindChild("SelectItemSprite").transform;
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // Each handler wired here is cleared again in UnInitEvent, and the subscriptions below
            // are dropped there too, so this pair must stay matched.
            mCloseBtn.mOnClickBtn = OnClickCloseBtn;

            mRaffleBtn.mOnClickBtn = OnClickRaffleBtn;
            mRaffle10Btn.mOnClickBtn = OnClickRaffle10Btn;
            mRaffle50Btn.mOnClickBtn = OnClickRaffle50Btn;

            mLuckTypeChk.onStateChange = OnLuckTypeChkStateChange;
            mHighTypeChk.onStateChange = OnHighTypeChkStateChange;

            mBuyBtn.mOnClickBtn = OnClickBuyBtn;
            mRuleBtn.mOnClickBtn = OnClickRuleBtn;

            mBuyConfirmBtn.mOnClickBtn = OnClickConfirmBtn;
            mBuyCancelBtn.mOnClickBtn = OnClickCancelBtn;
            mIncreaseBtn.mOnClickBtn = OnClickIncreaseBtn;
            mDecreaseBtn.mOnClickBtn = OnClickDecreaseBtn;

            // Both raffle messages go to the same handler, which branches on the protocol id.
            ly.Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_RESULT, HandleServerData);
            ly.Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_LIST, HandleServerData);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnPlayerInfoUpdate);
            ItemManager.GetInstance().OnPropChange += OnBagPropChange;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnPlayerInfoUpdate);
            ItemManager.GetInstance().OnPropChange -= OnBagPropChange;
            ly.Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_RESULT, HandleServerData);
            ly.Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_LIST, HandleServerData);
            mCloseBtn.mOnClickBtn = null;

            mRaffleBtn.mOnClickBtn = null;
            mRaffle10Btn.mOnClickBtn = null;
            mRaffle50Btn.mOnClickBtn = null;

            mLuckTypeChk.onStateChange = null;
            mHighTypeChk.onStateChange = null;            

            mBuyBtn.mOnClickBtn = null;
            mRuleBtn.mOnClickBtn = null;

            mBuyConfirmBtn.mOnClickBtn = null;
            mBuyCancelBtn.mOnClickBtn = null;
            mIncreaseBtn.mOnClickBtn = null;
            mDecreaseBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            // Resets to normal mode. The remaining-count labels below are written directly for the
            // normal map and the lucky counter, so they don't depend on the checkbox callback
            // firing.
            mLuckTypeChk.SetChecked = true;
            this.ResetItemUI();
            // Unlocks the controls in case the window was left locked by a draw whose result never
            // arrived.
            this.ReleaseUIControl();

            mRuleBtn.isEnabled = true;
            mBuyPanel.gameObject.SetActive(false);
            mRulePanel.SetActive(false);

            int mapCount = ly.ItemManager.GetInstance().GetItemCount(NORMAL_RAFFLEMAP_ID);
            mRemainCountLable.text = string.Format("您的占星图还剩 [ffff00]{0}张[-]", mapCount);
            // Example: if the server counter says 37 lucky draws are used today, the label shows
            // 100 - 37 = 63.
            int todayRemain = max_raffle_times_per_day - (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.lucly_raffle_times;
            TodayRemainCountLabel.text = string.Format("今日幸运占星还剩 [ffff00]{0}次[-]", todayRemain);
        }

        protected override void ResetVar()
        {
            base.ResetVar();
            mCurCount = 0;
            mCurSpeed = 1;
            mCurItemIdx = 0;
            mCurTurn = 0;
            mNewRecord.Clear();
            // Clears the animation flag and stops the timer, so a reused window starts without a
            // running highlight.
            raffleDoing = false;

            if (mRaffleTimer != null)
            {
                mRaffleTimer.Destroy();
                mRaffleTimer = null;
            }

            mRaffleType = 0;
        }

        protected override void HideUI()
        {
            base.HideUI();
            if (mRaffleTimer != null)
            {
                mRaffleTimer.Destroy();
                mRaffleTimer = null;
            }

            this.ReleaseUIControl();
            mRuleBtn.isEnabled = true;
            mBuyPanel.gameObject.SetActive(false);
            mRulePanel.SetActive(false);
            // If the highlight was still moving, the results from the server are already final, so
            // the pending lines are flushed now rather than lost when ResetVar clears mNewRecord.
            if(raffleDoing)
            {
                raffleDoing = false;
                for( int i=0; i<mNewRecord.Count; ++i)
                {
                    mRecordList.Add(mNewRecord[i]);
                }
            }
        }

        /// <summary>
        /// Timer callback that moves the highlight one cell every mUpdateCount[mCurSpeed] ticks.
        /// Worked run: 5 laps at speed 1 take 50 ticks, 3 laps at speed 2 take 60 ticks and 1 lap
        /// at speed 3 takes 50 ticks. At speed 4 it then moves every 10th tick until it reaches
        /// fixed_item_idx, e.g. 30 ticks for cell 3.
        /// </summary>
        void OnTimeUpdate( float remain )
        {
            // Ticks that arrive while the window is hidden do nothing, which leaves the state
            // untouched.
            if (!IsShow) return;

            ++mCurCount;
            int interval = mUpdateCount[mCurSpeed];
            // At speed 1 the interval is 1, so every tick passes this check.
            if( mCurCount % interval != 0 )
                return;

			NGUITools.PlaySound(UIManager.GetInstance().UIMain.RaffleSound, 1f, 1f);

            ++mCurItemIdx;
            // Wrapping past the last cell ends a lap. Once the lap count reaches this speed's
            // quota, the speed goes up by one and the tick and lap counters restart. Speed 4 has
            // no further step, so it keeps circling.
            if( mCurItemIdx >= MAX_ITEM_COUNT )
            {
                ++mCurTurn;
                mCurItemIdx = mCurItemIdx % MAX_ITEM_COUNT;
                int turns = mTurnsCount[mCurSpeed];
                if (mCurTurn >= turns )
                {
                    if( mCurSpeed < MAX_SLOW_SPEED )
                    {
                        ++mCurSpeed;
                        mCurCount = 0;
                        mCurTurn = 0;
                    }
                }
            }

            // The highlight copies the world position and rotation of the cell's BK child, so each
            // cell Item0 to Item9 needs that child.
            string path = string.Format("Item{0}/BK", mCurItemIdx);
            mSelectItemSpriteTrans.position = mAllItemTrans.FindChild(path).transform.position;
            mSelectItemSpriteTrans.rotation = mAllItemTrans.FindChild(path).transform.rotation;

            // The landing check runs only at the slowest speed, so the highlight can pass the
            // target cell many times at the faster speeds.
            if( mCurSpeed >= MAX_SLOW_SPEED )
            {
                if( mCurItemIdx == fixed_item_idx)
                {
                    if( mRaffleTimer != null )
                    {
                        mRaffleTimer.Destroy();
                        mRaffleTimer = null;
                    }

                    // Resets the counters to their starting values so the next raffle-list message
                    // starts a fresh animation.
                    mCurCount = 0;
                    mCurSpeed = 1;
                    mCurItemIdx = 0;
                    mCurTurn = 0;
                    for( int i=0; i<mNewRecord.Count; ++i)
                    {
                        mRecordList.Add(mNewRecord[i]);
                    }

                    raffleDoing = false;
                    this.ReleaseUIControl();
                }
            }
        }

        /// <summary>
        /// Gives cell Item{i} the icon of raffle row i for the current mode, plus a clickable
        /// button that carries the row's item id for the popup in OnClickRaffleItem. Rows and cells
        /// are matched by position, and cells past the row count are left unchanged.
        /// </summary>
        void ResetItemUI()
        {
            ly.DBRaffle db_raffle = ly.DBManager.GetInstance().GetDB<ly.DBRaffle>();
            List<ly.DBRaffle.RaffleData> raffle_list = db_raffle.GetRaffleByType(mRaffleType);
            for( int i=0; i<raffle_list.Count; ++i)
            {
                string path = string.Format("Item{0}/BagItem/Texture", i);                
                UITexture icon_texture = mAllItemTrans.FindChild(path).GetComponent<UITexture>();
           
                ItemTypeInfo info = ly.ItemManager.GetInstance().GetItemInfoByID(raffle_list[i].item_id);
                ly.ItemManager.GetInstance().GetItemIcon(icon_texture, info.icon);

                path = string.Format("Item{0}/BagItem", i);
                Transform bagTrans = mAllItemTrans.FindChild(path);
                UIButton button = bagTrans.GetComponent<UIButton>();
                // The button component is added only the first time, so running this on every mode
                // switch doesn't stack components.
                if (null == button)
                    button = bagTrans.gameObject.AddComponent<UIButton>();
                // With no tween target set, the cell doesn't animate when pressed.
                button.tweenTarget = null;
                button.Param = raffle_list[i].item_id;
                button.mOnClickBtnEx = OnClickRaffleItem;

            }
        }

        /// <summary>
        /// The checkboxes are disabled through the component's enabled flag, while the buttons use
        /// isEnabled. ReleaseUIControl undoes both.
        /// </summary>
        void LockUIControl()
        {
            mLuckTypeChk.enabled = false;
            mHighTypeChk.enabled = false;
            mRaffleBtn.isEnabled = false;
            mRaffle10Btn.isEnabled = false;
            mRaffle50Btn.isEnabled = false;
 
        }

        void ReleaseUIControl()
        {
            mLuckTypeChk.enabled = true;
            mHighTypeChk.enabled = true;
            mRaffleBtn.isEnabled = true;
            mRaffle10Btn.isEnabled = true;
            mRaffle50Btn.isEnabled = true;
        }

        /// <summary>
        /// Does nothing while the panel is inactive, so callers must activate the panel first, as
        /// OnClickBuyBtn does. It recomputes the price label, the total and the two currency
        /// balances.
        /// </summary>
        void ResetBuyPanelUI()
        {
            if (!mBuyPanel.gameObject.activeSelf)
                return;

            UILabel label = mBuyPanel.FindChild("TitleLabel").GetComponent<UILabel>();
            label.text = (mRaffleType == 0 ? "占星图" : "高级占星图" );

			label = mBuyPanel.FindChild("PriceLabel").GetComponent<UILabel>();
			ly.DBShopItem dbShop = ly.DBManager.GetInstance().GetDB<ly.DBShopItem>();
			int shopId = mRaffleType == 0 ? NORMAL_RAFFLEMAP_SHOPID : HIGH_RAFFLERMAP_SHOPID;
			ly.DBShopItem.ShopWare shopWare = dbShop.GetShopWare((uint)shopId);
			string val = "";
			// Any pay type other than gold is labelled as bound gold.
			if (shopWare.pay_type == zenvodor.app.unit.PayType.PAY_TYPE_GOLD)
				val = "金币";
			else
				val = "绑定金币";
			label.text = string.Format( "{0}{1}", shopWare.price, val);

			int price = (int)shopWare.price;

			label = mBuyPanel.FindChild("CountLabel").GetComponent<UILabel>();
			int totalCount = 0;
			// The quantity lives only in the CountLabel text. If the text doesn't parse, the count
			// is 0 and the total shows 0.
			int.TryParse(label.text, out totalCount);

			label = mBuyPanel.FindChild("TotalPriceLabel").GetComponent<UILabel>();
			// Example: a price of 20 and a count of 5 give 100.
			label.text = (price * totalCount).ToString();

			label = mBuyPanel.FindChild("GoldRemainLabel").GetComponent<UILabel>();
			label.text = ly.DBActor.LocalActorInfo.gold.ToString();

			label = mBuyPanel.FindChild("BindGoldRemainLabel").GetComponent<UILabel>();
			label.text = ly.DBActor.LocalActorInfo.bind_gold.ToString();
        }

        void OnClickCloseBtn()
        {
            // While the highlight is still moving, closing asks for confirmation first; OnOk then
            // hides, and HideUI flushes the pending records.
            if( raffleDoing )
            {
                UIManager.GetInstance().ShowNoticeDlg("正在占星中，是否退出?", OnOk, null);
            }
            else
            {
                Hide();
            }
        }

        void OnOk(System.Object obj)
        {
            Hide();
        }

        /// <summary>
        /// Compares the bag count of the current mode's map with the number needed. Any mRaffleType
        /// other than 1 checks the normal map.
        /// </summary>
        protected bool EnoughRaffle( int count)
        {
            int mapId = NORMAL_RAFFLEMAP_ID;
            if (mRaffleType == 1)
                mapId = HIGH_RAFFLERMAP_ID;

            int existCount = ly.ItemManager.GetInstance().GetItemCount((uint)mapId);
            if (existCount < count)
                return false;

            return true;
        }

        /// <summary>
        /// Uses the checkbox state, not mRaffleType, to choose which daily counter to read. The
        /// result can fall to zero or below once the counter reaches the cap.
        /// </summary>
        int RemainRaffleTimes()
        {
            if(mLuckTypeChk.isChecked)
            {
                return max_raffle_times_per_day - (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.lucly_raffle_times;
            }
            else
            {
                return max_raffle_times_per_day - (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.high_raffle_times;
            }
        }
        /// <summary>
        /// Single draw: checks the daily cap first and then the map count. It then sends
        /// raffle_index 0 and locks the controls until a result or list message arrives.
        /// </summary>
        void OnClickRaffleBtn()
        {
            if (RemainRaffleTimes() <= 0)
            {
                string str = (mLuckTypeChk.isChecked ? "今日幸运占星次数已满" : "今日高级占星次数已满");
                UINotifyMessageManager.GetInstance().ShowMessage(str);
                return;
            }
            if (!EnoughRaffle(1))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(80u);
                return;
            }

            zenvodor.protocol.c2ss.ReqItemRaffle req = new zenvodor.protocol.c2ss.ReqItemRaffle();
            req.raffle_type = mRaffleType;
            req.raffle_index = 0;
            Net.NetClient.GetInstance().SendData(req.ToBin());

            this.LockUIControl();
        }

        /// <summary>
        /// Same flow as the single draw but needs 10 maps and sends raffle_index 1. The daily check
        /// only requires at least one draw left, not ten.
        /// </summary>
        void OnClickRaffle10Btn()
        {
            if (RemainRaffleTimes() <= 0)
            {
                string str = (mLuckTypeChk.isChecked ? "今日幸运占星次数已满" : "今日高级占星次数已满");
                UINotifyMessageManager.GetInstance().ShowMessage(str);
                return;
            }
            if (!EnoughRaffle(10))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(80u);
                return;
            }

            zenvodor.protocol.c2ss.ReqItemRaffle req = new zenvodor.protocol.c2ss.ReqItemRaffle();
            req.raffle_type = mRaffleType;
            req.raffle_index = 1;
            Net.NetClient.GetInstance().SendData(req.ToBin());

            this.LockUIControl();
        }

        /// <summary>
        /// Same flow again, needing 50 maps and sending raffle_index 2.
        /// </summary>
        void OnClickRaffle50Btn()
        {
            if (RemainRaffleTimes() <= 0)
            {
                string str = (mLuckTypeChk.isChecked ? "今日幸运占星次数已满" : "今日高级占星次数已满");
                UINotifyMessageManager.GetInstance().ShowMessage(str);
                return;
            }
            if (!EnoughRaffle(50))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(80u);
                return;
            }

            zenvodor.protocol.c2ss.ReqItemRaffle req = new zenvodor.protocol.c2ss.ReqItemRaffle();
            req.raffle_type = mRaffleType;
            req.raffle_index = 2;
            Net.NetClient.GetInstance().SendData(req.ToBin());

            this.LockUIControl();
        }

        /// <summary>
        /// Reacts only to the checkbox becoming checked, so the mode changes once per switch. It
        /// then rebuilds the cells and both labels for the normal mode.
        /// </summary>
        void OnLuckTypeChkStateChange(bool check)
        {
            if( check )
            {
                mRaffleType = 0;
                this.ResetItemUI();
                int leftCount = ly.ItemManager.GetInstance().GetItemCount(300110u);
                mRemainCountLable.text = string.Format("您的占星图还剩 [ffff00]{0}张[-]", leftCount);
                int todayRemain = max_raffle_times_per_day - (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.lucly_raffle_times;
                TodayRemainCountLabel.text = string.Format("今日幸运占星还剩 [ffff00]{0}次[-]", todayRemain);
            }
        }

        /// <summary>
        /// High-mode counterpart of OnLuckTypeChkStateChange, using the high map and the high daily
        /// counter.
        /// </summary>
        void OnHighTypeChkStateChange(bool check)
        {
            if( check )
            {
                mRaffleType = 1;
                this.ResetItemUI();
                int leftCount = ly.ItemManager.GetInstance().GetItemCount(300111u);
                mRemainCountLable.text = string.Format("您的高级占星图还剩 [ffff00]{0}张[-]", leftCount);
                int todayRemain = max_raffle_times_per_day - (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.high_raffle_times;
                TodayRemainCountLabel.text = string.Format("今日高级占星还剩 [ffff00]{0}次[-]", todayRemain);
            }
        }

        /// <summary>
        /// The buy panel opens only when no animation is running. Opening it hides the rule panel
        /// and disables the rule button until OnClickCancelBtn.
        /// </summary>
        void OnClickBuyBtn()
        {
            if (!raffleDoing)
            {
                mBuyPanel.gameObject.SetActive(true);
                this.ResetBuyPanelUI();
                mRulePanel.SetActive(false);

                mRuleBtn.isEnabled = false;
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage("正在占星,请稍候购买星图");
            }
        }

        void OnClickRuleBtn()
        {
            mRulePanel.SetActive(!mRulePanel.activeSelf);
        }

        void OnClickConfirmBtn()
        {
            UILabel label = mBuyPanel.FindChild("CountLabel").GetComponent<UILabel>();
            uint totalCount = 0;
            // An unparsable or zero quantity sends nothing. The ware is chosen by mode, with the
            // same ids as the SHOPID constants.
            uint.TryParse(label.text, out totalCount);
            if (totalCount <= 0)
                return;

            if( mRaffleType == 0 )
            {
                ShopManager.GetInstance().SendBuyWare(5000193u, totalCount);
            }
            else
            {
                ShopManager.GetInstance().SendBuyWare(5000194u, totalCount);
            }
        }

        void OnClickCancelBtn()
        {
            mBuyPanel.gameObject.SetActive(false);

            mRuleBtn.isEnabled = true;
        }

        /// <summary>
        /// Example: "99" becomes 100, and "100" stays 100 because of the cap. Unparsable text
        /// becomes 1. The panel is then recomputed for the new total.
        /// </summary>
        void OnClickIncreaseBtn()
        {
            UILabel label = mBuyPanel.FindChild("CountLabel").GetComponent<UILabel>();
			int totalCount = 0;
			int.TryParse(label.text, out totalCount);
			++totalCount;
			if (totalCount > max_raffle_times_per_day)
				totalCount = max_raffle_times_per_day;
			label.text = totalCount.ToString();

            this.ResetBuyPanelUI();
        }

        /// <summary>
        /// Example: "1" stays 1 because of the lower clamp, and "5" becomes 4.
        /// </summary>
        void OnClickDecreaseBtn()
        {
            UILabel label = mBuyPanel.FindChild("CountLabel").GetComponent<UILabel>();
			int totalCount = 0;
			int.TryParse(label.text, out totalCount);
			--totalCount;
			if (totalCount < 1)
				totalCount = 1;
			label.text = totalCount.ToString();
            this.ResetBuyPanelUI();
        }

        /// <summary>
        /// Opens the shared item popup for the id stored by ResetItemUI, anchored at the clicked
        /// cell.
        /// </summary>
        void OnClickRaffleItem(UIButton btn)
        {
            uint itemId = (uint)btn.Param;
            UIPropPopUpDlg window = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            if( window != null )
            {
                window.Param.group = 0;
                window.Param.id = itemId;
                window.Param.index = 0;
                window.CallerPos = btn.transform.position;
                BoxCollider bc = btn.GetComponent<BoxCollider>();
                if (bc != null)
                {
                    // The caller size is the collider size scaled by the local scale; e.g. a scale
                    // of (1,1,1) with a collider of (80,80,0) gives (80,80,0).
                    window.CallerSize = Vector3.Scale( btn.transform.localScale, bc.size );
                }
                else
                {
                    window.CallerSize = btn.transform.localScale;
                }
                window.ShowCommon();
            }
        }

        /// <summary>
        /// Updates the map count whenever the bag changes, e.g. after a purchase or draw, but only
        /// while the window is shown.
        /// </summary>
        void OnBagPropChange()
        {
            if (!IsShow) return;

            int leftCount = 0;
            string str = "";
            if( mRaffleType == 0 )
            {
                leftCount = ly.ItemManager.GetInstance().GetItemCount(300110u);
                str = "";
            }
            else
            {
                leftCount = ly.ItemManager.GetInstance().GetItemCount(300111u);
                str = "高级";
            }
            mRemainCountLable.text = string.Format("您的{0}占星图还剩 [ffff00]{1}张[-]", str, leftCount);
        }

        /// <summary>
        /// The daily label is rewritten even while the window is hidden. The buy panel is refreshed
        /// only when it is visible, since its balances come from the player info.
        /// </summary>
        void OnPlayerInfoUpdate(ly.CEventBaseArgs data)
        {
            if( mLuckTypeChk.isChecked )
            {
                int todayRemain = max_raffle_times_per_day - (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.lucly_raffle_times;
                TodayRemainCountLabel.text = string.Format("今日幸运占星还剩 [ffff00]{0}次[-]", todayRemain);
            }
            else
            {
                int todayRemain = max_raffle_times_per_day - (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.high_raffle_times;
                TodayRemainCountLabel.text = string.Format("今日高级占星还剩 [ffff00]{0}次[-]", todayRemain);
            }

            if (!IsShow || !mBuyPanel.gameObject.activeSelf)
                return;

            this.ResetBuyPanelUI();
        }

        /// <summary>
        /// True from the raffle-list message until the highlight lands or the window hides. It
        /// blocks buying, asks for confirmation on close and stops a second list from restarting
        /// the timer.
        /// </summary>
        bool raffleDoing = false;
        /// <summary>
        /// The result message only unlocks the controls. The list message carries the items won,
        /// and it starts the animation and fills the pending records.
        /// </summary>
        void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray ba = new Net.ByteArray(data);
            switch (protocol)
            {
                case zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_RESULT:
                    {
                        this.ReleaseUIControl();
                    }
                    break;
				case zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_LIST:
					{
                        zenvodor.protocol.ss2c.NotifyItemRaffleList raffle_list = new zenvodor.protocol.ss2c.NotifyItemRaffleList();
                        raffle_list.FromBin(ba);

                        // The first entry decides where the highlight stops. Its table row is
                        // looked up for the current mode, and -1 means no row, so no animation
                        // starts.
                        if( raffle_list.mRaffleList.Count > 0 )
                        {
                            zenvodor.protocol.ss2c.NotifyItemRaffleElem raffle_data = raffle_list.mRaffleList[0];
                            ly.DBRaffle db_raffle = ly.DBManager.GetInstance().GetDB<ly.DBRaffle>();
                            int row_idx = db_raffle.GetIndexByItemId(mRaffleType, raffle_data.item_idx);
                            if (row_idx != -1 && !raffleDoing )
                            {
                                // The landing cell is one less than the row index, e.g. row 4
                                // stops on Item3. The timer is started only when no animation is
                                // already running.
                                fixed_item_idx = row_idx - 1;
                                mRaffleTimer = new ly.Timer(600000, false, 1.0f, OnTimeUpdate);
                                raffleDoing = true;
                            }

                            // The pending records are rebuilt for every list message, newest entry
                            // first, because the loop walks the list backwards, and a separator
                            // line closes each batch.
                            mNewRecord.Clear();
                            for (int i = raffle_list.mRaffleList.Count - 1; i >= 0; --i)
                            {
                                raffle_data = raffle_list.mRaffleList[i];
                                ItemTypeInfo info = ly.ItemManager.GetInstance().GetItemInfoByID(raffle_data.item_idx);

                                mNewRecord.Add(string.Format("获得  {0}*{1}", info.name, raffle_data.item_count));
                            }
                            mNewRecord.Add("---------------------");
                        }
                    }
                    break;
            }
        }
    }
}
