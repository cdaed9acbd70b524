namespace ly
{
	/// <summary>
	/// The client's version: the highest one listed in the version table (/XML/version.xml),
	/// "0.0.0" before that table is loaded.
	/// </summary>
	public static class ClientVersion
	{
		public static string FormatVersion(string strPre, ushort main, ushort sub, ushort min, ushort build, uint reversion)
		{
			return string.Format("{0}{1}.{2}.{3}.{4}.{5}", strPre, main, sub, min, build, reversion);
		}

		static DBVersion GetTable()
		{
			DBManager kMgr = DBManager.GetInstance();
			DBVersion kTable = kMgr == null ? null : kMgr.GetDB<DBVersion>();
			return (kTable != null && kTable.IsLoaded) ? kTable : null;
		}

		/// <summary>
		/// main.sub.min
		/// </summary>
		public static string GetMainVersionStr()
		{
			DBVersion kTable = GetTable();
			return kTable == null ? "0.0.0" : string.Format("{0}.{1}.{2}", kTable.mMaxMain, kTable.mMaxSub, kTable.mMaxMin);
		}

		public static string GetVerstionStr()
		{
			DBVersion kTable = GetTable();
			return kTable == null ? "0.0.0" : FormatVersion(string.Empty, kTable.mMaxMain, kTable.mMaxSub, kTable.mMaxMin, kTable.mMaxBuild, kTable.mReversion);
		}
	}
}
