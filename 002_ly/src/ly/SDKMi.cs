/*
 * Bridges a Java-side SDK class to PlatformSDK. The constructor names the Java class and its
 * static accessor, and the overrides call named Java methods through the base InvokeJavaMethod
 * helper, converting results to C# types. Several overrides simply defer to the base
 * implementation. InitSDK calls init and then pushes the screen orientation taken from
 * SDKMiInitInfo.
 */
using UnityEngine;

namespace ly
{
public class SDKMiInitInfo : SDKInitInfo
{
	public bool bIsHorizontal = true;
}

public class SDKMiPayInfo : SDKPayInfo
{
	public int nAmount;
}

public class SDKMi : PlatformSDK
{
	public SDKMi() : base()
	{
		mSDKClassName = "com.belravel.ent.hdzr.GameSDKMi";
		mSDKGetInstanceFuncName = "getInstance";
	}
	
	public override bool DoPay(SDKPayInfo payInfo)
	{
		SDKMiPayInfo mipaylinfo = payInfo as SDKMiPayInfo;
		object[] paramArray = new object[]{mipaylinfo};
		bool bRet = false;
		// DoPay reports the negation of the flag the helper writes back, so a flag left false
		// yields true.
		InvokeJavaMethod(false, "doPay", paramArray, ref bRet);
		return !bRet;
	}
	
	public override string GetAuthorizationCode()
	{
		return base.GetAuthorizationCode();
	}
	
	public override string GetSessionID()
	{
		bool ret = false;
		return (string)(InvokeJavaMethod<string>(false, "getSessionId", null, ref ret));
	}
	
	public override string GetUserID()
	{
		bool ret = false;
		// The Java user id is fetched as a long and turned into decimal text.
		return ((long)(InvokeJavaMethod<long>(false, "getUserId", null, ref ret))).ToString();
	}
	
	public override string GetUserName()
	{
		bool ret = false;
		return (string)(InvokeJavaMethod<string>(false, "getUserName", null, ref ret));
	}
	
	public override bool InitSDK(Game.EPlatform platform, SDKInitInfo initInfo)
	{
		// initInfo must be an SDKMiInitInfo, because bIsHorizontal is read from the cast result
		// after init has already been invoked.
		SDKMiInitInfo miInitInfo = initInfo as SDKMiInitInfo;
		bool bRet = false;
		InvokeJavaMethod(false, "init", null, ref bRet);
		updateScreenOrientation(miInitInfo.bIsHorizontal);
		// Same convention as DoPay: the return value is the negated helper flag.
		return !bRet;
	}
	
	public override bool IsLogined()
	{
		bool ret = false;
		return (bool)(InvokeJavaMethod<bool>(false, "isLogined", null, ref ret));
	}
	
	public override bool IsSDKInit()
	{
		bool ret = false;
		return (bool)(InvokeJavaMethod<bool>(false, "isSdkInit", null, ref ret));
	}
	
	public override bool IsSDKInitializing()
	{
		return base.IsSDKInitializing();
	}
	
	public override void Login(SDKLoginParams loginParams)
	{
		bool ret = false;
		InvokeJavaMethod(false, "login", null, ref ret);
	}
	
	public override void Logout(bool resetAutoLogin)
	{
		bool ret = false;
		InvokeJavaMethod(false, "logout", null, ref ret);
	}
	
	public override void Quit()
	{
		base.Quit();
	}
	
	public override void SetLoginTokenInfo(SDKLoginTokenInfo tokenInfo)
	{
		base.SetLoginTokenInfo(tokenInfo);
	}
	
	public override void SetUserInfomation(SDKUserInfo userInfo)
	{
		base.SetUserInfomation(userInfo);
	}
	
	public override void SwitchAccount()
	{
		base.SwitchAccount();
	}
	
	/// <summary>
	/// Passes the orientation flag as the single argument of the Java updateScreenOrientation
	/// method; the result flag is ignored.
	/// </summary>
	public void updateScreenOrientation(bool bIsHorizontal)
	{
		bool ret = false;
		object[] paramArray = new object[]{bIsHorizontal};
		InvokeJavaMethod(false, "updateScreenOrientation", paramArray, ref ret);
	}
}
}
