/*
 * Holds title limits and the record that describes one title type; this file shows no
 * serialization for either.
 */
using Net;

namespace zenvodor.app.title
{
	[System.Serializable]
	public class TitleDef
	{
		public const int MAX_TITLE_STR_LEN = 24;
		public const int INVALID_TITLE_ID = 0;
		public const int MAX_DISPLAY_COUNT = 3;
	}

	[System.Serializable]
	public class TitleTypeInfo
	{
		public uint  type_idx;
		public byte    title_type;
		public string  name;
		public uint    shelf_life;
		public string  icon;
		public string  effect;
	}


}
