/*
 * An update prompt window with a log label and an update button. The button opens the Android
 * download URL read from the game config. The _Download coroutine fetches a file with WWW, shows a
 * notice, and writes the bytes to the local package path under the URL's file name. It then quits
 * the game.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace ly.ui
{
    public class UIUpdateClient : UIBaseWindow
    {
        UILabel mLabelLog;
        UIButton mBtnUpdate;

        public UIUpdateClient()
        {
            mPrefabName = "UIUpdateClient";
        }

        override protected void InitUI()
        {
            base.InitUI();
            // The fade flags are set after base.InitUI has run.
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            GameObject child = FindChild("LabelLog");
            mLabelLog = child.GetComponent<UILabel>();

            child = FindChild("ButtonUpdate");
            mBtnUpdate = child.GetComponent<UIButton>();
        }

        override protected void InitEvent()
        {
            base.InitEvent();

            mBtnUpdate.mOnClickBtn += OnClickUpdate;
        }

        override protected void UnInitEvent()
        {
            base.UnInitEvent();

            mBtnUpdate.mOnClickBtn -= OnClickUpdate;
        }

        override protected void ResetUI()
        {
            base.ResetUI();
        }

        void OnClickUpdate()
        {
            // Reads the GameDownload_Android config value and opens it with Application.OpenURL.
            string url = Game.GetInstance().GameConfig.GetValue("GameDownload_Android");
            Application.OpenURL(url);
        }

        IEnumerator _Download(string url)
        {
            WWW www = new WWW(url);
            // The percentage is formatted once, before the wait, so the notice shows the progress
            // from when the request was created and is not updated while the download runs.
            string text = string.Format("下载安装包...{0}%", (int)(www.progress * 100));
            UIManager.GetInstance().ShowNoticeDlgNoBtn(text);
            yield return www;

            // The file name comes from the URL: a URL ending in pack.apk is saved as pack.apk
            // under the package path, and the folder is created if it does not exist.
            string fileName = Path.GetFileName(url);
            string localPath = AssetManager.GetLocalPathNoPrefix(AssetDependencyManager.GetPackagePath(fileName));
            string dir = Path.GetDirectoryName(localPath);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // FileMode.Create overwrites any file already at that path.
            FileStream fileStream = new FileStream(localPath, FileMode.Create, FileAccess.ReadWrite);
            fileStream.Write(www.bytes, 0, www.bytes.Length);
            fileStream.Flush();
            fileStream.Close();

            // Quits only after the bytes have been written and the stream has been closed.
            Game.GetInstance().Quit();
        }

    }
}
