namespace ly
{
	/// <summary>
	/// Implicit values start at 0, so PT_Normal is the default. Reordering changes the stored
	/// numbers.
	/// </summary>
	public enum PortalType
	{
		PT_Normal,
		PT_ChangeMap,
		PT_EnterInstance,
		PT_ResetLevel,
		PT_MonsterInvasion,
		PT_Cross
	}
}
