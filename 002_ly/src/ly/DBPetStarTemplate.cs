/*
 * Loads pet star templates from CSV text into a dictionary keyed by star_level and serializes them
 * to and from a fixed binary layout. The layout is an Int32 count, then per record a byte key and
 * sixteen fields. ParseBinaryMemoryStream reads the fields in the exact order SaveToBinaryFile
 * writes them. Each PetStarInfo carries per-star item costs, attribute caps and additions.
 * MaxValue maps a modifier id onto one of six caps. The constructor publishes the newest instance
 * through GetInstance, and GetInfo looks up a star level, returning null when none matches. A
 * parse method must run before GetInfo, SaveToBinaryFile or DoUnload, since only the parse methods
 * create the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;

namespace ly
{
    public class DBPetStarTemplate : DBTextResource
    {
        [Serializable]
        public class PetStarInfo
        {
            public byte star_level;
            public byte inhesion_quality;

            public UInt32 item_idx;
            public UInt16 item_count;

            /// <summary>
            /// Seven caps are stored. ParseData reads the six after increment_max from columns
            /// max_value_0 to max_value_5, in declaration order.
            /// </summary>
            public UInt32 increment_max;
            public UInt32 critical_max;
            public UInt32 tenacity_max;
            public UInt32 block_max;
            public UInt32 brokenarmour_max;
            public UInt32 dodge_max;
            public UInt32 hit_max;

            public UInt32 strength_addition;
            public UInt32 intelligence_addition;
            public UInt32 stunt_addition;
            public UInt32 hp_addition;

            public UInt32 inhesion_item_count;

            /// <summary>
            /// Returns the cap for a modifier id, where ids 4 to 9 select critical, tenacity,
            /// block, brokenarmour, dodge and hit. Column max_value_n therefore serves modifier id
            /// n + 4. For example, mod_id 6 gives block_max, which came from max_value_2.
            /// increment_max is never returned here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public UInt32 MaxValue(byte mod_id)
            {
                // Any id outside 4 to 9, such as 0, 3 or 10, falls through the switch and yields
                // 0.
                UInt32 rMaxValue = 0;

                switch (mod_id)
                {
                    case 4:
                        rMaxValue = critical_max;
                        break;
                    case 5:
                        rMaxValue = tenacity_max;
                        break;
                    case 6:
                        rMaxValue = block_max;
                        break;
                    case 7:
                        rMaxValue = brokenarmour_max;
                        break;
                    case 8:
                        rMaxValue = dodge_max;
                        break;
                    case 9:
                        rMaxValue = hit_max;
                        break;
                }
                return rMaxValue;
            }
        }

        static private DBPetStarTemplate SInstance;
        /// <summary>
        /// Keyed by star_level. A byte key allows at most 256 distinct entries. The dictionary
        /// stays null until a parse method runs.
        /// </summary>
        private Dictionary<byte, PetStarInfo> mkPetStarInfoMap;

        /// -------------------------
        /// 纯⼆进制格式相关
        /// -------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile()
        {
            FileStream rFS = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter rBW = new BinaryWriter(rFS, Encoding.UTF8);
            // Each record is 57 bytes: key 1, star_level 1, inhesion_quality 1, item_idx 4,
            // item_count 2, and twelve UInt32 fields at 48. The whole file is therefore 4 + 57 ×
            // count bytes.
            Int32 rCount = mkPetStarInfoMap.Count;
            rBW.Write(rCount);
            foreach (var rKVPair in mkPetStarInfoMap)
            {
                byte rMapKey = rKVPair.Key;
                PetStarInfo rInfo = rKVPair.Value;

                // Both the key and star_level are written. After ParseData they hold the same
                // value, because star_level is the key.
                rBW.Write(rMapKey);
                rBW.Write(rInfo.star_level);
                rBW.Write(rInfo.inhesion_quality);
                rBW.Write(rInfo.item_idx);
                rBW.Write(rInfo.item_count);
                rBW.Write(rInfo.increment_max);
                rBW.Write(rInfo.critical_max);
                rBW.Write(rInfo.tenacity_max);
                rBW.Write(rInfo.block_max);
                rBW.Write(rInfo.brokenarmour_max);
                rBW.Write(rInfo.dodge_max);
                rBW.Write(rInfo.hit_max);
                rBW.Write(rInfo.strength_addition);
                rBW.Write(rInfo.intelligence_addition);
                rBW.Write(rInfo.stunt_addition);
                rBW.Write(rInfo.hp_addition);
                rBW.Write(rInfo.inhesion_item_count);
            }
            rFS.Close();
            rBW.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryFile(String binaryFileName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            // Reusing and clearing the existing dictionary drops entries from any earlier load
            // before the stream's records are added.
            if (mkPetStarInfoMap == null)
            {
                mkPetStarInfoMap = new Dictionary<byte, PetStarInfo>();
            }
            else
            {
                mkPetStarInfoMap.Clear();
            }

            BinaryReader rBR = new BinaryReader(memStream, Encoding.UTF8);
            Int32 rCount = rBR.ReadInt32();

            for (Int32 i = 0; i < rCount; ++i)
            {
                // The key is one byte here, matching the byte written by SaveToBinaryFile. Reading
                // a wider type would shift every following field.
                byte rMapKey = rBR.ReadByte();

                PetStarInfo rInfo = new PetStarInfo();

                rInfo.star_level = rBR.ReadByte();
                rInfo.inhesion_quality = rBR.ReadByte();
                rInfo.item_idx = rBR.ReadUInt32();
                rInfo.item_count = rBR.ReadUInt16();
                rInfo.increment_max = rBR.ReadUInt32();
                rInfo.critical_max = rBR.ReadUInt32();
                rInfo.tenacity_max = rBR.ReadUInt32();
                rInfo.block_max = rBR.ReadUInt32();
                rInfo.brokenarmour_max = rBR.ReadUInt32();
                rInfo.dodge_max = rBR.ReadUInt32();
                rInfo.hit_max = rBR.ReadUInt32();
                rInfo.strength_addition = rBR.ReadUInt32();
                rInfo.intelligence_addition = rBR.ReadUInt32();
                rInfo.stunt_addition = rBR.ReadUInt32();
                rInfo.hp_addition = rBR.ReadUInt32();
                rInfo.inhesion_item_count = rBR.ReadUInt32();

                // A repeated key in the stream makes Add throw.
                mkPetStarInfoMap.Add(rMapKey, rInfo);
            }

            // Closes the stream supplied by the caller.
            memStream.Close();
        }

        /**********************关键***********************/
        //构造函数
        public DBPetStarTemplate(string strName, string strPath)
            : base(strName, strPath)
        {
            // Each construction replaces the static instance, so the last table built is the one
            // GetInstance returns.
            SInstance = this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBPetStarTemplate GetInstance()
        {
            return SInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(String strData)
        {
            csv.Table rTable = new csv.Table();
            rTable.InitFromString(strData);

            // Every parse starts from a new dictionary that replaces the previous one.
            mkPetStarInfoMap = new Dictionary<byte, PetStarInfo>();

            PetStarInfo rInfo = null;
            for (int i = 0; i < rTable.Count; ++i)
            {
                rInfo = new PetStarInfo();

                rInfo.star_level = ParseBT(rTable.Select(i, "star_level"));
                rInfo.inhesion_quality = ParseBT(rTable.Select(i, "inhesion_quality"));
                rInfo.item_idx = ParseUI(rTable.Select(i, "item_idx"));
                rInfo.item_count = ParseUS(rTable.Select(i, "item_count"));
                
                rInfo.increment_max = ParseUI(rTable.Select(i, "increment_max"));
                // The generic column names map by position: max_value_0 through max_value_5 fill
                // critical, tenacity, block, brokenarmour, dodge and hit. MaxValue depends on this
                // order.
                rInfo.critical_max = ParseUI(rTable.Select(i, "max_value_0"));
                rInfo.tenacity_max = ParseUI(rTable.Select(i, "max_value_1"));
                rInfo.block_max = ParseUI(rTable.Select(i, "max_value_2"));
                rInfo.brokenarmour_max = ParseUI(rTable.Select(i, "max_value_3"));
                rInfo.dodge_max = ParseUI(rTable.Select(i, "max_value_4"));
                rInfo.hit_max = ParseUI(rTable.Select(i, "max_value_5"));
                rInfo.strength_addition = ParseUI(rTable.Select(i, "strength_addition"));
                rInfo.intelligence_addition = ParseUI(rTable.Select(i, "intelligence_addition"));
                rInfo.stunt_addition = ParseUI(rTable.Select(i, "stunt_addition"));
                rInfo.hp_addition = ParseUI(rTable.Select(i, "hp_addition"));

                rInfo.inhesion_item_count = ParseUI(rTable.Select(i, "inhesion_item_count"));

                // Rows are keyed by star_level. Two rows with the same star level make Add throw
                // and abort the parse.
                mkPetStarInfoMap.Add(rInfo.star_level, rInfo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PetStarInfo GetInfo(byte star_level)
        {
            PetStarInfo rInfo = null;
            // An unknown star level yields null, so callers must check the result.
            if (mkPetStarInfoMap.TryGetValue(star_level, out rInfo))
            {
                return rInfo;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUnload()
        {
            // Clearing keeps the dictionary instance, so later GetInfo calls return null instead
            // of failing on a null map.
            mkPetStarInfoMap.Clear();
        }
    }
}
