/*
 * Shows downloaded changelog HTML in an NGUI window. InitUI finds the buttons and the HTML
 * component under the loaded prefab and configures the HTML engine. InitEvent and UnInitEvent
 * attach and detach the click handler, and ResetUI copies ChangelogManager's text into the view
 * while the window is showing. Both buttons open the client URL from the remote version config.
 */
using UnityEngine;

namespace ly.ui
{
public class UIChangelogWindow : UIBaseWindow
{
	public UIImageButton buttonEnsure;
	public UIImageButton buttonClose;
	public NGUIHTML html;
	
	public UIChangelogWindow() : base()
	{
		mPrefabName = "UIChangelogWindow";
	}
	
	void OnFinished()
	{
		string url = AssetManager.GetInstance().mkRemoteVersionCfg.ClientUrl;
		Application.OpenURL(url);
	}
	
	protected override void InitEvent()
	{
		base.InitEvent();
		if(buttonEnsure) buttonEnsure.mOnClickBtn += OnFinished;
		if(buttonClose) buttonClose.mOnClickBtn += OnFinished;
	}
	
	protected override void InitUI()
	{
		base.InitUI();
		if (null == mUIObject)
		{
			Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]", mPrefabName));
			return;
		}
		mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
		mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;
		Transform t = mUIObject.transform.Find("ButtonEnsure");
		// Each failed lookup ends InitUI early, leaving later fields unset and the HTML engine
		// unconfigured.
		if (t == null) return;
		buttonEnsure = t.GetComponent<UIImageButton>();
		t = mUIObject.transform.Find("ButtonClose");
		if (t == null) return;
		buttonClose = t.GetComponent<UIImageButton>();
		// The close button is hidden, leaving the ensure button as the visible control.
		buttonClose.gameObject.SetActive(false);
		
		t = mUIObject.transform.Find("HTMLPanel/Test");
		if (t == null) return;
		html = t.GetComponent<NGUIHTML>();
		
		HTMLEngine.HtEngine.RegisterLogger(new HTMLEngine.Unity3D.Unity3DLogger());
		HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
		HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtColor.Parse("#FF4444");
		HTMLEngine.HtEngine.LinkPressedFactor = 0.5f;
		HTMLEngine.HtEngine.LinkFunctionName = "onLinkClicked";
		
		html.autoScroll2BottomWhenFulled = false;
		// Starts empty; the text arrives in ResetUI once the window is shown.
		html.html = "";
	}
	
	protected override void ResetUI()
	{
		base.ResetUI();
		
		if (IsShow == true)
		{
			html.html = ChangelogManager.GetInstance().html;
		}
	}
	
	protected override void UnInitEvent()
	{
		base.UnInitEvent();
		if(buttonEnsure) buttonEnsure.mOnClickBtn -= OnFinished;
		if(buttonClose) buttonClose.mOnClickBtn -= OnFinished;
	}
}
}
