/*
 * Keeps the auras on one actor, with at most one aura per aura type, and tells listeners through
 * mkEventCtrl when an aura starts or ends. Local auras are built from database records, checked
 * against replace levels, updated each frame, and only marked for deletion by the removal methods;
 * Update then prunes the marked entries from the map. When mIsRecvMsg is set, server notifications
 * drive the actor's state instead. They add and remove bound visual effects and battle states, and
 * they raise the same events without touching the aura map.
 */
using UnityEngine;
using System.Collections.Generic;
using zenvodor.app.unit;
using static zenvodor.protocol.ss2c;
using fsm;
using ly.Maths;

namespace ly
{
    /// <summary>
    /// 管理光环。
    /// </summary>
    public class AuraCtrl : BaseCtrl
    {
        public enum AuraEvent
        {
            AE_Add,
            AE_Remove,
        }
        /// <summary>
        /// Keyed by aura_type, so a second aura of the same type replaces or is refused by the
        /// first. Entries marked NeedDel stay here until DestroyAllNeedDeleteAura runs.
        /// </summary>
        Dictionary<System.UInt16, Aura> mkType2AuraMap = null;
        public EventCtrlForBindEx<AuraEvent> mkEventCtrl = null;

        /// <summary>
        /// Visual effect instances for server-driven auras, keyed by aura_idx. Each aura id gets at
        /// most one instance.
        /// </summary>
        Dictionary<uint, Actor.Bind2SelfEffectInfo> mkAuraEffectObjs = null;

        public AuraCtrl(Actor owner) :
            base(owner)
        {
            mkEventCtrl = new EventCtrlForBindEx<AuraEvent>();
            mkAuraEffectObjs = new Dictionary<uint, Actor.Bind2SelfEffectInfo>();
            mkType2AuraMap = new Dictionary<System.UInt16, Aura>();
        }

        /// <summary>
        /// Routes add and delete aura notifications to the static handlers below. Each handler then
        /// finds the target actor's AuraCtrl.
        /// </summary>
        public static void RegisterAllMessage()
        {
            Game.GetInstance().SubscribeNetNotify(
                (System.UInt16)(ss2c_opcode.Notify_AddAura),
                HandleNotifyAddAura);
            Game.GetInstance().SubscribeNetNotify(
                (System.UInt16)(ss2c_opcode.Notify_DeleteAura),
                HandleNotifyDeleteAura);
        }

        /// <summary>
        /// Only non-monster actors whose state machine is ready get the hook that adds an aura when
        /// the knock-back state finishes exiting.
        /// </summary>
        public override void Init()
        {
            //需要等初始化辉光ctrl之后才能配置好machine
            if (!(mOwner is Monster) && mOwner.InitedMachine)
            {
                mOwner.FSM.SubscribeStateEvent((uint)FSM_STATE.S_BEHIT_BACK, fsm.Machine.State.StateEvent.SE_EXIT_END, new EventCtrl.EventProcessFunc(OnFallDownEnd));
            }
        }

        public override void Destroy()
        {
            //需要等初始化辉光ctrl之后才能配置好machine
            if (!(mOwner is Monster) && mOwner.InitedMachine)
            {
                // Unsubscribes with a new delegate built from the same method, so that it matches
                // the one subscribed in Init.
                mOwner.FSM.UnsubscribeStateEvent((uint)FSM_STATE.S_BEHIT_BACK, fsm.Machine.State.StateEvent.SE_EXIT_END, new EventCtrl.EventProcessFunc(OnFallDownEnd));
            }
            DelAllAura();
        }

        /// <summary>
        /// Returns null and logs an error when the id has no record or the record is not an
        /// Aura.AuraInfo. Otherwise it goes on to the checks in the overload below.
        /// </summary>
        public Aura AddAura(UnitID kCasterID, System.UInt32 uiAuraID)
        {
            Aura.AuraInfo kInfo = DBAuraSev.GetInstance().GetAuraInfo(uiAuraID) as Aura.AuraInfo;
            if (kInfo == null)
            {
                Debug.LogError(string.Format("使用了不存在的光环[{0}]", uiAuraID));
                return null;
            }
            return AddAura(kCasterID, kInfo);
        }

