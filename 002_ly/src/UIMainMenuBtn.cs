/*
 * Animates a menu open and closed: OnClick slides three assigned panels to one of two position
 * sets and rotates this object, while ShowMainMenu only records a requested state that Update
 * applies once no animation is running. Each of the three position tweens reports to
 * OnTweenPositonFinished, and the third report flips the shown flag and allows the next toggle.
 */
using UnityEngine;

public class UIMainMenuBtn : MonoBehaviour {
	private UITweener.OnFinished onFinished;	
	/// <summary>
	/// The registered callback runs after each of the three position tweens, so it runs three times
	/// per toggle.
	/// </summary>
	public void RegisterFinished(UITweener.OnFinished kOnFinish){ onFinished = kOnFinish;}
	private bool mIsMainmenuShow = true;
	/// <summary>
	/// Pending request from ShowMainMenu: 1 means show, -1 means hide, 0 means none.
	/// </summary>
	private int showChange = 0;	
	
	public float mDuralTime = 0.15f;	
	public Vector3 HorzSrcPos = new Vector3(-51.84213f, 21.09375f, 0f);	
	public Vector3 HorzDesPos = new Vector3(484.2451f, 21.09375f, 0f);	
	public Vector3 HorzTopSrcPos = new Vector3(-51.84213f, 0.3f, 0f);	
	public Vector3 HorzTopDesPos = new Vector3( 120.2451f, 0.3f, 0f);	
	public Vector3 VertSrcPos = new Vector3(-51.84213f, 21.09375f, 0f);	
	public Vector3 VertDestPos = new Vector3(484.2451f, 21.09375f, 0f);	

	public Transform HorzPanelTrans = null;	
	public Transform HorzTopPanelTrans = null;	
	public Transform VertPanelTrans = null;	
	
	public bool IsMainmenuShow { get { return mIsMainmenuShow; } }	

	void Start () 
	{	
	}	
	
	void Update () 
	{	 
		// A request waits here until the running slide completes, then is applied only if it
		// differs from the current state.
		if( showChange != 0 && mChangeFinished)
		{
			bool isShow = showChange == 1 ? true : false;
			if( isShow != mIsMainmenuShow )
			OnClick();
			showChange = 0;
		}
	}	
	
	private int mChangedNum = 0;
	private bool mChangeFinished = true;
	void OnClick()
	{    
		if( HorzPanelTrans == null || HorzTopPanelTrans == null || VertPanelTrans == null)
		{	
			return;
		}

		{
			// Clicks during a slide are dropped so the tween counter is not reset midway.
			if( !mChangeFinished )
				return;

			
			mChangedNum = 0;
			mChangeFinished = false;
			if(mIsMainmenuShow)
			{					
				TweenPosition.Begin(HorzPanelTrans.gameObject, mDuralTime, HorzDesPos).onFinished = this.OnTweenPositonFinished; 
				TweenPosition.Begin(HorzTopPanelTrans.gameObject, mDuralTime, HorzTopDesPos).onFinished = this.OnTweenPositonFinished; 
				TweenPosition.Begin(VertPanelTrans.gameObject, mDuralTime, VertDestPos ).onFinished = this.OnTweenPositonFinished; 
				TweenRotation.Begin(gameObject, mDuralTime, new Quaternion(0, 0, 0.4f, 1)); 
			}
			else
			{
				TweenPosition.Begin(HorzPanelTrans.gameObject, mDuralTime, HorzSrcPos).onFinished = this.OnTweenPositonFinished;
				TweenPosition.Begin(HorzTopPanelTrans.gameObject, mDuralTime, HorzTopSrcPos).onFinished = this.OnTweenPositonFinished;
				TweenPosition.Begin(VertPanelTrans.gameObject, mDuralTime, VertSrcPos).onFinished = this.OnTweenPositonFinished;				
				TweenRotation.Begin(gameObject, mDuralTime, new Quaternion(0, 0, 0, 1));  
			}
		}
	}
	
	void OnTweenPositonFinished(UITweener tw)
	{
		mChangedNum++;		
		// The rotation tween has no finish handler, so only the three position tweens count, and
		// the third one completes the toggle.
		if(mChangedNum == 3)
		{
			mIsMainmenuShow = !mIsMainmenuShow;		
			mChangeFinished = true;
			mChangedNum = 0;
		}	
		if (onFinished!=null)
		{
			onFinished(tw);
		}
	}
	
	public void ShowMainMenu(bool isShow)
	{
		if(mIsMainmenuShow != isShow)
			showChange = isShow ? 1 : -1;
	}
}
