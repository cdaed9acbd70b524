namespace ly
{
	public static class DBIcon
	{
		/// <summary>
		/// How an actor moves, as the move messages carry it (one byte).
		/// </summary>
		public enum MoveAction : byte
		{
			walk,
			run,
			jump,
			jumpchangedir,
		}
	}
}
