/*
 * Covers how an actor looks on screen. It puts loaded model and weapon prefabs in place, shows or
 * hides the actor and the objects attached to it, fades or tints its materials, and turns
 * battle-state flags into effects. Each change of ActorAttribute.battle_state is compared with
 * mkLastBattleState, so effects start when a flag is gained and stop when it is lost.
 * mBackupShaders is rebuilt after each model or weapon swap and restored when the actor becomes
 * visible, which undoes the shader that Alpha puts in. Bound effects are made by
 * InitBint2SelfEffectInfo. The callback stored on each one places the effect object it is given at
 * the head, body or foot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ly;
using Quabeto;
using zenvodor.app.unit;
using UnityEngine;

public partial class Actor : MonoBehaviour, IControlDelegate
{
    /// <summary>
    /// Load callback for a model. paramLst[1] holds the bone name to keep and paramLst[2] the actor
    /// root; this method never reads paramLst[0]. The Unity null check on this skips actors
    /// destroyed before the load finished. The root is only null-checked here: the model is
    /// switched onto this actor's own GameObject. The renderers change with the model, so the
    /// shader backup is cleared and taken again before AE_SwitchModel fires.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void _ModelAssetLoaded(UnityEngine.Object kPrefab, object[] paramLst)
    {
        string strExceptBoneName = paramLst[1] as string;
        GameObject kActorRootGameObject = paramLst[2] as GameObject;
        if ((this != null) && (kActorRootGameObject != null))
        {
            GameObject model = UnityEngine.Object.Instantiate(kPrefab) as GameObject;
            SwitchModel(base.gameObject, model, strExceptBoneName);
            this.mBackupShaders.Clear();
            this.BackupShaders();
            this.mkEventCtrl.FireEvent((uint)ActorEvent.AE_SwitchModel, new CEventActorArgs(this));
        }
    }

    /// <summary>
    /// Bundle callback for a weapon. It does nothing when obj is null, and it ignores the bundle
    /// argument. The bundle and its dependencies are removed only after the other overload has
    /// instantiated the prefab and Main has registered the asset by name.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void _WeaponAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
    {
        if (obj != null)
        {
            object[] userDatas = userData as object[];
            this._WeaponAssetLoaded(obj, userDatas);
            Main main = Game.GetInstance().MainInterface;
            if (main != null)
            {
                main.AddWeaponOrEquipment(name, obj);
            }
            TnAssetLoader.SRemoveBundleAndDepend(name);
        }
    }

    /// <summary>
    /// Like _ModelAssetLoaded, but here the weapon goes onto the given root at the bone in
    /// paramLst[1]. The graphic level is then applied again to the whole actor, so the new
    /// renderers match the current quality setting.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void _WeaponAssetLoaded(UnityEngine.Object kPrefab, object[] paramLst)
    {
        string strBoneName = paramLst[1] as string;
        GameObject kRootGameObject = paramLst[2] as GameObject;
        if ((this != null) && (kRootGameObject != null))
        {
            GameObject model = UnityEngine.Object.Instantiate(kPrefab) as GameObject;
            SwitchWeapon(kRootGameObject, model, strBoneName);
            this.mBackupShaders.Clear();
            this.BackupShaders();
            Game.SetGameObjectGL(base.gameObject, GlobalSettings.GetInstance().GraphicLevel);
            this.mkEventCtrl.FireEvent((uint)ActorEvent.AE_SwitchWeapon, new CEventActorArgs(this));
        }
    }

    /// <summary>
    /// Acts only when the requested state differs from Visible. Visible reads false while the
    /// GameObject is inactive, so on an inactive actor a hide request does nothing and a show
    /// request still runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ActorVisible(bool bVisible)
    {
        if (this.Visible != bVisible)
        {
            this.Visible = bVisible;
            if (this.mVipObject != null)
            {
                if (bVisible == false)
                {
                    this.mVipObject.SetActive(bVisible);
                }
                else
                {
                    // The VIP object is hidden without a check, but it is shown only when its mesh
                    // renderer has a main texture. This keeps an untextured badge hidden.
                    if ((this.mVipMeshRender != null) && (this.mVipMeshRender.material.mainTexture != null))
                    {
                        this.mVipObject.SetActive(bVisible);
                    }
                }
            }
            if (this.mPlayerIconObj)
            {
                this.mPlayerIconObj.SetActive(bVisible);
            }
            if (this.mNameObject != null)
            {
                this.mNameObject.SetActive(bVisible);
            }
            if (this.mTitleObject != null)
            {
                this.mTitleObject.SetActive(bVisible);
            }
            if (this.mVipRoot != null)
            {
                this.mVipRoot.gameObject.SetActive(bVisible);
            }
            if (this.mkShadowObject != null)
            {
                this.mkShadowObject.SetActive(bVisible);
            }
            if ((this.mkAnimationCtrl != null) && (this.mkAnimationCtrl.EffectComponent != null))
            {
                // Effects already playing are cleared before the component is turned on or off, so
                // nothing stale comes back on the next show.
                this.mkAnimationCtrl.EffectComponent.ClearOldEffects();
                this.mkAnimationCtrl.EffectComponent.enabled = bVisible;
            }
            if (this.mkUndetFootEffect != null)
            {
                this.mkUndetFootEffect.SetActive(bVisible);
            }
            if (this.mkMainPet != null)
            {
                this.mkMainPet.gameObject.SetActive(bVisible);
            }
        }
    }

    /// <summary>
    /// Shown only while the GameObject is active and the stored flag is set.
    /// </summary>
    public bool Visible
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (!base.gameObject.activeSelf)
            {
                return false;
            }
            return this.mbIsVisible;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            this.mbIsVisible = value;
            if (value)
            {
                // visibleTime records when the actor was last shown. float.MaxValue marks it
                // hidden.
                this.visibleTime = Time.realtimeSinceStartup;
            }
            else
            {
                this.visibleTime = float.MaxValue;
            }
            bool bIsVisible = value;
            // The true argument includes inactive children, so renderers under disabled objects
            // are switched as well.
            Renderer[] rendererArray = base.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < rendererArray.Length; i++)
            {
                rendererArray[i].enabled = bIsVisible;
            }
            if (bIsVisible)
            {
                // Shaders are restored only on show. This undoes the ActorDistord shader that a
                // partial Alpha puts in.
                this.RecoverShaders();
            }
        }
    }

    public float Alpha
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Reads the first renderer on an active child. A disabled renderer counts as fully
            // transparent, otherwise its material colour alpha is returned.
            Renderer compent = base.GetComponentInChildren<Renderer>();
            if (!compent.enabled)
            {
                return 0f;
            }
            return compent.material.color.a;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            float fAlpha = value;
            // Values of 1 or more fully show the actor, and Visible then restores the shaders.
            // Values of 0 or less hide every renderer.
            if (fAlpha >= 1f)
            {
                this.Visible = true;
            }
            else
            {
                if (fAlpha <= 0f)
                {
                    this.Visible = false;
                }
                else
                {
                    // For a value in between, such as 0.5, each renderer not tagged
                    // STagTransparence gets the ActorDistord shader with _MainColor (1, 1, 1,
                    // 0.5). Renderer enabled states are left as they are, so renderers that are
                    // already hidden stay hidden.
                    Renderer[] rendererArray = base.GetComponentsInChildren<Renderer>(true);
                    for (int i = 0; i < rendererArray.Length; i++)
                    {
                        Renderer child = rendererArray[i];
                        if (child.tag.Equals(Actor.STagTransparence) == false)
                        {
                            Color color = new Color(1f, 1f, 1f, fAlpha);
                            child.material.shader = Shader.Find("Custom/ActorDistord");
                            child.material.SetColor("_MainColor", color);
                        }
                    }
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetColor(Color clr)
    {
        // The renderer list is cached on the first call and covers only renderers on active
        // children at that moment. Renderers added later are never tinted.
        if (!this.mbHasGetRenderer)
        {
            this.mkSetColorRenderer = base.GetComponentsInChildren<Renderer>();
            this.mbHasGetRenderer = true;
        }
        if (this.mkSetColorRenderer != null)
        {
            Renderer[] kSetColorRenderer = this.mkSetColorRenderer;
            for (int i = 0; i < kSetColorRenderer.Length; i++)
            {
                // Iterate through the renderers
                Renderer r = kSetColorRenderer[i];
                // Destroyed renderers and particle renderers are skipped.
                if (!(r == null) && r.GetType() != typeof(ParticleSystemRenderer))
                {
                    // Save the original color
                    if (!this.mbSavedReginalColor)
                    {
                        var colorsSave = new List<ColorInfo>();
                        foreach (string strName in this.colorNames)    // Retrieve any of the allowed color properties.
                        {
                            ColorInfo info = new ColorInfo();
                            info.name = strName;
                            if (r.material.HasProperty(strName))
                            {
                                info.color = r.material.GetColor(strName);
                                colorsSave.Add(info);
                                break;
                            }
                        }
                        // Save Color
                        this.mColors.Add(r, colorsSave);
                    }
                    
                    // Writes clr to the same first matching property that was saved, so ResetColor
                    // restores exactly what was changed.
                    foreach (string strName in colorNames)    // Retrieve any of the allowed color properties.
                    {
                        if (r.material.HasProperty(strName))
                        {
                            r.material.SetColor(strName, clr);
                            break;
                        }
                    }
                }
            }
            // Set after the loop, so every renderer in the first pass has its originals recorded.
            this.mbSavedReginalColor = true;
        }
    }

    /// <summary>
    /// Restores the originals saved by the first SetColor, only for renderers that are still active
    /// children. Saved renderers that have since been destroyed or deactivated are skipped. Neither
    /// mColors nor the saved flag is cleared, so a later SetColor and ResetColor pair goes back to
    /// the same first originals.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetColor()
    {
        Renderer[] renderInChilds = base.gameObject.GetComponentsInChildren<Renderer>();

        List<Renderer> keysNotFn = new List<Renderer>();
        foreach (Renderer r in renderInChilds)
        {
            keysNotFn.Add(r);
        }

        foreach (Renderer r in this.mColors.Keys)
        {
            if (keysNotFn.Contains(r))
            {
                keysNotFn.Remove(r);
                foreach (ColorInfo info in this.mColors[r])
                {
                    r.material.SetColor(info.name, info.color);
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnActorBecameVisible()
    {
        // Only loaded actors with a nonzero object index that are not the local player are
        // reported to CullManager.
        if ((this.mbIsResLoaded && this.UID.obj_idx != 0) && ((DBActor.LocalActorInfo == null) || (this.UID.obj_idx != DBActor.LocalActorInfo.obj_id)))
        {
            // mBBecameVisible holds 1 after a visible report and 2 after an invisible one.
            // Repeated events in the same direction are therefore sent only once.
            if (1 != this.mBBecameVisible)
            {
                this.mBBecameVisible = 1;
                CullManager.GetInstance().OnVisible(this);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnActorBecameInvisible()
    {
        if ((this.mbIsResLoaded && this.UID.obj_idx != 0) && ((DBActor.LocalActorInfo == null) || (this.UID.obj_idx != DBActor.LocalActorInfo.obj_id)))
        {
            if (2 != this.mBBecameVisible)
            {
                this.mBBecameVisible = 2;
                CullManager.GetInstance().OnInVisible(this);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateBattleState()
    {
        LocalPlayer localPlayer;
        if (this.mbIsResLoaded)
        {
            // Works only when the battle-state bitfield has changed. Each flag starts its effect
            // when gained and stops it when lost. For example, if the last state was DIZZY and the
            // new state is DIZZY plus SILENT, only the silent effect is created.
            if (this.mkLastBattleState != this.ActorAttribute.battle_state)
            {
                localPlayer = (Game.GetInstance().GetLocalPlayer() as LocalPlayer);
                if (FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_DIZZY))
                {
                    if (!FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_DIZZY))
                    {
                        this.EnterDizzyState();
                    }
                }
                else
                {
                    if (FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_DIZZY))
                    {
                        this.ExitDizzyState();
                    }
                }
                // Transparency is handled before invisibility. Both can set Alpha, so the
                // invisible branch has the last word.
                if (FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_TRANSPARENCE))
                {
                    if (!FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_TRANSPARENCE))
                    {
                        this.EnterTransparenceState();
                    }
                }
                else
                {
                    if (FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_TRANSPARENCE))
                    {
                        this.ExitTranparenceState();
                    }
                }
                // While the actor is invisible, an actor in another group than the local player is
                // hidden once, on gaining the flag. An actor in the same group, including the
                // local player itself, is made see-through instead. With no local player, the
                // actor is shown at full alpha.
                if (FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_INVISABLE))
                {
                    if (localPlayer != null)
                    {
                        if (this.Group != localPlayer.Group)
                        {
                            if (!FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_INVISABLE))
                            {
                                this.ActorVisible(false);
                            }
                        }
                        else
                        {
                            this.EnterTransparenceState();
                        }
                    }
                    else
                    {
                        this.ActorVisible(true);
                        this.Alpha = 1f;
                    }
                }
                else
                {
                    // When invisibility is absent, another group's actor is shown again only if it
                    // had been invisible. A same-group actor goes through the transparency exit
                    // check.
                    if (localPlayer != null)
                    {
                        if (this.Group != localPlayer.Group)
                        {
                            if (FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_INVISABLE))
                            {
                                this.ActorVisible(true);
                            }
                        }
                        else
                        {
                            this.ExitTranparenceState();
                        }
                    }
                    else
                    {
                        this.ActorVisible(true);
                        this.Alpha = 1f;
                    }
                }
                if (FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_SILENT))
                {
                    if (!FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_SILENT))
                    {
                        this.mkSilentEffect.CreateInstance();
                    }
                }
                else
                {
                    if (FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_SILENT))
                    {
                        this.mkSilentEffect.DestroyInstance();
                    }
                }

                if (FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_DEFENCE))
                {
                    if (!FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_DEFENCE))
                    {
                        this.AttackCtrl.EnterDefencePose();
                    }
                }
                else if (FlagOperate.HasFlag(this.mkLastBattleState, (int)BattleStatusType.BATTLE_STATUS_TYPE_DEFENCE))
                {
                    this.AttackCtrl.ExitDefencePose();
                }


                // Stored only after every comparison, because EnterTransparenceState and
                // ExitTranparenceState read mkLastBattleState as the previous state.
                this.mkLastBattleState = this.ActorAttribute.battle_state;
            }
            // Freeze is checked on every call, not only on changes, and only while grounded. An
            // actor that gains the freeze or weak mask in the air therefore freezes when it lands.
            // mbIsInFreeze keeps enter and exit to one call each.
            if (this.IsGrounded())
            {
                if (FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)(BattleStatusType.BATTLE_STATUS_TYPE_FREEZE | BattleStatusType.BATTLE_STATUS_TYPE_WEAK)))
                {
                    if (!this.mbIsInFreeze)
                    {
                        this.EnterFreezeState();
                    }
                }
                else
                {
                    if (this.mbIsInFreeze)
                    {
                        this.ExitFreezeState();
                    }
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsActorInvisiable()
    {
        return FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_INVISABLE);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsActorBeattackDisable(bool bAttackFallDown)
    {
        // True when the attack-disable flag is set. It is also true when the actor is fallen and
        // the caller does not allow attacks on fallen actors.
        return (FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_ATTACK_DISABLE) || (this.IsFallDown() && (!bAttackFallDown)));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsFreezeState()
    {
        return FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_FREEZE);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsStunState()
    {
        return FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)BattleStatusType.BATTLE_STATUS_TYPE_DIZZY);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BindEffectToHead(GameObject kGameObject, float fHScale, float fVScale, Bind2SelfEffectInfo kEffectInfo)
    {
        // Handles a loaded effect object. The object is destroyed when there is no info, when the
        // actor is destroyed, or when the info was marked destroyed before loading finished.
        if (!(kGameObject == null))
        {

            if (kEffectInfo == null || this.IsDestroy)
            {
                UnityEngine.Object.Destroy(kGameObject);
            }
            else
            {
                if (!kEffectInfo.mbIsDestroy)
                {
                    // Placed at the actor's x and z. Its height is the hit trigger's y plus
                    // CharacterHeight scaled by the actor's y scale. It is then parented to the
                    // actor.
                    kGameObject.transform.position = new Vector3(base.transform.position.x, this.mkBeattackTrigger.transform.position.y + (this.mMoveImpl.CharacterHeight * base.transform.localScale.y), base.transform.position.z);
                    kGameObject.transform.parent = base.transform;
                    // A horizontal factor other than 1 also multiplies the particle start sizes.
                    if (fHScale != 1f)
                    {
                        this.ScaleParticle(kGameObject, fHScale);
                    }
                    Vector3 vector = kGameObject.transform.localScale;
                    // The factors multiply the prefab's own scale, horizontal on x and z and
                    // vertical on y. For example, with h = 2, v = 1.5 and a prefab scale of 1, the
                    // result is (2, 1.5, 2).
                    kGameObject.transform.localScale = new Vector3((float)(fHScale * vector.x), (float)(fVScale * vector.y), (float)(fHScale * vector.z));
                    // Storing the object on the info lets DestroyInstance find the live effect.
                    kEffectInfo.mkEffectObject = kGameObject;
                }
                else
                {
                    UnityEngine.Object.Destroy(kGameObject);
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BindEffectToBody(GameObject kGameObject, float fHScale, float fVScale, Bind2SelfEffectInfo kEffectInfo)
    {
        if (!(kGameObject == null))
        {
            if (kEffectInfo == null || this.IsDestroy)
            {
                UnityEngine.Object.Destroy(kGameObject);
            }
            else
            {
                if (!kEffectInfo.mbIsDestroy)
                {
                    // Height comes from CharacterCenter.y instead of CharacterHeight. The parent
                    // is the hit trigger, so the effect follows that trigger.
                    kGameObject.transform.position = new Vector3(base.transform.position.x, this.mkBeattackTrigger.transform.position.y + (this.mMoveImpl.CharacterCenter.y * base.transform.localScale.y), base.transform.position.z);
                    kGameObject.transform.parent = this.mkBeattackTrigger.transform;
                    if (fHScale != 1f)
                    {
                        this.ScaleParticle(kGameObject, fHScale);
                    }
                    Vector3 vector = kGameObject.transform.localScale;
                    kGameObject.transform.localScale = new Vector3((float)(fHScale * vector.x), (float)(fVScale * vector.y), (float)(fHScale * vector.z));
                    kEffectInfo.mkEffectObject = kGameObject;
                }
                else
                {
                    UnityEngine.Object.Destroy(kGameObject);
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BindEffectToFoot(GameObject kGameObject, float fHScale, float fVScale, Bind2SelfEffectInfo kEffectInfo)
    {
        if (!(kGameObject == null))
        {
            if (kEffectInfo == null || this.IsDestroy)
            {
                UnityEngine.Object.Destroy(kGameObject);
            }
            else
            {
                if (!kEffectInfo.mbIsDestroy)
                {
                    // Placement is left to AttachEffectToFoot. The scaling and recording that
                    // follow match the head and body versions.
                    this.AttachEffectToFoot(kGameObject);
                    if (fHScale != 1f)
                    {
                        this.ScaleParticle(kGameObject, fHScale);
                    }
                    Vector3 vector = kGameObject.transform.localScale;
                    kGameObject.transform.localScale = new Vector3((float)(fHScale * vector.x), (float)(fVScale * vector.y), (float)(fHScale * vector.z));
                    kEffectInfo.mkEffectObject = kGameObject;
                }
                else
                {
                    UnityEngine.Object.Destroy(kGameObject);
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ScaleParticle(GameObject kGameOjbect, float fScale)
    {
        // Only particle systems on active children are changed. Each call multiplies again, so two
        // calls with 2 give four times the start size.
        ParticleSystem[] particleChildren = kGameOjbect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particleChildren)
        {
            particle.startSize *= fScale;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetColor4TeamBadgeEffect(GameObject go, Color color)
    {
        Renderer[] childRenderer = go.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in childRenderer)
        {
            // Particle renderers and objects named "2" keep their colour.
            if (r.GetType() != typeof(ParticleSystemRenderer) && !r.gameObject.name.Equals("2"))
            {
                foreach (string strName in colorNames4WeaponEffect)
                {
                    if (r.material.HasProperty(strName))
                    {
                        // Only the first matching property from colorNames4WeaponEffect is
                        // changed. The new RGB replaces the old one while the existing alpha is
                        // kept, so a faded badge stays faded.
                        Color clrPlaceHolder = r.material.GetColor(strName);
                        color.a = clrPlaceHolder.a;
                        r.material.SetColor(strName, color);
                        break;
                    }

                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Color ToColor(string str)
    {
        // Parses the text from index 0 with NGUITools.ParseColor.
        return NGUITools.ParseColor(str, 0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchTeamHaloEffect(uint[] teamBadges)
    {
        // Only runs in the main map. The loop reads six slots, so teamBadges, teamBadgesEffects
        // and team_bagdes each need at least six entries.
        if ((Game.GetInstance().IsInMainmap()))
        {
            DBTeamBadgeEffect DB = DBManager.GetInstance().GetDB<DBTeamBadgeEffect>();
            for (int i = 0; i < 6; i++)
            {
                uint itemID = teamBadges[i];
                // The old effect of the slot is destroyed before anything new is made. When the
                // new ID is 0, the destroyed entry stays in the array.
                if (this.teamBadgesEffects[i] != null)
                {
                    // Destroy first
                    this.teamBadgesEffects[i].DestroyInstance();

                }

                if (itemID != 0)
                {
                    byte vSubType;
                    DBTeamBadgeEffect.EffectInfo info;
                    // Nothing is created when the item is unknown. The effect path is looked up by
                    // the item's sub type.
                    zenvodor.app.item.ItemTypeInfo itemInfo = ItemManager.GetInstance().GetItemInfoByID(itemID);
                    if (itemInfo != null)
                    {
                        vSubType = itemInfo.sub_type;
                        info = DB.GetInfo(vSubType);
                        // Init it
                        this.teamBadgesEffects[i] = this.InitBint2SelfEffectInfo(info.path, string.Empty, DBBattleStateEffect.BindPosition.BP_Foot, 0f, 0.3f, 0f);
                        // itemInfo is declared inside the loop, so each callback keeps its own
                        // item. The badge colour is read from the first entry of the item's
                        // badge-colour extra info.
                        this.teamBadgesEffects[i].onFinished = (o =>
                            {
                                this.SetColor4TeamBadgeEffect(o, Actor.ToColor((string)itemInfo.pkExtraInfoL[BaseItemInfo.PKExtraInfoLKey.EIF_BADGE_EFFECT_COLOR][0]));
                            });
                        // Create it
                        this.teamBadgesEffects[i].CreateInstance();

                    }
                }
                // The slot ID is recorded even when it is 0 or the item was not found.
                this.team_bagdes[i] = itemID;
            }
        }
    }

    // The load callback of the team-star effects, made once. A star effect is used as loaded:
    // unlike a badge it takes no colour.
    static EffectEmitter.InitFunc ct;
    static void cu(GameObject kObject)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchTeamStarsEffect(sbyte level)
    {
        // Levels below 1 have no slot. Level n uses slot n - 1 and reads the DB entry for n.
        if (level < 1)
        {
            return;
        }
        sbyte index = (sbyte)(level - 1);
        var DB = DBManager.GetInstance().GetDB<DBTeamStarEffect>();

        // Like the badge slots, the old effect is destroyed first. The new info is only prepared
        // here, and CreateTeamStarsEffect must then be called to show it.
        if (this.mteamStarsEffects[index] != null)
        {
            // Destroy first
            this.mteamStarsEffects[index].DestroyInstance();

        }

        var info = DB.GetInfo((byte)level);
        this.mteamStarsEffects[index] = this.InitBint2SelfEffectInfo(info.path, string.Empty, DBBattleStateEffect.BindPosition.BP_Foot, 0, 0.3f, 0f);
        {
            // Created once and shared by every star slot.
            if (ct == null)
            {
                ct = new EffectEmitter.InitFunc(cu);
            }
            this.mteamStarsEffects[index].onFinished = ct;

        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateTeamStarsEffect(sbyte level)
    {
        // Level 0 gives index -1 and returns. For example, level 3 uses slot 2. Nothing happens
        // for a slot that SwitchTeamStarsEffect never filled.
        sbyte index = (sbyte)(level - 1);
        if (index < 0)
        {
            return;
        }
        if (this.mteamStarsEffects[index] != null)
        {
            this.mteamStarsEffects[index].CreateInstance();

        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DestroyTeamStarsEffect(sbyte level)
    {
        // Uses the same mapping from level to slot as CreateTeamStarsEffect. The info stays in the
        // slot, so the effect can be created again later.
        sbyte index = (sbyte)(level - 1);
        if (index < 0)
        {
            return;
        }
        if (this.mteamStarsEffects[index] != null)
        {
            // Destroy first
            this.mteamStarsEffects[index].DestroyInstance();

        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitBattleStateEffect()
    {
        // Must run before any battle-state update, because the freeze, dizzy and silent handlers
        // call CreateInstance and DestroyInstance on these three fields.
        DBBattleStateEffect kDb = DBBattleStateEffect.GetInstance();
        this.mkFreezeEffect = this.InitBint2SelfEffectInfo(kDb.GetEffectInfo(BattleStatusType.BATTLE_STATUS_TYPE_FREEZE));
        this.mkStunEffect = this.InitBint2SelfEffectInfo(kDb.GetEffectInfo(BattleStatusType.BATTLE_STATUS_TYPE_DIZZY));
        this.mkSilentEffect = this.InitBint2SelfEffectInfo(kDb.GetEffectInfo(BattleStatusType.BATTLE_STATUS_TYPE_SILENT));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Actor.Bind2SelfEffectInfo InitBint2SelfEffectInfo(DBBattleStateEffect.EffectInfo kInfo)
    {
        // Passes the DB entry's effect, audio, bind position and three scales straight through.
        return this.InitBint2SelfEffectInfo(kInfo.mstrEffect, kInfo.mstrAudio, kInfo.meBindPos, kInfo.mfWholeScale, kInfo.mfHorizontalScale, kInfo.mfVeticalScale);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Actor.Bind2SelfEffectInfo InitBint2SelfEffectInfo(string strEffect, string strAudio, DBBattleStateEffect.BindPosition eBindPos, float fWholeScale, float fHorizontalScale, float fVerticalScale)
    {
        Actor.Bind2SelfEffectInfo info = new Actor.Bind2SelfEffectInfo(strEffect, strAudio);
        // Factors default to 1. A nonzero whole scale sets both from the radius: radius 0.5 with
        // whole scale 0.25 gives x = y = 2. Otherwise the horizontal scale divides the radius and
        // the vertical scale divides the height, and a zero keeps that factor at 1.
        float x = 1f;
        float y = 1f;
        if (fWholeScale != 0f)
        {
            x = this.mMoveImpl.CharacterRadius / fWholeScale;
            y = x;
        }
        else
        {
            if (fHorizontalScale != 0f)
            {
                x = this.mMoveImpl.CharacterRadius / fHorizontalScale;
            }
            if (fVerticalScale != 0f)
            {
                y = this.mMoveImpl.CharacterHeight / fVerticalScale;
            }
        }
        // The lambdas capture info itself, so the bind method can check whether the effect was
        // cancelled and record the object it placed. An unknown bind position leaves mkFunc unset.
        switch (eBindPos)
        {
            case DBBattleStateEffect.BindPosition.BP_Head:
                info.mkFunc = (o => this.BindEffectToHead(o, x, y, info));
                break;
            case DBBattleStateEffect.BindPosition.BP_Body:
                info.mkFunc = (o => this.BindEffectToBody(o, x, y, info));
                break;
            case DBBattleStateEffect.BindPosition.BP_Foot:
                info.mkFunc = (o => this.BindEffectToFoot(o, x, y, info));
                break;
            default:
                break;
        }
        return info;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void EnterFreezeState()
    {
        // The flag is set first, so UpdateBattleState does not enter again. Any current skill is
        // interrupted and animation effects are cleared before the actor is frozen indefinitely
        // under FreezeFlag.
        this.mbIsInFreeze = true;
        if (this.mCurSkill != null)
        {
            this.mCurSkill.Interrupt();
        }
        this.mkAnimationCtrl.ClearEffects();
        this.Freeze(float.PositiveInfinity, Actor.FreezeFlag);
        this.mkFreezeEffect.CreateInstance();
        this.mkEventCtrl.FireEvent((uint)ActorEvent.AE_EnterFreezeState, null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void ExitFreezeState()
    {
        // Reverses the enter steps, then cross-fades to the idle animation. Unlike entering, no
        // event is fired.
        this.mbIsInFreeze = false;
        this.mkFreezeEffect.DestroyInstance();
        this.Stop();
        this.UnFreeze();
        AnimationOptions kCrossOption = this.GetAnimationOptions(Actor.EAnimation.idle);
        this.CrossFade(kCrossOption.name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void EnterDizzyState()
    {
        // Only an attacking, walking or running actor is stopped. Other actions carry on under the
        // stun effect.
        if ((this.IsAttacking() || this.IsWalking()) || this.IsRunning())
        {
            this.Stop();
        }
        this.mkStunEffect.CreateInstance();
        this.mkEventCtrl.FireEvent((uint)ActorEvent.AE_EnterStunState, null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void ExitDizzyState()
    {
        this.mkStunEffect.DestroyInstance();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void EnterTransparenceState()
    {
        // Drops to half alpha unless mkLastBattleState already matches the
        // invisible-and-transparent mask. It is called before that field is updated, so the check
        // sees the previous state.
        if (!FlagOperate.HasFlag(this.mkLastBattleState, (int)(BattleStatusType.BATTLE_STATUS_TYPE_INVISABLE | BattleStatusType.BATTLE_STATUS_TYPE_TRANSPARENCE)))
        {
            this.Alpha = 0.5f;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ExitTranparenceState()
    {
        // Full alpha returns only when the previous state matched the mask and the current state
        // no longer does.
        if (FlagOperate.HasFlag(this.mkLastBattleState, (int)(BattleStatusType.BATTLE_STATUS_TYPE_INVISABLE | BattleStatusType.BATTLE_STATUS_TYPE_TRANSPARENCE)) && !FlagOperate.HasFlag(this.ActorAttribute.battle_state, (int)(BattleStatusType.BATTLE_STATUS_TYPE_INVISABLE | BattleStatusType.BATTLE_STATUS_TYPE_TRANSPARENCE)))
        {
            this.Alpha = 1f;
        }
    }

    public uint ChangeStateFlags
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.muiChangeStateFlags;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetChangeStateFlag(uint uiFlag)
    {
        // Replaces the current flags. RecoverChangeStateFlag restores the default ones.
        this.muiChangeStateFlags = uiFlag;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RecoverChangeStateFlag()
    {
        this.muiChangeStateFlags = this.muiDefaultChangeStateFlags;
    }

    public Pet MainPet
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.mkMainPet;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // The previous pet's GameObject is destroyed on every assignment, even when value is
            // that same pet. AE_PetChange fires for null as well.
            if (this.mkMainPet != null)
            {
                UnityEngine.Object.Destroy(this.mkMainPet.gameObject);
            }
            this.mkMainPet = value;
            this.mkEventCtrl.FireEvent((uint)ActorEvent.AE_PetChange, null);
        }
    }
}
