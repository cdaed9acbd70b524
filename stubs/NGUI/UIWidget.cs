// Stand-in for the widget library: the base of everything drawn (label, sprite, texture). It keeps the widget's
// colour, alpha and pivot; drawing does nothing. A widget spans relativeSize times its local scale, placed by pivot.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>Size of the widget in units of its local scale.</summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	/// <summary>Local corners (min, max) of the widget before its transform, from its size and pivot.</summary>
	internal void GetLocalCorners(out Vector3 min, out Vector3 max)
	{
		Vector2 size = relativeSize;
		int p = (int)mPivot;
		float x = (p % 3) * 0.5f;	// 0 left, 0.5 centre, 1 right
		float y = (p / 3) * 0.5f;	// 0 top, 0.5 centre, 1 bottom
		min = new Vector3(-x * size.x, (y - 1f) * size.y, 0f);
		max = new Vector3((1f - x) * size.x, y * size.y, 0f);
	}

	/// <summary>Snaps the widget to whole units (there are no pixels to match).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}
}
