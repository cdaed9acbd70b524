namespace ly
{
	/// <summary>
	/// The character levels that open features (the same gates UIMainmapWindow checks).
	/// </summary>
	public enum EUnitLimit : uint
	{
		PET_OPEN_LEVEL = 13,
		GODHOOD_OPEN_LEVEL = 20,
		POLIS_OPEN_LEVEL = 30,
	}
}
