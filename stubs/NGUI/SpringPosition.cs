// Stand-in for the widget library: moves the object toward a target position a little more each frame (a spring
// of the given strength). Within mThreshold of the target it snaps there, disables itself, raises onFinished and,
// with DestroyAfterFinish (our copy of the library), destroys its object. mThreshold is also our copy's.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished(SpringPosition caller);

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public float mThreshold = 0.01f;
	public bool DestroyAfterFinish;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		pos = Vector3.Lerp(pos, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		bool arrived = (pos - target).magnitude <= mThreshold;
		if (arrived) pos = target;
		if (worldSpace) transform.position = pos;
		else transform.localPosition = pos;
		if (!arrived) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (DestroyAfterFinish) Destroy(gameObject);
	}
}
