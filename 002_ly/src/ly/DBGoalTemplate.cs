using System;
using System.Collections.Generic;
using System.IO;
using csv;

namespace ly
{
    [System.Serializable]
    public class GoalTemplateInfo
    {
        public uint goal_idx;
        public uint goal_data_type;
        //--条件--
        public uint require_process;
        public uint require_amount;
        //--门槛--
        public uint item_type_0;
        public uint item_idx_0;
        public uint amount_value_0;
        public uint item_type_1;
        public uint item_idx_1;
        public uint amount_value_1;
        public uint item_type_2;
        public uint item_idx_2;
        public uint amount_value_2;
        public uint item_type_3;
        public uint item_idx_3;
        public uint amount_value_3;
        //--描述--
        public string description;
    }
    /// <summary>
    /// Goal templates keyed by goal_idx. Each has up to four item slots of type, idx and amount; a
    /// missing text cell becomes 0.
    /// </summary>
    public class DBGoalTemplate : DBTextResource
    {

        public DBGoalTemplate(string name, string path)
            : base(name, path)
        {
            mItems = new Dictionary<uint, GoalTemplateInfo>();
        }

        //BEG_ADD_ACH
        //--------------------------------------------------------------------
        public override void DoUnload()
        {
            mItems.Clear();
        }
        //SaveToBinaryFile
        public override void SaveToBinaryFile()
        {
            FileStream fileStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            System.IO.BinaryWriter writer = new BinaryWriter(fileStream, System.Text.Encoding.UTF8);

            int type_count = mItems.Count;
            writer.Write(type_count);

            foreach (var item in mItems)
            {
                UInt32 ID = item.Key;
                GoalTemplateInfo info = item.Value;
                // The key is written separately from goal_idx. The binary reader keys on it, so
                // both must agree with the text path, which keys on goal_idx.
                writer.Write(ID);
                writer.Write(info.goal_idx);
                writer.Write(info.goal_data_type);
                writer.Write(info.require_process);
                writer.Write(info.require_amount);
                writer.Write(info.item_type_0);
                writer.Write(info.item_idx_0);
                writer.Write(info.amount_value_0);
                writer.Write(info.item_type_1);
                writer.Write(info.item_idx_1);
                writer.Write(info.amount_value_1);
                writer.Write(info.item_type_2);
                writer.Write(info.item_idx_2);
                writer.Write(info.amount_value_2);
                writer.Write(info.item_type_3);
                writer.Write(info.item_idx_3);
                writer.Write(info.amount_value_3);
                // BinaryWriter.Write(string) throws on null, so every row needs a description
                // value.
                writer.Write(info.description);
            }
            fileStream.Close();
            writer.Close();
        }
        public override void ParseBinaryFile(string binaryFileName)
        {

        }
        //ParseBinaryMemoryStream
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // Reloading replaces all entries. The null branch covers a stream parsed before the
            // constructor's dictionary exists.
            if (mItems != null)
            {
                mItems.Clear();
            }
            else
            {
                mItems = new Dictionary<uint, GoalTemplateInfo>();
            }

            BinaryReader reader = new BinaryReader(memStream, System.Text.Encoding.UTF8);

            // Example: 3 goals give 4 + 3 × (4 + 68 + description bytes) bytes. 68 is 17 fields of
            // 4 bytes each.
            int item_count = reader.ReadInt32();

            for (int i = 0; i < item_count; ++i)
            {

                UInt32 Id = reader.ReadUInt32();

                GoalTemplateInfo info = new GoalTemplateInfo();

                info.goal_idx = reader.ReadUInt32();
                info.goal_data_type = reader.ReadUInt32();
                info.require_process = reader.ReadUInt32();
                info.require_amount = reader.ReadUInt32();
                info.item_type_0 = reader.ReadUInt32();
                info.item_idx_0 = reader.ReadUInt32();
                info.amount_value_0 = reader.ReadUInt32();
                info.item_type_1 = reader.ReadUInt32();
                info.item_idx_1 = reader.ReadUInt32();
                info.amount_value_1 = reader.ReadUInt32();
                info.item_type_2 = reader.ReadUInt32();
                info.item_idx_2 = reader.ReadUInt32();
                info.amount_value_2 = reader.ReadUInt32();
                info.item_type_3 = reader.ReadUInt32();
                info.item_idx_3 = reader.ReadUInt32();
                info.amount_value_3 = reader.ReadUInt32();
                info.description = reader.ReadString();
                // Add throws if the file repeats a key, which aborts the rest of the load.
                mItems.Add(Id, info);
            }
            memStream.Close();
        }
        //--------------------------------------------------------------------
        protected override void ParseData(string data)
        {
            Table tb = new Table();
            tb.InitFromString(data);
            int iRow = tb.Count;
            for (int i = 0; i < iRow; ++i)
            {
                GoalTemplateInfo info = new GoalTemplateInfo();
                info.goal_idx = ParseUI_s(tb.Select(i, "goal_idx"), 0);
                info.goal_data_type = ParseUI_s(tb.Select(i, "goal_data_type"), 0);
                info.require_process = ParseUI_s(tb.Select(i, "require_process"), 0);
                info.require_amount = ParseUI_s(tb.Select(i, "require_amount"), 0);
                info.item_type_0 = ParseUI_s(tb.Select(i, "item_type_0"), 0);
                info.item_idx_0 = ParseUI_s(tb.Select(i, "item_idx_0"), 0);
                info.amount_value_0 = ParseUI_s(tb.Select(i, "amount_value_0"), 0);
                info.item_type_1 = ParseUI_s(tb.Select(i, "item_type_1"), 0);
                info.item_idx_1 = ParseUI_s(tb.Select(i, "item_idx_1"), 0);
                info.amount_value_1 = ParseUI_s(tb.Select(i, "amount_value_1"), 0);
                info.item_type_2 = ParseUI_s(tb.Select(i, "item_type_2"), 0);
                info.item_idx_2 = ParseUI_s(tb.Select(i, "item_idx_2"), 0);
                info.amount_value_2 = ParseUI_s(tb.Select(i, "amount_value_2"), 0);
                info.item_type_3 = ParseUI_s(tb.Select(i, "item_type_3"), 0);
                info.item_idx_3 = ParseUI_s(tb.Select(i, "item_idx_3"), 0);
                info.amount_value_3 = ParseUI_s(tb.Select(i, "amount_value_3"), 0);
                info.description = tb.Select(i, "description");
                // Add throws on a repeated goal_idx in the table. A row with an empty goal_idx is
                // keyed as 0.
                mItems.Add(info.goal_idx, info);
            }
            tb.Clear();
        }
        //--------------------------------------------------------------------
        public GoalTemplateInfo GetGoalTemplateInfo(UInt32 id)
        {
            if (mItems.ContainsKey(id))
                return mItems[id];
            return null;
        }
        /// <summary>
        /// Returns the live dictionary. Changes made by callers alter the DB itself.
        /// </summary>
        public Dictionary<UInt32, GoalTemplateInfo> GetAllGoalTemplateItem()
        {
            return mItems;
        }
        //--------------------------------------------------------------------
        private Dictionary<UInt32, GoalTemplateInfo> mItems;
        //END_ADD_ACH
    }

}
