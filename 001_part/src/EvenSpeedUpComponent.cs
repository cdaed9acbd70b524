/*
 * Moves the target (the parent, when none is set) along mkMoveDir at Speed units per second. It
 * snaps the height to the ground at the new x and z, then changes Speed by AdditionSpeed per
 * second.
 */
using UnityEngine;

[AddComponentMenu("CustomComponent/Even Speed Up Component")]
public class EvenSpeedUpComponent : AutoTransfromComponent
{
	public float Speed = 0.0f;
	public float AdditionSpeed = 0.0f;
	public Vector3 mkMoveDir = Vector3.zero;
	public Transform mkTarget = null;

	// Use this for initialization
	void Start ()
	{
		if (mkTarget == null)
		{
			mkTarget = transform.parent;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 kWorldPos = mkMoveDir * (Speed * Time.deltaTime) + mkTarget.position;
		kWorldPos.y = ComponentHelper.GetHeight(kWorldPos.x, kWorldPos.z);
		mkTarget.position = kWorldPos;

		Speed += AdditionSpeed * Time.deltaTime;
		// With Speed 4 and AdditionSpeed -2, the object stops and the component disables itself
		// after 2 seconds.
		if (Speed <= 0.0f)
		{
			Speed = 0.0f;
			this.enabled = false;
		}
	}
}
