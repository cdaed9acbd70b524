using UnityEngine;

/// <summary>
/// Shows one model through the preview camera it sits on. Handing it a model replaces (and destroys) the one before
/// and reports the new one through OnLoadFinishCallback; a drag turns the model about its up axis unless rotating
/// is switched off.
/// </summary>
public class UIPreviewTexture : MonoBehaviour
{
    public delegate void deleOnLoadFinish(GameObject obj);

    public deleOnLoadFinish OnLoadFinishCallback = null;

    public GameObject mGameObject   = null;     // 展示的模型
    public bool HasLoaded           = false;    // 已有模型
    public float RotateSpeed        = 1f;       // 每单位拖拽旋转的角度

    private bool mEnableRotate      = true;

    /// <summary>
    /// The model itself, without the replacing and reporting of SetGameObject.
    /// </summary>
    public GameObject TargetObject
    {
        get { return mGameObject; }
        set { mGameObject = value; }
    }

    public void SetGameObject(GameObject go)
    {
        if (null != mGameObject && mGameObject != go)
        {
            Destroy(mGameObject);
        }
        mGameObject = go;
        HasLoaded = null != go;
        if (OnLoadFinishCallback != null)
        {
            OnLoadFinishCallback(go);
        }
    }

    public void EnableRotate(bool enable)
    {
        mEnableRotate = enable;
    }

    void OnDrag(Vector2 delta)
    {
        if (mEnableRotate && null != mGameObject)
        {
            mGameObject.transform.Rotate(Vector3.up, -delta.x * RotateSpeed);
        }
    }
}
