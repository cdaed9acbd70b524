// Stand-in for the widget library: a clipped panel whose content can be scrolled. Scrolling moves the panel's
// object and shifts its clip rectangle the other way, so the view stays put and the content slides under it.
// There are no scroll bars.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>Where ResetPosition scrolls to: (0, 0) the top left of the content, (1, 1) the bottom right.</summary>
	public Vector2 relativePositionOnReset = Vector2.zero;

	UIPanel panel
	{
		get
		{
			UIPanel[] panels = GetComponents<UIPanel>();
			return panels.Length > 0 ? panels[0] : null;
		}
	}

	/// <summary>The content is taller than the view.</summary>
	public bool shouldMoveVertically
	{
		get
		{
			UIPanel p = panel;
			return p != null && NGUIMath.CalculateRelativeWidgetBounds(transform).size.y > p.clipRange.w;
		}
	}

	/// <summary>Scrolls so that the view shows the content at the relative position x, y (0 to 1 each).</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		Vector4 clip = p.clipRange;
		float left = b.min.x + clip.z * 0.5f;
		float right = Mathf.Max(left, b.max.x - clip.z * 0.5f);
		float top = b.max.y - clip.w * 0.5f;
		float bottom = Mathf.Min(top, b.min.y + clip.w * 0.5f);
		Vector2 offset = new Vector2(Mathf.Lerp(left, right, x) - clip.x, Mathf.Lerp(top, bottom, y) - clip.y);
		transform.localPosition -= new Vector3(offset.x, offset.y, 0f);
		clip.x += offset.x;
		clip.y += offset.y;
		p.clipRange = clip;
	}

	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
	}

	/// <summary>Brings the scroll bars in line with the content: there are none.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
	}
}
