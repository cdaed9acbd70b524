/*
 * A share panel that lets the player post text to one of three social platforms and, when a post
 * succeeds, sends a share-reward request to the server. The constructor makes sure each platform
 * component exists under the core object. InitEvent hooks the platforms' authorization and result
 * callbacks, and UnInitEvent unhooks them. A successful authorization records the platform and
 * sends the post at once; the share result then produces the reward message. Static members,
 * independent of any window instance, watch the local actor's level and post a share-trigger event
 * when it first reaches 14.
 */
using UnityEngine;
using Net;
using ly;
using UniShare;


namespace ly.ui
{
    public class UIShareWindow : UIBaseWindow
    {
        private UIButton    mBtnSinaWeibo;
        private UIButton    mBtnTencentWeibo;
        private UIButton    mBtnWeixin;
        private UIButton    mBtnSend;
        private UIButton    mBtnBack;
        private UITexture   mShareTexture;
        private UITexture mMainTex;
        private UIInput     mInput;
        private UIButton    mBtnCapture;
        private UIImageButton mBtnClose;

        private GameObject  mShareInputRoot;
        private GameObject  mShareRoot;

        /// <summary>
        /// Set only by OnAuthCB. OnClickSend uses it to choose which platform posts, and
        /// OnOpenPlatformCB uses it to fill the reward request's platform field.
        /// </summary>
        private UniShare.PlatformType  mCurOpenPlatform;
        private string      mImagePath;

        /// <summary>
        /// Static, so IsShowShareWindow can be queried without a window instance.
        /// </summary>
        private static bool mIsShowShareWindow = false;
        /// <summary>
        /// Level last seen by the static watchers. OnCheckPlayerInfo compares against it to detect
        /// the first crossing of level 14.
        /// </summary>
        private static int mOldLevel = 0;
        /// <summary>
        /// Holds the last send time plus one second, which OnClickSend uses as its throttle
        /// reference.
        /// </summary>
        private float timeWithLastSend;

        public static bool IsShowShareWindow()
        {
            return mIsShowShareWindow;
        }

        public static void CheckShare()
        {
        }

        /// <summary>
        /// Detaches both static level watchers. Removing a delegate that was never added leaves the
        /// event unchanged, so calling this repeatedly is harmless.
        /// </summary>
        public static void UnCheckShare()
        {
            DBActor.OnPlayerInfoCallback -= OnPlayInfoReach;
            DBActor actor = DBManager.GetInstance().GetDB<DBActor>();
            if (actor != null)
            {
                actor.OnPlayerInfoModifyCallback -= OnCheckPlayerInfo;
            }
        }

        static void OnPlayInfoReach()
        {
            mOldLevel = DBActor.LocalActorInfo.level;
        }

        /// <summary>
        /// Posts the trigger only on the transition. For example, with mOldLevel 13 and a new level
        /// of 15, it fires and stores 15. A later call at level 16 then fails the first test.
        /// </summary>
        static void OnCheckPlayerInfo()
        {
            if (mOldLevel < 14 && DBActor.LocalActorInfo.level >= 14)
            {
                // Storing the new level before posting keeps the event from firing again on later
                // modifications.
                mOldLevel = DBActor.LocalActorInfo.level;

                ClientEventMgr.GetInstance().PostEvent(ClientEvent.CE_SHARE_TRIGGER, null);
            }
        }

        /// <summary>
        /// Builds each platform component only when no child of that name exists yet, so
        /// constructing the window again does not duplicate them. Keys and callback settings are
        /// read from the game config by key name.
        /// </summary>
        public UIShareWindow()
        {
            mImagePath = "shareImage.jpg";
            mPrefabName = "UIShareWindow";

            // Find searches direct children only, which matches how the objects below are
            // parented.
            Transform swTrans = Game.GetInstance().MainInterface.CoreObject.transform.Find("SinaWeibo");
            if (swTrans == null)
            {
                GameObject swObj = new GameObject("SinaWeibo");
                swObj.transform.parent = Game.GetInstance().MainInterface.CoreObject.transform;
                SinaWeibo swpf = swObj.AddComponent<SinaWeibo>();
                swpf.appKey = Game.GetInstance().GameConfig.GetValue("SinaWeiboAppKey");
                swpf.appSecret = Game.GetInstance().GameConfig.GetValue("SinaWeiboSecret");
                swpf.callbackUrl = Game.GetInstance().GameConfig.GetValue("SinaWeiboCallBackURL");
            }
            Transform twTrans = Game.GetInstance().MainInterface.CoreObject.transform.Find("TencentWeibo");
            if (twTrans == null)
            {
                GameObject twObj = new GameObject("TencentWeibo");
                twObj.transform.parent = Game.GetInstance().MainInterface.CoreObject.transform;
                TencentWeibo twpf = twObj.AddComponent<TencentWeibo>();
                twpf.appKey = Game.GetInstance().GameConfig.GetValue("TencentWeiboAppKey");
                twpf.appSecret = Game.GetInstance().GameConfig.GetValue("TencentWeiboSecret");
                twpf.callbackUrl = Game.GetInstance().GameConfig.GetValue("TencentWeiboCallBackURL");
            }
            Transform wxTrans = Game.GetInstance().MainInterface.CoreObject.transform.Find("Weixin");
            if (wxTrans == null)
            {
                GameObject wxObj = new GameObject("Weixin");
                wxObj.transform.parent = Game.GetInstance().MainInterface.CoreObject.transform;
                Weixin wxpf = wxObj.AddComponent<Weixin>();
                wxpf.appKey = Game.GetInstance().GameConfig.GetValue("WeixinAppKey");
                wxpf.appSecret = Game.GetInstance().GameConfig.GetValue("WeixinSecret");
                wxpf.callbackUrl = Game.GetInstance().GameConfig.GetValue("WeixinCallBackURL");
            }
        }

