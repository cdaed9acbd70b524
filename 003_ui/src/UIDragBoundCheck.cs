using UnityEngine;

/// <summary>
/// Watches the content of the panel above it and reports through mOnReachBound when the view comes to the top of
/// the content (ERT_TOP) or to its bottom (ERT_BOTTOM). Only changes after the first frame are reported.
/// </summary>
public class UIDragBoundCheck : MonoBehaviour
{
    public enum EReachType
    {
        ERT_NONE,
        ERT_TOP,
        ERT_BOTTOM,
    }

    public delegate void OnReachBound(EReachType type);

    public OnReachBound mOnReachBound = null;

    private bool mChecked = false;
    private EReachType mLast = EReachType.ERT_NONE;

    void LateUpdate()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (null == panel)
        {
            return;
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(panel.transform);
        Vector4 clip = panel.clipRange;
        EReachType now = EReachType.ERT_NONE;
        if (b.size.y > 0f)
        {
            if (b.max.y <= clip.y + clip.w * 0.5f)
            {
                now = EReachType.ERT_TOP;
            }
            else if (b.min.y >= clip.y - clip.w * 0.5f)
            {
                now = EReachType.ERT_BOTTOM;
            }
        }
        bool report = mChecked && now != mLast && now != EReachType.ERT_NONE;
        mChecked = true;
        mLast = now;
        if (report && mOnReachBound != null)
        {
            mOnReachBound(now);
        }
    }
}
