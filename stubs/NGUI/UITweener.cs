// Stand-in for the widget library: the base of the tweens. An enabled tween waits its delay, raises onStarted, then
// moves its factor from 0 to 1 (or back, when played in reverse) over its duration, one step a frame, and gives each
// eased factor to the tween type. A tween of style Once then disables itself, raises onFinished and sends
// callWhenFinished to eventReceiver; Loop starts over and PingPong turns round.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>When set, maps the eased factor once more.</summary>
	public AnimationCurve animationCurve;
	public float delay;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;
	public OnFinished onStarted;

	float mFactor;
	float mDirection = 1f;
	float mDelayLeft;
	bool mStarted;

	void OnEnable()
	{
		mStarted = false;
		mDelayLeft = delay;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f) return;
			dt = -mDelayLeft;
		}
		if (!mStarted)
		{
			mStarted = true;
			if (onStarted != null) onStarted(this);
		}
		mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 2f - mFactor;
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mDirection = -mDirection;
			}
		}
		if (style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor);
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Sample(mFactor);
		}
	}

	/// <summary>Gives the tween type the value for a factor.</summary>
	void Sample(float factor)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
		else if (method == Method.EaseInOut) val = val - Mathf.Sin(2f * Mathf.PI * val) / (2f * Mathf.PI);
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val);
	}

	protected abstract void OnUpdate(float factor);

	/// <summary>Plays forward (factor toward 1) or in reverse (toward 0) from where the tween is.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mStarted = false;
		mDelayLeft = delay;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction.</summary>
	public void Reset()
	{
		mStarted = false;
		mDelayLeft = delay;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor);
	}

	/// <summary>The tween of that type on the object (added when missing), set to play forward from the start.</summary>
	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T[] found = go.GetComponents<T>();
		T comp = found.Length > 0 ? found[0] : go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.mStarted = false;
		comp.mDelayLeft = comp.delay;
		comp.enabled = true;
		return comp;
	}

	/// <summary>After Prepare and the targets: a tween without duration jumps to its end at once.</summary>
	protected void Launch()
	{
		if (duration > 0f) return;
		Sample(1f);
		enabled = false;
	}
}
