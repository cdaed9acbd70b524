/*
 * Static C# front end for the PP SDK's native functions linked into the iOS app. It covers
 * initialisation, the login and centre views, a goods exchange order, current-user queries and
 * logout. Each public method returns early in the macOS editor; there, currentUserId yields 0 and
 * the others do nothing. Otherwise arguments are forwarded unchanged. The nested Common class
 * holds numeric codes for SDK web views, pay results and pages.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public class PPPlatform
{
	/// <summary>
	/// Marshalling is positional, so argument order must match the native signature exactly;
	/// initSDK repeats the same thirteen parameters in the same order.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void U3D_initSDK(int paramAppId, string paramAppKey, bool paramIsNSlogData, int paramRechargeAmount, bool paramIsLongComet, bool paramIsLogOutPushLoginView, bool paramIsOpenRecharge, string paramCloseRechargeAlertMessage, bool paramIsDeviceOrientationLandscapeLeft, bool paramIsDeviceOrientationLandscapeRight, bool paramIsDeviceOrientationPortrait, bool paramIsDeviceOrientationPortraitUpsideDown, string paramSendMsgNotiClass);

	[DllImport("__Internal")]
	private static extern void U3D_showLoginView();

	[DllImport("__Internal")]
	private static extern void U3D_showCenterView();

	[DllImport("__Internal")]
	private static extern void U3D_exchangeGoods(double paramPrice, string paramBillNo, string paramBillTitle, string paramRoleId, int paramZoneId);

	[DllImport("__Internal")]
	private static extern void U3D_currentUserName();

	[DllImport("__Internal")]
	private static extern int U3D_currentUserId();

	[DllImport("__Internal")]
	private static extern void U3D_PPlogout();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void initSDK(int paramAppId, string paramAppKey, bool paramIsNSlogData, int paramRechargeAmount, bool paramIsLongComet, bool paramIsLogOutPushLoginView, bool paramIsOpenRecharge, string paramCloseRechargeAlertMessage, bool paramIsDeviceOrientationLandscapeLeft, bool paramIsDeviceOrientationLandscapeRight, bool paramIsDeviceOrientationPortrait, bool paramIsDeviceOrientationPortraitUpsideDown, string paramSendMsgNotiClass)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		PPPlatform.U3D_initSDK(paramAppId, paramAppKey, paramIsNSlogData, paramRechargeAmount, paramIsLongComet, paramIsLogOutPushLoginView, paramIsOpenRecharge, paramCloseRechargeAlertMessage, paramIsDeviceOrientationLandscapeLeft, paramIsDeviceOrientationLandscapeRight, paramIsDeviceOrientationPortrait, paramIsDeviceOrientationPortraitUpsideDown, paramSendMsgNotiClass);
		Debug.Log("Start Init PPSDK");
	}

	/// <summary>
	/// Opens the native login view and returns; no login result comes back from this call, and the
	/// log line follows the native call.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void showLoginView()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		PPPlatform.U3D_showLoginView();
		Debug.Log("Show PP login view");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void showCenterView()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		PPPlatform.U3D_showCenterView();
	}

	/// <summary>
	/// Forwards price as a double along with bill number, title, role id and zone id; none of these
	/// values is checked on the C# side.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void exchangeGoods(double paramPrice, string paramBillNo, string paramBillTitle, string paramRoleId, int paramZoneId)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		PPPlatform.U3D_exchangeGoods(paramPrice, paramBillNo, paramBillTitle, paramRoleId, paramZoneId);
	}

	/// <summary>
	/// The native call returns nothing, so this method gives its caller no name; PPMain's
	/// U3D_currentUserName, which takes a name string, only logs and stores what it receives.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void currentUserName()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		PPPlatform.U3D_currentUserName();
	}

	/// <summary>
	/// Returns 0 in the macOS editor; PPMain's login callback logs whatever this returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static int currentUserId()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return 0;
		}
		return PPPlatform.U3D_currentUserId();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void PPlogout()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		PPPlatform.U3D_PPlogout();
	}

	public class Common
	{
		/// <summary>
		/// Numbered from 1: Recharge is 1 and each later member is one higher, ending at
		/// ForgetPassWord = 8.
		/// </summary>
		public enum PPWebViewCode
		{
			PPWebViewCodeRecharge = 1,
			PPWebViewCodeRechargeRecord,
			PPWebViewCodeExpendRecord,
			PPWebViewCodeHelp,
			PPWebViewCodeRechargeAndExchange,
			PPWebViewCodeUserInfoSecurity,
			PPWebViewCodeBBS,
			PPWebViewCodeForgetPassWord
		}

		/// <summary>
		/// Numbered from 0: Succeed is 0, Fail is 9, UntreatedBillNo is 11, then a gap to
		/// UserOffLine = 88, so raw codes cannot be treated as a dense range.
		/// </summary>
		public enum PPPayResultCode
		{
			PPPayResultCodeSucceed,
			PPPayResultCodeForbidden,
			PPPayResultCodeUserNotExist,
			PPPayResultCodeParamLost,
			PPPayResultCodeNotSufficientFunds,
			PPPayResultCodeGameDataNotExist,
			PPPayResultCodeDeveloperNotExist,
			PPPayResultCodeZoneNotExist,
			PPPayResultCodeSystemError,
			PPPayResultCodeFail,
			PPPayResultCodeCommunicationFail,
			PPPayResultCodeUntreatedBillNo,
			PPPayResultCodeUserOffLine = 88
		}

		/// <summary>
		/// Page codes run from 1 (login view) to 5 (security alert view).
		/// </summary>
		public enum PPPageCode
		{
			PPLoginViewPageCode = 1,
			PPRegisterViewPageCode,
			PPCenterViewPageCode,
			PPUpdatePwdViewPageCode,
			PPAlertSecurityViewPageCode
		}
	}
}
