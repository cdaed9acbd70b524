/*
 * Unity component that starts the PP SDK and records what its callbacks report: login state, a
 * token built from the login payload, a password-update flag and the latest callback text. Awake
 * stores the instance in a static field that GetInstance returns, and the callback methods have no
 * caller inside this class.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PPMain : MonoBehaviour
{
	/// <summary>
	/// Returns null until some PPMain has run Awake; with several instances, the one awakened last
	/// wins.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static PPMain GetInstance()
	{
		return PPMain.msInstance;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Awake()
	{
		PPMain.msInstance = this;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Start()
	{
		// Unity runs Start after Awake, so msInstance is set before the SDK starts. The arguments
		// enable recharge with amount 10 and all four orientation flags, and pass "Core" as the
		// message class name.
		PPPlatform.initSDK(this.mAppId, "YOUR_PP_APP_KEY", false, 10, true, true, true, "close recharge message", true, true, true, true, "Core");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void Update()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnGUI()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_payResultCallBack(string paramNoti)
	{
		int.Parse(paramNoti);
		Console.WriteLine("U3D_payResultCallBack-" + paramNoti);
		this.text = "U3D_payResultCallBack" + paramNoti;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_closePageViewCallBack(string paramNoti)
	{
		Console.WriteLine("U3D_closePageViewCallBack-" + paramNoti);
		this.text = "U3D_closePageViewCallBack" + paramNoti;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_closeWebViewCallBack(string paramNoti)
	{
		Console.WriteLine("U3D_closeWebViewCallBack-" + paramNoti);
		this.text = "U3D_closeWebViewCallBack" + paramNoti;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_loginCallBack(string paramNoti)
	{
		Console.WriteLine("U3D_loginCallBack-userid:" + PPPlatform.currentUserId());
		this.mIsLogin = true;
		this.mToken = "";
		// Takes the first 32 characters of paramNoti two at a time, each pair followed by "|". A
		// payload starting "0A1B" yields "0A|1B|…", because formatting a string argument leaves it
		// as written. A payload shorter than 32 characters makes Substring throw after mIsLogin is
		// already true.
		for (int i = 0; i < 16; i++)
		{
			string text = string.Format("{0:X}", paramNoti.Substring(i * 2, 2));
			this.mToken += text;
			this.mToken += "|";
		}
		Debug.Log("PPLogin success");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_logOffCallBack()
	{
		Console.WriteLine("U3D_logOffCallBack-");
		this.text = "U3D_logOffCallBack";
		this.mIsLogin = false;
		Debug.Log("PP loginout success.");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_currentUserName(string paramCurrentUserName)
	{
		Console.WriteLine("paramCurrentUserName-" + paramCurrentUserName);
		this.text = "paramCurrentUserName-" + paramCurrentUserName;
	}

	/// <summary>
	/// A one-way flag: nothing in this class clears it, so IsUpdated stays true for the instance's
	/// lifetime.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void U3D_ppVerifyingUpdatePassCallBack()
	{
		this.mIsUpdated = true;
	}

	private static PPMain msInstance;

	private string text = "";

	/// <summary>
	/// Set by the login callback, cleared by the logoff callback, and also writable through
	/// IsLogin.
	/// </summary>
	private bool mIsLogin;

	public bool IsLogin
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this.mIsLogin;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			this.mIsLogin = value;
		}
	}

	private bool mIsUpdated;

	public bool IsUpdated
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this.mIsUpdated;
		}
	}

	private string mToken = "";

	public string Token
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this.mToken;
		}
	}

	private int mAppId = 0;

	public int AppID
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this.mAppId;
		}
	}
}
