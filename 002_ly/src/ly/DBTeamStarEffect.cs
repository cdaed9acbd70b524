/********************************************************************
	date:	2014/1/29
	filename: 	DBTeamStarEffect.cs
	
	purpose:	战队星级特效相关csv配表
*********************************************************************/

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using csv;


namespace ly
{
	//战队星级特效数据表
	public class DBTeamStarEffect : DBTextResource
	{
		[Serializable]
		public class EffectInfo
		{
			/// <summary>
			/// Also used, widened to uint, as the effectMap key.
			/// </summary>
			public byte		type;		//当前战队星级
			public string	path;		//特效路径
		}

		/// <summary>
		/// Null until ParseData or ParseBinaryMemoryStream runs, which GetInfo and DoUnload
		/// require.
		/// </summary>
		private Dictionary<uint, EffectInfo>	effectMap;	// <特效类型，特效路径>
		/// <summary>
		/// Set only by ParseData, to the CSV row count including rows skipped for a bad star level;
		/// loading from the binary stream leaves it unchanged.
		/// </summary>
		private uint							count = 0;


		public uint Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]get { return count; }
		}

		//重载，将db表信息保存成二进制，仅供技术导出使用
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void SaveToBinaryFile()
		{
			FileStream fileStream = new FileStream(this.mDBBinaryFileName, 
				FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter tagBinaryReader = new BinaryWriter(fileStream, Encoding.UTF8);

			// Layout: an Int32 count, then per entry a UInt32 key, one byte for type and a
			// length-prefixed UTF-8 path string.
			tagBinaryReader.Write(effectMap.Count);
			foreach(KeyValuePair<uint, EffectInfo> item in effectMap)
			{
				uint		iId = item.Key;
				EffectInfo	pInfo = item.Value;
				
				tagBinaryReader.Write(iId);
				
				tagBinaryReader.Write(pInfo.type);
				tagBinaryReader.Write(pInfo.path);
			}
			
			tagBinaryReader.Close();
			fileStream.Close();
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
			if(this.effectMap == null)
			{
				this.effectMap = new Dictionary<uint, EffectInfo>();
			}
			else
			{
				this.effectMap.Clear();
			}
			
			BinaryReader tagBinaryReader = new BinaryReader(memStream, Encoding.UTF8);
			
			//读取结构
			int iCount = tagBinaryReader.ReadInt32();
			
			for(int i = 0; i < iCount; i++)
			{
				uint iId = tagBinaryReader.ReadUInt32();

				EffectInfo item = new EffectInfo();

				// Fields are read in the order SaveToBinaryFile writes them.
				item.type = tagBinaryReader.ReadByte();
				item.path = tagBinaryReader.ReadString();

				this.effectMap.Add(iId, item);
			}
			
			memStream.Close();
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		protected override void ParseData( string strData )
		{
			csv.Table kTable = new csv.Table();
			kTable.InitFromString(strData);

			// A new dictionary sized to the row count replaces any earlier one.
			effectMap = new Dictionary<uint, EffectInfo>(kTable.Count);
			count = (uint)kTable.Count;

			for (int i = 0; i < kTable.Count; i++)
			{
				EffectInfo item = new EffectInfo();				

				// byte.TryParse rejects anything non-numeric or outside 0–255; a value such as 300
				// logs the row index and skips the row.
				if(!byte.TryParse(kTable.Select(i, "member_star_level"), out item.type))
				{
					UnityEngine.Debug.LogError(string.Format("表[{0}]中第[{1}]行ID不正确!", mStrPath, i));
					continue;
				}

				// The path is set after insertion, which still reaches the stored entry because
				// EffectInfo is a class; a repeated star level throws ArgumentException.
				effectMap.Add((uint)item.type, item);
				item.path = kTable.Select(i, "effect");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DBTeamStarEffect(string strName, string strPath) 
			: base(strName, strPath)
		{
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public override void DoUnload()
		{
			effectMap.Clear();
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public EffectInfo GetInfo( byte type )
		{
			EffectInfo info = null;
			// The byte is widened to match the uint keys; unknown levels return null.
			if (effectMap.TryGetValue((uint)type, out info))
			{
				return info;
			}
			else
			{
				return null;
			}
		}
	}
}
