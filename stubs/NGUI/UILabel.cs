// Stand-in for the widget library: a text label. It holds its text and raises OnTextChangeCallback (a member our copy
// of the library added) when the text changes; its size is the printed size of the text. Drawing does nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	public delegate void deleOnTextChange(UILabel caller);

	/// <summary>Raised after the text changed.</summary>
	public deleOnTextChange OnTextChangeCallback;

	public int lineWidth;

	UIFont mFont;
	string mText = "";

	/// <summary>The label's font; a label given none (its prefab is not in the repo) prints with a blank one.</summary>
	public UIFont font
	{
		get
		{
			if (mFont == null) mFont = UIFont.Blank;
			return mFont;
		}
		set { mFont = value; }
	}

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			if (OnTextChangeCallback != null) OnTextChangeCallback(this);
		}
	}

	/// <summary>The printed size of the text (colour codes left out), in units of the font size.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			Vector2 size = UIFont.PrintedSize(mText, true);
			if (lineWidth > 0 && transform.localScale.x > 0f) size.x = Mathf.Min(size.x, lineWidth / transform.localScale.x);
			return size;
		}
	}
}
