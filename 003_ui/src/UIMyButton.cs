/*
 * Extends UIButton so that click, hover and press each run the base behaviour first and then an
 * optional delegate. The delegate receives this button, plus the hover or press state where there
 * is one. Callers can read IntParam, FloatParam, StringParam, BoolParam and Param from the caller
 * to tell buttons apart.
 */
using UnityEngine;

public class UIMyButton : UIButton
{
    // 各标识
    public int  IntParam          = 0;
    public float FloatParam        = 0f;
    public string StringParam       = string.Empty;
    public bool BoolParam         = false;

    public ItemParam Param          = new ItemParam();

    // 回调
    public deleOnClickButton OnClickCallBack  = null;
    public deleOnHoverButton OnHoverCallBack  = null;
    public deleOnPressButton OnPressCallBack  = null;

    public delegate void deleOnClickButton(UIMyButton caller);
    public delegate void deleOnHoverButton(UIMyButton caller,bool isHover);
    public delegate void deleOnPressButton(UIMyButton caller,bool isPress);

    // 相关回调
    public void OnClick()
    {
        base.OnClick();
        // 回调
        if (OnClickCallBack != null)
        {
            OnClickCallBack(this);
        }
    }

    public override void OnHover(bool isOver)
    {
        base.OnHover(isOver);

        // 回调
        if (OnHoverCallBack != null)
        {
            OnHoverCallBack(this,isOver);
        }
    }

    public override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        // 回调
        if (OnPressCallBack != null)
        {
            OnPressCallBack(this,isPressed);
        }
    }
}
