/*
 * Holds the load-balancing table, one Info per main world scene type, in a dictionary keyed by
 * that scene type index. The table is filled either from CSV text by ParseData or from a binary
 * stream by ParseBinaryMemoryStream. SaveToBinaryFile writes the layout the stream reader expects.
 * GetInfo and DoUnload use the dictionary, so one of the two loaders must have run first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using csv;
/// <summary>
///负载均衡系统数据表
/// </summary>
namespace ly
{
	//负载均衡系统数据表
	public class DBMainWorldSceneDynmicloadBalancing : DBTextResource
	{
        #region Node
		[Serializable]
		public class Info
		{
			public uint main_world_scene_type_idx;
			public uint load_balancing_priority_level;
			public uint load_balancing_set_idx;
		}

        #endregion

        #region Member
		/// <summary>
		/// Created by ParseData or ParseBinaryMemoryStream; stays null until one of them runs.
		/// </summary>
		private Dictionary<uint,Info> dictWithInfos;

        #endregion    

        #region Interface
		[MethodImpl( MethodImplOptions.NoInlining )]
		public DBMainWorldSceneDynmicloadBalancing(string strName, string strPath)
			: base(strName, strPath)
		{
		}

		//重载，将db表信息保存成二进制，仅供技术导出使用
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void SaveToBinaryFile()
		{
			//创建流
			FileStream fileStream = new FileStream(this.mDBBinaryFileName, 
				FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter tagBinaryReader = new BinaryWriter(fileStream, Encoding.UTF8);
            // Layout: an Int32 count, then four UInt32s per entry (key, scene type, priority, set
            // index), so 3 entries take 4 + 3 × 16 = 52 bytes.
            int iCount = dictWithInfos.Count;
            tagBinaryReader.Write(iCount);
			
			foreach(KeyValuePair<uint, Info> item in dictWithInfos)
			{
				uint iId = item.Key;
				Info pInfo = item.Value;
				
				tagBinaryReader.Write(iId);
				
				tagBinaryReader.Write(pInfo.main_world_scene_type_idx);
                tagBinaryReader.Write(pInfo.load_balancing_priority_level);
                tagBinaryReader.Write(pInfo.load_balancing_set_idx);
			}
			
			//保存并关闭文件流
			fileStream.Close();
			tagBinaryReader.Close();
			
		}
		
		//重载，读取二进制文件信息
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void ParseBinaryFile(string binaryFileName)
		{
		}
		
		//重载，读取内存流
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			if(this.dictWithInfos == null)
			{
				this.dictWithInfos = new Dictionary<uint, Info>();
			}
			else
			{
				this.dictWithInfos.Clear();
			}
			
			BinaryReader tagBinaryReader = new BinaryReader(memStream, Encoding.UTF8);
			
			//读取结构
			int iCount = tagBinaryReader.ReadInt32();
			
			// Reads fields in exactly the order SaveToBinaryFile wrote them; a change to one side
			// must be mirrored in the other.
			for(int i = 0; i < iCount; i++)
			{
                uint iId = tagBinaryReader.ReadUInt32();
                Info item = new Info();

                item.main_world_scene_type_idx = tagBinaryReader.ReadUInt32();
                item.load_balancing_priority_level = tagBinaryReader.ReadUInt32();
                item.load_balancing_set_idx = tagBinaryReader.ReadUInt32();
			
				//插入列表
                this.dictWithInfos.Add(iId, item);
			}
			
			// Closes the stream passed in by the caller, so it can't be reused afterwards.
			memStream.Close();
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ParseData(string strData)
        {
			// Each call replaces the dictionary with a fresh one, discarding anything loaded
			// before.
			csv.Table kTable = new csv.Table();
			kTable.InitFromString(strData);
							
			//ID
            dictWithInfos = new Dictionary<uint, Info>();
			Info info = null;
            for (int i = 0; i < kTable.Count; i++)
            {
                info = new Info();
                info.main_world_scene_type_idx = ParseUI(kTable.Select(i, "main_world_scene_type_idx"));
                info.load_balancing_priority_level = ParseUI(kTable.Select(i, "load_balancing_priority_level"));
			    info.load_balancing_set_idx = ParseUI(kTable.Select(i, "load_balancing_set_idx"));

                // The key is the row's scene type index; two rows with the same index make
                // Dictionary.Add throw ArgumentException.
                dictWithInfos.Add(info.main_world_scene_type_idx, info);
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Info GetInfo( uint main_world_scene_type_idx)
		{
			Info info = null;
			if (dictWithInfos.TryGetValue(main_world_scene_type_idx, out info))
			{
				return info;
			}
			else
			{
				// Unknown scene types return null, so callers must check the result.
				return null;
			}
		}


		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void DoUnload()
		{
			// Empties the table but keeps the dictionary, so GetInfo afterwards returns null
			// instead of throwing.
			dictWithInfos.Clear();
		}	
        #endregion
	
	}
}
