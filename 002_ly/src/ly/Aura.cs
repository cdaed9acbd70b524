/*
 * Runs one timed effect on an actor, advanced by repeated calls to Update. The lifecycle is a
 * small state machine kept in the mkUpdateFunc delegate. It first waits for the start delay, then
 * adds the effect and ticks the periodic callback, and, when a life time is set, ends the aura
 * once its finish time passes. Behaviour comes from the AuraInfo callbacks, while the target's
 * AuraCtrl is told to add and destroy the matching effect object. An instance can be reused
 * through Reset, which ends the current run before starting the new one.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;
using zenvodor.app.unit;

namespace ly
{
    [Serializable]
    public class Aura
    {
        public delegate void OnAuraEnd(Aura kAura);
        public delegate void UpdateFunc();

        /// <summary>
        /// Bit flags, each in its own bit, so several can be combined with | in one value.
        /// </summary>
        [Serializable]
        public enum AuraFlags
        {
            AF_NONE = 0,
            AF_NEED_SAVE = 1 << 0,
            AF_NEED_INSTANCE_BROADCAST = 1 << 1,
            AF_NEED_NOTIFY_CLIENT = 1 << 2,
            AF_USE_TO_CASTER = 1 << 3,
            AF_USE_TO_TARGET = 1 << 4,
            AF_RECOVERY_AFTER_CASTER_DIE = 1 << 5,
            AF_MUST_CLEAN_AFTER_USE = 1 << 6,
            AF_PERCENT_TRIGGER = 1 << 7,
            AF_RECOVERY_AFTER_DIE = 1 << 8,
            AF_RECOVERY_AFTER_BATTLE = 1 << 9,
        }

        /// <summary>
        /// Plain sequential values rather than bits, so they are compared, not combined.
        /// </summary>
        [Serializable]
        public enum AuraTriggerType
        {
            AURA_TRIGGER_TYPE_IMMEDIATELY = 0,
            AURA_TRIGGER_TYPE_PRE_BATTLE = 1,
            AURA_TRIGGER_TYPE_NEAR_DIE = 2,
            AURA_TRIGGER_TYPE_HP_DECREASE = 3,
            AURA_TRIGGER_TYPE_AFTER_UNDER_ATTACK = 4,
            AURA_TRIGGER_TYPE_AFTER_ATTACK = 5,
            AURA_TRIGGER_TYPE_AFTER_SKILL_USED = 6,
        }

        /// <summary>
        /// Aura definition: the data row inherited from DBAuraSev.DBAuraInfo, from which
        /// delay_begin_time, life_time, period_time and aura_idx are read here, plus callbacks. The
        /// add, period and finished callbacks may be null, and Aura checks each before calling it.
        /// </summary>
        [Serializable]
        public class AuraInfo : DBAuraSev.DBAuraInfo
        {
            public delegate void FunctionHandle(Aura kAura);
            public delegate bool CheckHandle(Actor kTarget);

            public CheckHandle mkCheckHandle;
            public FunctionHandle mkAddHandle;
            public FunctionHandle mkFinishedHandle;
            public FunctionHandle mkPeriodHandle;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AuraInfo()
            {

            }
        }

        private AuraCtrl mkOwner = null;
        private Actor mkTarget = null;
        /// <summary>
        /// Seconds since the current run began, including the start delay; both the delay test and
        /// the finish test read it.
        /// </summary>
        private float mfAuraTime = 0;
        /// <summary>
        /// Time gathered toward the next periodic tick; it keeps the remainder after each tick
        /// instead of resetting to zero.
        /// </summary>
        private float mfCycleTime = 0;
        /// <summary>
        /// Point on the mfAuraTime clock at which UpdateEnd ends the aura; positive infinity when
        /// life_time is 0.
        /// </summary>
        private double mfFinishTime = 0;
        private AuraInfo mkAuraInfo = null;
        /// <summary>
        /// Set once AddEffect has run, so the finished and period callbacks fire only for an aura
        /// whose effect was actually applied.
        /// </summary>
        private bool mbEffective = false;
        /// <summary>
        /// Set when DelAura runs so the end work happens once per run; InitParam clears it again.
        /// </summary>
        private bool mbNeedDel = false;
        private UnitID mkCasterID = new UnitID();
        /// <summary>
        /// Active phase or phases as a multicast delegate: UpdateAddEffect first, later UpdateCycle
        /// plus UpdateEnd; null means the aura does nothing further.
        /// </summary>
        private UpdateFunc mkUpdateFunc = null;
        public OnAuraEnd mkOnAuraEnd = null;

        public AuraCtrl AuraCtrl_P
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mkOwner; }
        }

        public Actor Target_P
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mkTarget; }
        }

        public AuraInfo AuraInfo_P
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mkAuraInfo; }
        }

        public bool IsEffective
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mbEffective; }
        }

        public bool NeedDel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mbNeedDel; }
        }

        public UnitID CasterID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mkCasterID; }
        }

        /// <summary>
        /// Construction already runs Init, so the effect is added before this returns whenever the
        /// start delay is already met at time zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Aura Construct(AuraCtrl kAuraCtrl, UnitID kCasterID, AuraInfo kInfo)
        {
            Aura kAura = new Aura(kAuraCtrl, kCasterID, kInfo);

            return kAura;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Aura(AuraCtrl kAuraCtrl, UnitID kCasterID, AuraInfo kInfo)
        {
            mkOwner = kAuraCtrl;

            mkTarget = kAuraCtrl.Actor_P;

            Init(kCasterID, kInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            // The clock advances before the phase runs, so each phase sees this frame's time.
            mfAuraTime += Time.deltaTime;

            if (null != mkUpdateFunc)
            {
                mkUpdateFunc();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateAddEffect()
        {
            // Once the delay has passed, add the effect and switch phases. Changing mkUpdateFunc
            // here does not alter the invocation already running in Update. UpdateCycle and
            // UpdateEnd are therefore called directly once now, and through the delegate from the
            // next Update on.
            if (mfAuraTime >= mkAuraInfo.delay_begin_time)
            {
                AddEffect();

                mkUpdateFunc -= UpdateAddEffect;
                UpdateCycle();
                mkUpdateFunc += UpdateCycle;

                // UpdateEnd is attached only for a nonzero life time; with 0 the aura runs until
                // DelAura or Reset is called.
                if (0 != mkAuraInfo.life_time)
                {
                    UpdateEnd();
                    mkUpdateFunc += UpdateEnd;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCycle()
        {
            mfCycleTime += Time.deltaTime;

            // At most one tick per call: with period 1.0 and 2.5 accumulated, one tick fires, 1.5
            // remains and the next tick comes on the following call. A period of 0 ticks on every
            // call.
            if (mfCycleTime >= mkAuraInfo.period_time)
            {
                DoPeriodEffect();

                mfCycleTime -= mkAuraInfo.period_time;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateEnd()
        {
            // Finish time counts from the start of the run, not from when the effect was added: a
            // delay of 1 and a life of 5 give about 4 seconds of effect.
            if (mfAuraTime >= mfFinishTime)
            {
                DelAura();

                // Clearing the delegate stops every phase at once.
                mkUpdateFunc = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            // Puts all timers and flags back to the start and immediately tries the add phase, so
            // a zero delay applies the effect right away.
            InitParam();

            UpdateAddEffect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitParam()
        {
            mfAuraTime = 0;
            mfCycleTime = 0;
            mfFinishTime = 0 == mkAuraInfo.life_time ? System.Double.PositiveInfinity : mkAuraInfo.life_time;
            mbNeedDel = false;
            mbEffective = false;

            mkUpdateFunc = UpdateAddEffect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset(UnitID kCasterID, AuraInfo kInfo)
        {
            // Ends the current run first, so its end callback and effect cleanup use the old
            // definition before mkAuraInfo is replaced.
            DelAura();

            Init(kCasterID, kInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(UnitID kCasterID, AuraInfo kInfo)
        {
            mkCasterID = kCasterID;
            mkAuraInfo = kInfo;

            Reset();
        }

        /// <summary>
        /// Extends the finish by one more life_time: a finish of 5 with life 5 becomes 10, and an
        /// infinite finish stays infinite.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayFinishTime()
        {
            mfFinishTime += mkAuraInfo.life_time;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEffect()
        {
            if (null != mkAuraInfo.mkAddHandle)
            {
                mkAuraInfo.mkAddHandle(this);
            }

            mbEffective = true;
            mkTarget.AuraCtrl.AddAuraEffectObj(mkAuraInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoPeriodEffect()
        {
            if (mbNeedDel || !mbEffective)
            {
                return;
            }

            if (null != mkAuraInfo.mkPeriodHandle)
            {
                mkAuraInfo.mkPeriodHandle(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelAura()
        {
            // Guarded by mbNeedDel, so repeated calls, such as UpdateEnd followed by Reset, run
            // the end callback and the cleanup only once per run.
            if (!mbNeedDel)
            {
                if (null != mkOnAuraEnd)
                {
                    mkOnAuraEnd(this);
                }

                CleanEffect();

                mbNeedDel = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CleanEffect()
        {
            // The finished callback runs only if the effect was added, but the effect object is
            // destroyed by aura_idx in every case. The return value reports whether the effect had
            // been applied.
            if (mbEffective && null != mkAuraInfo.mkFinishedHandle)
            {
                mkAuraInfo.mkFinishedHandle(this);
            }

            mkTarget.AuraCtrl.DestroyEffectObj(mkAuraInfo.aura_idx);

            return mbEffective;
        }
    }
}
