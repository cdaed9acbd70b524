/*
 * Loads pet feed rows from CSV text into a dictionary keyed by type_idx, writes that dictionary to
 * a binary file, and reads the same layout back from a memory stream. The binary layout is an
 * Int32 record count followed by each record's key and six fields in a fixed order, so
 * ParseBinaryMemoryStream must read exactly what SaveToBinaryFile writes. The constructor stores
 * the newest instance in a static field that GetInstance hands out. GetInfo, SaveToBinaryFile and
 * DoUnload use the dictionary, so ParseData or ParseBinaryMemoryStream must have run first to
 * create it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace ly
{
    public class DBPetFeed : DBTextResource
    {
        [Serializable]
        public class PetFeedInfo
        {
            public UInt32 type_idx;
            public UInt16 level;
            public UInt32 require_exp;
            public byte attribute_mod_idx;
            public byte attribute_value_type;
            public Int32 attribute_mod_value;
        }

        /// <summary>
        /// Stays null until a parse method runs. ParseData replaces it with a new dictionary, and
        /// ParseBinaryMemoryStream creates it or empties it.
        /// </summary>
        Dictionary<UInt32, PetFeedInfo> mkPetFeedInfoMap;

        /// -------------------------
        /// 纯⼆进制格式相关
        /// -------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SaveToBinaryFile()
        {
            FileStream rFS = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter rBW = new BinaryWriter(rFS, Encoding.UTF8);
            // The count prefix tells the reader how many records follow. Each record takes 20
            // bytes (4 key + 4 + 2 + 4 + 1 + 1 + 4), so three entries give a file of 4 + 60 = 64
            // bytes.
            Int32 rCount = mkPetFeedInfoMap.Count;
            rBW.Write(rCount);
            foreach (var rKVPair in mkPetFeedInfoMap)
            {
                UInt32 rMapKey = rKVPair.Key;
                PetFeedInfo rInfo = rKVPair.Value;

                // Field order and widths here must match the reads in ParseBinaryMemoryStream one
                // for one. Swapping or widening a field shifts every later value.
                rBW.Write(rMapKey);
                rBW.Write(rInfo.type_idx);
                rBW.Write(rInfo.level);
                rBW.Write(rInfo.require_exp);
                rBW.Write(rInfo.attribute_mod_idx);
                rBW.Write(rInfo.attribute_value_type);
                rBW.Write(rInfo.attribute_mod_value);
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
            // An existing dictionary is emptied and reused, so records from an earlier load do not
            // mix with this stream's records.
            if (mkPetFeedInfoMap == null)
            {
                mkPetFeedInfoMap = new Dictionary<uint, PetFeedInfo>();
            }
            else
            {
                mkPetFeedInfoMap.Clear();
            }

            BinaryReader rBR = new BinaryReader(memStream, Encoding.UTF8);
            Int32 rCount = rBR.ReadInt32();

            for (Int32 i = 0; i < rCount; ++i)
            {
                UInt32 rMapKey = rBR.ReadUInt32();
                PetFeedInfo rInfo = new PetFeedInfo();
                rInfo.type_idx = rBR.ReadUInt32();
                rInfo.level = rBR.ReadUInt16();
                rInfo.require_exp = rBR.ReadUInt32();
                rInfo.attribute_mod_idx = rBR.ReadByte();
                rInfo.attribute_value_type = rBR.ReadByte();
                rInfo.attribute_mod_value = rBR.ReadInt32();

                // Dictionary.Add throws if the stream repeats a key.
                mkPetFeedInfoMap.Add(rMapKey, rInfo);
            }

            // The caller's stream is closed here, so it cannot be read again after parsing.
            memStream.Close();
        }

        /**********************关键***********************/
        //构造函数
        public DBPetFeed(string strName, string strPath)
            : base(strName, strPath)
        {
            // Each construction overwrites the static instance, so GetInstance returns the most
            // recently constructed table.
            SInstance = this;
        }

        static private DBPetFeed SInstance;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public DBPetFeed GetInstance()
        {
            return SInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(String strData)
        {
            csv.Table rTable = new csv.Table();
            rTable.InitFromString(strData);

            // A new dictionary is built on every parse, and it replaces whatever an earlier parse
            // held.
            mkPetFeedInfoMap = new Dictionary<uint, PetFeedInfo>();

            PetFeedInfo rInfo = null;
            for (int i = 0; i < rTable.Count; ++i)
            {
                rInfo = new PetFeedInfo();
                rInfo.type_idx = ParseUI(rTable.Select(i, "type_idx"));
                rInfo.level = ParseUS(rTable.Select(i, "level"));
                rInfo.require_exp = ParseUI(rTable.Select(i, "require_exp"));

                rInfo.attribute_mod_idx = ParseBT_s(rTable.Select(i, "attribute_mod_idx"), 0);
                rInfo.attribute_mod_value = ParseI_s(rTable.Select(i, "attribute_mod_value"), 0);
                rInfo.attribute_value_type = ParseBT_s(rTable.Select(i, "attribute_value_type"), 0);

                // Rows are keyed by their own type_idx. Two rows with the same type_idx make Add
                // throw an ArgumentException and stop the parse.
                mkPetFeedInfoMap.Add(rInfo.type_idx, rInfo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PetFeedInfo GetInfo(UInt32 type_idx)
        {
            PetFeedInfo rInfo = null;
            // Returns null rather than throwing when type_idx has no row.
            if (mkPetFeedInfoMap.TryGetValue(type_idx, out rInfo))
            {
                return rInfo;
            }
            return null;
        }

    	[MethodImpl(MethodImplOptions.NoInlining)]
        public override void DoUnload()
        {
            // Clearing keeps the dictionary object, so GetInfo afterwards returns null instead of
            // hitting a null map.
            mkPetFeedInfoMap.Clear();
        }
    }
}
