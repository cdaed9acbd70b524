/*
 * Handles drag-aware items. ItemParam carries an item's group, id, index, lock state and a
 * callback value. UIMyDragObject forwards press, drag, release and wheel input to up to two
 * UIMyScrollPanel targets and reports each event through optional delegates. On the first drag of
 * a press it picks a horizontal or vertical gesture; with LimitScrollDir set, it suppresses the
 * other axis. It hands the gesture's summed delta to ScrollPage on release.
 */
using UnityEngine;


/// <summary>
/// Serializable item identity and state. Copy overwrites all five fields from p, so p must not be
/// null.
/// </summary>
[System.Serializable]
public class ItemParam
{
    public byte group       = 0;
    public uint id          = 0;
    public ushort index     = 0;
    public bool locked      = true;

    public int  callbackVar1= -1;

    public void Copy(ItemParam p)
    {
        this.group          = p.group;
        this.id             = p.id;
        this.index          = p.index;
        this.locked         = p.locked;
        this.callbackVar1   = p.callbackVar1;
    }
}

public class UIMyDragObject : UIDragObject
{
    // The group an item belongs to (Param.group).
    public enum dragGroup
    {
        E_BAG,
    }

    public delegate void deleOnPress(UIMyDragObject caller,bool press);
    public delegate void deleOnClick(UIMyDragObject caller);
    public delegate void deleOnDrag(UIMyDragObject caller, Vector2 delta);
    public delegate void deleOnDrop(UIMyDragObject caller, UIMyDragObject drop);
    
    public deleOnPress OnPressCallBack                  = null;
    public deleOnClick OnClickCallBack                  = null;
    public deleOnDrag  OnDragCallBack                   = null;
    public deleOnPress OnSelectCallBack                 = null;
    public deleOnDrop  OnDropCallback                   = null;
    public deleOnClick OnPanelChangeCallback            = null;

    public object CommonParam                           = null;

    public ItemParam Param                              = new ItemParam();

    // variable
    private UIMyScrollPanel.EScrollType mGuessScrollType    = UIMyScrollPanel.EScrollType.EST_None;     // 滚动方式
    /// <summary>
    /// Set on press so that the first OnDrag after it picks the scroll direction.
    /// </summary>
    private bool mbFirstDrag                                = false;                                    // 第1次拖拽行为标识
    private bool mbDraged                                   = false;                                    // 已经拖拽过标识
 
    private UIMyScrollPanel sp                              = null;                                     // 滚动中心
    private UIMyScrollPanel sp2                             = null;                                     // 滚动中心

    public Transform ScrollTarget1;                                                                     // 对应滚动的目标
    public Transform ScrollTarget2;                                                                     // 对应滚动的目标

    /// <summary>
    /// Assigning a non-null target also caches its UIMyScrollPanel, the same lookup Awake does for
    /// targets set in the inspector.
    /// </summary>
    public Transform Target
    {
        get { return ScrollTarget1; }
        set
        {
            ScrollTarget1 = value;
            if (null != ScrollTarget1)
            {
                sp = ScrollTarget1.GetComponent<UIMyScrollPanel>();
            }
        }
    }
    public Transform Target2
    {
        get { return ScrollTarget2; }
        set
        {
            ScrollTarget2 = value;
            if (null != ScrollTarget2)
            {
                sp2 = ScrollTarget2.GetComponent<UIMyScrollPanel>();
            }
        }
    }

    /// <summary>
    /// Static, so setting it true makes every instance ignore drags.
    /// </summary>
    public static bool mCanDragSwitch = false;

    // dataParams
    public Vector3 Size = Vector3.one;

    public bool HasDraged
    {
        get { return mbDraged; }
    }

    Vector2 delta = Vector2.zero;
    Vector2 deltaInScreen = Vector2.zero;

    public bool LimitScrollDir = true;

    public void Awake()
    {
        if (null != ScrollTarget1)
        {
            sp = ScrollTarget1.GetComponent<UIMyScrollPanel>();
        }

        if (null != ScrollTarget2)
        {
            sp2 = ScrollTarget2.GetComponent<UIMyScrollPanel>();
        }

        // Size is the size of the widget bounds under this transform, measured relative to it.
        Bounds b = global::NGUIMath.CalculateRelativeWidgetBounds(this.transform);
        Size = b.size;
    }

