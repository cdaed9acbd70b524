/*
 * Holds raffle entries keyed by their byte id, filled from a CSV table or a binary cache, and
 * looks them up by id, by type, or by type and item id together. The cache is an Int32 count
 * followed, for each entry, by a UInt32 key, then id, item_id, type and desc.
 * ParseBinaryMemoryStream reads that sequence back in the same order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using csv;

namespace ly
{
    public class DBRaffle : DBTextResource
    {
        [Serializable]
        public class RaffleData
        {
            public Byte id;
            public UInt32 item_id;
            public Byte type;
            public String desc;
        }

        /// <summary>
        /// Keys come from the byte id, so after a table parse they range from 0 to 255.
        /// </summary>
        private Dictionary<UInt32, RaffleData> mRaffles;

        public override void SaveToBinaryFile()
        {
            System.IO.FileStream memStream = new System.IO.FileStream(mDBBinaryFileName,
                   System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(memStream, System.Text.Encoding.UTF8);

            Int32 count = mRaffles.Count;
            binWriter.Write(count);
            foreach (KeyValuePair<UInt32, RaffleData> pair in mRaffles)
            {
                UInt32 key = pair.Key;
                RaffleData val = pair.Value;
                // Each entry takes 10 fixed bytes (key 4, id 1, item_id 4, type 1) plus the
                // length-prefixed desc.
                binWriter.Write(key);
                binWriter.Write(val.id);
                binWriter.Write(val.item_id);
                binWriter.Write(val.type);
                binWriter.Write(val.desc);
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
            if (null == mRaffles)
            {
                mRaffles = new Dictionary<uint, RaffleData>();
            }
            else
            {
                mRaffles.Clear();
            }
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(memStream, System.Text.Encoding.UTF8);
            int length = binReader.ReadInt32();
            for (int i = 0; i < length; ++i)
            {
                uint key = binReader.ReadUInt32();

                RaffleData val = new RaffleData();
                val.id = binReader.ReadByte();
                val.item_id = binReader.ReadUInt32();
                val.type = binReader.ReadByte();
                val.desc = binReader.ReadString();

                // A repeated key makes Add throw and ends the load.
                mRaffles.Add(key, val);
            }
            memStream.Close();
        }

        public RaffleData GetRaffle(UInt32 id)
        {
            RaffleData kResult = null;
            mRaffles.TryGetValue(id, out kResult);
            return kResult;
        }

        /// <summary>
        /// Scans every entry and returns a new list, empty when no entry has the type. The list
        /// follows dictionary enumeration order.
        /// </summary>
        public List<RaffleData> GetRaffleByType(Byte type)
        {
            List<RaffleData> kResult = new List<RaffleData>();
            RaffleData kData;
            foreach (uint key in mRaffles.Keys)
            {
                kData = mRaffles[key];
                if (kData.type == type)
                {
                    kResult.Add(kData);
                }
            }
            return kResult;
        }

        /// <summary>
        /// Returns id % 100 for the first entry matching both type and item_id, so an id of 203
        /// gives 3. With byte ids the result ranges from 0 to 99, and -1 means no match.
        /// </summary>
        public Int32 GetIndexByItemId(Byte type, UInt32 item_id)
        {
            RaffleData kData;
            foreach (uint key in mRaffles.Keys)
            {
                kData = mRaffles[key];
                if (type == kData.type && item_id == kData.item_id)
                {
                    return kData.id % 100;
                }
            }

            return -1;
        }

        public DBRaffle(String strName, String strPath)
            : base(strName, strPath)
        {  
            mRaffles = new Dictionary<UInt32, RaffleData>();
        }

        
        public override void DoUnload()
        {
            mRaffles.Clear();
        }

        //从字符串解析
        protected override void ParseData(string strData)
        {
            csv.Table kTable = new csv.Table();
            kTable.InitFromString(strData);
            // Replaces the map created in the constructor.
            mRaffles = new Dictionary<UInt32, RaffleData>();
            for (int i = 0; i < kTable.Count; ++i)
            {
                RaffleData info = new RaffleData();
                // A bad or empty id cell parses to 0.
                byte.TryParse(kTable.Select(i, "id"), out info.id);
                uint.TryParse(kTable.Select(i, "item_id"), out info.item_id);
                byte.TryParse(kTable.Select(i, "type"), out info.type);
                info.desc = kTable.Select(i, "desc");
                // Indexer assignment lets a later row with the same id replace an earlier one
                // instead of throwing. As a result, all rows with unparsable ids collapse onto key
                // 0.
                mRaffles[info.id] = info;
            }
        }
    }
}
