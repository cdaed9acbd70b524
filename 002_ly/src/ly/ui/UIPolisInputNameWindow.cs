namespace ly.ui
{
	using UnityEngine;

	/// <summary>
	/// UIPolisInputNameWindow
	/// </summary>
	public class UIPolisInputNameWindow : UIBaseWindow
	{
		public UIImageButton ButtonOK;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ly.ui.UIPolisInputNameWindow"/> class.
		/// </summary>
		public UIPolisInputNameWindow()
		{
			// Prefab name used by the base window to load the UI object before InitUI runs.
			mPrefabName = "UIPolisInputNameWindow";
		}
		
		/// <summary>
		/// Inits the U.
		/// </summary>
		protected override void InitUI()
		{
			// ButtonOK stays null if the path is missing, and then no click handler is attached.
			Transform tButtonOK = mUIObject.transform.Find("Panel/ButtonOK");
			if (null != tButtonOK)
			{
				ButtonOK = tButtonOK.GetComponent<UIImageButton>();
			}
		}
		
		/// <summary>
		/// Inits the event.
		/// </summary>
		protected override void InitEvent()
		{
			if (null != ButtonOK)
			{
				ButtonOK.mOnClickBtn += OnClickOK;
			}
		}

		protected override void UnInitUI()
		{

		}
		
		/// <summary>
		/// Uns the init event.
		/// </summary>
		protected override void UnInitEvent()
		{
			// Removes the same handler added in InitEvent so repeated show cycles do not stack
			// handlers.
			if (null != ButtonOK)
			{
				ButtonOK.mOnClickBtn -= OnClickOK;
			}
		}
		
		/// <summary>
		/// Resets the var.
		/// </summary>
		protected override void ResetVar()
		{

		}

		/// <summary>
		/// call when clicked
		/// </summary> 
		protected void OnClickOK()
		{
			// Only hides the window; nothing entered is read or stored here.
			Hide();
		}
	}
}
