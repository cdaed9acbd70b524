/*
 * Runs the client side of an HTTP portal. It builds checksummed GET URLs from the device hash, a
 * timestamp and fixed key strings, sends them through the game's HttpRequest, and parses replies
 * whose XML root is "belravel" in private callbacks. Those callbacks update shared singleton state
 * (current step, user, password, login check, timestamp offset, server list, game server endpoint)
 * and fire ClientEventMgr events. The usual order is Start, then the server-list callback, then
 * Login, then the login callback, which hands the endpoint to Game.Login. Registration, password,
 * billing and receipt requests depend on mLoginCheck, mGameServer.gameCheck, mLoginedServerID and
 * mUser, which those earlier replies store. Static helpers route device-side storage and
 * notifications through AndroidPlatform.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using ly.ui;

namespace ly
{
	public class PortalClient
	{
        /// <summary>
        /// Progress of the server-list and login flow. Request methods set the "-ing" value before
        /// sending, and callbacks move it to the "-ed" value or to ES_Error. Most failed network
        /// callbacks also set ES_Error, including ones for unrelated requests such as billing or
        /// password changes.
        /// </summary>
        public enum EStep
        {
            ES_Uinit,
            ES_GettingServerList,
            ES_GettedServerList,
            ES_Logining,
            ES_Logined,
            ES_Error,
        }
	
		/// <summary>
		/// Created on the first GetInstance call and then reused for the rest of the process. All
		/// instance state below is shared through this single object.
		/// </summary>
		private static PortalClient	msInstance = null;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static PortalClient GetInstance ()
		{
			// Creating the instance runs the private constructor, which reads
			// Game.GetInstance().GameConfig, so Game must be reachable before the first call.
			if (msInstance==null) {
				msInstance = new PortalClient();
			}
			
			return msInstance;
		}

        /// <summary>
        /// Read-only from outside; only this class's request methods and callbacks change the step.
        /// </summary>
        public EStep                CurStep
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mCurStep; }
        }
        /// <summary>
        /// Starts empty. It can be filled by the server-list reply (only while still empty),
        /// overwritten by a non-empty userName in the login reply, or set by a successful account
        /// upgrade.
        /// </summary>
        public string               User
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mUser; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { mUser = value; }
        }
        /// <summary>
        /// Holds whatever form the portal and local storage use, not necessarily plain text.
        /// AccountLevelup and RequestChangePassword store an MD5 here on success, and the
        /// server-list reply can supply it or pull it from PlayerPrefs.
        /// </summary>
        public string               Password
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mPassword; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { mPassword = value; }
        }
        /// <summary>
        /// Reads mLoginedServerID, which stays uint.MaxValue until a login reply carries a
        /// serverInfo node. The billing and receipt requests send it as serverRealmID.
        /// </summary>
        public uint                 LoginServerId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mLoginedServerID; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { mLoginedServerID = value; }
        }
        /// <summary>
        /// Filled piecewise by _LoginCB. Its gameCheck is the value that every billing and receipt
        /// checksum starts with.
        /// </summary>
        public GameServerInfo       GameServer
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mGameServer; }
        }
        /// <summary>
        /// Entries accumulate across server-list replies. A server id already present is skipped,
        /// so the first entry seen for an id wins, and the shown code never removes entries.
        /// </summary>
        public Dictionary<uint,ServerInfo>  ServerList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mServerList; }
        }
        /// <summary>
        /// The server-list reply sets this from the rec-server element, passing uint.MaxValue to
        /// the parser as the fallback when the element is absent.
        /// </summary>
        public uint                 RecServerID
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mRecServerID; }
        }
        /// <summary>
        /// The id Login uses when Game.mReturnSelectRole makes the server-list callback log in
        /// straight away. It has the same uint.MaxValue fallback as RecServerID.
        /// </summary>
        public uint                 PreServerID
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return mPreServerID; }
        }

        /// <summary>
        /// Sent as its integer value in the server-list URL, in the deviceType or devtype
        /// parameter.
        /// </summary>
        private enum TargetDev
        {
            kTargetWindows = 0,
            kTargetLinux = 1,
            kTargetMacOS = 2,
            kTargetAndroid = 3,
            kTargetIphone = 4,
            kTargetIpad = 5,
            kTargetBlackBerry = 6,
            kTargetNaCl = 7,
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        TargetDev GetDevType()
        {
            // Only Android (3) and the iPhone player (4) are told apart. Every other runtime
            // platform, including the editor, falls through to kTargetWindows (0).
            if (Application.platform == RuntimePlatform.Android)
                return TargetDev.kTargetAndroid;
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                return TargetDev.kTargetIphone;

            return TargetDev.kTargetWindows;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        private PortalClient()
		{
            // Field initializers are overwritten here. The portal base URL is replaced by the
            // "PortalURL" entry of the game config when that key exists, while the notification
            // URL has no such override.
            mNotificationURL = "http://notify.portal.example/spportal";
            mPortalURL = "http://s1.portal.example:9090/scportal";
            TmpKey = "";
            Hash = "";
            mUser = "";
            mPassword = "";
            // uint.MaxValue is the "no server" marker for the logged-in, recommended and previous
            // server ids.
            mLoginedServerID = uint.MaxValue;
            mGameServer = new GameServerInfo();
            mServerList = new Dictionary<uint, ServerInfo>();
            mRecServerID = uint.MaxValue;
            mPreServerID = uint.MaxValue;
            // This key string is read only by SendClientStatus for its checksum; the server-list
            // requests spell the same literal inline.
            mstrSeverListKey="<SERVER_LIST_KEY>";
            cfg.Cfg cfg = Game.GetInstance().GameConfig;
            if (cfg.Contains("PortalURL")){
                mPortalURL = cfg.GetValue("PortalURL");
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public static string 	GetTimeStamp()
		{
			// Whole seconds since the Unix epoch, in UTC, from the device clock. Convert.ToInt64
			// rounds the fractional seconds to the nearest integer. No server correction is
			// applied here; GetServerTimeStamp adds that.
			return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		public static long 	GetTimeStampInt64()
		{
            // Same value as GetTimeStamp but numeric. It is the base that mTimeStampOffset is
            // measured against.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool 	IsTmpAccount(string account)
		{
			// True only on EP_IOS for an account string without '@'. A null account throws
			// NullReferenceException from Contains.
			return (Game	.GetInstance().Platform == Game.EPlatform.EP_IOS && !account.Contains("@"));
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string 		GetServerTimeStamp() {
			// Decimal string form of the corrected time, used as the time parameter by the login,
			// billing, receipt and password requests.
			return GetServerTimeStampInt64().ToString();
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		public long 	GetServerTimeStampInt64() {
			// Local time plus the offset learned from the last server-list reply. With local 5000
			// and an offset of 30 it returns 5030; before any reply the offset is 0.
			return GetTimeStampInt64() + mTimeStampOffset;
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void PushNotification(string title, string text)
		{
			// Each notification gets the current counter value as its id and then the static
			// counter advances, so ids start at 0 and rise by one per call for the life of the
			// process.
			AndroidPlatform.PushNotification(mCurNotifyID, title, text);
			mCurNotifyID++;
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ClearAllNotification()
		{
            Debug.Log("__in ClearAllNotification");
            Debug.Log("__in ClearAllNotification android");
			AndroidPlatform.ClearAllNotification();
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetMacAddr()
		{
			// Always returns the same constant, and that constant is what the auth strings carry
			// in their mac field.
			return "Unknown";
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void DeleteTmpKey()
		{
            // Writes an empty string rather than removing the entry. Login treats an empty tmp key
            // as missing and asks the portal for a new one when the game needs it.
            AndroidPlatform.SetTmpKey("");
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DeleteValue(string key)
        {
            // Same pattern as DeleteTmpKey: the stored value becomes empty rather than deleted.
            AndroidPlatform.SetValue(key, "");
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SaveTmpKey(string key)
		{
			AndroidPlatform.SetTmpKey(key);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetTmpKey()
		{
			return AndroidPlatform.GetTmpKey();
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SetValue(string key, string value)
		{
			AndroidPlatform.SetValue(key, value);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetValue(string key,string def)
		{
			return AndroidPlatform.GetValue(key, def);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetDeviceHash()
		{
			// This device id is the "hash" parameter of nearly every portal request and part of
			// several checksums and auth strings.
			string hash = AndroidPlatform.GetDeviceID();
			return hash;
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string EncodeToBase64(string src)
		{
			// UTF-8 bytes, then standard Base64 from Convert.ToBase64String. For example, "ab"
			// becomes "YWI=".
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(src);
			string base64 = System.Convert.ToBase64String(bytes);
            
			return base64;
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string DecodeBase64(string src)
		{
			// Convert.FromBase64String throws FormatException for text that isn't valid Base64.
			byte[] bytes = System.Convert.FromBase64String(src);
			return System.Text.Encoding.UTF8.GetString(bytes);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public static string GetAuth()
        {
            // Builds a query-style string (version, mac, udid, uuid) and Base64-encodes it. The
            // udid and uuid fields come from AssetManager.GetMD5 applied to the literal strings
            // "udid" and "uuid".
            string info = string.Format("version={0}&mac={1}&udid={2}&uuid={3}",
                Game.GetInstance().Version,
                GetMacAddr(),
                AssetManager.GetMD5("udid"),
                AssetManager.GetMD5("uuid"));
            return EncodeToBase64(info);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetPPAuth()
        {
            PlatformSDKManager sdk = PlatformSDKManager.GetInstance();
            // Same shape as GetAuth with a puser_id field from the platform SDK's user id appended
            // before encoding.
            string info = string.Format("version={0}&mac={1}&udid={2}&uuid={3}&puser_id={4}",
                Game.GetInstance().Version,
                GetMacAddr(),
                AssetManager.GetMD5("udid"),
                AssetManager.GetMD5("uuid"),
                sdk.GetUserID());
            return EncodeToBase64(info);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Get360Auth()
        {
            // Same five fields as GetPPAuth, but puser_id is always empty.
            string info = string.Format("version={0}&mac={1}&udid={2}&uuid={3}&puser_id={4}",
                Game.GetInstance().Version,
                GetMacAddr(),
                AssetManager.GetMD5("udid"),
                AssetManager.GetMD5("uuid"),
                "");
            return EncodeToBase64(info);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string 	GetVerify(string auth,string password,string time)
		{
			// Side effect: the tmp key read from device storage is kept in the public TmpKey
			// field.
			string key = PortalClient.GetTmpKey();
			TmpKey = key;
            string md5key = "<LOGIN_VERIFY_KEY>";
            // The checksum nests two MD5 steps. The inner step is MD5(password + tmpKey); the
            // outer is MD5(auth + time + inner + fixed key). The same password string must
            // therefore reach the portal in the form it expects.
            string verify = AssetManager.GetMD5(auth+time+AssetManager.GetMD5(password + key) + md5key);
			return verify;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		public void	Start()
		{
            // Picks the server-list request by platform: EP_IOS, then EP_BELRAVEL_WEB, then every
            // other platform through the "/pp" variant. Each passes true, which the callback
            // receives as its userData.
            if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
            {
                RequestAppStoreServerList(true);
            }
            else if (Game.GetInstance().Platform == Game.EPlatform.EP_BELRAVEL_WEB)
            {
                RequestWebServerList(true);
            }
            else
            {
                RequestPPServerList(true);
            }
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public void 	RequestResetTmpKey()
        {
            // The checksum order here is hash + timestamp + key, unlike the server-list requests,
            // which use hash + key + timestamp. The reply goes to _RequestResetTmpKeyCB, which
            // resumes a pending Login.
            string Md5Key 		 = "<SERVER_LIST_KEY>";
            string hash 		 = GetDeviceHash();
            string timeStamp 	 = GetTimeStamp();
			string checkSum 	 = AssetManager.GetMD5(hash + timeStamp + Md5Key);
            
            string url = string.Format("{0}/getTmpKey?req=getTmpKey&gameName={1}&hash={2}&verify={3}&time={4}",
			                           mPortalURL, Game.GetInstance().GameName, hash, checkSum, timeStamp);
            
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            http.GET(url, _RequestResetTmpKeyCB, null);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public void 	RequestAppStoreServerList(bool autoLogin)
		{
            string Md5Key 		 = "<SERVER_LIST_KEY>";
            string hash 		 = GetDeviceHash();
            string timeStamp 	 = GetTimeStamp();
			// Uses the uncorrected local timestamp; mTimeStampOffset is only set by this request's
			// own reply.
			string checkSum 	 = AssetManager.GetMD5(hash + Md5Key + timeStamp);
            string auth          = GetAuth();
            string osVersion     = "Unknown";
            string platformString = ((int)Game.GetInstance().Platform).ToString();
            string devtypeString = ((int)GetDevType()).ToString();
			// Parameters are concatenated unescaped; auth is already Base64 text. The device type
			// goes in a "deviceType" parameter here and in "devtype" in RequestWebServerList.
			string url = mPortalURL + "/getServers?req=getServer&hash=" + hash +
				"&auth=" + auth + "&gameName=" + Game.GetInstance().GameName +
					"&verify=" + checkSum +"&time=" + timeStamp +
					"&osversion="+ osVersion+"&deviceType="+ devtypeString + "&platform=" + platformString;
            
			// The step is set before sending, so CurStep reports the request as in flight until
			// _GetServerListCB runs.
			mCurStep = EStep.ES_GettingServerList;            
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            // autoLogin is boxed as userData, and _GetServerListCB unboxes it with a bool cast, so
            // userData must stay a bool.
            http.GET(url, _GetServerListCB, autoLogin);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public void 	RequestWebServerList(bool autoLogin)
		{
            string Md5Key 		 = "<SERVER_LIST_KEY>";
            string hash 		 = GetDeviceHash();
            Debug.LogError(Application.persistentDataPath );
            string timeStamp 	 = GetTimeStamp();
			// Same checksum order as the App Store variant: hash + key + timestamp.
			string checkSum 	 = AssetManager.GetMD5(hash + Md5Key + timeStamp);
            string auth          = GetAuth();		
			string osVersion     = "Unknown";
            string platformString = ((int)Game.GetInstance().Platform).ToString();
            string devtypeString = ((int)GetDevType()).ToString();
            
            // Same request as RequestAppStoreServerList except for the device-type parameter name.
            string url = mPortalURL + "/getServers?req=getServer&hash=" + hash +
                "&auth=" + auth + "&gameName=" + Game.GetInstance().GameName +
                    "&verify=" + checkSum + "&time=" + timeStamp +
                    "&osversion=" + osVersion+ "&devtype=" + devtypeString + "&platform=" + platformString;

            mCurStep = EStep.ES_GettingServerList;
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            http.GET(url, _GetServerListCB, autoLogin);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RequestPPServerList(bool autoLogin)
        {            
            string Md5Key = "<SERVER_LIST_KEY>";
            string hash = GetDeviceHash();
            Debug.LogError(Application.persistentDataPath);
            string timeStamp = GetTimeStamp();
            string checkSum = AssetManager.GetMD5(hash + Md5Key + timeStamp);
            string auth = string.Empty;
            // EP_360 gets an auth string whose puser_id is empty; all other platforms reaching
            // here get the SDK user id in puser_id.
            if (Game.GetInstance().Platform == Game.EPlatform.EP_360)
            {
                auth = Get360Auth();
            }
            else
            {
                auth = GetPPAuth();
            }

            PlatformSDKManager platform = PlatformSDKManager.GetInstance();
            platform.GetUserID();
            string userName = platform.GetUserName();
            // EP_360 and EP_UC always send an empty userName. Other platforms need a non-null SDK
            // user name, or the method shows a notice and returns before mCurStep changes, so no
            // request goes out.
            if (Game.GetInstance().Platform == Game.EPlatform.EP_360
                || Game.GetInstance().Platform == Game.EPlatform.EP_UC)
            {   
                userName ="";  
            }
            else
            {
                if (userName == null)
                {
                    Debug.LogError("RequestPPServerList tmpname is null!");
                    ly.ui.UIManager.GetInstance().ShowNoticeDlg("用户名为空!");
                    return;
				}
            }

            string platformString = ((int)Game.GetInstance().Platform).ToString();

            // The "/pp/getServers" path carries userName and platform in place of the osversion
            // and device-type parameters.
            string url = mPortalURL + "/pp/getServers?req=getServer&hash=" + hash +
                "&auth=" + auth + "&gameName=" + Game.GetInstance().GameName +
                    "&verify=" + checkSum + "&time=" + timeStamp +
                    "&userName=" + userName + "&platform=" + platformString;

            Debug.Log("Request serverlist url:" + url);

            // Same in-flight marking as the other server-list requests; the same callback handles
            // all three variants.
            mCurStep = EStep.ES_GettingServerList;
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            
            http.GET(url, _GetServerListCB, autoLogin);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public void 	RegisterAccount(string account, string passwordMD5)
        {
            string md5Key = "<REGISTER_KEY>";

            string hash = GetDeviceHash();
            string time = GetTimeStamp();
            // The checksum is MD5(mLoginCheck + hash + key + time). mLoginCheck is empty until a
            // server-list reply has set it.
            string verify = AssetManager.GetMD5(mLoginCheck + hash + md5Key + time);
            string auth = GetAuth();
            string osVersion = "Unknown";
            byte devType = 0;
            // Overwrites the "Unknown" default with values reported by Game; only osVersion is
            // placed in the URL.
            Game.GetDeviceAndOSVersion(out devType,out osVersion);

            // The account is URL-escaped; passwordMD5 is sent exactly as the caller passes it.
            string name_es = WWW.EscapeURL(account);

            string platformString = ((int)Game.GetInstance().Platform).ToString();

            string url = string.Format("{0}/upgrade?req=register&gameName={1}&userName={2}&password={3}&time={4}&verify={5}&hash={6}&auth={7}&osversion={8}&platform={9}",
                mPortalURL, Game.GetInstance().GameName, name_es, passwordMD5, time, verify, hash, auth, osVersion,platformString);

            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            // The reply only fires CE_PORTAL_REGISTERACCOUNT_REPLY; no credentials are stored
            // locally on success.
            http.GET(url, _RegisterAccountCB, null);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string Build360LoginUrl(string hash, string time,
            uint serverId, int serverType, string user, string password)
        {
            PlatformSDKManager sdk = PlatformSDKManager.GetInstance();
            string AuthorizationCode = sdk.GetAuthorizationCode();
            string uid = "";
            // The user argument is replaced by the stored mUser, so the caller's value has no
            // effect on this URL.
            user = mUser;
            string url = string.Empty;
            string auth = string.Empty;
            string platformString = ((int)Game.GetInstance().Platform).ToString();
            // auth is the Base64 of serverRealmID, userName and hash. The checksum below is
            // MD5(auth + time + fixed key), with no password involved.
            auth = EncodeToBase64(string.Format("serverRealmID={0}&userName={1}&hash={2}",
              serverId, user, hash));
            auth = auth.Replace("\r", "");
            auth = auth.Replace("\n", "");
            string verifyString = AssetManager.GetMD5(auth + time + "<LOGIN_VERIFY_KEY>");
            // Adds the SDK authorization code as "code"; puser_id is always empty here.
            url = string.Format("{0}/pp/login?req=dologin&auth={1}&verify={2}&gameName={3}&time={4}" +
                "&operator={5}&serverRealmID={6}&hash={7}&platform={8}&code={9}&puser_id={10}",
                mPortalURL, auth, verifyString,
                Game.GetInstance().GameName, time, serverType, serverId, hash, platformString, AuthorizationCode,uid);
            // Only the part before '?' is logged, so the query parameters stay out of the log.
            Debug.Log("Build360LoginUrl:" + url.Split('?')[0]);
            return url;            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string BuildBelraVelMobileLoginUrl(string hash, string time,
            uint serverId, int serverType, string user, string password)
        {
            PlatformSDKManager sdk = PlatformSDKManager.GetInstance();
            string AuthorizationCode = sdk.GetAuthorizationCode();
            // The user name comes from the SDK, overriding the argument.
            user = sdk.GetUserName();
            string url = string.Empty;
            string sessionId = sdk.GetSessionID();
            string uid = sdk.GetUserID();
            string auth = string.Empty;
            string platformString = ((int)Game.GetInstance().Platform).ToString();
            auth = EncodeToBase64(string.Format("serverRealmID={0}&userName={1}&hash={2}",
              serverId, user, hash));
            auth = auth.Replace("\r", "");
            auth = auth.Replace("\n", "");
            string verifyString = AssetManager.GetMD5(auth + time + "<LOGIN_VERIFY_KEY>");            
            // Same auth and checksum as the other "/pp/login" builders, plus the SDK session id
            // and user id.
            url = string.Format("{0}/pp/login?req=dologin&auth={1}&verify={2}&gameName={3}&time={4}" +
                "&operator={5}&serverRealmID={6}&hash={7}&platform={8}&code={9}&sessionid={10}&uid={11}",
                mPortalURL, auth, verifyString,
                Game.GetInstance().GameName, time, serverType, serverId, hash, platformString, AuthorizationCode,sessionId,uid) ;
            return url;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string BuildUCMobileLoginUrl(string hash, string time,
            uint serverId, int serverType, string user, string password)
        {
            PlatformSDKManager sdk = PlatformSDKManager.GetInstance();
            string AuthorizationCode = sdk.GetAuthorizationCode();
            // On EP_UC the caller's user (mUser when called through the short Login overload) is
            // kept. On other platforms the SDK user name is used instead.
            if (Game.GetInstance().Platform != Game.EPlatform.EP_UC)
            {
                user = sdk.GetUserName();
            }

            string url = string.Empty;
            string sessionId = sdk.GetSessionID();
            string auth = string.Empty;
            string platformString = ((int)Game.GetInstance().Platform).ToString();
            auth = EncodeToBase64(string.Format("serverRealmID={0}&userName={1}&hash={2}",
              serverId, user, hash));
            auth = auth.Replace("\r", "");
            auth = auth.Replace("\n", "");
            string verifyString = AssetManager.GetMD5(auth + time + "<LOGIN_VERIFY_KEY>");
            // Carries the session id but no authorization code, even though one is fetched above.
            url = string.Format("{0}/pp/login?req=dologin&auth={1}&verify={2}&gameName={3}&time={4}" +
                "&operator={5}&serverRealmID={6}&hash={7}&platform={8}&sessionid={9}",
                mPortalURL, auth, verifyString,
                Game.GetInstance().GameName, time, serverType, serverId, hash, platformString, sessionId);
            Debug.Log("BuildUCMobileLoginUrl:" + url.Split('?')[0]);
            return url;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string BuildBaiduMobileLoginUrl(string hash, string time,
            uint serverId, int serverType, string user, string password)
        {
            PlatformSDKManager sdk = PlatformSDKManager.GetInstance();
            Debug.Log ("BuildBaiduMobileLoginUrl:Enter");
            string AuthorizationCode = sdk.GetAuthorizationCode();
            // Logs only whether a code was received, never the code itself.
            Debug.Log("BuildBaiduMobileLoginUrl:" + (string.IsNullOrEmpty(AuthorizationCode) ? "no code" : "code received"));
            user = sdk.GetUserName();
            Debug.Log("BuildBaiduMobileLoginUrl:" + user);
            string url = string.Empty;
            string sessionId = sdk.GetSessionID();
            string uid = sdk.GetUserID();
            string auth = string.Empty;
            string platformString = ((int)Game.GetInstance().Platform).ToString();
            auth = EncodeToBase64(string.Format("serverRealmID={0}&userName={1}&hash={2}",
              serverId, user, hash));
            auth = auth.Replace("\r", "");
            auth = auth.Replace("\n", "");
            string verifyString = AssetManager.GetMD5(auth + time + "<LOGIN_VERIFY_KEY>");
            // The SDK user name appears twice: inside the Base64 auth and again as a plain
            // userName parameter.
            url = string.Format("{0}/pp/login?req=dologin&auth={1}&verify={2}&gameName={3}&time={4}" +
                "&operator={5}&serverRealmID={6}&hash={7}&platform={8}&sessionid={9}&uid={10}&userName={11}",
                mPortalURL, auth, verifyString,
                Game.GetInstance().GameName, time, serverType, serverId, hash, platformString, sessionId, uid, user);
            Debug.Log("BuildBaiduMobileLoginUrl:" + url.Split('?')[0]);
            return url;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void		Login(uint serverId, int serverType, string user, string password)
		{
			string hash = GetDeviceHash();
			// The last device hash used for a login is kept in the public Hash field.
			Hash = hash;
			string key = PortalClient.GetTmpKey();
			
			// With no stored tmp key on a game that needs one, the arguments are parked in the g_
			// fields and a tmp key is requested. The method returns at once; _RequestResetTmpKeyCB
			// calls Login again with the parked values once the portal returns state "0".
			if (key.Equals("") && Game.GetInstance().IsNeedTmpKey()) {
				g_serverId = serverId;
				g_serverType = serverType;
				g_user = user;
				g_password = password;
                RequestResetTmpKey ();
                ly.ui.UIManager.GetInstance().HideNoticeDlg();
				return;
			}
            
            // Server-corrected time, so the portal's time check sees its own clock, shifted by the
            // offset from the server-list reply.
            string timeStamp = GetServerTimeStamp();
            string auth = "";
            string url = "";
            string platformString = ((int)Game.GetInstance().Platform).ToString();
            
			// EP_IOS is the only branch whose checksum involves the password, through GetVerify,
			// and it also sends the password as a query parameter.
			if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS) {				
				
				auth = EncodeToBase64(string.Format("serverRealmID={0}&userName={1}&hash={2}",
					serverId, user, hash));
				auth = auth.Replace("\r", "");
				auth = auth.Replace("\n", "");
                url	= string.Format("{0}/login?req=dologin&auth={1}&verify={2}&gameName={3}&time={4}&operator={5}&password={6}&platform={7}",
						mPortalURL, auth, GetVerify (auth,password,timeStamp), 
						Game.GetInstance().GameName, timeStamp,serverType,password,platformString);
            } else if (Game.GetInstance().Platform == Game.EPlatform.EP_PP) {
				// EP_PP puts the PPMain token into the Base64 auth next to the server id, user and
				// hash.
				string token_key = PPMain.GetInstance ().Token;
                string uid = "";

                auth = EncodeToBase64(string.Format("serverRealmID={0}&userName={1}&hash={2}&token_key={3}",
					serverId, user, hash, token_key));
				auth = auth.Replace("\r", "");
				auth = auth.Replace("\n", "");
				string verifyString = AssetManager.GetMD5(auth + timeStamp + "<LOGIN_VERIFY_KEY>");
				url = string.Format("{0}/login?req=dologin&auth={1}&verify={2}&gameName={3}&time={4}" +
					"&operator={5}&serverRealmID={6}&hash={7}&platform={8}",
					mPortalURL, auth, verifyString, 
					Game.GetInstance().GameName, timeStamp, serverType, serverId, hash, platformString);
			}else if(Game.GetInstance().Platform == Game.EPlatform.EP_91_ANDROID){
                // The remaining platforms delegate to the builders above. The order of these tests
                // decides which builder wins when IsYWPlatform is true for a platform also tested
                // separately.
                url = BuildBaiduMobileLoginUrl(hash, timeStamp, serverId, serverType, user, password);
            }else if(Game.GetInstance().Platform == Game.EPlatform.EP_360){
                url = Build360LoginUrl(hash, timeStamp, serverId, serverType, user, password);
            }
            else if (Game.GetInstance().IsYWPlatform())
            {
                url = BuildBelraVelMobileLoginUrl(hash, timeStamp, serverId, serverType, user, password);
            } else if (Game.GetInstance().Platform == Game.EPlatform.EP_UC) {
                url = BuildUCMobileLoginUrl(hash, timeStamp, serverId, serverType, user, password);
            }
            // Marked as in flight before sending. _LoginCB moves it to ES_Logined only when the
            // reply has a serverInfo node, or to ES_Error on a network failure.
            mCurStep = EStep.ES_Logining;
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            Debug.Log("login url :" + url.Split('?')[0]);
            // serverId is boxed as a uint and _LoginCB unboxes it with a (uint) cast. Passing any
            // other numeric type here would throw InvalidCastException in the callback.
            http.GET(url, _LoginCB, serverId);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void		Login(uint serverId, int serverType)
		{
			// Uses the stored credentials; this is the overload _GetServerListCB calls for the
			// previous server.
			Login(serverId, serverType, mUser, mPassword);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        public void		AccountLevelup(string userName, string passWord)
		{
			string timeStamp	= GetServerTimeStamp();
            string hash 		= GetDeviceHash();
			// The checksum is MD5(mLoginCheck + hash + fixed key + time), so it depends on a
			// server-list reply having set mLoginCheck first.
			string check		= AssetManager.GetMD5(mLoginCheck + hash + "<ACCOUNT_UPGRADE_KEY>" + timeStamp);
            // Only the MD5 of the new password is sent. The same MD5 is what _AccountLevelupCB
            // saves and puts in mPassword on success.
            string password     = AssetManager.GetMD5(passWord);
			string name_es		= WWW.EscapeURL(userName);						// 防止用户名出现#号,联通机子会切掉#号.

            string platformString = ((int)Game.GetInstance().Platform).ToString();
            
			string url 			= string.Format("{0}/upgrade?req=userInfo&gameName={1}&hash={2}&userName={3}&password={4}&verify={5}&time={6}&platform={7}",
                                                mPortalURL, Game.GetInstance().GameName, PortalClient.GetDeviceHash(), name_es, password, check, timeStamp,platformString);
						
			HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
			// userData is {plain user name, password MD5}, and _AccountLevelupCB reads them back
			// by index 0 and 1 as strings.
			http.GET(url, _AccountLevelupCB, new object[] {userName,password});
			
			Debug.Log("Request Account Levelup");
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public void		CreateBillon(string productId, int money, uint roleId)
		{
            string timeStamp    = GetServerTimeStamp();
            string hash			= GetDeviceHash();
			
			string url 			= "";
			
			// The auth names the logged-in server and the stored user, so this only yields a valid
			// order after _LoginCB has set mLoginedServerID and mGameServer.
			string plainInfo = string.Format("serverRealmID={0}&userName={1}&hash={2}&productID={3}", mLoginedServerID, mUser, hash, productId);
			
			string auth			= EncodeToBase64(plainInfo);
			// The checksum starts with the gameCheck from the login reply: MD5(gameCheck + auth +
			// time + fixed key).
			string check		= AssetManager.GetMD5(mGameServer.gameCheck+auth+timeStamp+"<BILLING_KEY>");
			
			url 				= string.Format("{0}/billno?req=getBillno&gameName={1}&verify={2}&auth={3}&time={4}&roleID={5}",
                                                mPortalURL, Game.GetInstance().GameName, check, auth, timeStamp, roleId);

            // userData is {money, roleId}. _CreateBillonCB unboxes index 1 with a (uint) cast, so
            // roleId must stay a uint at that position.
            object[] cbUserData = new object[] { money, roleId };
			HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
			http.GET(url, _CreateBillonCB, cbUserData);

		}
       
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void     CreateBelraVelBillon(string productId, int money, uint roleId)
        {
            string timeStamp = GetServerTimeStamp();
            string hash = GetDeviceHash();

            string url = "";

            string plainInfo = string.Format("serverRealmID={0}&userName={1}&hash={2}&productID={3}", mLoginedServerID, mUser, hash, productId);

            string auth = EncodeToBase64(plainInfo);
            string check = AssetManager.GetMD5(mGameServer.gameCheck + auth + timeStamp + "<BILLING_KEY>");

            string platformString = ((int)Game.GetInstance().Platform).ToString();
            url = string.Format("{0}/pp/billno?req=getBillno&gameName={1}&verify={2}&auth={3}&time={4}&roleID={5}&platform={6}",
                                                mPortalURL, Game.GetInstance().GameName, check, auth, timeStamp, roleId, platformString);

            object[] cbUserData = new object[] { money, roleId };
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            http.GET(url, _CreateBillonCB, cbUserData);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void exchangeBelraVelGoods(int changeradio, string orderid)
        {
            // Hands payment to the platform SDK directly, with no portal request. The server id is
            // the logged-in id as text, or the text of uint.MaxValue before any login.
            string serverId = mLoginedServerID.ToString();
            PlatformSDKManager platformsdk = PlatformSDKManager.GetInstance();

            
            SDKBelravelPayInfo payInfo = new SDKBelravelPayInfo();
            // The exchange ratio is fixed at 10, and changeradio is passed through as the amount.
            // The desc and custom fields are constants.
            payInfo.exchangeRatio = 10;
            payInfo.amount = changeradio;
            payInfo.gameCoinName = "金币";         
            payInfo.orderID = orderid;

            payInfo.desc = "dayouhui";
            payInfo.serverID = serverId;        
            payInfo.custom1 = "custom1";
            payInfo.custom2 = "custom2";
            payInfo.custom3 = "custom3";
            platformsdk.DoPay(payInfo);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void   CreateUCBillon(string productId, int money, uint roleId)
        {
            string timeStamp = GetServerTimeStamp();
            string hash = GetDeviceHash();

            string url = "";

            string plainInfo = string.Format("serverRealmID={0}&userName={1}&hash={2}&productID={3}", mLoginedServerID, mUser, hash, productId);

            string auth = EncodeToBase64(plainInfo);
            string check = AssetManager.GetMD5(mGameServer.gameCheck + auth + timeStamp + "<BILLING_KEY>");

            string platformString = ((int)Game.GetInstance().Platform).ToString();
            url = string.Format("{0}/pp/billno?req=getBillno&gameName={1}&verify={2}&auth={3}&time={4}&roleID={5}&platform={6}",
                                                mPortalURL, Game.GetInstance().GameName, check, auth, timeStamp, roleId, platformString);

            object[] cbUserData = new object[] { money, roleId };
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            http.GET(url, _CreateBillonCB, cbUserData);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void exchangeUCGoods(int changeradio, string productid, string orderid)
        {

            PlatformSDKManager pfSdk = PlatformSDKManager.GetInstance();

            SDKUCPayInfo payInfo = new SDKUCPayInfo();
            payInfo.AllowContinuousPay = false;
            payInfo.Amount = changeradio;
            // In C#'s default unchecked context, casting uint.MaxValue (no login yet) to int gives
            // -1.
            payInfo.ServerId = (int)mLoginedServerID;

            string rolename = string.Empty;
            string roleid = string.Empty;
            string rolelevel = string.Empty;
            // Role name and id stay empty when there is no local player. The role id is the
            // player's UID.obj_idx as text.
            Actor pkplayer = Game.GetInstance().GetLocalPlayer();
            if (pkplayer != null)
            {
                rolename = pkplayer.UserName;
                roleid = pkplayer.UID.obj_idx.ToString();
            }
            if (DBActor.LocalActorInfo != null)
            {
                rolelevel = DBActor.LocalActorInfo.level.ToString();
            }

            payInfo.RoleId = roleid;
            
            payInfo.RoleName = rolename;

            // The SDK is given a fixed notify URL rather than one derived from mPortalURL.
            payInfo.NotifyURL = "http://203.0.113.10/portal_collection/pp/ucCharge";

            pfSdk.DoPay(payInfo);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void        Create360Billon(string productId, int money, uint roleId)
        {
            string timeStamp = GetServerTimeStamp();
            string hash = GetDeviceHash();

            string url = "";

            string plainInfo = string.Format("serverRealmID={0}&userName={1}&hash={2}&productID={3}", mLoginedServerID, mUser, hash, productId);

            string auth = EncodeToBase64(plainInfo);
            string check = AssetManager.GetMD5(mGameServer.gameCheck + auth + timeStamp + "<BILLING_KEY>");

            string platformString = ((int)Game.GetInstance().Platform).ToString();
            url = string.Format("{0}/pp/billno?req=getBillno&gameName={1}&verify={2}&auth={3}&time={4}&roleID={5}&platform={6}",
                                                mPortalURL, Game.GetInstance().GameName, check, auth, timeStamp, roleId, platformString);

            object[] cbUserData = new object[] { money, roleId };
            HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
            http.GET(url, _CreateBillonCB, cbUserData);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void			exchange360Goods(int changeradio,string productid,string orderid)
        {
            string serverId = mLoginedServerID.ToString();
            PlatformSDKManager platformsdk = PlatformSDKManager.GetInstance();
            
            SDK360PayInfo payInfo = new SDK360PayInfo();
            // The amount is scaled by 100 and sent as text: changeradio 6 becomes "600", with the
            // exchange rate given separately as "10".
            payInfo.moneyAmount =(changeradio*10*10).ToString();
            payInfo.exchangeRate = "10";
            payInfo.productName = "金币";
            payInfo.productId = productid;
            payInfo.appOrderId = orderid;
			
			string rolename = string.Empty;
			string roleid = string.Empty;
			// As in exchangeUCGoods, the role fields stay empty without a local player, and they
			// are logged before being copied into the pay info.
			Actor pkplayer = Game.GetInstance().GetLocalPlayer();
			if (pkplayer != null)
			{
				rolename = pkplayer.UserName;
				roleid = pkplayer.UID.obj_idx.ToString();
			}

            Debug.Log("exchange360Goods productId:"+productid);
            Debug.Log("exchange360Goods orderid:"+orderid);
            Debug.Log("exchange360Goods rolename:" + rolename);
            Debug.Log("exchange360Goods roleId:" + roleid);


			payInfo.appUserName = rolename;
			payInfo.appUserId = roleid;

            platformsdk.DoPay(payInfo);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public void 	ProcessReceipt(string receipt, string productId, uint roleId)
		{
			string timeStamp	= GetServerTimeStamp();
			string hash 		= GetDeviceHash();
			// This checksum differs from the billing one: MD5(gameCheck + GameName + hash + time +
			// fixed key), with no auth part.
			string verify		= AssetManager.GetMD5(mGameServer.gameCheck+Game.GetInstance().GameName+hash+timeStamp+"<BILLING_KEY>");
			string userName_es 	= WWW.EscapeURL(mUser);
						
			// The receipt travels Base64-encoded and the user name URL-escaped. The server id is
			// the logged-in one, so this also depends on a prior successful login.
			string url = string.Format("{0}/receipt?req=audit&gameName={1}&userName={2}&verify={3}&receipt_data={4}" + 
				"&serverRealmID={5}&hash={6}&productID={7}&roleID={8}&time={9}",
				                           mPortalURL, Game.GetInstance().GameName, userName_es, verify, EncodeToBase64(receipt),
				                           mLoginedServerID, hash, productId, roleId, timeStamp);

			// userData is {productId, roleId}, which _ProcessReceiptCB reads as a string and a
			// uint.
			object[] cbUserData = new object[] {productId, roleId};
			HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
			http.GET(url, _ProcessReceiptCB, cbUserData);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public void 	RequestWorldServerInfo(uint serverId)
		{
			string timeStamp	= GetServerTimeStamp();
			string hash 		= GetDeviceHash();
			// The checksum covers only the game name and the corrected time, with no fixed key and
			// no device hash.
			string check		= AssetManager.GetMD5(Game.GetInstance().GameName + timeStamp);
            
            string url = string.Format("{0}/getWorldServer?gameName={1}&verify={2}&time={3}&serverRealmID={4}",
                                       mPortalURL, Game.GetInstance().GameName, check, timeStamp, serverId);

			HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
			// serverId is boxed as a uint for _WorldServerInfoCB, which unboxes it with a (uint)
			// cast.
			http.GET(url, _WorldServerInfoCB, serverId);						
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public void		RequestChangePassword(string newPassword)
        {
            string timeStamp    = GetServerTimeStamp();
			string hash 		= GetDeviceHash();
            // The proof of the current password mirrors GetVerify's inner step, MD5(mPassword +
            // tmpKey), wrapped as MD5(mLoginCheck + hash + time + inner + fixed key).
            string check		= AssetManager.GetMD5(mLoginCheck + hash + timeStamp + AssetManager.GetMD5(mPassword + GetTmpKey()) + "<CHANGE_PASSWORD_KEY>");
			string password     = AssetManager.GetMD5(newPassword);
			string name_es		= WWW.EscapeURL(mUser);						// 防止用户名出现#号,联通机子会切掉#号.
            string platformString = ((int)Game.GetInstance().Platform).ToString();

			string url 			= string.Format("{0}/upgrade?req=chgPassword&gameName={1}&hash={2}&userName={3}&password={4}&verify={5}&time={6}&platform={7}",
                                                mPortalURL, Game.GetInstance().GameName, hash, name_es, password, check, timeStamp, platformString);
						
			HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
			// The new password's MD5 rides along as userData so _ChangePasswordCB can store
			// exactly what was sent.
			http.GET(url, _ChangePasswordCB, password);
			
			Debug.Log("Request Change Password.");	
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void 	RegisterNotificationToken(string token)
		{	
			string timeStamp	= GetServerTimeStamp();
			string hash			= GetDeviceHash();
			// The checksum is MD5(hash + fixed key + time), using the corrected time.
			string verify		= AssetManager.GetMD5(hash + "<NOTIFICATION_KEY>" + timeStamp);
								
			// The token is normalized before escaping: "AB-CD-12" becomes "abcd12".
			token = token.Replace("-", "");
			token = token.ToLower();
			
			string tokenEsc		= WWW.EscapeURL(token);

			// This request goes to mNotificationURL, the only one in the class that does not use
			// mPortalURL.
			string url 			= string.Format("{0}/deviceupdate?req=token&deviceToken={1}&gameName={2}&hash={3}&time={4}&version={5}&verify={6}",
				                                mNotificationURL, tokenEsc, Game.GetInstance().GameName, hash, timeStamp, Game.GetInstance().Version, verify);	
			HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
			http.GET(url, _RegisterNotificationTokenCB, token);

		}
		
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public void		_RequestResetTmpKeyCB(string url, string error, string reply, object userData)
		{
            // The error argument is not checked. A null or malformed reply makes LoadXml throw,
            // and the catch below only logs it.
            XmlDocument xml = new XmlDocument();
            try
            {
                xml.LoadXml(reply);
                XmlNode belravelNode = xml.SelectSingleNode("belravel");
                if (belravelNode != null)
                {
                    XmlElement stateElement = belravelNode.SelectSingleNode("state") as XmlElement;
                    if (stateElement != null)
                    {
                        string value = stateElement.GetAttribute("value");
                        string tmpKey = stateElement.GetAttribute("tmpKey");
                        // Only state "0" stores the new key and resumes the parked login with the
                        // g_ values. Any other state logs the reply and leaves the login abandoned
                        // with no event fired.
                        if (value.Equals("0"))
                        {
                            SaveTmpKey(tmpKey);
                            Login(g_serverId, g_serverType, g_user, g_password);
                        }
                        else
                        {
							Debug.LogError("_RequestResetTmpKeyCB reply:"+reply);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // The try also wraps the resumed Login call, so an exception thrown there is
                // logged here rather than propagated.
                Debug.LogError(e);
            }
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_GetServerListCB(string url, string error, string reply, object userData) {
			// Unboxed from the userData each server-list request passes.
			bool autoLogin = (bool)userData;
			
			CAccessPortalInfoArgs args = new CAccessPortalInfoArgs();
			
			// A network error, a null reply and an empty reply all give arg -999 and ES_Error.
			if (error!=null || reply==null || reply.Length==0) {
				
				mCurStep = EStep.ES_Error;
				
				args.arg = -999;
				
				if (error!=null) {
				// Only the text before the first ':' is shown, so "Timeout: host" becomes
				// "Timeout". An error with no ':' is used whole.
				int i = error.IndexOf(":");
					
					if (i>=0) {
						if (i<error.Length) {
							args.Error = error.Substring(0, i);
						} else {
							args.Error = error;
						}
					} else {
						args.Error = error;
					}
				} else {
					// A fixed message is used when the reply is empty without an error.
					args.Error = "服务器返回信息为空!";
				}
				ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY, args);
				return;
			}

            XmlDocument xml = new XmlDocument();
            try
            {
                // When parsing fails, the event fires with -999 but mCurStep is not changed, so it
                // stays ES_GettingServerList.
                xml.LoadXml(reply);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                args.arg = -999;
                args.Error = "协议解析错误!";
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY, args);
                return;
            }

            int state = 0;
            XmlNode xmRoot = xml.SelectSingleNode("belravel");
            if (xmRoot != null)
            {
                XmlNode headNode = xmRoot.SelectSingleNode("id");
                string id = headNode.InnerText;
                // 验证码.
                XmlElement stateElement = xmRoot.SelectSingleNode("state") as XmlElement;
                // Stored for later checksums in RegisterAccount, AccountLevelup and
                // RequestChangePassword.
                mLoginCheck = stateElement.GetAttribute("logincheck");
                
                // 时间戳偏移.
                string serverTimeString = stateElement.GetAttribute("time");
                long serverTime = 0;
                Int64.TryParse(serverTimeString, out serverTime);
                // offset = server time - local time. A server time of 5030 against a local 5000
                // gives 30. A missing or unparsable time leaves serverTime 0, so the offset
                // becomes minus the local time.
                mTimeStampOffset = (int)(serverTime - GetTimeStampInt64());
                
                // 读取状态
                if (!Int32.TryParse(stateElement.GetAttribute("value"), out state))
                    Debug.LogError("Belravel Platform XML error!");
                
                // A state that fails to parse is logged, but state stays 0, so processing
                // continues as a success.
                if (0 != state)
                {
                    mCurStep = EStep.ES_Error;
                    
                    args.arg = state;
                    args.Error = "登陆Portal错误, state:" + state;
                    
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY, args);
                    return;
                }
                
                // 读取TmpKey
                stateElement = xmRoot.SelectSingleNode("tmpKey") as XmlElement;
                if (stateElement != null)
                {
                    string tmpKey = stateElement.GetAttribute("value");
                    SaveTmpKey(tmpKey);
                }
                
                // 读取 UserInfo
                stateElement = xmRoot.SelectSingleNode("userInfo") as XmlElement;
                if (stateElement != null)
                {
                    string u = stateElement.GetAttribute("userName");
                    // Existing credentials win: the reply only fills mUser and mPassword while
                    // they are still empty.
                    if (mUser == "")
                    {
                        mUser = u;
                        Debug.Log("_GetServerListCB mUser:" + mUser);
                    }
                    
                    string p = stateElement.GetAttribute("password");
                    if (mPassword == "")
                    {
                        if (p != "")
                        {
                            mPassword = p;
                        }
                        else
                        {
                            // With no password in the reply, the MD5 saved in PlayerPrefs for that
                            // user is used. PlayerPrefs.GetString returns "" when nothing was
                            // saved.
                            mPassword = GetPasswordMD5(mUser);
                        }
                    }
                }
                
                // 获得服务器列表
                headNode = xmRoot.SelectSingleNode("servers");
                if (headNode != null)
                {
                    stateElement = headNode.SelectSingleNode("rec-server") as XmlElement;
                    string s = string.Empty;
                    if (stateElement != null)
                    {
                        s = stateElement.GetAttribute("serverRealmID");
                    }
					// Without a rec-server element, the parser receives an empty string with
					// uint.MaxValue as the fallback.
					mRecServerID = DBTextResource.ParseUI_s(s, uint.MaxValue);
                    
                    stateElement = headNode.SelectSingleNode("pre-server") as XmlElement;
                    s = string.Empty;
                    if (stateElement != null)
                    {
                        s = stateElement.GetAttribute("serverRealmID");
                    }
					mPreServerID = DBTextResource.ParseUI_s(s, uint.MaxValue);
                    
                    headNode = headNode.SelectSingleNode("all-servers");
                    if (headNode != null)
                    {
                        // Each child element becomes one ServerInfo. An unparsable serverRealmID
                        // or type leaves 0, because TryParse writes 0 on failure, so malformed ids
                        // collapse onto id 0.
                        foreach (XmlNode serverNode in headNode.ChildNodes)
                        {
                            stateElement = serverNode as XmlElement;
                            if (stateElement != null)
                            {
                                ServerInfo serverInfo =new ServerInfo();
                                s = stateElement.GetAttribute("serverRealmID");
                                uint.TryParse(s, out serverInfo.id);
                                serverInfo.name = stateElement.GetAttribute("serverName");
                                serverInfo.desc = stateElement.GetAttribute("desc");
                                s = stateElement.GetAttribute("type");
                                int.TryParse(s, out serverInfo.type);
                                if (!mServerList.ContainsKey(serverInfo.id))
                                {
                                    mServerList.Add(serverInfo.id, serverInfo);
                                }
                            }
                        }
                    }
                }
                
                // Set before the branch below, so a chained Login sees the list as already
                // received.
                mCurStep = EStep.ES_GettedServerList;
                
                // When returning to role selection, the callback logs into mPreServerID with
                // server type 0 and stored credentials instead of firing the reply event.
                if (Game.GetInstance().mReturnSelectRole)
                {
                    if (Game.GetInstance().Platform == Game.EPlatform.EP_IOS)
                    {
                        Login(mPreServerID, 0);
                    }
                    else if (Game.GetInstance().Platform == Game.EPlatform.EP_360)
                    {
                        Login(mPreServerID, 0);
                    }
                    else if (Game.GetInstance().IsYWPlatform())
                    {
                        Login(mPreServerID, 0);
                    }
                    else 
                    {
                        Login(mPreServerID, 0);
                    }
                }
                else
                {
                    // On success args.arg is 0 and args.Error is left unset.
                    args.arg = state;
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY, args);
                }
            }
            else
            {
                mCurStep = EStep.ES_Error;
                
                args.arg = -999;
                // A reply with another root shows at most its first 100 characters, so a
                // 250-character reply is cut to 100.
                args.Error = "非正常协议:" + reply.Substring(0, Math.Min(100, reply.Length));
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY, args);
            }
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public void		SavePasswordMD5(string account, string psdMD5)
		{
			// Stored under "Account_" plus the account name, for example "Account_player1".
			// GetPasswordMD5 reads the same key.
			PlayerPrefs.SetString("Account_" + account, psdMD5);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public string 	GetPasswordMD5(string account)
		{
			return PlayerPrefs.GetString("Account_" + account);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_LoginCB(string url, string error, string reply, object userData)
		{
			// The unboxed id is recorded as mLoginedServerID only once the reply carries a
			// serverInfo node.
			uint serverId = (uint)userData;		
			
			CAccessPortalInfoArgs args = new CAccessPortalInfoArgs();
			
			if (error!=null || reply==null || reply.Length==0) {
				
				mCurStep = EStep.ES_Error;
				
				args.arg = -999;
				
				if (error!=null) {
					// Same truncation at the first ':' as the server-list callback.
					int i = error.IndexOf(":");
					if (i>=0) {
						args.Error = error.Substring(0, i);
					} else {
						args.Error = error;
					}
				} else {
					args.Error = "服务器返回信息为空!";
				}
				ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_LOGIN_SERVER_REPLY, args);
                return;
			}
			
            XmlDocument xml = new XmlDocument();
            try
            {
                xml.LoadXml(reply);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                args.arg = -999;
                args.Error = "协议解析错误!";
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_LOGIN_SERVER_REPLY, args);
                return;
            }

            string state = "";
            XmlNode rootNode = xml.SelectSingleNode("belravel");
            XmlNode node = rootNode.SelectSingleNode("state");
			XmlElement stateElement = node as XmlElement;
			
			if(stateElement != null) {
				// gamecheck is kept for the billing and receipt checksums. A state that fails to
				// parse becomes 0 through TryParse.
				mGameServer.gameCheck	= stateElement.GetAttribute("gamecheck");
				state 					= stateElement.GetAttribute("value");
				Int32.TryParse(state, out mGameServer.state);
				
				// A non-empty userName from the portal replaces mUser, which is then copied into
				// Game below.
				if (stateElement.HasAttribute("userName")) {
					var userName = stateElement.GetAttribute("userName");
					if (userName != string.Empty) {
						mUser = userName;
						Debug.Log("_LoginCB mUser:" + mUser);
					}
				}

                if (Game.GetInstance().Platform == Game.EPlatform.EP_91_ANDROID)
                {
                    {
                        // On EP_91_ANDROID the SDK receives a freshly created SDKUserInfo with no
                        // fields set.
                        SDKBaidu sdkbaidu = PlatformSDKManager.GetInstance().GetPlatformSDK<SDKBaidu>();

                        SDKUserInfo userInfo = new SDKUserInfo();

                        sdkbaidu.SetUserInfomation(userInfo);
                    }
                }
                else if (Game.GetInstance().Platform == Game.EPlatform.EP_360)
                {
                    // On EP_360 with an access_token attribute, the SDK receives the user id with
                    // mUser as the name, plus the tokens. The expiry comes from the "expires_id"
                    // attribute and is 0 if unparsable.
                    if (stateElement.HasAttribute("access_token"))
                    {
                        string access_token = stateElement.GetAttribute("access_token");
                        string expires_id = stateElement.GetAttribute("expires_id");
                        long _expires_id;
                        Int64.TryParse(expires_id, out _expires_id);
                        string refresh_token = stateElement.GetAttribute("refresh_token");
                        string userId = stateElement.GetAttribute("userId");

                        SDK360 sdk360 = PlatformSDKManager.GetInstance().GetPlatformSDK<SDK360>();
                        SDK360UserInfo userInfo = new SDK360UserInfo();
                        userInfo.Id = userId;
                        userInfo.Name = mUser;

                        sdk360.SetUserInfomation(userInfo);

                        SDK360LoginTokenInfo tokenInfo = new SDK360LoginTokenInfo();
                        tokenInfo.AccessToken = access_token;
                        tokenInfo.RefreshToken = refresh_token;
                        tokenInfo.ExpiresIn = _expires_id;
                        sdk360.SetLoginTokenInfo(tokenInfo);
                        
                    }
                }
            }

            node = rootNode.SelectSingleNode("serverInfo");
			
			// Without serverInfo, only the state is reported. The step stays ES_Logining, and
			// mLoginedServerID and the game server endpoint keep their previous values.
			if (null == node) {
				ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_LOGIN_SERVER_REPLY, new CEventBaseArgs(mGameServer.state));
				return;
			}
			
			stateElement = node as XmlElement;
			mGameServer.ip 		= stateElement.GetAttribute("ip");
			state 				= stateElement.GetAttribute("port");
			// An unparsable port leaves 0.
			UInt32.TryParse(state, out mGameServer.port);
			mGameServer.token	= stateElement.GetAttribute("token");
			
			mLoginedServerID	= serverId;
			
			mCurStep = EStep.ES_Logined;


            // The event fires before the Game fields are updated and before game.Login runs, so
            // listeners still see Game's previous account and server values.
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_LOGIN_SERVER_REPLY, new CEventBaseArgs(mGameServer.state));
            Game game=Game.GetInstance();
            game.Account = mUser;
            game.Password = mPassword;
            game.ServerIP = mGameServer.ip;
            game.ServerPort = (int)mGameServer.port;
            game.ServerID = serverId;
            game.ServerToken = mGameServer.token;
            game.GameCheck = mGameServer.gameCheck;
            // GM_Net is added with a bitwise OR, keeping any mode bits already set.
            game.GameMode =  game.GameMode | Game.EGameMode.GM_Net;
            game.Login();
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_AccountLevelupCB(string url, string error, string reply, object userData)
		{
			// On network failure the notice shows the error text and no reply event fires. The XML
			// handling below isn't wrapped in a try, so malformed replies throw out of the
			// callback.
			if (error!=null || reply=="") {
				
				mCurStep = EStep.ES_Error;
				UIManager.GetInstance().ShowNoticeDlg("网络连接异常:"+error);
				return;
			}
			
			object[] ud = userData as object[];
			string newName 		= ud[0] as string;
			string newPassword 	= ud[1] as string;

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(reply);

            string state = "";
            XmlNode rootNode = xml.SelectSingleNode("belravel");
            XmlNode node = rootNode.SelectSingleNode("state");
            XmlElement stateElement = node as XmlElement;

            state = stateElement.GetAttribute("value");
			int ret = 0;
			// A state that fails to parse is reported as -200, so listeners can tell it apart from
			// the portal's own codes.
			if (!Int32.TryParse(state, out ret))
				ret = -200;
			
			if (0==ret) {
				// On success the MD5 is saved under the new name, and the new name and MD5 become
				// the current credentials.
				SavePasswordMD5(newName, newPassword);
				mUser = newName;
				mPassword = newPassword;
			}
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_ACCOUNT_LEVELUP_REPLY, new CEventBaseArgs(ret));
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_CreateBillonCB(string url, string error, string reply, object userData)
		{
			if (error!=null || reply=="") {
				
				mCurStep = EStep.ES_Error;
				UIManager.GetInstance().ShowNoticeDlg("网络连接异常:"+error);
				return;
			}
			
			object[] ud = userData as object[];
			// Index 1 of the {money, roleId} array built by the billing requests.
			uint roleId		= (uint)ud[1];
			
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(reply);

            string state = "";
            XmlNode rootNode = xml.SelectSingleNode("belravel");
            XmlNode node = rootNode.SelectSingleNode("state");
            XmlElement stateElement = node as XmlElement;

            state = stateElement.GetAttribute("value");
			int ret = 0;
			if (!Int32.TryParse(state, out ret))
				ret = -200;
						
			// billno and userUID are read even when ret is non-zero. GetAttribute returns an empty
			// string for a missing attribute.
			string billno	= stateElement.GetAttribute("billno");
			state			= stateElement.GetAttribute("userUID");
			uint uid		= 0;
			UInt32.TryParse(state, out uid);
			
			// Listeners receive {billno, roleId, ret} in that order.
			object[] argsUserData = new object[3] { billno, roleId, ret};
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_GETBILLNO_REPLY, new CEventBaseArgs(argsUserData));
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_ProcessReceiptCB(string url, string error, string reply, object userData)
		{
			if (error!=null || reply=="") {
				
				mCurStep = EStep.ES_Error;
				UIManager.GetInstance().ShowNoticeDlg("网络连接异常:"+error);
				return;
			}
			
			object[] ud = userData as object[];
			string productId	= ud[0] as string;
			uint roleId			= (uint)ud[1];
			
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(reply);

            string state = "";
            XmlNode rootNode = xml.SelectSingleNode("belravel");
            XmlNode node = rootNode.SelectSingleNode("state");
            XmlElement stateElement = node as XmlElement;

            state = stateElement.GetAttribute("value");
			int ret = 0;
			if (!Int32.TryParse(state, out ret))
				ret = -200;
			
			// The transactionID element is read regardless of ret; its absence throws
			// NullReferenceException here.
			node				= rootNode.SelectSingleNode("transactionID");
			stateElement		= node as XmlElement;
			state				= stateElement.GetAttribute("value");
			string tid			= state;
			
			// Listeners receive {productId, roleId, ret, transactionID} in that order.
			object[] argsUserData = new object[4] { productId, roleId, ret, tid};
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_PROCESS_RECEIPT_REPLY, new CEventBaseArgs(argsUserData));

		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_WorldServerInfoCB(string url, string error, string reply, object userData)
		{
			if (error!=null || reply=="") {
				
				mCurStep = EStep.ES_Error;
				UIManager.GetInstance().ShowNoticeDlg("网络连接异常:"+error);
				return;
			}
			
			// Unboxed from the uint that RequestWorldServerInfo passed.
			uint worldId		= (uint)userData;
			
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(reply);

            string state = "";
            XmlNode rootNode = xml.SelectSingleNode("belravel");
            XmlNode node = rootNode.SelectSingleNode("state");
            XmlElement stateElement = node as XmlElement;

            state = stateElement.GetAttribute("value");
			int ret = 0;
			if (!Int32.TryParse(state, out ret))
				ret = -200;
			
			string ip 			= "";
			int port			= 0;
			// ip and port are read only on success; otherwise listeners get "" and 0.
			if (0 == ret) {
                stateElement = rootNode.SelectSingleNode("server") as XmlElement;
                ip = stateElement.GetAttribute("ip");
                state = stateElement.GetAttribute("port");
				Int32.TryParse(state, out port);	
			}
			// Listeners receive {worldId, ip, port, ret} in that order.
			object[] argsUserData = new object[4] { worldId, ip, port, ret };
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_GETWORLDSERVER_REPLY, new CEventBaseArgs(argsUserData));
		}
		
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_ChangePasswordCB(string url, string error, string reply, object userData)
		{
			if (error!=null || reply=="") {
				
				mCurStep = EStep.ES_Error;

				UIManager.GetInstance().ShowNoticeDlg("网络连接异常:"+error);
				return;
			}
			
			// The MD5 that RequestChangePassword sent, not the plain text.
			string newPassword	= userData as string;
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(reply);

            string state = "";
            XmlNode rootNode = xml.SelectSingleNode("belravel");
            XmlNode node = rootNode.SelectSingleNode("state");
            XmlElement stateElement = node as XmlElement;

            state = stateElement.GetAttribute("value");
			int ret = 0;
			if (!Int32.TryParse(state, out ret))
				ret = -200;
			
			// Only on success does the new MD5 replace mPassword and get saved in PlayerPrefs
			// under the current user.
			if (ret==0) {
				mPassword = newPassword;
				SavePasswordMD5(mUser, mPassword);
			}
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_CHANGEPASSWORD_REPLY, new CEventBaseArgs(ret));	
		}
		
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void 	_RegisterAccountCB(string url, string error, string reply, object userData)
		{
			if (error!=null || reply=="") {
				
				mCurStep = EStep.ES_Error;
				
				UIManager.GetInstance().ShowNoticeDlg("网络连接异常:"+error);
				return;
			}

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(reply);

            string state = "";
            XmlNode rootNode = xml.SelectSingleNode("belravel");
            XmlNode node = rootNode.SelectSingleNode("state");
            XmlElement stateElement = node as XmlElement;

            state = stateElement.GetAttribute("value");

			int ret = 0;
			// Same -200 convention for a state that fails to parse; the result is only reported
			// through the event.
			if (!Int32.TryParse(state, out ret))
				ret = -200;
				
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_REGISTERACCOUNT_REPLY, new CEventBaseArgs(ret));
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void	_RegisterNotificationTokenCB(string url, string error, string reply, object userData)
		{
			if (error != null || reply == "") {
				mCurStep = EStep.ES_Error;
				UIManager.GetInstance().ShowNoticeDlg("网络连接异常:" + error);
				return;
			}
			
			// A bare "0" reply is accepted silently, with no event fired. Otherwise missing nodes
			// leave state empty, which becomes -200.
			if ("0" != reply && "" != reply) {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(reply);

                string state = "";
                XmlNode belravelNode = xml.SelectSingleNode("belravel");
                if (belravelNode != null)
                {
                    XmlNode stateNode = belravelNode.SelectSingleNode("state");
                    if (stateNode != null)
                    {
                        XmlElement stateElement = stateNode as XmlElement;
                        if (stateElement != null)
                        {
                            state = stateElement.GetAttribute("value");
                        }
                    }
                }

                int ret = 0;
                if (!Int32.TryParse(state, out ret))
                    ret = -200;

                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PORTAL_REGISTERNOTIFICATION_TOKEN_REPLY, new CEventBaseArgs(ret));
			}
		}

		/// <summary>
		/// Sent as its integer value in the status parameter of SendClientStatus.
		/// </summary>
		public enum	ClientStatus
		{
			SCS_EnterGame		= 1,
			SCS_PlatformLogin	= 2,
		}
		
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public void 		SendClientStatus(string strHash,ClientStatus eStatus,int uiPlatform)
		{
			// A null or empty hash sends nothing.
			if(strHash == null || strHash.Length == 0) {
				return;
			}

			string timestamp	= GetTimeStamp();
			// The checksum is MD5(hash + mstrSeverListKey + local timestamp). The timestamp
			// parameter is named "times" in this URL.
			string checksum		= AssetManager.GetMD5(strHash+mstrSeverListKey+timestamp);
			string url			= mPortalURL + "/device_status_register?hash="+strHash+"&status="+(int)(eStatus)+
				                   "&platform="+uiPlatform+"&gameName="+Game.GetInstance().GameName+
				                   "&verify="+checksum+"&times="+timestamp;
			HttpRequest http = Game.GetInstance().MainInterface.GetHttpRequest();
			// No userData is passed, and the callback only looks at the error.
			http.GET(url, OnSendClientStatusCB);
		}
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		private void	OnSendClientStatusCB(string url, string error, string reply, object userData)
        {
        	// The reply is ignored; only a network error is logged, together with the request URL.
        	if(error != null)
        	    Debug.LogError("error:" + error + "  When send:" + url );
        }
		/// <summary>
		/// Static, so notification ids keep counting across the whole process, not per instance.
		/// </summary>
		private static int			mCurNotifyID		= 0;
		private EStep				mCurStep			= EStep.ES_Uinit;
		private string				mUser				= "";
		private string				mPassword			= "";
		/// <summary>
		/// Empty until a server-list reply supplies logincheck. Registration, account upgrade and
		/// password change checksums all start with it.
		/// </summary>
		private string				mLoginCheck			= "";
		/// <summary>
		/// Seconds to add to local time to match the portal clock. It is rewritten by each
		/// server-list reply.
		/// </summary>
		private int					mTimeStampOffset	= 0;
		private uint				mLoginedServerID	= uint.MaxValue;
		public string				mNotificationURL    = "";
		public string				mPortalURL			= "";

		/// <summary>
		/// TmpKey mirrors the key GetVerify last read. Hash mirrors the device hash Login last
		/// used.
		/// </summary>
		public string               TmpKey              = "";
		public string				Hash				= "";
		/// <summary>
		/// Arguments parked by Login while a tmp key is requested; _RequestResetTmpKeyCB replays
		/// them.
		/// </summary>
		public uint 				g_serverId;
		public int					g_serverType;
		public string				g_user;
		public string				g_password;
		private GameServerInfo		mGameServer			= new GameServerInfo();
		private Dictionary<uint,ServerInfo> mServerList = new Dictionary<uint, ServerInfo>();
		private uint				mRecServerID		= uint.MaxValue;
		private uint				mPreServerID		= uint.MaxValue;
		/// <summary>
		/// Filled by the constructor and read only by SendClientStatus.
		/// </summary>
		private string				mstrSeverListKey	= "";
		
        /// <summary>
        /// Game server endpoint and credentials from the login reply. port and state fall back to 0
        /// when unparsable.
        /// </summary>
        public class GameServerInfo
		{
			public string ip = "";
			public uint port = 0;
			public string token = "";
			public int state = 0;
			public string gameCheck = "";
		}
		
        public class ServerInfo
		{
			/// <summary>
			/// Bit flags, while ServerInfo.type holds the raw integer from the "type" attribute, so
			/// test bits with AND. A type of 34 (0x22) means ET_Hot and ET_CanLogin.
			/// </summary>
			public enum EType {
				ET_Normal		= 0x01,
				ET_Hot			= 0x02,
				ET_CanPay		= 0x04,
				ET_AllCanPay	= 0x08,
				ET_UserManager	= 0x10,
				ET_CanLogin     = 0x20,
			}
			/// <summary>
			/// Parsed from serverRealmID; 0 when that attribute doesn't parse, and also the key in
			/// mServerList.
			/// </summary>
			public uint id;
			public string name = "";
			public string desc = "";
			public int type = 0;
		}
        
	}
}
