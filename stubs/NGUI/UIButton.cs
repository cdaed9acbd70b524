// Stand-in for the widget library: a button. A tap (OnClick, see UICamera) raises the click delegates that our copy
// of the library added (mOnClickBtn, mOnClickBtnEx, with a free Param for the caller). isEnabled switches the button's
// collider, so a disabled button is not touched, and tints the tween target; hover and press colours are not drawn.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public delegate void OnClickBtn();
	public delegate void OnClickBtnEx(UIButton caller);

	public OnClickBtn mOnClickBtn;
	public OnClickBtnEx mOnClickBtnEx;
	public object Param;

	/// <summary>The object whose widget takes the button's colours (the button's own object by default).</summary>
	public GameObject tweenTarget;

	bool mIsEnabled = true;
	bool mColorKept;
	Color mDefaultColor;

	void Awake()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
	}

	public bool isEnabled
	{
		get { return mIsEnabled; }
		set
		{
			mIsEnabled = value;
			foreach (Collider c in GetComponents<Collider>()) c.enabled = value;
			UpdateColor(value, true);
		}
	}

	/// <summary>Gives the tween target's widget its normal colour, or a grey one when disabled.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (tweenTarget == null) return;
		UIWidget[] widgets = tweenTarget.GetComponents<UIWidget>();
		if (widgets.Length == 0) return;
		UIWidget w = widgets[0];
		if (!mColorKept)
		{
			mColorKept = true;
			mDefaultColor = w.color;
		}
		w.color = shouldBeEnabled ? mDefaultColor : Color.grey;
	}

	public virtual void OnHover(bool isOver)
	{
	}

	public virtual void OnPress(bool isPressed)
	{
	}

	public void OnClick()
	{
		if (!mIsEnabled) return;
		if (mOnClickBtn != null) mOnClickBtn();
		if (mOnClickBtnEx != null) mOnClickBtnEx(this);
	}
}
