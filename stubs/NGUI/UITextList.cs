// Stand-in for the widget library: a list of text lines shown on a label, at most maxEntries (the oldest go first).
// TotalLines is a member our copy of the library added: the number of lines held.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int maxEntries = 50;

	List<string> mLines = new List<string>();

	public int TotalLines
	{
		get { return mLines.Count; }
	}

	void Awake()
	{
		if (textLabel == null) textLabel = GetComponent<UILabel>();
	}

	public void Add(string text)
	{
		mLines.AddRange((text ?? "").Split('\n'));
		while (mLines.Count > maxEntries) mLines.RemoveAt(0);
		if (textLabel != null) textLabel.text = string.Join("\n", mLines.ToArray());
	}
}
