// Stand-in for the HTML label of the HTML rendering engine (see HTMLEngine.cs). Setting html lays the text out
// (tags left out, <br> a new line, lines wrapped at maxLineWidth characters when set; every character one unit wide
// and every line one unit high) between the beforeChanged and afterChanged callbacks; Compiler gives the laid-out
// size. A tap on the label sends HtEngine.LinkFunctionName with the target of its first link. Nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public class NGUIHTML : MonoBehaviour
{
	public enum AutoScrollType
	{
		Fixed,
		AUTO_TOP,
		AUTO_BOTTOM,
	}

	public delegate void OnChanged(NGUIHTML html);

	/// <summary>The size of the laid-out text.</summary>
	public class HtCompiler
	{
		public int MaxWidth;
		public int CompiledHeight;
	}

	static readonly Regex sBreak = new Regex(@"<br\s*/?>", RegexOptions.IgnoreCase);
	static readonly Regex sTag = new Regex(@"<[^>]*>");
	static readonly Regex sLink = new Regex(@"<a\s[^>]*href\s*=\s*[""']?([^""'>\s]+)", RegexOptions.IgnoreCase);

	public OnChanged beforeChanged;
	public OnChanged afterChanged;
	public AutoScrollType autoScroll = AutoScrollType.Fixed;
	public bool autoScroll2BottomWhenFulled;
	public int maxLineWidth;

	string mHtml = "";
	int mMaxWidth;
	int mCompiledHeight;

	public HtCompiler Compiler
	{
		get { return new HtCompiler { MaxWidth = mMaxWidth, CompiledHeight = mCompiledHeight }; }
	}

	public string html
	{
		get { return mHtml; }
		set
		{
			mHtml = value ?? "";
			if (beforeChanged != null) beforeChanged(this);
			string text = sTag.Replace(sBreak.Replace(mHtml, "\n"), "");
			int width = 0;
			int height = 0;
			foreach (string line in text.Split('\n'))
			{
				int len = line.Length;
				int wrap = maxLineWidth > 0 ? maxLineWidth : Mathf.Max(1, len);
				height += Mathf.Max(1, (len + wrap - 1) / wrap);
				width = Mathf.Max(width, Mathf.Min(len, wrap));
			}
			mMaxWidth = width;
			mCompiledHeight = height;
			if (afterChanged != null) afterChanged(this);
		}
	}

	void OnClick()
	{
		Match m = sLink.Match(mHtml);
		if (m.Success && !string.IsNullOrEmpty(HTMLEngine.HtEngine.LinkFunctionName))
			gameObject.SendMessage(HTMLEngine.HtEngine.LinkFunctionName, m.Groups[1].Value, SendMessageOptions.DontRequireReceiver);
	}
}
