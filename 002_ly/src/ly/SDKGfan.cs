/*
 * Connects the platform SDK interface to a Java-side Gfan class through the inherited
 * InvokeJavaMethod helper, and passes no arguments to any Java method. Payment, initialization,
 * login, logout, user id, user name and state queries go to Java. The remaining overrides fall
 * back to PlatformSDK.
 */
using System;
using UnityEngine;

namespace ly
{
	public class SDKGfan : PlatformSDK
	{
		public SDKGfan()
			: base()
		{
			// These inherited fields name the Java class and its static instance accessor; the
			// calls below pass only a method name.
			this.mSDKClassName = "com.belravel.ent.hdzr.SDKGfan";
			this.mSDKGetInstanceFuncName = "getInstance";
		}
		
		public override bool DoPay(SDKPayInfo payInfo)
		{
			Boolean res = false;
			this.InvokeJavaMethod(false, "doPay", null, ref res);
			// Returns true when res is still false after the call, and false when the call sets
			// res to true.
			return (!res);
		}
		
		public override string GetAuthorizationCode()
		{
			return base.GetAuthorizationCode();
		}
		
		public override string GetSessionID()
		{
			return base.GetSessionID();
		}
		
		public override string GetUserID()
		{
			Boolean res = false;
			long userid = this.InvokeJavaMethod<long>(false, "getUserId", null, ref res);
			// The long id is formatted as decimal text; for example, 10234 becomes "10234".
			return userid.ToString();
		}
		
		public override string GetUserName()
		{
			Boolean res = false;
			string username = this.InvokeJavaMethod<string>(false, "getUserName", null, ref res);
			return username;
		}
		
		public override bool InitSDK(Game.EPlatform platform, SDKInitInfo initInfo)
		{
			Boolean res = false;
			this.InvokeJavaMethod(false, "init", null, ref res);
			// Uses the same rule as DoPay: the result is the negation of res.
			return (!res);
		}
		
		public override bool IsLogined()
		{
			Boolean res = false;
			Boolean login = this.InvokeJavaMethod<Boolean>(false, "isLogined", null, ref res);
			return login;
		}
		
		public override bool IsSDKInit()
		{
			Boolean res = false;
			Boolean init = this.InvokeJavaMethod<Boolean>(false, "isSdkInit", null, ref res);
			return init;
		}
		
		public override bool IsSDKInitializing()
		{
			return base.IsSDKInitializing();
		}
		
		
		public override void Login(SDKLoginParams loginParams)
		{
			Boolean res = false;
			this.InvokeJavaMethod(false, "login", null, ref res);
		}
		
		public override void Logout(Boolean resetAutoLogin)
		{
			Boolean res = false;
			this.InvokeJavaMethod(false, "logout", null, ref res);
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
	}
}
