// Stand-in for the native side of the iOS player, the "__Internal" library that IOSPlatform and
// PPPlatform call: native/internal.c (built with the C compiler into lib__Internal.so beside the
// program) hands every call to Answer below. It keeps the device's key store; the App Store sells
// nothing (a purchase answers failed) and the PP store never pays (a payment answers
// PPPayResultCodeFail); the PP sign-in answers with VendorAccount.Name. Answers go to the game
// object by name, as the native side's UnitySendMessage does.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public static unsafe class InternalNative
{
	private const string SStoreObject = "Core";
	private const string SPayFailed = "9";
	private static readonly Dictionary<string, string> sValues = new Dictionary<string, string>();
	private static string sPPObject = SStoreObject;

	[DllImport("__Internal")]
	private static extern void StandIn_SetDispatch(delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr> dispatch);

	[ModuleInitializer]
	internal static void Register()
	{
		try
		{
			StandIn_SetDispatch(&Dispatch);
		}
		catch (DllNotFoundException)
		{
		}
	}

	[UnmanagedCallersOnly]
	private static IntPtr Dispatch(IntPtr name, IntPtr a, IntPtr b)
	{
		try
		{
			string answer = Answer(Marshal.PtrToStringUTF8(name), Marshal.PtrToStringUTF8(a), Marshal.PtrToStringUTF8(b));
			return answer == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUTF8(answer);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return IntPtr.Zero;
		}
	}

	private static string Answer(string name, string a, string b)
	{
		string value;
		switch (name)
		{
			case "IOS_GetVersion":
				return "StandIn";
			case "IOS_GetDeviceHash":
				return Md5(Environment.MachineName);
			case "IOS_GetValue":
				return sValues.TryGetValue(a, out value) ? value : b;
			case "IOS_SetValue":
				sValues[a] = b;
				return null;
			case "IOS_DeleteValue":
				sValues.Remove(a);
				return null;
			case "IOS_SavePasswordMD5":
				sValues["password:" + a] = b;
				return null;
			case "IOS_GetPasswordMD5":
				return sValues.TryGetValue("password:" + a, out value) ? value : "";
			case "IOS_Buy":
				Send(SStoreObject, "U3D_ios_app_transaction_failed", a);
				return null;
			case "U3D_initSDK":
				// The store's version check finds no newer client.
				sPPObject = a;
				Send(sPPObject, "U3D_ppVerifyingUpdatePassCallBack", null);
				return null;
			case "U3D_showLoginView":
				if (VendorAccount.CanSignIn)
					Send(sPPObject, "U3D_loginCallBack", Md5(VendorAccount.Name));
				return null;
			case "U3D_currentUserName":
				Send(sPPObject, "U3D_currentUserName", VendorAccount.Name);
				return null;
			case "U3D_currentUserId":
				return VendorAccount.CanSignIn ? (VendorAccount.Uid % int.MaxValue).ToString() : "0";
			case "U3D_exchangeGoods":
				Send(sPPObject, "U3D_payResultCallBack", SPayFailed);
				return null;
			case "U3D_PPlogout":
				Send(sPPObject, "U3D_logOffCallBack", null);
				return null;
		}
		return null;
	}

	private static void Send(string objectName, string method, string arg)
	{
		GameObject target = GameObject.Find(objectName);
		if (target == null)
			return;
		if (arg == null)
			target.SendMessage(method);
		else
			target.SendMessage(method, arg);
	}

	private static string Md5(string text)
	{
		return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}
}
