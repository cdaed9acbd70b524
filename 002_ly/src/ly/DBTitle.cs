/*
 * Keeps title type records in a dictionary keyed by uint. ParseData fills it from CSV rows keyed
 * by type_idx, and ParseBinaryMemoryStream fills it from a stream. SaveToBinaryFile writes the
 * fields in the same order the stream parser reads them back. GetTitleTypeInfo looks up one record
 * and returns null when it is absent.
 */
namespace ly {
	using System.IO;
	using System.Text;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using zenvodor.app.title;

	public class DBTitle : DBTextResource {
		public DBTitle(string path, string name) : base(path, name) {
			mItems = new Dictionary<uint, TitleTypeInfo>();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
			public override void DoUnload() {
			mItems.Clear();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SaveToBinaryFile ()
		{
			FileStream fs = new FileStream (this.mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None );
			BinaryWriter bWriter = new BinaryWriter (fs, Encoding.UTF8);
			// Layout: an int count, then for each entry a uint key, uint type_idx, byte
			// title_type, length-prefixed name, uint shelf_life, and length-prefixed icon and
			// effect strings.
			int iCount = this.mItems.Count;
			bWriter.Write (iCount);
			// 输出表数据
			foreach (KeyValuePair<uint, TitleTypeInfo> kv in mItems) {
				uint id = kv.Key;
				TitleTypeInfo info = kv.Value;
				bWriter.Write (id);
				bWriter.Write (info.type_idx);
				bWriter.Write (info.title_type);
				bWriter.Write (info.name);
				bWriter.Write (info.shelf_life);
				bWriter.Write (info.icon);
				bWriter.Write (info.effect);
			}
			bWriter.Close ();
			fs.Close ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ParseBinaryFile (string binaryFileName)
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ParseBinaryMemoryStream (MemoryStream memStream)
		{
			// Resetting the dictionary makes this a full replacement; Add below still throws if
			// the stream repeats an id.
			if (null == mItems) {
				mItems = new Dictionary<uint, TitleTypeInfo>();
			} else {
				mItems.Clear ();
			}

			BinaryReader binReader = new BinaryReader (memStream, Encoding.UTF8);
			int iCount = binReader.ReadInt32 ();
			for (int i = 0 ; i < iCount ; ++i ) {
				// Reads the fields in exactly the order SaveToBinaryFile writes them, so a field
				// added on one side must be added on the other.
				uint id = binReader.ReadUInt32 ();
				TitleTypeInfo info = new TitleTypeInfo();
				info.type_idx = binReader.ReadUInt32();
				info.title_type = binReader.ReadByte();
				info.name = binReader.ReadString();
				info.shelf_life = binReader.ReadUInt32();
				info.icon = binReader.ReadString();
				info.effect = binReader.ReadString();
				this.mItems.Add(id, info);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
			protected override void ParseData(string data) {
			csv.Table table = new csv.Table();
			table.InitFromString(data);
			int rowCount = table.Count;
			for (int ii = 0; ii < rowCount; ++ii) {
				TitleTypeInfo typeInfo = new TitleTypeInfo ();
				typeInfo.type_idx = DBTextResource.ParseUI_s (table.Select (ii, "type_idx"), 0u);
				typeInfo.title_type = DBTextResource.ParseBT_s (table.Select (ii, "title_type"), 0);
				typeInfo.name = table.Select (ii, "name");
				typeInfo.icon = table.Select (ii, "icon");
				typeInfo.effect = table.Select (ii, "effect");
				typeInfo.shelf_life = DBTextResource.ParseUI_s (table.Select (ii, "shelf_life"), 0u);
				// The first row with a given type_idx wins, and later rows with the same value are
				// dropped without notice.
				if (!mItems.ContainsKey (typeInfo.type_idx)) {
					mItems.Add (typeInfo.type_idx, typeInfo);
				}
			}
			table.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TitleTypeInfo GetTitleTypeInfo(uint id)
		{
			if (mItems.ContainsKey (id)) {
				return mItems [id];
			}
			return null;
		}
		private Dictionary<uint, TitleTypeInfo> mItems;
	}

}
