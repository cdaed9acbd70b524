/*
 * Spherical attack volume: the overlap query is a sphere of BallRadius filtered by miCampGroup as
 * a layer mask. Each check tests the current position first. If the object moved more than one
 * radius since the last check, it also tests points along the way so it cannot skip targets. With
 * debug enabled, a sphere of matching diameter is attached as a child.
 */
using UnityEngine;
using ly;
using static ly.DBBulletSev;

public class FireBallComponent : AttackInstanceComponent
{
    public override void Init(ly.Skill.AttackInstance kAttackIstance, Actor kSrcActor,EffectBaseComponent kBaseComponent)
    {
        base.Init(kAttackIstance,kSrcActor, kBaseComponent);
    }

    protected override void ShowDebugGraphics(Color kColor)
    {
        Object kSphere = Resources.Load("core/prefabs/AttackSphere");
        GameObject kSphereGenObj=Instantiate(kSphere, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
        kSphereGenObj.transform.localScale = Vector3.one * mkAttackInstance.mkInstanceInfo.BallRadius * 2;
        kSphereGenObj.renderer.material.SetColor("_Color", kColor);
        kSphereGenObj.transform.parent = gameObject.transform;
    }
    protected override Collider[] GetColliderByPos(Vector3 kPos)
    {
        return Physics.OverlapSphere(kPos, mkAttackInstance.mkInstanceInfo.BallRadius, miCampGroup); 
    }

    protected override void CollideDo()
    {
        base.CollideDo();

        Vector3 kDelta = transform.position - mkLastPos;
        float fDisSqr = kDelta.sqrMagnitude;
        // e.g. radius 0.5 and a 1.2 move test 0, 0.5 and 1.0 from the last position, stopping at
        // fDis -0.3.
        if (fDisSqr > mkAttackInstance.mkInstanceInfo.BallRadius * mkAttackInstance.mkInstanceInfo.BallRadius)
        {
            float fDis = Mathf.Sqrt(fDisSqr);
            kDelta.Normalize();
            Vector3 kStep = kDelta * mkAttackInstance.mkInstanceInfo.BallRadius;
            Vector3 kCurPos = mkLastPos;

            do
            {
                Collider[] AllCollider = GetColliderByPos(kCurPos);
                ProcessColliderArray(AllCollider);
                kCurPos += kStep;
                fDis -= mkAttackInstance.mkInstanceInfo.BallRadius;
            } while (fDis > 0.0f);
        }
    }
}
