/*
 * Recomputes the actor's dynamic combat values from its base attributes. Each update method reads
 * one base value from mActorAttr and passes it to GetBufAttrAppendTotal with the AuraMods key for
 * that value, which folds in the buff modifiers. The result is stored in mActorAttrDynamic as a
 * SafeInteger. All of them except the two stunt values clamp the result at zero before storing it.
 * GetMoveToOptions supplies the run animation's options unless a subclass overrides it.
 */
using UnityEngine;
using zenvodor.app.unit;

public partial class Actor : MonoBehaviour, ly.IControlDelegate
{    
    // stunt状态下的攻击力
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateStuntAttack()
    {
        // Stunt attack and stunt defence skip the zero clamp the other values get, so modifiers
        // large enough can leave them negative.
        int val = (int)mActorAttr.stunt_attack;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_STUNT_ATTACK);
        mActorAttrDynamic.stunt_attack = (SafeInteger)val;
    }

    // stunt状态下的防御力
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateStuntDefence()
    {
        int val = (int)mActorAttr.stunt_defence;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_STUNT_DEFENCE);
        mActorAttrDynamic.stunt_defence = (SafeInteger)val;
    }

    // 生命值上限
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateHpMax()
    {
        int val = (int)mActorAttr.hp_max;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_HP_MAX);
        // The clamp comes after the modifiers: a base of 100 with modifiers totalling -150 gives
        // -50, which is stored as 0.
        val = Mathf.Max(val,0);
        mActorAttrDynamic.hp_max = (SafeInteger)val;
    }

    // 暴击
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateCritical()
    {
        // Unlike its neighbours this update is public, so it can be called from outside the class
        // hierarchy.
        int val = (int)mActorAttr.critical;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_CRITICAL);
        val = Mathf.Max(val, 0);
        mActorAttrDynamic.critical = (SafeInteger)val;
    }

    // 韧性
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateTenacity()
    {
        int val = (int)mActorAttr.tenacity;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_TENACITY);
        val = Mathf.Max(val, 0);
        mActorAttrDynamic.tenacity = (SafeInteger)val;
    }

    // 格挡
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateBlock()
    {
        int val = (int)mActorAttr.block;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_BLOCK);
        val = Mathf.Max(val, 0);
        mActorAttrDynamic.block = (SafeInteger)val;
    }

    // 破防
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateBrokenarmour()
    {
        int val = (int)mActorAttr.brokenarmour;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_BROKENARMOUR);
        val = Mathf.Max(val, 0);
        mActorAttrDynamic.brokenarmour = (SafeInteger)val;
    }

    // 闪避
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateDodge()
    {
        int val = (int)mActorAttr.dodge;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_DODGE);
        val = Mathf.Max(val, 0);
        mActorAttrDynamic.dodge = (SafeInteger)val;
    }

    // 命中
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void UpdateHit()
    {
        int val = (int)mActorAttr.hit;
        val = GetBufAttrAppendTotal(val, AuraMods.AURA_MOD_HIT);
        val = Mathf.Max(val, 0);
        mActorAttrDynamic.hit = (SafeInteger)val;
    }

    /// <summary>
    /// Virtual; the base version returns the options registered for the run animation, and an
    /// override can choose another.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual AnimationOptions GetMoveToOptions()
    {
        return this.GetAnimationOptions(EAnimation.run);
    }


}
