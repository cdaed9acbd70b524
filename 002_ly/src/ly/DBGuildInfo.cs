/*
 * Holds guild rows keyed by a single byte level, filled either from CSV text through ParseData or
 * from a binary stream through ParseBinaryMemoryStream, and written back by SaveToBinaryFile. The
 * stream carries no field tags, so the writer and the reader must keep the same field order and
 * widths. GetGuildTypeInfoByLevel answers from whatever the last fill left in mItems, and DoUnload
 * empties it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

using zenvodor.app;
using zenvodor.app.guild;

namespace ly
{
    public class DBGuildInfo : DBTextResource
    {
        /// <summary>
        /// Keyed by the row's level, so it can hold at most 256 entries.
        /// </summary>
        private Dictionary<byte, GuildTypeInfoDB> mItems;

        public override void SaveToBinaryFile()
        {
            FileStream stream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter bw = new BinaryWriter(stream, Encoding.UTF8);

            int count = mItems.Count;
            // Layout: an Int32 count, then per entry the byte key, the byte level, two Int32
            // requirements and a UInt16 member cap, 12 bytes each; three entries make 4 + 36 = 40
            // bytes.
            bw.Write(count);

            foreach (KeyValuePair<byte, GuildTypeInfoDB> vk in mItems)
            {
                byte kUI = vk.Key;
                GuildTypeInfoDB item = vk.Value; //引用

                bw.Write(kUI);

                bw.Write(item.level);
                bw.Write(item.levelup_require_exp);
                bw.Write(item.levelup_require_fund);
                bw.Write(item.max_have_member_count);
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
                mItems = new Dictionary<byte, GuildTypeInfoDB>();
            }
            else
            {
                mItems.Clear();
            }
            BinaryReader br = new BinaryReader(memStream, Encoding.UTF8);
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                byte kUI = br.ReadByte();
                GuildTypeInfoDB item = new GuildTypeInfoDB();

                item.level = br.ReadByte();
                item.levelup_require_exp = br.ReadInt32();
                item.levelup_require_fund = br.ReadInt32();
                item.max_have_member_count = br.ReadUInt16();

                // Add throws on a key repeated in the stream, unlike ParseData, which skips
                // repeats.
                mItems.Add(kUI, item);
            }
            memStream.Close();
        }

        public DBGuildInfo(string name, string path)
            : base(name, path)
        {
            mItems = new Dictionary<byte, GuildTypeInfoDB>();
        }

        public override void DoUnload()
        {
            mItems.Clear();
        }

        protected override void ParseData(string data)
        {
            csv.Table table = new csv.Table();
            table.InitFromString(data);
            for (int i = 0; i < table.Count; i++)
            {
                GuildTypeInfoDB item = new GuildTypeInfoDB();

                item.level = ParseBT_s(table.Select(i, "level"), 0);
                item.levelup_require_exp = ParseI_s(table.Select(i, "require_exp"), 0);
                item.levelup_require_fund = ParseI_s(table.Select(i, "require_fund"), 0);
                item.max_have_member_count = ParseUS_s(table.Select(i, "max_have_member_count"), 0);
                // A later row whose level is already stored is dropped silently, so the first row
                // for a level wins. Rows from an earlier fill also stay and win, since the
                // dictionary is not cleared here.
                if(!mItems.ContainsKey(item.level))
                {
                    mItems.Add(item.level, item);
                }
            }

            table.Clear();
        }

        public GuildTypeInfoDB GetGuildTypeInfoByLevel(byte level)
        {
            if (mItems.ContainsKey(level))
            {
                return mItems[level];
            }
            return null;
        }
    }
}
