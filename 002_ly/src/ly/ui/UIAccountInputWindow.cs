/*
 * Drives a window holding a login panel and a register panel, switching between them by toggling
 * their root objects. InitUI looks up every widget by child name, InitEvent wires button clicks
 * and two portal reply events to handlers, and UnInitEvent removes the same handlers, so the
 * lookups must run before either. Login and register clicks check their input and call
 * PortalClient. When the current user is a temporary account with a saved actor, a two-button
 * dialog warns first. Replies arrive as client events and either log in to RecServerID or show an
 * error notice.
 */
using ly;
using ly.ui;
using UnityEngine;

namespace ly.ui
{
    public class UIAccountInputWindow : UIBaseWindow
    {
        private UIInput mInputAccount;
        private UIInput mInputPassword;
        private UIInput mInputNewAccount;
        private UIInput mInputNewPassword;
        private UIInput mInputNewPasswordConfirm;
        /// <summary>
        /// Roots of the two panels, which OnBtnRegister and OnBtnRegisterCancel flip in opposite
        /// directions.
        /// </summary>
        private GameObject mInputAccountRoot;
        private GameObject mRegisterAccountRoot;

        private UIButton mBtnLogin;
        private UIButton mBtnRegister;
        private UIButton mBtnRegisterOK;
        private UIButton mBtnRegisterCancel;

        /// <summary>
        /// 直接使用临时账号登录
        /// </summary>
        private UIImageButton mkIBLoginTempAccount;

        private UICheckbox mCheckboxSavePassword;

        public UIAccountInputWindow()
        {
            // Every child name searched in InitUI is expected under this prefab.
            mPrefabName = "UIAccountInputWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();

            //帐号输入窗口
            mInputAccountRoot = FindChild("UIAccountInput");
            mInputAccount = FindChild("InputAccount").GetComponent<UIInput>();
            mInputPassword = FindChild("InputPassword").GetComponent<UIInput>();
            mBtnLogin = FindChild("BtnLoginOK").GetComponent<UIButton>();
            mBtnRegister = FindChild("BtnRegister").GetComponent<UIButton>();
            mCheckboxSavePassword = FindChild("CheckboxSavePassword").GetComponent<UICheckbox>();

            //注册窗口
            mRegisterAccountRoot = FindChild("UIRegisterAccount");
            mInputNewAccount = FindChild("InputNewAccount").GetComponent<UIInput>();
            mInputNewPassword = FindChild("InputNewPassword").GetComponent<UIInput>();
            mInputNewPasswordConfirm = FindChild("InputNewPasswordConfirm").GetComponent<UIInput>();

            mBtnRegisterOK = FindChild("BtnOK").GetComponent<UIButton>();
            mBtnRegisterCancel = FindChild("BtnCancel").GetComponent<UIButton>();

            // This button sits outside both panel roots, and ResetUI shows it only for temporary
            // accounts.
            mkIBLoginTempAccount = FindChild("IBLoginTempAccount").GetComponent<UIImageButton>();

        }

