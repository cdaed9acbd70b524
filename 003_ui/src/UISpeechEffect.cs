using UnityEngine;

/// <summary>
/// Sweep drawn over a sprite while a voice message plays: every Cooldown seconds the fill grows by Padding, and
/// starts again from Padding once full. Stop shows the whole sprite again.
/// </summary>
public class UISpeechEffect : MonoBehaviour
{
    public UISprite Target  = null;
    public float Cooldown   = 0.2f;     // 每步的时间
    public float Padding    = 0.25f;    // 每步增加的填充

    private bool mPlaying   = false;
    private float mTime     = 0f;

    /// <summary>
    /// The effect of the object (added when it has none), aimed at the object's sprite.
    /// </summary>
    public static UISpeechEffect Get(GameObject go)
    {
        UISpeechEffect effect = go.GetComponent<UISpeechEffect>();
        if (null == effect)
        {
            effect = go.AddComponent<UISpeechEffect>();
        }
        if (null == effect.Target)
        {
            effect.Target = go.GetComponent<UISprite>();
        }
        return effect;
    }

    public void Play()
    {
        mPlaying = true;
        mTime = 0f;
        Target.fillAmount = Padding;
    }

    public void Stop()
    {
        mPlaying = false;
        Target.fillAmount = 1f;
    }

    void Update()
    {
        if (!mPlaying || null == Target)
        {
            return;
        }
        mTime += Time.deltaTime;
        while (mTime >= Cooldown && Cooldown > 0f)
        {
            mTime -= Cooldown;
            float fill = Target.fillAmount + Padding;
            Target.fillAmount = fill > 1f + 0.0001f ? Padding : fill;
        }
    }
}
