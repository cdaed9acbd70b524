/*
 * Chains every PPEffectBase on this GameObject inside OnRenderImage, alternating between the
 * source texture and one temporary of the same size. Each effect reads in_rt and writes out_rt. An
 * effect that returns true flips the index so the next one reads its output, while false keeps the
 * same input. Whichever buffer is current at the end is copied to dest.
 */
using UnityEngine;

public class PPEffectCtrl : MonoBehaviour 
{
    PPEffectBase[] PPEffects;

    // Use this for initialization
    void Start()
    {
        enabled = false;
        // The effect list is captured once here, so effects added later are not included.
        PPEffects = GetComponents<PPEffectBase>();    
    }

    public bool CheckSupport()
    {
        bool temp = true;
        if (!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures ||
            SystemInfo.graphicsShaderLevel < 20)
        {
            temp = false;
        }        
        return temp;
    }
    
    void Update()
    {
    }

    private RenderTexture[] mBuffers = new RenderTexture[2];
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        RenderTexture tempRT = RenderTexture.GetTemporary(src.width, src.height);

        mBuffers[0] = src;
        mBuffers[1] = tempRT;

        int index = 0;

        for (int i = 0; i < PPEffects.Length; ++i)
        {
            PPEffectBase temp = PPEffects[i];
            if (temp == null)
                continue;
            temp.in_rt = mBuffers[index];
            temp.out_rt = mBuffers[1 - index];

            if(temp.OnRender())
            {
                // For example, Bloom returning false keeps index 0, and a base pass returning true
                // moves it to 1, so dest gets tempRT.
                index = 1 - index;
            }
        }
        Graphics.Blit(mBuffers[index], dest);

        RenderTexture.ReleaseTemporary(tempRT);
    }
}
