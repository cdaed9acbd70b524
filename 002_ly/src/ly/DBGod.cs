/*
 * Holds god records keyed by a byte type_idx, built from CSV text by ParseData or from binary data
 * by ParseBinaryMemoryStream, and read through GetGodInfoDB. SaveToBinaryFile and
 * ParseBinaryMemoryStream share one record layout, so a field must be added or moved in both
 * together.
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
    public class DBGod : DBTextResource
    {
        /// <summary>
        /// Byte keys limit the table to 256 distinct ids, 0 to 255.
        /// </summary>
        private Dictionary<byte, GodInfoDB> mItems;       

        #region 构造析构
        public DBGod(string name, string path)
            : base(name, path)
        {           
            mItems = new Dictionary<byte, GodInfoDB>();            
        }
        #endregion        

        public override void DoUnload()
        {      
            mItems.Clear();            
        }

        /// <summary>
        /// Writes an Int32 count, then for each record the byte key, type_idx, name, icon, rate,
        /// pray_fail_rate, pray_cost, pray_back, vp and drop_idx. The reader takes these as byte,
        /// byte, string, string, UInt16, UInt16, UInt32, UInt32, byte and UInt32, so the field
        /// types must keep those widths.
        /// </summary>
        public override void SaveToBinaryFile()
        {           
            FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);            
            BinaryWriter binWriter = new BinaryWriter(fs, UTF8Encoding.UTF8);

            int num = mItems.Count;
            binWriter.Write(num);
            foreach (KeyValuePair<byte, GodInfoDB> kp in mItems)
            {
                byte id = kp.Key;
                GodInfoDB data = kp.Value;

                binWriter.Write(id);

                binWriter.Write(data.type_idx);
                binWriter.Write(data.name);
                binWriter.Write(data.icon);
                binWriter.Write(data.rate);
                binWriter.Write(data.pray_fail_rate);
                binWriter.Write(data.pray_cost);
                binWriter.Write(data.pray_back);
                binWriter.Write(data.vp);
                binWriter.Write(data.drop_idx);
            }           
            fs.Close();
            binWriter.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }      

        /// <summary>
        /// Empties the table before reading, so loading replaces the data rather than merging it,
        /// and closes memStream at the end. A key seen twice makes Add throw.
        /// </summary>
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {                       
            if (mItems == null)
            {
                mItems = new Dictionary<byte, GodInfoDB>();
            }
            else
            {
                mItems.Clear();
            }
            
            BinaryReader binReader = new BinaryReader(memStream, UTF8Encoding.UTF8);

            int num = binReader.ReadInt32();
            for (int k = 0; k < num; k++)
            {
                byte id = binReader.ReadByte();                

                GodInfoDB data = new GodInfoDB();              
                data.type_idx   = binReader.ReadByte();
                data.name       = binReader.ReadString();
                data.icon       = binReader.ReadString();
                data.rate       = binReader.ReadUInt16();
                data.pray_fail_rate = binReader.ReadUInt16();
                data.pray_cost  = binReader.ReadUInt32();
                data.pray_back  = binReader.ReadUInt32();
                data.vp         = binReader.ReadByte();
                data.drop_idx   = binReader.ReadUInt32();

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
                GodInfoDB item = new GodInfoDB();

                // type_idx is parsed into a byte and used as the key, so sheet values must fit in
                // 0 to 255.
                item.type_idx   = ParseBT_s(tb.Select(i, "type_idx"));
                item.name       = tb.Select(i, "name");
                item.icon       = tb.Select(i, "icon");
                item.rate       = ParseUS_s(tb.Select(i, "rate"));
                item.pray_fail_rate = ParseUS_s(tb.Select(i, "pray_fail_rate"));
                item.pray_cost  = ParseUI_s(tb.Select(i, "pray_cost"));
                item.pray_back  = ParseUI_s(tb.Select(i, "pray_back"));                
                item.vp         = ParseBT_s(tb.Select(i, "vp"));
                item.drop_idx   = ParseUI_s(tb.Select(i, "drop_idx"));

                // A repeated type_idx keeps the first row and drops the later ones.
                if (!mItems.ContainsKey(item.type_idx))
                {
                    mItems.Add(item.type_idx, item);
                }
            }
            
            // The CSV table is only needed while parsing; the records now live in mItems.
            tb.Clear();
        }

        /// <summary>
        /// Returns null for an unknown id, so callers must check the result before using it.
        /// </summary>
        public GodInfoDB GetGodInfoDB(byte id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }
    }
}
