/*
 * Default pass that copies in_rt into out_rt and returns true, meaning the output lives in out_rt.
 */
using UnityEngine;

public class PPEffectBase : MonoBehaviour
{
    [HideInInspector]
    public RenderTexture in_rt;
    [HideInInspector]
    public RenderTexture out_rt;
    public virtual bool OnRender()
    {
        Graphics.Blit(in_rt, out_rt);
        return true;
    }
}
