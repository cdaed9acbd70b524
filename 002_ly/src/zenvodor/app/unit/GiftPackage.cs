/*
 * Describes gift packages: their limits, their item entries, a database record with up to 8 item
 * slots, and a small record read from a Net.ByteArray holding a package type and amount.
 * GetItemsByType lets callers pick out a package's items of one item type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zenvodor.app;



namespace zenvodor.app.unit
{
    public class GiftPackageDef
    {
        /// <summary>
        /// 服务器中存储的礼包最大个数
        /// </summary>
        public const int MAX_SAVE_GIFT_PACKAGE_COUNT = 30;

        /// <summary>
        /// 一个礼包中最多有8个物品
        /// </summary>
        public const int MAX_COUNT_IN_GIFT_PACKAGE = 8;

        /// <summary>
        /// 无效的礼包index
        /// </summary>
        public const int INVALAID_GIFT_INDEX = 0;

        /// <summary>
        /// 15 × 24 × 3600 = 1,296,000 seconds, which is 15 days.
        /// </summary>
        public const int MAX_NEW_PLAYER_GIFT_PACKAGE_SECOND = 15 * 24 * 3600;
        public const int MAX_NEW_PLAYER_GIFT_PACKAGE_AMOUNT = 7;
        public const int MAX_ONLINE_GIFT_PACKAGE_AMOUNT = 8;

        public const int LIMIT_REDEEM_CODE_STR_LENGTH = 16;
    };

    [Serializable]
    public class GiftItem
    {
        public byte gift_item_type;
        public UInt32 gift_item_idx;
        public UInt32 amount_value;
    }

    [Serializable]
    public class GiftPackageInfoDB
    {
        public int type;
        public byte target;
        public UInt32 type_idx;
        public string name;
        public string description;
        public GiftItem[] gift_item_info;

        /// <summary>
        /// 根据类型，获取礼包内区分的物品
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<GiftItem> GetItemsByType(byte type)
        {
            List<GiftItem> retVal = new List<GiftItem>();
            // Scans every slot and skips empty ones, since the constructor leaves all 8 slots
            // null. Returns a new list in slot order, which is empty when nothing matches.
            foreach (GiftItem item in gift_item_info)
            {
                if (null == item)
                {
                    continue;
                }

                if (type == item.gift_item_type)
                {
                    retVal.Add(item);
                }
            }

            return retVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GiftPackageInfoDB()
        {
            // Allocates exactly MAX_COUNT_IN_GIFT_PACKAGE slots, all null until filled.
            this.gift_item_info = new GiftItem[GiftPackageDef.MAX_COUNT_IN_GIFT_PACKAGE];
        }
    }

    public class GiftPackageInfo
    {
        public UInt32 type_idx;
        public byte gift_amount;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FromBin(Net.ByteArray bin)
        {
            // The package type comes first in the stream, then the amount byte.
            bin.Get_(out this.type_idx);
            bin.Get_(out this.gift_amount);
        }
    }

}
