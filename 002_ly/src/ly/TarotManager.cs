/*
 * Client state for a seven-card tarot flip sequence, kept as a singleton. Init fills every card
 * slot with an empty TarotInfo and subscribes two server notices. HandleTarotInfo rebuilds all
 * state from a server snapshot: it clears the records, counts open cards into the show count, and
 * takes the active index from the activated card. HandleShowCard applies one card result: it
 * stores the card, appends the won item to a bounded record queue, advances or holds the active
 * index, raises the free-reset counter up to its cap, and grows the show count. Both handlers end
 * in UpdateShowCardGold, and the two send methods build requests from the active index and the
 * show count.
 */
using System;
using System.Collections.Generic;

using zenvodor.app.item;
using zenvodor.app.unit;

namespace ly
{
    public class TarotManager
    {
        public enum TarotEvent
        {
            TE_ShowCard = 0,
            TE_ActiveNewCard = 1,
            TE_ResetCard = 2,
            TE_TarotInit = 3,
            TE_AddRecord = 4,
            TE_ShowCardGoldUpdate = 5,
        }

        /// <summary>   
        /// 保存最近的Tarot道具的个数
        /// </summary>
        public const int SRecordCount = 30;

        /// <summary>   
        /// 牌的正面数量 
        /// </summary>
        public const byte SCardCount = 7;

        /// <summary>
        /// Cap for mbtFreeResetCount; once the counter reaches it, UpdateShowCardGold starts
        /// computing a nonzero gold cost.
        /// </summary>
        public const byte SMaxFreeResetCount = 3;
        /// <summary>
        /// Upper bound on the reset tier passed to GetResetPay.
        /// </summary>
        public const byte SMaxResetCount = 20;

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static TarotManager mkInstance;

        /// <summary>
        /// 事件控制
        /// </summary>
        private EventCtrlForBindEx<TarotManager.TarotEvent> mkEventCtrl;                  

        /// <summary>   
        /// SRecordCount条记录
        /// </summary>
        private Queue<ItemTypeInfo> mkAllRecord;

        /// <summary>   
        /// Tarot重置了几次
        /// </summary>
        private byte mbtFreeResetCount;

        /// <summary>
        /// 激活的索引，因为有7张牌，当为-1时，牌都为未激活状态，可以激活第0张，当为0，第0张激活，可以激活较1张，
        /// 当为6时，所有已激活且翻开，手工激活了第6张，但错过了最后一次激活
        /// </summary>
        private sbyte mbtActiveIdx;

        /// <summary>                                                          
        /// 已经显示出的牌数                                                   
        /// </summary>                                                         
        private byte mbtShowCount;

        /// <summary>
        /// Tarot一键重置需要消耗的金币    
        /// </summary>
        private int miShowCardGold;

        /// <summary>
        /// 牌的数据
        /// </summary>
        private TarotInfo[] mkCardIData;

        /// <summary>                                                          
        /// Tarot的免费重置次数，玩家上线初始次数就是这个，每点把的一次法里就必须加1。                                                          
        /// </summary>
        public byte FreeResetCount
        {
            get { return mbtFreeResetCount; }
        }

		/// <summary>                                                          
		/// 当为-1时，牌都为未激活状态，可以激活第0张，当为0，第0张激活，可以激活较1张，当为6时，所有已激活且翻开，手工激活了第6张，但错过了最后一次激活      
		/// </summary>
		public sbyte ActiveIdx 
        {
            get { return mbtActiveIdx; }
        }

        /// <summary>                                                          
        /// 已经显示出的牌数                                                   
        /// </summary>                                                         
        public byte ShowCount
        {
            get { return mbtShowCount; }
        }

		/// <summary>                                                          
		/// Tarot一键重置需要消耗的金币                                        
		/// </summary>                                                         
		public int ShowCardGold
		{
			get { return miShowCardGold; }
		}

        /// <summary>
        /// Initialize instance.
        /// </summary>
        public static void InitInstance()
        {
            // Replaces any earlier instance; Init has to run after construction to fill the card
            // slots.
            mkInstance = new TarotManager();
            mkInstance.Init();
        }

        /// <summary>
        /// Get instance.
        /// </summary>
        /// <returns>Instance.</returns>
        public static TarotManager GetInstance()
        {
            return mkInstance;
        }

        private TarotManager()
        {
            // mbtActiveIdx starts at -1, meaning no card is active. The card array holds nulls
            // until Init fills it.
            mkEventCtrl = new EventCtrlForBindEx<TarotManager.TarotEvent>();
			mkAllRecord = new Queue<ItemTypeInfo>();
            mbtActiveIdx = -1;
            mkCardIData = new TarotInfo[SCardCount];
		}

