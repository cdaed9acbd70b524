/*
 * Maps numeric effect IDs to prefab names, built from a CSV table in ParseData or from a binary
 * stream in ParseBinaryMemoryStream. SaveToBinaryFile writes the map back in the layout that
 * reader consumes. The dictionary is created by one of those two load paths, not by the
 * constructor, and GetEffectInfo returns null for an ID that is not present.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.IO;
using csv;

namespace ly
{
	public class DBEffect : DBTextResource
	{
		[System.Serializable]
        public class EffectInfo
        {
			public uint muiID;
			public string mStrPrefab;
        }
        Dictionary<uint, EffectInfo> mkEffectMap;

		#region 二进制保存
		
		public override void SaveToBinaryFile()
		{
			FileStream fileStream = new FileStream(mDBBinaryFileName, FileMode.OpenOrCreate, FileAccess.Write,FileShare.None);
			BinaryWriter writer = new BinaryWriter(fileStream, System.Text.Encoding.UTF8);
			
			// Binary layout is an Int32 count, then for each entry the UInt32 key, the UInt32
			// muiID and the length-prefixed UTF-8 prefab name.
			int iCount = mkEffectMap.Count;
			writer.Write(iCount);
			
			foreach(KeyValuePair<uint, EffectInfo> kPair in mkEffectMap)
			{
				uint uiKey = kPair.Key;
				EffectInfo kEffectInfo = kPair.Value;
				
				writer.Write(uiKey);
				writer.Write(kEffectInfo.muiID);
                writer.Write(kEffectInfo.mStrPrefab);
			}
			
			fileStream.Close();
			writer.Close();
		}
		
		public override void ParseBinaryFile(string binaryFileName)
		{
			
		}
		
		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			if(null == mkEffectMap)
			{
				mkEffectMap = new Dictionary<uint, EffectInfo>();
			}
			else
			{
				mkEffectMap.Clear();
			}
			
			BinaryReader reader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
			
			// Reads fields in the same order and widths that SaveToBinaryFile writes them, so a
			// change on one side has to be made on the other.
			int iCount = reader.ReadInt32();
			for(int idx=0; idx<iCount; ++idx)
			{
				uint uiKey = reader.ReadUInt32();
				EffectInfo kEffectInfo = new EffectInfo();
				kEffectInfo.muiID = reader.ReadUInt32();
                kEffectInfo.mStrPrefab = reader.ReadString();

				mkEffectMap.Add(uiKey, kEffectInfo);
			}
			memStream.Close();
		}
		
		#endregion
		
        public EffectInfo GetEffectInfo(uint uiKey)
        {
            EffectInfo kEffect;
			if(mkEffectMap.TryGetValue(uiKey, out kEffect))
			{
				return kEffect;
			}

			return null;
        }

        public DBEffect(string strName, string strPath)
            : base(strName, strPath)
        {
        }

        public override void DoUnload()
        {
            mkEffectMap.Clear();
        }

        protected override void ParseData(string strData)
        {
            Table kTable = new Table();
            kTable.InitFromString(strData);
            
            // Every text load replaces any earlier map with a new dictionary, presized to the row
            // count.
            mkEffectMap = new Dictionary<uint,EffectInfo>(kTable.Count);
            
            for (int i = 0; i < kTable.Count; ++i)
            {

                EffectInfo kEffectInfo = new EffectInfo();
                // A row whose ID cell is not a valid unsigned integer is logged with the table
                // path and its zero-based row index, then skipped; a duplicate ID makes
                // Dictionary.Add throw ArgumentException.
                if (!uint.TryParse(kTable.Select(i, "ID"), out kEffectInfo.muiID))
                {
                    Debug.LogError(string.Format("表[{0}]中第[{1}]行ID不正确!", mStrPath, i));
                    continue;
                }

                mkEffectMap.Add(kEffectInfo.muiID, kEffectInfo);
       
				// Assigning after Add still reaches the stored entry, because EffectInfo is a
				// class and the dictionary holds the same reference.
				kEffectInfo.mStrPrefab = kTable.Select(i, "Effect");

            }
        }
    }
}