        /// <summary>
        /// Runs a chain of checks before creating or resetting an aura. The target check runs
        /// first, then the optional random trigger, then the replace level against an existing aura
        /// of the same type. AE_Add fires whenever these checks pass, including when Construct
        /// returns null.
        /// </summary>
        public Aura AddAura(UnitID kCasterID, Aura.AuraInfo kInfo)
        {
            if (kInfo.mkCheckHandle != null && !kInfo.mkCheckHandle(mOwner))
            {//检查该光环是否可以作用在目标上
                return null;
            }
            // With AF_PERCENT_TRIGGER set, rate_trigger is scaled by 1000000 and passed to
            // Util.IsHitHelp. If that roll misses, no aura is added.
            if (kInfo.HasFlag(Aura.AuraFlags.AF_PERCENT_TRIGGER)
                && !Util.IsHitHelp(kInfo.rate_trigger / 1000000f, 1000000u))
            {//检查该光环的触发概率
                return null;
            }

            Aura kAura = null;
            if (mkType2AuraMap.TryGetValue(kInfo.aura_type, out kAura) == true)
            {
                // An aura waiting for removal is reused whatever its level, and no new map entry
                // is made for it.
                if (kAura.NeedDel == true)
                {//本来处于动画播放完毕，将要被删除的状态，这里直接重置
                    kAura.Reset(kCasterID, kInfo);
                }
                else
                {
					// A weaker incoming aura cannot displace a stronger one. For example, an
					// existing level 3 aura refuses an incoming level 2 one, while an incoming
					// level 3 or 4 aura resets it with the new caster and info.
					if (kAura.AuraInfo_P.replace_level > kInfo.replace_level)
					{
						return null;
					}
					else if (kAura.AuraInfo_P.replace_level <= kInfo.replace_level)
					{
						kAura.Reset(kCasterID, kInfo);
	                }
                }
            }
            else
            {
                kAura = Aura.Construct(this, kCasterID, kInfo);
                if (kAura != null)
                {
                    // The end callback fires AE_Remove, so listeners hear of the removal when the
                    // aura itself finishes.
                    kAura.mkOnAuraEnd = OnAuraEnd;
                    mkType2AuraMap.Add(kInfo.aura_type, kAura);
                }
            }
            OnAddAura(kInfo);
            return kAura;
        }

        void OnAuraEnd(Aura kAura)
        {
            if (kAura != null)
            {
                OnDelAura(kAura.AuraInfo_P);
            }
        }

        /// <summary>
        /// 删除Ctrl管理的所有效果
        /// </summary>
        public bool DelAllAura()
        {
            // Only marks auras through DelAura. The map entries are removed later in Update.
            foreach (var kAura in mkType2AuraMap.Values)
            {
                if (kAura.NeedDel == false)
                {
                    kAura.DelAura();
                }
            }
            return true;
        }
        /// <summary>
        /// 删除光环
        /// </summary>
        public bool DelAura(ushort aura_type)
        {
            Aura kAura = null;
            if (mkType2AuraMap.TryGetValue(aura_type, out kAura) == true)
            {
                if (kAura == null || kAura.NeedDel)
                {
                    return false;
                }
                kAura.DelAura();
            }
            return true;
        }

        /// <summary>
        /// 删除光环
        /// </summary>
        public bool DelAuras(System.UInt16 effect_type)
        {
            // effect_type is compared against each aura's EffectType, and every live aura that
            // matches is deleted.
            DelAurasNotDestroy(effect_type);
            return true;
        }

        public void OnRelive()
        {
            // Re-applies a fixed aura id to the owner, who is also the caster.
            AddAura(mOwner.UID, 100000023);
        }

        void OnFallDownEnd(CEventBaseArgs kArgs)
        {
            AddAura(mOwner.UID, 100000034);
        }


        /// <summary>
        /// Updates live auras first, then prunes those marked NeedDel. An aura marked during this
        /// pass is therefore removed in the same frame.
        /// </summary>
        public void Update()
        {
            foreach (var kAura in mkType2AuraMap.Values)
            {
                if (kAura.NeedDel == false)
                {
                    kAura.Update();
                }
            }

            DestroyAllNeedDeleteAura();
        }


        public void CleanAllTempEffect()
        {
            // Deletes only the live auras flagged AF_MUST_CLEAN_AFTER_USE.
            foreach (var kAuraInfo in mkType2AuraMap.Values)
            {
                if (kAuraInfo.NeedDel == false)
                {
                    if (kAuraInfo.AuraInfo_P.HasFlag(Aura.AuraFlags.AF_MUST_CLEAN_AFTER_USE))
                    {
                        kAuraInfo.DelAura();
                    }
                }
            }
        }

        /// <summary>
        /// An is_effect of 0 removes the battle state named by change_flag, and any other value
        /// adds it. A message for an unknown actor is dropped.
        /// </summary>
        public static void HandleNotifyBattleStatusChanged(System.UInt16 protocol, byte[] data)
        {
            NotifyBattleStatusChanged kMsg = new NotifyBattleStatusChanged();
            Net.ByteArray kByteArray = new Net.ByteArray(data);
            kMsg.FromBin(kByteArray);
            Actor kActor = Game.GetInstance().MainInterface.GetActor(kMsg.unit_idx);
            if (kActor == null)
            {
                return;
            }
            if (kMsg.is_effect == 0)
            {
                AuraEffect.RemoveBattleState(kActor, (BattleStatusType)kMsg.change_flag);
            }
            else
            {
                AuraEffect.AddBattleState(kActor, (BattleStatusType)kMsg.change_flag);
            }
        }

