/*
 * Counts game events such as combo hits and times attacked, wrapping each change in begin and end
 * events that subscribers register for on the counter. CounterManager creates the two singletons,
 * which must happen before its Update or ClearAllCounter run, and ticks only the combo counter
 * each frame. The combo counter empties itself when no Add arrives within a two second window. It
 * also tracks the highest count reached and reports each new maximum to the server.
 */
using UnityEngine;

namespace ly
{
    public class Counter
    {
        public enum CounterEvent
        {
            CE_AddBegin,
            CE_AddEnd,
            CE_ReduceBegin,
            CE_ReduceEnd,
            CE_ClearBegin,
            CE_ClearEnd
        }

        public uint Count
        {
            get
            {
                return muiCount;
            }
        }
        protected uint muiCount;

        public Counter()
        {
            mkEventCtrl = new EventCtrlForBindEx<CounterEvent>();
        }

        public virtual void Add(uint uiCount)
        {
            mkEventCtrl.FireEvent(CounterEvent.CE_AddBegin, new CEventUintArgs(uiCount));
            muiCount += uiCount;
            mkEventCtrl.FireEvent(CounterEvent.CE_AddEnd, new CEventUintArgs(uiCount));
        }
        public virtual void Reduce(uint uiCount)
        {
            // The amount taken away is capped at the current count so the unsigned value cannot
            // wrap, e.g. count 3 and Reduce(5) reduces by 3, and both events report 3.
            uint uiReduceCount = (uint)Mathf.Min((int)uiCount, (int)muiCount);
            mkEventCtrl.FireEvent(CounterEvent.CE_ReduceBegin, new CEventUintArgs(uiReduceCount));
            muiCount -= uiReduceCount;
            mkEventCtrl.FireEvent(CounterEvent.CE_ReduceEnd, new CEventUintArgs(uiReduceCount));
        }
        public virtual void Clear()
        {
            mkEventCtrl.FireEvent(CounterEvent.CE_ClearBegin, null);
            muiCount = 0;
            mkEventCtrl.FireEvent(CounterEvent.CE_ClearEnd, null);
        }

        public void RegisterEvent(CounterEvent eEvent, FunctionEncapsulation.FunctionCallback kFunc)
        {
            mkEventCtrl.SubscribeEvent(eEvent, kFunc);
        }
        public void UnRegisterEvent(CounterEvent eEvent, FunctionEncapsulation.FunctionCallback kFunc)
        {
            mkEventCtrl.UnSubscribeEvent(eEvent, kFunc);
        }

        protected EventCtrlForBindEx<CounterEvent> mkEventCtrl;
    }

    public class CounterManager
    {
        public static void InitAllCounter()
        {
            ComboCounter.InitInstance();
            BeattackCounter.InitInstance();
        }

        public static void Update()
        {
            ComboCounter.GetInstance().Update();
        }

        public static void ClearAllCounter()
        {
            ComboCounter.GetInstance().Clear();
            ComboCounter.GetInstance().ClearMaxCount();
            BeattackCounter.GetInstance().Clear();
        }
    }

    public class ComboCounter : Counter
    {
        private static ComboCounter msInstance = null;
        /// <summary>
        /// Seconds left before the combo lapses; refilled to STimeCountMax on each Add.
        /// </summary>
        private float               mfTimeCount;
        private uint                muiMaxCount;

        public uint MaxCount
        {
            get
            {
                return muiMaxCount;
            }
        }
        public const float  STimeCountMax = 2.0f;
        public const float  SAddStep = 0.5f;

        public static void InitInstance()
        {
            msInstance = new ComboCounter();
        }
        public static ComboCounter GetInstance()
        {
            return msInstance;
        }
        private ComboCounter()
        {
            mfTimeCount = STimeCountMax;
            muiCount = 0;
        }
        public override void Add(uint uiCount)
        {
            mfTimeCount = STimeCountMax;
            base.Add(uiCount);
            // The maximum rises with every Add that passes it, so adding one at a time from 4 to 7
            // sends three messages, for 5, 6 and 7.
            if (muiCount > muiMaxCount)
            {
                muiMaxCount = muiCount;
                SendNewMaxCount();
            }
        }
        public void ClearMaxCount()
        {
            muiMaxCount = 0;
        }
        /// <summary>
        /// Resets both counts directly, without firing events or refilling the timer.
        /// </summary>
        public void Begin()
        {
            muiMaxCount = 0;
            muiCount = 0;
        }

        public void Update()
        {
            // The timer runs only while a combo is active; after an Add refills it to 2 seconds, 2
            // seconds of frames without another Add clear the count while the maximum is kept.
            if (muiCount != 0)
            {
                mfTimeCount -= Time.deltaTime;
                if (mfTimeCount <= 0)
                {
                    Clear();
                }
            }
        }

        private void SendNewMaxCount()
        {
            zenvodor.protocol.c2ss.ReqCombineTimesChange kReq = new zenvodor.protocol.c2ss.ReqCombineTimesChange(muiMaxCount);
            Net.NetClient.GetInstance().SendData(kReq.ToBin());
        }
    }

    /// <summary>
    /// Has no time window, so its count changes only through the base Add, Reduce and Clear.
    /// </summary>
    public class BeattackCounter : Counter
    {
        private static BeattackCounter mkInstance = null;
        private BeattackCounter()
        {
            muiCount = 0;
        }
        public static void InitInstance()
        {
            mkInstance = new BeattackCounter();
        }
        public static BeattackCounter GetInstance()
        {
            return mkInstance;
        }
    }
}
