/*
 * Switches the client between its base server and a cross server by swapping the account
 * credentials held by Game and taking over as NetClient's listener. StartCrossServer saves the
 * base credentials, installs the cross ones, and either connects to a cached address or asks the
 * portal for one, with OnWorldInfoReply connecting once a valid reply arrives. After connecting,
 * OnConnect sends a handshake, and incoming packets pass through ProcessData first, which answers
 * a few commands itself and hands the rest to Game. Stop, also triggered by any disconnect,
 * restores the base credentials and gives the listener role back to Game.
 */
using Net;
using System;
using zenvodor.protocol;
using zenvodor.protocol.c2ls;
using zenvodor.app.unit;
using UnityEngine;
using static zenvodor.protocol.c2ws;
using static zenvodor.protocol.ls2c;
using zenvodor.protocol.c2fep;
using zenvodor.protocol.fep2c;
using ly.ui;

namespace ly
{
    /// <summary>
    /// Registered as NetClient's listener only while cross mode is active, so it receives connect,
    /// disconnect and data callbacks in place of Game.
    /// </summary>
    public class CrossServerIntegration : NetClient.IListener
    {
        private static CrossServerIntegration msInstance;
        /**
         * Get CrossServerIntegration's singleton instance.
         */
        public static CrossServerIntegration GetInstance()
        {
            // The single instance is created on the first call and reused afterwards.
            if (msInstance == null)
            {
                msInstance = new CrossServerIntegration();
            }

            return msInstance;
        }
        /**
         * Constructor.
         */
        private CrossServerIntegration()
        {
            Global globalInstance = Global.getInstance();
            mIP = "";
        }

