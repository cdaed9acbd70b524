/*
 * Captures one camera render into a Texture2D on request. BeginRender resets a frame counter and
 * enables the component, which starts off disabled. OnPreRender counts calls and, on the second,
 * reads the active render texture into a new texture, passes it to mkOnRenderEnd and disables the
 * component again.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraPhoto : MonoBehaviour 
{
    [HideInInspector]
    public delOnRenderEnd mkOnRenderEnd;
    [HideInInspector]
    public object mkArgs;

    private int mkRenderCount = 0;

    void Awake()
    {
        enabled = false;
    }

    public void BeginRender()
    {
        mkRenderCount = 0;
        enabled = true;
    }

    void OnPreRender()
    {
        // BeginRender resets the count, so each capture waits one frame before it reads the
        // render.
        ++mkRenderCount;

        if (mkRenderCount < 2)
        {
            // 渲染结果可能不会立即生效，需要等1帧
            return;
        }

        RenderToTex();
    }


    void RenderToTex()
    {
        // The size is read from RenderTexture.active, so a render texture must be active when
        // OnPreRender reaches this point.
        int iWidth = RenderTexture.active.width;
        int iHeight = RenderTexture.active.height;

        Texture2D tex = new Texture2D(iWidth, iHeight);
        tex.ReadPixels(new Rect(0, 0, iWidth, iHeight), 0, 0);
        tex.Apply();

        if (mkOnRenderEnd != null)
            mkOnRenderEnd(this, tex);

        enabled = false;
    }

    public delegate void delOnRenderEnd(CameraPhoto kRT, Texture2D kTexture);
}
