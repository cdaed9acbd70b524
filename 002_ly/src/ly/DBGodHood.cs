/*
 * Holds godhood type records keyed by a uint type_idx, built from CSV text in ParseData or from
 * binary data in ParseBinaryMemoryStream, and fetched with GetGodhoodTypeInfo. Here the per-record
 * binary layout belongs to GodhoodTypeInfo. This class writes only the count and each key, and
 * hands the writer or reader to the record for the rest, so WriteIntoWritter and ReadFromReader
 * must stay symmetric.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;

using zenvodor;
using zenvodor.app;
using zenvodor.app.godhood;
using zenvodor.app.unit;
namespace ly
{      
    public class DBGodHood : DBTextResource
    {
        private Dictionary<uint, GodhoodTypeInfo> mItems;

        #region 写入
        /// <summary>
        /// Layout is an Int32 count, then for each record the UInt32 key followed by whatever
        /// WriteIntoWritter emits for it.
        /// </summary>
        public override void SaveToBinaryFile()
        {           
            FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);            
            BinaryWriter binWriter = new BinaryWriter(fs, UTF8Encoding.UTF8);

            int num = mItems.Count;
            binWriter.Write(num);
            foreach (KeyValuePair<uint, GodhoodTypeInfo> kp in mItems)
            {
                uint                type_idx    = kp.Key;
                GodhoodTypeInfo     data        = kp.Value;

                binWriter.Write(type_idx);
                data.WriteIntoWritter(ref binWriter);
            }

            fs.Close();
            binWriter.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }      

        /// <summary>
        /// Clears the table, then for each record reads the key and lets a new GodhoodTypeInfo
        /// consume its own bytes. If ReadFromReader reads more or fewer bytes than WriteIntoWritter
        /// wrote, every later key is read from the wrong offset. Closes memStream when done, and a
        /// repeated key makes Add throw.
        /// </summary>
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {            
            if (mItems == null)
            {
                mItems = new Dictionary<uint, GodhoodTypeInfo>();
            }
            else
            {
                mItems.Clear();
            }
            
            BinaryReader binReader = new BinaryReader(memStream, UTF8Encoding.UTF8);

            int num = binReader.ReadInt32();
            for (int k = 0; k < num; k++)
            {
                uint type_idx = binReader.ReadUInt32();

                GodhoodTypeInfo data     = new GodhoodTypeInfo();
                data.ReadFromReader(ref binReader);
                mItems.Add(type_idx, data);
            }

            memStream.Close();               
        }
        #endregion
        #region 构造析构
        public DBGodHood(string name, string path)
            : base(name, path)
        {            
            mItems          = new Dictionary<uint, GodhoodTypeInfo>();            
        }
        #endregion 

        public override void DoUnload()
        {            
            
            mItems.Clear();
        }

        protected override void ParseData(string data)
        {
            csv.Table tb = new csv.Table();
            tb.InitFromString(data);
            for (int i = 0, count = tb.Count; i < count; i++)
            {
                GodhoodTypeInfo item = new GodhoodTypeInfo();

                item.type_idx       = ParseUI_s(tb.Select(i, "type_idx"));
                item.name           = tb.Select(i, "name");
                item.icon           = tb.Select(i, "icon");
                item.effect_prefix  = tb.Select(i, "effect_prefix");
                item.godhood_type   = ParseBT_s(tb.Select(i, "godhood_type"));
                item.godhood_level  = ParseBT_s(tb.Select(i, "godhood_level"));
                item.quality        = ParseBT_s(tb.Select(i, "quality"));
                item.base_exp       = ParseUI_s(tb.Select(i, "base_exp"));
                item.max_exp        = ParseUI_s(tb.Select(i, "max_exp"));
                
                // There are two fixed attribute slots, with columns suffixed _0 and _1.
                // static_attribute is assigned by index, not created here, so it must already hold
                // at least two entries.
                for (byte attr_idx = 0; attr_idx < 2; attr_idx++)
                {
                    string str = "static_attribute_mod_idx_" + attr_idx;
                    item.static_attribute[attr_idx].mod_idx = ParseBT_s(tb.Select(i, str));

                    str = "static_attribute_value_" + attr_idx;
                    item.static_attribute[attr_idx].value = ParseI_s(tb.Select(i, str));

                    str = "static_attribute_value_type_" + attr_idx;
                    item.static_attribute[attr_idx].value_type = ParseBT_s(tb.Select(i, str));
                }
                
                // A row repeating a type_idx is dropped, and the first one read is kept.
                if (!mItems.ContainsKey(item.type_idx))
                {
                    mItems.Add(item.type_idx, item);
                }
            }
            
            tb.Clear();
        }
        
        /// <summary>
        /// Returns null when the id is unknown.
        /// </summary>
        public GodhoodTypeInfo GetGodhoodTypeInfo(uint id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }
    }        
}
