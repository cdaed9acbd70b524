/*
 * Shows a prompt to bind the account: the close button hides it, and the bind button opens the
 * bind-account window before hiding this prompt.
 */
using UnityEngine;
using ly;

namespace ly.ui
{
	//绑定账号提示界面
    public  class UIBindAccountNoticeWindow : UIBaseWindow
    {
        protected override void InitUI()
        {
            base.InitUI();
            UIImageButton kChild;
            kChild = FindChild("IBClose").GetComponent<UIImageButton>();
            kChild.mOnClickBtn += OnClose;
			kChild = FindChild("IBBindAccount").GetComponent<UIImageButton>();
			kChild.mOnClickBtn += OnIBBindAccountClick;

        }

        void OnClose()
        {
            this.Hide();
        }
        //通过（点击绑定账号）跳转到绑定账号界面
        void OnIBBindAccountClick()
        {
            UIManager kLogicMgr = UIManager.GetInstance();
            UIBindAccountWindow kLoginWin = kLogicMgr.GetWindow<UIBindAccountWindow>();
            // Reuses an existing bind-account window and creates one through UIManager only when
            // none exists yet.
            if (kLoginWin == null)
            {
                kLoginWin = kLogicMgr.CreateWindow<UIBindAccountWindow>();
            }
            kLoginWin.Show();
            this.Hide();
        }

    }
}
