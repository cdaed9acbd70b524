/*
 * Loads guild skill rows keyed by a uint skill index, either from CSV text via ParseData or from a
 * binary stream via ParseBinaryMemoryStream, and writes them out with SaveToBinaryFile. The binary
 * form holds each key followed by six uint requirement and link fields, in one fixed order that
 * the reader and writer share. GetSkillInfo answers from whichever fill ran last and returns null
 * for unknown indices.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

using zenvodor.app;
using zenvodor.app.guild;

namespace ly
{
    public class DBGuildSkill : DBTextResource
    {
        /// <summary>
        /// The key is the skill_idx each row was parsed with; the binary form stores that index
        /// only as the key.
        /// </summary>
        private Dictionary<uint, GuildSkillInfoDB> mItems;

        public override void SaveToBinaryFile()
        {
            FileStream stream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter bw = new BinaryWriter(stream, Encoding.UTF8);

            int count = mItems.Count;
            bw.Write(count);

            //写入物品数据到二进制文件, 注意数据类型
            foreach (KeyValuePair<uint, GuildSkillInfoDB> vk in mItems)
            {
                uint kUI = vk.Key;
                GuildSkillInfoDB item = vk.Value; //引用

                // Each entry is seven UInt32 values, 28 bytes, after a 4-byte count. The field
                // order here must match the reads in ParseBinaryMemoryStream exactly, since no
                // tags are stored.
                bw.Write(kUI);

                bw.Write(item.research_require_fund);
                bw.Write(item.research_require_level);
                bw.Write(item.learn_require_silver);
                bw.Write(item.learn_require_contribute);
                bw.Write(item.learn_require_honor);

                bw.Write(item.next_skill_idx);
            }

            stream.Close();
            bw.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
            
        }

        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // Clearing first makes a binary load replace any rows from an earlier CSV or binary
            // fill.
            if (mItems == null)
            {
                mItems = new Dictionary<uint, GuildSkillInfoDB>();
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
                GuildSkillInfoDB item = new GuildSkillInfoDB();

                item.research_require_fund = br.ReadUInt32();
                item.research_require_level = br.ReadUInt32();
                item.learn_require_silver = br.ReadUInt32();
                item.learn_require_contribute = br.ReadUInt32();
                item.learn_require_honor = br.ReadUInt32();

                item.next_skill_idx = br.ReadUInt32();

                // Add throws if the stream holds the same key twice.
                mItems.Add(kUI, item);
            }
            memStream.Close();
        }

        public DBGuildSkill(string name, string path)
            : base(name, path)
        {
            mItems = new Dictionary<uint, GuildSkillInfoDB>();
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
                GuildSkillInfoDB item = new GuildSkillInfoDB();

                item.skill_idx = ParseUI_s(table.Select(i, "skill_idx"), 0);
                item.research_require_fund = ParseUI_s(table.Select(i, "research_require_fund"), 0);
                item.research_require_level = ParseUI_s(table.Select(i, "research_require_level"), 0);
                // The columns are read in a different order from the binary fields; only the
                // binary layout depends on order.
                item.learn_require_honor = ParseUI_s(table.Select(i, "learn_require_honor"), 0);
                item.learn_require_contribute = ParseUI_s(table.Select(i, "learn_require_contribute"), 0);
                item.learn_require_silver = ParseUI_s(table.Select(i, "learn_require_silver"), 0);
                item.next_skill_idx = ParseUI_s(table.Select(i, "next_skill_idx"), 0);

                // For a repeated skill_idx the first row is kept. Because the dictionary is not
                // cleared here, rows from an earlier fill also win over new rows with the same
                // index.
                if (!mItems.ContainsKey(item.skill_idx))
                {
                    mItems.Add(item.skill_idx, item); //直接插入
                }
            }
        }

        public GuildSkillInfoDB GetSkillInfo(uint id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }
    
    }
}
