/*
 * Loads building type records and up to ten building descriptions from CSV text, or restores both
 * from a binary cache. ParseData fills mTable, then InitItems turns each row into a
 * BuildingTypeInfo keyed by type_idx, collects non-empty descriptions in row order, and empties
 * the table. SaveToBinaryFile writes the items followed by the description array, and
 * ParseBinaryMemoryStream reads them back in that order. The index field counts the descriptions
 * stored so far and persists across parses until DoUnload resets it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using zenvodor.app.polis;

namespace ly
{
    public class DBPolis : DBTextResource
    {
        csv.Table mTable;
        Dictionary<uint, BuildingTypeInfo> mItems;
        /// <summary>
        /// Holds ten slots. Slots that no description fills stay null, and a binary save writes
        /// them as empty strings.
        /// </summary>
        string[] mDes;
        /// <summary>
        /// Next free slot in mDes; it stops advancing at ten.
        /// </summary>
        int index;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile()
        {
            FileStream fs = new FileStream(mDBBinaryFileName,
                FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter w = new BinaryWriter(fs, System.Text.Encoding.UTF8);
            int itemCount = mItems.Count;
            w.Write(itemCount);

            foreach (KeyValuePair<uint, BuildingTypeInfo> kvp in mItems)
            {
                uint id = kvp.Key;
                BuildingTypeInfo info = kvp.Value;
                w.Write(id);
                w.Write(info.type_idx);
                w.Write(info.name);
                w.Write(info.icon);
                w.Write(info.model_id);
                w.Write(info.required_char_level);
                w.Write(info.required_polis_level);
                w.Write(info.required_stuff);
                w.Write(info.required_silver);
                w.Write(info.next_building_idx);
                w.Write(info.scale);
                w.Write(info.rotate);
                w.Write(info.quality);
                // For each building, writes the attribute count, then index, value and type for
                // each bonus. The reader reads these back as byte, Int32, byte.
                int attrCount = info.append_attribute.Length;
                w.Write(attrCount);
                for (int i = 0; i < attrCount; ++i)
                {
                    w.Write(info.append_attribute[i].mod_idx);
                    w.Write(info.append_attribute[i].value);
                    w.Write(info.append_attribute[i].value_type);
                }
            }

            // Descriptions follow all the building records. Null slots are written as empty
            // strings because BinaryWriter.Write(string) throws on null.
            int desCount = mDes.Length;
            w.Write(desCount);
            for (int i = 0; i < desCount; ++i)
            {
                w.Write(mDes[i] ?? "");
            }
            fs.Close();
            w.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (mItems == null)
            {
                mItems = new Dictionary<uint, BuildingTypeInfo>();
            }
            else
            {
                mItems.Clear();
            }

            BinaryReader r = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            int itemCount = r.ReadInt32();

            for (int i = 0; i < itemCount; ++i)
            {
                uint id = r.ReadUInt32();
                BuildingTypeInfo info = new BuildingTypeInfo();
                info.type_idx = r.ReadUInt32();
                info.name = r.ReadString();
                info.icon = r.ReadString();
                info.model_id = r.ReadUInt32();
                info.required_char_level = r.ReadUInt32();
                info.required_polis_level = r.ReadUInt32();
                info.required_stuff = r.ReadUInt32();
                info.required_silver = r.ReadUInt32();
                info.next_building_idx = r.ReadUInt32();
                info.scale = r.ReadSingle();
                info.rotate = r.ReadSingle();
                info.quality = r.ReadByte();
                int attrCount = r.ReadInt32();
                if (attrCount > 0)
                {
                    if (info.append_attribute == null)
                    {
                        info.append_attribute = new PolisModBonus[attrCount];
                    }
                    for (int j = 0; j < attrCount; ++j)
                    {
                        if (info.append_attribute[j] == null)
                        {
                            info.append_attribute[j] = new PolisModBonus();
                        }
                        info.append_attribute[j].mod_idx = r.ReadByte();
                        info.append_attribute[j].value = r.ReadInt32();
                        info.append_attribute[j].value_type = r.ReadByte();
                    }
                }
                mItems.Add(id, info);
            }

            int desCount = r.ReadInt32();
            // The description array takes its size from the stream instead of the fixed ten.
            mDes = new string[desCount];
            for (int i = 0; i < desCount; ++i)
            {
                mDes[i] = r.ReadString();
            }
            memStream.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBPolis(string name, string path) : base(name, path)
        {
            mTable = new csv.Table();
            mItems = new Dictionary<uint, BuildingTypeInfo>();
            mDes = new string[10];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUnload()
        {
            // Replaces rather than clears the table and description array, and rewinds index, so
            // the next parse starts filling descriptions from slot 0.
            mTable = new csv.Table();
            mItems.Clear();
            mDes = new string[10];
            index = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(string data)
        {
            mTable.InitFromString(data);
            InitItems();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitItems()
        {
            int rowCount = mTable.Count;
            for (int i = 0; i < rowCount; ++i)
            {
                BuildingTypeInfo info = new BuildingTypeInfo();
                info.type_idx = DBTextResource.ParseUI_s(mTable.Select(i, "type_idx"), 0u);
                info.name = mTable.Select(i, "name");
                info.icon = mTable.Select(i, "icon");
                info.model_id = DBTextResource.ParseUI_s(mTable.Select(i, "model_id"), 0u);
                info.required_char_level = DBTextResource.ParseUI_s(mTable.Select(i, "required_char_level"), 0u);
                info.required_polis_level = DBTextResource.ParseUI_s(mTable.Select(i, "required_polis_level"), 0u);
                info.required_stuff = DBTextResource.ParseUI_s(mTable.Select(i, "required_stuff"), 0u);
                info.required_silver = DBTextResource.ParseUI_s(mTable.Select(i, "required_silver"), 0u);
                info.next_building_idx = DBTextResource.ParseUI_s(mTable.Select(i, "next_building_idx"), 0u);
                // scale is given 1 as its second argument, the other numeric fields get 0, and the
                // attribute index below gets 255.
                info.scale = DBTextResource.ParseF_s(mTable.Select(i, "scale"), 1f);
                info.rotate = DBTextResource.ParseF_s(mTable.Select(i, "rotate"), 0f);
                info.quality = DBTextResource.ParseBT_s(mTable.Select(i, "quality"), 0);

                // Each row has five bonus slots, read from columns static_attribute_id_j,
                // static_attribute_value_j and value_type_j for j from 0 to 4.
                for (int j = 0; j < 5; ++j)
                {
                    info.append_attribute[j] = new PolisModBonus();
                    string column = "static_attribute_id_" + j;
                    info.append_attribute[j].mod_idx = DBTextResource.ParseBT_s(mTable.Select(i, column), 255);
                    column = "static_attribute_value_" + j;
                    info.append_attribute[j].value = DBTextResource.ParseI_s(mTable.Select(i, column), 0);
                    column = "value_type_" + j;
                    info.append_attribute[j].value_type = DBTextResource.ParseBT_s(mTable.Select(i, column), 0);
                }
                // A repeated type_idx makes Add throw, which stops the remaining rows from
                // loading.
                mItems.Add(info.type_idx, info);

                string des = mTable.Select(i, "description").Replace("\\n", "\n");
                // Descriptions are gathered by position among rows with text, not by type_idx. If
                // only rows two and five have text, they land in slots 0 and 1. Once ten are
                // stored, further descriptions are dropped.
                if (des != "" && index < 10)
                {
                    mDes[index] = des;
                    index++;
                }
            }
            // The rows are discarded once converted, so mTable holds nothing after loading.
            mTable.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BuildingTypeInfo GetBuildInfoByID(uint id)
        {
            // Returns null for unknown ids.
            if (mItems.ContainsKey(id))
                return mItems[id];
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetBuildingDes(int index)
        {
            // The argument is 1-based: 1 returns slot 0 and mDes.Length returns the last slot.
            // Zero, negative and larger values give an empty string, and an unfilled slot can
            // return null.
            if (index <= mDes.Length && index >= 1)
                return mDes[index - 1];
            return "";
        }
    }
}
