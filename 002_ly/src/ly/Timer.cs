using System.Collections.Generic;
using UnityEngine;

namespace ly
{
    /// <summary>
    /// A countdown in milliseconds, ticked by TimerManager on the game's frame loop. Every detal
    /// milliseconds the callback gets the remaining time; when the time is up it gets the remaining
    /// time once more (zero or below), and then the timer starts again when it loops or ends.
    /// </summary>
    public class Timer
    {
        public delegate void DetalCallback(float remainTime);
        public delegate void DetalTimerCallback(float remainTime, Timer timer);

        private static uint suiNextID = 0;

        private uint muiID;
        private float mfTotal;
        private bool mbLoop;
        private float mfDetal;
        private float mfElapsed = 0f;
        private float mfDetalElapsed = 0f;
        private DetalCallback mkCallback;
        private DetalTimerCallback mkTimerCallback;
        public object UserData;
        public bool Pause = false;

        public Timer(int totalTime, bool loop)
            : this(totalTime, loop, totalTime, (DetalCallback)null)
        {
        }

        public Timer(int totalTime, bool loop, float detalTime, DetalCallback kCallback)
        {
            Init(totalTime, loop, detalTime);
            mkCallback = kCallback;
        }

        public Timer(int totalTime, bool loop, float detalTime, DetalTimerCallback kCallback, object userData = null)
        {
            Init(totalTime, loop, detalTime);
            mkTimerCallback = kCallback;
            UserData = userData;
        }

        private void Init(int totalTime, bool loop, float detalTime)
        {
            muiID = ++suiNextID;
            mfTotal = totalTime;
            mbLoop = loop;
            mfDetal = detalTime;
            TimerManager.GetInstance().Add(this);
        }

        public uint ID
        {
            get { return muiID; }
        }

        /// <summary>Milliseconds left, never below zero.</summary>
        public float Remain
        {
            get { return Mathf.Max(0f, mfTotal - mfElapsed); }
        }

        public void Destroy()
        {
            TimerManager.GetInstance().Remove(this);
        }

        /// <summary>Advances the timer by fDeltaMs milliseconds.</summary>
        public void Update(float fDeltaMs)
        {
            if (Pause)
            {
                return;
            }
            mfElapsed += fDeltaMs;
            mfDetalElapsed += fDeltaMs;
            if (mfElapsed >= mfTotal)
            {
                float fRemain = mfTotal - mfElapsed;
                if (mbLoop)
                {
                    mfElapsed = 0f;
                    mfDetalElapsed = 0f;
                }
                else
                {
                    Destroy();
                }
                Notify(fRemain);
            }
            else if (mfDetal > 0f && mfDetalElapsed >= mfDetal)
            {
                mfDetalElapsed -= mfDetal;
                Notify(mfTotal - mfElapsed);
            }
        }

        private void Notify(float fRemain)
        {
            if (mkCallback != null)
            {
                mkCallback(fRemain);
            }
            if (mkTimerCallback != null)
            {
                mkTimerCallback(fRemain, this);
            }
        }

        /// <summary>The remaining time as "HH:MM:SS".</summary>
        public string GetFMTRemainTime()
        {
            return GetFMTTime(Remain);
        }

        /// <summary>Milliseconds as "HH:MM:SS".</summary>
        public static string GetFMTTime(float fMs)
        {
            uint uiSec = (uint)Mathf.Max(0f, fMs / 1000f);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", uiSec / 3600, uiSec / 60 % 60, uiSec % 60);
        }

        /// <summary>Milliseconds as "MM:SS".</summary>
        public static string GetFMTTime2(float fMs)
        {
            uint uiSec = (uint)Mathf.Max(0f, fMs / 1000f);
            return string.Format("{0:D2}:{1:D2}", uiSec / 60, uiSec % 60);
        }
    }

    /// <summary>
    /// Holds the running Timers; Game.Update calls Update once a frame with the frame's time.
    /// </summary>
    public class TimerManager
    {
        private static TimerManager sInstance = null;
        private List<Timer> mkTimers = new List<Timer>();

        public static TimerManager GetInstance()
        {
            if (sInstance == null)
            {
                sInstance = new TimerManager();
            }
            return sInstance;
        }

        public void Add(Timer kTimer)
        {
            mkTimers.Add(kTimer);
        }

        public void Remove(Timer kTimer)
        {
            mkTimers.Remove(kTimer);
        }

        /// <summary>Ticks every timer by this frame's time (Time.deltaTime).</summary>
        public void Update()
        {
            float fDeltaMs = Time.deltaTime * 1000f;
            foreach (Timer kTimer in mkTimers.ToArray())
            {
                if (mkTimers.Contains(kTimer))
                {
                    kTimer.Update(fDeltaMs);
                }
            }
        }

        /// <summary>Drops every timer.</summary>
        public void Reset()
        {
            mkTimers.Clear();
        }
    }

    /// <summary>
    /// A countdown in seconds that its owner advances with Update; when it runs out the callback
    /// is called once and the timer is dead until Reset arms it again.
    /// </summary>
    public class SingleTimer
    {
        public delegate void TimerCallback(SingleTimer kTimer);

        protected float mfRemain = 0f;
        protected bool mbDead = true;
        protected TimerCallback mkCallback;
        public object mkUserData;

        public SingleTimer()
        {
        }

        public SingleTimer(TimerCallback kCallback, object kUserData)
        {
            mkCallback = kCallback;
            mkUserData = kUserData;
        }

        public bool IsDead
        {
            get { return mbDead; }
        }

        public virtual void Reset(float fTime)
        {
            mfRemain = fTime;
            mbDead = false;
        }

        public virtual void Update(float fDelta)
        {
            if (mbDead)
            {
                return;
            }
            mfRemain -= fDelta;
            if (mfRemain <= 0f)
            {
                KillForNotify();
            }
        }

        /// <summary>Stops the timer without calling back.</summary>
        public void Kill()
        {
            mbDead = true;
        }

        /// <summary>Stops the timer and calls back as if it had run out.</summary>
        public void KillForNotify()
        {
            mbDead = true;
            if (mkCallback != null)
            {
                mkCallback(this);
            }
        }
    }

    /// <summary>
    /// A SingleTimer that also calls its cycle callback every mfCycle seconds while it runs.
    /// </summary>
    public class CycleCallBackTimer : SingleTimer
    {
        public float mfCycle = 1f;
        private float mfCycleElapsed = 0f;
        private TimerCallback mkCycleCallback;
        public object mkCycleUserData;

        public CycleCallBackTimer(TimerCallback kCallback, object kUserData, TimerCallback kCycleCallback, object kCycleUserData)
            : base(kCallback, kUserData)
        {
            mkCycleCallback = kCycleCallback;
            mkCycleUserData = kCycleUserData;
        }

        public override void Reset(float fTime)
        {
            base.Reset(fTime);
            mfCycleElapsed = 0f;
        }

        public override void Update(float fDelta)
        {
            if (mbDead)
            {
                return;
            }
            mfCycleElapsed += fDelta;
            base.Update(fDelta);
            if (!mbDead && mfCycle > 0f && mfCycleElapsed >= mfCycle)
            {
                mfCycleElapsed -= mfCycle;
                if (mkCycleCallback != null)
                {
                    mkCycleCallback(this);
                }
            }
        }
    }
}
