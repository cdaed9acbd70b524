// Stand-in for the widget library: scrolls the panel above it so that one of its children sits in the middle of the
// panel's view. Our copy of the library picks the child by name (Recenter(instant, name)) and tells whether the
// centred object changed (centerOjectChanged). The panel jumps there at once when instant is set, else it springs
// there; onFinished is raised when it has arrived.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnFinished();

	public OnFinished onFinished;

	GameObject mCenteredObject;
	bool mChanged;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	/// <summary>The last Recenter picked another object than the one before.</summary>
	public bool centerOjectChanged
	{
		get { return mChanged; }
	}

	public void Recenter(bool instant, string childName)
	{
		Transform child = transform.Find(childName);
		if (child == null) return;
		mChanged = mCenteredObject != child.gameObject;
		mCenteredObject = child.gameObject;
		OnRecenterStarted();
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null)
		{
			Finished(null);
			return;
		}
		Transform pt = panel.transform;
		Vector4 clip = panel.clipRange;
		Vector3 local = pt.InverseTransformPoint(child.position);
		Vector3 offset = new Vector3(local.x - clip.x, local.y - clip.y, 0f);
		Vector3 target = pt.localPosition - Vector3.Scale(offset, pt.localScale);
		clip.x += offset.x;
		clip.y += offset.y;
		panel.clipRange = clip;
		if (instant)
		{
			pt.localPosition = target;
			Finished(null);
			return;
		}
		SpringPosition[] springs = pt.GetComponents<SpringPosition>();
		SpringPosition sp = springs.Length > 0 ? springs[0] : pt.gameObject.AddComponent<SpringPosition>();
		sp.target = target;
		sp.worldSpace = false;
		sp.onFinished = Finished;
		sp.enabled = true;
	}

	/// <summary>Called when a recentring begins, once the centred object is known.</summary>
	protected virtual void OnRecenterStarted()
	{
	}

	void Finished(SpringPosition sp)
	{
		if (onFinished != null) onFinished();
	}
}
