/*
 * Connects the platform SDK interface to the DownJoy plugin. SDKDownJoy creates a DownJoyPlugin in
 * its constructor and forwards payment, initialization, login and logout to it. It reads user and
 * state values from plugin properties. When the plugin is null, every override falls back to the
 * PlatformSDK base. Session id, authorization code, initializing state, token, user information
 * and account switching always use the base.
 */
using System;
using UnityEngine;

namespace ly
{
	public class DownJoyPayInfo : SDKPayInfo
	{
		public float Money;
		public string ProductInfo;
		public string CPInfo;
	}
	
	public class DownJoySDKInitInfo : SDKInitInfo
	{
		public string merchantId = "YOUR_DOWNJOY_MERCHANT_ID";
		public string appId = "YOUR_DOWNJOY_APP_ID";
		/// <summary>
		/// The defaults "1" and 0 for serverSeqNum and setInitLocationForU3d go unchanged to
		/// InitSDK unless the caller sets other values.
		/// </summary>
		public string serverSeqNum = "1";
		public string appKey = "YOUR_DOWNJOY_APP_KEY";
		public Boolean showDownjoyIconAfterLoginedForU3d = false;
		public int setInitLocationForU3d = 0;
	}
	
	public class SDKDownJoy : PlatformSDK
	{
		private DownJoyPlugin plugin = null;
		
		public SDKDownJoy()
			: base()
		{
			this.plugin = DownJoyPlugin.CreateInstance();
		}
		
		public override bool DoPay(SDKPayInfo payInfo)
		{
			if(this.plugin != null)
			{
				DownJoyPayInfo info = payInfo as DownJoyPayInfo;
				// Returns true once the pay screen is opened; the payment outcome is not reported
				// here.
				this.plugin.OpenDownJoyPay(info.Money, info.ProductInfo, info.CPInfo);
				return true;
			}
			return base.DoPay(payInfo);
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
			if(this.plugin != null)
			{
				return this.plugin.MemberID;
			}
			
			return base.GetUserID();
		}
		
		public override string GetUserName()
		{
			if(this.plugin != null)
			{
				return this.plugin.UserName;
			}
			return base.GetUserName();
		}
		
		public override bool InitSDK(Game.EPlatform platform, SDKInitInfo initInfo)
		{
			if(this.plugin != null)
			{
				DownJoySDKInitInfo info = initInfo as DownJoySDKInitInfo;
				// All six init fields are passed in the plugin's order. Completion is read back
				// through IsSDKInit from the Inited property.
				this.plugin.InitSDK(info.merchantId, info.appId, info.serverSeqNum, info.appKey, info.showDownjoyIconAfterLoginedForU3d, info.setInitLocationForU3d);
				return true;
			}
			return base.InitSDK(platform, initInfo);
		}
		
		public override bool IsLogined()
		{
			if(this.plugin != null)
			{
				return this.plugin.LoginSuccess;
			}
			return base.IsLogined();
		}
		
		public override bool IsSDKInit()
		{
			if(this.plugin != null)
			{
				return this.plugin.Inited;
			}
			return base.IsSDKInit();
		}
		
		public override bool IsSDKInitializing()
		{
			return base.IsSDKInitializing();
		}
		
		public override void Login(SDKLoginParams loginParams)
		{
			if(this.plugin != null)
			{
				this.plugin.DoLogin();
				// Returning here keeps the base login from also running when the plugin handles
				// it.
				return;
			}
			
			base.Login(loginParams);
		}
		
		public override void Logout(Boolean resetAutoLogin)
		{
			if(this.plugin != null)
			{
				this.plugin.DoLogout();
				return;
			}
			base.Logout(resetAutoLogin);
		}
		
		public override void Quit()
		{
			if(this.plugin != null)
			{
				// Quit uses the same DoLogout call as Logout.
				this.plugin.DoLogout();
				return;
			}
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
