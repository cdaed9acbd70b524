/********************************************************************
	日期:	2014/01/22
	名称:	SkillProcesser
	系统:   语言:c# 
*********************************************************************/
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ly
{
    /// <summary>
    /// 技能处理器
    /// </summary>
    public class SkillProcesser
    {
        /// <summary>
        /// 对单次攻击实例的普通伤害前处理,用于在实例销毁(不含继续流程)时执行
        /// </summary>
        /// <param name="kInstComp">实例StopCmp</param>
        /// <param name="kBulletInfo">实例BulletInfo</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SPNormalPre(AttackInstanceComponent kInstComp, DBBulletSev.BulletInfo kBulletInfo)
        {
            //此处暂不使用
        }

        /// <summary>
        /// 对单次攻击实例的普通伤害后处理,用于在实例销毁(不含继续流程)时执行
        /// </summary>
        /// <param name="kInstComp">实例StopCmp</param>
        /// <param name="kBulletInfo">实例BulletInfo</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SPNormalPost(AttackInstanceComponent kInstComp, DBBulletSev.BulletInfo kBulletInfo)
        {
            //此处暂不使用            
        }

        /// <summary>
        /// 技能普通伤害产生逻辑
        /// 伤害不同体args指定
        /// </summary>
        /// <param name="kInstComp">攻击实例</param>
		/// <param name="kBulletInfo">攻击实例箱子</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SPNormalAttack(Collider kCollider, AttackInstanceComponent kInstComp, DBBulletSev.BulletInfo kBulletInfo)
        {
            //触发器不处理伤害
            if (kBulletInfo.IsTrigger)
            {
                // Trigger bullets skip target lookup and damage, count a hit and report success.
                kInstComp.muiHitCount++;
                return true;
            }

            // The Actor is looked up on the collider's root object; any other collider returns
            // false and counts no hit.
            Actor target = kCollider.transform.root.GetComponent<Actor>();
            if (target == null) return false;

            Skill.AttackInstance kInstance = kInstComp.Instance;
            Skill kSkill = kInstance.mkSkillParent;
            Actor src = kSkill.SrcActor;
            Skill.SkillAction kAction = kInstance.mkActionParent;
            DBSkillSev.SkillInfoSev kSkillInfo = kAction.mkActionData.mkSkillInfo;
            AttackInstanceShareData kSnapshot = kInstComp.mkEffectBaseComponent.mkShareData;

            //建立伤害信息 后续伤害必须通过攻击者创建buffer伤害 只有技能实例才会生成伤害
            Skill.Damage kInfo = new Skill.Damage();
            kInfo.src = src;
            kInfo.target = target;
            // 堆叠的多次伤害攻击，不用相对朝向，用当前攻击方朝向
            kInfo.BeatDir = kBulletInfo.MoveType == Skill.AttackInstance.InstanceMoveType.IMT_BindSelf ? kSkill.AttackDir : kSnapshot.mbDir;
            kInfo.SkillID = kSkillInfo.muiID;
            kInfo.BulletInfo = kBulletInfo;

            // Target type 0 selects the single-target path; every other value is handled as AOE.
            bool single = kSkillInfo.mkSpellInfo.mbtTargetType == 0;
            bool accepted = false;
            // Effects apply only on the local instance and against a living target; a dead source
            // blocks them only when it is the LocalPlayer.
            bool canAttack = Game.GetInstance().IsLocalInstance() && !target.IsDead() && (!src.IsDead() || !(src is LocalPlayer));
            if (single)
            { //单体伤害判断
                //本体硬直中无法接受攻击 本体死亡后再碰到的子弹无法造成伤害
                if (!target.IsActorBeattackDisable(kBulletInfo.IsAttackFallDown) && (!target.IsDead() || kInfo.src is LocalPlayer))
                {
                    //首次命中 包含导弹类型子弹
					if (kSnapshot.mbIsFirstHit)
					{
						//如果本体在实例后死亡不触发首击
                        if (canAttack) kAction.FirstHit();
						
						// The flag is cleared even when canAttack is false, so FirstHit can't run
						// on a later hit sharing this data.
						kSnapshot.mbIsFirstHit = false;
					}


                    //本地自身对目标(包括主动&被动)造成效果，目标死亡后再碰到的子弹无法造成身体改变
                    if (canAttack)
                    {
                        bool isPlayer = target is LocalPlayer;
                        // The inherent-aura trigger depends on who was hit: AFTER_UNDER_ATTACK when
                        // the target is the LocalPlayer, AFTER_ATTACK otherwise.
                        Aura.AuraTriggerType kInherenceTrigger = isPlayer ? Aura.AuraTriggerType.AURA_TRIGGER_TYPE_AFTER_UNDER_ATTACK : Aura.AuraTriggerType.AURA_TRIGGER_TYPE_AFTER_ATTACK;

                        //检测自己是否有被动技能可触发 没有或者不可触发就判断固有buff触发
                        var kSkillsSev = SkillManager.GetInstance().GetInhesionSkills();
                        // Every inhesion skill from SkillManager is offered to the target with the
                        // trigger chosen above.
                        foreach (var info in kSkillsSev)
                        {
                            target.AddSkillAura(info, isPlayer, kInherenceTrigger);
                        }
                    }

                    //只有目标硬直结束才能够再次触发硬直结束
                    if (target.IsDead() || kInfo.CalcHitState())
                    {
                        // A new beattack state is chosen only when the target's change-state flags
                        // match the bullet's mask, it is not dodging or already in a left or right
                        // beattack, and it has not fallen down.
                        if (zenvodor.app.unit.FlagOperate.HasFlag(target.ChangeStateFlags, kBulletInfo.ChangeStateMask)
                            && !zenvodor.app.unit.FlagOperate.HasFlag((int)target.ActorAttribute.battle_state, (int)(zenvodor.app.unit.ActorState.ActorState_Dodge | zenvodor.app.unit.ActorState.ActorState_BeattackRight | zenvodor.app.unit.ActorState.ActorState_BeattackLeft))
                            && !target.IsFallDown())
                        {
                            //判断是否修正目标朝向至受击状态使用朝向
                            if (kInfo.target.IsBoss)
                            {
                                // Bosses never float: BS_Floatage becomes BS_BeatBack, and any
                                // other bullet state is kept.
                                kInfo.BeattackState = kBulletInfo.BeattackState == Skill.Damage.EBeattackState.BS_Floatage ? Skill.Damage.EBeattackState.BS_BeatBack : kBulletInfo.BeattackState;
                            }//boss
                            else if (zenvodor.app.unit.FlagOperate.HasFlag((int)kInfo.target.ActorAttribute.battle_state, (int)zenvodor.app.unit.ActorState.ActorState_Defend))
                            {
                                // A defending target always gets BS_DefendBack, whatever the
                                // bullet asks for.
                                kInfo.BeattackState = Skill.Damage.EBeattackState.BS_DefendBack;
                            }//普通
                            else
                            {
                                kInfo.target.FixWorldPosToBeattackTrigger();

                                // True only when the target's limit is enabled and it has reached
                                // 10 beattack states: a count of 9 gives false, 10 gives true.
                                bool onCountLimit = target.mbIsBeattackCountLimit && !(target.BeattackStateCount < 10);

                                if (kInfo.target.IsGrounded())
                                {
                                    // At the limit a grounded target is put into BS_Floatage
                                    // instead of the bullet's own state.
                                    kInfo.BeattackState = onCountLimit ? Skill.Damage.EBeattackState.BS_Floatage : kBulletInfo.BeattackState;
                                }
                                else
                                {
                                    // An airborne target keeps floating until the limit is
                                    // reached, then falls back to BS_None.
                                    kInfo.BeattackState = onCountLimit ? Skill.Damage.EBeattackState.BS_None : Skill.Damage.EBeattackState.BS_Floatage;
                                }

                            }

                        }


                        if (canAttack)
                        {
                            //装载身体改变效果给目标，将会在下一帧清除
                            kInstance.AttachAuraToTarget(target);
                        }

                        //现在伤害唯一由本地判定处理//不管攻击是否产生伤害，对主角造成的刺激点数都将算入
                        if (canAttack && GlobalSettings.GetInstance().EnableDamage)
                        {
                            // Skills flagged SKILL_FLAG_NORMAL_SKILL are scored as normal attacks;
                            // all others are scored as skill attacks.
                            Skill.AttackType kType = kSkillInfo.HasFlag(Skill.SkillFlag.SKILL_FLAG_NORMAL_SKILL) ? Skill.AttackType.ATTACK_TYPE_NORMAL : Skill.AttackType.ATTACK_TYPE_SKILL;
                            kInfo.CalcDamange(kType);

						    /// 吸血
						    var kAttribute = src.ActorAttribute;
						    // Life steal is the flat total plus the damage times the percent total
						    // over 100: flat 5, damage 200 and 10% give 5 + 20 = 25.
						    int iHC = (int)(src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_SUCK_BLOOD, zenvodor.app.unit.AuraModType.TOTAL_VALUE) + kInfo.DamageValue * (float)src.GetAuraModValue(zenvodor.app.unit.AuraMods.AURA_MOD_SUCK_BLOOD, zenvodor.app.unit.AuraModType.TOTAL_PCT) * 0.01f);
						    int iHPLeft = (int)kAttribute.hp_max - (int)kAttribute.hp;
						    // Capped at the source's missing HP: with hp_max 1000 and hp 990, the
						    // 25 above becomes 10.
						    if (iHPLeft < iHC) 
						    {
							    iHC = iHPLeft;
						    }
						
						    // Nothing is applied when the source is at full HP or the total is 0
						    // or less.
						    if (iHC > 0)
						    {
							    // The heal goes to DoDamage as a negative amount.
							    src.DoDamage(-iHC, 0.0f, false);
						    }
						
                        }

                        if (canAttack)//清除本体身上的buff，在目标清除伤害身体改变效果之前
                        {
                            target.AuraCtrl.CleanAllTempEffect();                        
                        }

                        // On the single-target path the hit count rises only here, when the target
                        // is dead or CalcHitState reports a hit.
                        kInstComp.muiHitCount++;
                    }

                    // The damage is buffered on the source for every single-target hit that passes
                    // the checks above, even when canAttack is false.
                    src.AttackCtrl.AddDamageToBuffer(kInfo);
                    accepted = true;
                }
            }
            else //AOE处理 不需要判断硬直与死亡
            {

                if (canAttack)
                {
                    //装载身体改变效果给目标，将会在下一帧清除
                    kInstance.AttachAuraToTarget(target);

                    //清除身体改变效果记录，在伤害身体改变效果之前
                    target.AuraCtrl.CleanAllTempEffect();
                }

                // AOE hits skip the stun and death checks: every Actor hit is buffered and
                // counted.
                src.AttackCtrl.AddDamageToBuffer(kInfo);//建立伤害
                kInstComp.muiHitCount++;
                accepted = true;
            }

            // False here only when the single-target checks reject the hit.
            return accepted;
        }
    }
}