        /// <summary>
        /// Decodes the message, then drops it when the actor is not found.
        /// </summary>
        public static void HandleNotifyAddAura(System.UInt16 protocol, byte[] data)
        {
            NotifyAddAura kMsg = new NotifyAddAura();
            Net.ByteArray kByteArray = new Net.ByteArray(data);
            kMsg.FromBin(kByteArray);
            Actor kActor = Game.GetInstance().MainInterface.GetActor(kMsg.actor_idx);
            if (kActor == null)
            {
                return;
            }
            kActor.AuraCtrl.AddAuraFromServer(kMsg.aura_idx);
        }
        void AddAuraFromServer(System.UInt32 uiAuraID)
        {
            // Server notifications apply only when this controller is in server-driven mode.
            if (!mIsRecvMsg)
            {
                return;
            }
            // An unknown aura id from the server is ignored.
            var kAuraInfo = DBAuraSev.GetInstance().GetAuraInfo(uiAuraID);
            if (kAuraInfo == null)
            {
                return;
            }
            AddAuraEffectObj(kAuraInfo);
            // Only effect types within the inclusive BST_Begin..BST_End range also set a battle
            // state on the owner. For other types the controller only plays the visual effect and
            // raises the event.
            if( (int)(kAuraInfo.effect_type) >= (int)BattleStatusType.BST_Begin && 
                (int)(kAuraInfo.effect_type) <= (int)BattleStatusType.BST_End )
            {
                AuraEffect.AddBattleState(mOwner, DBAuraSev.GetBattleStatusType(kAuraInfo.effect_type));
            }
            OnAddAura(kAuraInfo);
        }

        void OnAddAura(DBAuraSev.DBAuraInfo kInfo)
        {
            mkEventCtrl.FireEvent((uint)AuraEvent.AE_Add, kInfo);
        }
        void OnDelAura(DBAuraSev.DBAuraInfo kInfo)
        {
            mkEventCtrl.FireEvent((uint)AuraEvent.AE_Remove, kInfo);
        }

        public static void HandleNotifyDeleteAura(System.UInt16 protocol, byte[] data)
        {
            NotifyDeleteAura kMsg = new NotifyDeleteAura();
            Net.ByteArray kByteArray = new Net.ByteArray(data);
            kMsg.FromBin(kByteArray);
            Actor kActor = Game.GetInstance().MainInterface.GetActor(kMsg.actor_idx);
            if (kActor == null)
            {
                return;
            }
            kActor.AuraCtrl.DelAuraFromServer(kMsg.aura_idx);
        }
        void DelAuraFromServer(System.UInt32 uiAuraID)
        {
            if (!mIsRecvMsg)
            {
                return;
            }
            var kAuraInfo = DBAuraSev.GetInstance().GetAuraInfo(uiAuraID);
            if (kAuraInfo == null)
            {
                return;
            }
            // Destroys the visual effect before the battle state is removed, and only then fires
            // AE_Remove.
            DestroyEffectObj(kAuraInfo.aura_idx);
            if ((int)(kAuraInfo.effect_type) >= (int)BattleStatusType.BST_Begin &&
                (int)(kAuraInfo.effect_type) <= (int)BattleStatusType.BST_End)
            {
                AuraEffect.RemoveBattleState(mOwner, DBAuraSev.GetBattleStatusType(kAuraInfo.effect_type));
            }
            OnDelAura(kAuraInfo);
        }

        public bool DelAurasOnDead()
        {
            // Locally run auras are removed by the AF_RECOVERY_AFTER_DIE flag; in server-driven mode only
            // the attached visual effects are destroyed and the server removes the states.
            if (!mIsRecvMsg)
            {
                var kE = mkType2AuraMap.GetEnumerator();
                while (kE.MoveNext())
                {
                    var kAura = kE.Current.Value;
                    if (kAura.NeedDel == false && kAura.AuraInfo_P != null &&
                        FlagOperate.HasFlag((int)kAura.AuraInfo_P.aura_flags, (int)Aura.AuraFlags.AF_RECOVERY_AFTER_DIE))
                    {//该光环带有死亡会被删除的符号
                        kAura.DelAura();
                    }
                }
            }
			else if(null != mkAuraEffectObjs)
			{

				foreach (Actor.Bind2SelfEffectInfo kInfo in mkAuraEffectObjs.Values)
				{
					if(null != kInfo)
					{
						kInfo.DestroyInstance();
					}
				}

				mkAuraEffectObjs.Clear();
			}
            return true;
        }

