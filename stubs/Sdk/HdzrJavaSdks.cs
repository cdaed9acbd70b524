// Stand-ins for the publishers' Java SDK classes that ly.SDKBelravel, ly.SDK360 and ly.SDKUC
// reach through AndroidJavaClass (see stubs/UnityEngine/AndroidJava.cs), under their Java names.
// Sign-in answers with VendorAccount.Name (360's code and UC's sid are its tickets); a payment is taken and never paid. The 360 and UC quit
// (the SDK's quit dialog, confirmed) calls the game back on its Main object.
namespace com.belravel.ent.hdzr
{
	public class GameSDKBelravel
	{
		private static GameSDKBelravel sInstance = new GameSDKBelravel();
		private bool mInit;
		private bool mLogined;
		private bool mLoginUIOpen;
		private string mSessionID;

		public static GameSDKBelravel getInstance() { return sInstance; }
		public void initSDK(int orientation) { mInit = true; }
		public bool isSDKInit() { return mInit; }
		public bool isSDKInitializing() { return false; }
		/// <summary>Opens the login page, which signs the account in at once or waits for one.</summary>
		public void doLogin()
		{
			mLogined = mInit && VendorAccount.CanSignIn;
			mLoginUIOpen = !mLogined;
			mSessionID = mLogined ? System.Guid.NewGuid().ToString("N") : null;
		}
		public void doLogout(bool resetAutoLogin) { mLogined = false; mLoginUIOpen = false; mSessionID = null; }
		public bool isLogined() { return mLogined; }
		public bool isLoginUIClosed() { return !mLoginUIOpen; }
		public long getUID() { return mLogined ? VendorAccount.Uid : 0; }
		public string getAccountName() { return mLogined ? VendorAccount.Name : null; }
		public string getSessionID() { return mSessionID; }
		public void payForCoin(int exchangeRatio, string gameCoinName, string orderID, int amount, string desc,
			string serverID, string custom1, string custom2, string custom3) { }
	}

	public class GameSDK360
	{
		private static GameSDK360 sInstance = new GameSDK360();
		private bool mInit;
		private bool mLogined;
		private string mCode;

		public static GameSDK360 getInstance() { return sInstance; }
		public void initSDK(bool isLandscape, bool isBGTransparent) { mInit = true; }
		public bool isSDKInit() { return mInit; }
		public bool isSDKInitializing() { return false; }
		public void quitSDK()
		{
			mInit = false; mLogined = false; mCode = null;
			com.unity3d.player.UnityPlayer.UnitySendMessage("Main", "GameQuit360", "");
		}
		public void login()
		{
			mLogined = mInit && VendorAccount.CanSignIn;
			mCode = mLogined ? VendorAccount.Ticket() : null;
		}
		public void switchAccount() { mLogined = false; mCode = null; login(); }
		public bool isLogined() { return mLogined; }
		public void setIsLogined(bool isLogined) { mLogined = isLogined; }
		public string getAuthorizationCode() { return mCode; }
		public string getQihooUserId() { return mLogined ? VendorAccount.Uid.ToString() : null; }
		public string getQihooUserName() { return mLogined ? VendorAccount.Name : null; }
		public void setQihooUserInfo(string id, string name, string avatar, string sex, string area, string nick) { }
		public void setTokenInfo(string accessToken, string refreshToken, string scope, long expiresIn) { }
		public void antiAddicitonQuery() { }
		public void pay(bool isFixedPay, string moneyAmount, string exchangeRate, string productName, string productId,
			string notifyURL, string appUserName, string appUserId, string appExt1, string appExt2, string appOrderId) { }
	}

	public class UCGameSdk
	{
		private static UCGameSdk sInstance = new UCGameSdk();
		private static bool sInit;
		private static string sSid;

		public static UCGameSdk getInstance() { return sInstance; }
		public static void initSDK(bool debugMode, int logLevel, int cpID, int gameID, int serverID, string serverName,
			bool enablePayHistory, bool enableLogout) { sInit = true; }
		public static bool isinitSDK() { return sInit; }
		public static bool isInitializingSDK() { return false; }
		public static void exitSDK()
		{
			sInit = false; sSid = null;
			com.unity3d.player.UnityPlayer.UnitySendMessage("Main", "GameQuitUC", "");
		}
		public static void login(bool enableGameAccount, string gameAccountTitle)
		{
			sSid = sInit && VendorAccount.CanSignIn ? VendorAccount.Ticket() : null;
		}
		public static void logout() { sSid = null; }
		public static bool islogin() { return sSid != null; }
		public static string getSid() { return sSid; }
		public static void submitExtendData(string roleId, string roleName, string roleLevel, string zoneId, string zoneName) { }
		public static void pay(bool allowContinuousPay, float amount, int serverId, string roleId, string roleName,
			string grade, string customInfo, string notifyURL) { }
	}
}
