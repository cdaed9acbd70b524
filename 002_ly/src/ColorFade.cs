/*
 * Tints a hierarchy's renderers to Color, fades them back to their own colors over mTimeDelay
 * seconds, then restores them and removes itself. Start takes, for each renderer, the first of
 * _Emission, _Color or _TintColor its material has, and saves the original color. The renderer,
 * property and color go into three parallel lists that share one index. Renderers that have none
 * of these properties are left alone. Each frame lerps RGB from Color toward the saved value and
 * keeps the saved alpha.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorFade:MonoBehaviour
{
    public Color Color;
    public float mTimeDelay = 0.7f;

    /// <summary>
    /// Zero when the delay is 0.001 or less, which pins the fade factor at zero.
    /// </summary>
    private float mTimeDelayInv;
    private float mTime;

    string[] mColorProps = { "_Emission", "_Color", "_TintColor" };
    List<Color> mColorBK = new List<Color>();
    List<Renderer> mRenderBK = new List<Renderer>();
    List<string> mPropBK = new List<string>();
    private void FadeColor()
    {
        // e.g. mTimeDelay 0.7 and mTime 0.35 give K 0.5, halfway between Color and the saved
        // color.
        float K = mTime * mTimeDelayInv;
        if (mColorBK.Count == 0)
            return;
        for (int i = 0; i < mRenderBK.Count; ++i)
        {
            Color c = new Color(0, 0, 0, 0);
            c.r = Mathf.Lerp(Color.r, mColorBK[i].r, K);
            c.g = Mathf.Lerp(Color.g, mColorBK[i].g, K);
            c.b = Mathf.Lerp(Color.b, mColorBK[i].b, K);
            c.a = mColorBK[i].a;
            Renderer render = mRenderBK[i];
            if (render != null)
            {
                // Each renderer is written through the property it matched in Start.
                render.material.SetColor(mPropBK[i], c);
            }
        }
    }

    private void RestoreColor()
    {
        if (mColorBK.Count == 0)
            return;
        //恢复颜色
        for (int i = 0; i < mRenderBK.Count; ++i)
        {
            Renderer render = mRenderBK[i];
            if (render != null)
            {
                render.material.SetColor(mPropBK[i], mColorBK[i]);
            }
        }
    }
    
    public void Reset()
    {
        mTime = 0.0f;
        // Unlike Start, a delay of 0.001 or less leaves the old reciprocal in place.
        if (mTimeDelay > 0.001f)
        {
            mTimeDelayInv = 1.0f / mTimeDelay;
        }
        FadeColor();
    }

    private void Start()
    {
        //备份颜色
        mTime = 0;
        if (mTimeDelay > 0.001f)
        {
            mTimeDelayInv = 1.0f / mTimeDelay;
        }
        else
        {
            mTimeDelayInv = 0.0f;
        }

        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        List<Renderer> tmpRender = new List<Renderer>();

        foreach (Renderer render in renders)
        {
            for (int i = 0; i < mColorProps.Length; ++i)
            {
                if (render.material.HasProperty(mColorProps[i]))
                {
                    Color c = render.material.GetColor(mColorProps[i]);
                    mColorBK.Add(c);
                    mRenderBK.Add(render);
                    mPropBK.Add(mColorProps[i]);
                    render.material.SetColor(mColorProps[i], Color);
                    break;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The exact saved colors are written back because the last lerp may stop short of 1.
        if (mTime > mTimeDelay)
        {
            RestoreColor();
            Destroy(this);
            return;
        }

        mTime += Time.deltaTime;
        FadeColor();
    }
}
