/*
 * Keeps guild war entries keyed by fief_idx, filled from CSV text by ParseData or from a binary
 * stream by ParseBinaryMemoryStream, and written out by SaveToBinaryFile. The nested Data class
 * owns its binary layout, so the table code only writes a count and hands each entry to it. The
 * constructor stores the instance in a static field, so GetInstance returns the most recently
 * constructed table, or null before any exists. Lookups go either by key or by a linear scan on
 * ui_fief_index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;

namespace ly
{
    public class DBGuildWarTemplate : DBTextResource
    {
        private Dictionary<uint, Data> mkAllDataList;        //所有的成员
        private static DBGuildWarTemplate mkInstance;

        [Serializable]
        public class Data
        {
            public uint fief_idx;
            public uint ui_fief_index;
            public string name;
            public string ui_name;
            public string time_desc;
            public string reward_desc;
            
            /// <summary>
            /// Writes two UInt32 values and then four length-prefixed UTF-8 strings; ReadFromBin
            /// reads them back in the same order, so both methods must change together.
            /// </summary>
            public void WriteToBin(BinaryWriter kWriter)
            {
                kWriter.Write(fief_idx);
                kWriter.Write(ui_fief_index);
                kWriter.Write(name);
                kWriter.Write(ui_name);
                kWriter.Write(time_desc);
                kWriter.Write(reward_desc);
            }

            public void ReadFromBin(BinaryReader kReader)
            {
                fief_idx = kReader.ReadUInt32();
                ui_fief_index = kReader.ReadUInt32();
                name = kReader.ReadString();
                ui_name = kReader.ReadString();
                time_desc = kReader.ReadString();
                reward_desc = kReader.ReadString();
            }

            /// <summary>
            /// The strings start empty rather than null because BinaryWriter.Write(string) throws
            /// on null, so a default Data can still be saved.
            /// </summary>
            public Data()
            {
                name = string.Empty;
                ui_name = string.Empty;
                time_desc = string.Empty;
                reward_desc = string.Empty;
            }
        }

        public override void SaveToBinaryFile()
        {
            FileStream kStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter kWriter = new BinaryWriter(kStream, Encoding.UTF8);

            // No separate key is written; the reader rebuilds each key from the entry's fief_idx.
            kWriter.Write(mkAllDataList.Count);

            //写入物品数据到二进制文件, 注意数据类型
            foreach (var vk in mkAllDataList.Values)
            {
                vk.WriteToBin(kWriter);
            }

            // The writer is flushed and closed before the stream, so any buffered bytes reach the
            // file first.
            kWriter.Flush();
            kWriter.Close();
            kStream.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {
        }

        //从二进制流读出数据
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            mkAllDataList.Clear();
            BinaryReader kReader = new BinaryReader(memStream, Encoding.UTF8);

            int iCount = kReader.ReadInt32();
            for (int i = 0; i < iCount; i++)
            {
                Data kData = new Data();
                kData.ReadFromBin(kReader);
                // Add throws if two entries share a fief_idx.
                mkAllDataList.Add(kData.fief_idx, kData);
            }

            // Closing the reader also closes the memStream that was passed in.
            kReader.Close();
        }

        public DBGuildWarTemplate(string strName, string strPath) : base(strName, strPath)
        {
            mkAllDataList = new Dictionary<uint, Data>();

            mkInstance = this;
        }

        public static DBGuildWarTemplate GetInstance()
        {
            return mkInstance;
        }

        protected override void ParseData(string strData)
        {
            // This CSV parse starts from an empty dictionary, so a reparse replaces the rows
            // rather than merging them. A repeated fief_idx in the data makes Add throw.
            mkAllDataList.Clear();
            csv.Table kTable = new csv.Table();
            kTable.InitFromString(strData);
            
            for (int i = 0; i < kTable.Count; ++i)
            {
                Data kData = new Data();

                kData.fief_idx = ParseUI_s(kTable.Select(i, "fief_idx"), 0);
                kData.ui_fief_index = ParseUI_s(kTable.Select(i, "ui_fief_index"), 0);
                kData.name = kTable.Select(i, "fief_name");
                kData.ui_name = kTable.Select(i, "ui_name");
                kData.time_desc = kTable.Select(i, "time_desc");
                kData.reward_desc = kTable.Select(i, "reward_desc");
                // Turns each literal backslash followed by n in the cell into a real line break so
                // the text can span lines. Only reward_desc gets this; time_desc keeps its raw
                // text.
                kData.reward_desc = kData.reward_desc.Replace("\\n", "\n");

                mkAllDataList.Add(kData.fief_idx, kData);
            }
        }

        public override void DoUnload()
        {
            mkAllDataList.Clear();
        }

        public Data GetGuildWarDataByID(uint uiID)
        {
            Data kData = null;

            if (mkAllDataList.TryGetValue(uiID, out kData))
                return kData;

            return null;
        }

        public Data GetGuildWarDataByUIIndex(uint uiUIIndex)
        {
            // If several entries share a UI index, the one returned depends on the dictionary's
            // enumeration order, which is not defined.
            foreach (var vk in mkAllDataList.Values)
            {
                if (vk.ui_fief_index == uiUIIndex)
                    return vk;
            }

            return null;
        }
    }
}
