using UnityEngine;

/// <summary>
/// Takes the widget selection when shown, and reports through OnSelectedCallback whenever the selection moves out
/// of this object and the objects under it (false) or back into them (true); a tap elsewhere thus closes a popup,
/// while a tap on its own buttons does not.
/// </summary>
public class UIAutoHide : MonoBehaviour
{
    public delegate void deleOnSelected(bool selected);

    public deleOnSelected OnSelectedCallback = null;

    private bool mSelected = false;

    void OnEnable()
    {
        UICamera.selectedObject = gameObject;
        mSelected = true;
    }

    void Update()
    {
        GameObject sel = UICamera.selectedObject;
        bool inside = null != sel && sel.transform.IsChildOf(transform);
        if (inside != mSelected)
        {
            mSelected = inside;
            if (OnSelectedCallback != null)
            {
                OnSelectedCallback(inside);
            }
        }
    }
}
