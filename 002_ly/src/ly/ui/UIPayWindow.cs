/*
 * Shows the top-up window, which binds each DBPay good to a slot named UIPayItem0, UIPayItem1 and
 * so on, and shows the player's VIP progress. A tap on a slot opens a confirmation dialog. On
 * confirm, OnConfirmBuy stores the good in mPendingBuyGood, asks PortalClient for a bill number on
 * the current platform, and disables all slot colliders. The CE_PORTAL_GETBILLNO_REPLY event then
 * reaches OnGetBillNo, which uses the stored good to complete the platform exchange and turns the
 * slots back on. On iOS, the IOSMain buy callback also turns the slots back on. UpdateLabels fills
 * the VIP labels and slider from DBMoneyTree each time ResetVar runs.
 */
using System;
using System.Collections.Generic;

using ly;

using UnityEngine;

namespace ly.ui
{
    public class UIPayWindow : UIBaseWindow
    {
        private byte mCurPage = 1;
        private UIImageButton mBtnClose = null;
        private Transform mPageRoot = null;
        private GameObject mPageObject;
        private UIMyDragObject mDragObject = null;

        public UILabel LabelVipLevel = null;
        public UILabel LabelVipLevelInfo = null;
        public UILabel LabelVipNextLevel = null;
        public UISlider SliderVip = null;
        public UIMyScrollPanel ScrollPanel = null;
        public UIImageButton ButtonLeft = null;
        public UIImageButton ButtonRight = null;

        /// <summary>
        /// Set in OnConfirmBuy and read in OnGetBillNo, so a bill reply must follow a confirm that
        /// set it.
        /// </summary>
        private ly.DBPay.Good mPendingBuyGood = null;

        /// <summary>
        /// Assigned only on the iOS platform. UnInitEvent checks it for null before removing the
        /// callback.
        /// </summary>
        private IOSMain mIOSMain = null;

        /// <summary>
        /// Box colliders of the pay slots. Turning them off stops the slots from receiving clicks
        /// while a bill is pending.
        /// </summary>
        private List<Collider> mPayButtons = new List<Collider>();

        public UIPayWindow()
        {
            mPrefabName = "UIPayWindow";
        }        

        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            GameObject obj = FindChild("ItemPanel");
            mPageRoot = FindChild("PageRoot").transform;
            mPageObject = FindChild("Page");
            ScrollPanel = mPageRoot.GetComponent<UIMyScrollPanel>();

            obj = FindChild("Dragback");
            mDragObject = obj.GetComponentInChildren<UIMyDragObject>();

            LabelVipLevel = FindChild("LabelVipLevel").GetComponent<UILabel>();
            LabelVipLevelInfo = FindChild("LabelVipLevelInfo").GetComponent<UILabel>();
            LabelVipNextLevel = FindChild("LabelVipNextLevel").GetComponent<UILabel>();
            SliderVip = FindChild("SliderVip").GetComponent<UISlider>();

            ButtonLeft = FindChild("ButtonLeft").GetComponent<UIImageButton>();
            ButtonRight = FindChild("ButtonRight").GetComponent<UIImageButton>();

            obj = FindChild("BtnClose");
            mBtnClose = obj.GetComponent<UIImageButton>();

            // Goods are bound to slots once, when the UI is built, not on every open.
            InitGoodsList();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // Assigned with = rather than +=, so this replaces any earlier close handler.
            mBtnClose.mOnClickBtn = Hide;

            // On iOS, purchase results arrive through IOSMain.mBuyCB rather than the bill-number
            // event.
            if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
            {
                mIOSMain = Game.GetInstance().MainInterface.CoreObject.GetComponent<IOSMain>();
                mIOSMain.mBuyCB += OnIOSBuyCB;
            }

            // Paired with the unsubscribe in UnInitEvent, so a torn-down window no longer gets
            // bill replies.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_GETBILLNO_REPLY, OnGetBillNo);

            ButtonLeft.mOnClickBtn += this.OnClickLeftButton;
            ButtonRight.mOnClickBtn += this.OnClickRightButton;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            if (mIOSMain != null)
            {
                mIOSMain.mBuyCB -= OnIOSBuyCB;
            }

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_GETBILLNO_REPLY, OnGetBillNo);

