/*
 * Window for buying vp with gold. ResetUI finds how many purchases remain by subtracting the
 * actor's vp_buy_times from the vp_buy_total_times that the DBMoneyTree table allows for their vip
 * level, and shows the next purchase's price. The increase and decrease buttons read and rewrite
 * the count label, recomputing the total cost and vp for that count. Confirm sends a ReqBuyVp with
 * the count and hides the window. InitEvent also lets two other windows close this one through
 * their static callbacks.
 */
using UnityEngine;

namespace ly
{
    namespace ui
    {
        public class UIBuyVpWindow : UIBaseWindow
        {
            //----------------------------------------------------------------------------------------
            // 变量
            //----------------------------------------------------------------------------------------
            private UIImageButton mCloseBtn;
            private UILabel mCanBuyCountLable;
            private UILabel mTotalMoneyLabel;
            private UILabel mTotalVpLabel;
            private UIButton mIncreaseBtn;
            private UIButton mDecreaseBtn;
            private UIImageButton mBuyConfirmBtn;

            /// <summary>
            /// Purchases still allowed, set in ResetUI; it caps the increase button and blocks
            /// confirm when it is 0.
            /// </summary>
            private ushort rest_times;
            /// <summary>
            /// Cost of one next purchase, set in ResetUI and read by the confirm affordability
            /// check.
            /// </summary>
            int price;
            //----------------------------------------------------------------------------------------
            // 函数
            //----------------------------------------------------------------------------------------
        
            public UIBuyVpWindow()
            {
                mPrefabName = "UIBuyVpWindow";
            }

            protected override void InitUI()
            {
                base.InitUI();

                var tf  = mUIObject.transform.Find("BuyPanel/CloseBtn");
                mCloseBtn = tf.GetComponent<UIImageButton>();

                tf = mUIObject.transform.Find("BuyPanel/BuyConfirmBtn");
                mBuyConfirmBtn = tf.GetComponent<UIImageButton>();

                tf = mUIObject.transform.Find("BuyPanel/IncreaseBtn");
                mIncreaseBtn = tf.GetComponent<UIButton>();
            
                tf = mUIObject.transform.Find("BuyPanel/DecreaseBtn");
                mDecreaseBtn = tf.GetComponent<UIButton>();
            
                tf = mUIObject.transform.Find("BuyPanel/PriceLabel");
                mCanBuyCountLable = tf.GetComponent<UILabel>();     
                
                tf = mUIObject.transform.Find("BuyPanel/TotalPriceLabel");
                mTotalMoneyLabel = tf.GetComponent<UILabel>();

                tf = mUIObject.transform.Find("BuyPanel/GoldRemainLabel");
                mTotalVpLabel = tf.GetComponent<UILabel>();
              
            }

            protected override void UnInitUI()
            {
                base.UnInitUI();
            }

            protected override void InitEvent()
            {
                base.InitEvent();
                mCloseBtn.mOnClickBtn += OnClickCloseBtn;
                mBuyConfirmBtn.mOnClickBtn += OnClickConfirmBtn;
                mIncreaseBtn.mOnClickBtn += OnClickIncreaseBtn;
                mDecreaseBtn.mOnClickBtn += OnClickDecreaseBtn;

                // These are assignments, not additions, so each of those windows holds only this
                // window's close handler.
                UIInstanceMapWindow.OnHideBuyVpWindowCallback = OnCloseThisWindow;
                UIInstDescWindow.OnHideBuyVpWindowCallback = OnCloseThisWindow;
            }

            protected override void UnInitEvent()
            {
                base.UnInitEvent();

                mCloseBtn.mOnClickBtn -= OnClickCloseBtn;
                mBuyConfirmBtn.mOnClickBtn -= OnClickConfirmBtn;
                mIncreaseBtn.mOnClickBtn -= OnClickIncreaseBtn;
                mDecreaseBtn.mOnClickBtn -= OnClickDecreaseBtn;
            }

