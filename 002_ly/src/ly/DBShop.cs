/*
 * Holds shop definitions keyed by shop_idx, built from a CSV table or a binary cache, and answers
 * lookups by id or by shop type. The cache is an Int32 count followed, for each entry, by the
 * UInt16 key, shop_idx, shop_type as an Int32, four length-prefixed strings and the isLimit flag.
 * ParseBinaryMemoryStream reads that sequence back in the same order. The map is created in the
 * constructor, so queries made before any load return empty results or null.
 */
using System;
using System.Collections.Generic;
using csv;
using zenvodor.app.shop;

namespace ly
{
    public class DBShop : DBTextResource
    {
        [Serializable]
        public class ShopData
        {
            public UInt16 shop_idx;
            public ShopType shop_type;
            public string name;
            public string description;
            public string expire_time;
            public string param;
            public bool isLimit;
        }

        /// <summary>
        /// For rows parsed from the table, the key equals shop_idx.
        /// </summary>
        private Dictionary<UInt16, ShopData> mkShopDataMap;

        public override void SaveToBinaryFile()
        {
            System.IO.FileStream memStream = new System.IO.FileStream(mDBBinaryFileName,
                   System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(memStream, System.Text.Encoding.UTF8);

            Int32 count = mkShopDataMap.Count;
            binWriter.Write(count);
            foreach (KeyValuePair<UInt16, ShopData> pair in mkShopDataMap)
            {
                UInt16 key = pair.Key;
                ShopData val = pair.Value;
                binWriter.Write(key);
                binWriter.Write(val.shop_idx);
                // The enum is written as an Int32 and cast back on read, so cached numbers keep
                // their meaning only while ShopType keeps its values.
                binWriter.Write((Int32)val.shop_type);
                binWriter.Write(val.name);
                binWriter.Write(val.description);
                binWriter.Write(val.expire_time);
                binWriter.Write(val.param);
                binWriter.Write(val.isLimit);
            }
            memStream.Close();
            binWriter.Close();

        }

        public override void ParseBinaryFile(string binaryFileName)
        {
         
        }

        public override void ParseBinaryMemoryStream(System.IO.MemoryStream memStream)
        {
            // Reuses and clears the map, so a reload replaces earlier entries.
            if (null == mkShopDataMap)
            {
                mkShopDataMap = new Dictionary<UInt16, ShopData>();
            }
            else
            {
                mkShopDataMap.Clear();
            }
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(memStream, System.Text.Encoding.UTF8);
            int length = binReader.ReadInt32();
            for (int i = 0; i < length; ++i)
            {
                UInt16 key = binReader.ReadUInt16();

                ShopData val = new ShopData();
                val.shop_idx = binReader.ReadUInt16();
                val.shop_type = (ShopType)binReader.ReadInt32();
                val.name = binReader.ReadString();
                val.description = binReader.ReadString();
                val.expire_time = binReader.ReadString();
                val.param = binReader.ReadString();
                val.isLimit = binReader.ReadBoolean();
                // A repeated key makes Add throw and ends the load.
                mkShopDataMap.Add(key, val);
            }
            // Closes the stream passed in.
            memStream.Close();
        }

        public DBShop(String strName, String strPath)
            : base(strName, strPath)
        {  
            mkShopDataMap = new Dictionary<UInt16, ShopData>();
        }

        //从字符串解析
        protected override void ParseData(string strData)
        {
            csv.Table kTable = new csv.Table();
            kTable.InitFromString(strData);
            // Rows are added to the existing map without clearing it. A duplicate shop_idx, or a
            // second parse without DoUnload, therefore makes Add throw at the first repeated key.
            for (int i = 0; i < kTable.Count; ++i)
            {
                ShopData kShopData = new ShopData();
                kShopData.shop_idx = ParseUS(kTable.Select(i, "shop_idx"));
                kShopData.shop_type = (ShopType)ParseBT(kTable.Select(i, "shop_type"));
                kShopData.name = kTable.Select(i, "name");
                kShopData.description = kTable.Select(i, "description");
                kShopData.expire_time = kTable.Select(i, "expire_time");
                kShopData.param = kTable.Select(i, "param");
                // Only the exact text "1" marks a time-limited shop; "01" or " 1" give false.
                kShopData.isLimit = kTable.Select(i, "time_limit") == "1";
                mkShopDataMap.Add(kShopData.shop_idx, kShopData);
            }
        }

        /// <summary>
        /// Copies the keys into a new list, so callers can change it without touching the map.
        /// </summary>
        public List<UInt16> GetAllShopID()
        {
            List<UInt16> kList = new List<ushort>();
            foreach (UInt16 nId in mkShopDataMap.Keys)
            {
                kList.Add(nId);
            }
            return kList;
        }

        /// <summary>
        /// Appends matches to the caller's list without clearing it first, so items already in the
        /// list stay there.
        /// </summary>
        public void GetAllShopByType(ShopType eType, List<ShopData> kShopDataList)
        {
            foreach (ShopData kShopData in mkShopDataMap.Values)
            {
                if (kShopData.shop_type == eType)
                {
                    kShopDataList.Add(kShopData);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public ShopData GetShopDataByID(UInt16 id)
        {
            if (mkShopDataMap.ContainsKey(id))
            {
                return mkShopDataMap[id];
            }
            return null;
        }

        public override void DoUnload()
        {
            mkShopDataMap.Clear();
        }
    }
}