            ButtonLeft.mOnClickBtn -= this.OnClickLeftButton;
            ButtonRight.mOnClickBtn -= this.OnClickRightButton;
        }

        protected override void ResetVar()
        {   
            // Each reset refreshes the VIP labels from the actor's current VIP level and charged
            // gold.
            UpdateLabels();
        }

        void InitGoodsList()
        {
            DBPay payDB = DBManager.GetInstance().GetDB<DBPay>();
            if (payDB == null)
            {
                return;
            }

            // The i-th good binds to UIPayItem{i}. For three goods, slots 0 to 2 are used, so each
            // good needs a matching slot.
            int idx = 0;
            foreach (ly.DBPay.Good good in payDB.GetGoods())
            {

                UIButton btn = FindChild("UIPayItem" + idx).GetComponent<UIButton>();
                btn.Param = good;

                UIMyDragObject myDrag = FindChild("UIPayItem" + idx).GetComponent<UIMyDragObject>();
                myDrag.CommonParam = good;
                myDrag.Target = mPageRoot;
                myDrag.Target2 = FindChild("Page0").transform;
                // Slot taps reach OnClickItem with the drag object, whose CommonParam holds the
                // good.
                myDrag.OnClickCallBack += OnClickItem;

                BoxCollider iconCollder = FindChild("UIPayItem" + idx).GetComponent<BoxCollider>();
                mPayButtons.Add(iconCollder);

                ++idx;
            }
        }

        void LockAllBuyBtn(bool bLock)
        {
            foreach (var item in mPayButtons)
            {
                item.enabled = !bLock;
            }
        }

        protected void OnClickItem(UIMyDragObject caller)
        {
            // A touch that was a drag is not taken as a purchase tap.
            if (caller.HasDraged)
            {
                return;
            }

            ly.DBPay.Good good = caller.CommonParam as ly.DBPay.Good;
            if (good == null)
            {
                return;
            }
            int addGold = good.present;
            string talk = string.Format("使用[ffff00]{0}[-]人民币换取[ffff00]{1}[-]？\n(额外再赠送[ffff00]{2}[-]金币)",
                            good.cash, good.name, addGold);

            // The drag object is passed as the dialog's user data so that OnConfirmBuy can recover
            // the good from it.
            UIManager.GetInstance().ShowNoticeDlg(talk, OnConfirmBuy, null, caller);
        }

        void OnClickBuy(UIButton btn)
        {
            ly.DBPay.Good good = btn.Param as ly.DBPay.Good;
            if(good == null)
            {
                return;
            }

            int addGold = good.present;
            string talk = string.Format("使用[ffff00]{0}[-]人民币换取[ffff00]{1}[-]？\n(额外再赠送[ffff00]{2}[-]金币)", 
                                     good.cash, good.name, addGold);

            UIManager.GetInstance().ShowNoticeDlg(talk, OnConfirmBuy, null, btn);

        }

        void OnConfirmBuy(System.Object userData)
        {
            // User data that is not a UIMyDragObject, or that carries no good, ends the purchase
            // silently.
            UIMyDragObject caller = userData as UIMyDragObject;
            if (null == caller)
            {
                return;
            }

            ly.DBPay.Good good = caller.CommonParam as ly.DBPay.Good;
            if (good == null)
            {
                return;
            }

            // 购买
            mPendingBuyGood = good;
			
			// PP, YW, 360 and UC each request a bill with the good id, the price and the player's
			// obj_idx. iOS and any other platform show a notice and return before the slots are
			// locked.
			if (Game.GetInstance().Platform == Game.EPlatform.EP_PP)
            {
                PortalClient.GetInstance().CreateBillon(good.id, good.cash, Game.GetInstance().LocalPlayerID.obj_idx);
			}
			else if (Game.GetInstance().IsYWPlatform())
			{
				PortalClient.GetInstance().CreateBelraVelBillon(good.id, good.cash, Game.GetInstance().LocalPlayerID.obj_idx);
			}
            else if (Game.GetInstance().Platform == Game.EPlatform.EP_360)
            {
                PortalClient.GetInstance().Create360Billon(good.id, good.cash, Game.GetInstance().LocalPlayerID.obj_idx);
            }
            else if (Game.GetInstance().Platform == Game.EPlatform.EP_UC)
            {
                PortalClient.GetInstance().CreateUCBillon(good.id, good.cash, Game.GetInstance().LocalPlayerID.obj_idx);
            }
			else if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
			{
				UIManager.GetInstance().ShowNoticeDlg("当前平台暂不支持充值。");
				return;
			}
			else
			{
				UIManager.GetInstance().ShowNoticeDlg("当前平台暂不支持充值。");
                return;
			}

            // The slots stay locked until OnGetBillNo or OnIOSBuyCB unlocks them.
            LockAllBuyBtn(true);
        }

		void OnGetBillNo(CEventBaseArgs arg)
		{
			// The reply array holds the bill number string at 0, the player's gold as a uint at 1
			// and a result code at 2. A code of 0 means success.
			object[] values = arg.arg as object[];
			string billNo = values[0] as string;
			uint ownGold = (uint)values[1];
			int nResultID = (int)values[2];
			
			if (nResultID == 0)
			{
                if (Game.GetInstance().Platform == Game.EPlatform.EP_PP)
                {
                  // PP takes the price as uint, the owned gold as a string and the server id.
                  PPPlatform.exchangeGoods(
							(uint)mPendingBuyGood.cash, 
							billNo, 
							mPendingBuyGood.name, 
							ownGold.ToString(), 
							(int)Game.GetInstance().ServerID);
                }
				else if (Game.GetInstance().IsYWPlatform())
				{
					PortalClient.GetInstance().exchangeBelraVelGoods(mPendingBuyGood.cash, billNo);
				}
                else if (Game.GetInstance().Platform == Game.EPlatform.EP_360)
                {
                    PortalClient.GetInstance().exchange360Goods(mPendingBuyGood.cash, mPendingBuyGood.id, billNo);
                }
                else if (Game.GetInstance().Platform == Game.EPlatform.EP_UC)
                {
                    PortalClient.GetInstance().exchangeUCGoods(mPendingBuyGood.cash, mPendingBuyGood.id, billNo);
                }

                // The slots are unlocked after both a success and a failure, so a failed bill does
                // not leave the window stuck.
                LockAllBuyBtn(false);

				AudioClip cilp = Resources.Load("ui/sound/anniuzhangkai") as AudioClip;
				NGUITools.PlaySound(cilp, 1.0f, 1.0f);
				
			}
			else
			{
				UIManager.GetInstance().ShowNoticeDlg("购买失败，请检查网络");
				LockAllBuyBtn(false);
			}
		}

        
        /// <summary>
        /// On iOS, this reports the purchase result, unlocks the slots, and plays the confirm sound
        /// only on success.
        /// </summary>
        void OnIOSBuyCB(bool success)
        {
            string talk = "";
            if (success)
            {
                talk = "购买成功";
            }
            else
            {
                talk = "购买失败，请检查网络";
            }
            UIManager.GetInstance().ShowNoticeDlg(talk);

            LockAllBuyBtn(false);

            if (success)
            {
                AudioClip cilp = Resources.Load("ui/sound/anniuzhangkai") as AudioClip;
                NGUITools.PlaySound(cilp, 1.0f, 1.0f);
            }
            
        }

        protected void UpdateLabels()
        {
            DBCSV moneytreeDB = (DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV);

            string msg = "";
            int vipLevel = DBActor.LocalActorInfo.vip_level;
            int nextVip = vipLevel + 1;
            

            if (vipLevel == 0)
            {
                LabelVipLevel.text = "0";
            }
            else
            {
                LabelVipLevel.text = vipLevel.ToString();
            }

            // At VIP 10 or above, only the top-level message is set, and the slider and progress
            // text keep their old values.
            if (vipLevel >= 10)
            {
                msg = string.Format("已达到最高VIP等级");
                LabelVipNextLevel.text = msg;
                return;
            }
    
            if (vipLevel != 0)
            {
                int.Parse(moneytreeDB.Table.Select(vipLevel.ToString(), "need_charge_gold"));
            }
            // need_charge_gold for the next level, read from DBMoneyTree by level key. For VIP 2
            // with 500 needed and 300 charged: needMoney is 200, the text is "300/500" and the
            // slider is 0.6.
            int nextVipLevelNeed = int.Parse(moneytreeDB.Table.Select(nextVip.ToString(), "need_charge_gold"));

            int needMoney = nextVipLevelNeed - DBActor.LocalActorInfo.total_charge_gold;
            int havMoney = DBActor.LocalActorInfo.total_charge_gold;

            msg = string.Format("再充值{0}金币,升级到VIP{1}", needMoney, nextVip);

            // Multiplying by 1.0f forces float division. Integer 300 / 500 would give 0.
            float scale = 1.0f * havMoney / nextVipLevelNeed;
            SliderVip.sliderValue = scale;

            LabelVipNextLevel.text = msg;
            msg = string.Format("{0}/{1}", havMoney, nextVipLevelNeed);
            LabelVipLevelInfo.text = msg;
        }

        protected void OnClickLeftButton()
        {
        }

        protected void OnClickRightButton()
        {
        }

        protected void UpdatePageButton()
        {
        }

        protected void OnPageChange(ushort page)
        {
        }
    }
}
