/*
 * Modal text notice with an OK button and an optional Cancel button; the base window loads the
 * prefab named in the constructor, InitUI finds the child widgets and InitEvent wires both buttons
 * to their handlers.
 */
using UnityEngine;
namespace ly
{
    namespace ui
    {
		public class UITextNoticeDlg : UIBaseWindow
		{
			public delegate void deleOnOk(object param);
			public deleOnOk OnOkCallback = null;
			
			public object param = null;  //回调参数
			
			// --- data ---
			
			public UIGrid			Grid = null;
			public UILabel			Text = null;
			public UILabel			LabelOK = null;
			public UILabel			LabelCancel = null;
			public UIImageButton	ButtonOK = null;
			public UIImageButton	ButtonCancel = null;
			#region UI Function

			public enum EButtonType
			{		
				EButtonTypeOK = 0,
				EButtonTypeCancel = 1,
			}
			
			public EButtonType ButtonType = EButtonType.EButtonTypeOK;
			
			public UITextNoticeDlg()
			{
				mPrefabName = "UITextNoticeDlg";
			}
			
			protected override void InitUI()
			{
				// 初始化UI

				this.Text = FindChild("LabelContent").GetComponent<UILabel>();
				ButtonOK = FindChild("Button1OK").GetComponent<UIImageButton>();
				ButtonCancel = FindChild("Button2Cancel").GetComponent<UIImageButton>();
				LabelOK = ButtonOK.transform.Find("Label").GetComponent<UILabel>();
				LabelCancel = ButtonCancel.transform.Find("Label").GetComponent<UILabel>();

				Grid = FindChild("PanelButton").GetComponent<UIGrid>();
			}
			
			protected override void UnInitUI()
			{
				// 反初始化UI
			}
			
			protected override void InitEvent()
			{
				// Assigning rather than adding replaces any handler already set on the buttons.
				ButtonOK.mOnClickBtn = OnClickButtonOK;
				ButtonCancel.mOnClickBtn = OnClickButtonCancel;
			}
			
			protected override void UnInitEvent()
			{
				// 反初始化事件
			}
			
			protected override void ResetVar()
			{
				// 成员变量设置为初始状态
			}

			//! show	
			public void Show()
			{
				// ButtonType must be set before Show; the Cancel button is hidden for the OK type,
				// and Reposition then re-lays out the grid for the buttons left active.
				if (ButtonType == EButtonType.EButtonTypeOK)
				{
					ButtonCancel.gameObject.SetActive(false);
				}
				else
				{
					ButtonCancel.gameObject.SetActive(true);
				}

				Grid.Reposition();

				base.Show();
			}

			protected void OnClickButtonOK()
			{
				// The dialog hides before OnOkCallback runs and passes param through unchanged;
				// with no callback set, OK only closes.
				this.Hide();
				if (OnOkCallback != null)
				{
					OnOkCallback(param);
				}
			}
			
			protected void OnClickButtonCancel()
			{
				// Cancel only hides and invokes no callback.
				this.Hide();
			}

			#endregion
		}
	}
}
