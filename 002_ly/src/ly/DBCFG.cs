namespace ly
{
	/// <summary>
	/// Names under which Game.Init registers tables with DBManager.
	/// </summary>
	public static class DBCFG
	{
		public const string NPCDIALOG = "DBDialog";
	}
}
