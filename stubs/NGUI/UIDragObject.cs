// Stand-in for the widget library: the base of widgets that drag a target object. A drag moves the target by the
// drag's delta; our widgets derived from it handle the drag messages themselves and may hand them on.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public Transform target;

	protected void OnDrag(Vector2 delta)
	{
		if (target != null) target.localPosition += new Vector3(delta.x, delta.y, 0f);
	}
}
