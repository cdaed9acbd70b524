/*
 * Applies and reverts aura effects on actors through static hooks that take an Aura and read its
 * target, controller actor, caster id and the parameter list of its aura info. Paired Begin/End
 * hooks add and then subtract the same stat offset, or set and then clear the same battle-state
 * flag, so an effect reverts cleanly only if both run with the same aura data. Period hooks rerun
 * the Begin logic on each tick for HP, MP and poison. Check methods report whether an actor's
 * current battle-state flags or boss/unit type allow a control effect.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace ly
{
	/// <summary>
	///  光环触发效果
	/// </summary>
	public class AuraEffect
	{
		//[<----------------------普通属性效果--------------------------------->]
		
		/// attack, range，move_speed， attack_speed，critDef，healPowerParam, 必然，闪避，dizzy免疫，freeze免疫( 根据参数算多百分比)
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UnitModValueChangeBegin(Aura aura_ptr, zenvodor.app.unit.AuraMods aura_mod, zenvodor.app.unit.AuraModType mod_type)
		{
			// Nothing happens without aura data or a target, so the offset is unchanged and a
			// later End must also skip for the pair to stay balanced.
			if(aura_ptr.AuraInfo_P == null || aura_ptr.Target_P == null)
				return;
			float mod_offset = aura_ptr.Target_P.GetAuraModValue(aura_mod,mod_type);

			// The first parameter is truncated to int before use, e.g. 15.7 adds 15 to the stored
			// offset.
			int param_value = (int)aura_ptr.AuraInfo_P.param_value[0];

			aura_ptr.Target_P.SetAuraModValue(aura_mod, mod_type, mod_offset + param_value);
		}

		/// <summary>
		/// Reverses UnitModValueChangeBegin by subtracting the same truncated parameter, e.g.
		/// offset 10 with parameter 15.7 goes to 25 on Begin and back to 10 here; a changed
		/// param_value between the two calls leaves a residue.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UnitModValueChangeEnd(Aura aura_ptr, zenvodor.app.unit.AuraMods aura_mod, zenvodor.app.unit.AuraModType mod_type)
		{
			if(aura_ptr.AuraInfo_P == null || aura_ptr.Target_P == null)
				return;
			float mod_offset = aura_ptr.Target_P.GetAuraModValue(aura_mod,mod_type);

			int param_value = (int)aura_ptr.AuraInfo_P.param_value[0];
			
			aura_ptr.Target_P.SetAuraModValue(aura_mod, mod_type, mod_offset - param_value);
		}

		//[<----------------------资源增加效果--------------------------------->]

		// HP
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UnitHpChangeBegin(Aura aura_ptr, zenvodor.app.unit.AuraModType mod_type)
		{
			if(aura_ptr.AuraInfo_P == null || aura_ptr.Target_P == null)
				return;

			// The parameter is negated, so a negative configured value becomes damage and a
			// positive one becomes healing through DoDamage.
			float param_value = -aura_ptr.AuraInfo_P.param_value[0];

			// hp and hp_max come from the aura controller's actor, while the damage and the kill
			// check apply to Target_P.
			float hp     = (int)(aura_ptr.AuraCtrl_P.Actor_P.ActorAttribute.hp);
			float hp_max = (int)(aura_ptr.AuraCtrl_P.Actor_P.ActorAttribute.hp_max);
			int   value  = 0;
			// TOTAL_VALUE uses the parameter directly; TOTAL_PCT takes that percent of hp_max,
			// e.g. parameter -10 with hp_max 200 gives 20.
			if(mod_type == zenvodor.app.unit.AuraModType.TOTAL_VALUE)
			{
				value = (int)(param_value);
			}
			else if(mod_type == zenvodor.app.unit.AuraModType.TOTAL_PCT)
			{
				value = (int)(hp_max * param_value / 100);
			}
			else
			{
				UnityEngine.Debug.LogError("错误的光环类型");
				return ;
			}

			// The clamp keeps the amount within [hp - hp_max, hp]: with hp 80 and hp_max 100 the
			// range is [-20, 80], so healing is capped at the missing 20 and damage at the current
			// 80.
			value = Mathf.Clamp(value, (int)(hp - hp_max), (int)hp);

			aura_ptr.Target_P.DoDamage(value, 0);
			// On reaching exactly zero HP the caster is credited with the kill.
			if(aura_ptr.Target_P.ActorAttribute.hp == 0)
			{
				aura_ptr.Target_P.BeattackedCtrl.KillActor(aura_ptr.CasterID);
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UnitHpChangePeroid(Aura aura, zenvodor.app.unit.AuraModType mod_type)
		{
			UnitHpChangeBegin(aura, mod_type);
		}
		
		// MP
		//mp restore fixed value
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UnitMpChangeBegin(Aura aura_ptr, zenvodor.app.unit.AuraModType mod_type)
		{
			if(aura_ptr.AuraInfo_P == null || aura_ptr.Target_P == null)
				return;

			float mp_change = 0;
			// Unlike the HP path, the parameter is not negated, so a positive value restores MP.
			mp_change = mp_change = aura_ptr.AuraInfo_P.param_value[0];

			int mp     = (int)aura_ptr.AuraCtrl_P.Actor_P.ActorAttribute.mp;
			int mp_max = (int)aura_ptr.AuraCtrl_P.Actor_P.ActorAttribute.mp_max;
			uint   value  = 0;
			// Restoring stops early when MP is already full.
			if(mp_change > 0 && mp == mp_max) return;
			if(mp_change < 0 && mp < 0) return;

			// The result is an absolute MP value clamped to [0, mp_max]: mp 30, mp_max 100 and
			// parameter 20 give 50 under TOTAL_VALUE, and 30 + 100 * 20 / 100 = 50 under
			// TOTAL_PCT.
			if(mod_type == zenvodor.app.unit.AuraModType.TOTAL_VALUE)
			{
				value = (uint)Mathf.Clamp(mp + mp_change, 0, mp_max);
			}
			else if(mod_type == zenvodor.app.unit.AuraModType.TOTAL_PCT)
			{
				value = (uint)Mathf.Clamp(mp + mp_max * mp_change / 100, 0, mp_max);
			}
			else
			{
				UnityEngine.Debug.LogError("错误的光环类型");
				return ;
			}

			// The new value is written through the actor database with the UMT_mp field rather
			// than applied as a delta.
			DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
			dbActor.SetActorInfoValue(aura_ptr.Target_P, zenvodor.app.unit.UnitModType.UMT_mp, (int)value);

		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void UnitMpChangePeroid(Aura aura, zenvodor.app.unit.AuraModType mod_type)
		{
			UnitMpChangeBegin(aura, mod_type);
		}
		
		//中毒
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSpecialPoisonBegin(Aura aura_ptr)
		{
			AuraEffectSpecialPoisonPeroid(aura_ptr);
		}
		
		/// <summary>
		/// Deals a percentage of the target's current HP on each tick, so damage shrinks as HP
		/// falls.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSpecialPoisonPeroid(Aura aura_ptr)
		{
			if(aura_ptr.AuraInfo_P == null || aura_ptr.Target_P == null)
				return;
			// Negated like the HP path: a configured -5 means 5 percent of current HP.
			float param_value = -aura_ptr.AuraInfo_P.param_value[0];

			float hp      = (int)(aura_ptr.Target_P.ActorAttribute.hp);
			int value  = 0;

			// A positive parameter would give negative damage, which the lower bound turns into 0.
			float damage  =  Mathf.Clamp(hp * param_value / 100, 0, hp);		//exceed value is auto throw away

			// A fraction between 0 and 1 becomes 1 so poison always bites, e.g. hp 10 at 5 percent
			// gives 0.5, dealt as 1; hp 30 gives 1.5, truncated to 1.
			if(damage < 1 && damage > 0)
			{
				value = (int)(damage / Mathf.Abs(damage));
			}
			else
			{
				value = (int)damage;
			}

			aura_ptr.Target_P.DoDamage(value, 0);
			if(aura_ptr.Target_P.ActorAttribute.hp == 0)
				aura_ptr.Target_P.BeattackedCtrl.KillActor(aura_ptr.CasterID);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSpecialPoisonEnd(Aura aura_ptr)
		{
		}
		
		//复活效果
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectReliveBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectReliveEnd(Aura aura_ptr)
		{
		}
		
		//眩晕效果(硬task)
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectDizzyBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectDizzyEnd(Aura aura_ptr)
		{
		}
		
		//冰冻(硬task)
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectFreezeBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectFreezeEnd(Aura aura_ptr)
		{
		}	
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSilentBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSilentEnd(Aura aura_ptr)
		{
		}

		//霸体一
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSuperBodyOneBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSuperBodyOneEnd(Aura aura_ptr)
		{	
		}

		//霸体二
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSuperBodyTwoBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSuperBodyTwoEnd(Aura aura_ptr)
		{	
		}

		//灵魂化
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSoulBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectSoulEnd(Aura aura_ptr)
		{	
		}

		// 无敌（任何进攻无效）
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectInvincibleBegin(Aura aura_ptr)
		{
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectInvincibleEnd(Aura aura_ptr)
		{
		}

		// 隐身
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectInvisibleBegin(Aura aura_ptr)
		{	
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectInvisibleEnd(Aura aura_ptr)
		{	
		}

		//光环持续段效果（光环最后一段时间光环效果）
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectAddAuraPeroid(Aura aura_ptr)
		{
			
		}
		
		//中毒
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectPoisonedBegin(Aura aura_ptr)
		{
			UnitHpChangeBegin(aura_ptr, aura_ptr.AuraInfo_P.effect_value_type);
		}
		
		/// <summary>
		/// Runs the same HP change as the Begin hook on each tick, with value type chosen by the
		/// aura info's effect_value_type.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectPoisonedPeroid(Aura aura_ptr)
		{
			UnitHpChangeBegin(aura_ptr, aura_ptr.AuraInfo_P.effect_value_type);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectPoisonedEnd(Aura aura_ptr)
		{
		}
		
		//[<------------------------各种状态------------------------------------>]
		
		//状态机
		//添加artter_die buff时需要fix一下世界坐标
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AddBattleState(global::Actor kActor, zenvodor.app.unit.BattleStatusType eType)
		{
			// The world position is fixed before the flag is added, so any state added through
			// this path gets the position correction.
			kActor.FixWorldPosToBeattackTrigger();
			
			// battle_state is a bit mask: adding sets the type's bit, and removing clears it
			// without touching other bits.
			kActor.ActorAttribute.battle_state = zenvodor.app.unit.FlagOperate.AddFlag((int)kActor.ActorAttribute.battle_state, (int)eType);
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void RemoveBattleState(global::Actor kActor, zenvodor.app.unit.BattleStatusType eType)
		{
			kActor.ActorAttribute.battle_state = zenvodor.app.unit.FlagOperate.RemoveFlag((int)kActor.ActorAttribute.battle_state, (int)eType);	
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectBattleChangeBegin(Aura aura_ptr, zenvodor.app.unit.BattleStatusType eType)
		{
			AddBattleState(aura_ptr.Target_P, eType);		
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectBattleChangeEnd(Aura aura_ptr, zenvodor.app.unit.BattleStatusType eType)
		{
			RemoveBattleState(aura_ptr.Target_P, eType);	
		}

		/// <summary>
		/// Freeze and dizzy can only take hold while the FORBID_MOTION_TO_UNDEF flag is absent.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool AuraEffectFreezeCheck(global::Actor kActor)
		{
			if(zenvodor.app.unit.FlagOperate.HasFlag((int)kActor.ActorAttribute.battle_state, (int)zenvodor.app.unit.BattleStatusType.FORBID_MOTION_TO_UNDEF))
				return false;

			return true;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool AuraEffectDizzyCheck(global::Actor kActor)
		{
			if(zenvodor.app.unit.FlagOperate.HasFlag((int)kActor.ActorAttribute.battle_state, (int)zenvodor.app.unit.BattleStatusType.FORBID_MOTION_TO_UNDEF))
				return false;
			
			return true;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool AuraEffectSilentCheck(global::Actor kActor)
		{
			if(kActor.IsBoss)
				return false;
			return true;
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool AuraEffectDefencePoseCheck(global::Actor kActor)
		{
			// The three flags are passed to HasFlag combined into one mask.
			if(zenvodor.app.unit.FlagOperate.HasFlag((int)kActor.ActorAttribute.battle_state, (int)(zenvodor.app.unit.BattleStatusType.FORBID_HITED | zenvodor.app.unit.BattleStatusType.ABSOLUTE_SAFE | zenvodor.app.unit.BattleStatusType.DIE_HIDE_EFFECT)))
				return false;
			return true;
		}

		/// <summary>
		/// Unlike AuraEffectBattleChangeBegin, the defence variants also call UpdateBattleState
		/// after changing the flag.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectDefanceChangeBegin(Aura aura_ptr, zenvodor.app.unit.BattleStatusType eType)
		{
			AddBattleState(aura_ptr.Target_P, eType);
			aura_ptr.Target_P.UpdateBattleState();
		}
		
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void AuraEffectDefanceChangeEnd(Aura aura_ptr, zenvodor.app.unit.BattleStatusType eType)
		{
			RemoveBattleState(aura_ptr.Target_P, eType);
			aura_ptr.Target_P.UpdateBattleState();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public static bool AuraEffectFreezeExceptBossCheck(global::Actor kActor)
		{
			// Only for a local instance are bosses and any non-player unit type exempt from
			// freeze; otherwise the check always passes.
			if(Game.GetInstance().IsLocalInstance())//if it is web version, not check
			{
				if(kActor.IsBoss || kActor.UID.type!=(byte)zenvodor.app.unit.UnitType.UT_PLAYER)
				{
					return false;
				}
			}

			
			return true;
		}

	}
}
