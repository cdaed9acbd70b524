using System;
using System.Collections.Generic;
using csv;
using Net;
using zenvodor.app;
using ly;

namespace ly
{
    /// <summary>
    /// Tracks progress and reward state for every goal template. The goal template DB must be
    /// loaded before the first instance is created, because the constructor reads it.
    /// </summary>
    public class UIGoalMgr : Singleton<UIGoalMgr>
    {
        private Dictionary<uint, GoalObjectInfo> m_dictInfos;
        private bool m_bRegisterAllMessage = false;

        public UIGoalMgr()
        {
            m_dictInfos = new Dictionary<uint, GoalObjectInfo>();
            reset();
        }

        public Dictionary<uint, GoalObjectInfo> getInfos()
        {
            return m_dictInfos;
        }
        //BEG_ADD_ACH
        //----------------------------------------------------
        public void HandleServerData(UInt16 protocol, byte[] data)
        {
            ByteArray ar = new ByteArray(data);
            switch (protocol)
            {
                case zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GOAL_INFO_LIST:
                    {
                        zenvodor.protocol.ss2c.NotifyGoalInfoList notify = new zenvodor.protocol.ss2c.NotifyGoalInfoList();
                        notify.FromBin(ar);
                        foreach (GoalObjectInfo goal_info in notify.goal_infos)
                        {
                            GoalObjectInfo oldInfo = null;
                            if (m_dictInfos.TryGetValue(goal_info.goal_idx, out oldInfo))
                            {
                                oldInfo.goal_stat = goal_info.goal_stat;
                                oldInfo.reward_stat = goal_info.reward_stat;
                                oldInfo.cur_value = goal_info.cur_value;
                            }
                        }
                       
                    }
                    break;
                case zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GOAL_INFO_UPDATE:
                    {
                        zenvodor.protocol.ss2c.NotifyGoalInfoUpdate notify = new zenvodor.protocol.ss2c.NotifyGoalInfoUpdate();
                        GoalObjectInfo oldInfo = null;
                        UnityEngine.Debug.Log(notify);
                        notify.FromBin(ar);
                        UnityEngine.Debug.Log(notify.goal_info.goal_idx);
                        if (m_dictInfos.TryGetValue(notify.goal_info.goal_idx, out oldInfo))
                        {
                            oldInfo.goal_stat = notify.goal_info.goal_stat;
                            oldInfo.reward_stat = notify.goal_info.reward_stat;
                            oldInfo.cur_value = notify.goal_info.cur_value;
                        }

                    }
                    break;
                default:
                    break;
            }

        }

        public void RegisterAllMessage()
        {

            // The flag prevents subscribing the same handler twice, which would apply each
            // notification twice.
            if (m_bRegisterAllMessage) return;
            m_bRegisterAllMessage = true;
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GOAL_INFO_LIST, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GOAL_INFO_UPDATE, HandleServerData);
        }

        public void UnRegisterAllMessage()
        {
            if (!m_bRegisterAllMessage) return;
            m_bRegisterAllMessage = false;

            // Unsubscribes in reverse order of registration. The flag makes a second call do
            // nothing.
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GOAL_INFO_UPDATE, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_GOAL_INFO_LIST, HandleServerData);
        }

        /// <summary>
        /// Only sends the request. Local reward_stat changes only when the server answers with a
        /// 19431 update.
        /// </summary>
        public void sendReqDrawGoalReward(UInt32 goal_idx)
        {
            zenvodor.protocol.c2ss.ReqDrawGoalReward req = new zenvodor.protocol.c2ss.ReqDrawGoalReward();
            req.goal_idx = goal_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
        //END_ADD_ACH
        public void reset()
        {
            DBGoalTemplate pDBAch = DBManager.GetInstance().GetDB<DBGoalTemplate>();
            foreach (var kv in pDBAch.GetAllGoalTemplateItem())
            {
                GoalObjectInfo info = new GoalObjectInfo();
                info.goal_idx = kv.Key;
                info.cur_value = 0;
                info.goal_stat = 0;
                info.reward_stat = 0;
                info.infoDB = kv.Value;
                m_dictInfos.Add(kv.Key, info);
            }
        }
    }
}