    UIPanel mWatchPanel = null;
    public void SetWatchPanle(UIPanel panel)
    {
        mWatchPanel = panel;
    }


    /// <summary>
    /// Fires OnPanelChangeCallback after each frame in which the watched panel changed. Nothing
    /// fires until SetWatchPanle gives it a panel.
    /// </summary>
    protected void LateUpdate()
    {
        if (OnPanelChangeCallback != null && mWatchPanel != null && this.mWatchPanel.changedLastFrame)
        {
            OnPanelChangeCallback(this);
        }        
    }
    
    /// <summary>
    /// A press clears the accumulated delta and arms direction detection. The release hands the
    /// gesture's total delta to each panel's ScrollPage before forwarding the release itself.
    /// </summary>
    public void OnPress(bool press)
    {
        if (press)
        {
            delta = Vector2.zero;
            mbFirstDrag = true;
            mbDraged = false;
            if (null != sp)
            {
                sp.OnPress(press);                   
            }
            if (null != sp2)
            { 
                sp2.OnPress(press);
            }
        }
        else
        {
            if (null != sp)
            {
                sp.ScrollPage(delta);
                sp.OnPress(press);
            }
            if (null != sp2)
            {
                sp2.ScrollPage(delta);
                sp2.OnPress(press);
            }
        }
        // callback
        if (OnPressCallBack != null)
        {
            OnPressCallBack(this, press);
        }
    }

    public void OnClick()
    {
        if (OnClickCallBack != null)
        {
            OnClickCallBack(this);
        }
    }

    public void OnSelect(bool value)
    {
        if (OnSelectCallBack != null)
        {
            OnSelectCallBack(this,value);
        }    
    }

    // 解决与cardscroll的冲突
    public void OnDrag(Vector2 del)
    {
        if (mCanDragSwitch )
        {
            return;
        }

        // The first drag after a press fixes the direction for the rest of the gesture: horizontal
        // when |x| >= |y|, so a tie counts as horizontal.
        if (mbFirstDrag)
        {
            mbFirstDrag = false;
            mbDraged = true;
            // 行为推测
            if (Mathf.Abs(del.x) >= Mathf.Abs(del.y))
            {
                mGuessScrollType = UIMyScrollPanel.EScrollType.EST_Horizontal;
            }
            else
            {
                mGuessScrollType = UIMyScrollPanel.EScrollType.EST_Vertical;
            }
        }

        // With LimitScrollDir set, the other axis is zeroed. A first delta of (5, -3) picks
        // horizontal, and a later delta of (2, 4) then arrives as (2, 0).
        if (LimitScrollDir)
        {
            if (mGuessScrollType == UIMyScrollPanel.EScrollType.EST_Horizontal)
            {
                del.y = 0f;
                deltaInScreen.y = 0f;
            }
            else if (mGuessScrollType == UIMyScrollPanel.EScrollType.EST_Vertical)
            {
                del.x = 0f;
                deltaInScreen.x = 0f;
            }
        }        

        // 滚动组件
        if (null != sp)
        {
            sp.OnDrag(del);
        }
        if (null != sp2)
        {
            sp2.OnDrag(del);
        }

        // The accumulated delta holds the clamped values, so ScrollPage on release only sees
        // movement along the chosen axis.
        delta += del;
        if (OnDragCallBack != null)
        {
            OnDragCallBack(this,del);
        }
    }

    public void OnDrop(GameObject obj)
    {
        // The callback gets obj's UIMyDragObject, or null when obj has none.
        UIMyDragObject comp = obj.GetComponent<UIMyDragObject>();
        if (OnDropCallback != null)
        {
            OnDropCallback(this,comp);
        }
    }

    // 滚动
    public void OnScroll(float s)
    {
        // Wheel input reaches both panels with no direction limit.
        if (null != sp)
        {
            sp.OnScroll(s);
        }
        if (null != sp2)
        {
            sp2.OnScroll(s);
        }
    }
}
