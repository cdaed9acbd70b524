/*
 * Holds the gift package table. It is filled either from CSV text through ParseData or from a
 * binary stream through ParseBinaryMemoryStream, and is looked up by key, by target or by type
 * group. SaveToBinaryFile writes the record layout that ParseBinaryMemoryStream reads back, so any
 * change to the fields or their order must be made in both. mItems is the only shared state: the
 * load paths fill it and DoUnload empties it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;

using zenvodor.app;
using zenvodor.app.godhood;
using zenvodor.app.unit;
namespace ly
{   
    public class DBGiftPackage : DBTextResource
    {
        /// <summary>
        /// Keyed by type_idx when built from CSV, and by the id stored in the data when loaded from
        /// a binary stream.
        /// </summary>
        private Dictionary<uint, GiftPackageInfoDB> mItems;

        #region 构造析构
        public DBGiftPackage(string name, string path)
            : base(name, path)
        {
            mItems = new Dictionary<uint, GiftPackageInfoDB>();
        }
        #endregion

        public override void DoUnload()
        {      

            mItems.Clear();
        }

        /// <summary>
        /// Layout is an Int32 record count, then for each record the key, type, target, type_idx,
        /// name, description and an Int32 item count. Each item follows as gift_item_type,
        /// gift_item_idx and amount_value. The reader takes these as UInt32, Int32, byte, UInt32,
        /// string, string, Int32, then byte, UInt32, UInt32, so the field types must keep those
        /// widths.
        /// </summary>
        public override void SaveToBinaryFile()
        {            
            FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);            
            BinaryWriter binWriter = new BinaryWriter(fs, UTF8Encoding.UTF8);

            int package_num = mItems.Count;
            binWriter.Write(package_num);
            foreach (KeyValuePair<uint, GiftPackageInfoDB> kp in mItems)
            {
                uint id = kp.Key;
                GiftPackageInfoDB data = kp.Value;

                binWriter.Write(id);

                binWriter.Write(data.type);
                binWriter.Write(data.target);
                binWriter.Write(data.type_idx);
                binWriter.Write(data.name);
                binWriter.Write(data.description);
                // Every slot of gift_item_info is written, so the stored count is the array
                // length, not the number of filled CSV columns.
                int choice_num = data.gift_item_info.Length;
                binWriter.Write(choice_num);
                for (int i = 0; i < choice_num; i++)
                {
                    binWriter.Write(data.gift_item_info[i].gift_item_type);
                    binWriter.Write(data.gift_item_info[i].gift_item_idx);
                    binWriter.Write(data.gift_item_info[i].amount_value);
                }
            }

            fs.Close();
            binWriter.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }       

        /// <summary>
        /// Replaces the whole table with the records in memStream and closes the stream when done.
        /// Add throws on a repeated key, so each id may appear only once.
        /// </summary>
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (mItems == null)
            {
                mItems = new Dictionary<uint, GiftPackageInfoDB>();
            }
            else
            {
                mItems.Clear();
            }
            
            BinaryReader binReader = new BinaryReader(memStream, UTF8Encoding.UTF8);

            int package_num = binReader.ReadInt32();
            for (int k = 0; k < package_num; k++)
            {
                uint id = binReader.ReadUInt32();

                GiftPackageInfoDB data = new GiftPackageInfoDB();
                data.type = binReader.ReadInt32();
                data.target = binReader.ReadByte();
                data.type_idx = binReader.ReadUInt32();
                data.name = binReader.ReadString();
                data.description = binReader.ReadString();

                int choice_num = binReader.ReadInt32();
                // With a count of zero, the record keeps whatever gift_item_info the
                // GiftPackageInfoDB constructor gave it. An existing array is reused rather than
                // resized, so it needs at least choice_num slots, and only null slots get a new
                // GiftItem.
                if (choice_num > 0)
                {
                    if (data.gift_item_info == null)
                    {
                        data.gift_item_info = new GiftItem[choice_num];
                    }
                    for (int j = 0; j < choice_num; j++)
                    {
                        if (data.gift_item_info[j] == null)
                        {
                            data.gift_item_info[j] = new GiftItem();
                        }
                        data.gift_item_info[j].gift_item_type = binReader.ReadByte();
                        data.gift_item_info[j].gift_item_idx = binReader.ReadUInt32();
                        data.gift_item_info[j].amount_value = binReader.ReadUInt32();
                    }
                }
                mItems.Add(id, data);
            }
            memStream.Close();                           
        }

        protected override void ParseData(string data)
        {
            csv.Table tb = new csv.Table();
            tb.InitFromString(data);
            for (int i = 0, count = tb.Count; i < count; i++)
            {
                GiftPackageInfoDB item = new GiftPackageInfoDB();               
            
                item.type_idx   = ParseUI_s(tb.Select(i, "type_idx"));
                // type is the thousands group of type_idx: 12005 / 1000 gives 12, which
                // GetAllGiftsByTypeID matches against.
                item.type       = (int)(item.type_idx / 1000);
                item.target     = ParseBT_s(tb.Select(i, "target"));
                item.name   = tb.Select(i, "name");
                item.description   = tb.Select(i, "description");
                // Columns gift_item_type_0 to _7 go into gift_item_info by index, so the array
                // must already exist with at least eight slots.
                for (int j = 0; j < 8; ++j)
                {
                    item.gift_item_info[j] = new GiftItem();
                    item.gift_item_info[j].gift_item_type   = ParseBT_s(tb.Select(i, "gift_item_type_" + j));
                    item.gift_item_info[j].gift_item_idx    = ParseUI_s(tb.Select(i, "gift_item_idx_" + j));
                    item.gift_item_info[j].amount_value     = ParseUI_s(tb.Select(i, "amount_value_" + j));
                }

                // A row repeating a type_idx is dropped, and the first row read is kept.
                if (!mItems.ContainsKey(item.type_idx))
                {
                    mItems.Add(item.type_idx, item);
                }
            }
        }

        public GiftPackageInfoDB GetGiftPackageInfo(uint id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }

        /// <summary>
        /// Builds a new dictionary keyed by type_idx, so callers may change it without touching
        /// mItems, though the GiftPackageInfoDB objects are shared.
        /// </summary>
        public Dictionary<uint, GiftPackageInfoDB> GetAllGiftsByTarget(byte id)
        {
            Dictionary<uint, GiftPackageInfoDB> result = new Dictionary<uint, GiftPackageInfoDB>();

            foreach (GiftPackageInfoDB packageInfo in mItems.Values)
            {
                if (id == packageInfo.target)
                {
                    result.Add(packageInfo.type_idx, packageInfo);
                }
            }

            return result;
        }

        /// <summary>
        /// Compares against type, the type_idx / 1000 group, not against type_idx itself; type 12
        /// returns every package with type_idx 12000 to 12999.
        /// </summary>
        public Dictionary<uint, GiftPackageInfoDB> GetAllGiftsByTypeID(uint type)
        {
            Dictionary<uint, GiftPackageInfoDB> result = new Dictionary<uint, GiftPackageInfoDB>();

            foreach (GiftPackageInfoDB packageInfo in mItems.Values)
            {
                if (type == packageInfo.type)
                {
                    result.Add(packageInfo.type_idx, packageInfo);
                }
            }

            return result;
        }
    }            
}
