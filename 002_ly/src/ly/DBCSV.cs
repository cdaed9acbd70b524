/*
 * Keeps a whole CSV table as it is and exposes it through the Table property for generic lookups.
 * It loads from text via ParseData or from a binary stream via ParseBinaryMemoryStream, and the
 * Table class does the serialising in both directions.
 */
using System.IO;
using System.Text;
using csv;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ly
{
	//general from csv table
	public class DBCSV : DBTextResource
	{
		protected Table mTable;
		public Table Table
		{
			get
			{
				return mTable;
			}
		}

		public DBCSV(string strName, string strPath)
			:base(strName,strPath)
		{
			mTable = new Table();
		}

		public override void DoUnload()
		{
			// A fresh Table replaces the old one instead of clearing it, so a reference taken
			// earlier from the Table property keeps the old rows.
			mTable = new Table();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ParseData(string strData)
		{
			mTable.InitFromString(strData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SaveToBinaryFile()
		{
			FileStream fileStream = new FileStream(mDBBinaryFileName, FileMode.OpenOrCreate, FileAccess.Write,FileShare.None);
			BinaryWriter writer = new BinaryWriter(fileStream, System.Text.Encoding.UTF8);
			mTable.WriteDataToWritter(ref writer);
			fileStream.Close();
			writer.Close();
		}

		public override void ParseBinaryFile(string binaryFileName)
		{
		}

		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			if(mTable == null)
			{
				mTable = new Table();
			}
			// Clearing first means the binary data replaces any rows loaded earlier instead of
			// adding to them.
			mTable.Clear();
			BinaryReader reader = new BinaryReader (memStream, System.Text.Encoding.UTF8);
			mTable.ReadDataFromReader(ref reader);
			memStream.Close();
		}
	}
}
