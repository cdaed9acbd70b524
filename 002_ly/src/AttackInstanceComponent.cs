/*
 * Skill attack volumes that, once initialised, query for overlapping colliders on every update and
 * on re-enable, and push each hit through the attack's hit callbacks. Subclasses supply the
 * overlap query through GetColliderByPos. CollideDo runs that query at the current position and
 * hands the batch to ProcessColliderArray. kCollided stops a collider being hit twice until it is
 * cleared; that happens when the refresh timer passes RefreshTime, and the timer only runs once
 * muiHitCount is above zero. Colliders under a root tagged "Cross" raise a break event instead of
 * taking the hit path.
 */
using UnityEngine;
using ly;
using System.Collections.Generic;
using static ly.DBBulletSev;
using System;
using Object = UnityEngine.Object;

public abstract class AttackInstanceComponent : SkillEffectComponent {
    protected ly.Skill.AttackInstance mkAttackInstance;

    protected float fRefreshTime;
    /// <summary>
    /// Colliders already accepted by HitTarget; cleared on each refresh so the same target can be
    /// hit again.
    /// </summary>
    protected HashSet<Collider> kCollided;
    protected Skill kAttackSkill;

    public uint muiHitCount;

    protected int miCampGroup;

    /// <summary>
    /// When true, every non-Cross collider is skipped, but BeginMakeDamage, PreHit, PostHit and
    /// EndMakeDamage still run for a non-empty batch.
    /// </summary>
    public static bool SDisableAllAttackInstance = false;

    protected Vector3 mkLastPos;
    private static Color kTestColor1 = new Color(0.0f, 1.0f, 0.0f, 0.3f);
    private static Color kTestColor2 = new Color(1.0f, 0.0f, 0.0f, 0.3f);
    /// <summary>
    /// Guards OnEnable so no check runs before Init has created kCollided and set the instance.
    /// </summary>
    private bool mbInited;
    public ly.Skill.AttackInstance Instance
    {
        get
        {
            return mkAttackInstance;
        }
    }


    public override void Init(ly.Skill.AttackInstance kAttackIstance, Actor kSrcActor, EffectBaseComponent kBaseComponent)
    {
        base.Init(kAttackIstance, kSrcActor, kBaseComponent);
        mkAttackInstance = kAttackIstance;
        kAttackSkill = mkAttackInstance.mkSkillParent;
        kCollided = new HashSet<Collider>();
        fRefreshTime = 0.0f;
        miCampGroup = kAttackSkill.CampGroup;

        if (Skill.bShowSkillDebug)
        {
            Color color = ((int)kSrcActor.Group) == 0? kTestColor1:kTestColor2;
            ShowDebugGraphics(color);
        }

        mbInited = true;

        // Seeding the last position here makes the first sweep start from the spawn point.
        mkLastPos = transform.position;
    }


    protected virtual void ShowDebugGraphics(Color kColor)
    {

    }

    private void OnEnable()
    {
        // Resetting the last position first keeps the sweep from spanning the distance moved while
        // disabled.
        if (mbInited && enabled)
        {
            mkLastPos = transform.position;
            CollideDo();
        }
    }

    protected override void EffectUpdate()
    {
        // The timer only advances once a hit has been counted; e.g. RefreshTime 0.5 with 0.2 s
        // frames clears the set on the third frame (0.6 > 0.5), carrying 0.1 over.
        if (muiHitCount > 0)
        {
            fRefreshTime += Time.deltaTime;
        }

        //刷新的时间到了
        if (fRefreshTime > mkAttackInstance.mkInstanceInfo.RefreshTime)
        {
            fRefreshTime -= mkAttackInstance.mkInstanceInfo.RefreshTime;
            //Refresh AttackSkill
            kCollided.Clear();
        }

        CollideDo();
        mkLastPos = transform.position;
    }

    protected virtual void CollideDo()
    {
        Collider[] AllCollider = GetColliderByPos(transform.position);
        ProcessColliderArray(AllCollider);
    }
    protected abstract Collider[] GetColliderByPos(Vector3 kPos);
    protected virtual void ProcessColliderArray(Collider[] AllCollider)
    {
        if (AllCollider.Length > 0)
        {
            mkAttackInstance.BeginMakeDamage();
            // Read before any hit so EndMakeDamage gets the first-hit state as it was when this
            // batch began.
            bool bIsFirstHit = mkEffectBaseComponent.mkShareData.mbIsFirstHit;
            // Snapshot used after the loop to tell whether this batch changed the hit count, which
            // decides the camera shake.
            uint uiSavedHitCount = muiHitCount;
            var Info = mkAttackInstance.mkInstanceInfo;
            var PreHit = Info.OnPreHit;
            var HitTarget = Info.OnHitTarget;
            var PostHit = Info.OnPostHit;
            if (PreHit != null)
            {
                PreHit(this);
            }
            foreach (Collider kCollider in AllCollider)
            {
                // Cross objects skip the disable flag and the collided set; disabling the collider
                // keeps later overlap queries from returning it.
                if (kCollider.transform.root.tag == "Cross")
                {
                    var BreakObject = kCollider.transform.GetComponent<BreakableCompnent>();
                    if (BreakObject)
                    {
                        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSS_BREAK, new CEventBreakableparam(BreakObject.BreakableID, mkAttackInstance.mkSkillParent.SrcActor));
                        kCollider.enabled = false;
                    }
                    else
                    {
                        Debug.LogError(string.Format("一个没有BreakableCompnent的Cross对象[{0}]", kCollider.transform.root.name));
                    }
                    continue;
                }

                // A missing HitTarget means nothing is ever counted as hit.
                if (SDisableAllAttackInstance || kCollided.Contains(kCollider) || HitTarget == null || !HitTarget(kCollider, this))
                {
                    continue;
                }

                kCollided.Add(kCollider);
                // Reaching MaxCollide destroys the object and ends the loop, but PostHit and
                // EndMakeDamage still run for this batch.
                if (muiHitCount == mkAttackInstance.mkInstanceInfo.MaxCollide)
                {
                    Object.Destroy(gameObject);
                    break;
                }

            }

            if (muiHitCount != uiSavedHitCount)
            {
                if (mkAttackInstance.mkSkillParent.SrcActor is LocalPlayer && mkAttackInstance.mkInstanceInfo.BeattackShackY)
                {
                    Game.GetInstance().MainInterface.GetCameraControl().Shake(0.06f, 0.03f, 0, 6, 0.5f,SShakeParam);
                }
            }

            if (PostHit != null)
            {
                PostHit(this);
            }
                // Pairs with the BeginMakeDamage call at the top of the batch.
                mkAttackInstance.EndMakeDamage(gameObject,bIsFirstHit);
        }
    }
    private static readonly Vector3 SShakeParam=new Vector3(-1.0f,1.0f,0);
}
