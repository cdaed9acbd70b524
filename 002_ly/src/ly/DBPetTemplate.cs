/*
 * Keeps pet template records keyed by avatar index, loaded from CSV text or from a binary cache
 * that this class writes. ParseData builds a fresh map from the table, and SaveToBinaryFile and
 * ParseBinaryMemoryStream write and read the same field order. The constructor publishes itself as
 * the static instance returned by GetInstance, so callers reach the most recently constructed
 * template database. The map stays null until one of the parse methods runs, and a lookup or
 * DoUnload before then throws NullReferenceException.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System;
using zenvodor.app.item;

namespace ly
{
    public class DBPetTemplate : DBTextResource
    {
        [Serializable]
        public class PetInfo
        {
            public uint avatar_idx;
            public uint shelf_life;
            public byte star_level;
            public ItemModBonus[] static_attribute;
            public string photo;
            public string display;
            public string name;
            public string description;

            /// <summary>
            /// Every record starts with three empty attribute slots, which ParseData fills and the
            /// binary reader reuses.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PetInfo()
            {
                static_attribute = new ItemModBonus[3];
            }
        }

        Dictionary<uint, PetInfo> mkPetInfoMap;
        /// <summary>
        /// Overwritten by each constructor call and not cleared by DoUnload.
        /// </summary>
        static DBPetTemplate SInstance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile()
        {
            FileStream fs = new FileStream(mDBBinaryFileName,
                FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter w = new BinaryWriter(fs, System.Text.Encoding.UTF8);
            int itemCount = mkPetInfoMap.Count;
            w.Write(itemCount);

            foreach (KeyValuePair<uint, PetInfo> kvp in mkPetInfoMap)
            {
                uint id = kvp.Key;
                PetInfo info = kvp.Value;
                w.Write(id);
                w.Write(info.avatar_idx);
                w.Write(info.shelf_life);
                w.Write(info.star_level);
                // Writes the actual array length rather than a fixed three, so the reader knows
                // how many attribute triples follow. Each triple is written as index, value, type
                // and read back as byte, Int32, byte, so the field types must stay in step with
                // those reads.
                int attrCount = info.static_attribute.Length;
                w.Write(attrCount);
                for (int i = 0; i < attrCount; ++i)
                {
                    w.Write(info.static_attribute[i].item_mod_idx);
                    w.Write(info.static_attribute[i].value);
                    w.Write(info.static_attribute[i].value_type);
                }
                w.Write(info.photo);
                w.Write(info.display);
                w.Write(info.name);
                w.Write(info.description);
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
            if (mkPetInfoMap == null)
            {
                mkPetInfoMap = new Dictionary<uint, PetInfo>();
            }
            else
            {
                mkPetInfoMap.Clear();
            }

            BinaryReader r = new BinaryReader(memStream, System.Text.Encoding.UTF8);
            int itemCount = r.ReadInt32();

            for (int i = 0; i < itemCount; ++i)
            {
                uint id = r.ReadUInt32();
                PetInfo info = new PetInfo();
                info.avatar_idx = r.ReadUInt32();
                info.shelf_life = r.ReadUInt32();
                info.star_level = r.ReadByte();
                int attrCount = r.ReadInt32();
                // A count of zero leaves the three constructor-made slots null. For a positive
                // count the slots are created and filled in place, because the constructor has
                // already allocated the array.
                if (attrCount > 0)
                {
                    if (info.static_attribute == null)
                    {
                        info.static_attribute = new ItemModBonus[attrCount];
                    }
                    for (int j = 0; j < attrCount; ++j)
                    {
                        if (info.static_attribute[j] == null)
                        {
                            info.static_attribute[j] = new ItemModBonus();
                        }
                        info.static_attribute[j].item_mod_idx = r.ReadByte();
                        info.static_attribute[j].value = r.ReadInt32();
                        info.static_attribute[j].value_type = r.ReadByte();
                    }
                }
                info.photo = r.ReadString();
                info.display = r.ReadString();
                info.name = r.ReadString();
                info.description = r.ReadString();
                mkPetInfoMap.Add(id, info);
            }
            memStream.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBPetTemplate(string strName, string strPath) : base(strName, strPath)
        {
            SInstance = this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBPetTemplate GetInstance()
        {
            return SInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(string strData)
        {
            // A new map replaces the old one on every parse, so earlier entries are dropped rather
            // than colliding. Two rows with the same avatar_idx still make Add throw.
            csv.Table table = new csv.Table();
            table.InitFromString(strData);
            mkPetInfoMap = new Dictionary<uint, PetInfo>();
            PetInfo info = null;
            for (int i = 0; i < table.Count; ++i)
            {
                info = new PetInfo();
                info.avatar_idx = DBTextResource.ParseUI(table.Select(i, "avatar_idx"));
                info.name = table.Select(i, "name");
                // shelf_life and the attribute columns use the _s parse variants with 0 supplied
                // as the second argument, while avatar_idx and star_level use the plain variants.
                info.shelf_life = DBTextResource.ParseUI_s(table.Select(i, "shelf_life"), 0u);
                info.star_level = DBTextResource.ParseBT(table.Select(i, "star_level"));
                info.photo = table.Select(i, "photo");
                // The sheet stores line breaks as the two characters backslash and n; this turns
                // them into real newlines for display.
                info.description = table.Select(i, "description").Replace("\\n", "\n");
                info.display = table.Select(i, "display");
                // Attribute j comes from columns attribute_mod_idx_j, attribute_mod_value_j and
                // attribute_value_type_j, for j from 0 to 2. For example, the second slot reads
                // attribute_mod_idx_1.
                for (int j = 0; j < 3; ++j)
                {
                    ItemModBonus bonus = new ItemModBonus();
                    info.static_attribute[j] = bonus;
                    bonus.item_mod_idx = DBTextResource.ParseBT_s(table.Select(i, "attribute_mod_idx_" + j), 0);
                    bonus.value = DBTextResource.ParseI_s(table.Select(i, "attribute_mod_value_" + j), 0);
                    bonus.value_type = DBTextResource.ParseBT_s(table.Select(i, "attribute_value_type_" + j), 0);
                }
                mkPetInfoMap.Add(info.avatar_idx, info);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PetInfo GetPetInfo(uint uiID)
        {
            // Returns null when no template has that avatar index.
            PetInfo result = null;
            if (mkPetInfoMap.TryGetValue(uiID, out result))
                return result;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUnload()
        {
            mkPetInfoMap.Clear();
        }
    }
}
