/*
 * Holds static UC platform settings and the data types passed to an SDKUC adapter that calls a
 * Java SDK class through InvokeJavaMethod. SDKUCInitInfo copies several settings from SDKUCConfig
 * when it is constructed. InitSDK and DoPay flatten their info objects into ordered argument
 * arrays, and each array's order is the argument order of the Java method it targets. The boolean
 * results of InitSDK and DoPay are the negation of the flag the helper writes back.
 */
using UnityEngine;

namespace ly
{
public class SDKUCConfig
{
	/// <summary>
	/// These are static mutable settings shared program-wide; SDKUCInitInfo snapshots the ids,
	/// server name, orientation and login UI switch at construction, so later changes do not reach
	/// an existing init info.
	/// </summary>
	public static int CpId = 0;
	public static int GameId = 0;
	public static int ServerId = 0;
	public static string ServerName = "混沌之刃";
	public static bool DebugMode = false;
	public static int LogLevel = 2;
	public static int Orientation = 1;
	public static bool EnablePayHistory = false;
	public static bool EnableLogout = false;
	public static bool inited = false;
	public static int initRetryTimes = 0;
	public static bool logined = false;
	public static int LoginUISwitch = 1;
}

public class SDKUCInitInfo : SDKInitInfo
{
	public bool DebugMode;
	public int LogLevel = 2;
	public int GameID;
	public int CpID;
	public int ServerID;
	public string ServerName;
	public bool EnablePayHistory;
	public bool EnableLogout = true;
	public int Orientation;
	public int LoginUISwitch;
	
	/// <summary>
	/// DebugMode, LogLevel, EnablePayHistory and EnableLogout are not copied from SDKUCConfig; they
	/// keep the field defaults (false, 2, false, true).
	/// </summary>
	public SDKUCInitInfo()
	{
		GameID = SDKUCConfig.GameId;
		CpID = SDKUCConfig.CpId;
		ServerID = SDKUCConfig.ServerId;
		ServerName = SDKUCConfig.ServerName;
		Orientation = SDKUCConfig.Orientation;
		LoginUISwitch = SDKUCConfig.LoginUISwitch;
	}
}

public class SDKUCPayInfo : SDKPayInfo
{
	public bool AllowContinuousPay = true;
	public float Amount;
	public int ServerId;
	public string RoleId = "";
	public string RoleName = "";
	public string Grade = "";
	public string CustomInfo = "";
	public string NotifyURL = "";
}

public class SDKUCUserInfo : SDKUserInfo
{

}

public class SDKUCLoginParams : SDKLoginParams
{
	public bool EnableGameAccount = false;
	public string GameAccountTitle;
}

public class SDKUCLoginRoleInfo
{
	public string roleId;
	public string roleName;
	public string roleLevel;
	public string zoneId;
	public string zoneName;
}

public class SDKUC : PlatformSDK
{
	public override bool InitSDK(Game.EPlatform platform,SDKInitInfo initInfo)
	{
		SDKUCInitInfo initInfo_uc = initInfo as SDKUCInitInfo;
		// Returns false before recording the platform when the init info is null or of another
		// type.
		if(initInfo_uc == null) return false;
		
		mPlatform = platform;

		bool ret = false;
		// Orientation and LoginUISwitch are not passed; this order is the argument order for
		// initSDK.
		object[] paramArray = new object[] {
			initInfo_uc.DebugMode,
			initInfo_uc.LogLevel,
			initInfo_uc.CpID,
			initInfo_uc.GameID,
			initInfo_uc.ServerID,
			initInfo_uc.ServerName,
			initInfo_uc.EnablePayHistory,
			initInfo_uc.EnableLogout
		};
		InvokeJavaMethod(true, "initSDK", paramArray, ref ret);
		return !ret;
	}
	
	public SDKUC()
	{
		mSDKClassName = "com.belravel.ent.hdzr.UCGameSdk";
		mSDKGetInstanceFuncName = "getInstance";
		
		Debug.Log("SDKUC SDKUC");
	}
	
	public override bool IsSDKInit()
	{
		bool ret = false;
		return InvokeJavaMethod<bool>(true, "isinitSDK", null, ref ret);
	}
	
	public override void Quit()
	{
		bool ret = false;
		InvokeJavaMethod(true, "exitSDK", null, ref ret);
	}
	
	public override string GetSessionID()
	{
		bool ret = false;
		string res = InvokeJavaMethod<string>(true, "getSid", null, ref ret);
		return res;
	}
	
	public override void Logout(bool resetAutoLogin)
	{
		bool ret = false;
		InvokeJavaMethod(true, "logout", null, ref ret);
	}
	
	public override void Login(SDKLoginParams loginParams)
	{
		SDKUCLoginParams loginParams_uc = loginParams as SDKUCLoginParams;
		// Login does nothing when the params are not SDKUCLoginParams.
		if(loginParams_uc == null) return;
		bool ret = false;
		object[] paramArray = new object[] {
			loginParams_uc.EnableGameAccount,
			loginParams_uc.GameAccountTitle
		};
		InvokeJavaMethod(true, "login", paramArray, ref ret);
	}
	
	/// <summary>
	/// User id and name are not fetched from the SDK here; both come back empty.
	/// </summary>
	public override string GetUserID()
	{
		return string.Empty;
	}
	
	public override string GetUserName()
	{
		return string.Empty;
	}
	
	public override bool DoPay(SDKPayInfo payInfo)
	{
		// payInfo must be an SDKUCPayInfo, because its fields are read straight from the cast
		// result.
		SDKUCPayInfo payInfo_uc = payInfo as SDKUCPayInfo;
		bool ret = false;
		object[] paramArray = new object[] {
			payInfo_uc.AllowContinuousPay,
			payInfo_uc.Amount,
			payInfo_uc.ServerId,
			payInfo_uc.RoleId,
			payInfo_uc.RoleName,
			payInfo_uc.Grade,
			payInfo_uc.CustomInfo,
			payInfo_uc.NotifyURL
		};
		InvokeJavaMethod(true, "pay", paramArray, ref ret);
		return !ret;
	}
	
	public override bool IsSDKInitializing()
	{
        bool ret = false;
		return InvokeJavaMethod<bool>(true, "isInitializingSDK", null, ref ret);
	}
	
	public override bool IsLogined()
	{
        bool ret = false;
		return InvokeJavaMethod<bool>(true, "islogin", null, ref ret);
	}
    
    /// <summary>
    /// Sends the role's five fields, in this order, to the Java submitExtendData method; the result
    /// flag is ignored.
    /// </summary>
    public void SubmitExtendData(SDKUCLoginRoleInfo info)
    {
        bool ret = false;
        object[] paramArray = new object[]
        {
			info.roleId,
            info.roleName,
            info.roleLevel,
            info.zoneId,
            info.zoneName
        };
        InvokeJavaMethod(true, "submitExtendData", paramArray, ref ret);
    }
}
}
