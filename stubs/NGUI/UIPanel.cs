// Stand-in for the widget library: a panel, the owner of the widgets below it. It keeps its alpha and clip rectangle
// (centre x, y and size z, w) and notes whether it moved or its clipping changed in the last frame. Drawing does
// nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;

	bool mChanged;
	bool mKept;
	Vector3 mLastPos;
	Vector4 mLastClip;

	/// <summary>The panel moved or its clip rectangle changed during the last frame.</summary>
	public bool changedLastFrame
	{
		get { return mChanged; }
	}

	void LateUpdate()
	{
		Vector3 pos = transform.localPosition;
		mChanged = mKept && (pos != mLastPos || !clipRange.Equals(mLastClip));
		mKept = true;
		mLastPos = pos;
		mLastClip = clipRange;
	}

	/// <summary>Redraws the panel: nothing to draw.</summary>
	public void Refresh()
	{
	}
}
