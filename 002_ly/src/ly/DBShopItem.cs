/*
 * Holds shop wares keyed by shop_ware_code, loaded from a CSV table or a binary cache. It looks
 * wares up by code or collects those belonging to one shop. Each cached entry takes 36 fixed
 * bytes: the UInt32 key, shop_ware_code, UInt16 shop_idx, ware_type_idx, flags, pay_type as an
 * Int32, price, both level requirements as Int32 and a UInt16 limit_buy_count, all read back in
 * the same order. The map exists from construction and is emptied by DoUnload.
 */
using System;
using System.Collections.Generic;
using zenvodor.app.unit;
namespace ly
{
    public class DBShopItem : DBTextResource
    {
        [Serializable]
        public class ShopWare
        {
            public uint shop_ware_code;
            public ushort shop_idx;
            public uint ware_type_idx;
            public uint flags;
            public PayType pay_type;
            public uint price;
            public int need_char_level;
            public int need_vip_level;
            public ushort limit_buy_count;
        }

        /// <summary>
        /// For rows parsed from the table, the key equals shop_ware_code.
        /// </summary>
        private Dictionary<uint, ShopWare> mkShopWareMap;

        public override void SaveToBinaryFile()
        {
            System.IO.FileStream memStream = new System.IO.FileStream(mDBBinaryFileName,
                   System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(memStream, System.Text.Encoding.UTF8);

            Int32 count = mkShopWareMap.Count;
            binWriter.Write(count);
            foreach (KeyValuePair<UInt32, ShopWare> pair in mkShopWareMap)
            {
                UInt32 key = pair.Key;
                ShopWare val = pair.Value;
                binWriter.Write(key);
                binWriter.Write(val.shop_ware_code);
                binWriter.Write(val.shop_idx);
                binWriter.Write(val.ware_type_idx);
                binWriter.Write(val.flags);
                // pay_type is written as an Int32 and cast back to PayType on read.
                binWriter.Write((int)val.pay_type);
                binWriter.Write(val.price);
                binWriter.Write(val.need_char_level);
                binWriter.Write(val.need_vip_level);
                binWriter.Write(val.limit_buy_count);
            }
            memStream.Close();
            binWriter.Close();

        }

        public override void ParseBinaryFile(string binaryFileName)
        {
          
        }

        public override void ParseBinaryMemoryStream(System.IO.MemoryStream memStream)
        {
            if (null == mkShopWareMap)
            {
                mkShopWareMap = new Dictionary<UInt32, ShopWare>();
            }
            else
            {
                // Reuses and clears the map, so a reload replaces earlier entries.
                mkShopWareMap.Clear();
            }
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(memStream, System.Text.Encoding.UTF8);
            int length = binReader.ReadInt32();
            for (int i = 0; i < length; ++i)
            {
                UInt32 key = binReader.ReadUInt32();

                ShopWare val = new ShopWare();
                val.shop_ware_code = binReader.ReadUInt32();
                val.shop_idx = binReader.ReadUInt16();
                val.ware_type_idx = binReader.ReadUInt32();
                val.flags = binReader.ReadUInt32();
                val.pay_type = (PayType)binReader.ReadInt32();
                val.price = binReader.ReadUInt32();
                val.need_char_level = binReader.ReadInt32();
                val.need_vip_level = binReader.ReadInt32();
                val.limit_buy_count = binReader.ReadUInt16();
                // A repeated key makes Add throw and ends the load.
                mkShopWareMap.Add(key, val);
            }
            memStream.Close();
        }

        public DBShopItem(String strName, String strPath)
            : base(strName, strPath)
        {  
            mkShopWareMap = new Dictionary<UInt32, ShopWare>();
        }

        //从字符串解析
        protected override void ParseData(string strData)
        {
            csv.Table kTable = new csv.Table();
            kTable.InitFromString(strData);
            // Rows are added to the existing map without clearing it. A duplicate shop_ware_code
            // in the table, or a second parse without DoUnload, therefore makes Add throw.
            for (int i = 0; i < kTable.Count; ++i)
            {
                ShopWare kShopWare = new ShopWare();
                kShopWare.shop_ware_code = ParseUI(kTable.Select(i, "shop_ware_code"));
                kShopWare.shop_idx = ParseUS(kTable.Select(i, "shop_idx"));
                kShopWare.ware_type_idx = ParseUI(kTable.Select(i, "ware_type_idx"));
                kShopWare.flags = ParseUI(kTable.Select(i, "flags"));
                // The cell is parsed as an unsigned number and cast straight to PayType, so
                // whatever number it holds becomes the stored value.
                kShopWare.pay_type = (PayType)ParseUI(kTable.Select(i, "pay_type"));
                kShopWare.price = ParseUI(kTable.Select(i, "price"));
                kShopWare.need_vip_level = ParseI_s(kTable.Select(i, "need_vip_level"), 0);
                kShopWare.need_char_level = ParseI_s(kTable.Select(i, "need_char_level"), 0);
                // The column is named limit_buy_amount, while the field is limit_buy_count.
                kShopWare.limit_buy_count = ParseUS_s(kTable.Select(i, "limit_buy_amount"), 0);

                mkShopWareMap.Add(kShopWare.shop_ware_code, kShopWare);
            }
        }

        /// <summary>
        /// Appends each whole ShopWare whose shop_idx matches to the caller's list, which it does
        /// not clear first.
        /// </summary>
        public void GetWareTypeIdxByShopIdx(UInt16 usShopIdx, List<ShopWare> kShopWareList)
        {
            foreach (ShopWare kShopWare in mkShopWareMap.Values)
            {
                if (kShopWare.shop_idx == usShopIdx)
                {
                    kShopWareList.Add(kShopWare);
                }
            }
        }

        public ShopWare GetShopWare(UInt32 shop_ware_code)
        {
            ShopWare kResult;
            // TryGetValue leaves kResult null for an unknown code, so the method returns null in
            // that case.
            mkShopWareMap.TryGetValue(shop_ware_code, out kResult);
            return kResult;
        }

        public override void DoUnload()
        {
            mkShopWareMap.Clear();
        }
    }
}
