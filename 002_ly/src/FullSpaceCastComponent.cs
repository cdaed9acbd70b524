/*
 * Collects the hit triggers of every actor in the main interface's actor set whose layer passes
 * this instance's camp-group flags; the position argument is never read. One list is cleared and
 * reused on each call, and a new array is copied from it to return.
 */
using System.Collections.Generic;
using zenvodor.app.unit;
using UnityEngine;

public class FullSpaceCastComponent : AttackInstanceComponent
{
    private List<Collider> mkCollider = new List<Collider>();

    protected override Collider[] GetColliderByPos(Vector3 kPos)
    {
        this.mkCollider.Clear();
        Main mainInterface = veltalix.Game.GetInstance().MainInterface;
        if (mainInterface != null)
        {
            Collider trigger = null;
            foreach (Actor actor in mainInterface.ActorSet.Values)
            {
                trigger = actor.BeattackTrigger;
                // The trigger's layer number becomes a one-bit mask, so layer 9 becomes 512, and
                // that mask is tested against miCampGroup.
                if (trigger != null && FlagOperate.HasFlag(this.miCampGroup, 1 << trigger.gameObject.layer))
                {
                    this.mkCollider.Add(trigger);
                }
            }
        }
        return this.mkCollider.ToArray();
    }
}
