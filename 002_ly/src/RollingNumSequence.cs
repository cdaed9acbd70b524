/*
 * Drives a row of digit wheels that show an integer, one wheel per decimal digit, with index 0 as
 * the ones place. SetNewValue splits the value into digits and clones wheels from the template as
 * the value grows. It then either snaps the wheels at once or works out how many steps each wheel
 * must travel from the previous value and starts a timed roll. Update feeds the shared elapsed
 * time into every rolling wheel each frame until mfSpeedUpdateTime passes. It then snaps the
 * wheels to their final digits, plays the stop clip and calls mkOnPlayEnd. RollIndexSwitch and
 * MyDestroyTick can also end the same roll state and fire the same callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class RollingNumSequence : MonoBehaviour
{
	/// <summary>
	/// Hidden wheel that is cloned for each new digit; its parent, scale and position are copied
	/// onto every clone.
	/// </summary>
	public GameObject mkTemplate;
	public UIGrid mkGrid;
	public float mfSpeedUpdateTime = 1.5f;
	public float mfMaxRollingAngle = 800f;
	public float mfMinRollingAngle = 200f;

	public bool mbIsNeedStep;
	public float mfSpeedUpdateTime_Step = 0.8f;
	public float mfMaxRollingAngle_Step = 100f;
	public float mfMinRollingAngle_Step = 50f;
	public float mfSpeedScale = 1f;
	public List<float> mkAllSpeedScale = new List<float>();
	
	public object mkArgs;
	/// <summary>
	/// Called with this sequence when a roll finishes, whether from the timed end, RollIndexSwitch
	/// or MyDestroyTick.
	/// </summary>
	public OnPlayEndCallback mkOnPlayEnd;
	private UpdateFunc mkUpdateCurrentNum;
	
	private int miCurrentValue;
	/// <summary>
	/// Digits of the current value, least significant first; 150 is stored as 0, 5, 1.
	/// </summary>
	private List<int> mkAllNum = new List<int>();
	/// <summary>
	/// Digits of the value set before the current call, in the same order; the list stays empty
	/// when that value was zero or below.
	/// </summary>
	private List<int> mkAllBeforeNum = new List<int>();
	private List<RollingNumberAnimComponent> mkAllNumComponent = new List<RollingNumberAnimComponent>();
	private int miPlayingIndex = -1;
	private float mfCurrentRollingTime;
	private float mfCurrentRollingTime_Step;
	private bool mbNewNum;
 	/// <summary>
 	/// Last value passed to SetNewValue; each roll distance is measured from it.
 	/// </summary>
 	private int mibeforeAllNum;
	private int mintervalue;
	private List<int> mkAllRollingNum = new List<int>();//处理从后面新的数字转动的num
	private int miHavenDoneRollNum;
	private bool mbAllRolling;//原来的改为全部一起滚动，某一个开始得不到补全的情况，则要其它全部开始滚动。
	private List<int> mkAllNeedRollingNum = new List<int>();//处理0填充，则直接播放无动画的情况。
	private List<bool> mkIsNewBit = new List<bool>();//判断是哪些是新数字
	public AudioClip[] mkSoundClip;
	public AudioSource mkStopSound;
	public AudioClip[] mkStartAndStopClip;

	/// <summary>
	/// Must run before the first SetNewValue: it hides the template so only clones show, and it
	/// takes the stop-sound source from this object.
	/// </summary>
	public void Init()
	{
		mkTemplate.SetActive(false);
		mkStopSound = GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// With bWait2Update false every wheel snaps to its digit; with true the wheels animate from
	/// the previous value.
	/// </summary>
	public void SetNewValue(int iValue, bool bWait2Update)
	{
		miPlayingIndex = -1;
		mkAllSpeedScale.Clear();
		int needDealBitCount = 0;
		int beforeCount = 1;
		if (bWait2Update)
		{
			// Per-place step counts: going from 123 to 150, the loop adds 27 for the ones wheel,
			// then 15 - 12 = 3 for the tens wheel, and stops at 1 - 1 = 0, because every higher
			// place is then equal as well. A value lower than the previous one adds nothing.
			int diff = iValue;
			int before = mibeforeAllNum;//上一次赋值之前的值
			mintervalue = diff - before;
			// A roll is still running, so the new distances are added onto the wheels' queued ones
			// rather than appended.
			if (mbAllRolling)
			{
				int index = 0;
				while (mintervalue > 0)
				{
					if (index >= mkAllNeedRollingNum.Count)
					{
						mkAllNeedRollingNum.Add(mintervalue);
					}
					else
					{
						mkAllNeedRollingNum[index] += mintervalue;
					}
					diff /= 10;
					before /= 10;
					index++;
					mintervalue = diff - before;
				}
			}
			else
			{
				while (mintervalue > 0)
				{
					mkAllNeedRollingNum.Add(mintervalue);
					diff /= 10;
					before /= 10;
					
					mintervalue = diff - before;
				}
			}

			mbAllRolling = true;
		}
		
		mkAllBeforeNum.Clear();
		// Only a positive previous value is split; otherwise mkAllBeforeNum stays empty and every
		// wheel counts as new below.
		if (mibeforeAllNum > 0)
		{
			int beforecopy = mibeforeAllNum;
			while (beforecopy >= 10)
			{
				mkAllBeforeNum.Add(beforecopy % 10);
				beforecopy /= 10;
			}
			mkAllBeforeNum.Add(beforecopy);
		}
		mibeforeAllNum = iValue;
		mkAllNum.Clear();
		mkAllRollingNum.Clear();

		int copy = iValue;
		while (copy >= 10)
		{
			mkAllNum.Add(copy % 10);
			if (bWait2Update)
			{
				mkAllRollingNum.Add(copy % 10);
			}

			copy /= 10;
		}
		mkAllNum.Add(copy);
		if (bWait2Update)
		{
			mkAllRollingNum.Add(copy);
		}
		// Clones one wheel for each digit beyond those already created; when the value shrinks,
		// extra wheels are kept and hidden further down.
		for (int i = mkAllNumComponent.Count; i < mkAllNum.Count; ++i)
		{
			GameObject newObj = Instantiate(mkTemplate) as GameObject;
			// Clone names count down from 20 as the digit index rises.
			newObj.name = string.Format("{0}_{1}", mkTemplate.name, 20-i);
			newObj.SetActive(true);
			newObj.transform.parent = mkTemplate.transform.parent;
			newObj.transform.localScale = mkTemplate.transform.localScale;
			newObj.transform.localPosition = mkTemplate.transform.localPosition;


			RollingNumberAnimComponent animComponent = newObj.GetComponent<RollingNumberAnimComponent>();
			animComponent.enabled = false;
			animComponent.Init();
			mkAllNumComponent.Add(animComponent);
			// Keeps one done flag per created wheel, which RollIndexSwitch uses.
			mkIsNewBit.Add(false);
		}

		// Wheels above the previous value's digit count are reset to 0, so a newly appearing digit
		// rolls up from 0; going from 95 to 150 with three wheels resets wheel 2.
		needDealBitCount = mkAllNumComponent.Count - mkAllBeforeNum.Count;
		beforeCount = mkAllNumComponent.Count - 1;
		while (needDealBitCount > 0)
		{
			mkAllNumComponent[beforeCount].SetToNumber(0);
			beforeCount--;
			needDealBitCount--;
		}

		// Base speed comes from the ones wheel's step count: 27 steps gives 27 * 1000 / 70 ≈ 386,
		// and the value is doubled for values above 9999. With no steps queued it stays 1000.
		float speed = 1000f;

		float mfBeforeAudio = 1000f;

		if (mkAllNeedRollingNum.Count > 0)
		{
            if (iValue > 9999)
            {
                speed = mkAllNeedRollingNum[0] * 2000f / 70f;
            }
            else
            {
                speed = mkAllNeedRollingNum[0] * 1000f / 70f;//speed设置为一次滚动动画总共滚动的基础角度，角度满了后以 最后一次确定下来数字的百分比，比例不变乘以总基础角度获得最后一次的滚动角度。
            }
		}
		mfBeforeAudio = speed;
		// Each rolling wheel takes the current speed, and then the speed for the next wheel is
		// derived. Wheels 1 and 2 get a tenth and a hundredth of the base. Wheels 3 to 5 get the
		// base times the digit two places below them divided by 10. Any further wheel gets a tenth
		// of the one before it.
		for (int i = 0; i < mkAllNumComponent.Count; i++)
		{
			RollingNumberAnimComponent comp = mkAllNumComponent[i];
		    comp.RollLowCallBack = RollIndexSwitch;
			if (i >= mkAllNum.Count)
			{
				comp.gameObject.SetActive(false);
				continue;
			}
		    comp.gameObject.SetActive(true);
			if (!bWait2Update)
			{
				comp.SetToNumber(mkAllNum[i]);
				comp.enabled = false;
				continue;
			}

			// Only wheels with a queued distance start rolling; higher wheels keep the digit they
			// show.
			if (mkAllNeedRollingNum.Count > i )
			{
				comp.SetToNeedNumberAndIndex(mkAllNeedRollingNum[i],i);
				comp.miStop2Num = mkAllNum[i];
                if (mkSoundClip != null && i < mkSoundClip.Length)
                {
                    comp.mkSound.clip = mkSoundClip[i];
                }
				ly.EffectManager.InitSound(mkStopSound);
				mkStopSound.clip = mkStartAndStopClip[0];
				if(!ly.GlobalSettings.GetInstance().Mute)
					mkStopSound.Play();
				// Both timers restart for every started wheel, so adding value mid-roll stretches
				// the roll to a full mfSpeedUpdateTime from now.
				mfCurrentRollingTime = 0;
				mfCurrentRollingTime_Step = 0;
				comp.Reset(false);
				comp.mfRotSpeed = speed;
				float dif = 0.5f;
				if (i == 2)
				{
					dif = mkAllNum[i - 1] / 10.0f;
					speed = mfBeforeAudio * dif;
				}
				else if (i == 3)
				{
					dif = mkAllNum[i - 1] / 10.0f;
					speed = mfBeforeAudio * dif;
				}
				else if (i == 4)
				{
					dif = mkAllNum[i - 1] / 10.0f;
					speed = mfBeforeAudio * dif;
				}
				else
				{
					speed *= 0.1f;
				}
			}
		}

		// Re-lays out the grid after wheels are shown or hidden.
		mkGrid.Reposition();
		miCurrentValue = iValue;
		if (bWait2Update)
		{
			// Makes UpdateRollingIndex begin at index 0 on its next call.
			mbNewNum = true;
		}
	}

	void Update()
	{
		UpdateQuickRolling();
	}

	void UpdateQuickRolling()
	{
		//用时间控制方式更新
		if (mbAllRolling)                                           
		{
			// Elapsed time is shared: every rolling wheel receives the same mfHavenRollTime and
			// turns it into an angle itself. Time.deltaTime is used here without mfSpeedScale.
			if (mfCurrentRollingTime < mfSpeedUpdateTime)
			{
				mfCurrentRollingTime += Time.deltaTime;
				for (int i = 0; i < mkAllNeedRollingNum.Count; i++)
				{
					RollingNumberAnimComponent comp = mkAllNumComponent[i];
					comp.mfHavenRollTime = mfCurrentRollingTime;
					comp.mbStartRollOK = true;
				}
				
			}
			else
			{
				// Time is up: each rolling wheel snaps to its final digit and is disabled, so any
				// angle still left to travel is dropped.
				for (int i = 0; i < mkAllNeedRollingNum.Count; i++)
				{
					
					RollingNumberAnimComponent comp = mkAllNumComponent[i];
					comp.SetToNumber(mkAllNum[i]);
					comp.mfHavenRollAngle = 0;
					comp.mfHavenRollTime = 0;
					comp.mbStartRollOK = false;
					comp.mbRollDone = true;
					comp.enabled = false;
					ly.EffectManager.InitSound(mkStopSound);
					mkStopSound.clip = mkStartAndStopClip[1];
					if(!ly.GlobalSettings.GetInstance().Mute)
					{
						mkStopSound.Play();
					}
				}
				// Clearing this state makes the next SetNewValue append fresh distances instead of
				// adding to these; disabling the component stops further Update calls.
				mfCurrentRollingTime = 0;
				mbAllRolling = false;
				mkAllNeedRollingNum.Clear();
				mkIsNewBit.Clear();
				miHavenDoneRollNum = 0;
				enabled = false;
				if (mkOnPlayEnd != null)
				{
					mkOnPlayEnd(this);
				}
			}
		}
	}

	/// <summary>
	/// Ramps each rolling wheel's speed from the max to the min step angle, both scaled by
	/// mfSpeedScale, over mfSpeedUpdateTime_Step. The timer advances once per wheel on each call.
	/// Once that time has passed, it clears mkUpdateCurrentNum and marks the wheels ready to stop.
	/// </summary>
	void UpdateRollingSpeed()
	{
		float mfSpeed = 0;
		for (int i = 0; i < mkAllNeedRollingNum.Count; i++)
		{
			RollingNumberAnimComponent comp = mkAllNumComponent[i];
			if (mfCurrentRollingTime_Step < mfSpeedUpdateTime_Step)
			{
				mfSpeed = Mathf.Lerp(mfMaxRollingAngle_Step * mfSpeedScale, 
						mfMinRollingAngle_Step * mfSpeedScale, 
						mfCurrentRollingTime_Step / mfSpeedUpdateTime_Step);
				comp.mfRotSpeed = mfSpeed;
				mfSpeed *= 0.1f;
				mfCurrentRollingTime_Step += GetDeltaTime();
			}
			else
			{
				mkUpdateCurrentNum = null;

				comp.mbIsReadyStop = true;
			}
		}
	}

	float GetDeltaTime()
	{
		return Time.deltaTime * mfSpeedScale;
	}

	/// <summary>
	/// Steps miPlayingIndex through the rolling wheels: right after a new value it starts at 0, and
	/// otherwise it moves up by one. Past the last wheel it ends playback and calls mkOnPlayEnd.
	/// Otherwise it gives that wheel its target digit, clears both timers and restarts it without
	/// resetting its rotation.
	/// </summary>
	void UpdateRollingIndex()
	{
		if (mbNewNum)
		{
			mbNewNum = false;
			miPlayingIndex = 0;
		}
		else
		{	
			++miPlayingIndex;
		}


		if (miPlayingIndex >= mkAllNeedRollingNum.Count)
		{
			//all roll complete
			miPlayingIndex = -1;
			enabled = false;
			mkUpdateCurrentNum = null;
			if (mkOnPlayEnd != null)
			{
				mkOnPlayEnd(this);
			}
		}
		else
		{
			RollingNumberAnimComponent comp = mkAllNumComponent[miPlayingIndex];
			comp.miStop2Num = mkAllNum[miPlayingIndex];
			mfCurrentRollingTime = 0;
			mfCurrentRollingTime_Step = 0;
			mkUpdateCurrentNum = UpdateQuickRolling;
			comp.Reset(false);
		}
	}

	//当低位转完后其余高位数也执行转动-play所有转动从低到高
	void RollIndexSwitch(RollingNumberAnimComponent caller, int upordown, int index)
	{
		// The reporting wheel, matched by its index, snaps to its final digit and is flagged done
		// in mkIsNewBit; an index past the end of the flag list is not flagged.
		for (int i = 0; i < mkAllNeedRollingNum.Count; i++)
		{
			if (index == i)
			{
				RollingNumberAnimComponent comp = mkAllNumComponent[i];
				comp.SetToNumber(mkAllNum[i]);
				comp.mfHavenRollAngle = 0;
				comp.enabled = false;
				if (index < mkIsNewBit.Count)
				{
					mkIsNewBit[index] = true;
				}
			}

		}

		// Counts the done flags for places 0 through index; the count exceeds index only when all
		// of those places are done.
		int newBug = 0;
		for (int i = 0; i < index + 1; i++)
		{
			if (i < mkIsNewBit.Count)
			{
				if (mkIsNewBit[i])
				{
					newBug++;
				}
			}
			
		}
		// When every position up to index is done, the next higher wheel speeds up tenfold;
		// the top wheel has no higher wheel to speed up.
		if (newBug > index && index + 1 < mkAllNumComponent.Count)
		{
			RollingNumberAnimComponent comp = mkAllNumComponent[index + 1];
			comp.mfRotSpeed *= 10;
		}

		// Each call counts one finished wheel. When the count reaches the number of rolling
		// wheels, the roll state is cleared and mkOnPlayEnd fires, as at the timed end.
		miHavenDoneRollNum++;
		if (miHavenDoneRollNum == mkAllNeedRollingNum.Count)
		{
			mbAllRolling = false;
			
			mkAllNeedRollingNum.Clear();
			mkIsNewBit.Clear();
			miHavenDoneRollNum = 0;
			enabled = false;
			if (mkOnPlayEnd != null)
			{
				mkOnPlayEnd(this);
			}
		}
	}

	/// <summary>
	/// Ends the roll once remainTime is zero or below; unlike the timed end, it leaves the wheels
	/// at whatever angle they hold and keeps mkIsNewBit.
	/// </summary>
	public void MyDestroyTick(float remainTime)
	{
		if (remainTime > 0.0f)
		{
			return;
		}
		mbAllRolling = false;
		
		mkAllNeedRollingNum.Clear();
		miHavenDoneRollNum = 0;
		enabled = false;
		if (mkOnPlayEnd != null)
		{
			mkOnPlayEnd(this);
		}

	}
	
	public delegate void OnPlayEndCallback(RollingNumSequence kCaller);
	private delegate void UpdateFunc();
}
