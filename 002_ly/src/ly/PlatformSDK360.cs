using UnityEngine;

namespace ly
{
    /// <summary>
    /// Both flags are passed to the Java initSDK in the order landscape, then background
    /// transparency.
    /// </summary>
    public class SDK360InitInfo : SDKInitInfo
    {
        public bool IsLandscape;
        public bool IsBGTransparent;
    }

    public class SDK360PayInfo : SDKPayInfo
    {
        public bool IsFixedPay;
        //moneyAmount
        //the amount of money to pay
        //the unit is RMB yuan
        //可以是带小数的,小数点后最多2位,比如0.2,或者0.02是允许的,0.02是2分钱的意思
        public string moneyAmount;

        //exchangeRate
        //the ratio transfer the money to quipment
        //1 for 1
        //10 for 1
        //this param just for display the ratio
        //the amount of quipment besent is calculated by the mSDK server 
        public string exchangeRate;

        //productName
        //the preference advert text,display on payment view for user
        public string productName;

        //productId
        //product numbering
        public string productId;

        //notifyURL
        //server call back URL after the pay has been done properly
        public string notifyURL = "http://203.0.113.10/portal_collection/pp/q360Charge";

        //after the pay has been been done properly,
        //payment callback will send the username and userid to the notify url
        public string appUserName;
        public string appUserId;

        //appExt1,appExt2,appOrderId
        //the appApplys is for passing message,
        //server call back URL will be sent back the value of appExt1,appExt2,appOrderId property after a payment success
        //the three properties is just 'String' type
        public string appExt1;
        public string appExt2;
        public string appOrderId;
    }

    public class SDK360UserInfo : SDKUserInfo
    {
        public string Id;
        //userId
        //not necessary
        //used to pass to integrate server
        //sever use this id to identify a certain user
        //just can be numeric

        public string Name;
        //userName
        //not necessary
        //used to display for the user himself
        //and also used to pass to integrate server
        //maybe the encrypted id 
        //just can be characters
        //not suggest to use phone numeber,just suggest to use a random string str,
        //because this could be display to the other players,it maybe for the safety of the user

        public string Avatar;
        //the url image string of the user's avatar 
        //a normal image url address

        public string Sex;
        //the sex of the user
        //0 is female,1 is male

        public string Area;
        //the area of the user

        public string Nick;
        //the nick name of the user
    }

    public class SDK360LoginTokenInfo : SDKLoginTokenInfo
    {
        //AccessToken
        //access token used to request qiHoo server
        public string AccessToken;

        //RefreshToken
        //refresh token used to request qiHoo server
        public string RefreshToken;

        //Scope
        //the scope of qiHoo server permission
        public string Scope;

        //ExpiresIn
        //the expires offset seconds to access token effective
        public long ExpiresIn;
    }

    /// <summary>
    /// Wrapper for the 360 platform. Every override forwards to a same-named method on the Java
    /// singleton and ignores the failure flag, except InitSDK and DoPay, which return it.
    /// </summary>
    public class SDK360 : PlatformSDK
    {
        bool mIsLandscape;
        bool mIsBGTransparent;

        public SDK360()
        {
            mSDKClassName = "com.belravel.ent.hdzr.GameSDK360";
            mSDKGetInstanceFuncName = "getInstance";
        }

        /// <summary>
        /// Fails without any Java call unless the platform is EP_360 and initInfo is an
        /// SDK360InitInfo. Returns true only if the Java call did not throw.
        /// </summary>
        public override bool InitSDK(Game.EPlatform platform, SDKInitInfo initInfo)
        {
            SDK360InitInfo sdkInitInfo = initInfo as SDK360InitInfo;
            if (Game.EPlatform.EP_360 != platform || null == sdkInitInfo)
                return false;

            // The flags are stored before the Java call, so they keep the new values even when
            // initialisation fails.
            mIsLandscape = sdkInitInfo.IsLandscape;
            mIsBGTransparent = sdkInitInfo.IsBGTransparent;
            mPlatform = platform;
            bool isExceptionCaused = false;
            object[] javaParams = new object[] { mIsLandscape, mIsBGTransparent };
            this.InvokeJavaMethod(false, "initSDK", javaParams, ref isExceptionCaused);
            return !isExceptionCaused;
        }

        /// <summary>
        /// Asks Java directly instead of reading mIsSDKInit, so the base field is not used by this
        /// class.
        /// </summary>
        public override bool IsSDKInit()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<bool>(false, "isSDKInit", null, ref isExceptionCaused);
        }

