// Stand-in for the widget library: the geometry helpers our code calls.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>The bounds of the active widgets at and below t, in t's local space (empty bounds when none).</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			Vector3 lo, hi;
			w.GetLocalCorners(out lo, out hi);
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = new Vector3(i < 2 ? lo.x : hi.x, i % 2 == 0 ? lo.y : hi.y, 0f);
				Vector3 p = t.InverseTransformPoint(w.transform.TransformPoint(corner));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}

	/// <summary>The shift that brings the rectangle (minRect, maxRect) inside the area (minArea, maxArea); zero when
	/// it is inside already.</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		return new Vector2(Constrain(minRect.x, maxRect.x, minArea.x, maxArea.x), Constrain(minRect.y, maxRect.y, minArea.y, maxArea.y));
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		if (min < areaMin) return areaMin - min;
		if (max > areaMax) return areaMax - max;
		return 0f;
	}
}