        protected override void InitUI()
        {
            base.InitUI();

            mShareInputRoot = FindChild("ShareInput");
            mShareRoot      = FindChild("ShareRoot");
            GameObject go   = FindChild("BtnSinaWeibo");
            mBtnSinaWeibo   = go.GetComponent<UIButton>();
            go              = FindChild("BtnTencentWeibo");
            mBtnTencentWeibo = go.GetComponent<UIButton>();
            go              = FindChild("BtnWeixin");
            mBtnWeixin      = go.GetComponent<UIButton>();
            go              = FindChild("ButtonSend");
            mBtnSend        = go.GetComponent<UIButton>();
            go              = FindChild("ButtonBack");
            mBtnBack        = go.GetComponent<UIButton>();
            go              = FindChild("ShareTexture");
            mShareTexture   = go.GetComponent<UITexture>();
            go              = FindChild("Input");
            mInput          = go.GetComponent<UIInput>();
            go              = FindChild("ButtonClose");
            mBtnClose       = go.GetComponent<UIImageButton>();
            go              = FindChild("ButtonScreenCapture");
            mBtnCapture     = go.GetComponent<UIButton>();

            // The portrait texture is found by a fixed path inside the prefab, then filled by the
            // item icon loader.
            mMainTex = mUIObject.transform.Find("ShareRoot/TexturePanel/Texture").GetComponent<UITexture>();
            ItemManager.GetInstance().GetItemIcon(mMainTex, "duihuarenwu6");
        }

        /// <summary>
        /// Subscribes to the platforms' singleton instances, which the constructor guarantees
        /// exist. Every handler added here is removed in UnInitEvent, so the two calls must stay
        /// paired.
        /// </summary>
        protected override void InitEvent()
        {
            base.InitEvent();

            SinaWeibo.instance.OnOauthCallBack += OnAuthCB;
            TencentWeibo.instance.OnOauthCallBack += OnAuthCB;
            Weixin.instance.OnOauthCallBack += OnAuthCB;

            SinaWeibo.instance.OnCallBack += OnOpenPlatformCB;
            TencentWeibo.instance.OnCallBack += OnOpenPlatformCB;
            Weixin.instance.OnCallBack += OnOpenPlatformCB;


            mBtnSinaWeibo.mOnClickBtn   = OnClickSinaWeibo;
            mBtnTencentWeibo.mOnClickBtn= OnClickTencentWeibo;
            mBtnWeixin.mOnClickBtn      = OnClickWeixin;
            mBtnSend.mOnClickBtn        = OnClickSend;
            mBtnBack.mOnClickBtn        = OnClickBack;
            mBtnClose.mOnClickBtn       = OnClickCloseBtn;
            mBtnCapture.mOnClickBtn     = OnClickCapture;
        }

        void OnClickCloseBtn()
        {
            mIsShowShareWindow = false;
            Hide();
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            SinaWeibo.instance.OnOauthCallBack -= OnAuthCB;
            TencentWeibo.instance.OnOauthCallBack -= OnAuthCB;
			Weixin.instance.OnOauthCallBack -= OnAuthCB;

            SinaWeibo.instance.OnCallBack -= OnOpenPlatformCB;
            TencentWeibo.instance.OnCallBack -= OnOpenPlatformCB;
			Weixin.instance.OnCallBack -= OnOpenPlatformCB;
        }

        /// <summary>
        /// Starts the platform's own authorization. The result arrives later through OnAuthCB.
        /// </summary>
        void OnClickSinaWeibo()
        {
            Debug.Log("SinaWeibo, AppKey:" + SinaWeibo.instance.appKey);
            SinaWeibo.instance.Authorize();
        }

        void OnClickTencentWeibo()
        {
            Debug.Log("TencentWeibo, AppKey:" + TencentWeibo.instance.appKey);
            TencentWeibo.instance.Authorize();
        }

        /// <summary>
        /// Skips any authorization step and treats this platform as authorized, so the post is sent
        /// immediately.
        /// </summary>
        void OnClickWeixin()
        {
            OnAuthCB(PlatformType.Weixin, true);
        }