        /// <summary>
        /// 战斗结束后，指定的光环给清除掉
        /// </summary>
        public bool DelAurasOnBattleEnd()
        {
            foreach (var kAura in mkType2AuraMap.Values)
            {
                // Skips auras already pending deletion and auras without info before it tests the
                // AF_RECOVERY_AFTER_BATTLE flag.
                if (kAura.NeedDel == false && 
                    kAura.AuraInfo_P != null &&
                    FlagOperate.HasFlag((int)kAura.AuraInfo_P.aura_flags, (int)Aura.AuraFlags.AF_RECOVERY_AFTER_BATTLE))
                {//该光环带战斗结束被删除的符号
                    kAura.DelAura();
                }
            }
            return true;
        }

        /// <summary>
        /// 服务器那边添加的光环，要在客户端播放特效。需要知道光环的特效ID
        /// </summary>
        public void AddAuraEffectObj(uint uiAuraID)
        {
            DBAuraSev.DBAuraInfo kInfo = DBAuraSev.GetInstance().GetAuraInfo(uiAuraID);
            AddAuraEffectObj(kInfo);
        }
        /// <summary>
        /// Skips a null record, an aura id that already has an instance, and a record that names
        /// neither an effect file nor a sound. Otherwise it creates the instance at once and stores
        /// it.
        /// </summary>
        public void AddAuraEffectObj(DBAuraSev.DBAuraInfo kInfo)
        {
            if(kInfo == null)
            {
                return ;
            }
            if(mkAuraEffectObjs.ContainsKey(kInfo.aura_idx))
            {
                return ;
            }

            if (kInfo.effect_file == string.Empty && kInfo.effect_sound == string.Empty )
            {
                return ;
            }

            Actor.Bind2SelfEffectInfo kInfo1 = mOwner.InitBint2SelfEffectInfo(
                kInfo.effect_file, kInfo.effect_sound, kInfo.bind_pos, kInfo.whole_scale,kInfo.horizontal_scale,kInfo.vertical_scale);
            kInfo1.CreateInstance();        
            mkAuraEffectObjs.Add(kInfo.aura_idx, kInfo1);
        }
        /// <summary>
        /// 有需求删除辉光特效的时候调用
        /// </summary>
        public void DestroyEffectObj(uint uiAuraID)
        {
            Actor.Bind2SelfEffectInfo kInfo = null;
            // Removes the entry after destroying the instance, so the same aura id can be added
            // again later. An id with no entry is ignored.
            if(mkAuraEffectObjs.TryGetValue(uiAuraID, out kInfo))
            {
                kInfo.DestroyInstance();
                mkAuraEffectObjs.Remove(uiAuraID);
            }
        }

        /// <summary>
        /// 按效果类型删除光环
        /// </summary>
        bool DelAurasNotDestroy(System.UInt16 effect_type)
        {
            foreach (var av in mkType2AuraMap.Values)
            {
                // Auras already pending deletion are skipped, so DelAura is not called on them a
                // second time.
                if (av.NeedDel)
                    continue;

                Aura.AuraInfo kInfo = av.AuraInfo_P;
                if (kInfo.effect_type == (EffectType)(effect_type))
                {
                    av.DelAura();
                }
            }
            return true;
        }

        void DestroyAllNeedDeleteAura()
        {
            // Collects the keys first and removes them afterwards, because changing a Dictionary
            // while enumerating it throws.
            List<System.UInt16> kDelAuraTypeList = new List<System.UInt16>();
            foreach(var kPair in mkType2AuraMap)
            {
                if(kPair.Value.NeedDel)
                {
                    kDelAuraTypeList.Add(kPair.Key);
                }
            }
            foreach(var val in kDelAuraTypeList)
            {
                mkType2AuraMap.Remove(val);
            }
        }


        public bool IsAuraEffective(System.UInt16 usAuraType)
        {
            Aura kAura = null;
            if (mkType2AuraMap.TryGetValue(usAuraType, out kAura) == false)
            {
                return false;
            }
            // An aura that is pending deletion counts as not effective, even while it is still in
            // the map.
            return kAura.NeedDel == false && kAura.IsEffective;
        }

        public bool DelAurasByCaster(UnitID kCasterID)
        {
            foreach (var av in mkType2AuraMap.Values)
            {
                if (av.NeedDel)
                {//该效果已经播放完毕，等待删除
                    continue;
                }
                // Removes only live auras that were cast by the given unit and that carry
                // AF_RECOVERY_AFTER_CASTER_DIE. Auras from other casters are left alone, and the
                // method always returns true.
                if (av.AuraInfo_P != null 
                    && av.CasterID == kCasterID 
                    && av.AuraInfo_P.HasFlag(Aura.AuraFlags.AF_RECOVERY_AFTER_CASTER_DIE))
                {
                    av.DelAura();
                }
            }
            return true;
        }
    }
}
