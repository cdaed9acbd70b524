/*
 * Collects a user name and password and sends them to PortalClient.AccountLevelup. InitUI caches
 * the three inputs and two buttons by child name, and InitEvent and UnInitEvent attach and detach
 * the button handlers and the CE_PORTAL_ACCOUNT_LEVELUP_REPLY subscription as a pair. The result
 * arrives later as a client event carrying an int code. HandleAccountLevelup turns that code into
 * a notice; on success it also updates reward state, invokes the callback and closes the window.
 */
using UnityEngine;
using ly;

namespace ly.ui
{
	//绑定账号界面
    public class UIBindAccountWindow : UIBaseWindow
    {
        public delegate void BindSuccessCallback();
        /// <summary>
        /// Invoked only on a 0 reply, after the reward bind state is updated and before the window
        /// hides.
        /// </summary>
        public BindSuccessCallback mkOnBindSuccessed;

        UIInput mInputUserName;
        UIInput mInputPassword;
        UIInput mInputConfirmPassword;


        UIImageButton mBtnBindAccount;
        UIImageButton mBtnBindAccountCancel;
        
        protected override void InitUI()
        {
            base.InitUI();
            {
				GameObject kChild = FindChild("Input_Account");
                mInputUserName = kChild.GetComponent<UIInput>();
                kChild = FindChild("Input_Password");
                mInputPassword = kChild.GetComponent<UIInput>();
				kChild = FindChild("Input_PasswordConfirm");
				mInputConfirmPassword = kChild.GetComponent<UIInput>();
				kChild = FindChild("BtnBindAccountOK");
				mBtnBindAccount = kChild.GetComponent<UIImageButton>();
                kChild = FindChild("BtnBindAccountCancel");
                mBtnBindAccountCancel = kChild.GetComponent<UIImageButton>();
            }
        }

        /// <summary>
        /// Each += here needs its -= in UnInitEvent; otherwise reopening the window would run the
        /// handlers twice.
        /// </summary>
        protected override void InitEvent()
        {
            base.InitEvent();
            mBtnBindAccount.mOnClickBtn += OnBtnBindAccount;
            mBtnBindAccountCancel.mOnClickBtn += OnBtnCloseBindAccound;
			
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_ACCOUNT_LEVELUP_REPLY, HandleAccountLevelup);
		}

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            mBtnBindAccount.mOnClickBtn -= OnBtnBindAccount;
            mBtnBindAccountCancel.mOnClickBtn -= OnBtnCloseBindAccound;

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_ACCOUNT_LEVELUP_REPLY, HandleAccountLevelup);
        }

        void OnBtnBindAccount()
        {
            // On any platform other than iOS the button does nothing, not even show a notice.
            if (Game.GetInstance().Platform != Game.EPlatform.EP_IOS)
            {
                return;
            }
            string strAccount = this.mInputUserName.text;
            string strPassWord = this.mInputPassword.text;
            string strConfirmPassWord = this.mInputConfirmPassword.text;

            // The checks run in order and stop at the first failure: empty name, then empty
            // password, then a mismatched confirmation.
            if (strAccount.Length == 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("用户名不能为空！");
                return;
            }
            if (strPassWord.Length == 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("密码不能为空！");
                return;
            }
            if (strPassWord != strConfirmPassWord)
            {
                UIManager.GetInstance().ShowNoticeDlg("密码输入不一致，请重新输入！");
                return;
            }
           

            // A notice without a button is shown while waiting; HandleAccountLevelup shows the
            // result notice when the reply arrives.
            UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");

            PortalClient.GetInstance().AccountLevelup(strAccount, strPassWord);
         }

        void OnBtnCloseBindAccound()
        {
            this.Hide();
        }

        void HandleAccountLevelup(CEventBaseArgs arg)
        {
            // The event argument must be a boxed int, or the cast throws InvalidCastException; 0
            // means success, -2 and -3 have their own messages, and every other code gets the
            // generic failure text.
            int iRet = (int)arg.arg;
            string sString="";
            if (iRet == 0)//绑定成功
            {
                RewardManager.GetInstance().UpdateBindAccountState();
                //如果好友界面也要显示"以邮件形式发送绑定账户，因为要从绑定账户和好友界面都要调用该函数
                if (mkOnBindSuccessed != null)
                    mkOnBindSuccessed();
                sString = "绑定成功" ;
                this.OnBtnCloseBindAccound();
            }
            else if (iRet == -2)
            {
                sString = "用户名已存在或者不是邮箱类型";
            }
            else if (iRet == -3)
            {
                sString = "不可重复绑定账号";
            }
            else
            {
                sString = "绑定失败，请重新尝试" ;
            }
            UIManager.GetInstance().ShowNoticeDlg(sString);
        }

    }
}
