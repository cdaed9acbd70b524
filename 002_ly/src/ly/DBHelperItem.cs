/*
 * Stores helper item entries keyed by id, each with a target, a required level and four text
 * fields. It is filled from CSV text by ParseData or from a binary stream by
 * ParseBinaryMemoryStream and saved by SaveToBinaryFile. The binary layout is fixed by the order
 * of the writes and reads, which must stay in step. GetHelperItemInfo returns null for unknown
 * ids, and GetAllHelperItem shares the live dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ly
{
    [System.Serializable]
    public class HelperItemInfo
    {
        public uint id;
        public uint target;
        /// <summary>
        /// This field is signed, unlike id and target, so it is written and read as Int32 and
        /// parsed with ParseI_s.
        /// </summary>
        public int need_level;
        public string name;
        public string description;
        public string function;
        public string icon;
    }

    public class DBHelperItem : DBTextResource
    {
        private Dictionary<uint, HelperItemInfo> mItems;

        public DBHelperItem(string name, string path) : base(name, path)
        {
            mItems = new Dictionary<uint, HelperItemInfo>();
        }

        public override void DoUnload()
        {
            mItems.Clear();
        }

        public override void SaveToBinaryFile()
        {
            FileStream stream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter bw = new BinaryWriter(stream, Encoding.UTF8);

            int count = mItems.Count;
            // Layout: an Int32 count, then per entry the UInt32 key, UInt32 id, UInt32 target and
            // Int32 need_level, followed by name, description, function and icon as
            // length-prefixed UTF-8 strings. The key is the id again.
            bw.Write(count);

            //写入物品数据到二进制文件, 注意数据类型
            foreach (KeyValuePair<uint, HelperItemInfo> vk in mItems)
            {
                uint kUI = vk.Key;
                HelperItemInfo item = vk.Value;//引用

                //写入ID,这里注意如果 ID是 byte 类型,那么这里写入 byte 类型
                bw.Write(kUI);

                //写入相应的数据
                bw.Write(item.id);
                bw.Write(item.target);
                bw.Write(item.need_level);
                bw.Write(item.name);
                bw.Write(item.description);
                bw.Write(item.function);
                // Each of the four strings must be non-null here, because
                // BinaryWriter.Write(string) throws on null.
                bw.Write(item.icon);
            }

            stream.Close();
            bw.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {

        }

        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // The dictionary is reused when it exists, so a binary load replaces earlier rows
            // instead of adding to them.
            if (mItems == null)
            {
                mItems = new Dictionary<uint, HelperItemInfo>();
            }
            else
            {
                mItems.Clear();
            }
            BinaryReader br = new BinaryReader(memStream, Encoding.UTF8);

            int count = br.ReadInt32();
            //逐个读出
            for (int i = 0; i < count; i++)
            {
                //Key
                uint kUI = br.ReadUInt32();

                //Value
                HelperItemInfo item = new HelperItemInfo();

                item.id = br.ReadUInt32();
                item.target = br.ReadUInt32();
                item.need_level = br.ReadInt32();
                item.name = br.ReadString();
                item.description = br.ReadString();
                item.function = br.ReadString();
                item.icon = br.ReadString();

                mItems.Add(kUI, item);
            }
            memStream.Close();
        }

        protected override void ParseData(string data)
        {
            csv.Table table = new csv.Table();
            table.InitFromString(data);
            for (int i = 0; i < table.Count; i++)
            {
                HelperItemInfo item = new HelperItemInfo();

                item.id = ParseUI_s(table.Select(i, "id"), 0);
                item.target = ParseUI_s(table.Select(i, "target"), 0);
                item.name = table.Select(i, "name");
                item.description = table.Select(i, "description");
                // A literal backslash followed by n in the cell becomes a real line break, so
                // descriptions can span lines; the other text columns keep their raw text.
                item.description = item.description.Replace("\\n", "\n");
                item.function = table.Select(i, "function");
                item.icon = table.Select(i, "icon");
                item.need_level = ParseI_s(table.Select(i, "need_level"), 0);

                // Add throws on a duplicate id, including ids left from an earlier parse, since
                // nothing clears the dictionary first.
                mItems.Add(item.id, item);
            }
            table.Clear();
        }

        public HelperItemInfo GetHelperItemInfo(uint id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }

        public Dictionary<uint, HelperItemInfo> GetAllHelperItem()
        {
            return mItems;
        }
    }
}
