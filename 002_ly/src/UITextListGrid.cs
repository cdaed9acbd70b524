/*
 * Lays out the children of its GameObject on a grid and keeps a name-to-object map of them, so a
 * named child can be looked up later or slid into view. Reposition rebuilds both the map and the
 * positions; Awake runs it once, and Update runs it again whenever repositionNow is set.
 * SetCurrentDisplay moves every mapped child sideways so that the named one lands at x 0.
 * GetTextList returns the UITextList component of the named child.
 */
using UnityEngine;
using System.Collections.Generic;

[ ExecuteInEditMode ]
public class UITextListGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>
	/// Zero or less means no wrapping: x grows without limit, so every child stays on one row
	/// (Horizontal) or one column (Vertical).
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;
	public bool repositionNow = false;
	
	Dictionary<string, GameObject> mTextListDict = new Dictionary<string, GameObject>();

	void Awake()
	{
		mStarted = true;
		Reposition();
	}
	
	void Update ()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
	
	static public int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

	public void Reposition ()
	{
		if (!mStarted)
		{
			// Before Awake the layout is only requested. The flag makes Update run it later.
			repositionNow = true;
		}
		else
		{
			mTextListDict = new Dictionary<string, GameObject> ();

			Transform myTrans = transform;
			int x = 0;
			int y = 0;

			if (sorted)
			{
				// When hideInactive is set, inactive children are dropped before sorting, so they
				// are neither placed nor mapped. The unsorted branch below still adds them to the
				// map.
				List<Transform> list = new List<Transform>();

				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform t = myTrans.GetChild(i);
					if (t != null && (!hideInactive || NGUITools.GetActive(t.gameObject)))
						list.Add(t);
				}

				list.Sort(SortByName);

				for (int i = 0, imax = list.Count; i < imax; ++i)
				{
					Transform t = list[i];

					// Dictionary.Add throws on a duplicate key, so a second child with the same
					// name stops the layout at that point.
					mTextListDict.Add (t.name, t.gameObject);

					if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
					float depth = t.localPosition.z;

					t.localPosition = (arrangement == Arrangement.Horizontal) ?
						new Vector3(cellWidth * x, -cellHeight * y, depth) :
						new Vector3(cellWidth * y, -cellHeight * x, depth);

					// With maxPerLine 3 and 200-unit cells, the fourth placed child gets x 0 and y
					// 1. That puts it at (0, -200) for Horizontal, or at (200, 0) for Vertical.
					if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
				}
			}
			else
			{
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform t = myTrans.GetChild(i);
					mTextListDict.Add (t.name, t.gameObject);

					if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
					float depth = t.localPosition.z;

					t.localPosition = (arrangement == Arrangement.Horizontal) ?
						new Vector3(cellWidth * x, -cellHeight * y, depth) :
						new Vector3(cellWidth * y, -cellHeight * x, depth);

					if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
				}
			}
		}
	}

	public void SetCurrentDisplay(string str)
	{
        GameObject obj = null;
        // tweenposition type local, so can only addto x
		if (mTextListDict.TryGetValue (str, out obj))
		{
            // If the chosen child sits at x 400, every child tweens from where it is now by -400
            // over 0.5 seconds, which brings the chosen one to x 0.
            Vector3 target = new Vector3(-obj.transform.localPosition.x, 0, 0);
            foreach (GameObject go in mTextListDict.Values)
            {
                Vector3 origin = go.transform.localPosition + target;

                TweenPosition.Begin(go, 0.5f, origin).method = UITweener.Method.EaseInOut;
            }
		}
	}

	public UITextList GetTextList (string str)
	{
		GameObject obj = null;
		mTextListDict.TryGetValue (str, out obj);
        if (obj != null)
        {
            return obj.GetComponent<UITextList>();
        }
        return null;
	}

}
