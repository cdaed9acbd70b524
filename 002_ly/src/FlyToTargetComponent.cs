/*
 * Moves a GameObject from where it stood at Start toward a target plus offset over mfDuration
 * seconds. The base class records the start time and position and computes the lerp fraction each
 * frame, and the subclass applies that fraction with Vector3.Lerp.
 */
using UnityEngine;

public class FlyToTargetComponent : MonoBehaviour
{
    public float mfSaveTime;
    public float mfElapse;
    public float mfDuration;
	public float mfLerpValue;
    public GameObject mkTarget;
    public Vector3 mkOffsetPos;

    protected Vector3 mkSavePos;

    public FlyToTargetComponent()
    {
        mkOffsetPos = Vector3.zero;
        mkSavePos = Vector3.zero;
    }

	void Start ()
	{
        OnStart();
	}

    protected virtual void OnStart()
    {
        mfSaveTime = Time.time;
        mkSavePos = transform.position;
    }

	void Update ()
    {
        mfElapse = Time.time - mfSaveTime;
        // The fraction is not clamped here, but Vector3.Lerp clamps it to 1, so the object rests
        // on the target once the duration has passed.
        mfLerpValue = mfElapse / mfDuration;

        DoUpdate();
	}

    protected virtual void DoUpdate()
    {
    }
}


public class FlyToTargetLerpComponent : FlyToTargetComponent
{
    protected override void DoUpdate()
    {
        base.DoUpdate();

        if (mkTarget != null)
        {
            // The target position is read again each frame, so the object follows a moving target.
            transform.position = Vector3.Lerp(mkSavePos, mkTarget.transform.position + mkOffsetPos, mfLerpValue);
        }
    }
}