        public void StartCrossServer() 
        {
            // Unsubscribing first keeps repeated StartCrossServer calls from registering the reply
            // handler more than once.
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_GETWORLDSERVER_REPLY, this.OnWorldInfoReply);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PORTAL_GETWORLDSERVER_REPLY, this.OnWorldInfoReply);
            bool alreadyCross = NetClient.CrossToggle;
            NetClient.CrossToggle = true;
            NetClient.GetInstance().mListener = this;
            // Base credentials are saved only on first entry, so a second start while already in
            // cross mode does not overwrite them with the cross ones.
            if (!alreadyCross)
            {
                mBaseServerUser = Game.GetInstance().Account;
                mBaseServerPassword = Game.GetInstance().Password;
            }
            // mUser and mPassword must already be set, since they replace Game's credentials here.
            Game.GetInstance().Account = mUser;
            Game.GetInstance().Password = mPassword;
            Game.GetInstance().Reset();
            // An empty mIP means no address is cached, so the portal is asked and OnWorldInfoReply
            // continues the login when the reply arrives.
            if (mIP == "")
            {
                PortalClient.GetInstance().RequestWorldServerInfo(54000);
                return;
            }
            else
                Login(mIP, mPort);
        }

        private void OnWorldInfoReply(CEventBaseArgs arg)
        {
            // The reply carries the IP at index 1, the port at index 2 and a check code at index
            // 3.
            object[] args = arg.arg as object[];
            mIP = args[1] as string;
            mPort = (int)args[2];
            int check_code = (int)args[3];
            // A check code of 0 means success; codes -1, -2 and -3 show their own notice texts,
            // and any other value shows a default text.
            if (0 == check_code)
                Login(mIP, mPort);
            else
            {
                // Clearing the cached address makes the next StartCrossServer ask the portal
                // again.
                mIP = "";
                string errorStr = "未知错误";
                if (check_code == -1)
                    errorStr = "参数错误";
                else if (check_code == -2)
                    errorStr = "检验码错误";
                else if (check_code == -3)
                    errorStr = "服务器停机维护";
                UIManager.GetInstance().ShowNoticeDlg(errorStr);
            }
        }

        /**
         * Stop CrossServerIntegration.
         */
        public void Stop() 
        {
            // Reverses StartCrossServer: the connection is closed before the base credentials and
            // Game's listener role are restored.
            NetClient.GetInstance().Stop();   
            Game.GetInstance().Account = mBaseServerUser;
            Game.GetInstance().Password = mBaseServerPassword;
            Game.GetInstance().Reset();
            NetClient.CrossToggle = false;
            NetClient.GetInstance().mListener = Game.GetInstance();
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PORTAL_GETWORLDSERVER_REPLY, this.OnWorldInfoReply);
        }
  
        /**
         * Login login server.
         */
        public void Login(string ip, int port)
        {
            // A connection is started only from the disconnected or start state. When already
            // connected it only logs, and in any other state nothing happens.
            if (NetClient.GetInstance().NetState == NetClient.ENetState.ES_Disconnect ||
                NetClient.GetInstance().NetState == NetClient.ENetState.ES_Start)
            {
                NetClient.GetInstance().Start(ip, port);
                Debug.Log("Begin to connect server, IP:" + ip + " Port:" + port);
            }
            else if (NetClient.GetInstance().NetState == NetClient.ENetState.ES_Connected)
            {
                Debug.Log("Connection has been established");
            }
        }

        /**
         * Connect Login Server
         */
        #region Login Server Hooked
        public void OnConnect()
        {
            Debug.Log("Cross connect success.");

            //Encrypt info
            ReqEncryptInfo packet = new ReqEncryptInfo();
            // The handshake is the first packet sent after connecting.
            packet.signiture[0] = Convert.ToByte('t');
            packet.signiture[1] = Convert.ToByte('w');
            packet.signiture[2] = Convert.ToByte('p');
            packet.version = 0x3B9ACA02;
            packet.flag = 0xffefef12;
            NetClient.GetInstance().SendData(packet.ToBin());
        }

        /**
         * Disconnec Login Server
         */
        public void OnDisconnect(int location)
        {
            // Any disconnect, wherever it occurs, leaves cross mode.
            Stop();
        }

        /**
         * Process Login Server Data
         */
        public void OnDataReply(byte[] data)
        {
            // Packets handled by ProcessData are not passed on to Game.
            if(ProcessData(data)) 
            {
                return;
            }
            
            Game.GetInstance().ProcessServerData(data);
            
        }

        private bool ProcessData(byte[] data)
        {
            // The command id is read from the first two bytes, while ByteArray wraps the whole
            // buffer including those bytes.
            ushort cmd = (ushort)System.BitConverter.ToUInt16(data, 0);
            ByteArray ba = new ByteArray(data);
            switch (cmd)
            {
                case 6003:
                    {
                        ReqSpeedHackCheck packet = new ReqSpeedHackCheck();
                        packet.FromBin(ba);
                        // The speed-hack check is forwarded to Game with its flag set to false.
                        Game.GetInstance().ProcessSpeedHackCheck(packet, false);
                        return true;
                    }
                case kMSGIDX_REP_CHARACTER_LIST:
                    //Select Character Reply! 
                    {
                        RepCharacterList packet = new RepCharacterList();
                        packet.FromBin(ba);

                        //Enter Game
                        if (packet.count != 0)
                        {
                            // The list is searched for the character whose obj_id matches the
                            // local player's obj_idx, and game entry is requested for that
                            // character.
                            for (int i = 0; i < packet.count; ++i)
                            {
                                CharacterBaseEx ret = packet.data[i];
                                if (ret.obj_id == Game.GetInstance().GetLocalPlayer().UID.obj_idx)
                                {
                                    ReqEnterGame enterGamePacket = new ReqEnterGame();
                                    enterGamePacket.obj_idx = ret.obj_id;
                                    NetClient.GetInstance().SendData(enterGamePacket.ToBin());
                                    return true;
                                }
                            }
                            Debug.LogError("Cross server data error, No character is localplayer.");
                            // Returning false when no entry matches lets Game process the packet
                            // as well.
                            return false;
                        }
                        else
                        {
                            Debug.LogError("Cross server data error, No character list.");
                        }
                    }
                    // An empty list also ends in false, so Game receives it too.
                    break;
            }
            return false;
        }

        /// <summary>
        /// Holds the base-server credentials while cross mode is active, so Stop can restore them.
        /// </summary>
        private string mBaseServerUser = null;
        private string mBaseServerPassword = null;
        #endregion

        #region Cross Datamember
        /// <summary>
        /// Has the same value as the literal passed to RequestWorldServerInfo.
        /// </summary>
        public const int mCrossServerID = 54000;
        /// <summary>
        /// Cached cross-server address; the constructor sets it to an empty string so the first
        /// start queries the portal.
        /// </summary>
        public string mIP = null;
        public int mPort = 0;
        public string mUser;
        public string mPassword;
        #endregion
    }

}
