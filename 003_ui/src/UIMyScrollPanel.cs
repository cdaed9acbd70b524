using UnityEngine;

/// <summary>
/// Content of pages laid side by side (or one under the other), one page as wide (or high) as the view of the panel
/// above it. A drag moves the content; on release it springs to its page. A drag released past TurnDistance turns
/// the page, and every page change is reported through OnPageChangeCallBack.
/// </summary>
public class UIMyScrollPanel : MonoBehaviour
{
    public enum EScrollType
    {
        EST_None,
        EST_Horizontal,
        EST_Vertical,
    }

    public delegate void DelegateOnPageChange(ushort page);

    public DelegateOnPageChange OnPageChangeCallBack = null;

    public EScrollType ScrollType   = EScrollType.EST_Horizontal;
    public int PageNum              = 1;                // 页数
    public float TurnDistance       = 50f;              // 翻页所需的拖拽距离

    private ushort mPage            = 0;
    private bool mPressed           = false;
    private bool mOriginKept        = false;
    private Vector3 mOrigin         = Vector3.zero;     // 第0页的位置

    /// <summary>
    /// Setting the page moves the content there at once and reports nothing.
    /// </summary>
    public ushort Page
    {
        get { return mPage; }
        set
        {
            mPage = value;
            SpringPosition sp = GetSpring(false);
            if (null != sp)
            {
                sp.enabled = false;
            }
            transform.localPosition = PagePosition(mPage);
        }
    }

    void Awake()
    {
        KeepOrigin();
    }

    private void KeepOrigin()
    {
        if (!mOriginKept)
        {
            mOriginKept = true;
            mOrigin = transform.localPosition;
        }
    }

    /// <summary>
    /// The view of the first panel above: its clip width for horizontal pages, its height for vertical ones.
    /// </summary>
    private float PageSize
    {
        get
        {
            UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
            if (null == panel)
            {
                return 0f;
            }
            return ScrollType == EScrollType.EST_Vertical ? panel.clipRange.w : panel.clipRange.z;
        }
    }

    private Vector3 PagePosition(ushort page)
    {
        KeepOrigin();
        Vector3 pos = mOrigin;
        if (ScrollType == EScrollType.EST_Horizontal)
        {
            pos.x -= page * PageSize;
        }
        else if (ScrollType == EScrollType.EST_Vertical)
        {
            pos.y += page * PageSize;
        }
        return pos;
    }

    private SpringPosition GetSpring(bool create)
    {
        SpringPosition[] springs = GetComponents<SpringPosition>();
        if (springs.Length > 0)
        {
            return springs[0];
        }
        return create ? gameObject.AddComponent<SpringPosition>() : null;
    }

    private void SpringToPage()
    {
        SpringPosition sp = GetSpring(true);
        sp.target = PagePosition(mPage);
        sp.worldSpace = false;
        sp.enabled = true;
    }

    /// <summary>
    /// Pages outside 0 .. PageNum - 1 are clamped. The callback runs only when the page changes.
    /// </summary>
    public void ScrollToPage(ushort page)
    {
        int last = Mathf.Max(PageNum - 1, 0);
        if (page > last)
        {
            page = (ushort)last;
        }
        bool changed = page != mPage;
        mPage = page;
        SpringToPage();
        if (changed && OnPageChangeCallBack != null)
        {
            OnPageChangeCallBack(mPage);
        }
    }

    public void NextPage()
    {
        if (mPage + 1 < PageNum)
        {
            ScrollToPage((ushort)(mPage + 1));
        }
    }

    public void PreviousPage()
    {
        if (mPage > 0)
        {
            ScrollToPage((ushort)(mPage - 1));
        }
    }

    /// <summary>
    /// Turns the page for the whole drag of a gesture: dragging left (or up) shows the next page.
    /// </summary>
    public void ScrollPage(Vector2 delta)
    {
        float move = 0f;
        if (ScrollType == EScrollType.EST_Horizontal)
        {
            move = -delta.x;
        }
        else if (ScrollType == EScrollType.EST_Vertical)
        {
            move = delta.y;
        }

        if (move > TurnDistance)
        {
            NextPage();
        }
        else if (move < -TurnDistance)
        {
            PreviousPage();
        }
    }

    public void OnPress(bool press)
    {
        mPressed = press;
        if (press)
        {
            SpringPosition sp = GetSpring(false);
            if (null != sp)
            {
                sp.enabled = false;
            }
        }
        else
        {
            SpringToPage();
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (!mPressed)
        {
            return;
        }
        Vector3 pos = transform.localPosition;
        if (ScrollType == EScrollType.EST_Horizontal)
        {
            pos.x += delta.x;
        }
        else if (ScrollType == EScrollType.EST_Vertical)
        {
            pos.y += delta.y;
        }
        transform.localPosition = pos;
    }

    /// <summary>
    /// The wheel turns one page: forward (positive) goes back a page.
    /// </summary>
    public void OnScroll(float delta)
    {
        if (delta > 0f)
        {
            PreviousPage();
        }
        else if (delta < 0f)
        {
            NextPage();
        }
    }
}
