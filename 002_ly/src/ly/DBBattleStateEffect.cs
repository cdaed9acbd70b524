/*
 * Maps each battle status type to the effect, sound, scale factors and bind position shown for it.
 * Rows come either from a CSV table through ParseData or from a binary stream through
 * ParseBinaryMemoryStream. SaveToBinaryFile writes the dictionary in the layout that reader
 * expects. The constructor stores each new instance in the static mkInstance, so GetInstance
 * returns the DBBattleStateEffect constructed last, and callers query it through GetEffectInfo.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System;
using zenvodor.app.unit;

namespace ly
{
	public class DBBattleStateEffect : DBTextResource
	{
		[Serializable]
		public enum BindPosition
		{
			BP_None,
			BP_Head,
			BP_Body,
			BP_Foot
		}

		[Serializable]
		public class EffectInfo
		{
			public BattleStatusType meType;
			public string mstrEffect;
			public string mstrAudio;
			public float mfWholeScale;
			public float mfVeticalScale;
			public float mfHorizontalScale;
			public BindPosition meBindPos;
		}

		/// <summary>
		/// Keyed by EffectInfo.meType, so each status type has at most one entry.
		/// </summary>
		Dictionary<BattleStatusType, EffectInfo> mkEffectInfos;
		
		#region 二进制保存
		
		public override void SaveToBinaryFile()
		{
			FileStream fileStream = new FileStream(mDBBinaryFileName, FileMode.OpenOrCreate, FileAccess.Write,FileShare.None);
			BinaryWriter writer = new BinaryWriter(fileStream, System.Text.Encoding.UTF8);
			
			int iCount = mkEffectInfos.Count;
			writer.Write(iCount);

			foreach (KeyValuePair<BattleStatusType, EffectInfo> pair in mkEffectInfos)
			{
				BattleStatusType eType = pair.Key;
				EffectInfo kEffectInfo = pair.Value;

				// Enums are stored as their int values, so reordering BattleStatusType or
				// BindPosition members changes how existing binary data reads back. Strings are
				// written length-prefixed in UTF-8 to match ReadString.
				writer.Write((int)eType);
				writer.Write((int)kEffectInfo.meType);
				writer.Write(kEffectInfo.mstrEffect);
				writer.Write(kEffectInfo.mstrAudio);
				writer.Write(kEffectInfo.mfWholeScale);
				writer.Write(kEffectInfo.mfVeticalScale);
				writer.Write(kEffectInfo.mfHorizontalScale);
				writer.Write((int)kEffectInfo.meBindPos);
			}
			
			fileStream.Close();
			writer.Close();
		}
		
		public override void ParseBinaryFile(string binaryFileName)
		{
			
		}
		
		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			if(null == mkEffectInfos)
			{
				mkEffectInfos = new Dictionary<BattleStatusType, EffectInfo>();
			}
			else
			{
				mkEffectInfos.Clear();
			}
			
			BinaryReader reader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
			
			int iCount = reader.ReadInt32();
			for(int i=0; i<iCount; ++i)
			{
				// Both the key and meType are read, even though text loading makes them equal,
				// because the writer stores both.
				BattleStatusType eType = (BattleStatusType)reader.ReadInt32();
				EffectInfo kEffectInfo = new EffectInfo();
				kEffectInfo.meType = (BattleStatusType)reader.ReadInt32();
				kEffectInfo.mstrEffect = reader.ReadString();
				kEffectInfo.mstrAudio = reader.ReadString();
				kEffectInfo.mfWholeScale = reader.ReadSingle();
				kEffectInfo.mfVeticalScale = reader.ReadSingle();
				kEffectInfo.mfHorizontalScale = reader.ReadSingle();
				kEffectInfo.meBindPos = (BindPosition)reader.ReadInt32();
				
				mkEffectInfos.Add(eType, kEffectInfo);
			}

			memStream.Close();
		}
		
		#endregion
		
		public static DBBattleStateEffect mkInstance;
		
		public static DBBattleStateEffect GetInstance()
		{
			return mkInstance;
		}

		public DBBattleStateEffect(string strName, string strPath)
			: base(strName, strPath)
		{
			mkEffectInfos = new Dictionary<BattleStatusType, EffectInfo>();
			mkInstance = this;
		}

		public override void DoUnload()
		{
			mkEffectInfos.Clear();
		}

		public EffectInfo GetEffectInfo(BattleStatusType eType)
		{
			EffectInfo kInfo = null;
			// An absent status type yields null rather than an exception, so callers must check
			// the result.
			if(mkEffectInfos.TryGetValue(eType, out kInfo))
			{
				return kInfo;
			}
			
			return null;
		}
		
		protected override void ParseData(string strData)
		{
			csv.Table kTable = new csv.Table();
			kTable.InitFromString(strData);
			for(int i=0; i<kTable.Count; ++i)
			{
				EffectInfo kEffectInfo = new EffectInfo();
				// Enum.Parse takes the member name, case-sensitively, or a numeric string, and
				// throws on anything else, so a bad Type or BindPos cell stops parsing of the
				// whole table.
				kEffectInfo.meType = (BattleStatusType)Enum.Parse(typeof(BattleStatusType), kTable.Select(i, "Type"));
				kEffectInfo.mstrEffect = kTable.Select(i, "Effect");
				kEffectInfo.mstrAudio = kTable.Select(i, "Sound");
				kEffectInfo.mfWholeScale = DBTextResource.ParseF(kTable.Select(i, "WholeScale"));
				kEffectInfo.mfVeticalScale = DBTextResource.ParseF(kTable.Select(i, "VerticalScale"));
				kEffectInfo.mfHorizontalScale = DBTextResource.ParseF(kTable.Select(i, "HorizontalScale"));
				kEffectInfo.meBindPos = (BindPosition)Enum.Parse(typeof(BindPosition), kTable.Select(i, "BindPos"));
				
				// A second row with the same Type makes Dictionary.Add throw ArgumentException,
				// while the rows parsed before it stay in the dictionary.
				mkEffectInfos.Add(kEffectInfo.meType, kEffectInfo);
			}
		}
	}
}
