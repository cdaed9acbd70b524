/*
 * Loads pet inhesion rows, each a byte mod_idx plus six names, into a map keyed by mod_idx, from
 * CSV text via ParseData or from a binary stream via ParseBinaryMemoryStream; SaveToBinaryFile
 * writes the layout the stream reader expects. The most recently constructed instance is published
 * through a static field for GetInstance.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace ly
{
	public class DBPetInhesion : DBTextResource
	{
		[Serializable]
		public class PetInhesionInfo
		{
			public const int MAX_NAMES = 6;
			public byte mod_idx;
			public string[] names;

			public PetInhesionInfo()
			{
				names = new string[MAX_NAMES];
			}

			/// <summary>
			/// level is 1-based: level 1 returns names[0] and level 6 returns names[5]; 0 or
			/// anything above 6 throws IndexOutOfRangeException.
			/// </summary>
			public string name(byte level)
			{
				return names[level -1];
			}

			public void WriteIntoBinaryWriter(ref BinaryWriter binWriter)
			{
				binWriter.Write(mod_idx);
				for (int i = 0; i < MAX_NAMES; ++i)
				{
					// A null name is written as an empty string, so after a round trip through the
					// binary file it comes back as "" rather than null.
					binWriter.Write(names[i] == null ? "" : names[i]);
				}
			}

			public void ReadFromBinaryReader(ref BinaryReader binReader)
			{
				mod_idx = binReader.ReadByte();
				for (int i = 0; i < MAX_NAMES; ++i)
				{
					names[i] = binReader.ReadString();
				}
			}
		}

		/// <summary>
		/// Stays null until one of the parse methods runs.
		/// </summary>
		Dictionary<byte, PetInhesionInfo> _petInhesionInfoMap = null;

		public override void SaveToBinaryFile()
		{
			FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter ww = new BinaryWriter(fs, System.Text.Encoding.UTF8);
			int count = _petInhesionInfoMap.Count;
			ww.Write(count);
			foreach (KeyValuePair<byte, PetInhesionInfo> kvp in _petInhesionInfoMap)
			{
				byte key = kvp.Key;
				PetInhesionInfo info = kvp.Value;
				// After the leading Int32 count, each entry's key byte precedes the record's own
				// mod_idx byte and its six strings.
				ww.Write(key);
				info.WriteIntoBinaryWriter(ref ww);
			}
			fs.Close();
			ww.Close();
		}

		public override void ParseBinaryFile(string binaryFileName)
		{
			
		}

		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			if( _petInhesionInfoMap == null)
				_petInhesionInfoMap = new Dictionary<byte, PetInhesionInfo>();
			else
				_petInhesionInfoMap.Clear();

			BinaryReader br = new BinaryReader(memStream, System.Text.Encoding.UTF8);
			int count = br.ReadInt32();
			for (int i = 0; i < count; ++i)
			{
				byte key = br.ReadByte();
				PetInhesionInfo info = new PetInhesionInfo();
				info.ReadFromBinaryReader(ref br);
				_petInhesionInfoMap.Add(key, info);
			}
			memStream.Close();

		}

		static DBPetInhesion SInstance = null;
		public static DBPetInhesion GetInstance()
		{
			// Returns null until a DBPetInhesion has been constructed.
			return SInstance;
		}

        //! 构造.
		public DBPetInhesion(string strName, string strPath) : base(strName, strPath)
		{
			SInstance = this;
		}

		public override void DoUnload()
		{
			_petInhesionInfoMap.Clear();
		}

		protected override void ParseData(string strData)
		{
			base.ParseData(strData);

			csv.Table tableSettings = new csv.Table();
			tableSettings.InitFromString(strData);

			// A fresh dictionary replaces any earlier one, so reparsing discards previous rows; a
			// repeated mod_idx within one table makes Add throw.
			_petInhesionInfoMap = new Dictionary<byte, PetInhesionInfo>();
			PetInhesionInfo pet_inhesion_info = null;
			for (int i = 0; i < tableSettings.Count; i++)
			{
				pet_inhesion_info = new PetInhesionInfo();
				pet_inhesion_info.mod_idx = ParseBT(tableSettings.Select(i, "mod_idx"));
				for (int j = 0; j < PetInhesionInfo.MAX_NAMES; ++j)
				{
					pet_inhesion_info.names[j] = tableSettings.Select(i, "name_" + (j + 1));
				}
				_petInhesionInfoMap.Add(pet_inhesion_info.mod_idx, pet_inhesion_info);
			}

		}

		public PetInhesionInfo GetInfo(byte mod_idx)
		{
			PetInhesionInfo ret = null;
			if (_petInhesionInfoMap.TryGetValue(mod_idx, out ret))
			{
				return ret;
			}
			return null;
		}
	}
}
