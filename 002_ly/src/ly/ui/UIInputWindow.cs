/*
 * Input dialog with OK, cancel and two stepper buttons around a text field. OK passes the caller's
 * Param and the entered text to OnClickOKButtonCallback and does not hide the dialog itself, while
 * cancel hides it. The left and right buttons treat the text as an unsigned count and step it down
 * or up.
 */
using System;
using UnityEngine;

namespace ly.ui
{
	public class UIInputWindow : UIBaseWindow
	{
		public UIImageButton ButtonOK;
		public UIImageButton ButtonCancel;
		public UIImageButton ButtonLeft;
		public UIImageButton ButtonRight;

		public UILabel LabelDes;
		public UILabel LabelOK;
		public UILabel LabelInput;
		public UIInput InputManager;

		/// <summary>
		/// An opaque value set by the caller and passed back unchanged in the OK callback.
		/// </summary>
		public System.Object Param;

		public UIManager.OnInputDlgOK OnClickOKButtonCallback = null;

		public UIInputWindow()
			: base()
		{
			mPrefabName = "UIInputWindow";
		}

		protected override void InitUI()
		{
			// Children are found at fixed paths under Panel, so the prefab layout must match these
			// paths.
			Transform tf = mUIObject.transform.Find("Panel/ButtonOK");
			ButtonOK = tf.GetComponent<UIImageButton>();
			LabelOK = tf.GetComponentInChildren<UILabel>();
			tf = mUIObject.transform.Find("Panel/ButtonCancel");
			ButtonCancel = tf.GetComponent<UIImageButton>();
			tf = mUIObject.transform.Find("Panel/ButtonLeft");
			ButtonLeft = tf.GetComponent<UIImageButton>();
			tf = mUIObject.transform.Find("Panel/ButtonRight");
			ButtonRight = tf.GetComponent<UIImageButton>();

			tf = mUIObject.transform.Find("Panel/Input");
			InputManager = tf.GetComponent<UIInput>();
			LabelInput = tf.GetComponentInChildren<UILabel>();

			tf = mUIObject.transform.Find("Panel/Label"); // Label的路径（在资源中的位置）
			LabelDes = tf.GetComponent<UILabel>();
		}

		protected override void InitEvent()
		{
			ButtonOK.mOnClickBtn += new UIImageButton.OnClickBtn(OnClickOKButton);
			ButtonCancel.mOnClickBtn += new UIImageButton.OnClickBtn(OnClickCancelButton);
			ButtonLeft.mOnClickBtn += new UIImageButton.OnClickBtn(OnClickLeftButton);
			ButtonRight.mOnClickBtn += new UIImageButton.OnClickBtn(OnClickRightButton);
		}

		protected override void ResetVar()
		{
		}

		protected override void UnInitUI()
		{
		}

		protected override void UnInitEvent()
		{
			// Removing a newly created delegate works because delegate equality compares the
			// target and the method.
			ButtonOK.mOnClickBtn -= new UIImageButton.OnClickBtn(OnClickOKButton);
			ButtonCancel.mOnClickBtn -= new UIImageButton.OnClickBtn(OnClickCancelButton);
			ButtonLeft.mOnClickBtn -= new UIImageButton.OnClickBtn(OnClickLeftButton);
			ButtonRight.mOnClickBtn -= new UIImageButton.OnClickBtn(OnClickRightButton);
		}

		protected void OnClickOKButton()
		{
			if (OnClickOKButtonCallback != null)
			{
				OnClickOKButtonCallback(this, Param, LabelInput.text);
			}
		}

		protected void OnClickCancelButton()
		{
			Hide();
		}

		/// <summary>
		/// TryParse leaves 0 on failure, so empty, negative or non-numeric text reads as 0. The
		/// value stops at 0: "3" becomes "2" and "0" stays "0".
		/// </summary>
		protected void OnClickLeftButton()
		{
			uint num = 0;
			UInt32.TryParse(LabelInput.text, out num);
			if (num >= 1)
			{
				num--;
			}
			LabelInput.text = num.ToString();
		}
		
		/// <summary>
		/// Unparseable text becomes "1". At 4294967295 the increment wraps to 0 in C#'s default
		/// unchecked context.
		/// </summary>
		protected void OnClickRightButton()
		{
			uint num = 0;
			UInt32.TryParse(LabelInput.text, out num);
			++num;
			LabelInput.text = num.ToString();
		}
	}

}
