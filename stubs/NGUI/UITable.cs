// Stand-in for the widget library: lays its children out as a table, each cell as large as the widgets of its child
// (columns to a row, 0: one row), top to bottom, on Reposition, at Start and in the frame after repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> children = UIGrid.Placed(transform, hideInactive, sorted);
		int cols = columns > 0 ? columns : Mathf.Max(1, children.Count);
		int rows = (children.Count + cols - 1) / cols;
		Vector3[] mins = new Vector3[children.Count];
		Vector3[] maxs = new Vector3[children.Count];
		float[] widths = new float[cols];
		float[] heights = new float[rows];
		for (int i = 0; i < children.Count; i++)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i]);
			mins[i] = Vector3.Scale(b.min, children[i].localScale);
			maxs[i] = Vector3.Scale(b.max, children[i].localScale);
			widths[i % cols] = Mathf.Max(widths[i % cols], maxs[i].x - mins[i].x);
			heights[i / cols] = Mathf.Max(heights[i / cols], maxs[i].y - mins[i].y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < children.Count; c++)
			{
				int i = r * cols + c;
				Transform t = children[i];
				t.localPosition = new Vector3(x + padding.x - mins[i].x, y - padding.y - maxs[i].y, t.localPosition.z);
				x += widths[c] + padding.x * 2f;
			}
			y -= heights[r] + padding.y * 2f;
		}
	}
}
