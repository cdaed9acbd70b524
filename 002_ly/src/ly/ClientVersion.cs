namespace ly
{
	/// <summary>
	/// The client's version: the highest one listed in the version table (/XML/version.xml); before
	/// the tables load (the version check comes first), in the copy the client ships in Resources.
	/// </summary>
	public static class ClientVersion
	{
		class Shipped : DBVersion
		{
			public static readonly Shipped Table = new Shipped();

			Shipped() : base("version", "/XML/version.xml")
			{
				ParseData(((UnityEngine.TextAsset)UnityEngine.Resources.Load("XML/version")).text);
				IsLoaded = true;
			}
		}

		public static string FormatVersion(string strPre, ushort main, ushort sub, ushort min, ushort build, uint reversion)
		{
			return string.Format("{0}{1}.{2}.{3}.{4}.{5}", strPre, main, sub, min, build, reversion);
		}

		static DBVersion GetTable()
		{
			DBManager kMgr = DBManager.GetInstance();
			DBVersion kTable = kMgr == null ? null : kMgr.GetDB<DBVersion>();
			return (kTable != null && kTable.IsLoaded) ? kTable : Shipped.Table;
		}

		/// <summary>
		/// main.sub.min
		/// </summary>
		public static string GetMainVersionStr()
		{
			DBVersion kTable = GetTable();
			return string.Format("{0}.{1}.{2}", kTable.mMaxMain, kTable.mMaxSub, kTable.mMaxMin);
		}

		public static string GetVerstionStr()
		{
			DBVersion kTable = GetTable();
			return FormatVersion(string.Empty, kTable.mMaxMain, kTable.mMaxSub, kTable.mMaxMin, kTable.mMaxBuild, kTable.mReversion);
		}
	}
}
