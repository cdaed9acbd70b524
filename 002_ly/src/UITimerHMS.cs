/*
 * Counts a remaining time down in DateTime ticks and shows it as hours, minutes and seconds on the
 * UILabel on the same object. Reset sets the time and enables the component. Each Update subtracts
 * the wall-clock ticks elapsed since the last frame. At zero or below, TimerDead stops the
 * component and calls the callback. OnEnable moves the tick base to now, so time spent paused or
 * disabled is never subtracted.
 */
using System;
using UnityEngine;
using ly.Maths;

[RequireComponent(typeof(UILabel))]
public class UITimerHMS : MonoBehaviour
{
	public delegate void OnTimerDeadCB(UITimerHMS kCaller);

	/// <summary>
	/// DateTime ticks per second (10,000,000), so 1.5 seconds becomes 15,000,000 ticks.
	/// </summary>
	const long SSec2Nanosec = 10000000;
	const double SNanosec2Sec = 1e-7;

	public string StrFomat = "{0:D2}:{1:D2}:{2:D2}";
	private UILabel mkText;
	private TimeTraslateHMS mkTimeTranslate = new TimeTraslateHMS();
	private long mlLastTick = 0;
	public long mlRemainTime = 0;
	private UInt32 muiLastRemainTimeInSec = 0;
	public OnTimerDeadCB mkTimerDeadCB = null;

	static public UITimerHMS Get(GameObject go)
	{
		UITimerHMS kRet = go.GetComponent<UITimerHMS>();
		if (kRet == null)
		{
			kRet = go.AddComponent<UITimerHMS>();
		}
		return kRet;
	}

	void Awake()
	{
		mkText = this.GetComponent<UILabel>();
	}

	void TimerDead()
	{
		mlRemainTime = 0;
		enabled = false;
		if (mkTimerDeadCB != null)
		{
			mkTimerDeadCB(this);
		}
	}

	public void Reset(float fTimeInSecond)
	{
		if (!enabled)
		{
			enabled = true;
		}
		mlLastTick = DateTime.Now.Ticks;
		mlRemainTime = (long)((double)fTimeInSecond * SSec2Nanosec);
		// An impossible last value makes UpdateTime always rewrite the label after a reset, even
		// if the whole-second value matches the old one.
		muiLastRemainTimeInSec = UInt32.MaxValue;
		UpdateTime();
	}

	public void Pause(bool bPause)
	{
		enabled = (!bPause);
	}

	void OnEnable()
	{
		mlLastTick = DateTime.Now.Ticks;
	}

	void UpdateTime()
	{
		// Truncates toward zero: 25,000,000 ticks gives 2.5, shown as 2 seconds.
		UInt32 uiTimeInSec = (UInt32)((double)mlRemainTime * SNanosec2Sec);
		if (uiTimeInSec != muiLastRemainTimeInSec)
		{
			muiLastRemainTimeInSec = uiTimeInSec;
			mkTimeTranslate.InitBySecond(muiLastRemainTimeInSec);
			mkText.text = String.Format(StrFomat, mkTimeTranslate.Hour, mkTimeTranslate.Minute, mkTimeTranslate.Second);
		}
	}

	void Update()
	{
		long lCurrentTick = DateTime.Now.Ticks;
		long lDeltaTick = 0;
		// If the clock moves backwards, the elapsed time counts as zero, so the remaining time
		// never grows.
		if (lCurrentTick >= mlLastTick)
		{
			lDeltaTick = lCurrentTick - mlLastTick;
		}
		else
		{
			lDeltaTick = 0;
		}
		mlRemainTime -= lDeltaTick;
		if (mlRemainTime <= 0)
		{
			TimerDead();
		}
		// Runs after TimerDead too, so a finished timer shows all zeros.
		UpdateTime();
		mlLastTick = lCurrentTick;
	}
}
