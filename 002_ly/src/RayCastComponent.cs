/*
 * Finds colliders along a long sphere sweep in front of a position for an attack instance, and can
 * draw a matching debug box.
 */
using System.Collections.Generic;
using UnityEngine;

public class RayCastComponent : AttackInstanceComponent
{
    public const float CastDis = 1000.0f;

    /// <summary>
    /// Reused and cleared on each call instead of creating a new list.
    /// </summary>
    List<Collider> mkCollider;//放在此处，避免GC

    public RayCastComponent()
    {
        mkCollider = new List<Collider>();
    }

    protected override void ShowDebugGraphics(Color kColor)
    {
        Object preAttackCube = Resources.Load("core/prefabs/AttackCube");
        GameObject kCube = Instantiate(preAttackCube, 
            gameObject.transform.position,
            gameObject.transform.rotation) as GameObject;

        // The box's x and z scale is the ball diameter. Its length is the cast distance plus one
        // diameter, and it is centred at half of CastDis ahead.
        float scale = mkAttackInstance.mkInstanceInfo.BallRadius / 0.5f;
        kCube.renderer.material.SetColor("_Color", kColor);
        kCube.transform.parent = gameObject.transform;
        kCube.transform.localScale = new Vector3(scale, CastDis + mkAttackInstance.mkInstanceInfo.BallRadius * 2f, scale);
        kCube.transform.localRotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));
        kCube.transform.localPosition = new Vector3(0f, 0f, 500f + mkAttackInstance.mkInstanceInfo.BallRadius);
    }

    protected override Collider[] GetColliderByPos(Vector3 kPos)
    {
        mkCollider.Clear();

        // Sweeps back toward kPos from CastDis ahead. Example with radius 0.5: it starts 1000
        // units ahead and travels 999 units. miCampGroup is the layer mask.
        RaycastHit[] akHits = Physics.SphereCastAll(kPos + transform.forward * CastDis, mkAttackInstance.mkInstanceInfo.BallRadius,
            -transform.forward, CastDis - mkAttackInstance.mkInstanceInfo.BallRadius * 2f, miCampGroup);

        foreach(RaycastHit kHit in akHits)
        {
            mkCollider.Add(kHit.collider);
        }

        return mkCollider.ToArray();
    }
}
