/*
 * Spins the parent transform about its local Z axis at AngleSpeed degrees per second. Start always
 * replaces any inspector value with the parent and zeroes its local rotation. On disable, the
 * parent's world Z angle snaps to StopAngle.
 */
using UnityEngine;

[AddComponentMenu("CustomComponent/Auto Rotate Component")]
public class AutoRotateComponent : AutoTransfromComponent
{
	public float AngleSpeed = 0.0f;
	public float StopAngle = 0.0f;
	float mfAngleCount = 0.0f;
	public Transform mkTargetTrans = null;

	void Start()
	{
		mkTargetTrans = transform.parent;
		if (mkTargetTrans != null)
		{
			mkTargetTrans.localRotation = Quaternion.Euler(Vector3.zero);
		}
	}

	void OnDisable()
	{
		if (mkTargetTrans != null)
		{
			Vector3 kEulerAngles = mkTargetTrans.eulerAngles;
			kEulerAngles.z = StopAngle;
			mkTargetTrans.rotation = Quaternion.Euler(kEulerAngles);
		}
	}

	void Update()
	{
		if (mkTargetTrans == null) 
		{ 
			return;
		}

		mfAngleCount += AngleSpeed * Time.deltaTime;
        // Keeps the running angle in [0, 360); for example, 350 plus 20 becomes 10.
        mfAngleCount = Mathf.Repeat(mfAngleCount, 360.0f);

        mkTargetTrans.localRotation = Quaternion.AngleAxis(mfAngleCount, Vector3.forward);
	}
}
