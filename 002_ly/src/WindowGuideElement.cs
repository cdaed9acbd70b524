/*
 * Makes a guide element that shows and hides itself and reports clicks on its buttons through
 * mkOnClick. Show hooks OnClick to the buttons found under its own transform and under each
 * ButtonGroup root. Hide removes those handlers, and mbRegistered makes sure they are added only
 * once between a Show and a Hide. Every click path ends in DoClick, which passes this element to
 * the callback.
 */
using ly;
using UnityEngine;

public class WindowGuideElement : MonoBehaviour
{
    /// <summary>
    /// Receives the element that was clicked, so a single handler can serve many elements.
    /// </summary>
    public delegate void OnClickFunc(WindowGuideElement kCaller);

    /// <summary>
    /// Extra roots that are scanned for buttons besides this object's own transform.
    /// </summary>
    public Transform[] ButtonGroup;

    private bool mbShow;

    /// <summary>
    /// Stops repeated Show calls from adding OnClick a second time, which would fire the callback
    /// twice for each click.
    /// </summary>
    private bool mbRegistered;

    public WindowGuideElement.OnClickFunc mkOnClick;

    public DBWindowGuide.ElementInfo mkDBElementInfo;

    public void Init(DBWindowGuide.ElementInfo kInfo)
    {
        this.mkDBElementInfo = kInfo;
    }

    public void Show()
    {
        // Unity's overloaded null check lets a destroyed object return quietly here.
        if (base.gameObject == null)
        {
            return;
        }
        this.mbShow = true;
        base.gameObject.SetActive(true);
        if (!this.mbRegistered)
        {
            this.RegisteEvents(base.transform);
            if (this.ButtonGroup != null)
            {
                Transform[] buttonGroup = this.ButtonGroup;
                for (int i = 0; i < buttonGroup.Length; i++)
                {
                    Transform kTrans = buttonGroup[i];
                    this.RegisteEvents(kTrans);
                }
            }
            this.mbRegistered = true;
        }
    }

    public void Hide()
    {
        if (base.gameObject == null)
        {
            return;
        }
        base.gameObject.SetActive(false);
        // Handlers are removed only after a Show. A Hide with no Show before it just deactivates
        // the object.
        if (this.mbShow)
        {
            this.mbShow = false;
            if (this.mbRegistered)
            {
                this.UnregisterEvents(base.transform);
                if (this.ButtonGroup != null)
                {
                    Transform[] buttonGroup = this.ButtonGroup;
                    for (int i = 0; i < buttonGroup.Length; i++)
                    {
                        Transform kTrans = buttonGroup[i];
                        this.UnregisterEvents(kTrans);
                    }
                }
                this.mbRegistered = false;
            }
        }
    }

    private void OnDestroy()
    {
    }

    private void RegisteEvents(Transform kTrans)
    {
        // Skips null entries in ButtonGroup.
        if (kTrans != null)
        {
            this.RecursiveRegister(kTrans);
        }
    }
    /// <summary>
    /// A depth-first walk that stops at the first node carrying a UIButton (checked first) or a
    /// UIImageButton. That node gets one subscription, and its children are not searched.
    /// </summary>
    private void RecursiveRegister(Transform kTrans)
    {
        UIButton component = kTrans.GetComponent<UIButton>();
        if (component != null)
        {
            component.mOnClickBtn += this.OnClick;
            return;
        }
        UIImageButton component2 = kTrans.GetComponent<UIImageButton>();
        if (component2 != null)
        {
            component2.mOnClickBtn += this.OnClick;
            return;
        }
        for (int i = 0; i < kTrans.childCount; i++)
        {
            this.RecursiveRegister(kTrans.GetChild(i));
        }
    }

    private void UnregisterEvents(Transform kTrans)
    {
        if (kTrans != null)
        {
            this.UnrecursiveRegister(kTrans);
        }
    }

    /// <summary>
    /// Walks the same path as RecursiveRegister, so each removal matches an earlier addition.
    /// </summary>
    private void UnrecursiveRegister(Transform kTrans)
    {
        UIButton component = kTrans.GetComponent<UIButton>();
        if (component != null)
        {
            component.mOnClickBtn -= this.OnClick;
            return;
        }
        UIImageButton component2 = kTrans.GetComponent<UIImageButton>();
        if (component2 != null)
        {
            component2.mOnClickBtn -= this.OnClick;
            return;
        }
        for (int i = 0; i < kTrans.childCount; i++)
        {
            this.UnrecursiveRegister(kTrans.GetChild(i));
        }
    }

    public void OnClick()
    {
        this.DoClick();
    }

    /// <summary>
    /// Both overloads ignore the caller and go through the same callback path as OnClick.
    /// </summary>
    public void OnClickEx(UIButton kCaller)
    {
        this.DoClick();
    }

    public void OnClickEx(UIImageButton kCaller)
    {
        this.DoClick();
    }

    private void DoClick()
    {
        // A click does nothing while no callback is set.
        if (this.mkOnClick != null)
        {
            this.mkOnClick(this);
        }
    }
}
