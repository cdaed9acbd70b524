namespace ly
{
	/// <summary>
	/// Sub types of material (stuff) items; 1 and 3 are the scrolls DBItem lists.
	/// </summary>
	public enum MaterialSubType : byte
	{
		MaterialType_1 = 1,
		MaterialType_3 = 3,
	}
}
