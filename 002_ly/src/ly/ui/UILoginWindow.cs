#define INNER_SERVER
#define OUTER_SERVER

using UnityEngine;

namespace ly.ui
{
    public class UILoginWindow : UIBaseWindow
    {
        const int SCheckCount = 7;
        private UIButton mEnterBtn;
        private UIButton mExitBtn;
        private UICheckbox mDebugCheckbox;
        private UILabel mAccountLabel;
        private UILabel mPasswordLabel;
        private UILabel mIPLabel;
        private UILabel mPortLabel;
        private UITable mServerRoot;
        private UICheckbox[] mCheckboxServers = new UICheckbox[SCheckCount];

        struct ServerInfo
        {
            public ServerInfo(string _ip, uint _port, uint _serverId)
            {
                ip = _ip;
                port = _port;
                serverId = _serverId;
            }

            public string ip;
            public uint port;
            public uint serverId;
        };

        ServerInfo[] mServers = new[]
            {
                new ServerInfo("192.168.16.134", 6101,  50001), 
				new ServerInfo("192.168.16.216", 6101,  50001),             
                new ServerInfo("192.168.16.209", 6101, 50001),		
                new ServerInfo("192.168.16.35",  6101, 50001),		
                new ServerInfo("192.168.16.36", 6101, 50002),

                #if OUTER_SERVER
                new ServerInfo("203.0.113.10", 6101, 50001), 
                #endif

                #if INNER_SERVER
                new ServerInfo("203.0.113.20", 6101, 54002),
                #endif
            };

        private int mSelectServerIndex = 0;

        void SaveServerIndex()
        {
            PlayerPrefs.SetInt("LastServerIndex", mSelectServerIndex);
        }

        int LoadServerIndex()
        {
            return PlayerPrefs.GetInt("LastServerIndex");
        }

        string LoadCrossServerIP()
        {
            // As for the game server, the server that the start names goes before the stored one.
            if (!string.IsNullOrEmpty(Game.GetInstance().ServerIP))
            {
                return Game.GetInstance().ServerIP;
            }
            return PlayerPrefs.GetString("LastCrossServerIP", "192.168.16.36");
        }

        int LoadCrossServerPort()
        {
            if (!string.IsNullOrEmpty(Game.GetInstance().ServerIP))
            {
                return Game.GetInstance().ServerPort;
            }
            return PlayerPrefs.GetInt("LastCrossServerPort", 6201);
        }

        void SaveCrossServerIP()
        {
            PlayerPrefs.SetString("LastCrossServerIP", mIPLabel.text);
        }

        void SaveCrossServerPort()
        {
            int value = 6201;
            if (int.TryParse(mPortLabel.text, out value) == false)
            {
                return;
            }
            PlayerPrefs.SetInt("LastCrossServerPort", value);
        }

        public UILoginWindow()
        {
            mPrefabName = "UILoginWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();

            GameObject go = FindChild("Button_Enter");
            mEnterBtn = go.GetComponentInChildren<UIButton>();
            go = FindChild("Button_Exit");
            mExitBtn = go.GetComponentInChildren<UIButton>();
            go = FindChild("Checkbox_Debug");
            mDebugCheckbox = go.GetComponentInChildren<UICheckbox>();
            go = FindChild("AccountLabel");
            mAccountLabel = go.GetComponentInChildren<UILabel>();
            go = FindChild("PasswordLabel");
            mPasswordLabel = go.GetComponentInChildren<UILabel>();
            go = FindChild("IPLabel");
            mIPLabel = go.GetComponent<UILabel>();
            go = FindChild("PortLabel");
            mPortLabel = go.GetComponent<UILabel>();
            go = FindChild("ServerRoot");
            mServerRoot = go.GetComponent<UITable>();

            for (int i = 0; i < SCheckCount; ++i)
            {
                go = FindChild("Checkbox" + (i + 1).ToString());
                mCheckboxServers[i] = go.GetComponent<UICheckbox>();
            }
        }

