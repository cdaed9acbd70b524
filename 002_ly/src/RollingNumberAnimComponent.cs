/*
 * Rotates one digit wheel about a chosen local axis, with miNumCount faces per turn. In smooth
 * mode the owner writes mfHavenRollTime each frame, and UpdateCurAngle turns that time into an
 * angle along a travel distance set by SetToNeedNumberAndIndex. While doing so it plays a tick
 * sound as the wheel passes faces. In step mode the wheel advances face by face at mfRotSpeed,
 * pausing mfPauseTime between faces, and halts on miStop2Num once mbIsReadyStop is set.
 * SetToNumber snaps the wheel to a face and makes that face the start point for the next roll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ly;

public class RollingNumberAnimComponent : MonoBehaviour
{
    [HideInInspector]public RollingNumberAnimComponent.RollingAxis meRollingAxis;
	[HideInInspector]public float mfRotSpeed = 30f;
    [HideInInspector]
    public int miNumCount = 10;				//num count
    [HideInInspector]
    public float mfPauseTime;			//the pause time each roll
    [HideInInspector]
    public bool mbIsReadyStop;
    [HideInInspector]
    public float mfCurAngle;				//the now angle
    [HideInInspector]
    public float mfHavenRollAngle;
    [HideInInspector]
    public int miStop2Num;
    [HideInInspector]
    public bool mbRollByStep;
    [HideInInspector]
    public bool mbIsPlaying;
    [HideInInspector]
    public float mfNeedRollTime = 1.5f;
    protected float mfStepLength = 360f;				//angle of per step
    protected float StopTimeCount;
    public RollingNumberAnimComponent.deleRollLowValue RollLowCallBack;
    private int miNeedRollNum;
    private float mfNeedStopAngle;
    private int miRollindex;
    public bool mbStartRollOK;
    public bool mbRollDone = true;//滚动完全部的。在比赛场游戏中判断双卡换算翻倍特效触发。
    private float mfBeforeStopAngle;
    public float mfHavenRollTime;
    public AudioSource mkSound;
    private float mfAudioAngle;
    private float mfCurAllAngle;//这里记录的是所有角度，意义为+2转换的时候，在这之前缓存的一次不变的转动角度.
    void Start()
    {
        this.Reset(true);
    }

    /// <summary>
    /// Step length comes from the face count, so 360 / 10 gives 36 degrees; until this runs it
    /// stays 360, so Init must come before SetToNumber or any rolling.
    /// </summary>
    public void Init()
    {
        mfStepLength = 360f / miNumCount;
        mfHavenRollTime = 0;
        mbStartRollOK = false;
        mbRollDone = true;
        mfBeforeStopAngle = 0;
        Debug.Log("tmk Init mfHavenRollTime:" + mfHavenRollTime);
        mkSound = gameObject.GetComponent<AudioSource>();
        ly.EffectManager.InitSound(mkSound);
    }
	
	public void SetAudioClip(AudioClip kClip)
	{
		mkSound.clip = kClip;
	}

    /// <summary>
    /// Reset(true) wraps the angle into 0..360 and reapplies it. In both cases the wheel is
    /// re-enabled and pending coroutines stop, so an earlier WaitForUpdate pause cannot re-enable
    /// it later.
    /// </summary>
    public void Reset(bool bResetRot)
    {
        if (bResetRot)
        {
            mfCurAngle = Mathf.Repeat(mfCurAngle, 360);
            UpdateAngle(mfCurAngle);
        }
        mbIsReadyStop = false;
        enabled = true;
        mbIsPlaying = true;
        StopAllCoroutines();
    }

    public void SetToNumber(int iNum)
    {
        // Values at or above miNumCount are ignored and leave the wheel unchanged.
        if (iNum >= miNumCount)
        {
            return;
        }
        mbRollDone = true;
        miStop2Num = iNum;
        mfCurAngle = iNum * mfStepLength;
        // The snapped angle becomes both start points for the next timed roll.
        mfBeforeStopAngle = mfCurAngle;
        mfCurAllAngle = mfCurAngle;
        UpdateAngle(mfCurAngle);

    }

    //the index let one eventhandle know it was called from which set to num call.
    public void SetToNeedNumberAndIndex(int iNum, int index)
    {
        // Travel in degrees: 27 steps at 36 degrees is 972.
        miNeedRollNum = iNum;
        mfNeedStopAngle = miNeedRollNum * mfStepLength;
        // If a timed roll is already running, the new travel starts from the accumulated angle
        // reached so far rather than from the last snapped digit.
        if (mbStartRollOK)
        {
            mbRollDone = false;
        }
        if (!mbRollDone)
        {
            mfBeforeStopAngle = mfCurAllAngle;
        }
        miRollindex = index;
    }

    void Update()
    {
        if (mbRollByStep)
        {
            DoUpdateByStep();
            return;
        }
        DoUpdateSmooth();
    }

    void DoUpdateSmooth()
    {
        UpdateCurAngle();
        UpdateAngle(mfCurAngle);
    }

    void DoUpdateByStep()
    {
        if (mbIsReadyStop) // stop at now num
        {
            // An out-of-range stop digit freezes the wheel without applying the angle.
            if (miStop2Num >= miNumCount)
            {
                return;
            }

            // At each face boundary the wheel halts. If that face is not miStop2Num, it resumes
            // after mfPauseTime, so it keeps stepping until it lands on the stop digit.
            if (Update2NextNum())
            {
                enabled = false;
                //to make it natural, play sub roll to next.
                float stopAngle = miStop2Num * mfStepLength;
                if (Mathf.Abs(mfCurAngle - stopAngle) > 0.0001f)
                {
                    StartCoroutine(WaitForUpdate());   
                }
                else
                {
                    mbIsPlaying = false;
                }
            }
        }
        else // not stop, normal rolling
        {
            if (Update2NextNum())
            {
                enabled = false;
                StartCoroutine(WaitForUpdate());
            }
        }
        UpdateAngle(mfCurAngle);
    }

    /// <summary>
    /// Turns Update back on after the pause so stepping continues.
    /// </summary>
    IEnumerator WaitForUpdate()
    {
        yield return new WaitForSeconds(mfPauseTime);
        enabled = true;
    }

    protected bool Update2NextNum()
    {
        // Worked step: at 50 degrees with 36-degree faces the next boundary is 72. When a frame's
        // advance passes 72, the angle is clamped there and then wrapped.
        float next2RawAngle = ((int)(mfCurAngle / mfStepLength) + 1) * mfStepLength;
        mfCurAngle += mfRotSpeed * Time.deltaTime;
        bool isNext = mfCurAngle >= next2RawAngle;
        if (isNext)
        {
            mfCurAngle = next2RawAngle;
            mfCurAngle = Mathf.Repeat(mfCurAngle, 360);
        }
        return isNext;
    }

    protected void UpdateCurAngleFromTime()
    {
    }

    /// <summary>
    /// Runs only while the owner has set mbStartRollOK. The angle grows linearly through
    /// mfNeedStopAngle by the fraction mfHavenRollTime / mfNeedRollTime. With both times at 1.5
    /// seconds, the wheel covers its full travel just as the owner's timer ends.
    /// </summary>
    protected void UpdateCurAngle()
    {
        if (mbStartRollOK)
        {
            if (!mbRollDone)//还没开始第二次滚动前用累计角度，开始后用记录下来的开始转动滚动的角度作为起点。
            {
                 mfCurAngle = mfCurAllAngle + mfNeedStopAngle * mfHavenRollTime / mfNeedRollTime;//开始下一次转动的角度计算：已经转了的时间占总需转动的百分比*每一次转角度所得，加上开始时前面已经转动的所有角度
            }
            else
            {
                mfCurAngle = mfBeforeStopAngle + mfNeedStopAngle * mfHavenRollTime / mfNeedRollTime;
            }
            mfCurAllAngle = mfBeforeStopAngle + mfNeedStopAngle * mfHavenRollTime / mfNeedRollTime;//累计角度值，游戏中：双卡换算转动之前单位角度的积累。
            mfCurAngle = Mathf.Repeat(mfCurAngle, 360);
            // Ticks follow mfHavenRollAngle, which is driven by mfRotSpeed and not by the
            // time-based angle. At about 386 per second with 36-degree faces, a tick plays roughly
            // ten times a second, and none plays while muted.
            mfHavenRollAngle += mfRotSpeed * Time.deltaTime;
            if (Mathf.Abs(mfAudioAngle - mfHavenRollAngle) > mfStepLength && !ly.GlobalSettings.GetInstance().Mute)
            {
                mkSound.Play();
                mfAudioAngle = mfHavenRollAngle;
            }
        }
    }

    /// <summary>
    /// Writes the angle into one Euler component; the Inv axes negate it, and an unlisted enum
    /// value leaves the rotation as it is.
    /// </summary>
    protected void UpdateAngle(float fAngle)
    {
        switch (meRollingAxis)
        {
            case RollingAxis.RA_X:
                transform.localRotation = Quaternion.Euler(fAngle, 0, 0);
                break;
            case RollingAxis.RA_Y:
                {
                    transform.localRotation = Quaternion.Euler(0, fAngle, 0);
                }
                break;
            case RollingAxis.RA_Z:
                transform.localRotation = Quaternion.Euler(0, 0, fAngle);
                break;
            case RollingAxis.RA_InvX:
                transform.localRotation = Quaternion.Euler(-fAngle, 0, 0);
                break;
            case RollingAxis.RA_InvY:
                {
                    transform.localRotation = Quaternion.Euler(0, -fAngle, 0);
                }
                break;
            case RollingAxis.RA_InvZ:
                transform.localRotation = Quaternion.Euler(0, 0, -fAngle);
                break;
            default:
                break;
        }
    }

    public enum RollingAxis
    {
        RA_X,
        RA_Y,
        RA_Z,
        RA_InvX,
        RA_InvY,
        RA_InvZ
    }

    public delegate void deleRollLowValue(RollingNumberAnimComponent caller, int upordown, int index);
}
