/*
 * Stores helper entries, each an id and a name, in a dictionary keyed by id. It is filled from CSV
 * text by ParseData or from a binary stream by ParseBinaryMemoryStream and saved by
 * SaveToBinaryFile, with the reader and writer sharing one fixed field order. GetAllHelper hands
 * out the live dictionary, so callers see later reloads and any clearing done by DoUnload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ly
{
    [System.Serializable]
    public class HelperInfo
    {
        public uint id;
        public string name;
    }

    public class DBHelper : DBTextResource
    {
        private Dictionary<uint, HelperInfo> mItems;

        public DBHelper(string name, string path) : base(name, path)
        {
            mItems = new Dictionary<uint, HelperInfo>();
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
            // Layout: an Int32 count, then per entry the UInt32 key, the UInt32 id and a
            // length-prefixed UTF-8 name. The key equals the id, so the id is stored twice.
            bw.Write(count);

            //写入物品数据到二进制文件, 注意数据类型
            foreach (KeyValuePair<uint, HelperInfo> vk in mItems)
            {
                uint kUI = vk.Key;
                HelperInfo item = vk.Value;//引用

                //写入ID,这里注意如果 ID是 byte 类型,那么这里写入 byte 类型
                bw.Write(kUI);

                //写入相应的数据
                bw.Write(item.id);
                // A null name would make BinaryWriter.Write throw, so each saved entry needs a
                // name.
                bw.Write(item.name);
            }

            stream.Close();
            bw.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {

        }

        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (mItems == null)
            {
                mItems = new Dictionary<uint, HelperInfo>();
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
                HelperInfo item = new HelperInfo();

                item.id = br.ReadUInt32();
                item.name = br.ReadString();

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
                HelperInfo item = new HelperInfo();

                item.id = ParseUI_s(table.Select(i, "id"), 0);
                item.name = table.Select(i, "name");

                // Add throws on a repeated id. Since the dictionary is not cleared here, parsing
                // again without DoUnload throws on the first id that is already loaded.
                mItems.Add(item.id, item);
            }
            table.Clear();
        }

        public HelperInfo GetHelperInfo(uint id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }

        public Dictionary<uint, HelperInfo> GetAllHelper()
        {
            // Returns the dictionary itself, not a copy, so changes made by the caller change this
            // table.
            return mItems;
        }
    }
}