        /// <summary>
        /// Takes a screenshot at half the screen size by rendering the main camera into a temporary
        /// render texture. It saves the image as PNG bytes to mImagePath, then reloads that file
        /// through the asset manager for display.
        /// </summary>
        void OnClickCapture()
        {
            Camera fcamera = Game.GetInstance().MainInterface.GetCamera();
            RenderTexture rt = RenderTexture.GetTemporary(Screen.width/2, Screen.height/2);
            fcamera.targetTexture = rt;

            // ReadPixels copies from the active render target, so the render texture must be
            // active before the camera renders and the pixels are read.
            RenderTexture.active = fcamera.targetTexture; 
            fcamera.Render(); 

            Texture2D Image = new Texture2D(fcamera.targetTexture.width, fcamera.targetTexture.height); 
            Image.ReadPixels(new Rect(0, 0, fcamera.targetTexture.width, fcamera.targetTexture.height), 0, 0); 
            // Clearing the active target restores rendering to the screen.
            RenderTexture.active = null; 

            byte[] bytes;
            bytes = Image.EncodeToPNG();

            System.IO.File.WriteAllBytes(mImagePath, bytes);

            // The camera is detached before the temporary texture is released, so it never renders
            // into a released texture.
            fcamera.targetTexture = null;
            // Loading is asynchronous. _imageLoaded runs once the file has been read back.
            Game.GetInstance().MainInterface.GetAssetManager().LoadImage(mImagePath, _imageLoaded);
            RenderTexture.ReleaseTemporary(rt);
        }

        void _imageLoaded(Texture texture)
        {
            if(mShareTexture != null)
            {
                mShareTexture.mainTexture = texture;
                // The horizontal UV extent is height divided by width. A 960 by 540 capture gives
                // 0.5625 with full vertical extent.
                mShareTexture.uvRect = new Rect(0, 0, ((float)texture.height)/((float)texture.width), 1);
            }            
        }

        /// <summary>
        /// Shared by all platforms. On success it remembers the platform and sends the current
        /// input text straight away; on failure it shows a notice dialog.
        /// </summary>
        void OnAuthCB(PlatformType pType, bool success)
        {
            Debug.Log(string.Format("Auth {0}", success ? "success" : "failed"));
            if (success)
            {
                mCurOpenPlatform = pType;
                OnClickSend();
            }
            else
            {
                UIManager.GetInstance().ShowNoticeDlg("授权失败");
            }
        }

        /// <summary>
        /// Only a result of type Share counts as success. Every other return type shows a failure
        /// notice with the platform's description appended.
        /// </summary>
        void OnOpenPlatformCB(UniShare.ResponseResult res)
        {
            if (res.returnType == ReturnType.Share)
            {
                // If mCurOpenPlatform matches none of the three platforms, Platform is not
                // assigned before sending.
                zenvodor.protocol.c2ss.ReqShareGift msg = new zenvodor.protocol.c2ss.ReqShareGift();
                if(mCurOpenPlatform == PlatformType.SinaWeibo)
                {
                    msg.Platform = zenvodor.app.unit.ESharePlatform.SHARE_PLATFORM_SINA_WEIBO;
                }
                else if(mCurOpenPlatform == PlatformType.TencentWeibo)
                {
                    msg.Platform = zenvodor.app.unit.ESharePlatform.SHARE_PLATFORM_QQ_WEIBO;
                }
                else if (mCurOpenPlatform == PlatformType.Weixin)
                {
                    msg.Platform = zenvodor.app.unit.ESharePlatform.SHARE_PLATFORM_WECHAT;
                }
                // The reward request is serialized and sent before the success notice is shown.
                NetClient.GetInstance().SendData(msg.ToBin());

                UIManager.GetInstance().ShowNoticeDlg("分享成功！");
            }
            else
            {
                UIManager.GetInstance().ShowNoticeDlg("分享失败！" + res.description);
            }
        }

        /// <summary>
        /// Sends the input text through whichever platform was last authorized. No default case
        /// exists, so an unmatched value sends nothing but still resets the throttle.
        /// </summary>
        void OnClickSend()
        {
            float cTime = Time.realtimeSinceStartup;
            if (cTime - timeWithLastSend > 1)
            {
                switch (mCurOpenPlatform)
                {
                    case PlatformType.SinaWeibo:
                        SinaWeibo.instance.Share(mInput.text);
                        break;
                    case PlatformType.TencentWeibo:
                        TencentWeibo.instance.Share(mInput.text);
                        break;
                    case PlatformType.Weixin:
                        Weixin.instance.Share("混沌之刃", mInput.text, null, "www.game-portal.example", WXScene.Timeline);
                        break;
                }
                // Because one second is added here, the next send needs more than two seconds to
                // pass. A send at 10.0 stores 11.0, and the next is allowed only after 12.0.
                timeWithLastSend = Time.realtimeSinceStartup + 1;
            }
        }

        /// <summary>
        /// Swaps from the text-input view back to the main share view.
        /// </summary>
        void OnClickBack()
        {
            mShareInputRoot.SetActive(false);
            mShareRoot.SetActive(true);
        }
    }

}
