/*
 * Adapts a Baidu platform wrapper to the PlatformSDK interface. The constructor creates the
 * wrapper with an Android delegate and app credentials, and each override either forwards to a
 * wrapper call or returns a fixed value. InitSDK initializes the platform for one platform enum
 * value only.
 */
using UnityEngine;

namespace ly
{
public class BaiduPayInfo : SDKPayInfo
{
	public readonly Belravel.Baidu.RechargeInfo info;
}

public class SDKBaidu : PlatformSDK
{
	private Belravel.Baidu baidu;
  
	public SDKBaidu()
	{
		baidu = Belravel.Baidu.CreateInstance();
		baidu.ImplDelegate = new Belravel.Baidu4Android();
		baidu.appId = "YOUR_BAIDU_APP_ID";
		baidu.appKey = "YOUR_BAIDU_APP_KEY";
	}
	
	public override bool DoPay (SDKPayInfo payInfo)
	{
		// payInfo must be a BaiduPayInfo, since its info is read straight from the cast result;
		// true is returned whenever the call returns.
		baidu.RechargeToThePlatform((payInfo as BaiduPayInfo).info);
		return true;
	}

	public override string GetAuthorizationCode ()
	{
        return string.Empty;
	}

	public override string GetSessionID ()
	{
		return baidu.user_sessionid;
	}

	public override string GetUserID ()
	{
		return baidu.user_id;
	}

	public override string GetUserName ()
	{
		return baidu.user_name;
	}

	public override bool InitSDK (Game.EPlatform platform, SDKInitInfo initInfo)
	{
		// Any other platform gets false without touching the wrapper.
		if(platform != Game.EPlatform.EP_91_ANDROID) return false;
		
		baidu.InitPlatform();
		return true;
	}

	public override bool IsLogined ()
	{
		return baidu.IsLogined();
	}

	public override bool IsSDKInit ()
	{
		return baidu.IsInitialized();
	}

	public override bool IsSDKInitializing ()
	{
		return base.IsSDKInitializing();
	}

	public override void Login (SDKLoginParams loginParams)
	{     
		baidu.LoginPlatform();
	}

	public override void Logout (bool resetAutoLogin)
	{
		baidu.LogoutPlatform();
	}

	public override void Quit ()
	{
		baidu.DestoryPlatform();
	}

	public override void SetLoginTokenInfo (SDKLoginTokenInfo tokenInfo)
	{
        
	}

	public override void SetUserInfomation (SDKUserInfo userInfo)
	{
        baidu.LoginSucessced();
	}

	public override void SwitchAccount ()
	{
        
	}
}
}