        public override void Quit()
        {
            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "quitSDK", null, ref isExceptionCaused);
        }

        /// <summary>
        /// Intentionally does nothing on this platform; the Java singleton is not called.
        /// </summary>
        public override void Logout(bool resetAutoLogin)
        { }

        public override string GetUserID()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<string>(false, "getQihooUserId", null, ref isExceptionCaused);
        }

        public override string GetUserName()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<string>(false, "getQihooUserName", null, ref isExceptionCaused);
        }

        public override string GetAuthorizationCode()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<string>(false, "getAuthorizationCode", null, ref isExceptionCaused);
        }

        public override void SwitchAccount()
        {
            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "switchAccount", null, ref isExceptionCaused);
        }

        public override bool IsSDKInitializing()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<bool>(false, "isSDKInitializing", null, ref isExceptionCaused);
        }

        public override bool IsLogined()
        {
            bool isExceptionCaused = false;
            return this.InvokeJavaMethod<bool>(false, "isLogined", null, ref isExceptionCaused);
        }

        /// <summary>
        /// Returns true when the Java pay call was dispatched without an exception. It does not
        /// report whether the payment succeeded.
        /// </summary>
        public override bool DoPay(SDKPayInfo payInfo)
        {
            SDK360PayInfo sdk360PayInfo = payInfo as SDK360PayInfo;
            if (null == sdk360PayInfo)
            {
                Debug.LogError("can not convert SDKPayInfo type to SDK360PayInfo");
                return false;
            }

            // The order here must match the Java pay signature exactly, because JNI matches
            // arguments by position. All values are strings except the leading bool.
            object[] javaParams = new object[]
            {
                sdk360PayInfo.IsFixedPay,
                sdk360PayInfo.moneyAmount,
                sdk360PayInfo.exchangeRate,
                sdk360PayInfo.productName,
                sdk360PayInfo.productId,
                sdk360PayInfo.notifyURL,
                sdk360PayInfo.appUserName,
                sdk360PayInfo.appUserId,
                sdk360PayInfo.appExt1,
                sdk360PayInfo.appExt2,
                sdk360PayInfo.appOrderId
            };
            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "pay", javaParams, ref isExceptionCaused);
            return !isExceptionCaused;
        }

        public override void SetUserInfomation(SDKUserInfo userInfo)
        {
            SDK360UserInfo sdk360UserInfo = userInfo as SDK360UserInfo;
            if (null == sdk360UserInfo)
            {
                Debug.LogError("can not convert SDKUserInfo type to SDK360UserInfo");
                return;
            }

            // Positional order for setQihooUserInfo: id, name, avatar, sex, area, nick.
            object[] javaParams = new object[]
            {
                sdk360UserInfo.Id,
                sdk360UserInfo.Name,
                sdk360UserInfo.Avatar,
                sdk360UserInfo.Sex,
                sdk360UserInfo.Area,
                sdk360UserInfo.Nick
            };

            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "setQihooUserInfo", javaParams, ref isExceptionCaused);
        }

        public override void SetLoginTokenInfo(SDKLoginTokenInfo tokenInfo)
        {
            SDK360LoginTokenInfo sdk360TokenInfo = tokenInfo as SDK360LoginTokenInfo;
            if (null == sdk360TokenInfo)
            {
                Debug.LogError("can not convert SDKLoginTokenInfo type to SDK360LoginTokenInfo");
                return;
            }

            // ExpiresIn is boxed as a long, so the Java side must take a long for that argument or
            // the method lookup fails.
            object[] javaParams = new object[]
            {
                sdk360TokenInfo.AccessToken,
                sdk360TokenInfo.RefreshToken,
                sdk360TokenInfo.Scope,
                sdk360TokenInfo.ExpiresIn,
            };

            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "setTokenInfo", javaParams, ref isExceptionCaused);
        }

        /// <summary>
        /// Sets the login state on the Java side only. IsLogined reads it back from Java.
        /// </summary>
        public void SetIsLogined(bool isLogined)
        {
            object[] javaParams = new object[] { isLogined };
            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "setIsLogined", javaParams, ref isExceptionCaused);
        }

        /// <summary>
        /// loginParams is ignored, and Java login is called with no arguments.
        /// </summary>
        public override void Login(SDKLoginParams loginParams)
        {
            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "login", null, ref isExceptionCaused);
        }

        public void AntiAddicitonQuery()
        { 
            bool isExceptionCaused = false;
            this.InvokeJavaMethod(false, "antiAddicitonQuery", null, ref isExceptionCaused);
        }
    }
}
