using UnityEngine;

/// <summary>
/// Base of the components that a skill's attack instance puts on its effect object: Init keeps
/// the effect's lifetime component, whose share data the hits read, and each frame
/// they are enabled the subclass's EffectUpdate runs.
/// </summary>
public abstract class SkillEffectComponent : MonoBehaviour
{
    public EffectBaseComponent mkEffectBaseComponent;

    public virtual void Init(ly.Skill.AttackInstance kAttackInstance, Actor kSrcActor, EffectBaseComponent kBaseComponent)
    {
        mkEffectBaseComponent = kBaseComponent;
    }

    void Update()
    {
        EffectUpdate();
    }

    protected abstract void EffectUpdate();
}
