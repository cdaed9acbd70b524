// Stand-in for the widget library: a button drawn by swapping sprites. Our copy of the library gave it the same click
// delegates as UIButton (mOnClickBtn, mOnClickBtnEx, Param), raised on a tap (OnClick, see UICamera). isEnabled
// switches its collider, so a disabled button is not touched.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public delegate void OnClickBtn();
	public delegate void OnClickBtnEx(UIImageButton caller);

	public OnClickBtn mOnClickBtn;
	public OnClickBtnEx mOnClickBtnEx;
	public object Param;

	bool mIsEnabled = true;

	public bool isEnabled
	{
		get { return mIsEnabled; }
		set
		{
			mIsEnabled = value;
			foreach (Collider c in GetComponents<Collider>()) c.enabled = value;
		}
	}

	void OnClick()
	{
		if (!mIsEnabled) return;
		if (mOnClickBtn != null) mOnClickBtn();
		if (mOnClickBtnEx != null) mOnClickBtnEx(this);
	}
}
