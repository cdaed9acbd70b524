using UnityEngine;

/// <summary>
/// Picture shown in the scene on the renderer of its object (a title, a VIP or boss mark, an NPC notice): it shows
/// the texture it is given, at Scale times the size the object had.
/// </summary>
public class Sprite3D : MonoBehaviour
{
    private float mScale = 1f;
    private bool mSizeKept = false;
    private Vector3 mSize = Vector3.one;

    void Awake()
    {
        KeepSize();
    }

    private void KeepSize()
    {
        if (!mSizeKept)
        {
            mSizeKept = true;
            mSize = transform.localScale;
        }
    }

    private Renderer Render
    {
        get { return GetComponent<Renderer>(); }
    }

    public float Scale
    {
        get { return mScale; }
        set
        {
            KeepSize();
            mScale = value;
            transform.localScale = mSize * mScale;
        }
    }

    public Texture MainTexture
    {
        get
        {
            Renderer r = Render;
            return null == r ? null : r.material.mainTexture;
        }
        set
        {
            Renderer r = Render;
            if (null != r)
            {
                r.material.mainTexture = value;
            }
        }
    }

    public bool RenderEnable
    {
        get
        {
            Renderer r = Render;
            return null != r && r.enabled;
        }
        set
        {
            Renderer r = Render;
            if (null != r)
            {
                r.enabled = value;
            }
        }
    }

    /// <summary>
    /// Shows the texture; no texture hides the picture.
    /// </summary>
    public void SetTexute(Texture tex)
    {
        MainTexture = tex;
        RenderEnable = null != tex;
    }
}
