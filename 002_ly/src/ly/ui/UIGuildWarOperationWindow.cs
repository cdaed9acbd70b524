/*
 * Provides the shared shell for guild-war operation windows: InitUI finds the "Panel" root, binds
 * the close and help buttons, and hides the help panel at start. Close runs the overridable
 * OnClose hook and then Hide.
 */
namespace ly.ui
{
	using UnityEngine;
	
	public class UIGuildWarOperationWindow : UIBaseWindow
	{
		public Transform mkRoot;
		public GameObject mkHelpWindow;							/// 帮助界面
		
		protected override void InitUI()
		{
			mkRoot = mUIObject.transform.Find("Panel");		
			{
				UIImageButton kImageButton = UIManager.FindChildInHierarchy(mkRoot, "IBClose").GetComponent<UIImageButton>();
				// Close is virtual, so the button calls a subclass's override.
				kImageButton.mOnClickBtn = Close;
			}
			
			{
				UIImageButton kImageButton = UIManager.FindChildInHierarchy(mkRoot, "IBHelp").GetComponent<UIImageButton>();
				kImageButton.mOnClickBtn = OnIBHelpClick;
			}
			
			// The help panel closes when it is clicked itself, through its own UIButton.
			mkHelpWindow = mkRoot.Find("HelpWindow").gameObject;
			
			UIButton kHelpWindowButton = mkHelpWindow.GetComponent<UIButton>();
			kHelpWindowButton.mOnClickBtn = OnHelpBackClick;
        	mkHelpWindow.SetActive(false);
		}
		
		/// <summary>
		/// The body is empty, so no hiding work is done here, and UIGuildWarBattleWindow calls it
		/// after destroying its models.
		/// </summary>
		protected override void HideUI()
		{
		}
		
		/// 关闭按钮
		public virtual void Close()
		{
			// OnClose runs before Hide, so subclasses can clear their state while the window is
			// still shown.
			OnClose();
			Hide();
		}
		
		/// 当关闭时
		protected virtual void OnClose()
		{
		}
		
		/// 帮助按钮
		protected void OnIBHelpClick()
		{
			mkHelpWindow.SetActive(true);
		}
			
		protected void OnHelpBackClick()
		{
			 mkHelpWindow.SetActive(false);
		}		
	}
}
