// Stand-in for the widget library: a bitmap font. There are no glyphs: every character prints one unit wide and
// every line one unit high, so a printed size is (longest line in characters, number of lines).
using System.Text.RegularExpressions;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	static readonly Regex sColorCode = new Regex(@"\[([0-9a-fA-F]{6}|-)\]");
	static UIFont sBlank;

	/// <summary>A font on an object of its own, for labels that were given none.</summary>
	internal static UIFont Blank
	{
		get
		{
			if (sBlank == null) sBlank = new GameObject("Blank font").AddComponent<UIFont>();
			return sBlank;
		}
	}

	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		return PrintedSize(text, encoding);
	}

	internal static Vector2 PrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = sColorCode.Replace(text, "");
		string[] lines = text.Split('\n');
		int width = 0;
		foreach (string line in lines) width = Mathf.Max(width, line.Length);
		return new Vector2(width, lines.Length);
	}
}
