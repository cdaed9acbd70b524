/*
 * Plays the ready sound, then runs three chained scale tweens whose durations come from the
 * fields.
 */
using UnityEngine;

public class ReadyEffect : MonoBehaviour
{

    AudioClip ReadySound;

    public float mFightTime = 0.2f;

    public float mSwordTime = 0.2f;

    public float mLightTime = 0.2f;

    void Start()
    {
        ReadySound = Resources.Load("UI/Sound/fight/ready_go") as AudioClip;
        NGUITools.PlaySound(ReadySound);

        // The target is the current scale, so the tweens change no scale and only mark time before
        // the next callback.
        TweenScale tween = TweenScale.Begin(this.gameObject, mSwordTime, this.transform.localScale);
        tween.onFinished = OnSwordFinish;
    }

    void Update()
    {

    }



    /// <summary>
    /// Starts the next tween when the first one ends.
    /// </summary>
    void OnSwordFinish(UITweener tw)
    {
        TweenScale tween = TweenScale.Begin(this.gameObject, mLightTime, this.transform.localScale);
        tween.onFinished = OnFightFinish;
    }
    void OnFightFinish(UITweener tw)
    {
        TweenScale tween = TweenScale.Begin(this.gameObject, mLightTime, this.transform.localScale);

    }
}
