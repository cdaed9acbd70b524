using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the legacy Animation of a model by hand: the owner (Actor, preview, test) hands in the
/// time step each frame with SetDeltaTime, the current state's time runs on by it, the effect
/// triggers of the model's EffectOptionComponent fire when their frame is passed, and a callback
/// registered with RegisterPlayEnd runs once when a non-looping state reaches its end.
/// </summary>
public class AnimationController : MonoBehaviour
{
	public delegate void PlayEndCallBack(System.Object kArgs);

	// Trigger frames are counted at this rate.
	const float SFrameRate = 30.0f;

	EffectOptionComponent mkEffectComponent = null;
	AnimationState mkCurrentState = null;
	bool mbPlaying = false;
	bool mbPause = false;
	bool mbShowEffects = true;
	List<EffectTrigger> mkTriggers = new List<EffectTrigger>();
	PlayEndCallBack mkPlayEnd = null;
	System.Object mkPlayEndArgs = null;

	public EffectOptionComponent EffectComponent { get { return mkEffectComponent; } }

	public AnimationState CurrentState { get { return mkCurrentState; } }

	public bool ShowEffects
	{
		get { return mbShowEffects; }
		set { mbShowEffects = value; }
	}

	public void Init()
	{
		mkTriggers.Clear();
		mkEffectComponent = GetComponent<EffectOptionComponent>();
		if (mkEffectComponent != null)
		{
			mkEffectComponent.RegisterTriggerCB = RegisterTrigger;
			mkEffectComponent.Init();
		}
	}

	void RegisterTrigger(EffectTrigger kTrigger)
	{
		mkTriggers.Add(kTrigger);
	}

	public AnimationState GetCurrentAnimation()
	{
		return mkCurrentState;
	}

	public void PlayAnimation(AnimationState kState)
	{
		if (kState == null)
		{
			return;
		}
		_SetCurrent(kState);
		animation.Play(kState.name);
	}

	public void CrossfadeAnimation(AnimationState kState, float fFadeTime)
	{
		if (kState == null)
		{
			return;
		}
		_SetCurrent(kState);
		animation.CrossFade(kState.name, fFadeTime);
	}

	void _SetCurrent(AnimationState kState)
	{
		// A new state drops the end callback of the one before it.
		mkPlayEnd = null;
		mkPlayEndArgs = null;
		mkCurrentState = kState;
		mbPlaying = true;
	}

	public bool IsPlaying()
	{
		return mkCurrentState != null && mbPlaying;
	}

	public bool IsPlaying(AnimationState kState)
	{
		return kState != null && kState == mkCurrentState && mbPlaying;
	}

	public bool IsPlaying(string strName)
	{
		return mkCurrentState != null && mbPlaying && mkCurrentState.name == strName;
	}

	public void Pause(bool bPause)
	{
		mbPause = bPause;
		if (mkEffectComponent != null)
		{
			mkEffectComponent.PauseEffects(bPause);
		}
	}

	public void SetAnimationTime(float fTime)
	{
		if (mkCurrentState != null)
		{
			mkCurrentState.time = fTime;
		}
	}

	public void RegisterPlayEnd(PlayEndCallBack kCallBack, System.Object kArgs)
	{
		mkPlayEnd = kCallBack;
		mkPlayEndArgs = kArgs;
	}

	public void ClearEffects()
	{
		if (mkEffectComponent != null)
		{
			mkEffectComponent.ClearOldEffects();
		}
	}

	public void SetDeltaTime(float fDeltaTime)
	{
		if (mbPause || !mbPlaying || mkCurrentState == null)
		{
			return;
		}
		AnimationState kState = mkCurrentState;
		float fLast = kState.time;
		float fNow = fLast + fDeltaTime * kState.speed;
		float fLength = kState.length;
		bool bLoop = kState.wrapMode == WrapMode.Loop || kState.wrapMode == WrapMode.PingPong;
		bool bEnd = !bLoop && fNow >= fLength;
		if (bEnd && kState.wrapMode != WrapMode.ClampForever)
		{
			fNow = fLength;
		}
		_FireTriggers(kState, fLast, fNow, fLength, bLoop);
		kState.time = (bLoop && fLength > 0.0f && fNow >= fLength) ? fNow % fLength : fNow;

		if (bEnd && kState.wrapMode != WrapMode.ClampForever)
		{
			mbPlaying = false;
			PlayEndCallBack kCallBack = mkPlayEnd;
			System.Object kArgs = mkPlayEndArgs;
			mkPlayEnd = null;
			mkPlayEndArgs = null;
			if (kCallBack != null)
			{
				kCallBack(kArgs);
			}
		}
	}

	void _FireTriggers(AnimationState kState, float fLast, float fNow, float fLength, bool bLoop)
	{
		if (mkEffectComponent == null || !mbShowEffects || fNow <= fLast)
		{
			return;
		}
		foreach (EffectTrigger kTrigger in mkTriggers.ToArray())
		{
			if (kTrigger.SimulateAnimation == null || kTrigger.SimulateAnimation.name != kState.name)
			{
				continue;
			}
			float fAt = kTrigger.Frame / SFrameRate;
			bool bHit = fAt >= fLast && fAt < fNow;
			// A looping state that wraps passes the frames again from the start.
			if (!bHit && bLoop && fLength > 0.0f && fNow >= fLength)
			{
				bHit = fAt >= fLast - fLength && fAt < fNow - fLength;
			}
			if (bHit)
			{
				mkEffectComponent.OnFrameHit(kTrigger);
			}
		}
	}
}
