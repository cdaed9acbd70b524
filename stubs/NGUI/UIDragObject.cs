// Stand-in for the widget library: the base of widgets that drag a target object. Our widgets derived from it
// handle the drag messages themselves; the library part they use is the target.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public Transform target;
}
