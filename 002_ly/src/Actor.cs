/*
 * Holds one game character's state and the rules that tie it together: a cast list of skills, a
 * lookup of animation options, a shadow toggle, a backup of its renderers' shaders, a short timed
 * hit colour, and its attributes. mActorAttr keeps the base attributes copied from ActorInfo or
 * PlayerBattleAttr, and mActorAttrDynamic is the working copy. SetAuraModValue stores a modifier
 * in the mAura table and then calls the matching Update method. Each Update method rebuilds one
 * dynamic value from the base value, so repeated calls do not stack. Strength, intelligence and
 * stunt changes each go on to recompute their attack and defence values. SetActorAttribute resets
 * the whole dynamic copy from the base, so aura values only show in it after their Update methods
 * run again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ly;
using zenvodor.app.unit;

public partial class Actor : MonoBehaviour, IControlDelegate
{
    static public readonly string STagTransparence = "Transparent";
    public byte weaponFaceLevel;

    /// <summary>
    /// Six slots, the same count as the teamBadgesEffects array below.
    /// </summary>
    public uint[] team_bagdes = new uint[6];
    /// <summary>
    /// Colour properties the private SetWeaponColor tries in this order, _TintColor before _Color;
    /// colorNames further down lists the same two the other way round.
    /// </summary>
    static string[] colorNames4WeaponEffect = new string[] { "_TintColor", "_Color" };

    public const float SActorDestroyDelayTime = 3.0f;

    private const float SBeattackStateTimeCount = 2.0f;
    public const float BeAtkColorTime = 0.3f;
    private const float FixPosLimit = 0.3f;

    public static bool SDamageEnable = true;
    static readonly string ShadowEffectPrefab = ly.CResLoader.ModelFolder + "Shadow/t4m_tar_shadow";
    static readonly string SVictoryAnim = "mv_s_victory3";

    protected MoveImpl mMoveImpl = null;
    public float FallDownTime = -1;

    public float mfBeattackBackTime = 0.0f;

    private float mfBeattackPauseTime = 0.0f;
    private bool mbBeattackNeedPause = false;
    const float SDeathTimeCount = 0.2f;
    const float SDeathSpeed = 18.0f;

    public AnimationTrigger[] AnimationTriggerSet;

    public MoveCtrl MoveCtrl;
    public AttackCtrl AttackCtrl;
    public BeattackedCtrl BeattackedCtrl;
    public SkillEffectCtrl SkillEffectCtrl;
    public AuraCtrl AuraCtrl;
    public AvatarCtrl AvatarCtrl;
    public CooldownCtrl CDCtrl;

    protected ly.EventCtrl mkEventCtrl = new ly.EventCtrl();
    protected AnimationController mkAnimationCtrl = null;
    protected uint muiBeattackStateCount = 0;
    protected float mfBeattackStateTimeCount = 0;
    public bool mbIsBeattackCountLimit = false;

    protected bool mbIsResLoaded = false;
    /// <summary>
    /// Every bit is set except bits 0, 1 and 6, so ANDing an update mask with it clears just those
    /// three bits and keeps the rest.
    /// </summary>
    const UInt32 FreezeFlag = ~(0x1u << 0 | 0x1u << 1 | 0x1u << 6);

    GameObject mkShadowObject;

    GameObject mNameObject;
    GameObject mVipObject;
    GameObject mBossObject;
    GameObject mTitleObject;

    GameObject mkUndetFootEffect;

    string mstrDeathSoundFile;

    protected Dictionary<uint, Skill> mSkillMap;

    bool mShadowEnable = true;

    private void SetWeaponColor(Color color, Transform effectRoot)
    {
        // GetComponentsInChildren also returns renderers on effectRoot itself. Reading
        // render.material gives each renderer its own material instance, so the new colour does
        // not reach other objects that share the material.
        Renderer[] renderers = effectRoot.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in renderers)
        {
            // Particle renderers are skipped and keep their own colours.
            if (render.GetType() != typeof(ParticleSystemRenderer))
            {
                foreach (string colorName in colorNames4WeaponEffect)
                {
                    if (render.material.HasProperty(colorName))
                    {
                        render.material.SetColor(colorName, color);
                        // Only the first matching property is set: a material that has both
                        // properties gets only _TintColor.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the colour to each weapon effect root that is present; when both are null it does
    /// nothing.
    /// </summary>
    public void SetWeaponColor(Color color)
    {
        if (weaponEffectRoot != null)
        {
            SetWeaponColor(color, weaponEffectRoot);
        }
        if (weaponEffectRoot2 != null)
        {
            SetWeaponColor(color, weaponEffectRoot2);
        }
    }

    public float Height
    {
        get
        {
            if (mMoveImpl != null)
            {
                // CharacterHeight is scaled by the object's local Y scale, for example 2 × 1.5 =
                // 3; the height is 0 while no MoveImpl is set.
                return mMoveImpl.CharacterHeight * transform.localScale.y;
            }
            return 0f;
        }
    }

    public AnimationController AnimationCtrl
    {
        get { return mkAnimationCtrl; }
    }

    public uint BeattackStateCount
    {
        get { return muiBeattackStateCount; }
    }

    public bool IsResLoaded
    {
        get { return mbIsResLoaded; }
    }

    public uint NormalAttackID
    {
        get
        {
            // The first entry in the cast list counts as the normal attack; when the list is empty
            // the result is uint.MaxValue.
            if (mSkillIDList.Count >= 1)
            {
                return (uint)mSkillIDList[0];
            }

            return uint.MaxValue;
        }
    }

    public void AddSkillCastInfo(uint uiSkillID)
    {
        // Linear search, so adding a skill that is already listed changes nothing; new entries
        // always get a cast rate of 0.
        foreach (var info in mSkillIDList)
        {
            if (info.muiID == uiSkillID)
                return;
        }
        mSkillIDList.Add(new SkillCastInfo(uiSkillID, 0));
    }

    public int GetSkillCount()
    {
        return mSkillIDList.Count;
    }

    public SkillCastInfo GetSkillIDByIndex(int index)
    {
        // An index at or past the end logs an error and returns null, so callers must check the
        // result.
        if (index < mSkillIDList.Count)
            return mSkillIDList[index];
        else
            Debug.LogError(string.Format("GetSkillIDByIndex index[{0}] is out of range[{1}]",index,mSkillIDList.Count));
        return null;
    }
    public byte GetSkillRate(uint skillId)
    {
        // Returns 0 both for an unknown id and for any skill added through AddSkillCastInfo, since
        // that method stores a rate of 0.
        for (int i = 0, c = mSkillIDList.Count; i < c; ++i)
        {
            if (mSkillIDList[i].muiID == skillId)
                return mSkillIDList[i].mbtCastRate;
        }
        return 0;
    }
    /// <summary>
    /// Maps each renderer to the shader it had when BackupShaders ran; RecoverShaders writes those
    /// shaders back.
    /// </summary>
    private Dictionary<Renderer, Shader> mBackupShaders = new Dictionary<Renderer, Shader>();

    public bool ShadowEnable
    {
        get
        {
            return mShadowEnable;
        }
        set
        {
            mShadowEnable = value;
            if (mkShadowObject != null)
            {
                // Turns the shadow projector on or off at once; when no shadow object exists yet,
                // only the flag is stored.
                mkShadowObject.GetComponent<Projector>().enabled = value;
            }
        }
    }

    public void RecoverShaders()
    {
        foreach (var pair in mBackupShaders)
        {
            // A destroyed renderer compares equal to null in Unity, so a renderer removed since
            // the backup is skipped.
            if (pair.Key != null)
            {
                pair.Key.material.shader = pair.Value;
            }
        }
    }

    public void BackupShaders()
    {
        // Only the first call takes a snapshot, so later swaps cannot overwrite the shaders
        // RecoverShaders will restore; it never clears, so renderers added later are never backed
        // up.
        if (mBackupShaders.Count > 0)
        {
            return;
        }

        Renderer[] allRenderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in allRenderers)
        {
            mBackupShaders.Add(render, render.material.shader);
        }
    }

   Dictionary<EAnimation, AnimationOptions> AnimationMaps= new Dictionary<EAnimation, AnimationOptions>();



    public AnimationOptions GetAnimationOptions(EAnimation id)
    {
        AnimationOptions op;
        if (AnimationMaps.TryGetValue(id, out op))
        {
            // Returns a new AnimationOptions filled by Clone from the stored entry, so the caller
            // gets an object separate from the map's; an id with no entry gives null.
            AnimationOptions tmp = new AnimationOptions();
            tmp.Clone(op);
            return tmp;
        }

        return null;
    }

    protected AI mAI = null;
    public bool NoUpdate = false;

    protected EWalkMode mWalkMode = EWalkMode.EWM_Uninit;

    protected Transform mTarget;
    protected Vector3 mDst = new Vector3();
    protected Vector3 mDir = new Vector3();
    protected Vector3 mMemDir = new Vector3();

    protected fsm.Machine mMachine;
    protected CharacterController mCharacterController;
    protected CharacterJointConfigComponent mkCharacterJointConfig;

    public bool HasAI { get { return !(mAI == null); } }
    /// <summary>
    /// Bit helpers for update masks: Add ORs the flag in, Remove clears it, and Inverse flips every
    /// bit. For example, RemoveUpdateFlag(0b111, 0b010) gives 0b101.
    /// </summary>
    public uint AddUpdateFlag(uint result, uint flag) { return result | flag; }
    public uint RemoveUpdateFlag(uint result, uint flag) { return result & ~flag; }
    public uint InverseUpdateFlag(uint result) { return ~result; }

    public MoveImpl MoveImplement { get { return mMoveImpl; } }

    private bool mbBeattackTriggerEnable = false;
    protected Collider mkBeattackTrigger;

    public Collider BeattackTrigger { get { return mkBeattackTrigger; } }

    private string[] colorNames = new string[] { "_Color", "_TintColor" };

    bool mbSavedReginalColor = false;
    Dictionary<Renderer, List<ColorInfo>> mColors = new Dictionary<Renderer, List<ColorInfo>>();

    bool mbInBeAtkColor = false;
    float mfBeAtkTime = 0f;
    public Color BeAtkColor;

    /// <summary>
    /// Resets the timer, so a new hit during a running flash restarts the full BeAtkColorTime
    /// window.
    /// </summary>
    protected void BeAtkColorBegin(Color clr)
    {
        mbInBeAtkColor = true;
        mfBeAtkTime = 0f;
        SetColor(clr);
    }
    protected void BeAtkColorEnd()
    {
        mbInBeAtkColor = false;
        ResetColor();
    }
    protected void BeAtkColorUpdate()
    {
        if (mbInBeAtkColor)
        {
            mfBeAtkTime += Time.deltaTime;
            // The comparison is strict: with a deltaTime of 0.2, the total is 0.2 after the first
            // update and 0.4 after the second, so the colour resets on the second update.
            if (mfBeAtkTime > BeAtkColorTime)
            {
                BeAtkColorEnd();
            }
        }
    }

    protected CameraControl mMainCameraCtrl;

    protected Skill mCurSkill;

    protected float mFallTime = 0f;

    protected bool mbIsBoss = false;
    protected bool mbIsDestroy = false;
    public bool IsBoss
    {
        get { return mbIsBoss; }
    }

    public bool IsDestroy
    {
        get { return mbIsDestroy; }
    }
    public  UnitID mUintID;                              //角色ids

    protected byte mIsCreaterOnline;  //角色是否及时请求

    protected float mMoveSpeed = 0f;
    protected bool mbWaiting = false;
    protected bool mbWalking = false;
    protected bool mbRunning = false;

    bool mbInit = false;

    bool mbSwitch = true;
    bool mbSwitch1 = false;
    float mVerticalSpeed = 0f;

    bool mbInitData = false;
    public byte HoleIndex { get; set; }

    private List<SkillCastInfo> mSkillIDList = new List<SkillCastInfo>();
    public float AttackSpeed { get; set; }
    float mFreezeTime;
    float mMemFreezeTime;
    bool mbFreezing = false;
    /// <summary>
    /// The getter truncates the stored hp to int. The setter changes only the dynamic copy, so
    /// InitDynamicAttribute or SetActorAttribute replaces it with the base hp.
    /// </summary>
    public int CurLife
    {
        get
        {
            return (int)mActorAttrDynamic.hp;
        }
        set
        {
            mActorAttrDynamic.hp = value;
        }
    }

    public int FullLife
    {
        get
        {
            return (int)mActorAttrDynamic.hp_max;
        }
    }

    AnimationOptions mCurOp;
    AnimationOptions mFreezeOp;


    AnimationOptions walkOp = null;
    AnimationOptions runOp = null;

    bool mbIsFallDown = false;
    bool mbIsFloating = false;
    bool mbIsFalling = false;
    bool mbIsGrounding = false;
    bool mbIsDead = false;
    bool mbIsJumping = false;
    bool mbIsJumpAttacking = false;
    bool mbIsMoveAttacking = false;
    bool mbIsAttacking = false;

    // All parts run until a freeze limits them (as after UnFreeze).
    UInt32 mUpdateFlag = uint.MaxValue;

    TextMesh mTm;
    Transform mTitleRoot;
    Transform mVipRoot;
    GameObject mPlayerIconObj;
    MeshRenderer mVipMeshRender;

    Sprite3D mVip3d;

    Transform mBossRoot;
    MeshRenderer mBossMeshRender;
    Sprite3D mBoss3d;

    AutoScrollTitles mAutoTitles;

    float mTextNamePosFactor = 0.65f;
    float mVipPosFactor = 0.95f;
    float mTitlePosFactor = 0.18f;

    EActorGroup mGroup = EActorGroup.EAG_GroupNone;
    uint mTypeIdx = 0;

    string mUserName;

    string mName;
    string mNameMesh;
    EVocationType mVocationID;

    float visibleTime = 0;

     ActorAttribute mActorAttr = new ActorAttribute();
     ActorAttribute mActorAttrDynamic = new ActorAttribute();
     /// <summary>
     /// One float for each aura modifier and each modifier type; a row is an AuraMods value and a
     /// column is an AuraModType, and the table is sized so that TOTAL_VALUE is the last column
     /// index.
     /// </summary>
     float[,] mAura = new float[(Int32)zenvodor.app.unit.AuraMods.AURA_MOD_END, (Int32)zenvodor.app.unit.AuraModType.TOTAL_VALUE + 1];
     float mDefaultFadeTime = 0.25f;
     PlayMode mDefaultPlayMode = PlayMode.StopAll;

    private zenvodor.app.unit.EUnitType mUnitType;

    private byte camp;

    public FuncFreezeListener funcFreezeListener;
    public FuncFreezeListener funcUnfreezeListener;

    public string Name
    {
        get { return mName; }
    }

    public string UserName
    {
        get { return mUserName; }
    }

    public uint TypeIdx
    {
        get { return mTypeIdx; }
    }

    public int Level
    {
        get { return (int)mActorAttrDynamic.level; }
    }

    public EActorGroup Group
    {
        get { return mGroup; }
    }

    public EVocationType VocationID
    {
        get { return mVocationID; }
        set { mVocationID = value; }
    }

    public ActorAttribute ActorAttribute
    {
        get { return mActorAttrDynamic; }
    }

    public ActorAttribute ActorAttributeOriginal
    {
        get { return mActorAttr; }
    }

    public float VisibleTime
    {
        get { return visibleTime; }
        set { visibleTime = value; }
    }

    public bool DoesAnimationExist(EAnimation id)
    {
        AnimationOptions op = GetAnimationOptions(id);
        if (op == null)
            return false;
        // The legacy animation indexer gives null for a clip name the Animation component does not
        // hold, so an entry in the map alone is not enough.
        if (null != animation[op.name])
        {
            return true;
        }

        return false;
    }

    public AnimationState CurAnimationState
    {
        get
        {
            // mCurOp is empty until an animation has been set, and reading the property before
            // then logs an error and returns null.
            if (mCurOp == null)
            {
                Debug.LogError("CurAnimationState NULL");
                return null;
            }

            return animation[mCurOp.name];
        }
    }

    public void SetActorAttribute(ActorInfo info)
    {
        mUserName = info.name;
        mVocationID = (EVocationType)info.vocation_type;
        // The base values are copied first and the dynamic values are then copied from them, so
        // any aura effects in the dynamic copy are lost until their Update methods run. The name
        // text and VIP icon are refreshed from the new data.
        mActorAttr.Copy(info);
        mActorAttrDynamic.Copy(mActorAttr);
        _setActorTextName();
        SetVipIcon((byte)mActorAttr.vip_level);
    }

    public void SetActorAttribute(PlayerBattleAttr attr)
    {
        mActorAttr.Copy(attr);
        mActorAttrDynamic.Copy(mActorAttr);
    }
    public void SetActorCreateOnLine(byte iscreateonline)
    {
        mIsCreaterOnline = iscreateonline;
    }
    public void InitDynamicAttribute()
    {
        mActorAttrDynamic.Copy(mActorAttr);
    }

    public virtual void SetAuraModValue(AuraMods mod, AuraModType type, float val)
    {
        // The end marker and the invalid value are rejected before indexing mAura; the type is not
        // checked.
        if (AuraMods.AURA_MOD_END == mod || AuraMods.AURA_MOD_INVALID == mod)
        {
            Debug.LogError(string.Format("SetAuraModValue Invalid AuraMods[{0}]", mod));
            return;
        }

        mAura[(Int32)mod, (Int32)type] = val;

        // Modifiers with no case here are stored in mAura, but no dynamic value is recomputed for
        // them.
        switch (mod)
        {
            case AuraMods.AURA_MOD_STRENGTH:
                UpdateStrength();
                break;
            case AuraMods.AURA_MOD_INTELLIGENCE:
                UpdateIntelligence();
                break;
            case AuraMods.AURA_MOD_STUNT:
                UpdateStunt();
                break;
            case AuraMods.AURA_MOD_HP_MAX:
                UpdateHpMax();
                break;
            case AuraMods.AURA_MOD_CRITICAL:
                UpdateCritical();
                break;
            case AuraMods.AURA_MOD_TENACITY:
                UpdateTenacity();
                break;
            case AuraMods.AURA_MOD_BLOCK:
                UpdateBlock();
                break;
            case AuraMods.AURA_MOD_BROKENARMOUR:
                UpdateBrokenarmour();
                break;
            case AuraMods.AURA_MOD_DODGE:
                UpdateDodge();
                break;
            case AuraMods.AURA_MOD_HIT:
                UpdateHit();
                break;
            case AuraMods.AURA_MOD_PHYSICS_ATTACK:
                UpdatePhysicsAttack();
                break;
            case AuraMods.AURA_MOD_PHYSICS_DEFENCE:
                UpdatePhysicsDefence();
                break;
            case AuraMods.AURA_MOD_MAGIC_ATTACK:
                UpdateMagicAttack();
                break;
            case AuraMods.AURA_MOD_MAGIC_DEFENCE:
                UpdateMagicDefence();
                break;
            case AuraMods.AURA_MOD_STUNT_ATTACK:
                UpdateStuntAttack();
                break;
            case AuraMods.AURA_MOD_STUNT_DEFENCE:
                UpdateStuntDefence();
                break;
        }
    }

    public void AddSkillAura(UInt32 uiID, bool mbSelfAura, Aura.AuraTriggerType eTriggerType)
    {
        DBSkillSev.SkillInfoSev kSkillInfo = DBSkillSev.GetInstance().GetSkillInfo(uiID);
        if (null != kSkillInfo)
        {
            AddSkillAura(kSkillInfo, mbSelfAura, eTriggerType);
        }
    }
    public void AddSkillAura(DBSkillSev.SkillInfoSev kSkillInfo, bool mbSelfAura, Aura.AuraTriggerType eTriggerType)
    {
        if (null == kSkillInfo.mkSpellInfo)
        {
            return;
        }

        // mbSelfAura selects the auras the skill puts on its caster or the ones it puts on its
        // target; a null list adds nothing.
        List<DBAuraSev.DBAuraInfo> kAuraList = mbSelfAura ? kSkillInfo.mkSpellInfo.mkSelfAuras : kSkillInfo.mkSpellInfo.mkTargetAuras;
        if (kAuraList != null)
        {
            foreach (Aura.AuraInfo kAuraInfo in kAuraList)
            {
                // Only auras whose trigger type matches are added, each under this actor's id.
                if (kAuraInfo.trigger_type == (byte)eTriggerType)
                {
                    AuraCtrl.AddAura(this.mUintID, kAuraInfo);
                }
            }
        }
    }
    public float GetAuraModValue(AuraMods mod, AuraModType type)
    {
        if (AuraMods.AURA_MOD_END == mod || AuraMods.AURA_MOD_INVALID == mod)
        {
            Debug.LogError(string.Format("SetAuraModValue Invalid AuraMods[{0}]", mod));
            return 0;
        }
        return mAura[(int)mod, (int)type];
    }

    /// <summary>
    /// Unlike GetAuraModValue, this does not check its arguments, so callers must pass a valid
    /// modifier and type.
    /// </summary>
    protected float GetBufAttrAppend(AuraMods mod, AuraModType type)
    {
        return mAura[(Int32)mod, (Int32)type];
    }

    protected int GetBufAttrAppendBase(int val, AuraMods mod)
    {
        // The flat base bonus is added first and the result is then scaled by the base percentage,
        // with the fraction truncated toward zero. For example, val 100, BASE_VALUE 20 and
        // BASE_PCT 50 give (100 + 20) × 1.5 = 180.
        int x = (int)((val + GetBufAttrAppend(mod, AuraModType.BASE_VALUE)) * (1 + GetBufAttrAppend(mod, AuraModType.BASE_PCT) / 100.0f));
        return x;
    }

    protected int GetBufAttrAppendTotal(int val, AuraMods mod)
    {
        // Same formula using the total bonuses. For example, val 100, TOTAL_VALUE 10 and TOTAL_PCT
        // −20 give (100 + 10) × 0.8 = 88.
        int x = (int)((val + GetBufAttrAppend(mod, AuraModType.TOTAL_VALUE)) * (1 + GetBufAttrAppend(mod, AuraModType.TOTAL_PCT) / 100.0f));
        return x;
    }

    /// <summary>
    /// Recomputes the three primary stats, and each one cascades, so the six attack and defence
    /// values are rebuilt as well.
    /// </summary>
    protected void OnLevelChange()
    {
        UpdateStrength();
        UpdateIntelligence();
        UpdateStunt();
    }

    protected void OnStrengthChange()
    {
        UpdatePhysicsAttack();
        UpdatePhysicsDefence();
    }

    protected void OnIntelligenceChange()
    {
        UpdateMagicAttack();
        UpdateMagicDefence();
    }

    protected void OnStuntChange()
    {
        UpdateStuntAttack();
        UpdateStuntDefence();
    }

    protected void UpdateStrength()
    {
        // Always starts from the base value in mActorAttr, so calling it twice with the same auras
        // gives the same result instead of applying the bonus twice.
        int appendAttrib = (int)mActorAttr.strength;
        appendAttrib = GetBufAttrAppendTotal(appendAttrib, AuraMods.AURA_MOD_STRENGTH);
        mActorAttrDynamic.strength = appendAttrib;

        // Has to run after the new strength is stored, so that the physics attack and defence
        // updates read the current state.
        OnStrengthChange();
    }

    protected void UpdateIntelligence()
    {
        int appendAttrib = (int)mActorAttr.intelligence;
        appendAttrib = GetBufAttrAppendTotal(appendAttrib, AuraMods.AURA_MOD_INTELLIGENCE);
        mActorAttrDynamic.intelligence = appendAttrib;

        OnIntelligenceChange();
    }

    protected void UpdateStunt()
    {
        int appendAttrib = (int)mActorAttr.stunt;
        appendAttrib = GetBufAttrAppendTotal(appendAttrib, AuraMods.AURA_MOD_STUNT);
        mActorAttrDynamic.stunt = appendAttrib;

        OnStuntChange();
    }

    protected void UpdatePhysicsAttack()
    {
        // A leaf update: it writes only physics_attack and starts no further recomputation, like
        // the other attack and defence updates.
        int appendAttrib = (int)mActorAttr.physics_attack;
        appendAttrib = GetBufAttrAppendTotal(appendAttrib, AuraMods.AURA_MOD_PHYSICS_ATTACK);
        mActorAttrDynamic.physics_attack = appendAttrib;
    }

    protected void UpdatePhysicsDefence()
    {
        int appendAttrib = (int)mActorAttr.physics_defence;
        appendAttrib = GetBufAttrAppendTotal(appendAttrib, AuraMods.AURA_MOD_PHYSICS_DEFENCE);
        mActorAttrDynamic.physics_defence = appendAttrib;
    }

    protected void UpdateMagicAttack()
    {
        int appendAttrib = (int)mActorAttr.magic_attack;
        appendAttrib = GetBufAttrAppendTotal(appendAttrib, AuraMods.AURA_MOD_MAGIC_ATTACK);
        mActorAttrDynamic.magic_attack = appendAttrib;
    }

    protected void UpdateMagicDefence()
    {
        int appendAttrib = (int)mActorAttr.magic_defence;
        appendAttrib = GetBufAttrAppendTotal(appendAttrib, AuraMods.AURA_MOD_MAGIC_DEFENCE);
        mActorAttrDynamic.magic_defence = appendAttrib;
    }

    bool mbInitedMachine = false;

    private UpdateFunc mkBackWardFunc;
    float mAccFriction = 0.0f;

    bool mbPhysicsDeath = false;
    Rigidbody mkDeathFroceTarget = null;
    public Vector3 mkDeathForce = new Vector3();
    bool mbBeginDeathPhysics = false;

    UpdateFunc mkDeathUpdateFunc;
    float mfDeathTime;

    [HideInInspector]
    public bool mbLastIsCritic = false;

    SingleTimer mkDeathPhysicsStopTimer = new SingleTimer();

    SingleTimer mkStopForceTimer = new SingleTimer();
    public bool mbIsEffectLoaded = false;

    bool mFirstEnterJump;
    bool mbIsInDefendBack;

    Transform weaponEffectRoot;
    Transform weaponEffectRoot2;

    bool mbIsVisible;
    bool mbHasGetRenderer;
    Renderer[] mkSetColorRenderer;
    byte mBBecameVisible;

    SafeInteger mkLastBattleState;

    Color[] colors4TeamBadgeEffect;
    /// <summary>
    /// One bound effect slot for each of the six team badges, matching the length of team_bagdes.
    /// </summary>
    Bind2SelfEffectInfo[] teamBadgesEffects = new Bind2SelfEffectInfo[6];
    /// <summary>
    /// One bound effect slot for each team star level, up to the team's maximum star level.
    /// </summary>
    public Bind2SelfEffectInfo[] mteamStarsEffects = new Bind2SelfEffectInfo[zenvodor.app.team.TeamDef.MAX_TEAM_STAR_LEVEL];

    Bind2SelfEffectInfo mkFreezeEffect;
    Bind2SelfEffectInfo mkStunEffect;
    Bind2SelfEffectInfo mkSilentEffect;
    bool mbIsInFreeze;

    protected uint muiChangeStateFlags;
    protected uint muiDefaultChangeStateFlags;

    Pet mkMainPet;
}