            protected override void ResetUI()
            {
                base.ResetUI();
                var db = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
                ushort curtimes;
                // If the table is missing, rest_times keeps whatever value it had before.
                if (db != null)
                {
                    curtimes = (ushort)DBActor.LocalActorInfo.vp_buy_times;
                    // The row is looked up with the vip level as a string key, and ushort.Parse
                    // throws if the cell is not a valid number.
                    rest_times = ushort.Parse( db.Table.Select( DBActor.LocalActorInfo.vip_level.ToString(), "vp_buy_total_times"));
                    rest_times -= curtimes;
                }
               
                if(0 == rest_times){
                    mCanBuyCountLable.text = "[ffff00]0次";
                    mTotalMoneyLabel.text = "[ffff00]0金币";
                    mTotalVpLabel.text = "[ffff00]0体力";
                }
                else{
                    string strText = string.Format("[ffff00]{0}次",rest_times);
                    mCanBuyCountLable.text = strText;
                    
                    //计算购买价格
                    price = (((int)DBActor.LocalActorInfo.vp_buy_times + 1) * 20);
          
                    // The price shown is (vp_buy_times + 1) * 20, so with 2 already bought it is
                    // 60.
                    strText = string.Format("[ffff00]{0}金币",price);
                    mTotalMoneyLabel.text = strText;

                    // Each purchase grants a fixed 40 vp, which the increase and decrease handlers
                    // multiply by the count.
                    strText = string.Format("[ffff00]40体力");
                    mTotalVpLabel.text = strText;
                }
            }

            protected override void ResetVar()
            {
                base.ResetVar();
            }
            #region//-------------------事件响应---------
            void OnClickCloseBtn()
            {
                Hide();
            }

            public void OnCloseThisWindow()
            {
                Hide();
            }
            
            void OnClickConfirmBtn()
            {
                // The count is read from the label on every click rather than cached, and text
                // that fails to parse gives 0 and returns early.
                var lable = mUIObject.transform.Find("BuyPanel/CountLabel").GetComponent<UILabel>();
                ushort num = 0;
                ushort.TryParse(lable.text,out num);
                if(0 == num)
                    return;
                // Bound and unbound gold are added together for the affordability check.
                if (price > DBActor.LocalActorInfo.bind_gold + DBActor.LocalActorInfo.gold)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(34);       //钻石不足
                    Hide();
                    return;
                }
                if (rest_times == 0)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(44);   //提醒免费购买VIP已满，进入tip
                    Hide();
                    return;
                }

                //下单
                var req = new zenvodor.protocol.c2ss.ReqBuyVp();
                // The server receives only the count; cost and vp are not sent.
                req.buy_count = num;
                Net.NetClient.GetInstance().SendData(req.ToBin());
                Hide();
            }

            void OnClickIncreaseBtn()
            {
                // A label showing 0 or non-numeric text blocks increasing altogether, so the count
                // must already be 1 or more.
                var lable = mUIObject.transform.Find("BuyPanel/CountLabel").GetComponent<UILabel>();
                ushort num = 0;
                ushort.TryParse(lable.text,out num);
                if(0 == num)
                    return;
                // Caps the count at rest_times, so with 3 left the label never goes past 3.
                if(num >= rest_times)
                    return;
                num++;
                lable.text = num.ToString();

                
                //计算增加次数后的价格
                ushort n = 1;
                int TotalPrice = 0;
                // Adds up each purchase's rising price. With 2 already bought and a count of 3 the
                // total is 60 + 80 + 100 = 240, and the vp shown is 120.
                for(; n <= num; n++)
                {
                   TotalPrice += (((int)DBActor.LocalActorInfo.vp_buy_times + n) * 20);
                }
                string strText = string.Format("[ffff00]{0}金币",TotalPrice);
                mTotalMoneyLabel.text = strText;

                strText = string.Format("[ffff00]{0}体力",40*num);
                mTotalVpLabel.text = strText;
            }

            void OnClickDecreaseBtn()
            {
                var lable = mUIObject.transform.Find("BuyPanel/CountLabel").GetComponent<UILabel>();
                ushort num = 0;
                ushort.TryParse( lable.text, out num );
                if(0 == num)
                    return;
                // Keeps the count at 1 or more, so at 1 the click does nothing.
                if(num > 1)
                {
                    num--;
                }
                else
                    return;
                
                lable.text = num.ToString();
                //计算增加次数后的价格
                ushort n = 1;
                int TotalPrice = 0;
                for (; n <= num; n++)
                {
                    TotalPrice += (((int)DBActor.LocalActorInfo.vp_buy_times + n) * 20);
                }
                string strText = string.Format("[ffff00]{0}金币", TotalPrice);
                mTotalMoneyLabel.text = strText;

                strText = string.Format("[ffff00]{0}体力", 40 * num);
                mTotalVpLabel.text = strText;
            }
            #endregion
        }
    }   
}
