/*
 * Window that shows billboard images in a scroll panel and advances to the next page every five
 * seconds unless the user is dragging. A remote config describes the image set. It is downloaded
 * once per run into the static SRemoteCfg and compared by version with the local copy, and the
 * image archive is downloaded and unzipped only when the versions differ. InitPhotos then clones
 * one texture widget per image, and each local file load, whether it succeeds or fails, adds one
 * page to the scroll panel. Update drives the automatic paging, and the drag and page-change
 * callbacks registered in InitEvent adjust it.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace ly.ui
{
    public class UIBillboardWindow : UIBaseWindow
    {
        /// <summary>
        /// Seconds between automatic page advances; the timer is reset to this value.
        /// </summary>
        private const float STimeCount = 5.0f;

        #region 界面
        private GameObject mkTexTemplate = null;
        
        private UITexture[] mkAllTexture = null;
        private UICheckbox[] mkAllCheck = null;
        private Collider mkDragCollider = null;
        private UIMyScrollPanel mkScrollPanel = null;
        private UIMyDragObject mkMyDragObject;

        /// <summary>
        /// Static, so later openings of the window reuse the downloaded config and go straight to
        /// InitPhotos.
        /// </summary>
        public static PhotoInfoCfgs SRemoteCfg = null;
        public static PhotoInfoCfgs SLocalCfg = null;
        #endregion

        public UIBillboardWindow()
        {
            mfTimeCount = STimeCount;

            mPrefabName = "UIBillboardWindow";
            //NOT DESTROY BY DEFAULT.
            mbIsDestroyWhenSwitchUI = false;
        }

        protected override void InitUI()
        {
            base.InitUI();

            if (null == mUIObject)
                return;


            //拖拽区域
            Transform kDragRoot = mUIObject.transform.Find("WindowRoot/PhotoPanel/DragPanel");
            if (kDragRoot != null)
            {
                mkDragCollider = kDragRoot.collider;
                mkMyDragObject = kDragRoot.GetComponent<UIMyDragObject>();
            }


            Transform kTexRoot = mUIObject.transform.Find("WindowRoot/PhotoPanel/TexRoot");
            if (kTexRoot != null)
            {
                mkScrollPanel = kTexRoot.GetComponent<UIMyScrollPanel>();
            }
            Transform kTemp = kTexRoot.Find("TextureTemplate");
            if (kTemp != null)
            {
                mkTexTemplate = kTemp.gameObject;
                mkTexTemplate.SetActive(false);
            }
            if (mkTexTemplate == null)
                return;

            // Only an opening that finds SRemoteCfg still null fetches cfg.bytes from the
            // AssetsURL setting.
            if (SRemoteCfg == null)
                AssetManager.GetInstance().StartDownloadFile_SF(Game.GetInstance().GameConfig.GetValue("AssetsURL") + "billboard/cfg.bytes",
                   new AssetManager.delFileDownloaded(OnPhotosCfgDownloaded), null, null);
            else
                this.InitPhotos();
        }
        
        // FileDownloaded
        private void OnPhotosCfgDownloaded(WWW kWWW, object kData)
        {
            string str = AssetManager.BinToUtf8(kWWW.bytes);
            // Content that fails IsCfgContentFileVaild is ignored and SRemoteCfg stays null, so
            // InitPhotos does not run and the next opening downloads the config again.
            if (AssetManager.IsCfgContentFileVaild(str))
            {
                SRemoteCfg = new PhotoInfoCfgs("RemotePhotoCfg", null);
                SRemoteCfg.InitFromString(str);

                SLocalCfg = new PhotoInfoCfgs("LocalPhotoCfg", "/billboard/cfg.bytes");
                SLocalCfg.Load();

                // Matching versions mean the images already unzipped on disk are current, so the
                // archive download is skipped.
                if (!SRemoteCfg.Version.Equals(SLocalCfg.Version))
                {
                    AssetManager.GetInstance().StartDownloadFile_SF(Game.GetInstance().GameConfig.GetValue("AssetsURL") + "billboard/billboard.zip",
                                   new AssetManager.delFileDownloaded(OnPhotosDownloaded), null, null);
                }
                else
                {
                    this.InitPhotos();
                }
            }
        }

        // FileDownloaded
        private void OnPhotosDownloaded(WWW kWWW, object kData)
        {
            // The local version is written only after extraction into the data path, so the saved
            // version names an archive that has been extracted.
            AssetManager.UnZip(kWWW.bytes, AssetManager.GetDataPath(), null, null);
            SLocalCfg.Version = SRemoteCfg.Version;
            SLocalCfg.Save();
            this.InitPhotos();
        }

        void InitPhotos()
        {
            if (SRemoteCfg == null)
                return;

            if (mkTexTemplate == null)
                return;

            // Index 0 is the existing Texture0 widget and indexes 1 to BillboardCount are clones:
            // BillboardCount 3 gives total 4 and clones Texture1 to Texture3.
            int total = SRemoteCfg.BillboardCount + 1;
            if (total > 0)
            {
                Transform kCurTemp = null;
                Transform kTexRoot = mUIObject.transform.Find("WindowRoot/PhotoPanel/TexRoot");

                UIGrid kGrid = kTexRoot.GetComponent<UIGrid>();
                if (kGrid == null)
                    return;

                // PageNum starts at 1 for Texture0, and each finished load adds one.
                mkScrollPanel.PageNum = 1;
                mkAllTexture = new UITexture[total];
                kCurTemp = kTexRoot.Find("Texture0");
                if (kCurTemp != null)
                {
                    mkAllTexture[0] = kCurTemp.GetComponent<UITexture>();
                }

                for (int i = 1; i < total; i++)
                {
                    GameObject kObj = GameObject.Instantiate(mkTexTemplate) as GameObject;
                    kObj.name = "Texture" + i;
                    kObj.SetActive(true);
                    kObj.transform.parent = mkTexTemplate.transform.parent;
                    kObj.transform.localPosition = mkTexTemplate.transform.localPosition;
                    kObj.transform.localRotation = mkTexTemplate.transform.localRotation;
                    kObj.transform.localScale = mkTexTemplate.transform.localScale;

                    UITexture kCurTexture = kObj.GetComponent<UITexture>();
                    mkAllTexture[i] = kCurTexture;

                    // Each clone shows Texture0's image until its own file arrives.
                    kCurTexture.mainTexture = mkAllTexture[0].mainTexture;

                    //下载图片！
                    string strUrl = "file://" + AssetManager.GetDataPath() + "/billboard/" + SRemoteCfg.GetPhotoPath(i);
                    // Images are read from the unzipped billboard folder under the data path
                    // through a file URL, and the widget is passed as callback data so the handler
                    // knows which slot to fill.
                    AssetManager.GetInstance().StartDownloadFile_SF(strUrl,
                        new AssetManager.delFileDownloaded(FileDownloaded),
                        new AssetManager.delFileDownloadFailed(FileDownloadFailed),
                        kCurTexture);
                }
                kGrid.Reposition();
            }
            else
            {
                Hide();
            }
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            this.ShowPhoto(0);
        }


        float mfTimeCount = STimeCount;
        bool mbHasDragObject = false;
        public override void Update()
        {

            if (mkAllTexture != null)
            {
                if (false == mbHasDragObject)
                {
                    // The timer counts down by frame time. Once it is at or below zero, it resets
                    // to STimeCount and the panel advances one page.
                    if (mfTimeCount > 0)
                    {
                        mfTimeCount -= Time.deltaTime;
                    }
                    else
                    {
                        mfTimeCount = STimeCount;
                        // Wraps to the first page after the last one: with 4 textures and Page 3,
                        // (3+1)%4 gives 0.
                        int iIdx = (mkScrollPanel.Page + 1) % (mkAllTexture.Length);
                        ShowPhoto(iIdx);
                    }
                }

            }
        }

        private void ShowPhoto(int iIdx)
        {
            if (mkAllTexture == null)
                return;
            // Ignores indexes past the array and slots whose widget was not found.
            if (iIdx >= mkAllTexture.Length)
                return;

            UITexture kTemp = mkAllTexture[iIdx];
            if (kTemp == null)
                return;

            mkScrollPanel.ScrollToPage((ushort)iIdx);
        }
        



        private void FileDownloaded(WWW kWWW, object kData)
        {
            UITexture kTexture = kData as UITexture;
            if (kTexture == null)
                return;

            Texture2D kTex2d = kWWW.texture;
            if (kTex2d != null)
            {
                // Downloaded images are set to bilinear filtering before they are shown.
                kTex2d.filterMode = FilterMode.Bilinear;
                kTexture.mainTexture = kTex2d;
            }
            mkScrollPanel.PageNum += 1;
        }
        
        private void FileDownloadFailed(WWW kWWW, object kData)
        {
            UITexture kTexture = kData as UITexture;
            if (kTexture == null)
                return;

            // On failure the widget falls back to Texture0's image but still adds a page, so
            // PageNum reaches total once every callback has run.
            kTexture.mainTexture = mkAllTexture[0].mainTexture;

            mkScrollPanel.PageNum += 1;
        }

        private void OnDragObjctPress(UIMyDragObject kCaller,bool bPressed)
        {

            // While the drag object is pressed, Update stops counting. Resetting the timer also
            // gives a full STimeCount after release before the next advance.
            mbHasDragObject = bPressed;

            mfTimeCount = STimeCount;
        }

        private void OnPhotoPageChange(ushort page)
        {
            // Checks the checkbox of the current page; pages beyond the checkbox array are
            // ignored.
            if (mkAllCheck == null)
                return;
            if (page >= mkAllCheck.Length)
                return;

            UICheckbox kCheck = mkAllCheck[page];
            if (kCheck != null)
            {
                kCheck.SetChecked = true;
            }
        }

        // Called when window is closing.
        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // Paired with the removals in UnInitEvent, so the handlers do not stay attached after
            // the window closes.
            mkMyDragObject.OnPressCallBack += OnDragObjctPress;
            mkScrollPanel.OnPageChangeCallBack += OnPhotoPageChange;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mkMyDragObject.OnPressCallBack -= OnDragObjctPress;
            mkScrollPanel.OnPageChangeCallBack -= OnPhotoPageChange;
        }
    }
}
