/*
 * Shop constants plus LimitItemInfo, a ware code followed by a bought amount, read in that order
 * from a ByteArray.
 */
using System;
using Net;

namespace zenvodor.app.shop
{
    public class ShopDef
    {
        /// <summary>
        /// Static fields rather than const, so their values are read at run time and can be
        /// reassigned by any code.
        /// </summary>
        public static uint INVALID_SHOP_ID = 0;
        public static uint MAX_SHOP_LIMIT_ITEM_COUNT = 20;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public ShopDef()
        {
        }
    }

    public class LimitItemInfo
    {
        public uint ware_code;
        public UInt16 buy_amount;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FromBin(ByteArray bin)
        {
            // ware_code is a uint and buy_amount a 16-bit value, so the amount stays within 0 to
            // 65535.
            bin.Get_(out this.ware_code);
            bin.Get_(out this.buy_amount);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public LimitItemInfo()
        {
        }
    }
}
