/*
 * Item type and amount, read from a ByteArray by FromBin, type first and then amount.
 */
using Net;

namespace zenvodor.app.item
{
	/// <summary>
	/// 副本掉落物品.
	/// </summary>
    public class DropItem
    {
		public uint item_type_idx;
		public ushort item_amount;
		
		public void FromBin(ByteArray bin)
		{
			bin.Get_(out item_type_idx);
			bin.Get_(out item_amount);
		}
    }
}
