/*
 * Client-side shop logic, kept as a singleton that InitInstance creates and initializes. Init
 * takes the shop and ware tables from DBManager and subscribes three server notices. Limit-list
 * and single-limit notices both go to HandleServerData, which picks a handler by protocol id; each
 * handler parses the payload, upserts entries into mLimitItems keyed by ware code, and then
 * invokes its callback. A shop-expiry notice invokes OnShopExpireCallback and only then fires
 * SE_ShopExpire through the event controller. SendBuyWare checks the requested count against the
 * table's purchase limit minus the server-reported bought amount before it sends a buy request,
 * and the query methods pass straight through to the two tables.
 */
using System;
using System.Collections.Generic;

using zenvodor.app.shop;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly
{
	public class ShopManager
	{
		public enum ShopEvent
		{
			SE_ShopExpire = 0
		}

		/// <summary>   
		/// 有商品因为截止时间到了而被删除，此回调会在ShopManager.FireEvent(ShopEvent.SE_ShopExpire, id)之前调用。  
		/// </summary>
		public delegate void deleOnShopExpire(ushort id);

		/// <summary>   
		/// 某个限量商品的限量信息更新后调用。 
		/// </summary>
		public delegate void deleOnUpdateShopLimit(uint ware_code);

		/// <summary>
		/// Takes no arguments; it is invoked once after a whole limit list has been merged into
		/// mLimitItems.
		/// </summary>
		public delegate void deleOnNotifyShopLimitList();

		/// <summary>
		/// 限量商品信息列表
		/// </summary>
		public Dictionary<UInt32, LimitItemInfo> mLimitItems;

		/// <summary>
		/// 所有商店显示数据
		/// </summary>
		private DBShopItem mkDBShopItem;

		/// <summary>
		/// 所有商店数据
		/// </summary>
		private DBShop mkDBShop;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        static private ShopManager skInstance = null;
        /// <summary>
        /// Item event controller.
        /// </summary>
        private EventCtrl mkEventCtrl;

        /// <summary>   
        /// 有商品因为截止时间到了而被删除，此回调会在ShopManager.FireEvent(ShopEvent.SE_ShopExpire, id)之前调用。  
        /// </summary>
        public deleOnShopExpire OnShopExpireCallback;

        /// <summary>   
        /// 收到限量商品信息列表并更新后调用。 
        /// </summary>
        public deleOnNotifyShopLimitList OnNotifyShopLimitListCallback;

        /// <summary>   
        /// 某个限量商品的限量信息更新后调用。 
        /// </summary>
		public deleOnUpdateShopLimit OnUpdateShopLimitCallback;

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public static void InitInstance()
        {
            // Replaces any previous instance. Init runs right after construction and calls
            // DBManager and Game, so both must already be usable.
            skInstance = new ShopManager();
            skInstance.Init();
        }

        /// <summary>
        /// Get instance.
        /// </summary>
        /// <returns>Instance.</returns>
        public static ShopManager GetInstance()
        {
            // Returns null until InitInstance has run.
            return skInstance;
        }

        public ShopManager()
        {
            mLimitItems = new Dictionary<uint, zenvodor.app.shop.LimitItemInfo>();
            mkEventCtrl = new EventCtrl();
        }

        public void Clear()
        {
            // Only the limit table is emptied; the table references and network subscriptions stay
            // in place.
            mLimitItems.Clear();
        }

        private void Init()
        {
			mkDBShopItem = DBManager.GetInstance().GetDB<DBShopItem>();
			mkDBShop = DBManager.GetInstance().GetDB<DBShop>();
            RegisterAllMessage();
        }

		public void RegisterAllMessage()
        {
			// Both limit ids go to HandleServerData, which switches on the protocol; the expire
			// notice has its own handler.
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_SHOP_LIMIT_LIST, new Game.DataReplyDelegate(HandleServerData));
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_UPDATE_SHOP_LIMIT_INFO, new Game.DataReplyDelegate(HandleServerData));
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_SHOP_EXPIRE, new Game.DataReplyDelegate(HandleNotifyShopExpire));
		}

        public void UnRegisterAllMessage()
        {
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_SHOP_LIMIT_LIST, new Game.DataReplyDelegate(HandleServerData));
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_UPDATE_SHOP_LIMIT_INFO, new Game.DataReplyDelegate(HandleServerData));
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_SHOP_EXPIRE, new Game.DataReplyDelegate(HandleNotifyShopExpire));
		}

        /// <summary>   
		/// 如果此ware_code商品是限量，返回限量信息，可能为null 
		/// </summary>
		public LimitItemInfo GetLimitInfo(UInt32 ware_code)
        {
            // Wares without a server-sent limit entry give null, and callers such as SendBuyWare
            // treat that as zero bought.
            if (mLimitItems.ContainsKey(ware_code))
            {
                return mLimitItems[ware_code];
            }
            return null;
        }

		/// <summary>
		/// 得到限量商品信息列表    
		/// </summary>
		public Dictionary<uint, zenvodor.app.shop.LimitItemInfo> GetLimitList()
		{
			// Returns the live dictionary itself, so changes a caller makes to it alter this
			// manager's limit state.
			return (mLimitItems);
		}

		/// <summary>
		/// 返回所有商店ID
		/// </summary>
		public List<ushort> GetAllShopID()
        {
			return mkDBShop.GetAllShopID();
		}

		/// <summary>   
		/// 获得某商品的显示数据  
		/// </summary>
		/// <returns>The show ware.</returns>
		public DBShopItem.ShopWare GetShowWare(UInt32 ware_code)
        {
			return mkDBShopItem.GetShopWare(ware_code);
		}
		/// <summary>   
		/// 获得某商店所有商品的显示数据  
		/// </summary>
		public void GetWareTypeIdxByShopIdx(UInt16 usShopIdx, List<DBShopItem.ShopWare> kShopWareList)
		{
			// The caller supplies the list that receives the wares of shop usShopIdx.
			mkDBShopItem.GetWareTypeIdxByShopIdx(usShopIdx, kShopWareList);
		}
	
		public void GetAllShopByType(ShopType eType, List<DBShop.ShopData> kShopDataList)
		{
			mkDBShop.GetAllShopByType(eType,kShopDataList);
		}

		/// <summary>
		/// Collects every shop of the given type into a temporary list, then passes the same output
		/// list to the per-shop ware lookup once for each shop.
		/// </summary>
		public void GetAllWareTypeByShopType(ShopType eType, List<DBShopItem.ShopWare> kShopWareList)
		{
			List<DBShop.ShopData> akShopData = new List<DBShop.ShopData>();
			GetAllShopByType(eType,akShopData);
			foreach(var shopdata in akShopData)
			{
				GetWareTypeIdxByShopIdx(shopdata.shop_idx,kShopWareList);
			}
		}

        /// <summary>   
        /// 可以注册的事件，目前有如下事件： 
        /// SE_ShopExpire
		/// 
        /// 数据更新好后，会通知所有订阅此事件的回调，eEvent表示事件id，kArgs是CEventUShortArgs，表示是那个商品。  
        /// </summary>
        public void RegisterEvent(ShopEvent eEvent, EventCtrl.EventProcessFunc kFunc)
		{
			// The enum value is cast to UInt32 and used as the event id; kFunc goes to the
			// controller by ref.
			mkEventCtrl.SubscribeEvent((UInt32)eEvent, ref kFunc);
		}
        
        public void UnregisterEvent(ShopEvent eEvent, EventCtrl.EventProcessFunc kFunc)
        {
			mkEventCtrl.UnSubscribeEvent((UInt32)eEvent, ref kFunc);
		}

        /// <summary>                                                                
		/// 要购买某种商品
		/// </summary>
		public void SendBuyWare(UInt32 uiWareCode, UInt32 uiCount)
        {

            // Example: limit_buy_count 5 and buy_amount 3 give iBuyCount 2; asking for 3 shows the
            // remaining count of 2 and nothing is sent.
            var kLimitWareInfo = GetLimitInfo(uiWareCode);
            var kShowWare = GetShowWare(uiWareCode);
            UInt16 usAmount = 0;
            if (kLimitWareInfo != null)
            {
                usAmount = kLimitWareInfo.buy_amount;
            }
            // Int32.MaxValue stands for no limit and is kept when the table's limit_buy_count is
            // 0.
            int iBuyCount = Int32.MaxValue;

            if (kShowWare.limit_buy_count != 0)
            {
                iBuyCount = kShowWare.limit_buy_count - usAmount;
            }

            // Comparing uint with int promotes both to long, so a large uiCount cannot wrap around
            // and pass the check.
            if (uiCount > iBuyCount)
            {
                var str = "";
                // With nothing left, a fixed sold-out notice is shown; otherwise the remaining
                // count is shown. In both cases the method returns without sending.
                if (iBuyCount == 0)
                {
                    str = "限购商品，今日不能再购买";
                    ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(str);
                    return;
                }
                str = string.Format("今日还能购买{0}个", iBuyCount);
                ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(str);
                return;
            }

            // The request carries only the ware code and count, and no local limit state changes
            // here.
            ReqBuyWare kShop = new zenvodor.protocol.c2ss.ReqBuyWare();
            kShop.ware_code = uiWareCode;
            kShop.buy_count = uiCount;
            Net.NetClient.GetInstance().SendData(kShop.ToBin());                                           
		}

        private void HandleNotifyShopExpire(ushort protocol, byte[] data)
        {
            Net.ByteArray bin = new Net.ByteArray(data);
            zenvodor.protocol.ss2c.NotifyShopExpire info = new zenvodor.protocol.ss2c.NotifyShopExpire();
            info.FromBin(bin);

            if (OnShopExpireCallback != null)
            {
                // The callback runs before the event, so callback code sees the expiry first.
                OnShopExpireCallback(info.shop_idx);
            }

            // The expired shop index is wrapped in CEventUShortArgs for subscribers.
            mkEventCtrl.FireEvent((UInt32)ShopManager.ShopEvent.SE_ShopExpire, new CEventUShortArgs(info.shop_idx));
        }

        // handle NotifyShopLimitList,UpdateShopLimitInfo
        public void HandleServerData(ushort protocol, byte[] data)
        {
			Net.ByteArray bin = new Net.ByteArray(data);
			// Protocol ids other than the two limit messages fall through and are ignored.
			switch (protocol)
            {
				case kMSGIDX_NOTIFY_SHOP_LIMIT_LIST:
					this.OnNotifyShopLimitList(bin);
					break;
				case kMSGIDX_UPDATE_SHOP_LIMIT_INFO:
					this.OnUpdateShopLimitInfo(bin);
					break;
			}
		}

		// notify limit info list
		protected void OnNotifyShopLimitList(Net.ByteArray bin)
		{
			var info = new zenvodor.protocol.ss2c.NotifyShopLimitList();
			info.FromBin(bin);
			// Entries are merged into the existing table. Wares that are missing from this list
			// keep their old entries.
			for (UInt32 i = 0; i < info.count; ++i)
			{
				// The key check is needed because Dictionary.Add throws on a duplicate key, while
				// the indexer overwrites.
				if (mLimitItems.ContainsKey(info.elem[i].ware_code))
				{
					mLimitItems[info.elem[i].ware_code] = info.elem[i];
				}
				else
				{
					mLimitItems.Add(info.elem[i].ware_code, info.elem[i]);
				}
			}

			if (OnNotifyShopLimitListCallback != null)
			{
				OnNotifyShopLimitListCallback.Invoke();
			}
		}

		// update limit info
		protected void OnUpdateShopLimitInfo(Net.ByteArray bin)
        {
			var info = new zenvodor.protocol.ss2c.UpdateShopLimitInfo();
			info.FromBin(bin);

			// Same upsert as the list handler: an existing entry is replaced, and a new ware is
			// added.
			if (mLimitItems.ContainsKey(info.limit_item_info.ware_code))
			{
				mLimitItems[info.limit_item_info.ware_code] = info.limit_item_info;
			}
			else
			{
				mLimitItems.Add(info.limit_item_info.ware_code, info.limit_item_info);
			}

			if (OnUpdateShopLimitCallback != null)
			{
				// The callback receives only the ware code; the new data is read through
				// GetLimitInfo.
				OnUpdateShopLimitCallback.Invoke(info.limit_item_info.ware_code);
			}
        }
    }
}
