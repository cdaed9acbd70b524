/*
 * Loads per-level experience requirements into a dictionary keyed by level, either from a CSV text
 * table or from a compact binary stream, and can write that dictionary back out in the same binary
 * layout. Text input goes from ParseData to InitItems, which fills mItems from the table and then
 * empties the table. Binary input fills mItems directly in ParseBinaryMemoryStream. GetLevelInfo
 * then answers lookups from mItems.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;
using csv;
using zenvodor.app.unit;

namespace ly
{
	public class DBActorLevel : DBTextResource
	{
		/// <summary>
		/// Holds parsed CSV rows only between InitFromString and the end of InitItems; after that,
		/// mItems is the only copy of the data.
		/// </summary>
		private Table mTable;
		private Dictionary<short, ActorLevels> mItems;

		public override void SaveToBinaryFile()
		{
			FileStream fileStream = new FileStream(mDBBinaryFileName, FileMode.OpenOrCreate, FileAccess.Write,FileShare.None);
			BinaryWriter writer = new BinaryWriter(fileStream, System.Text.Encoding.UTF8);

			// Binary layout is an Int32 entry count, then for each entry the Int16 key, the level
			// and four UInt32 values, in exactly the order ParseBinaryMemoryStream reads them
			// back.
			int iCount = mItems.Count;
			writer.Write (iCount);

			foreach(KeyValuePair<short, ActorLevels> pair in mItems)
			{
				short sLevel = pair.Key;
				ActorLevels info = pair.Value;

				writer.Write (sLevel);
				writer.Write (info.level);
				writer.Write (info.require_exp);
				writer.Write (info.require_exp_count);
				writer.Write (info.pet_require_exp);
				writer.Write (info.pet_require_exp_count);
			}

			fileStream.Close();
			writer.Close();
		}

		public override void ParseBinaryFile(string binaryFileName)
		{
		}

		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			if (mItems == null)
			{
				mItems = new Dictionary<short, ActorLevels>();
			}
			else
			{
				mItems.Clear();
			}
			
			BinaryReader reader = new BinaryReader (memStream, System.Text.Encoding.UTF8);
			
			// Reading must mirror SaveToBinaryFile field by field; a change of order or width on
			// either side misaligns every record after it.
			int iCount = reader.ReadInt32();
			for(int i=0; i<iCount; ++i)
			{
				short sKey = reader.ReadInt16();
				ActorLevels info = new ActorLevels();
				info.level = reader.ReadInt16();
				info.require_exp = reader.ReadUInt32();
				info.require_exp_count = reader.ReadUInt32();
				info.pet_require_exp = reader.ReadUInt32();
				info.pet_require_exp_count = reader.ReadUInt32();

				mItems.Add(sKey, info);
			}
			memStream.Close();
		}

		public DBActorLevel(string name,string path)
			: base(name,path)
		{
			mTable = new Table();
			mItems = new Dictionary<short, ActorLevels>();
		}

		public override void DoUnload()
		{
			mTable = new Table();
			mItems.Clear();
		}

		protected override void ParseData(string data)
		{
			mTable.InitFromString(data);
			InitItems();
		}

		protected void InitItems()
		{
			int iCount = mTable.Count;
			for(int i=0; i<iCount; ++i)
			{
				ActorLevels info = new ActorLevels();
				info.level = ParseS_s(mTable.Select(i, "level"), 0);
				info.require_exp = ParseUI_s(mTable.Select(i, "require_exp"), 0u);
				info.require_exp_count = ParseUI_s(mTable.Select(i, "require_exp_count"), 0u);
				info.pet_require_exp = ParseUI_s(mTable.Select(i, "pet_require_exp"), 0u);
				info.pet_require_exp_count = ParseUI_s(mTable.Select(i, "pet_require_exp_count"), 0u);

				// Keyed by the row's own level, so two rows with the same level make
				// Dictionary.Add throw ArgumentException.
				mItems.Add(info.level, info);
			}
			//release table memory
			mTable.Clear();
		}

		public ActorLevels GetLevelInfo(short level)
		{
			// A level of zero or below returns null without logging, unlike a positive level that
			// has no row, which logs an error first.
			if(level <= 0)
			{
				return null;
			}
			if(!mItems.ContainsKey(level))
			{
				Debug.LogError(string.Format("ActorLevels GetLevelInfo Level[{0}] don't exist",level));
				return null;
			}
			return mItems[level];
		}

	}
}