        private void Init()
        {
            // Every slot gets an empty TarotInfo, so GetCardData returns non-null before the first
            // server snapshot arrives.
            for (int index = 0; index < SCardCount; ++index)
            {
                mkCardIData[index] = new TarotInfo();
            }
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ITEM_TAROT_DATA, new Game.DataReplyDelegate(HandleShowCard));
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_TAROT_INFO, new Game.DataReplyDelegate(this.HandleTarotInfo));
        }

		/// <summary>   
		/// 获取索引位为的iIndex的卡牌数据
		/// </summary>
		public TarotInfo GetCardData(int iIndex)
        {
			// iIndex must be 0 to SCardCount-1; any other value throws IndexOutOfRangeException.
			return (mkCardIData[iIndex]);
		}

		/// <summary>   
		/// 可以注册的事件，目前有如下事件：
        /// TE_ShowCard
		/// TE_ActiveNewCard
        /// TE_TarotInit
        /// TE_AddRecord
        /// TE_ResetCard
        /// TE_ShowCardGoldUpdate
		/// 
		/// 数据更新好后，会通知所有订阅此事件的回调，eEvent表示事件Id，kArgs是TarotInfo
		/// </summary>
		public void RegisterEvent(TarotEvent eEvent, FunctionEncapsulation.FunctionCallback kFunc)
        {
			mkEventCtrl.SubscribeEvent(eEvent, kFunc);
		}
        
        /// <summary>   
        /// 取消RegisterEvent中注册的回调    
        /// </summary>
        public void UnregisterEvent(TarotEvent eEvent, FunctionEncapsulation.FunctionCallback kFunc)
        {
			mkEventCtrl.UnSubscribeEvent(eEvent, kFunc);
		}

		/// <summary>   
		/// 发送回调TarotManager.TarotEvent的数据到观测者，可请求提数据数据后，调用此方法通知更新。    
		/// </summary>
		public void FireEvent(TarotManager.TarotEvent eEvent, object kArgs)
        {
            // The enum is cast to UInt32 for the controller, and kArgs goes to subscribers
            // unchanged.
            mkEventCtrl.FireEvent((UInt32)eEvent, kArgs);
        }

        /// <summary>
        /// 获得最近SRecordCount道具
        /// </summary>
        public ItemTypeInfo[] GetAllRecord()
        {
            // Returns a copy of the queue, oldest record first, so callers cannot alter the stored
            // records.
            return mkAllRecord.ToArray();
        }

        private void UpdateShowCardGold()
        {
            int iOldCost = miShowCardGold;
            // The cost is nonzero only when a card is active and the free counter has reached
            // SMaxFreeResetCount.
            if (ActiveIdx != -1 && mbtFreeResetCount >= SMaxFreeResetCount)
            {
                DBTarotInfo.TarotData data = DBTarotInfo.GetInstance().GetTarotData(ActiveIdx);
                if (data != null)
                {
                    TarotInfo kTarotInfo = GetCardData(ActiveIdx);
                    // The price tier is the next reset count, capped at SMaxResetCount; for
                    // example, reset_count 4 gives tier 5, and reset_count 20 or more gives tier
                    // 20.
                    byte btResetCount = kTarotInfo.reset_count < TarotManager.SMaxResetCount ? (byte)(kTarotInfo.reset_count + 1) : TarotManager.SMaxResetCount;
                    int cost = data.GetResetPay(btResetCount);
                    // A GetResetPay result of -1 is treated as a cost of 0.
                    miShowCardGold = cost != -1 ? cost : 0;
                }
                else
                {
                    miShowCardGold = 0;
                }
            }
            else
            {
                miShowCardGold = 0;
            }

            // TE_ShowCardGoldUpdate fires only when the cost actually changed, with a null
            // argument.
            if (iOldCost != miShowCardGold)
            {
                FireEvent(TarotEvent.TE_ShowCardGoldUpdate, null);
            }
        }

        public void SendCardActive()
        {
			// Nothing is sent while no card is active (-1) or the index is out of range.
			if (mbtActiveIdx >= 0 && mbtActiveIdx < SCardCount)
            {
                zenvodor.protocol.c2ss.ReqAwardTarotCard msg = new zenvodor.protocol.c2ss.ReqAwardTarotCard((byte)mbtActiveIdx);
                Net.NetClient.GetInstance().SendData(msg.ToBin());
            }
        }

        /// <summary>                                                                   
		/// 成功开启一张TAROT牌后返回的协议回调
		/// </summary>                                                                  
		public void HandleShowCard(UInt16 protocol, byte[] data)
        {
            zenvodor.protocol.ss2c.NotifyItemTarotAward msg = new zenvodor.protocol.ss2c.NotifyItemTarotAward();
            Net.ByteArray bin = new Net.ByteArray(data);
            msg.FromBin(bin);
            // card_index from the server is used directly as the array index, so it must be below
            // SCardCount.
            mkCardIData[(int)msg.card_index] = msg.tarot_info;
            string strInform = "";
            ItemTypeInfo kItemInfo = ItemManager.GetInstance().GetItemInfoByID(msg.tarot_info.item_id);
            if (kItemInfo != null)
            {
                // Keeps at most SRecordCount entries by dropping the oldest before adding; at 30
                // entries, one is removed and one added.
                if (mkAllRecord.Count >= SRecordCount)
                {
                    mkAllRecord.Dequeue();
                }
                mkAllRecord.Enqueue(kItemInfo);
                FireEvent(TarotEvent.TE_AddRecord, kItemInfo);
                // An unknown item leaves the text empty, so only the status suffix below is shown.
                strInform = ("获得" + kItemInfo.name);
            }

            // < 6为不是最后一张卡
            if (msg.card_index < TarotManager.SCardCount - 1)
            {
                // On success the next card becomes active; for example, card_index 2 sets the
                // active index to 3 and fires TE_ActiveNewCard with 3. On failure the active index
                // stays on the flipped card.
                if (msg.is_success)
                {
                    mbtActiveIdx = (sbyte)(msg.card_index + 1);
                    mkEventCtrl.FireEvent((UInt32)TarotEvent.TE_ActiveNewCard, (byte)mbtActiveIdx);
                    strInform += "，可翻开下一张牌";
                }
                else 
                {
                    mbtActiveIdx = (sbyte)msg.card_index;
                    strInform += "，下张牌激活失败";
				}
            }
            else 
            {
                // The last card leaves the active index unchanged.
                strInform += "，翻牌结束";
            }
            // Each flip counts toward the free-reset cap, and the counter stops at
            // SMaxFreeResetCount.
            if (mbtFreeResetCount < SMaxFreeResetCount)
            {
                mbtFreeResetCount++;
            }
            ly.ui.UINotifyMessageManager.GetInstance().ShowMessage(strInform);
            // The show count only grows, to card_index + 1: with a count of 2, card 4 gives 5,
            // while card 1 leaves it at 2.
            mbtShowCount = msg.card_index < mbtShowCount ? mbtShowCount : (byte)(msg.card_index + 1);
            // The event argument here is the show count, not a TarotInfo.
            mkEventCtrl.FireEvent((UInt32)TarotEvent.TE_ShowCard, mbtShowCount);
            // Runs last, because the cost depends on the active index and the free counter that
            // were just updated.
            UpdateShowCardGold();
        }

		public void SendResetLastCard()
		{
			// The reset targets the last shown card at index mbtShowCount - 1; nothing is sent
			// when no card is shown.
			if(mbtShowCount >= 1)
			{
                zenvodor.protocol.c2ss.ReqResetTarotCard msg = new zenvodor.protocol.c2ss.ReqResetTarotCard((byte)(mbtShowCount - 1));
                Net.NetClient.GetInstance().SendData(msg.ToBin());
			}
		}

        public void HandleTarotInfo(UInt16 protocol, byte[] data)
        {
            zenvodor.protocol.ss2c.NotifyTarotInfo msg = new zenvodor.protocol.ss2c.NotifyTarotInfo();
            Net.ByteArray bin = new Net.ByteArray(data);
            msg.FromBin(bin);

			// The snapshot replaces local state, so the records are dropped and both counters are
			// reset before the cards are recounted.
			mkAllRecord.Clear();
			mbtFreeResetCount = msg.tarot_info.free_count;
			mbtShowCount = 0;
			mbtActiveIdx = -1;
			// 重新登录后用来设置到那个位置
			for (int curIdx = 0; curIdx < SCardCount; ++curIdx)
            {
                // The snapshot must hold at least SCardCount cards, and each slot takes the
                // received entry.
                mkCardIData[curIdx] = msg.tarot_info.tarot_info[curIdx];
                var carInfo = mkCardIData[curIdx];
                // Open cards add to the show count, and an activated card sets the active index.
                // If several cards are activated, the highest index wins, because the loop runs
                // upward.
                if (carInfo.card_status == (byte)zenvodor.app.unit.CardStatus.CS_OPEN)
                {
                    mbtShowCount++;
                }
                else if (carInfo.card_status == (byte)zenvodor.app.unit.CardStatus.CS_ACTIVATED)
                {
                    mbtActiveIdx = (sbyte)curIdx;
                }
			}
			// TE_TarotInit fires with a null argument, and the gold cost is then recomputed, which
			// may fire its own event.
			mkEventCtrl.FireEvent((UInt32)TarotEvent.TE_TarotInit, null);
            UpdateShowCardGold();
		}
    }
}
