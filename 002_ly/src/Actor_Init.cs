/*
 * Sets up a scene actor from a server unit record and its row in the actor table, and later
 * releases its effect bundles. InitActorData is the entry point and runs once per actor. It copies
 * identity and stats from the record, then sets wrap modes, builds the 16 default animation
 * entries, and fills them from the table. LoadActorData needs those entries to exist already, and
 * it also creates the name label and adds animation events. After that come skills, the state
 * machine and the controllers. The floating name, VIP, title and boss widgets are repositioned
 * each time _updateTextMesh runs.
 */
using fsm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Quabeto;
using zenvodor.app.unit;
using UnityEngine;
using ly;
using ly.ui;

public partial class Actor : MonoBehaviour, IControlDelegate
{
    public bool InitedMachine
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.mbInitedMachine;
        }
    }

    /// <summary>
    /// Builds a list of animation names: the run clip always, plus every animation on the effect
    /// component outside the main map. It collects the effect assets tied to those animations into
    /// two lists and unloads each bundle along with its dependencies. runOp is null until
    /// InitActionMaps has run, so the run clip is skipped before then.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReleaseAllAnimationEffects()
    {
        List<string> list1 = new List<string>();
        if (runOp != null)
            list1.Add(runOp.name);
        if (!Game.GetInstance().IsInMainmap())
            EffectManager.GetAllAnimation(this.mkAnimationCtrl.EffectComponent, list1);
        List<string> srcList = new List<string>();
        List<string> stringList = new List<string>();
        EffectManager.GetAllEffectFromOptionByAnim(this.AnimationCtrl.EffectComponent, list1, srcList, stringList);
        foreach (string strModleName in srcList)
            TnAssetLoader.SRemoveBundleAndDepend(strModleName);
        foreach (string strModleName in stringList)
            TnAssetLoader.SRemoveBundleAndDepend(strModleName);
    }

    /// <summary>
    /// Receives the loaded shadow projector. If the actor was destroyed while the shadow was
    /// loading, the new object is destroyed instead of kept. The projector covers the character's
    /// diameter scaled by depth, so a radius of 0.5 at z scale 2 gives a size of 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitShadowObject(GameObject kGameObject)
    {
        if (mbIsDestroy)
        {
            Destroy(kGameObject);
        }
        else
        {
            this.mkShadowObject = kGameObject;
            float num = this.mMoveImpl.CharacterRadius * 2f * base.transform.localScale.z;
            this.mkShadowObject.GetComponent<Projector>().orthographicSize = num;
            // At graphic level 1, shadows of other players on the main map follow the hide-players
            // setting. At level 2, shadows are switched off. Other levels leave ShadowEnable
            // unchanged.
            if (GlobalSettings.GetInstance().GraphicLevel == 1)
            {
                if (Game.GetInstance().IsInMainmap() && !(this is LocalPlayer))
                {
                    this.ShadowEnable = !GlobalSettings.GetInstance().HidePlayers;
                }
            }
            else if (GlobalSettings.GetInstance().GraphicLevel == 2)
            {
                this.ShadowEnable = false;
            }
            this.mkShadowObject.SetActive(this.Visible);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
    }

    /// <summary>
    /// Creates one entry for each of the 16 animation ids, all using the default fade time and play
    /// mode, with names still unset. walkOp and runOp point to the same entry objects stored in the
    /// map, so the names and speeds that LoadActorData writes later show up through them too.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void InitActionMaps()
    {
        for (int i = 0; i < 16; i++)
        {
            AnimationOptions animationOptions = new AnimationOptions();
            animationOptions.id = (EAnimation)i;
            animationOptions.fadeInTime = this.mDefaultFadeTime;
            animationOptions.playMode = this.mDefaultPlayMode;
            this.AnimationMaps[animationOptions.id] = animationOptions;
        }
        this.walkOp = this.AnimationMaps[EAnimation.walk];
        this.runOp = this.AnimationMaps[EAnimation.run];
    }

    /// <summary>
    /// Adds animation events listed on the prefab's PrefabOptions to the clips named in
    /// AnimationMaps. It has to run after LoadActorData has assigned clip names, which is why it is
    /// called at the end of that method. If a clip is missing, an error is logged and that trigger
    /// is skipped.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void InitAnimationTriggers()
    {
        PrefabOptions component = base.GetComponent<PrefabOptions>();
        if (null == component)
        {
            return;
        }
        for (int i = 0; i < component.AnimationTriggerSet.Length; i++)
        {
            AnimationEvent animationEvent = new AnimationEvent();
            animationEvent.time = component.AnimationTriggerSet[i].time;
            animationEvent.functionName = component.AnimationTriggerSet[i].function;
            string name = this.AnimationMaps[component.AnimationTriggerSet[i].id].name;
            AnimationClip clip = base.animation.GetClip(name);
            if (null != clip)
            {
                clip.AddEvent(animationEvent);
            }
            else
            {
                Debug.LogError(string.Format("InitAnimationTriggers Animation:[{0}] don't exist", name));
            }
        }
    }

    /// <summary>
    /// Applies the table's clip-name-to-wrap-mode map, which is shared by all actors. Only clips
    /// present on this actor's Animation component are changed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void SetAnimationWrapMode()
    {
        if (null == base.animation)
        {
            return;
        }
        DBActor actor = DBManager.GetInstance().GetDB<DBActor>();
        foreach (string animationClip in actor.AnimationWrapMode.Keys)
        {
            if (base.animation[animationClip] != null)
            {
                base.animation[animationClip].wrapMode = actor.AnimationWrapMode[animationClip];
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAnimationCullingType(AnimationCullingType type)
    {
        base.animation.cullingType = type;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void InitActorData(Game.UnitCacheInfo info)
    {
        this.InitActorData(info, true);
    }

    /// <summary>
    /// The mbInitData guard makes every call after the first return at once, so calling it twice
    /// cannot double the titles or controllers. UID.type 0 and 4 read the player part of the record
    /// and 1 reads the monster part. Any other type sets only the common fields before the shared
    /// setup below.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void InitActorData(Game.UnitCacheInfo info, bool initFSM)
    {
        if (this.mbInitData)
        {
            return;
        }
        this.UID = info.UnitID;
        this.BeattackTriggerEnable(true);
        this.weaponFaceLevel = info.AOIPlayer.weapon_face_level;
        // Copies exactly 6 badge entries, so both arrays must hold at least 6.
        Array.Copy(info.AOIPlayer.team_bagdes, this.team_bagdes, 6);
        if (this.UID.type == 0 || this.UID.type == 4)
        {
            this.mTypeIdx = info.AOIPlayer.type_idx;
            this.mUserName = info.AOIPlayer.name;
            this.mActorAttr.level = (int)info.AOIPlayer.level;
            this.mActorAttr.vip_level = (int)info.AOIPlayer.vip_level;
            this.mUnitType = info.UnitType;
            this.mActorAttr.hp = (int)info.AOIPlayer.hp;
            uint[] titles = info.AOIPlayer.titles;
            foreach (uint ID in titles)
            {
                // A zero title id marks an empty slot and is skipped.
                if (ID != 0)
                {
                    AddTitle(ID);
                }
            }
            SetVipIcon((byte)(int)this.mActorAttr.vip_level);
        }
        else if (this.UID.type == 1)
        {
            this.mTypeIdx = info.AOIMonster.type_idx;
            this.mUserName = info.AOIMonster.name;
            this.mUnitType = info.UnitType;
            this.mActorAttr.hp = (int)info.AOIMonster.hp;
        }
        this.mbInitData = true;
        // Inside instances the clips play even when off screen; elsewhere they play only while a
        // renderer is visible.
        if (Game.GetInstance().IsInInstance())
        {
            base.animation.cullingType = AnimationCullingType.AlwaysAnimate;
        }
        else
        {
            base.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        }
        this.SetAnimationWrapMode();
        // InitActionMaps must come before LoadActorData, because LoadActorData writes names and
        // speeds into the entries it creates.
        this.InitActionMaps();
        this.LoadActorData();
        this.InitSkillMap();
        // When initFSM is false, the actor gets a new Machine instead of the one InitStateMachine
        // builds.
        if (initFSM)
        {
            this.InitStateMachine();
        }
        else
        {
            this.mMachine = new Machine();
        }
        // Controllers are created first and then initialized in this order. CDCtrl is created but
        // not initialized here.
        this.InitCtrl();
        this.MoveCtrl.Init();
        this.AttackCtrl.Init();
        this.BeattackedCtrl.Init();
        this.SkillEffectCtrl.Init();
        this.AuraCtrl.Init();
        this.AvatarCtrl.Init();
        // Runs again after LoadActorData so the label shows the final name and level.
        this._setActorTextName();
    }

    /// <summary>
    /// Looks up the row keyed by the type index. If the row is missing, it logs and returns,
    /// leaving names, stats and triggers at their defaults. The table's Type column replaces the
    /// unit type taken from the server record.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void LoadActorData()
    {
        DBActor dbByName = DBManager.GetInstance().GetDB(typeof(DBActor).Name) as DBActor;
        csv.Table dbTable = dbByName.Table;
        if (this.UID == null || dbTable == null)
        {
            UnityEngine.Debug.Log("LoadActorData() UID or table null");
            return;
        }
        string text = this.mTypeIdx.ToString();
        if (!dbTable.RecordExist(text))
        {
            UnityEngine.Debug.Log("Record does't exist. type_id:" + text);
            return;
        }
        // The table stores line breaks as a backslash followed by n; they are turned into real
        // newlines.
        this.mName = dbTable.Select(text, "name").Replace("\\n", "\n");
        this.mNameMesh = dbTable.Select(text, "client_name").Replace("\\n", "\n");
        this.mVocationID = (EVocationType)uint.Parse(dbTable.Select(text, "vocation_type"));
        this.mActorAttr.vocation_type = (int)this.mVocationID;
        this.mUnitType = (EUnitType)ushort.Parse(dbTable.Select(text, "Type"));
        this.mbIsBoss = 1 == DBTextResource.ParseBT_s(dbTable.Select(text, "IsBoss"), 0);
        this.muiDefaultChangeStateFlags = DBTextResource.ParseUI_s(dbTable.Select(text, "change_state_flag"), 1u);
        this.muiChangeStateFlags = this.muiDefaultChangeStateFlags;
        this.mstrDeathSoundFile = dbTable.Select(text, "DeathSound");
        // Parsing with the invariant culture makes a value such as "0.5" read the same in every
        // locale.
        this.FallDownTime = float.Parse(dbTable.Select(text, "FallDownTime"), CultureInfo.InvariantCulture);
        this.AnimationMaps[EAnimation.war_idle].name = dbTable.Select(text, "war_idle").ToLower();
        this.AnimationMaps[EAnimation.idle].name = dbTable.Select(text, "Idle").ToLower();
        this.AnimationMaps[EAnimation.walk].name = dbTable.Select(text, "Walk").ToLower();
        this.AnimationMaps[EAnimation.walk].speed = float.Parse(dbTable.Select(text, "WalkSpeed"), CultureInfo.InvariantCulture);
        this.AnimationMaps[EAnimation.walk].stdSpeed = float.Parse(dbTable.Select(text, "StdWalkSpeed"), CultureInfo.InvariantCulture);
        this.AnimationMaps[EAnimation.run].name = dbTable.Select(text, "Run").ToLower();
        this.AnimationMaps[EAnimation.run].speed = float.Parse(dbTable.Select(text, "RunSpeed"), CultureInfo.InvariantCulture);
        this.AnimationMaps[EAnimation.run].stdSpeed = float.Parse(dbTable.Select(text, "StdRunSpeed"), CultureInfo.InvariantCulture);
        this.AnimationMaps[EAnimation.jump].name = dbTable.Select(text, "Jump").ToLower();
        this.AnimationMaps[EAnimation.jump].speed = float.Parse(dbTable.Select(text, "JumpUpSpeed"), CultureInfo.InvariantCulture);
        this.AnimationMaps[EAnimation.normal_Falling].name = dbTable.Select(text, "NormalFalling").ToLower();
        this.AnimationMaps[EAnimation.normal_Grounded].name = dbTable.Select(text, "NormalGrounded").ToLower();
        // moveto takes its name and speeds from run by default. Monsters switch it to walk just
        // below, so they approach at walking pace.
        this.AnimationMaps[EAnimation.moveto].name = this.AnimationMaps[EAnimation.run].name.ToLower();
        this.AnimationMaps[EAnimation.moveto].speed = this.AnimationMaps[EAnimation.run].speed;
        this.AnimationMaps[EAnimation.moveto].stdSpeed = this.AnimationMaps[EAnimation.run].stdSpeed;
        // If BackwardSpeed cannot be parsed, the knockback speed becomes 1 through the default
        // passed to ParseF_s.
        this.AnimationMaps[EAnimation.beAtk_Backward].speed = DBTextResource.ParseF_s(dbTable.Select(text, "BackwardSpeed"), 1f);
        if (EUnitType.UNITTYPE_MONSTER == this.mUnitType)
        {
            this.AnimationMaps[EAnimation.moveto].name = this.AnimationMaps[EAnimation.walk].name;
            this.AnimationMaps[EAnimation.moveto].speed = this.AnimationMaps[EAnimation.walk].speed;
            this.AnimationMaps[EAnimation.moveto].stdSpeed = this.AnimationMaps[EAnimation.walk].stdSpeed;
        }
        this.AnimationMaps[EAnimation.beAtk_BendBack].name = dbTable.Select(text, "BendBack").ToLower();
        this.AnimationMaps[EAnimation.beAtk_Backward].name = dbTable.Select(text, "Backward").ToLower();
        this.AnimationMaps[EAnimation.falling].name = dbTable.Select(text, "Falling").ToLower();
        this.AnimationMaps[EAnimation.floating].name = dbTable.Select(text, "Floating").ToLower();
        this.AnimationMaps[EAnimation.standup].name = dbTable.Select(text, "StandUp").ToLower();
        this.AnimationMaps[EAnimation.beAtk_FallDown].name = dbTable.Select(text, "FallDown").ToLower();
        this.AnimationMaps[EAnimation.death].name = dbTable.Select(text, "Death").ToLower();
        // Reads the columns skill_idx_0 to skill_idx_2 with their matching cast_rate columns. An
        // id of 0 or uint.MaxValue, the default passed to ParseUI_s, adds no skill.
        for (byte b = 0; b < 3; b += 1)
        {
            uint id = DBTextResource.ParseUI_s(dbTable.Select(text, "skill_idx_" + b), uint.MaxValue);
            if (id != 0u && uint.MaxValue != id)
            {
                this.mSkillIDList.Add(new SkillCastInfo(id, DBTextResource.ParseBT_s(dbTable.Select(text, "cast_rate_" + b), 0)));
            }
        }
        // Monsters, and every actor outside net mode, take their stats from the table. Networked
        // players keep the level and hp already copied from the server record. hp_max starts equal
        // to hp, and the dynamic attributes start as a copy of the base ones.
        if (EUnitType.UNITTYPE_MONSTER == this.mUnitType || !Game.GetInstance().IsNetMode())
        {
            this.mActorAttr.level = int.Parse(dbTable.Select(text, "level"));
            this.mActorAttr.hp = int.Parse(dbTable.Select(text, "hp"));
            this.mActorAttr.hp_max = this.mActorAttr.hp;
            this.mActorAttr.physics_attack = int.Parse(dbTable.Select(text, "physics_attack"));
            this.mActorAttr.physics_defence = int.Parse(dbTable.Select(text, "physics_defence"));
            this.mActorAttr.magic_attack = int.Parse(dbTable.Select(text, "magic_attack"));
            this.mActorAttr.magic_defence = int.Parse(dbTable.Select(text, "magic_defence"));
            this.mActorAttr.stunt_attack = int.Parse(dbTable.Select(text, "stunt_attack"));
            this.mActorAttr.stunt_defence = int.Parse(dbTable.Select(text, "stunt_defence"));
            this.mActorAttr.critical = int.Parse(dbTable.Select(text, "critical"));
            this.mActorAttr.tenacity = int.Parse(dbTable.Select(text, "tenacity"));
            this.mActorAttr.block = int.Parse(dbTable.Select(text, "block"));
            this.mActorAttr.brokenarmour = int.Parse(dbTable.Select(text, "brokenarmour"));
            this.mActorAttr.dodge = int.Parse(dbTable.Select(text, "dodge"));
            this.mActorAttr.hit = int.Parse(dbTable.Select(text, "hit"));
            this.mActorAttrDynamic.Copy(this.mActorAttr);
        }
        this._InitActorTextName();
        this._setActorTextName();
        this.SetBossIcon();
        this.InitAnimationTriggers();
    }

    /// <summary>
    /// Logs each mapped animation name that is not empty but has no clip on the Animation
    /// component.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void CheckAnimations()
    {
        foreach (AnimationOptions animationOptions in this.AnimationMaps.Values)
        {
            if ("" != animationOptions.name && null == base.animation[animationOptions.name])
            {
                Debug.LogError(string.Format("{0} don't have animation {1}", this.mName, animationOptions.name));
            }
        }
    }

    /// <summary>
    /// Creates the floating name only for players, system units and bosses, and only once. The
    /// label starts above the feet by height times y scale times mTextNamePosFactor. It faces the
    /// main interface's right axis when that interface exists, and negative world right otherwise.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void _InitActorTextName()
    {
        if (null != this.mNameObject)
        {
            return;
        }

        if (EUnitType.UNITTYPE_PLAYER == this.mUnitType
            || EUnitType.UNITTYPE_SYSTEM == this.mUnitType
            || this.IsBoss)
        {
            UnityEngine.Object prefab = EffectManager.GetInstance().NameObject;
            Vector3 position = base.transform.position;
            position.y += this.mMoveImpl.CharacterHeight * base.transform.localScale.y * this.mTextNamePosFactor;
            this.mNameObject = (GameObject)Instantiate(prefab, position, Quaternion.identity);
            if (null != this.mNameObject)
            {
                Vector3 right = -Vector3.right;
                if (Game.GetInstance().MainInterface != null)
                {
                    right = Game.GetInstance().MainInterface.transform.right;
                }
                this.mNameObject.transform.right = right;
                this.mTm = this.mNameObject.GetComponent<TextMesh>();
            }
            // Boss names anchor at the upper left, so _updateTextMesh can shift them sideways by
            // their length; other names are centered.
            if (this.IsBoss)
            {
                this.mTm.alignment = TextAlignment.Left;
                this.mTm.anchor = TextAnchor.UpperLeft;
            }
            else
            {
                this.mTm.alignment = TextAlignment.Center;
                this.mTm.anchor = TextAnchor.MiddleCenter;
            }
        }
    }

    /// <summary>
    /// Players show their user name and level, for example "Ann LV12". Monsters show the table's
    /// client name. In instances, the local player's text gets one color tag and actors in another
    /// group get a different one.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void _setActorTextName()
    {
        string str = "";
        if (null != this.mTm)
        {

            if (this.UID.type == 0 || this.UID.type == 4)
            {
                str = string.Format("{0} LV{1}", this.mUserName, (int)this.mActorAttr.level);

            }
            else if (this.UID.type == 1)
            {
                str = string.Format("{0}", this.mNameMesh);
            }

            if (Game.GetInstance().IsInInstance())
            {
                if (this is LocalPlayer)
                {
                    str = string.Format("<color=#ffff00ff>{0}</color>", str);
                }
                else
                {
                    LocalPlayer localPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
                    if (localPlayer != null && localPlayer.Group != this.Group)
                    {
                        str = string.Format("<color=#ff880aff>{0}</color>", str);
                    }
                }
            }
            this.mTm.text = str;
        }
    }

    /// <summary>
    /// Used only in PVP or GVG, and only once per actor. The local actor gets the "1P" friend icon,
    /// and others get a friend or enemy icon depending on whether their camp matches the local
    /// player's. Nothing is shown when there is no local player.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void _setPlayerIcon()
    {
        if (null != this.mPlayerIconObj)
        {
            return;
        }
        if (DBActor.LocalActorInfo == null)
        {
            return;
        }
        if (!Game.GetInstance().IsInPVPOrGVG)
        {
            return;
        }
        if (DBActor.LocalActorInfo.obj_id == this.UID.obj_idx)
        {
            this.mPlayerIconObj = UIManager.GetInstance().ShowPlayerIcon(base.transform, "1P", OtherPlayer.EOtherPlayerType.FRIEND);
        }
        else
        {
            Actor localPlayer = Game.GetInstance().GetLocalPlayer();
            if (null != localPlayer)
            {
                if (localPlayer.Camp == this.camp)
                {
                    this.mPlayerIconObj = UIManager.GetInstance().ShowPlayerIcon(base.transform, "", OtherPlayer.EOtherPlayerType.FRIEND);
                }
                else
                {
                    this.mPlayerIconObj = UIManager.GetInstance().ShowPlayerIcon(base.transform, "", OtherPlayer.EOtherPlayerType.ENEMY);
                }
            }
        }
    }

    /// <summary>
    /// Keeps the overhead widgets following the actor. For example, with a height of 2, y scale 1
    /// and a name factor of 0.3, the name sits at the character center plus 1.3.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void _updateTextMesh()
    {
        if (null != this.mTm)
        {
            Vector3 position = base.transform.TransformPoint(this.mMoveImpl.CharacterCenter);
            if (this.IsBoss)
            {
                // Shifts boss names right by name length times character size, so 4 characters at
                // size 0.1 move 0.4.
                position.x += (float)this.mName.Length * this.mTm.characterSize;
            }
            position.y += this.mMoveImpl.CharacterHeight * base.transform.localScale.y * 0.5f + this.mTextNamePosFactor;
            this.mTm.transform.position = position;
        }
        if (null != this.mVipRoot)
        {
            Vector3 position2 = base.transform.position;
            position2.y += this.mMoveImpl.CharacterHeight * base.transform.localScale.y + this.mVipPosFactor;
            this.mVipRoot.transform.position = position2;
        }
        if (null != this.mTitleRoot)
        {
            Vector3 position3 = base.transform.position;
            // With no VIP level, the title moves down into the VIP badge's height slot.
            if ((int)this.mActorAttr.vip_level > 0)
            {
                position3.y += this.mMoveImpl.CharacterHeight * base.transform.localScale.y + this.mTitlePosFactor;
            }
            else
            {
                position3.y += this.mMoveImpl.CharacterHeight * base.transform.localScale.y + this.mVipPosFactor;
            }
            this.mTitleRoot.transform.position = position3;
        }
        // Sets the boss icon half its width plus 0.06 to the right of the name, and lowered by
        // half its height minus 0.04.
        if (null != this.mBossRoot && null != this.mTm)
        {
            Vector3 position4 = this.mTm.transform.position;
            position4.x += this.mBossRoot.transform.localScale.x / 2f + 0.06f;
            position4.y -= this.mBossRoot.transform.localScale.y / 2f - 0.04f;
            this.mBossRoot.transform.position = position4;
        }
    }

    /// <summary>
    /// Each controller gets a reference to this actor; the cooldown controller gets none. Being
    /// virtual, subclasses can supply their own controllers before InitActorData calls their Init
    /// methods.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void InitCtrl()
    {
        this.MoveCtrl = new MoveCtrl(this);
        this.AttackCtrl = new ly.AttackCtrl(this);
        this.BeattackedCtrl = new BeattackedCtrl(this);
        this.SkillEffectCtrl = new SkillEffectCtrl(this);
        this.AuraCtrl = new AuraCtrl(this);
        this.AvatarCtrl = new ly.AvatarCtrl(this);
        this.CDCtrl = new CooldownCtrl();
    }
}
