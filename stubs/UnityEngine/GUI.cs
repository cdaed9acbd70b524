// Stand-in for the Unity engine: the immediate-mode GUI drawn in OnGUI. Nothing is drawn and nothing is recorded:
// a text field gives back its text, a button is never pressed.
namespace UnityEngine
{
	public static class GUI
	{
		public static void Label(Rect position, string text)
		{
		}

		public static string TextField(Rect position, string text)
		{
			return text;
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}
	}
}