        protected override void InitEvent()
        {
            base.InitEvent();
            mBtnLogin.mOnClickBtn += OnBtnLogin;
            mBtnRegister.mOnClickBtn += OnBtnRegister;
            mBtnRegisterOK.mOnClickBtn += OnBtnReigsterOK;
            mBtnRegisterCancel.mOnClickBtn += OnBtnRegisterCancel;
            mkIBLoginTempAccount.mOnClickBtn += OnIBLoginTempAccount;

            // Replies to RegisterAccount and AccountLevelup come back as client events rather than
            // callbacks, so the window reacts to them only while subscribed.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_REGISTERACCOUNT_REPLY,
                OnRegisterCB);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_ACCOUNT_LEVELUP_REPLY,
                HandleAccountLevelup);
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            // Each removal uses the same method group that InitEvent added, so no handler outlives
            // the window's events.
            mBtnLogin.mOnClickBtn -= OnBtnLogin;
            mBtnRegister.mOnClickBtn -= OnBtnRegister;
            mBtnRegisterOK.mOnClickBtn -= OnBtnReigsterOK;
            mBtnRegisterCancel.mOnClickBtn -= OnBtnRegisterCancel;
            mkIBLoginTempAccount.mOnClickBtn -= OnIBLoginTempAccount;
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_REGISTERACCOUNT_REPLY,
                OnRegisterCB);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_ACCOUNT_LEVELUP_REPLY,
                HandleAccountLevelup);
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            PortalClient portal = PortalClient.GetInstance();
            //设置
            mRegisterAccountRoot.SetActive(false);
            string user = portal.User;
            // A real account gets its name and its stored password hash prefilled, not the plain
            // password, and OnLoginOK depends on this to avoid hashing the hash again. Temporary
            // accounts keep the fields and show the one-click button.
            if (!PortalClient.IsTmpAccount(user))
            {
                mInputAccount.text = portal.User;
                mInputPassword.text = portal.GetPasswordMD5(user);
                mkIBLoginTempAccount.gameObject.SetActive(false);
            }
            else
            {
                mkIBLoginTempAccount.gameObject.SetActive(true);
            }
        }

        private void OnBtnLogin()
        {
            string account = mInputAccount.text;
            string password = mInputPassword.text;

            // Only emptiness is checked, and each failure shows a notice and stops.
            if (account.Length == 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("请输入账号");
                return;
            }

            if (password.Length == 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("密码不能为空");
                return;
            }

            // HasActor defaults to "0" when unset. When it is "1" and the user is temporary, the
            // dialog can continue the login, with the typed account passed through as the callback
            // argument. It can also open the register panel to bind instead.
            var hasTempAct = PortalClient.GetValue("HasActor", "0");
            if (hasTempAct.Equals("1") && PortalClient.IsTmpAccount(PortalClient.GetInstance().User))
            {
                UIManager.GetInstance().ShowNoticeDlg(
                    "检测到本机存在尚未绑定帐号的角色，如果此时继续登录此帐号，这些角色的信息将会丢失！",
                    3,
                    "继续登录",
                    x => OnLoginOK((string) x, password),
                    "绑定帐号",
                    x => { OnBtnRegister(); },
                    account, null);
                return;
            }


            OnLoginOK(account, password);
        }

        private void OnLoginOK(string account, string password)
        {
            PortalClient.GetInstance().User = account;
            string md5pwd = PortalClient.GetInstance().GetPasswordMD5((account));
            // This tells a prefilled stored hash from a typed password. Suppose the stored hash is
            // H and the field still holds H: the values match and H is used as is. If the user
            // typed "abc", the values differ and MD5("abc") is used. With nothing stored, the
            // password is always hashed.
            if ((md5pwd == null) || (md5pwd == "") || (md5pwd != password))
                PortalClient.GetInstance().Password = AssetManager.GetMD5(password);
            else
            {
                PortalClient.GetInstance().Password = password;
            }

            // When unchecked, an empty string is saved over any stored hash for this account.
            if (mCheckboxSavePassword.isChecked)
            {
                PortalClient.GetInstance().SavePasswordMD5((account), PortalClient.GetInstance().Password);
            }
            else
            {
                PortalClient.GetInstance().SavePasswordMD5((account), "");
            }

            UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");
            // This path targets Game's ServerID. The temp-account path uses PreServerID, and
            // successful register or bind replies use RecServerID.
            PortalClient.GetInstance().Login(Game.GetInstance().ServerID, 0);
        }

        private void OnBtnRegister()
        {
            mInputAccountRoot.SetActive(false);
            mRegisterAccountRoot.SetActive(true);
        }

        private void OnBtnReigsterOK()
        {
            var username = mInputNewAccount.text;
            var ui = UIManager.GetInstance();
            if (username.Length == 0)
            {
                ui.ShowNoticeDlg("请输入账号");
                return;
            }

            var password = mInputNewPassword.text;
            var passwordconfirm = mInputNewPasswordConfirm.text;
            // Only the two new-password fields are compared. A mismatch clears just the confirm
            // field so the user retypes it.
            if (password != passwordconfirm)
            {
                ui.ShowNoticeDlg("密码输入不一致，请重新输入");
                mInputNewPasswordConfirm.text = "";
                return;
            }

            // This is the same check as login. Here the first button binds the temporary account
            // to the new name through AccountLevelup, and the second registers anyway; both
            // callbacks receive the typed username.
            var hasTempAct = PortalClient.GetValue("HasActor", "0");
            if (hasTempAct.Equals("1") && PortalClient.IsTmpAccount(PortalClient.GetInstance().User))
            {
                ui.ShowNoticeDlg(
                    "检测到本机存在尚未绑定帐号的角色，如果此时注册新的帐号，这些角色的信息将会丢失！建议先为已经存在的角色绑定帐号！",
                    3,
                    "绑定帐号",
                    x => AccountLevelup((string) x, password),
                    "继续注册",
                    x => RegisterAccount((string) x, password),
                    username, username);
                return;
            }

            RegisterAccount(username, password);
        }

        private void AccountLevelup(string strAccount, string strPsd)
        {
            // The password is passed as typed, and the result arrives in HandleAccountLevelup.
            PortalClient.GetInstance().AccountLevelup(strAccount, strPsd);
            UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");
        }

        private void RegisterAccount(string strAccount, string strPsd)
        {
            // Only the MD5 of the password is sent, and the reply is handled by OnRegisterCB.
            var md5psd = AssetManager.GetMD5(strPsd);
            UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");
            PortalClient.GetInstance().RegisterAccount(strAccount, md5psd);
        }

        private void OnBtnRegisterCancel()
        {
            mInputAccountRoot.SetActive(true);
            mRegisterAccountRoot.SetActive(false);
        }

        private void OnIBLoginTempAccount()
        {
            var portal = PortalClient.GetInstance();
            // This logs in with the user PortalClient already holds, so no input field is read.
            portal.Login(portal.PreServerID, 0);

            UIManager.GetInstance().ShowNoticeDlgNoBtn("连接服务器...");
        }

        private void OnRegisterCB(CEventBaseArgs arg)
        {
            // The event payload is cast to int, and 0 means success.
            var success = (int) arg.arg;
            if (success == 0)
            {
                // The credentials are reread from the register fields when the reply arrives and
                // hashed the same way as in RegisterAccount, so login uses what was registered.
                PortalClient.GetInstance().User = mInputNewAccount.text; //通过认证的帐号登录游戏，得把帐号的username,password记录下来
                PortalClient.GetInstance().Password = AssetManager.GetMD5(mInputNewPassword.text);
                PortalClient.GetInstance().Login(PortalClient.GetInstance().RecServerID, 0);
            }
            else
            {
                // Codes other than -2 and -3 keep this text with the number, so -5 shows as the
                // failure text followed by (-5).
                string msg = $"注册失败({success})";
                switch (success)
                {
                    case -2:
                        msg = "用户已存在，或者账号格式错误";
                        break;
                    case -3:
                        msg = "注册失败，终端已注册超过6个账号";
                        break;
                    default:
                        break;
                }


                UIManager.GetInstance().ShowNoticeDlg(msg);
            }
        }

        private void HandleAccountLevelup(CEventBaseArgs arg)
        {
            // Zero logs in with the credentials PortalClient already holds. Nonzero shows one of
            // three messages: specific ones for -2 and -3, and a retry prompt for anything else.
            var success = (int) arg.arg;
            PortalClient portal;
            string msg = "";
            if (success == 0)
            {
                portal = PortalClient.GetInstance();
                portal.Login(portal.RecServerID, 0);
            }
            else
            {
                if (success == -2)
                {
                    msg = "用户名已存在或者不是邮箱类型";
                }
                else if (success == -3)
                {
                    msg = "不可重复绑定账号";
                }
                else
                {
                    msg = "绑定失败，请重新尝试";
                }

                UIManager.GetInstance().ShowNoticeDlg(msg);
            }
        }
    }
}
