/*
 * Defines the base bridge between the game and a third-party Android SDK, plus empty base types
 * that subclasses extend with their own fields. Every virtual member returns a neutral default
 * (false, null or nothing) until a subclass overrides it. Subclasses set the Java class name and
 * the name of its static instance getter in their constructors. Both InvokeJavaMethod overloads
 * then resolve that instance on every call, forward a named method to it, and report failure
 * through a ref flag instead of throwing.
 */
using UnityEngine;

namespace ly
{
    /// <summary>
    /// Empty base; SetLoginTokenInfo overrides cast it to their own subtype with as and log an
    /// error when the cast fails.
    /// </summary>
    public class SDKLoginTokenInfo
    {

    }

    public class SDKLoginParams
    {

    }

    //base class for 3rd platform's sdk
    public class PlatformSDK
    {
        /// <summary>
        /// Java class name and the static method on it that returns the SDK instance; both must be
        /// set before either InvokeJavaMethod overload runs.
        /// </summary>
        protected string mSDKClassName;
        protected string mSDKGetInstanceFuncName;
        /// <summary>
        /// Read only by this base IsSDKInit; overrides may ask the Java side instead.
        /// </summary>
        protected bool mIsSDKInit = false;
        protected string mAuthorizationCode;
        protected Game.EPlatform mPlatform;

        public Game.EPlatform GetPlatform()
        {
            return mPlatform;
        }

        public virtual bool InitSDK(Game.EPlatform platform, SDKInitInfo initInfo)
        {
            return false;
        }

        public virtual bool IsSDKInit()
        {
            return mIsSDKInit;
        }

        public virtual void Quit()
        {

        }

        public virtual void Logout(bool resetAutoLogin)
        { }

        public virtual void Login(SDKLoginParams loginParams)
        {

        }

        public virtual void SwitchAccount()
        {

        }

        public virtual string GetAuthorizationCode()
        {
            return mAuthorizationCode;
        }

        public virtual string GetUserID()
        {
            return null;
        }

        public virtual string GetUserName()
        {
            return null;
        }

        public virtual bool DoPay(SDKPayInfo payInfo)
        {
            return false;
        }

        public virtual string GetSessionID()
        {
            return null;
        }

        public virtual bool IsSDKInitializing()
        {
            return false;
        }

        public virtual bool IsLogined()
        {
            return false;
        }

        public virtual void SetUserInfomation(SDKUserInfo userInfo)
        {

        }

        public virtual void SetLoginTokenInfo(SDKLoginTokenInfo tokenInfo)
        {

        }

        /// <summary>
        /// Returns default(T) on any failure (false, 0 or null), so a caller that must tell a real
        /// zero or null from a failure checks exceptionCaused.
        /// </summary>
        public T InvokeJavaMethod<T>(bool isMethodStatic, string javaMethodName, object[] javaMethodParams, ref bool exceptionCaused)
        {
            using (AndroidJavaClass sdkClass = new AndroidJavaClass(mSDKClassName))
            {
                // The instance lookup sits outside the try, so an exception from it reaches the
                // caller instead of setting the flag.
                AndroidJavaObject sdkInstance = sdkClass.CallStatic<AndroidJavaObject>(mSDKGetInstanceFuncName);
                if (null == sdkInstance)
                {
                    PlatformSDKManager.PrintCanNotGetActivityMessage();
                    exceptionCaused = true;
                    return default(T);
                }

                try
                {
                    // Cleared before the call so a successful return leaves it false even when the
                    // caller passed true.
                    exceptionCaused = false;
                    if (isMethodStatic)
                    {
                        if (null == javaMethodParams)
                            return sdkInstance.CallStatic<T>(javaMethodName);
                        else
                            return sdkInstance.CallStatic<T>(javaMethodName, javaMethodParams);
                    }
                    else
                    {
                        if (null == javaMethodParams)
                            return sdkInstance.Call<T>(javaMethodName);
                        else
                            return sdkInstance.Call<T>(javaMethodName, javaMethodParams);
                    }
                }
                catch (System.Exception e)
                {
                    exceptionCaused = true;
                    Debug.LogException(e);
                }
            }

            return default(T);
        }

        /// <summary>
        /// Same flow as the generic overload without a return value; here the flag is cleared only
        /// after the Java call returns, so it ends false on success and true on an exception.
        /// </summary>
        public void InvokeJavaMethod(bool isMethodStatic, string javaMethodName, object[] javaMethodParams, ref bool exceptionCaused)
        {
            using (AndroidJavaClass sdkClass = new AndroidJavaClass(mSDKClassName))
            {
                AndroidJavaObject sdkInstance = sdkClass.CallStatic<AndroidJavaObject>(mSDKGetInstanceFuncName);
                if (null == sdkInstance)
                {
                    PlatformSDKManager.PrintCanNotGetActivityMessage();
                    exceptionCaused = true;
                    return;
                }

                try
                {

                    if (isMethodStatic)
                    {
                        if (null == javaMethodParams)
                            sdkInstance.CallStatic(javaMethodName);
                        else
                            sdkInstance.CallStatic(javaMethodName, javaMethodParams);
                    }
                    else
                    {
                        if (null == javaMethodParams)
                            sdkInstance.Call(javaMethodName);
                        else
                            sdkInstance.Call(javaMethodName, javaMethodParams);
                    }
                    exceptionCaused = false;
                }
                catch (System.Exception e)
                {
                    exceptionCaused = true;
                    Debug.LogException(e);
                }
            }

        }
    }
}
