//------------------------------------------------------------------------------------------
//bloom效果
//------------------------------------------------------------------------------------------
using UnityEngine;

public class Bloom : PPEffectBase
{
    public bool IsDebug;
    public float bloomThreshhold = 0.7f;
    /// <summary>
    /// The source-alpha mask weight is private and fixed at 0.45, so the Inspector never shows it.
    /// </summary>
    private float useSrcAlphaAsMask = 0.45f;
    public float bloomIntensity = 0.3f;
    public Color bloomColor = new Color(0.9f,0.8f,0.4f,1.0f);

    private Material mMatBrightFilter;
    private Material mMatBlur;
    private Material mMatVignette;
    private Material mMatLensflare;
    private Material mMatAddStuff;
    private Material mMatBloomAndDOF;

    void Awake()
    {
        // Awake turns the component off, so OnRender returns false and leaves in_rt untouched
        // until another script sets enabled to true.
        enabled = false;
    }


    void Start()
    {
        Shader curShader = Shader.Find("Hidden/BrightPassFilterShader");
        mMatBrightFilter = new Material(curShader);

        curShader = Shader.Find("Hidden/GaussianBlur");
        mMatBlur = new Material(curShader);

        curShader = Shader.Find("Hidden/AddStuff");
        mMatAddStuff = new Material(curShader);
    }

    public override bool OnRender()
    {
        if (!enabled)
        {
            return false;
        }
        RenderTexture inTexture = in_rt;

        // Both buffers are a quarter of the source size using integer division, so a 1920x1080
        // input gives 480x270 buffers.
        int rtW = inTexture.width / 4;
        int rtH = inTexture.height / 4;
        RenderTexture buffer = RenderTexture.GetTemporary(rtW, rtH, 0);

        RenderTexture buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0);

        //精简视屏
        Graphics.Blit(inTexture, buffer);

        //临界值处理
		mMatBrightFilter.SetVector("threshhold", new Vector4(bloomThreshhold, 1.0f / (1.0f - bloomThreshhold), 0.0f, 0.0f));
        // The threshold vector set just above also carries 1/(1-threshold). For 0.7 this is about
        // 3.33, and a threshold of 1.0 divides by zero.
        mMatBrightFilter.SetFloat("useSrcAlphaAsMask", useSrcAlphaAsMask);
        mMatBrightFilter.SetColor("bloomColor", bloomColor);
		Graphics.Blit(buffer, buffer2, mMatBrightFilter);

        //高斯模糊
		mMatBlur.SetVector("offsets", new Vector4(1.0f / buffer.width, 1.0f / buffer.height, 0.0f, 0.0f));
		// The offsets are one texel of the quarter-size buffer, so each blur step covers about
		// four source pixels. The blurred result goes back into buffer, so buffer2 is free again.
		Graphics.Blit (buffer2, buffer, mMatBlur);

        if(IsDebug)
        {
            // In debug mode the blurred bright pass replaces the scene in in_rt, which makes only
            // the bloom visible.
            Graphics.Blit(buffer, in_rt);
        }
        else
        {
            //add
            mMatAddStuff.SetFloat("intensity", bloomIntensity);
            // The composite is written into in_rt itself and not into out_rt.
            Graphics.Blit(buffer, in_rt, mMatAddStuff);
        }


        // Both temporaries come from the pool each frame, so they must be released on every path
        // through the method.
        RenderTexture.ReleaseTemporary(buffer);
        RenderTexture.ReleaseTemporary(buffer2);
        
       
        // Returning false tells PPEffectCtrl not to swap buffers. The next effect then reads
        // in_rt, which now holds the bloomed image.
        return false;
    }

}
