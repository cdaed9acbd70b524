// Stand-in for the widget library: a text input. Typed text arrives as OnInput (see UICamera.Type): characters are
// appended, "\b" deletes the last one and "\n" submits, which raises onSubmit with the text and sends OnSubmit to the
// object. The label shows the text.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public OnSubmit onSubmit;

	UILabel mLabel;
	string mText = "";

	/// <summary>The label given, else the first one found on or below the input when it is first needed (a placeholder
	/// grows its children after the input).</summary>
	public UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponentInChildren<UILabel>();
			return mLabel;
		}
		set { mLabel = value; }
	}

	/// <summary>The text, kept in the label when there is one (so text written to the label is the input's).</summary>
	public string text
	{
		get { return label != null ? label.text : mText; }
		set
		{
			mText = value ?? "";
			if (label != null) label.text = mText;
		}
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
		}
	}

	void OnInput(string input)
	{
		if (!enabled) return;
		foreach (char c in input)
		{
			if (c == '\b')
			{
				string t = text;
				if (t.Length > 0) text = t.Substring(0, t.Length - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				if (onSubmit != null) onSubmit(text);
				gameObject.SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				text += c;
			}
		}
	}
}