        void InitLoginInfo()
        {
            if (GlobalSettings.GetInstance().LastAccount != "")
            {
                mAccountLabel.text = GlobalSettings.GetInstance().LastAccount;
            }
            mIPLabel.text = LoadCrossServerIP();
            mPortLabel.text = LoadCrossServerPort().ToString();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            mEnterBtn.mOnClickBtn += OnClickEnterBtn;
            mExitBtn.mOnClickBtn += OnClickExitBtn;

            mCheckboxServers[0].onStateChange += OnStateChange0;
            mCheckboxServers[1].onStateChange += OnStateChange1;
            mCheckboxServers[2].onStateChange += OnStateChange2;
            mCheckboxServers[3].onStateChange += OnStateChange3;
            mCheckboxServers[4].onStateChange += OnStateChange4;
            mCheckboxServers[5].onStateChange += OnStateChange5;
            mCheckboxServers[6].onStateChange += OnStateChange6;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mEnterBtn.mOnClickBtn -= OnClickEnterBtn;
            mExitBtn.mOnClickBtn -= OnClickExitBtn;

            mCheckboxServers[0].onStateChange -= OnStateChange0;
            mCheckboxServers[1].onStateChange -= OnStateChange1;
            mCheckboxServers[2].onStateChange -= OnStateChange2;
            mCheckboxServers[3].onStateChange -= OnStateChange3;
            mCheckboxServers[4].onStateChange -= OnStateChange4;
            mCheckboxServers[5].onStateChange -= OnStateChange5;
            mCheckboxServers[6].onStateChange -= OnStateChange6;
        }

        protected override void ResetUI()
        {
            ResetVar();

            mSelectServerIndex = LoadServerIndex();
            mCheckboxServers[mSelectServerIndex].SetChecked = true;
            InitLoginInfo();
        }

        void OnStateChange0(bool state)
        {
            OnStateChange(state, 0);
        }

        void OnStateChange1(bool state)
        {
            OnStateChange(state, 1);
        }

        void OnStateChange2(bool state)
        {
            OnStateChange(state, 2);
        }

        void OnStateChange3(bool state)
        {
            OnStateChange(state, 3);
        }

        void OnStateChange4(bool state)
        {
            OnStateChange(state, 4);
        }

        void OnStateChange5(bool state)
        {
            OnStateChange(state, 5);
        }

        void OnStateChange6(bool state)
        {
            OnStateChange(state, 6);
        }

        void OnStateChange(bool state, int index)
        {
            if (state)
            {
                mSelectServerIndex = index;
            }
        }

        void OnClickEnterBtn()
        {
            Game game = Game.GetInstance();
            if (mDebugCheckbox.isChecked)
            {
                game.GameMode = game.GameMode;
                Game.GetInstance().SwitchTest((uint)0);
            }
            else
            {
                game.Account = mAccountLabel.text;
                game.Password = mPasswordLabel.text;
                CrossServerIntegration.GetInstance().mIP = mIPLabel.text;
                if (int.TryParse(mPortLabel.text, out CrossServerIntegration.GetInstance().mPort) == false)
                {
                    game.Log("Port error!");
                    return;
                }

                // The server that the start names (Main's ServerIP) goes before the list.
                if (string.IsNullOrEmpty(game.ServerIP))
                {
                    game.ServerIP = mServers[mSelectServerIndex].ip;
                    game.ServerPort = (int)mServers[mSelectServerIndex].port;
                    game.ServerID = mServers[mSelectServerIndex].serverId;
                }
                GameInput.GetInstance().Record = false;
                game.GameMode |= global::ly.Game.EGameMode.GM_Net;
                game.Login();

                GlobalSettings.GetInstance().LastAccount = mAccountLabel.text;
                GlobalSettings.GetInstance().LastServerIP = mIPLabel.text;
                SaveServerIndex();

                SaveCrossServerIP();
                SaveCrossServerPort();

                UIManager.GetInstance().ShowNoticeDlgNoBtn("连接中，请稍后...");
            }
        }

        void OnClickExitBtn()
        {
            Game.GetInstance().Quit();
        }
    }
}
