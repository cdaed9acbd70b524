/*
 * Shows a panel with a close button that hides it and a rank button that opens the rank window as
 * a child of the main map window, creating and registering that window on first use.
 */
using UnityEngine;

namespace ly.ui
{
    public class UIInfoFrame : UIBaseWindow
    {
        #region 成员变量

        private UIImageButton mBtnClose = null;
        private UIButton mBtnRank = null;

        #endregion 成员变量

        #region 构造析构函数
        public UIInfoFrame()
            : base()
        {
            mPrefabName = "UIInfoFrame";
        }

        #endregion 构造析构函数

        #region 基类virtual函数
        protected override void InitUI()
        {
            //注意基类是虚函数，如果继承函数改变了InitUI() 请务必要调用基类的InitUI()!
            base.InitUI();

            GameObject tmp;

            tmp = FindChild("Button_Close");
            mBtnClose = tmp.GetComponentInChildren<UIImageButton>();

            tmp = FindChild("Button_Rank");
            mBtnRank = tmp.GetComponentInChildren<UIButton>();
        }

        protected override void InitEvent()
        {
            //注意基类是虚函数，如果继承函数改变了InitEvent() 请务必要调用基类的InitEvent()!
            base.InitEvent();

            mBtnClose.mOnClickBtn += new UIImageButton.OnClickBtn(OnClickClose);
            mBtnRank.mOnClickBtn += new UIButton.OnClickBtn(OnClickRank);
        }

        #endregion

        private void OnClickClose()
        {
            Hide();
        }

        /// <summary>
        /// The rank window is created and added to the main map only when the manager has none yet.
        /// In both cases it becomes the main map's current child, and ChangeVisible is called on it
        /// on every click.
        /// </summary>
        private void OnClickRank()
        {
            UIMainmapWindow wndMain = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            UIBaseWindow tmp = UIManager.GetInstance().GetWindow("UIRankWindow");
            if (tmp == null)
            {
                tmp = UIManager.GetInstance().CreateWindow("UIRankWindow");
                wndMain.AddChildWindow(tmp);
            }
            if (tmp != null)
            {
                wndMain.SetCurChildWnd(tmp);
                tmp.ChangeVisible();
            }
        }
    }

}
