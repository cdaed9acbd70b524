/*
 * Binds the game to one Android SDK through the PlatformSDK bridge. Init info carries a screen
 * orientation and pay info carries the charge fields, and SDKBelravel forwards init, login,
 * logout, payment and session queries to a Java singleton. The user id, name and session getters
 * ask the Java side on each call, and a failed call shows up as null or false rather than an
 * exception.
 */
using UnityEngine;

namespace ly
{
    public class SDKBelravelInitInfo : SDKInitInfo
    {
        /// <summary>
        /// Sent to Java as its int value, PORTRAIT 0, LANDSCAPE 1, AUTO 2, so reordering the
        /// members changes what the Java side receives.
        /// </summary>
        public enum ScreenOrientation
        {
            PORTRAIT = 0,
            LANDSCAPE,
            AUTO,
        }

        public ScreenOrientation Orientation;
    }

    // payment info
    public class SDKBelravelPayInfo : SDKPayInfo
    {
        /// <summary>
        /// 积分充值比，充值单位转换为游戏内道具的换算比，例如人民币与角色游戏内货币的换算比。10表示1，0.1表示0.1。
        /// </summary>
        public int exchangeRatio;

        /// <summary>
        /// 充值金额（元），如：15 表示 15元 ，0.01 表示 1分.
        /// </summary>
        public int amount;

        /// <summary>
        /// 游戏内道具别名
        /// </summary>
        public string gameCoinName;

        /// <summary>
        /// 订单号
        /// </summary>
        public string orderID;

        /// <summary>
        /// 运营方可自定义传输数据，此数据会在通知url发送过去，将会原封不动的返回。
        /// 可以任意定制，只要能区别用户身份即可。此字段必填
        /// </summary>
        public string desc;

        /// <summary>
        /// 服务器ID，全区全服游戏，默认值"0"传入值不超过20个字符。
        /// </summary>
        public string serverID;

        /// <summary>
        /// 透传参数1
        /// </summary>
        public string custom1;

        /// <summary>
        /// 透传参数2
        /// </summary>
        public string custom2;

        /// <summary>
        /// 透传参数3
        /// </summary>
        public string custom3;
    }

    // base class for game belravel sdk
    public class SDKBelravel : PlatformSDK
    {
        protected string mUserID;
        protected string mUserName;
        protected string mSessionID;
        private bool mResetAutoLogin;

        /// <summary>
        /// These two names are what InvokeJavaMethod resolves, so changing either breaks every call
        /// in this class.
        /// </summary>
        public SDKBelravel()
        {
            mSDKClassName = "com.belravel.ent.hdzr.GameSDKBelravel";
            mSDKGetInstanceFuncName = "getInstance";
        }

        public override bool InitSDK(Game.EPlatform platform, SDKInitInfo initInfo)
        {
            SDKBelravelInitInfo belravelInitInfo = initInfo as SDKBelravelInitInfo;
            // Acceptance depends on Game's IsYWPlatform check, not on the platform argument, which
            // is only stored; a wrong init info type also returns false without touching Java.
            if (!Game.GetInstance().IsYWPlatform() || null == belravelInitInfo)
                return false;

            mPlatform = platform;
            bool isExceptionCaused = false;
            object[] javaParams = new object[] { (int)belravelInitInfo.Orientation };
            this.InvokeJavaMethod(false, "initSDK", javaParams, ref isExceptionCaused);
            // True means only that the Java initSDK call did not throw; whether init has finished
            // is read later through IsSDKInit or IsSDKInitializing.
            return !isExceptionCaused;
        }

        public override bool IsSDKInit()
        {
            bool isExceptionCaused = false;
            // An exception is ignored here and yields false, the same answer as a not yet
            // initialized SDK.
            bool isSDKInit = this.InvokeJavaMethod<bool>(false, "isSDKInit", null, ref isExceptionCaused);
            return isSDKInit;
        }

        public override void Quit()
        {
            bool isExceptionCaused = false;
            // Quit shares doLogout with Logout but passes the stored mResetAutoLogin field, false
            // unless assigned, instead of a caller's choice.
            object[] javaParams = new object[] { mResetAutoLogin };
            this.InvokeJavaMethod(false, "doLogout", javaParams, ref isExceptionCaused);
        }

        public override string GetUserID()
        {
            bool isExceptionCaused = false;
            long uid = this.InvokeJavaMethod<long>(false, "getUID", null, ref isExceptionCaused);
            // The flag is checked because a failed call returns 0, which would otherwise read as
            // the user id "0".
            if (isExceptionCaused)
                return null;

            return uid.ToString();
        }

        public override string GetUserName()
        {
            bool isExceptionCaused = false;
            string username = this.InvokeJavaMethod<string>(false, "getAccountName", null, ref isExceptionCaused);

            return username;
        }

        public override bool DoPay(SDKPayInfo payInfo)
        {
            SDKBelravelPayInfo ywPayInfo = payInfo as SDKBelravelPayInfo;
            if (null == ywPayInfo)
                return false;

            bool isExceptionCaused = false;

            // Positional arguments to payForCoin: amount goes fourth, after orderID, unlike the
            // field order, and moving any entry shifts every later argument on the Java side.
            object[] javaParams = new object[] 
            { 
                ywPayInfo.exchangeRatio, 
                ywPayInfo.gameCoinName, 
                ywPayInfo.orderID, 
                ywPayInfo.amount, 
                ywPayInfo.desc, 
                ywPayInfo.serverID,
                ywPayInfo.custom1,
                ywPayInfo.custom2,
                ywPayInfo.custom3
            };
            this.InvokeJavaMethod(false, "payForCoin", javaParams, ref isExceptionCaused);

            // True means no exception during the call, not that the payment went through.
            return !isExceptionCaused;
        }

        public override string GetSessionID()
        {
            bool isExceptionCaused = false;
            // A failed call yields null here; the flag is not checked.
            string sid = this.InvokeJavaMethod<string>(false, "getSessionID", null, ref isExceptionCaused);
            return sid;
        }

        public override bool IsSDKInitializing()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<bool>(false, "isSDKInitializing", null, ref isExceptionCaused);
        }

        public override void Login(SDKLoginParams loginParams)
        {
            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "doLogin", null, ref isExceptionCaused);
        }

        public override void Logout(bool resetAutoLogin)
        {
            bool isExceptionCaused = false;
            object[] javaParams = new object[] { resetAutoLogin };
            this.InvokeJavaMethod(false, "doLogout", javaParams, ref isExceptionCaused);
        }

        public override bool IsLogined()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<bool>(false, "isLogined", null, ref isExceptionCaused);
        }

        public bool IsLoginUIClosed()
        {
            bool isExceptionCaused = false;
            // Like the other polling queries, this reports false when the Java call throws.
            return this.InvokeJavaMethod<bool>(false, "isLoginUIClosed", null, ref isExceptionCaused);
        }

        public override void SetUserInfomation(SDKUserInfo userInfo)
        {
            // belravel sdk can not tranfer extra user infomation
        }
    }
}
