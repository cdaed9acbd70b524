/*
 * Holds combo aura tiers, loaded from a CSV table or a binary stream, and answers which tier
 * applies for a type and a combo count. Each row goes into a map keyed by its type_idx and into a
 * group list keyed by type_idx scaled down by 10000, which is kept sorted by combo_cout. GetData
 * walks that list to pick the highest threshold that is not above the count. The most recently
 * constructed instance is the one GetInstance returns.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

namespace ly
{
    public class DBComboAuraTemplate : DBTextResource
    {
        [Serializable]
        public class Data
        {
            public uint type_idx;
            public uint aura_idx;
            public uint combo_cout;

            /// <summary>
            /// Orders by combo_cout ascending and is used to keep each group list sorted.
            /// </summary>
            public static int Compare(Data kLeft, Data kRight)
            {
                return kLeft.combo_cout.CompareTo(kRight.combo_cout);
            }
        }

        Dictionary<uint, Data> mkDataMap = null;
        Dictionary<uint, List<Data>> mkTypeToData = null;

        public override void SaveToBinaryFile()
        {
            FileStream kStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter kBW = new BinaryWriter(kStream, Encoding.UTF8);

            int iCount = mkDataMap.Count;
            // The binary layout is an Int32 row count followed by four UInt32 values per row: key,
            // type_idx, aura_idx and combo_cout. ParseBinaryMemoryStream reads the same layout.
            kBW.Write(iCount);

            foreach (KeyValuePair<uint, Data> kPair in mkDataMap)
            {
                uint idx = kPair.Key;
                Data kData = kPair.Value;

                kBW.Write(idx);
                kBW.Write(kData.type_idx);
                kBW.Write(kData.aura_idx);
                kBW.Write(kData.combo_cout);
            }

            kStream.Close();
            kBW.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (mkDataMap == null)
            {
                mkDataMap = new Dictionary<uint, Data>();
            }
            else
            {
                mkDataMap.Clear();
            }

            if (mkTypeToData == null)
            {
                mkTypeToData = new Dictionary<uint, List<Data>>();
            }
            else
            {
                mkTypeToData.Clear();
            }


            BinaryReader kBR = new BinaryReader(memStream, Encoding.UTF8);

            int iCount = kBR.ReadInt32();

            for (int i = 0; i < iCount; ++i)
            {
                // The leading key is read and discarded, because AddNewData keys the map by
                // type_idx instead.
                kBR.ReadUInt32();
                Data kData = new Data();

                kData.type_idx = kBR.ReadUInt32();
                kData.aura_idx = kBR.ReadUInt32();
                kData.combo_cout = kBR.ReadUInt32();

                AddNewData(kData);
            }

            // The stream passed in is closed here, so the caller cannot reuse it.
            memStream.Close();
        }

        static DBComboAuraTemplate SInstance;
        public static DBComboAuraTemplate GetInstance()
        {
            return SInstance;
        }

        public DBComboAuraTemplate(string strName, string strPath)
            : base(strName, strPath)
        {
            SInstance = this;
        }


        protected override void ParseData(string strData)
        {
            mkDataMap = new Dictionary<uint, Data>();
            mkTypeToData = new Dictionary<uint, List<Data>>();

            csv.Table kDBCSVActorDevelope = new csv.Table();
            kDBCSVActorDevelope.InitFromString(strData);

            for (int i = 0; i < kDBCSVActorDevelope.Count; ++i)
            {
                Data kData = new Data();

                kData.type_idx = ParseUI(kDBCSVActorDevelope.Select(i, "type_idx"));
                kData.aura_idx = ParseUI(kDBCSVActorDevelope.Select(i, "aura_idx"));
                kData.combo_cout = ParseUI(kDBCSVActorDevelope.Select(i, "combo_cout"));

                AddNewData(kData);
            }
        }

        void AddNewData(Data kData)
        {
            // Dictionary.Add throws on a repeated type_idx, so two rows with the same type_idx
            // stop the load.
            mkDataMap.Add(kData.type_idx, kData);

            List<Data> kList;
            // The group key is type_idx times 0.0001, truncated. For example, 20105 becomes 2, so
            // rows 20101 and 20105 share one list.
            uint uiTypeIdx = (uint)(kData.type_idx * 0.0001f);
            if (!mkTypeToData.TryGetValue( uiTypeIdx, out kList))
            {
                kList = new List<Data>();

                mkTypeToData.Add(uiTypeIdx, kList);
            }

            kList.Add(kData);

            // The list is sorted again after each insert, which keeps the combo_cout order that
            // GetData relies on.
            kList.Sort(Data.Compare);
        }

        public Data GetData(uint uiType, uint uiComboCount)
        {
            List<Data> kList;
            if (!mkTypeToData.TryGetValue(uiType, out kList))
            {
                return null;
            }

            int i = 0;
            // Finds the first threshold above the count, then steps back one. With thresholds 5,
            // 10 and 20, a count of 12 stops at index 2 and returns the 10 entry. A count of 3
            // stops at index 0, giving -1 and so null. A count of 25 runs to the end and returns
            // the 20 entry.
            for (i = 0; i < kList.Count; ++i)
            {
                if (uiComboCount < kList[i].combo_cout)
                {
                    break;
                }
            }

            --i;

            if (i < 0 || i >= kList.Count)
            {
                return null;
            }

            return kList[i];
        }

        public override void DoUnload()
        {
            mkDataMap.Clear();
            mkTypeToData.Clear();
        }
    }

}
