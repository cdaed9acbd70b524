/*
 * Runs the lifetime of one skill effect object. Init sets its ID, duration and owning
 * SkillEffectCtrl. Each Update then either counts down a pause or advances the elapsed time,
 * firing delayed enable options until the duration passes. At the end a local effect is destroyed,
 * while any other effect is deactivated and its destroy callbacks run. OnDestroy also unregisters
 * the ID from the owner and runs the callbacks, and a flag keeps them to one run. Pause options
 * disable their targets during a pause and then restore their saved state.
 */
using UnityEngine;
using ly;
using System.Collections.Generic;

public class AttackInstanceShareData
{
    /// <summary>
    /// Starts true; AttackInstanceComponent reads it at the start of each hit batch and passes it
    /// to EndMakeDamage.
    /// </summary>
    public bool mbIsFirstHit = true;
    public sbyte mbDir;
}
public class EffectBaseComponent : MonoBehaviour
{
    /// <summary>
    /// Sets the target's enabled state once, the first time elapsed time reaches the delay;
    /// mbActive then stays false.
    /// </summary>
    private class MonoEnableOption
    {
        private float mfDelayTime;
        private MonoBehaviour mkTarget;
        private bool mbEnable;
        public bool mbActive=true;

        public MonoEnableOption(MonoBehaviour kTarget,bool bEnable,float fDelayTime)
        {
            mkTarget = kTarget;
            mbEnable = bEnable;
            mfDelayTime = fDelayTime;
        }


        public void Update(float fCurrentTime)
        {
            if (mbActive&&fCurrentTime >= mfDelayTime)
            {
                mkTarget.enabled = mbEnable;
                mbActive = false;
            }
        }
    }
    private class MonoPauseOption
    {
        private MonoBehaviour mkTarget;
        private bool mbSaveEnable;

        public MonoPauseOption(MonoBehaviour kTarget)
        {
            mkTarget = kTarget;
            // Replaced at each pause, so resuming restores the state the target had when that
            // pause began.
            mbSaveEnable = mkTarget.enabled;
        }

        public void Pause(bool mbPause)
        {
            if (mbPause)
            {
                mbSaveEnable = mkTarget.enabled;
                mkTarget.enabled = false;
            }
            else
            {
                mkTarget.enabled = mbSaveEnable;
            }
        }
    }
    public delegate void OnDestroyCallback(EffectBaseComponent kCaller);
    public bool IsPause
    {
        get
        {
            return mfPauseTime > 0.0f;
        }
    }

    //访问用的
    private uint mID;
    public uint ID { get { return mID; } }
    //时间计数
    public float mfTimeCount;
    public float mfElapseTime;

    //暂停计时器 大于 0 的时候 就是暂停状态
    private float mfPauseTime;

    List<MonoEnableOption> mkEnableOptionList = new List<MonoEnableOption>();
    List<MonoPauseOption> mkPauseOptionList = new List<MonoPauseOption>();
    List<ParamBindFunction> mkDestroyCallback = new List<ParamBindFunction>();

    public AttackInstanceComponent mkAttackInstanceComponent;
    public AttackInstanceShareData mkShareData;

    SkillEffectCtrl mkSkillEffectCtrl;
    // Use this for initialization
    void Start()
    {

    }

    public void Init(uint uiID, float fTimeCount, SkillEffectCtrl kOwner,AttackInstanceShareData kShareData)
    {
        mkShareData = kShareData;
        mID = uiID;
        mfTimeCount = fTimeCount;
        mfElapseTime = 0.0f;
        mkSkillEffectCtrl = kOwner;
        //去除Pause
        mfPauseTime = 0.0f;
        //先刷新一下 免得摄像机没有捕捉到
        Update();
    }

    /// <summary>
    /// Stops destroy callbacks from running twice when a deactivated effect is later destroyed.
    /// </summary>
    bool mbIsDestroyCalled=false;
    void OnDestroy()
    {
        mkSkillEffectCtrl.RemoveSkillEffect(mID);
        CallDestroyCB();
    }

    void CallDestroyCB()
    {
        if(!mbIsDestroyCalled)
        {
            foreach (ParamBindFunction kCallback in mkDestroyCallback)
            {
                kCallback.Call();
            }
            mbIsDestroyCalled = true;
        }
    }
    public void Pause(float fTime)
    {
        // Non-positive times are ignored. A new pause during a pause only replaces the remaining
        // time, so the saved states are not overwritten by the targets' disabled state.
        if (fTime > 0.0f)
        {
            bool bWasPaused = IsPause;
            mfPauseTime = fTime;
            if (!bWasPaused)
            foreach (MonoPauseOption kOption in mkPauseOptionList)
            {
                kOption.Pause(true);
            }
        }
    }

    public void AddMonoEnableOption(MonoBehaviour kTarget, bool bEnable, float fDelayTime)
    {
        mkEnableOptionList.Add(new MonoEnableOption(kTarget, bEnable, fDelayTime));
    }

    public void AddMonoPauseOption(MonoBehaviour kTarget)
    {
        mkPauseOptionList.Add(new MonoPauseOption(kTarget));
    }

    public void AddDestroyCallback(ParamBindFunction kCallback)
    {
        mkDestroyCallback.Add(kCallback);
    }

    public void ClearDestroyCallback()
    {
        mkDestroyCallback.Clear();
    }

    void Update()
    {
        //暂停计时大于0, 就是暂停
        if(mfPauseTime>0.0f)
        {
            // Elapsed time is frozen while paused, so the pause lengthens the effect's life.
            mfPauseTime -= Time.deltaTime;
            if(mfPauseTime<=0.0f)
            {
                foreach (MonoPauseOption kOption in mkPauseOptionList)
                {
                    kOption.Pause(false);
                }
            }
        }
        else
        {
            // Checked before advancing; e.g. duration 1.0 with 0.3 s frames fires options at 0,
            // 0.3, 0.6 and 0.9, then ends when elapsed is 1.2.
            if (mfElapseTime <= mfTimeCount)
            {
                foreach (MonoEnableOption kOption in mkEnableOptionList)
                {
                    kOption.Update(mfElapseTime);
                }
                mfElapseTime += Time.deltaTime;
            }
            else
            {
                if (mkSkillEffectCtrl.mbIsLocalEffect == true)
                {
                    Destroy(gameObject);
                }
                else
                {
                    // Callbacks run now, and the flag stops OnDestroy from repeating them.
                    gameObject.SetActive(false);
                    CallDestroyCB();
                }
            }
        }
    }
}
