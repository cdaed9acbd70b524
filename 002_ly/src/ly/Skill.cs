/*
 * Plays a character's skill as a sequence of actions and builds the bullets, effects and damage
 * values they produce. Each Skill holds SkillAction objects, which hold AttackInstance bullets
 * with optional sub-bullets and AnimationEffectInstance effects. Templates come from DBSkill data
 * and are copied per actor with Clone. Every frame Skill.Update advances SkillTime and invokes a
 * delegate chain; actions, bullets and effects add and remove their own checks on it as SkillTime
 * passes configured points. An action runs through cast, casting, rigidity and ending stages, and
 * the ending stage calls Skill.End. Damage turns actor attributes, aura values and random rolls
 * into hit results.
 */
namespace ly
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Holds playback state for one skill: which action is running (mCurIndex, -1 when idle),
    /// elapsed skill time and the update chain. An instance built by the constructor has no source
    /// actor and its actions have no parent Skill, so it serves as a template; Clone(owner)
    /// produces the copy that is actually played.
    /// </summary>
    public class Skill
    {
        /// <summary>
        /// Length of one frame at 30 frames per second, about 0.0333 seconds.
        /// </summary>
        public const float FrameLen = 1f / 30f;
        public static bool bShowSkillDebug;

        /// <summary>
        /// Actions in play order. BeginIndex picks one by index, and IsNextActionInCD wraps past
        /// the last one back to index 0.
        /// </summary>
        protected List<SkillAction> mSkillActionList;

        public DBSkill.SkillData mkSkillData;
        /// <summary>
        /// Elapsed time of the current action. BeginIndex resets it to 0, and Update advances it by
        /// delta time scaled by GetCurSpeed. Every stage check and every bullet CastPoint is
        /// compared against it.
        /// </summary>
        protected float mSkillTime;
        /// <summary>
        /// Unscaled delta time of the last Update, or 0 while frozen.
        /// </summary>
        protected float mSkillDeltaTime;
        protected int mCurIndex;
        /// <summary>
        /// Action started by the most recent BeginIndex. End and Interrupt stop it but do not clear
        /// this field.
        /// </summary>
        public SkillAction CurAction;
        /// <summary>
        /// Speed is the external multiplier set by SetSpeed (1 after construction). SkillBaseSpeed
        /// is copied from the action data in SkillAction.Begin and stays 0 until an action has
        /// begun, so GetCurSpeed returns 0 before then.
        /// </summary>
        protected float mfSpeed;
        protected float mfSkillBaseSpeed;

        public float mfHitSpeed;

        /// <summary>
        /// Set by SkillAction.CaculateCamp at action start, only when the actor needs attack
        /// checks; otherwise it keeps its previous value.
        /// </summary>
        public int CampGroup;

        protected Actor mkSrcActor;
        /// <summary>
        /// Facing sign captured in Begin and used to mirror bullet offsets, scale and fly
        /// direction. SkillAction.MoveBegin overwrites it with 1 or -1 when a skill move starts.
        /// </summary>
        private sbyte mAttackDir;

        /// <summary>
        /// True between a freeze and an unfreeze notification. While it is set, Update holds
        /// SkillTime still, so every stage and bullet waits.
        /// </summary>
        private bool mbFreeze;
        /// <summary>
        /// Multicast chain of per-frame checks invoked by Update. Stage handlers, bullets and
        /// effects remove themselves once their time point passes, and BeginIndex and End drop the
        /// whole chain.
        /// </summary>
        protected FuncUpdateSkill mkUpdateFuncList;

        /// <summary>
        /// Move speed applied by the current action's forward or casting movement. Nonzero means a
        /// skill walk is in progress, and SkillAction.Stop then sends a walk stop.
        /// </summary>
        private float mfMovingSpeed;

        /// <summary>
        /// Snapshot of the actor's SkillEffectCtrl.EffectCount, taken at each action start. It
        /// forms the middle bits of bullet effect IDs, so bullets from different action starts get
        /// different IDs.
        /// </summary>
        private ushort musSaveEffectCount;
        public uint SkillID

        {
            get { return this.mkSkillData.mSkillID; }
        }

        public float SkillTime
        {
            get { return this.mSkillTime; }
        }

        public float SkillDeltaTime
        {
            get { return this.mSkillDeltaTime; }
        }

        public int CurIndex
        {
            get { return this.mCurIndex; }
        }

        protected float Speed
        {
            get { return this.mfSpeed; }
            set { this.mfSpeed = value; }
        }

        protected float SkillBaseSpeed
        {
            get { return this.mfSkillBaseSpeed; }
            set { this.mfSkillBaseSpeed = value; }
        }

        public Actor SrcActor
        {
            get { return this.mkSrcActor; }
        }

        public sbyte AttackDir
        {
            get { return this.mAttackDir; }
        }

        public ushort SaveEffectCount
        {
            get { return this.musSaveEffectCount; }
        }

        /// <summary>
        /// Replaces the whole chain with one handler and runs it once immediately, so its first
        /// check happens in the same frame.
        /// </summary>
        public void SetUpdateFunc(FuncUpdateSkill kUpdate)
        {
            this.mkUpdateFuncList = kUpdate;
            kUpdate();
        }

        /// <summary>
        /// Appends the handler and runs it at once. A handler whose time point has already passed
        /// acts, and can remove itself, without waiting for the next Update.
        /// </summary>
        public void AddAndRunUpdateFunc(FuncUpdateSkill kUpdate)
        {
            this.mkUpdateFuncList += kUpdate;
            kUpdate();
        }

        /// <summary>
        /// Appends without running. When called from a handler during Update, the new handler first
        /// runs on the following Update, because the invocation in progress uses the chain as it
        /// was when it started.
        /// </summary>
        public void AddUpdateFunc(FuncUpdateSkill kUpdate)
        {
            this.mkUpdateFuncList += kUpdate;
        }

        /// <summary>
        /// Removing a handler that is not in the chain, or removing from a null chain, leaves the
        /// chain unchanged.
        /// </summary>
        public void RemoveUpdateFunc(FuncUpdateSkill kUpdate)
        {
            this.mkUpdateFuncList -= kUpdate;
        }

        /// <summary>
        /// Builds the template form: mCurIndex -1 means no action is running, and the source actor
        /// stays unset until Clone or ResetActor supplies one.
        /// </summary>
        public Skill(DBSkill.SkillData kSkillData)
        {
            this.mfHitSpeed = 1f;
            this.LoadFromData(kSkillData);
            this.mCurIndex = -1;

            this.Speed = 1;
        }

        /// <summary>
        /// Creates one SkillAction per action record in the data's order; this order is the index
        /// used by BeginIndex and GetAction.
        /// </summary>
        protected void LoadFromData(DBSkill.SkillData kSkillData)
        {
            this.mkSkillData = kSkillData;
            this.mSkillActionList = new List<SkillAction>(kSkillData.mSkillActionList.Count);
            foreach (DBSkill.SkillActionData kActionData in kSkillData.mSkillActionList)
            {
                this.mSkillActionList.Add(new SkillAction(kActionData));
            }
        }

        /// <summary>
        /// Makes a shallow copy with MemberwiseClone, then gives the copy its own action list whose
        /// actions, bullets and effects point back to the copy. The owner is assigned before the
        /// actions are cloned because AnimationEffectInstance.Clone reads SrcActor.gameObject from
        /// the new skill.
        /// </summary>
        public Skill Clone(Actor kOwner)
        {
            Skill kSkill = this.MemberwiseClone() as Skill;
            kSkill.mkSrcActor = kOwner;
            kSkill.mSkillActionList = new List<SkillAction>(this.mSkillActionList.Count);
            foreach (SkillAction kAction in this.mSkillActionList)
            {
                kSkill.mSkillActionList.Add(kAction.Clone(kSkill));
            }

            return kSkill;
        }

        /// <summary>
        /// Prepares the actor for the skill: it saves the position, registers this as the actor's
        /// current skill and captures its facing. Freeze listeners are subscribed only when
        /// AttackCtrl.mIsNeedAttackCheck is set. End and Interrupt unsubscribe under the same test,
        /// so the pairing relies on that flag staying the same while the skill runs. No action
        /// starts here; CurAction is set only by BeginIndex.
        /// </summary>
        public virtual void Begin()
        {
            this.SrcActor.MoveCtrl.SaveCurrentPos();
            this.SrcActor.SetCurSkill(this);

            this.mAttackDir = this.SrcActor.GetActorDir();

            if (this.SrcActor.AttackCtrl.mIsNeedAttackCheck)
            {
                this.SrcActor.funcFreezeListener += this.FreezeCallback;
                this.SrcActor.funcUnfreezeListener += this.UnfreezeCallback;
            }
        }

        /// <summary>
        /// Starts action iIndex from time zero. The chain is cleared first so the previous action's
        /// handlers stop. Freeze and movement state are reset before CurAction.Begin adds the new
        /// action's handlers. iIndex must lie within the action list, or the indexer throws.
        /// </summary>
        public virtual void BeginIndex(int iIndex)
        {
            this.mkUpdateFuncList = null;

            this.mCurIndex = iIndex;
            this.mSkillTime = 0;
            this.mSkillDeltaTime = 0;
            this.CurAction = this.mSkillActionList[this.mCurIndex];
            this.mbFreeze = false;
            this.mfMovingSpeed = 0f;

            this.CurAction.Begin();
        }

        /// <summary>
        /// Cancels the skill early. The actor's current skill is cleared first; if no action was
        /// ever started, nothing else is undone. Otherwise the action stops, which ends skill
        /// movement and cancels bullets. Listeners are removed as in End, and AttackCtrl.FixLastPos
        /// is called instead of End's restore messages. mCurIndex and the update chain are left as
        /// they are.
        /// </summary>
        public virtual void Interrupt()
        {
            this.SrcActor.SetCurSkill(null);

            if (this.CurAction == null)
            {
                return;
            }
            this.CurAction.Stop();

            if (this.SrcActor.AttackCtrl.mIsNeedAttackCheck)
            {
                this.mbFreeze = false;
                this.SrcActor.funcFreezeListener -= this.FreezeCallback;
                this.SrcActor.funcUnfreezeListener -= this.UnfreezeCallback;
            }

            this.SrcActor.AttackCtrl.FixLastPos();
        }

        /// <summary>
        /// Checks the action after the current one, wrapping to 0. With 3 actions and mCurIndex 2,
        /// index 3 wraps to 0; while idle (-1) it checks action 0.
        /// </summary>
        public bool IsNextActionInCD()
        {
            var iNextIndex = this.mCurIndex + 1;
            if (iNextIndex >= this.GetSkillActionCount())
            {
                iNextIndex = 0;
            }
            return this.GetAction(iNextIndex).IsInCD();
        }

        /// <summary>
        /// Uses the same wrap-around as IsNextActionInCD and returns null when that action has no
        /// CD type.
        /// </summary>
        public CooldownCtrl.CDInstance GetNextCDInstance()
        {
            var iNextIndex = this.mCurIndex + 1;
            if (iNextIndex >= this.GetSkillActionCount())
            {
                iNextIndex = 0;
            }
            return this.GetAction(iNextIndex).GetCDInstance();
        }

        /// <summary>
        /// Normal completion, reached from SkillAction.UpdateEnding. The chain is cleared right
        /// after the action stops, so UpdateEnding does not fire again on later frames. Listeners
        /// are removed under the same condition Begin added them. Then the restore action and the
        /// current position are sent, the skill is detached, and mCurIndex returns to -1. The actor
        /// is stopped unless it is in a jump attack.
        /// </summary>
        protected void End()
        {
            this.CurAction.Stop();

            this.mkUpdateFuncList = null;

            if (this.SrcActor.AttackCtrl.mIsNeedAttackCheck)
            {
                this.mbFreeze = false;
                this.SrcActor.funcFreezeListener -= this.FreezeCallback;
                this.SrcActor.funcUnfreezeListener -= this.UnfreezeCallback;
            }

            this.SrcActor.AttackCtrl.SendRestoreAction();
            this.SrcActor.MoveCtrl.SendCurrentPosToServer();
            this.SrcActor.SetCurSkill(null);

            this.mCurIndex = -1;

            if (!this.SrcActor.IsJumpAttacking())
            {
                this.SrcActor.Stop();
            }
        }

        /// <summary>
        /// Called once per frame while the skill plays. Example: Speed 1, SkillBaseSpeed 1.5 and a
        /// delta of 0.02 s add 0.03 to SkillTime. Frozen frames add nothing and report
        /// SkillDeltaTime 0, but the chain still runs, so its checks see no progress.
        /// </summary>
        public void Update()
        {
            if (!this.mbFreeze)
            {
                this.mSkillDeltaTime = Time.deltaTime;
                this.mSkillTime +=  this.mSkillDeltaTime * this.GetCurSpeed();
            }
            else
            {
                this.mSkillDeltaTime = 0f;
            }

            if (this.mkUpdateFuncList != null)
            {
                this.mkUpdateFuncList();
            }
        }

        /// <summary>
        /// Product of the external speed and the current action's base speed. Each stage also
        /// multiplies animation speed by this value, so stage checks and animation playback use the
        /// same scale.
        /// </summary>
        public float GetCurSpeed()
        {
            return this.Speed * this.SkillBaseSpeed;
        }

        public void SetSpeed(float fSpeed)
        {
            this.Speed = fSpeed;
        }

        public int GetSkillActionCount()
        {
            return this.mSkillActionList.Count;
        }

        /// <summary>
        /// Returns null for an index past the end; a negative index would throw from the indexer.
        /// Before returning, UpdateSkillData fills in an unset EndPoint from the animation length
        /// if the actor is loaded.
        /// </summary>
        public SkillAction GetAction(int iIndex)
        {
            if (iIndex < this.GetSkillActionCount())
            {
                var kAction = this.mSkillActionList[iIndex];
                kAction.UpdateSkillData();
                return kAction;
            }
            return null;
        }

        /// <summary>
        /// Makes the action's horizontal range non-negative. A negative start is added into the
        /// second value and then set to 0: (-2, 5) becomes (0, 3), and (-6, 5) becomes (0, 0). An
        /// index past the end, like an action with no bullets, gives (0, infinity).
        /// </summary>
        public Vector2 GetAttackRange(int actionIndex)
        {
            if (actionIndex < this.GetSkillActionCount())
            {
                var range = this.mSkillActionList[actionIndex].GetAttackRange();
                if (range.x < 0)
                {
                    range.y += range.x;
                    range.x = 0;
                }
                if (range.y < 0)
                {
                    range.y = 0;
                }
                return range;
            }
            return new Vector2(0, float.PositiveInfinity);
        }

        /// <summary>
        /// Applies the same normalisation to the depth (Z) range.
        /// </summary>
        public Vector2 GetAttackRangeZ(int actionIndex)
        {
            if (actionIndex < this.GetSkillActionCount())
            {
                var range = this.mSkillActionList[actionIndex].GetAttackRangeZ();
                if (range.x < 0)
                {
                    range.y += range.x;
                    range.x = 0;
                }
                if (range.y < 0)
                {
                    range.y = 0;
                }
                return range;
            }
            return new Vector2(0, float.PositiveInfinity);
        }

        /// <summary>
        /// Freeze notifications with the value 32 set in their flags are ignored. Any other freeze
        /// stops SkillTime through mbFreeze, but only once an action has started.
        /// </summary>
        public void FreezeCallback(uint uiUpdateFlag)
        {
            if ((uiUpdateFlag & 32u) == 0u)
            {
                if (this.CurAction != null)
                {
                    this.CurAction.FreezeCallback();
                    this.mbFreeze = true;
                }
            }
        }

        /// <summary>
        /// Mirrors FreezeCallback with the same 32 filter and lets SkillTime advance again.
        /// </summary>
        public void UnfreezeCallback(uint uiUpdateFlag)
        {
            if ((uiUpdateFlag & 32u) == 0u)
            {
                if (this.CurAction != null)
                {
                    this.CurAction.UnfreezeCallback();
                    this.mbFreeze = false;
                }
            }
        }

        /// <summary>
        /// True inside the half-open window [CachePoint, RigidityPoint) of the current action. With
        /// CachePoint 0.4 and RigidityPoint 0.7, SkillTime 0.4 qualifies and 0.7 does not.
        /// </summary>
        public bool IsCanCacheNext()
        {
            if (this.CurAction != null)
            {
                if (this.mSkillTime >= this.CurAction.mkActionData.CachePoint && this.mSkillTime < this.CurAction.mkActionData.RigidityPoint)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves this instance to another actor and zeroes the effect-count snapshot. Actions keep
        /// pointing at this Skill, so they read the new actor through SrcActor.
        /// </summary>
        public void ResetActor(Actor kActor)
        {
            this.mkSrcActor = kActor;
            this.ResetSkill();
        }

        private void ResetSkill()
        {
            this.musSaveEffectCount = 0;
        }

        /// <summary>
        /// These three tests read only the skill info of action 0, through GetAction, which also
        /// refreshes that action's EndPoint.
        /// </summary>
        public bool IsNormalAttack()
        {
            return this.GetAction(0).mkActionData.mkSkillInfo.HasFlag(SkillFlag.SKILL_FLAG_NORMAL_SKILL);
        }

        public bool IsDefance()
        {
            return this.GetAction(0).mkActionData.mkSkillInfo.HasFlag(SkillFlag.SKILL_FLAG_DEFENCE_SKILL);
        }

        public bool IsInteruptNormalAttack()
        {
            return this.GetAction(0).mkActionData.mkSkillInfo.HasFlag(SkillFlag.SKILL_FLAG_INTERUPT_NORMAL_SKILL);
        }

        /// <summary>
        /// Chooses the formula branch in Damage.InitDamage.
        /// </summary>
        public enum AttackType
        {
            ATTACK_TYPE_NORMAL,
            ATTACK_TYPE_SKILL
        }

        public delegate void FuncUpdateSkill();

        /// <summary>
        /// Cast from the spell's mbtTargetType in SkillAction.CaculateCamp.
        /// </summary>
        public enum SkillTargetType
        {
            SPELL_TARGET_TYPE_ENEMY,
            SPELL_TARGET_TYPE_FRIEND,
            SPELL_TARGE_TYPE_SELF,
            SPELL_TARGET_TYPE_ALL
        }

        /// <summary>
        /// Bit flags stored per skill. Each base value is one bit, from 1 (bit 0) to 128 (bit 7).
        /// </summary>
        public enum SkillFlag:int
        {
            SKILL_FLAG_NONE = 0, //无
            SKILL_FLAG_NORMAL_SKILL = 1 << 0,
            SKILL_FLAG_PASSIVE_SKILL = 1 << 1,
            SKILL_FLAG_INHESION_SKILL = 1 << 2,
            SKILL_FLAG_PET_SKILL = 1 << 3,
            SKILL_FLAG_GUILD_SKILL = 1 << 4,
            SKILL_FLAG_PET_INHESION = 1 << 5,
            SKILL_FLAG_INITIATIVE_SKILL = 1 << 6,//非技能怪的非被动技能,
            SKILL_FLAG_DEFENCE_SKILL = 1 << 7,
            /// <summary>
            /// Combined value 129: the defence bit plus the normal bit.
            /// </summary>
            SKILL_FLAG_INTERUPT_NORMAL_SKILL = SKILL_FLAG_DEFENCE_SKILL | SKILL_FLAG_NORMAL_SKILL,//防御普攻，可以被打断的
            // The skills that deal damage: the active (initiative) ones and the normal attacks.
            SKILL_FLAG_HAS_ATTACK = SKILL_FLAG_INITIATIVE_SKILL,
            /// <summary>
            /// Alias of the normal-skill bit, value 1.
            /// </summary>
            SKILL_FLAG_MELEE = SKILL_FLAG_NORMAL_SKILL,
        }

        /// <summary>
        /// Selects the hit component added in CreateAttackInstance, which is attached only when the
        /// actor needs attack checks.
        /// </summary>
        [System.Serializable]
        public enum AttackInstanceType
        {
            AIT_FireBall,
            AIT_RayCast,
            AIT_FullSpace
        }

        /// <summary>
        /// Damage record for one hit from src on target. Clear resets every field so an instance
        /// can be reused, and EffectType accumulates EDamageEffect bits.
        /// </summary>
        public class Damage
        {
            public Actor src;

            public Actor target;

            public EBeattackState BeattackState;
            public sbyte BeatDir;

            public int DamageValue;
            public int MPDamageValue;
            public ushort EffectType;
            private const float CORRECT_FACTOR = 1f;
            private const float SKILL_FACTOR = 1f;
            public DBBulletSev.BulletInfo BulletInfo;
            public uint SkillID;

            public void Clear()
            {
                src = null;
                target = null;
                BeattackState = EBeattackState.BS_None;
                BeatDir = 0;
                DamageValue = 0;
                MPDamageValue = 0;
                EffectType = 0;
                BulletInfo = null;
                SkillID = 0;
            }

            /// <summary>
            /// Rolls the hit chance with IsHit. A miss ORs in DE_DODGE and returns false, leaving
            /// DamageValue untouched.
            /// </summary>
            public bool CalcHitState()
            {
                if (!this.IsHit(this.target))
                {
                    this.EffectType |= (ushort)EDamageEffect.DE_DODGE;
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Computes DamageValue in a fixed order: base damage from InitDamage, critical roll
            /// (x1.5, truncated), block roll (x0.5), flat aura bonus minus flat reduction, then
            /// percentage bonus times percentage reduction factor. Example: base 200 becomes 300 on
            /// a critical and 150 on a block. Flat +20 and -10 give 160, and a 10% bonus with a 30%
            /// reduction gives 160 x 1.1 x 0.7 = 123.2, stored as 123. In a networked game that is
            /// not the local instance, the method returns at once and leaves DamageValue as it was.
            /// </summary>
            public void CalcDamange(AttackType attack_type)
            {
                if (Game.GetInstance().IsNetMode() && !Game.GetInstance().IsLocalInstance())
                {
                    return;
                }

                this.InitDamage(attack_type);
                if (this.IsCritic(this.target))
                {
                    this.DamageValue = (int)(this.DamageValue * 1.5f);
                    this.EffectType |= (ushort)EDamageEffect.DE_CRITIC;
                }
                if (this.IsBlock(this.target))
                {
                    this.DamageValue = (int)(this.DamageValue * 0.5f);
                    this.EffectType |= (ushort)EDamageEffect.DE_BLOCK;
                }
                this.DamageValue = (int)((((float)this.DamageValue + this.src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_DAMAGE_STRONG, zenvodor.app.unit.AuraModType.TOTAL_VALUE)) - this.target.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_DAMAGE_DERATE, zenvodor.app.unit.AuraModType.TOTAL_VALUE)));
                // The reduction factor is 1 minus percent/100 but never below 0.05, so a reduction
                // of 100% or more still lets 5% through.
                float num = Mathf.Max(1f - (this.target.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_DAMAGE_DERATE, zenvodor.app.unit.AuraModType.TOTAL_PCT) * 0.01f), 0.05f);
                this.DamageValue = (int)(((float)this.DamageValue * (1f + (this.src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_DAMAGE_STRONG, zenvodor.app.unit.AuraModType.TOTAL_PCT) * 0.01f))) * num);
                // A result that truncates to zero, such as 0.7, is shown as 1 instead.
                if (this.DamageValue == 0)
                {
                    this.DamageValue = 1;
                }
            }

			/// <summary>
			/// Computes base damage before the rolls. Defence becomes a fraction def / (attacker
			/// level x 200 + def): level 10 against 1000 physical defence gives 1000 / 3000 =
			/// 0.333, so 300 physical attack becomes 200. Mages use magic attack and defence,
			/// others physical. Both attack types then apply the level difference and a random
			/// percentage roll between 90 and 110.
			/// </summary>
			private void InitDamage(AttackType attack_type)
            {
				this.DamageValue = 0;
                float defence_plus = 0f;
				Actor.EVocationType vocation_type = this.src.VocationID;
				if (attack_type == AttackType.ATTACK_TYPE_NORMAL)
				{
                    if (vocation_type == Actor.EVocationType.EVT_MAGE)
                    {
                        defence_plus = (int)this.target.ActorAttribute.magic_defence / (float)((int)this.src.ActorAttribute.level * 200 + (int)this.target.ActorAttribute.magic_defence) * CORRECT_FACTOR;
                        this.DamageValue = (int)(Math.Max((int)this.src.ActorAttribute.magic_attack * (1f - defence_plus), 0f));
                    }
                    else
                    {
                        defence_plus = ((int)this.target.ActorAttribute.physics_defence) / (float)((int)this.src.ActorAttribute.level * 200 + ((int)this.target.ActorAttribute.physics_defence)) * CORRECT_FACTOR;
                        this.DamageValue = (int)(Math.Max((int)this.src.ActorAttribute.physics_attack * (1f - defence_plus), 0f));
                    }
				}
				else if (attack_type == AttackType.ATTACK_TYPE_SKILL)
				{
                    // Skill defence is stunt defence plus a third of each other defence: stunt
                    // 300, physical 600 and magic 300 give 300 + 200 + 100 = 600.
                    int defense = (int)((int)this.target.ActorAttribute.stunt_defence + (int)this.target.ActorAttribute.physics_defence / 3f + (int)this.target.ActorAttribute.magic_defence / 3f);
                    if (vocation_type == Actor.EVocationType.EVT_MAGE)
                    {
                        defence_plus = defense / (float)((int)this.src.ActorAttribute.level * 200 + defense) * CORRECT_FACTOR;
                        // Stunt attack is added to the class attack. The stunt-attack aura percent
                        // then multiplies the whole defended value: 100 keeps it at full value,
                        // and 0 leaves only the flat aura value that follows.
                        this.DamageValue = (int)(Math.Max(((int)this.src.ActorAttribute.stunt_attack + (int)this.src.ActorAttribute.magic_attack) * ((1f - defence_plus) * (this.src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_SKILL_STUNT_ATTACK, zenvodor.app.unit.AuraModType.TOTAL_PCT)) * 0.01f) + this.src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_SKILL_STUNT_ATTACK, zenvodor.app.unit.AuraModType.TOTAL_VALUE), 0f));
                    }
                    else
                    {
                        defence_plus = defense / (float)((int)this.src.ActorAttribute.level * 200 + defense) * CORRECT_FACTOR;
                        this.DamageValue = (int)(Math.Max(((int)this.src.ActorAttribute.stunt_attack + (int)this.src.ActorAttribute.physics_attack) * ((1f - defence_plus) * (this.src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_SKILL_STUNT_ATTACK, zenvodor.app.unit.AuraModType.TOTAL_PCT)) * 0.01f) + this.src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_SKILL_STUNT_ATTACK, zenvodor.app.unit.AuraModType.TOTAL_VALUE), 0f));
                    }
				}

                // The level difference is capped at ±4, and each level changes damage by 6%.
                // Attacker level 12 against 10 gives +2, so 200 becomes 224; a gap of 9 still
                // counts as 4 (x1.24).
                int diff_level = (int)(Mathf.Clamp((int)this.src.ActorAttribute.level - (int)this.target.ActorAttribute.level, -4, 4));
                this.DamageValue = (int)(this.DamageValue * (1f + diff_level * 0.06f));

				// A roll of 100 leaves the value unchanged; each step away from 100 scales it by
				// one percent.
				int random = Maths.Random_.Range(90, 110);
				this.DamageValue = (int)(this.DamageValue * (random * 0.01f));

			}

            /// <summary>
            /// Starts from a 90% hit chance, moves it by 0.01% per point of hit over dodge, and
            /// clamps it to 60%-100%. Hit 1500 against dodge 500 gives 0.9 + 0.1 = 1.0, a certain
            /// hit. A dodge lead of 3000 or more bottoms out at 60%.
            /// </summary>
            public bool IsHit(Actor kTarget)
            {
                float fHitRate = 0.9f + (((int)this.src.ActorAttribute.hit - (int)kTarget.ActorAttribute.dodge) * 0.0001f);
                fHitRate = Mathf.Clamp(fHitRate, 0.6f, 1f);
                return Maths.Util.IsHitHelp(fHitRate);
            }

            /// <summary>
            /// Critical chance is 0.01% per point of critical over tenacity, between 0 and 90%.
            /// Critical 3000 against tenacity 1000 gives 20%; tenacity at or above critical gives
            /// 0.
            /// </summary>
            private bool IsCritic(Actor target)
            {
                float f_critic_rate = ((((int)this.src.ActorAttribute.critical - (int)target.ActorAttribute.tenacity)) * 0.0001f);
                f_critic_rate = Mathf.Clamp(f_critic_rate, 0f, 0.9f);
                return Maths.Util.IsHitHelp(f_critic_rate);
            }

            /// <summary>
            /// Block chance uses the same scale with brokenarmour minus the target's block, also
            /// kept between 0 and 90%.
            /// </summary>
            private bool IsBlock(Actor target)
            {
 				float f_block_rate = ((((int)this.src.ActorAttribute.brokenarmour - (int)target.ActorAttribute.block)) * 0.0001f);
                f_block_rate = Mathf.Clamp(f_block_rate, 0f, 0.9f);
                return Maths.Util.IsHitHelp(f_block_rate);
            }

            [System.Serializable]
            public enum EBeattackState
            {
                BS_None,
                BS_BeatBack,
                BS_Floatage,
                BS_Retrovert,
                BS_DefendBack
            }

            /// <summary>
            /// Bit values combined with |= in EffectType, so one hit can be both critical and
            /// blocked (6).
            /// </summary>
            public enum EDamageEffect
            {
                DE_DODGE = 1,
                DE_CRITIC = 2,
                DE_BLOCK = 4
            }
        }

        /// <summary>
        /// Represents one bullet definition within an action. Begin waits on the skill chain until
        /// SkillTime reaches the bullet's CastPoint, then Do spawns a bullet GameObject. When that
        /// object is destroyed, each sub-bullet spawns from where it ended. Interruptible bullets
        /// are tracked so Stop can destroy them.
        /// </summary>
        public class AttackInstance
        {
            public DBBulletSev.BulletInfo mkInstanceInfo;

            public Skill mkSkillParent;

            public SkillAction mkActionParent;

            /// <summary>
            /// Live bullets that can be interrupted. Filled only when IsInterruptEnable is set, and
            /// emptied by OnEffectDestroy and Stop.
            /// </summary>
            public List<EffectBaseComponent> mkAllInstanceObject;

            /// <summary>
            /// Share data passed in by the action at Begin. One object is shared by all bullets of
            /// that action start and is handed on to sub-bullets.
            /// </summary>
            protected AttackInstanceShareData mkAttackInstanceShareData;

            public List<AttackInstance> mkAllSubBullet;
            /// <summary>
            /// Position of this bullet among its action's bullets and sub-bullets, numbered in load
            /// order; it forms the low part of the effect ID.
            /// </summary>
            private ushort musIndex;

            public AttackInstance(DBBulletSev.BulletInfo kInstanceInfo, ushort usIndex)
            {
                this.mkInstanceInfo = kInstanceInfo;
                this.musIndex = usIndex;
            }

            /// <summary>
            /// The check runs immediately, so a bullet whose CastPoint is already reached spawns in
            /// the same frame the action begins.
            /// </summary>
            public virtual void Begin(AttackInstanceShareData kShareData)
            {
                this.mkAttackInstanceShareData = kShareData;

                this.mkSkillParent.AddAndRunUpdateFunc(this.Update);
            }

            /// <summary>
            /// Spawns once from the actor's bound center, using the actor's rotation and the
            /// skill's attack direction, then removes itself so it fires only once per action
            /// start.
            /// </summary>
            protected virtual void Update()
            {
                if (this.mkSkillParent.SkillTime >= this.mkInstanceInfo.CastPoint)
                {
                    var kActor = this.mkSkillParent.SrcActor;
                    this.Do(this.mkAttackInstanceShareData, kActor.MoveImplement.GetBoundCenter(), kActor.transform.rotation, this.mkSkillParent.AttackDir);
                    this.mkSkillParent.RemoveUpdateFunc(this.Update);
                }
            }

            /// <summary>
            /// Nothing happens if the bullet could not be created. With an attack effect configured
            /// and effects shown, the effect emitter builds the visual and passes it to
            /// InitEffectObject. Otherwise a new empty GameObject is attached instead, so the
            /// grounding and speed-up setup in InitEffectObject still runs.
            /// </summary>
            protected virtual void Do(AttackInstanceShareData kShareData, Vector3 kPos, Quaternion kRotation, sbyte sDir)
            {
                var kNewInstance = this.CreateAttackInstance(kShareData, kPos, kRotation, sDir);
                if (kNewInstance == null)
                {
                    return;
                }

                if (this.mkInstanceInfo.AttackEffect != string.Empty && this.mkSkillParent.SrcActor.AttackCtrl.mbShowEffects)
                {
                    EffectManager.GetInstance().GetEffectEmitter(this.mkInstanceInfo.AttackEffect).CreateInstance((x) => this.InitEffectObject(x, kNewInstance));
                }
                else
                {
                    this.InitEffectObject(new GameObject(), kNewInstance);
                }
            }

            /// <summary>
            /// Builds the bullet GameObject and its components, or returns null when share data,
            /// source actor, bullet info or hit collider is missing. The spawn point is offset by
            /// StartDis along x, mirrored by sDir, so with StartDis 1.5 a left-facing actor (-1)
            /// spawns it 1.5 units to the left. The bullet is registered with the actor's
            /// SkillEffectCtrl under the ID from MakeEffectID.
            /// </summary>
            private GameObject CreateAttackInstance(AttackInstanceShareData kShareData, Vector3 kPos, Quaternion kRotation, sbyte sDir)
            {
                if (kShareData == null)
                {
                    Debug.LogError("ShareData is null at skill=" + this.mkSkillParent.SkillID);
                    return null;
                }

                var kActor = this.mkSkillParent.SrcActor;
                if (kActor == null)
                {
                    return null;
                }

                if (this.mkInstanceInfo == null)
                {
                    Debug.LogError("InstanceInfo is null at skill=" + this.mkSkillParent.SkillID);
                    return null;
                }

                var kCollider = kActor.BeattackTrigger;
                if (kCollider == null)
                {
                    Debug.LogError("Collider is null at Actor=" + kActor.name);
                    return null;
                }

                kPos.x += sDir * this.mkInstanceInfo.StartDis;
                kPos.y += this.mkInstanceInfo.StartDisY;
                kPos.z += this.mkInstanceInfo.StartDisZ;

                var iEffectID = this.MakeEffectID();
                var kNewInstance = new GameObject("Bullet");
                kNewInstance.transform.position = kPos;
                kNewInstance.transform.rotation = kRotation;

                // Mirroring the x scale by sDir makes the bullet and its children face the attack
                // direction.
                kNewInstance.transform.localScale = new Vector3(sDir * kNewInstance.transform.localScale.x, kNewInstance.transform.localScale.y, kNewInstance.transform.localScale.z);

                var kNewEffect = kNewInstance.AddComponent<EffectBaseComponent>();
                // This destroy callback spawns sub-bullets and removes the bullet from
                // mkAllInstanceObject.
                kNewEffect.AddDestroyCallback(ParamBindFunction.Bind(this.OnEffectDestroy, kNewEffect));

                kActor.SkillEffectCtrl.AddSkillEffect(iEffectID, kNewEffect);

                if (this.mkInstanceInfo.IsInterruptEnable)
                {
                    if (this.mkAllInstanceObject == null)
                    {
                        this.mkAllInstanceObject = new List<EffectBaseComponent>();
                    }
                    // Only interruptible bullets are tracked, so Stop destroys just these.
                    this.mkAllInstanceObject.Add(kNewEffect);
                }

                if (this.mkInstanceInfo.BulletDestroyEffect != null)
                {
                    kNewEffect.AddDestroyCallback(ParamBindFunction.Bind(this.OnPlayDestroyEffect, kNewEffect));
                }

                //init move component
                switch (this.mkInstanceInfo.MoveType)
                {
                    // The fly direction comes from the data with x mirrored by sDir. The fly
                    // component is registered with FlyTime and with pause support.
                    case InstanceMoveType.IMT_Direction:
                        {
                            var kFlyComponent = kNewInstance.AddComponent<DirectionFlyComponent>();
                            var kNewDir = new Vector3(this.mkInstanceInfo.FlyDirX, this.mkInstanceInfo.FlyDirY, this.mkInstanceInfo.FlyDirZ);
                            kNewDir.x *= sDir;
                            kNewInstance.transform.forward = kNewDir;
                            kFlyComponent.Init(this.mkInstanceInfo.FlySpeed, kNewDir, this.mkInstanceInfo.Gravitation);
                            kNewEffect.AddMonoEnableOption(kFlyComponent, false, this.mkInstanceInfo.FlyTime);
                            kNewEffect.AddMonoPauseOption(kFlyComponent);
                            break;
                        }
                    // Parented to the actor's hit collider, so the bullet follows the actor.
                    case InstanceMoveType.IMT_BindSelf:
                        {
                            kNewInstance.transform.forward = kCollider.transform.forward;
                            kNewInstance.transform.parent = kCollider.transform;
                            break;
                        }
                }

                AttackInstanceComponent kAttackComponent = null;

                // Hit detection is attached only for actors that need attack checks; other actors
                // get a bullet with visuals and sound but no attack component. The component is
                // created disabled and handed to the effect together with ActiveDelayTime.
                if (this.mkSkillParent.SrcActor.AttackCtrl.mIsNeedAttackCheck)
                {
                    switch (this.mkInstanceInfo.BulletType)
                    {
                        case AttackInstanceType.AIT_FireBall:
                            kAttackComponent = kNewInstance.AddComponent<FireBallComponent>();
                            break;
                        case AttackInstanceType.AIT_RayCast:
                            kAttackComponent = kNewInstance.AddComponent<RayCastComponent>();
                            break;
                        case AttackInstanceType.AIT_FullSpace:
                            kAttackComponent = kNewInstance.AddComponent<FullSpaceCastComponent>();
                            break;
                    }

                    if (kAttackComponent != null)
                    {
                        kAttackComponent.Init(this, this.mkSkillParent.SrcActor, kNewEffect);
                        kAttackComponent.enabled = false;
                        kNewEffect.AddMonoEnableOption(kAttackComponent, true, this.mkInstanceInfo.ActiveDelayTime);
                        kNewEffect.AddMonoPauseOption(kAttackComponent);

                        kNewEffect.mkAttackInstanceComponent = kAttackComponent;
                    }

                }

                if (this.mkInstanceInfo.AttackSound != string.Empty)
                {
                    var kAudioBindComponent = kNewInstance.AddComponent<BindSoundComponent>();
                    kAudioBindComponent.enabled = false;
                    kAudioBindComponent.Init(new EffectManager.AudioData(kNewInstance, this.mkInstanceInfo.AttackSound, this.mkInstanceInfo.IsAttackSoundLoop));
                    kNewEffect.AddMonoEnableOption(kAudioBindComponent, true, this.mkInstanceInfo.ActiveDelayTime);
                }
                // The direction is stored in the shared data so OnEffectDestroy can read it when
                // spawning sub-bullets. Because the object is shared, the latest bullet created is
                // the one that writes it.
                kShareData.mbDir = sDir;
                kNewEffect.Init(iEffectID, this.mkInstanceInfo.LifeTime, kActor.SkillEffectCtrl, kShareData);
                return kNewInstance;
            }

            /// <summary>
            /// Reparents the visual under the bullet. Unity keeps world transforms when the parent
            /// changes, so the visual's local position, scale and rotation are saved and reapplied
            /// to make them relative to the bullet. Null inputs are ignored.
            /// </summary>
            private void InitEffectObject(GameObject kGameObject, GameObject kNewObject)
            {
                if (kGameObject == null || kNewObject == null)
                {
                    return;
                }

                var kLocalPosition = kGameObject.transform.localPosition;
                var kLocalScale = kGameObject.transform.localScale;
                var kLocalRotation = kGameObject.transform.localRotation;

                kGameObject.transform.parent = kNewObject.transform;
                kGameObject.transform.localPosition = kLocalPosition;
                kGameObject.transform.localScale = kLocalScale;
                kGameObject.transform.localRotation = kLocalRotation;

                // Ground detection is added only for directional bullets that have a fly
                // component. On landing, GroundedParam stops flight and fires the visual's
                // behaviour switch.
                if (this.mkInstanceInfo.IsGroundedCheck && this.mkInstanceInfo.MoveType == InstanceMoveType.IMT_Direction)
                {
                    var kFlyComponent = kNewObject.GetComponent<DirectionFlyComponent>();
                    if (kFlyComponent != null)
                    {
                        var kGroundCheckComponent = kNewObject.AddComponent<GroundCheckComponent>();
                        kGroundCheckComponent.Init(this.mkInstanceInfo.DisToGround);

                        var kGroundedParam = new GroundedParam();
                        kGroundedParam.mkDirFlyComponent = kFlyComponent;
                        kGroundedParam.mkGroundCheckComponent = kGroundCheckComponent;
                        kGroundedParam.mkBehaviourSwitch = kGameObject.GetComponent<BehaviourSwitchComponent>();

                        kGroundCheckComponent.AddGroundedCallBack(ParamBindFunction.Bind(this.OnAttackInstanceGrounded, kGroundedParam));
                    }
                }

                // A speed-up component on the visual is aimed along the bullet's forward direction
                // at the bullet's fly speed.
                var kEvenSpeedUpCom = kGameObject.GetComponent<EvenSpeedUpComponent>();
                if (kEvenSpeedUpCom != null)
                {
                    kEvenSpeedUpCom.Speed = this.mkInstanceInfo.FlySpeed;
                    kEvenSpeedUpCom.mkTarget = kNewObject.transform;
                    kEvenSpeedUpCom.mkMoveDir = kNewObject.transform.forward;
                }
            }

            /// <summary>
            /// Packs HoleIndex into bits 24 and up, the effect-count snapshot into bits 8-23, and
            /// the bullet index into the low bits. HoleIndex 2, count 5 and index 3 give 33555715
            /// (0x02000503). The index stays separate from the count only while it is below 256.
            /// </summary>
            private uint MakeEffectID()
            {
                return (uint)this.mkSkillParent.SrcActor.HoleIndex << 24 | (uint)this.mkSkillParent.musSaveEffectCount << 8 | this.musIndex;
            }

            private void OnAttackInstanceGrounded(object kParam)
            {
                (kParam as GroundedParam).DoGrounded();
            }

            /// <summary>
            /// Plays the configured destroy animation at the bullet's last world position, which is
            /// written into the cloned init data's offsets.
            /// </summary>
            private void OnPlayDestroyEffect(object kParam)
            {

                var kClonedInitData = this.mkInstanceInfo.BulletDestroyEffect.Clone();
                var kPosition = (kParam as EffectBaseComponent).transform.position;
                kClonedInitData.OffsetX = kPosition.x;
                kClonedInitData.OffsetY = kPosition.y;
                kClonedInitData.OffsetZ = kPosition.z;
                EffectManager.GetInstance().AddAnimationEffect(new AnimationEffect(kClonedInitData));
            }

            /// <summary>
            /// Sub-bullets start from the destroyed bullet's position, rotation and stored
            /// direction, using its share data.
            /// </summary>
            private void OnEffectDestroy(object kObj)
            {
                var kComponent = kObj as EffectBaseComponent;

                if (this.mkAllSubBullet != null)
                {
                    foreach (var kSubBullet in this.mkAllSubBullet)
                    {
                        kSubBullet.Do(kComponent.mkShareData, kComponent.transform.position,
                                            kComponent.transform.rotation, kComponent.mkShareData.mbDir);
                    }
                }

                if (this.mkAllInstanceObject != null && this.mkInstanceInfo.IsInterruptEnable)
                {
                    this.mkAllInstanceObject.Remove(kComponent);
                }
            }

            /// <summary>
            /// Destroy callbacks are cleared before destroying, so these cancelled bullets neither
            /// spawn sub-bullets nor remove themselves from the list being iterated. The list is
            /// emptied afterwards.
            /// </summary>
            private void OnDestroyAllInstanceObject()
            {
                if (this.mkAllInstanceObject != null)
                {
                    foreach (var kEffect in this.mkAllInstanceObject)
                    {
                        kEffect.ClearDestroyCallback();
                        GameObject.Destroy(kEffect.gameObject);
                    }
                    this.mkAllInstanceObject.Clear();
                }
            }

            /// <summary>
            /// Called from SkillAction.Stop. Besides destroying the tracked bullets, it removes the
            /// effect ID through SendRemoveEffect for a non-interruptible bullet that has an effect
            /// or sound and has not reached its CastPoint yet.
            /// </summary>
            public void Stop()
            {
                this.OnDestroyAllInstanceObject();
                //技能中断时，没有配置中断的特效要停止同步
                if (!this.mkInstanceInfo.IsInterruptEnable && this.mkInstanceInfo.CastPoint >= this.mkSkillParent.SkillTime)
                {
                    if (this.mkInstanceInfo.AttackEffect != string.Empty || this.mkInstanceInfo.AttackSound != string.Empty)
                    {
                        this.mkSkillParent.SrcActor.SkillEffectCtrl.SendRemoveEffect(this.MakeEffectID());
                    }
                }
            }

            /// <summary>
            /// Opens a damage pass: the actor's damage buffer is cleared and, on the local
            /// instance, the spell's self auras are applied. EndMakeDamage closes the pass.
            /// </summary>
            public void BeginMakeDamage()
            {
                this.mkSkillParent.SrcActor.AttackCtrl.ClearDamageBuffer();

                var kSpell = this.mkActionParent.mkActionData.mkSkillInfo.mkSpellInfo;

                if (Game.GetInstance().IsLocalInstance())
                {
                    foreach (Aura.AuraInfo kAura in kSpell.mkSelfAuras)
                    {
                        this.mkSkillParent.SrcActor.AuraCtrl.AddAura(this.mkSkillParent.SrcActor.UID, kAura);
                    }
                }

            }

            /// <summary>
            /// Applies the buffered damage list. Every entry, dodges included, goes to the target's
            /// BeattackedCtrl with its list index; only non-dodged entries show the hit effect. If
            /// at least one hit landed, the attacker can be frozen for PauseLength and a self-bound
            /// bullet paused for the same time. Beattack info is then sent and the buffer cleared
            /// for the next pass.
            /// </summary>
            public void EndMakeDamage(GameObject kFireBall, bool bFirstHit)
            {
                var bSendHit = false;
                var kDamageList = this.mkSkillParent.SrcActor.AttackCtrl.GetDamageList();
                for (int i = 0; i < kDamageList.Count; i++)
                {
                    var kDamage = kDamageList[i];

                    if ((kDamage.EffectType & (ushort)Skill.Damage.EDamageEffect.DE_DODGE) == 0)
                    {
                        bSendHit = true;
                        if (this.mkInstanceInfo.BeattackEffectData != null)
                        {
                            kDamage.target.ShowDamageEffectModel(this.mkInstanceInfo, kFireBall.transform.position);
                        }
                    }
                    kDamage.target.BeattackedCtrl.Beattack(kDamage, i);
                }

				if (bSendHit)
                {
                    if (this.mkInstanceInfo.PauseLength != 0 && this.mkInstanceInfo.IsPauseAttacker)
                    {
                        this.mkSkillParent.SrcActor.Freeze(this.mkInstanceInfo.PauseLength, BeattackedCtrl.FreezeFlag);
                    }

                    if (this.mkInstanceInfo.MoveType == InstanceMoveType.IMT_BindSelf)
                    {
                        var kEffect = kFireBall.GetComponent<EffectBaseComponent>();
                        if (kEffect != null)
                        {
                            kEffect.Pause(this.mkInstanceInfo.PauseLength);
                        }
                    }
                }

                if (Game.GetInstance().IsLocalInstance())
                {
                    this.mkSkillParent.SrcActor.AuraCtrl.CleanAllTempEffect();
                }

                this.mkSkillParent.SrcActor.AttackCtrl.SendBeattackInfos(this, kFireBall.transform.position, bFirstHit);
                this.mkSkillParent.SrcActor.AttackCtrl.ClearDamageBuffer();
            }

            /// <summary>
            /// Applies each of the spell's target auras to kTarget, recorded as coming from the
            /// source actor's UID.
            /// </summary>
            public void AttachAuraToTarget(Actor kTarget)
            {
                var kSpell = this.mkActionParent.mkActionData.mkSkillInfo.mkSpellInfo;
                foreach (Aura.AuraInfo kAura in kSpell.mkTargetAuras)
                {
                    kTarget.AuraCtrl.AddAura(this.mkSkillParent.SrcActor.UID, kAura);
                }
            }

            /// <summary>
            /// Creates a copy bound to another action and its skill, with an empty live-bullet list
            /// so copies never share spawned bullets. Sub-bullets are cloned recursively against
            /// the same action.
            /// </summary>
            public AttackInstance Clone(SkillAction kSkillAction)
            {
                var kInstance = this.MemberwiseClone() as AttackInstance;
                kInstance.mkActionParent = kSkillAction;
                kInstance.mkSkillParent = kSkillAction.mkSkillParent;
                kInstance.mkAllInstanceObject = new List<EffectBaseComponent>();
                if (this.mkAllSubBullet != null)
                {
                    kInstance.mkAllSubBullet = new List<AttackInstance>();
                    foreach (var kSubBullet in this.mkAllSubBullet)
                    {
                        kInstance.AddSubBullet(kSubBullet.Clone(kSkillAction));
                    }
                }

                return kInstance;
            }

            /// <summary>
            /// Creates the list on first use; sub-bullets are spawned in the order they were added.
            /// </summary>
            public void AddSubBullet(AttackInstance kAttackInstance)
            {
                if (this.mkAllSubBullet == null)
                {
                    this.mkAllSubBullet = new List<AttackInstance>();
                }
                this.mkAllSubBullet.Add(kAttackInstance);
            }

            /// <summary>
            /// IMT_None adds no move component, so the bullet stays where it spawned.
            /// </summary>
            [System.Serializable]
            public enum InstanceMoveType
            {
                IMT_None,
                IMT_Direction,
                IMT_BindSelf
            }

            /// <summary>
            /// Data bound into the ground-check callback for one bullet.
            /// </summary>
            public class GroundedParam
            {
                public DirectionFlyComponent mkDirFlyComponent;
                public GroundCheckComponent mkGroundCheckComponent;
                public BehaviourSwitchComponent mkBehaviourSwitch;

                /// <summary>
                /// Stops flight and further ground checks, then runs the visual's behaviour switch
                /// if there is one.
                /// </summary>
                public void DoGrounded()
                {
                    this.mkDirFlyComponent.enabled = false;
                    this.mkGroundCheckComponent.enabled = false;

                    if (this.mkBehaviourSwitch != null)
                    {
                        this.mkBehaviourSwitch.Do();
                    }
                }
            }
        }

        /// <summary>
        /// Drives one animation effect by skill time. The effect object is created in Clone on the
        /// owner's game object, so only cloned instances can Begin.
        /// </summary>
        public class AnimationEffectInstance
        {
            public DBSkill.AnimationEffectData mkData;
            private AnimationEffect mkAnimationEffect;
            private Skill mkSkillParent;

            public AnimationEffectInstance(DBSkill.AnimationEffectData kData)
            {
                this.mkData = kData;
            }

            public void Begin()
            {
                this.mkSkillParent.AddAndRunUpdateFunc(this.Update);
            }

            /// <summary>
            /// Passes the current SkillTime to the effect every frame. The frame that reaches
            /// StartTime still updates it, and then the handler removes itself.
            /// </summary>
            public void Update()
            {
                this.mkAnimationEffect.Update(this.mkSkillParent.SkillTime);
                if (this.mkSkillParent.SkillTime >= this.mkData.StartTime)
                {
                    this.mkSkillParent.RemoveUpdateFunc(this.Update);
                }
            }

            public AnimationEffectInstance Clone(Skill kSkillParent)
            {
                var kNewInstance = this.MemberwiseClone() as AnimationEffectInstance;
                kNewInstance.mkSkillParent = kSkillParent;
                kNewInstance.mkAnimationEffect = new AnimationEffect(this.mkData, kSkillParent.SrcActor.gameObject);
                return kNewInstance;
            }
        }

        /// <summary>
        /// One stage-driven action of a skill. Begin starts bullets and effects and enters the cast
        /// stage. Each stage handler waits on the skill chain until SkillTime reaches its point,
        /// removes itself and starts the next stage: CastPoint, then CastingPoint when casting time
        /// is positive, then RigidityPoint, then EndPoint, where Skill.End is called. Optional
        /// movement during cast and casting is started and cancelled along the way.
        /// </summary>
        public class SkillAction
        {
            public Skill mkSkillParent;
            public DBSkill.SkillActionData mkActionData;
            public List<AttackInstance> mkAttackList;

            public List<AnimationEffectInstance> mkEffectList;

            public SkillAction(DBSkill.SkillActionData kActionData)
            {
                this.LoadFromData(kActionData);
                this.mkSkillParent = null;
            }

            /// <summary>
            /// Bullets and their sub-bullets share one counter in load order: bullets A (with
            /// sub-bullets X and Y) and B get indices 0, 1, 2 and 3. Sub-bullet infos are looked up
            /// by ID, and their own sub-bullet lists are not expanded.
            /// </summary>
            public void LoadFromData(DBSkill.SkillActionData kActionData)
            {
                this.mkActionData = kActionData;
                this.mkAttackList = new List<AttackInstance>();

                AttackInstance kInstance, kSub;
                DBBulletSev.BulletInfo kBulletInfo;
                ushort usIndex = 0;
                foreach (var kBullet in this.mkActionData.mkSkillInfo.mkSpellInfo.mkBulletInfos)
                {
                    kInstance = new AttackInstance(kBullet, usIndex);
                    this.mkAttackList.Add(kInstance);
                    usIndex++;
                    if (kBullet.SubBulletList != null)
                    {
                        foreach (uint uiID in kBullet.SubBulletList)
                        {
                            kBulletInfo = DBBulletSev.GetInstance().GetBulletInfo(uiID);
                            kSub = new AttackInstance(kBulletInfo, usIndex);
                            kInstance.AddSubBullet(kSub);
                            usIndex++;
                        }
                    }


                }

                this.mkEffectList = new List<AnimationEffectInstance>(this.mkActionData.mkEffectDataList.Count);
                foreach (var kData in this.mkActionData.mkEffectDataList)
                {
                    var kInstance2 = new AnimationEffectInstance(kData);
                    this.mkEffectList.Add(kInstance2);
                }
            }

            /// <summary>
            /// Returns 0 until the actor's resources are loaded. Otherwise it picks one of two
            /// constants by whether the hit trigger's layer is at or below VERTIFY_LIMIT. Friend
            /// and self targeting swap the choice made for enemies, and all-target skills use a
            /// third constant. Unknown target types give 0.
            /// </summary>
            protected int CaculateCamp()
            {
                if (!this.mkSkillParent.SrcActor.IsResLoaded)
                {
                    return 0;
                }

                var iCampGroup = 0;
                switch ((SkillTargetType)this.mkActionData.mkSkillInfo.mkSpellInfo.mbtTargetType)
                {
                    case SkillTargetType.SPELL_TARGET_TYPE_ENEMY:
                        if (this.mkSkillParent.SrcActor.BeattackTrigger.gameObject.layer <= (int)Game.BaseLayer.VERTIFY_LIMIT)
                        {
                            iCampGroup = -1073741824;
                        }
                        else
                        {
                            iCampGroup = 805306368;
                        }
                        break;
                    case SkillTargetType.SPELL_TARGET_TYPE_FRIEND:
                    case SkillTargetType.SPELL_TARGE_TYPE_SELF:
                        if (this.mkSkillParent.SrcActor.BeattackTrigger.gameObject.layer <= (int)Game.BaseLayer.VERTIFY_LIMIT)
                        {
                            iCampGroup = 805306368;
                        }
                        else
                        {
                            iCampGroup = -1073741824;
                        }
                        break;
                    case SkillTargetType.SPELL_TARGET_TYPE_ALL:
                        iCampGroup = -268435456;
                        break;
                }

                return iCampGroup;
            }

            /// <summary>
            /// A negative EndPoint means it is unset. It is filled from the animation length once
            /// the source actor is loaded and stays negative otherwise.
            /// </summary>
            public void UpdateSkillData()
            {
                if (this.mkActionData.EndPoint < 0)
                {
                    if (this.mkSkillParent != null && this.mkSkillParent.SrcActor != null && this.mkSkillParent.SrcActor.IsResLoaded)
                    {
                        this.mkActionData.UpdateEndPoint(this.mkSkillParent.SrcActor.GetAnimationLength(this.mkActionData.SkillAnimation));
                    }
                }
            }

            /// <summary>
            /// A CD type ID of 0 means no cooldown: IsInCD returns false and GetCDInstance returns
            /// null.
            /// </summary>
            public bool IsInCD()
            {
                var uiTypeID = this.mkActionData.mkSkillInfo.muiCDTypeID;
                return uiTypeID != 0 ? this.mkSkillParent.SrcActor.CDCtrl.IsInCD(uiTypeID) : false;
            }

            public CooldownCtrl.CDInstance GetCDInstance()
            {
                var uiTypeID = this.mkActionData.mkSkillInfo.muiCDTypeID;
                return uiTypeID != 0 ? this.mkSkillParent.SrcActor.CDCtrl.GetCDInstance(uiTypeID) : null;
            }

            /// <summary>
            /// Order matters. The effect-count snapshot is taken before the bullets begin, because
            /// a bullet whose CastPoint is already reached spawns inside kAttack.Begin and builds
            /// its effect ID from that snapshot. Base speed is set first so later animation speeds
            /// use it. All bullets of this start share one new AttackInstanceShareData.
            /// </summary>
            public virtual void Begin()
            {
                this.mkSkillParent.SkillBaseSpeed = this.mkActionData.BaseSpeed;

                if (this.mkActionData.SkillAnimation != string.Empty)
                {
                    this.mkSkillParent.SrcActor.Play(this.mkActionData.SkillAnimation);
                }

                this.mkSkillParent.SrcActor.MoveCtrl._changeMoveAttackDir(Vector3.zero);

                this.mkSkillParent.musSaveEffectCount = this.mkSkillParent.SrcActor.SkillEffectCtrl.EffectCount;

                this.mkSkillParent.SrcActor.SetChangeStateFlag(this.mkActionData.ChangeStateFlags);

                if (this.mkSkillParent.SrcActor.AttackCtrl.mIsNeedAttackCheck)
                {
                    this.mkSkillParent.CampGroup = this.CaculateCamp();
                }

                this.mkSkillParent.SrcActor.ActorAttribute.battle_state = zenvodor.app.unit.FlagOperate.RemoveFlag(this.mkSkillParent.SrcActor.ActorAttribute.battle_state, 0x200);

				var IsLocalInstance = Game.GetInstance().IsLocalInstance();

                if (IsLocalInstance)
                {
                    this.mkSkillParent.SrcActor.AddSkillAura(this.mkActionData.mkSkillInfo, true, Aura.AuraTriggerType.AURA_TRIGGER_TYPE_AFTER_SKILL_USED);
                }

                var kShareData = new AttackInstanceShareData();

                foreach (var kAttack in this.mkAttackList)
                {
                    kAttack.Begin(kShareData);
                }

                foreach (var kEffect in this.mkEffectList)
                {
                    kEffect.Begin();
                }

                this.BeginCast();
            }

            /// <summary>
            /// Applies the after-attack auras of every inhesion skill from SkillManager, but only
            /// on the local instance and only for a LocalPlayer source.
            /// </summary>
            public void FirstHit()
            {
                var IsLocalInstance = Game.GetInstance().IsLocalInstance();
                if (IsLocalInstance && this.mkSkillParent.SrcActor as LocalPlayer != null)
                {
                    //inhesion
                    foreach (var kInhesionSkill in SkillManager.GetInstance().GetInhesionSkills())
                    {
                        this.mkSkillParent.SrcActor.AddSkillAura(kInhesionSkill, true, Aura.AuraTriggerType.AURA_TRIGGER_TYPE_AFTER_ATTACK);
                    }
                }
            }

            /// <summary>
            /// With a nonzero CastPoint the action waits in UpdateCast, plays at GetCurSpeed x
            /// CastSpeed and, if a forward speed is set, moves along the actor's forward direction
            /// with move callbacks hooked. A CastPoint of 0 goes straight to the casting stage
            /// within the same call.
            /// </summary>
            protected void BeginCast()
            {
                if (this.mkActionData.CastPoint != 0)
                {
                    if (this.mkActionData.mkSkillInfo.mfForwardSpeed != 0)
                    {
                        var move_ctrl = this.mkSkillParent.SrcActor.MoveCtrl;
                        this.mkSkillParent.mfMovingSpeed = this.mkActionData.mkSkillInfo.mfForwardSpeed;

                        this.mkSkillParent.SrcActor.MoveSpeed = this.mkActionData.mkSkillInfo.mfForwardSpeed;
                        move_ctrl.MoveStartCallback = this.MoveBegin;
                        move_ctrl.MoveEndCallback = this.MoveEnd;
                        move_ctrl._changeMoveAttackDir(this.mkSkillParent.SrcActor.Trans.forward);
                    }

                    this.mkSkillParent.SrcActor.SetAnimationSpeed(this.mkSkillParent.GetCurSpeed() * this.mkActionData.CastSpeed);

                    this.mkSkillParent.AddAndRunUpdateFunc(this.UpdateCast);
                }
                else
                {
                    this.BeginCasting();
                }
            }

            /// <summary>
            /// Once SkillTime reaches CastPoint, cast movement is cancelled before the casting
            /// stage begins, which may start its own movement.
            /// </summary>
            protected void UpdateCast()
            {
                if (this.mkSkillParent.SkillTime >= this.mkActionData.CastPoint)
                {
                    this.mkSkillParent.RemoveUpdateFunc(this.UpdateCast);

                    this.CancleMove();

                    this.BeginCasting();
                }
            }

            /// <summary>
            /// Runs the casting stage only when casting time is positive; otherwise rigidity starts
            /// at once. A casting animation that differs from the skill animation is played, and
            /// speed uses CastingSpeed; with no casting animation, the animation is held at speed
            /// 0. Motion-type actions walk through the FSM Move command, others through a move
            /// direction. UpdateCasting is added without running, so it first checks on a later
            /// Update.
            /// </summary>
            protected void BeginCasting()
            {
                if (this.mkActionData.mkSkillInfo.mfCastingTime > 0)
                {
                    if (this.mkActionData.CastingAnimation != string.Empty)
                    {
                        if (this.mkActionData.CastingAnimation != this.mkActionData.SkillAnimation)
                        {
                            this.mkSkillParent.SrcActor.Play(this.mkActionData.CastingAnimation);
                        }
                        this.mkSkillParent.SrcActor.SetAnimationSpeed(this.mkSkillParent.GetCurSpeed() * this.mkActionData.CastingSpeed);
                    }
                    else
                    {
                        this.mkSkillParent.SrcActor.SetAnimationSpeed(0);
                    }

                    if (this.mkActionData.mkSkillInfo.mfCastingSpeed != 0)
                    {
                        var move_ctrl = this.mkSkillParent.SrcActor.MoveCtrl;
                        this.mkSkillParent.mfMovingSpeed = this.mkActionData.mkSkillInfo.mfCastingSpeed;

                        this.mkSkillParent.SrcActor.MoveSpeed = this.mkSkillParent.mfMovingSpeed;
                        move_ctrl.MoveStartCallback = this.MoveBegin;
                        move_ctrl.MoveEndCallback = this.MoveEnd;
						if (this.mkActionData.Type == SkillAction.ActionType.AT_MOTION)
						{
                            this.mkSkillParent.SrcActor.FSM.React((uint)ActorBaseFSM.Command.Move);
						}
						else
						{
                            move_ctrl._changeMoveAttackDir(this.mkSkillParent.SrcActor.Trans.forward);
                        }
                    }

                    this.mkSkillParent.AddUpdateFunc(this.UpdateCasting);
                }
                else
                {
                    this.BeginRigidity();
                }
            }

            /// <summary>
            /// Sets the attack direction from the actor's direction: less than 90 degrees from +x
            /// gives 1, anything else gives -1. (-1, 0, 0) at 180 degrees gives -1, and a direction
            /// at exactly 90 degrees also gives -1. The actor then turns and the walk start is
            /// sent.
            /// </summary>
            private void MoveBegin()
            {
                if (Vector3.Angle(this.mkSkillParent.SrcActor.Direction, Vector3.right) < 90)
                {
                    this.mkSkillParent.mAttackDir = 1;
                }
                else
                {
                    this.mkSkillParent.mAttackDir = -1;
                }

                this.mkSkillParent.SrcActor.TurnDir(this.mkSkillParent.mAttackDir);
                this.mkSkillParent.SrcActor.AttackCtrl.SendSkillWalkStart(this.mkSkillParent.SrcActor.MoveSpeed, this.mkActionData.Type == SkillAction.ActionType.AT_MOTION);
            }

            /// <summary>
            /// Zeroes the moving speed, so Stop does not send a second walk stop.
            /// </summary>
            private void MoveEnd()
            {
                this.mkSkillParent.mfMovingSpeed = 0;
                this.mkSkillParent.SrcActor.AttackCtrl.SendSkillWalkStop(this.mkActionData.Type == SkillAction.ActionType.AT_MOTION);
            }

            /// <summary>
            /// At CastingPoint, a separate casting animation is switched back to the skill
            /// animation, positioned at CastPoint, and normal speed is restored. Motion-type
            /// actions return the FSM to Idle before rigidity starts.
            /// </summary>
            protected void UpdateCasting()
            {
                if (this.mkSkillParent.SkillTime >= this.mkActionData.CastingPoint)
                {
                    this.mkSkillParent.RemoveUpdateFunc(this.UpdateCasting);

                    if (this.mkActionData.CastingAnimation != string.Empty && this.mkActionData.CastingAnimation != this.mkActionData.SkillAnimation)
                    {
                        this.mkSkillParent.SrcActor.Play(this.mkActionData.SkillAnimation);
                        this.mkSkillParent.SrcActor.SetAnimationTime(this.mkActionData.CastPoint);
                    }

                    this.mkSkillParent.SrcActor.SetAnimationSpeed(this.mkSkillParent.GetCurSpeed());

                    this.CancleMove();

					if (this.mkActionData.Type == SkillAction.ActionType.AT_MOTION)
					{
                        this.mkSkillParent.SrcActor.FSM.React((uint)ActorBaseFSM.Command.Idle);
					}

                    this.BeginRigidity();
                }
            }

            /// <summary>
            /// Acts when a skill move is recorded or a motion-type actor still has speed. It clears
            /// the move direction, sets MoveSpeed back to mfMovingSpeed (0 once MoveEnd has run)
            /// and unhooks both move callbacks.
            /// </summary>
            private void CancleMove()
            {
                if (this.mkSkillParent.mfMovingSpeed != 0 || (this.mkActionData.Type == SkillAction.ActionType.AT_MOTION && this.mkSkillParent.SrcActor.MoveSpeed != 0))
                {
                    var moveCtrl = this.mkSkillParent.SrcActor.MoveCtrl;
                    this.mkSkillParent.SrcActor.MoveCtrl._changeMoveAttackDir(Vector3.zero);
                    this.mkSkillParent.SrcActor.MoveSpeed = this.mkSkillParent.mfMovingSpeed;
                    moveCtrl.MoveStartCallback = null;
                    moveCtrl.MoveEndCallback = null;
                }
            }

            /// <summary>
            /// Rigidity animation speed uses RigiditySpeed, and its check runs immediately.
            /// </summary>
            protected void BeginRigidity()
            {
                this.mkSkillParent.SrcActor.SetAnimationSpeed(this.mkSkillParent.GetCurSpeed() * this.mkActionData.RigiditySpeed);
                this.mkSkillParent.AddAndRunUpdateFunc(this.UpdateRigidity);
            }

            /// <summary>
            /// After RigidityPoint the action stays in rigidity for as long as
            /// AttackCtrl.UpdateRigidity returns true. The ending stage begins on the first frame
            /// it returns false.
            /// </summary>
            protected void UpdateRigidity()
            {
                if (this.mkSkillParent.SkillTime >= this.mkActionData.RigidityPoint)
                {
                    if (!this.mkSkillParent.SrcActor.AttackCtrl.UpdateRigidity())
                    {
                        this.BeginEndingStage();
                    }
                }
            }

            /// <summary>
            /// UpdateEnding is added and run before UpdateRigidity is removed. If EndPoint has
            /// already passed, End runs right here and clears the chain, and the removal then finds
            /// nothing.
            /// </summary>
            protected void BeginEndingStage()
            {
                this.mkSkillParent.SrcActor.SetAnimationSpeed(this.mkSkillParent.GetCurSpeed() * this.mkActionData.EndingSpeed);
                this.mkSkillParent.AddAndRunUpdateFunc(this.UpdateEnding);
                this.mkSkillParent.RemoveUpdateFunc(this.UpdateRigidity);
            }

            protected void UpdateEnding()
            {
                if (this.mkSkillParent.SkillTime >= this.mkActionData.EndPoint)
                {
                    this.mkSkillParent.End();
                }
            }

            /// <summary>
            /// An action with no bullets has no range limit: (0, infinity). Skill.GetAttackRange
            /// normalises the configured values.
            /// </summary>
            public Vector2 GetAttackRange()
            {
                var vec2 = new Vector2();
                if (this.mkAttackList.Count != 0)
                {
                    vec2.x = this.mkActionData.AttackRangeX;
                    vec2.y = this.mkActionData.AttackRangeY;
                }
                else
                {
                    vec2 = new Vector2(0, float.PositiveInfinity);
                }

                return vec2;
            }

            public Vector2 GetAttackRangeZ()
            {
                var vec2 = new Vector2();
                if (this.mkAttackList.Count != 0)
                {
                    vec2.x = this.mkActionData.AttackZRangeX;
                    vec2.y = this.mkActionData.AttackZRangeY;
                }
                else
                {
                    vec2 = new Vector2(0, float.PositiveInfinity);
                }

                return vec2;
            }

            public void FreezeCallback()
            {

            }

            public void UnfreezeCallback()
            {

            }

            /// <summary>
            /// Creates a copy bound to kSkill. Bullets are cloned against the new action and
            /// effects against kSkill, so kSkill must already have its source actor.
            /// </summary>
            public SkillAction Clone(Skill kSkill)
            {
                var kAction = this.MemberwiseClone() as SkillAction;
                kAction.mkSkillParent = kSkill;
                kAction.mkAttackList = new List<AttackInstance>(this.mkAttackList.Count);

                foreach (var kAttackInstance in this.mkAttackList)
                {
                    kAction.mkAttackList.Add(kAttackInstance.Clone(kAction));
                }

                kAction.mkEffectList = new List<AnimationEffectInstance>(this.mkEffectList.Count);
                foreach (var kEffect in this.mkEffectList)
                {
                    kAction.mkEffectList.Add(kEffect.Clone(kSkill));
                }
                return kAction;
            }

            /// <summary>
            /// Undoes the action's effects on the actor. It unhooks the move callbacks, restores
            /// the state flags changed in Begin, sends a walk stop if a skill move is active, and
            /// stops every bullet.
            /// </summary>
            public void Stop()
            {
                this.mkSkillParent.SrcActor.MoveCtrl.MoveStartCallback = null;
                this.mkSkillParent.SrcActor.MoveCtrl.MoveEndCallback = null;

                this.mkSkillParent.SrcActor.RecoverChangeStateFlag();

                if (this.mkSkillParent.mfMovingSpeed != 0)
                {
                    this.mkSkillParent.mfMovingSpeed = 0;
                    this.mkSkillParent.SrcActor.AttackCtrl.SendSkillWalkStop(this.mkActionData.Type == SkillAction.ActionType.AT_MOTION);
                }

                foreach (var k in this.mkAttackList)
                {
                    k.Stop();
                }
            }

            /// <summary>
            /// AT_MOTION actions move through the actor FSM during casting and report their walks
            /// as motion.
            /// </summary>
            [System.Serializable]
            public enum ActionType
            {
                AT_NORMAL,
                AT_MOTION
            }
        }
    }
}
