/*
 * Connects the game's platform SDK interface to the Anzhi plugin. Three data classes carry the
 * values for payment, initialization and user reporting. SDKAnzhi forwards each call to an
 * AnzhiPlugin created in its constructor. Most overrides use the plugin when it is non-null and
 * fall back to the PlatformSDK base otherwise. Callers must pass the Anzhi-specific subclasses,
 * because the overrides cast to them before reading their fields.
 */
using System;
using UnityEngine;

namespace ly
{
	public class AnzhiSDKPayInfo : SDKPayInfo
	{
		public int number;
		public float money;
		public String extinfo;
		public String info;
	}
	
	public class AnzhiSDKInitInfo : SDKInitInfo
	{
		public String Appkey = "YOUR_ANZHI_APP_KEY";
		public String AppSecret = "YOUR_ANZHI_APP_SECRET";
		public String Channel = "AnZhi";
		public String AppName = "HunDunZhiRen";
	}
	
	public class AnzhiSDKUserInfo : SDKUserInfo
	{
		public String AppName;
		public String GameArea;
		public String GameLevel;
		public String Memo;
		public String NickName;
		public String Uid;
		public String UserRole;
	}
    public class SDKAnzhi : PlatformSDK
    {
		/// <summary>
		/// Created once in the constructor and reused by every override; when it is null, calls are
		/// routed to the base class.
		/// </summary>
		private AnzhiPlugin plugin = null;
		
		public SDKAnzhi():base()
		{
			this.plugin = AnzhiPlugin.CreateInstance();
			// The Android delegate is attached right after creation, before any other plugin
			// setting or call.
			this.plugin.ImplDelegate = new AnzhiPlugin4Android();
			this.plugin.Appkey = "YOUR_ANZHI_PLUGIN_APP_KEY";
			this.plugin.AppSecret = "YOUR_ANZHI_PLUGIN_APP_SECRET";
		}
		
		public override bool DoPay(SDKPayInfo payInfo)
		{
			if(this.plugin != null)
			{
				AnzhiSDKPayInfo info = payInfo as AnzhiSDKPayInfo;
				
                // Returns true as soon as the payment dialog is requested, so the result means the
                // request was made, not that the payment finished.
                this.plugin.doPaymentDialogMin_SDK(info.number, info.money, info.extinfo, info.info);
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
			if(this.plugin != null)
			{
                // The session id is read from a plugin field, while the user id and name come from
                // method calls.
                return this.plugin.sid;
			}
			return base.GetSessionID();
		}
		
		public override string GetUserID()
		{
			if(this.plugin != null)
			{
				return this.plugin.getUid();
			}
			return base.GetUserID();
		}
		
		public override string GetUserName()
		{
			if(this.plugin != null)
			{
				return this.plugin.getLoginName();
			}
			return base.GetUserName();
		}
		
		public override bool InitSDK(Game.EPlatform platform, SDKInitInfo initInfo)
		{
			if(this.plugin != null)
			{
				AnzhiSDKInitInfo info = initInfo as AnzhiSDKInitInfo;
				// Returns true once the call is made; readiness is reported separately by
				// IsSDKInit and IsSDKInitializing.
				this.plugin.Init_SDK(info.Appkey, info.AppSecret, info.Channel, info.AppName);
				return true;
			}
			return base.InitSDK(platform, initInfo);
		}
		
		public override bool IsLogined()
		{
			if(this.plugin != null)
			{
				return this.plugin.isLogin();
			}
			return base.IsLogined();
		}
		
		public override bool IsSDKInit()
		{
			if(this.plugin != null)
			{
				return this.plugin.isInitSDK();
			}
			return base.IsSDKInit();
		}
		
		public override bool IsSDKInitializing()
		{
			if(this.plugin != null)
			{
				return this.plugin.isSDKInitializing();
			}
			return base.IsSDKInitializing();
		}
		
		public override void Login(SDKLoginParams loginParams)
		{
			// Login, Logout and Quit do nothing when the plugin is null, and they have no base
			// fallback.
			if(this.plugin != null)
			{
				this.plugin.doLogin_SDK();
			}
		}
		
		public override void Logout(Boolean resetAutoLogin)
		{
			if(this.plugin != null)
			{
				this.plugin.doLogout_SDK();
			}
		}
		
		public override void Quit()
		{
			if(this.plugin != null)
			{
                this.plugin.Exit_SDK();
			}
		}
		
		public override void SetLoginTokenInfo(SDKLoginTokenInfo tokenInfo)
		{
			base.SetLoginTokenInfo(tokenInfo);
		}
		
		public override void SetUserInfomation(SDKUserInfo userInfo)
		{
			if(this.plugin != null)
			{
				AnzhiSDKUserInfo info = userInfo as AnzhiSDKUserInfo;
                // Passes the seven user fields in the plugin's parameter order.
                this.plugin.loginSetting(info.AppName, info.GameArea, info.GameLevel, info.Memo, info.NickName, info.Uid, info.UserRole);
			}
		}
		
		public override void SwitchAccount()
		{
			base.SwitchAccount();
		}
    }
}
