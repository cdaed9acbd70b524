/*
 * Moves an object, in its parent's local space, from the position saved in OnStart toward the
 * target's local position plus mkOffsetPos, using the inherited lerp factor. The parabolic
 * subclass then pushes it along mkUpdateDir.
 */
using UnityEngine;

// 在局部坐标系中插值飞向目标
public class FlyToLocalTargetLerpComponent : FlyToTargetComponent
{
    protected override void OnStart()
    {
        mfSaveTime = Time.time;
        mkSavePos = transform.localPosition;
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();
        if (mkTarget != null)
        {
            transform.localPosition = Vector3.Lerp(mkSavePos, mkTarget.transform.localPosition + mkOffsetPos, mfLerpValue);
        }
    }
}

public class FlyToTargetLerpParabolicComponent : FlyToLocalTargetLerpComponent
{
    public float mfInispeed;
    public Vector3 mkUpdateDir;

    public FlyToTargetLerpParabolicComponent()
    {
        mfInispeed = 1.0f;
        mkUpdateDir = Vector3.up;
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        // 抛物线
        Vector3 vPos = transform.localPosition;
        // The push shrinks linearly from mfInispeed at factor 0 to zero at factor 1, and is scaled
        // by mfElapse.
        vPos += mkUpdateDir * Mathf.Lerp(mfInispeed, 0, mfLerpValue) * mfElapse;
        transform.localPosition = vPos;
    }
}
