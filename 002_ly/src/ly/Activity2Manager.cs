/*
 * Singleton that fetches the list of activity messages from the server and opens UIActivity2Window
 * to show them. On the first main-scene entry it subscribes to the activity-list notification and
 * to the enter-game event, then sends a request. The reply handler appends each received message
 * to Activitys2Show, which the window reads, and then opens the window. The enter-game event sets
 * the first-entry flag again, so the next main-scene entry repeats the setup and the request.
 */
using System.Collections.Generic;
using Net;
using UnityEngine;

namespace ly
{
    public class Activity2Manager
    {
        /// <summary>
        /// Starts true so that the first OnEnterMainScene call does the setup; OnActorEnterGame
        /// sets it back to true.
        /// </summary>
        private bool isFisrt = true;

        #region 属性
        private List<zenvodor.app.activity.ActivityMsgForClient> activitys2Show = new List<zenvodor.app.activity.ActivityMsgForClient>();
        public List<zenvodor.app.activity.ActivityMsgForClient> Activitys2Show
        {
            get { return activitys2Show;}
        }
        #endregion 属性

        #region 一次性初始化
        static Activity2Manager instance = new Activity2Manager();

        public static Activity2Manager Instance
        {
            get { return Activity2Manager.instance; }
        }

        private Activity2Manager()
        {
        }

        public void OnActorEnterGame(CEventBaseArgs args)
        {
             isFisrt = true;
        }

        public void OnEnterMainScene()
        {
            if(isFisrt)
            {
                RegisterAllNotifycations();
                ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ENTER_GAME, OnActorEnterGame);

                RequestActivityMsgList();
                isFisrt = false;
            }
        }
        #endregion 一次性初始化

        #region 
        public void RequestActivityMsgList()
        {
            // Cleared before sending because the reply handler only appends, so the new reply
            // replaces the previous list instead of extending it.
            activitys2Show.Clear();

            var req = new zenvodor.protocol.c2ws.ReqActivityMsgList();
            NetClient.GetInstance().SendData(req.ToBin());
        }

        public void OnServerNotifycation(ushort header, byte[] data)
        {
            var bytes = new ByteArray(data);
            switch(header)
            {
                case zenvodor.protocol.ws2c.kMSGIDX_NOTIFY_ACTIVITY_MSG_LIST:
                {
                    var notify = new zenvodor.protocol.ws2c.NotifyActivityMsgList();
                    notify.FromBin(bytes);

                    // notify.count, not the size of msg_list, sets how many entries are appended.
                    for (int i = 0; i < notify.count; ++i)
                    {

                        zenvodor.app.activity.ActivityMsgForClient msg = notify.msg_list[i];
                        activitys2Show.Add(msg);
                    }
                    ShowActivityWindow();
                    break;
                }
            }
        }

        public void RegisterAllNotifycations()
        {
            // 活动推送
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ws2c.kMSGIDX_NOTIFY_ACTIVITY_MSG_LIST, OnServerNotifycation);
        }

        public void ShowActivityWindow()
        {
            var actorInfo = DBActor.LocalActorInfo;
            if (null == actorInfo)
                return;

            // A positive first_login_flag suppresses the window, and so does missing local actor
            // info.
            if (actorInfo.first_login_flag > 0)
                return;

            // CreateWindow is called on every notification, but Show with 0.2 runs only when the
            // window is not already visible.
            var window = ui.UIManager.GetInstance().CreateWindow<ui.UIActivity2Window>();
            if (false == window.IsShow)
            {
                window.Show(0.2f);
            }

        }
        #endregion
    }
}
