/*
 * Selects one platform SDK object behind a lazily created singleton and forwards calls to it. Init
 * picks the SDK class and its init info from the platform value and returns that SDK's own InitSDK
 * result. Every other method returns a neutral value, false or null, or does nothing, when the app
 * is not running on Android or no SDK has been stored. The three info classes here carry no
 * fields.
 */
using UnityEngine;

namespace ly
{
    public class SDKInitInfo
    {
        public SDKInitInfo()
        { }
    }

    public class SDKPayInfo
    {
        public SDKPayInfo()
        {

        }
    }

    public class SDKUserInfo
    {
        public SDKUserInfo()
        {
        }
    }

    public class PlatformSDKManager
    {
        private static PlatformSDKManager sInstance = null;

        public static string sUnityPlayerName = "com.unity3d.player.UnityPlayer";
        public static string sActivityName = "currentActivity";

        /// <summary>
        /// These messages are built once during static initialization. Changing sActivityName or
        /// sUnityPlayerName later does not update them.
        /// </summary>
        public static string sCantGetActivityMsg = "Can not get activity named " + sActivityName;
        public static string sCantGetUnityPlayerMsg = "Can not get unity player named " + sUnityPlayerName;

        /// <summary>
        /// The instance is created on the first call and has no locking.
        /// </summary>
        public static PlatformSDKManager GetInstance()
        {
            if (sInstance == null)
            {
                sInstance = new PlatformSDKManager();
            }

            return sInstance;
        }

        public static void PrintCanNotGetActivityMessage()
        {
            Debug.LogError(sCantGetActivityMsg);
        }

        public static void PrintCanNotGetUnityPlayerMessage()
        {
            Debug.LogError(sCantGetUnityPlayerMsg);
        }

        private PlatformSDK mSDK;

        /// <summary>
        /// Returns null when no SDK is stored or the stored SDK is not a T.
        /// </summary>
        public T GetPlatformSDK<T>() where T : PlatformSDK
        {
            return mSDK as T;
        }

        public PlatformSDK GetPlatformSDK()
        {
            return mSDK;
        }

        /// <summary>
        /// Init does not check the runtime platform, so it can store an SDK outside Android, but
        /// the forwarding methods still ignore it there. EP_MI and unlisted values return false and
        /// leave any earlier mSDK in place.
        /// </summary>
        public bool Init(Game.EPlatform platform)
        {
            switch (platform)
            {
                // All sixteen Belravel values share one path that requests landscape orientation.
                case Game.EPlatform.EP_BELRAVEL_ANDROID:
                case Game.EPlatform.EP_BELRAVEL_Android_1:
                case Game.EPlatform.EP_BELRAVEL_Android_2:
                case Game.EPlatform.EP_BELRAVEL_Android_3:
                case Game.EPlatform.EP_BELRAVEL_Android_4:
                case Game.EPlatform.EP_BELRAVEL_Android_5:
                case Game.EPlatform.EP_BELRAVEL_Android_6:
                case Game.EPlatform.EP_BELRAVEL_Android_7:
                case Game.EPlatform.EP_BELRAVEL_Android_8:
                case Game.EPlatform.EP_BELRAVEL_Android_9:
                case Game.EPlatform.EP_BELRAVEL_Android_10:
                case Game.EPlatform.EP_BELRAVEL_Android_11:
                case Game.EPlatform.EP_BELRAVEL_Android_12:
                case Game.EPlatform.EP_BELRAVEL_Android_13:
                case Game.EPlatform.EP_BELRAVEL_Android_14:
                case Game.EPlatform.EP_BELRAVEL_Android_15:
                    {
                        mSDK = new SDKBelravel();
                        SDKBelravelInitInfo initInfo = new SDKBelravelInitInfo();
                        initInfo.Orientation = SDKBelravelInitInfo.ScreenOrientation.LANDSCAPE;
                        return mSDK.InitSDK(platform, initInfo);
                    }

                case Game.EPlatform.EP_360:
                    {
                        mSDK = new SDK360();
                        SDK360InitInfo kInitInfo = new SDK360InitInfo();
                        // Landscape with an opaque background.
                        kInitInfo.IsLandscape = true;
                        kInitInfo.IsBGTransparent = false;
                        return mSDK.InitSDK(platform, kInitInfo);
                    }

                // This platform value uses SDKBaidu with the plain SDKInitInfo.
                case Game.EPlatform.EP_91_ANDROID:
                    {
                        mSDK = new SDKBaidu();
                        SDKInitInfo initInfo = new SDKInitInfo();
                        return mSDK.InitSDK(platform, initInfo);
                    }

                case Game.EPlatform.EP_UC:
                    {
                        Debug.Log("SDKUC Game.EPlatform.EP_UC");
                        mSDK = new SDKUC();
                        SDKUCInitInfo initInfo = new SDKUCInitInfo();
                        return mSDK.InitSDK(platform, initInfo);
                    }
                case Game.EPlatform.EP_MI:
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Outside Android this returns false even after a successful Init.
        /// </summary>
        public bool IsSDKInitialized()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return false;
            }
            return mSDK.IsSDKInit();
        }

        public void QuitSDK()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return;
            }
            mSDK.Quit();
        }

        /// <summary>
        /// Callers must handle null, which comes back outside Android or before Init has stored an
        /// SDK.
        /// </summary>
        public string GetAuthorizationCode()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return null;
            }
            return mSDK.GetAuthorizationCode();
        }

        public string GetUserID()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return null;
            }
            return mSDK.GetUserID();
        }

        public string GetUserName()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return null;
            }
            return mSDK.GetUserName();
        }

        /// <summary>
        /// Returns false without paying when not on Android or when no SDK is stored.
        /// </summary>
        public bool DoPay(SDKPayInfo payInfo)
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return false;
            }
            return mSDK.DoPay(payInfo);
        }

        public string GetSessionID()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return null;
            }
            return mSDK.GetSessionID();
        }

        public bool IsSDKInitializing()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return false;
            }
            return mSDK.IsSDKInitializing();
        }

        public bool IsLogined()
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return false;
            }
            return mSDK.IsLogined();
        }

        /// <summary>
        /// resetAutoLogin is passed to the SDK's Logout unchanged.
        /// </summary>
        public void DoLogout(bool resetAutoLogin)
        {
            if (Application.platform != RuntimePlatform.Android || mSDK == null)
            {
                return;
            }
            mSDK.Logout(resetAutoLogin);
        }
    }
}
