using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simple grid that can be used to layout child elements
/// Keep in mind that Grid no longer uses Update() to reposition itself.
/// If you mode your objects dynamically, you should call Reposition() afterwards to re-sort the items.
/// </summary>

[ExecuteInEditMode]
public class MenuGrid : MonoBehaviour
{
	/// <summary>
	/// Horizontal fills rows first; Vertical swaps the axes and fills columns first.
	/// </summary>
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>
	/// 0 means no wrapping, so every item lands on a single line.
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;

	void Awake ()
	{
		// Set before Reposition so the first layout runs at once instead of waiting for Update.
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

	/// <summary>
	/// A child without UIMainMenuOrder always sorts as "less". Equal indices return 0, so items
	/// with the same order keep no guaranteed relative order.
	/// </summary>
	public static int SortByOrder(Transform a, Transform b)
    {
        UIMainMenuOrder transA = a.GetComponent<UIMainMenuOrder>();
        UIMainMenuOrder transB = b.GetComponent<UIMainMenuOrder>();
        if (transA == null) return (transB == null) ? 0 : -1;

        if (transB == null) return 1;

        if (transA.mMainMenuIndex > transB.mMainMenuIndex)
            return 1;
        else if (transA.mMainMenuIndex < transB.mMainMenuIndex)
            return -1;
        else
            return 0;
    }


	/// <summary>
	/// Recalculate the position of all elements within the grid, sorting them by menu order if necessary.
	/// </summary>

	public void Reposition ()
	{
		if (!mStarted)
		{
			// A call before Awake is deferred to the next Update through repositionNow.
			repositionNow = true;
			return;
		}
		
		Transform t = transform;
        int x = 0;
		int y = 0;
	
	    if (sorted)
	    {
	        List<Transform> list = new List<Transform>();
	
	        for (int i = 0; i < t.childCount; ++i)
	        {
	            Transform child = t.GetChild(i);
	            if (child)
	            {
	                if (!hideInactive || child.gameObject.activeSelf)
	                    list.Add(child);
	            }
	        }
	        list.Sort(SortByOrder);
	
	        for (int i = 0, imax = list.Count; i < imax; ++i)
	        {
	            Transform child = list[i];
	            if (!child.gameObject.activeSelf && hideInactive) continue;
	            float depth = child.localPosition.z;
	            // Existing z is kept so child depth ordering survives the layout.
	            child.localPosition = (arrangement == Arrangement.Horizontal) ?
	                new Vector3(cellWidth * x, -cellHeight * y, depth) :
	                new Vector3(cellWidth * y, -cellHeight * x, depth);
	
	            // Example: with maxPerLine 3, items 0 to 2 fill row 0 and item 3 wraps to x 0, y
	            // 1.
	            if (++x >= maxPerLine && maxPerLine > 0)
	            {
	                x = 0;
	                ++y;
	            }
	        }
	    }
	    else
	    {
	        for (int i = 0; i < t.childCount; ++i)
	        {
	            Transform child = t.GetChild(i);
	            if (!child.gameObject.activeSelf && hideInactive) continue;
	            float depth = child.localPosition.z;
	            child.localPosition = (arrangement == Arrangement.Horizontal) ?
	                new Vector3(cellWidth * x, -cellHeight * y, depth) :
	                new Vector3(cellWidth * y, -cellHeight * x, depth);
	
	            if (++x >= maxPerLine && maxPerLine > 0)
	            {
	                x = 0;
	                ++y;
	            }
	        }
	    }

        // Re-adjust the drag bounds
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        // Scroll bounds depend on child positions, so they are refreshed after every layout.
        if (drag != null) drag.UpdateScrollbars(true);
	}
}
