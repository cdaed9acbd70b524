/*
 * Turns local level-ups into player notices. LevelNoticeManager is a lazily created singleton that
 * reads DBLevelNotice. Once RegisterAllMessage hooks the level-up event, OnActorInfoChange looks
 * up the entries for the new level. It stores each one in a notice slot or a skill/item slot and
 * raises a callback, or it shows the bind-account window at once. CheckNotice later presents the
 * stored entries through the main map window and the item show window, then empties both slots.
 */
namespace ly
{
    using System;
    using System.Collections.Generic;
    using ly.ui;
    using zenvodor.app.item;

    /// <summary>
    /// Carries one notice's type, id and param into UIItemShowWindow.AddNotice.
    /// </summary>
    public class LevelNoticeParam
    {
        public byte Type;
        public uint ID;
        public uint param;
    }

    public class LevelNoticeManager
    {        
        /// <summary>
        /// Values run from 0 upward (ENT_SKILL is 1, ENT_BINDACCOUNT is 5) and are compared with
        /// LevelNoticeInfo.type cast to byte. ENT_ITEM and ENT_INVALID fall to the default case and
        /// do nothing in OnActorInfoChange.
        /// </summary>
        public enum NoticeType : int
        {
            ENT_INVALID = 0,
            ENT_SKILL,
            ENT_NOTICE,
            ENT_ITEM,
            ENT_NOTICE_ITEM,
            ENT_BINDACCOUNT
        };

        static LevelNoticeManager instance;

        DBLevelNotice           mDB;
        UIItemShowWindow        mWnd; 
        LevelNoticeInfo         NoticeInfo;
        LevelNoticeInfo         SkillInfo;
        List<LevelNoticeParam>  mNotices = new List<LevelNoticeParam>();

        //通知相关物品ID//
        public uint[] NoticeItemIDs = new uint[]{900001,900002,900003,900004,900005,900006};
        
        #region 获取单例实例

        public static LevelNoticeManager GetInstance()
        {
            if (instance == null)
            {
                instance = new LevelNoticeManager();
            }
            return instance;
        }

        private LevelNoticeManager()
        {
            mDB = DBManager.GetInstance().GetDB<DBLevelNotice>();
        }

        #endregion

        #region 初始化 加载

        protected UIItemShowWindow GetShowWindow()
        {
            mWnd = (UIItemShowWindow)UIManager.GetInstance().CreateWindow("UIItemShowWindow");
            return mWnd;
        }

        #endregion

        #region 初始化 注册消息映射
        
        /// <summary>
        /// Each call adds another subscription. A second call without UnRegisterAllMessage would
        /// run OnActorInfoChange twice per level-up.
        /// </summary>
        public void RegisterAllMessage()
        {
            DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
            dbActor.OnLevelUpCallback += OnActorInfoChange;
        }

        public void UnRegisterAllMessage()
        {
            DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
            dbActor.OnLevelUpCallback -= OnActorInfoChange;
        }

        #endregion 

        #region 基础数据获取接口

        public Dictionary<uint, LevelNoticeInfo> GetAllLevelNoticeInfo()
        {
            return mDB.GetAllLevelNoticeInfo();
        }

        public LevelNoticeInfo GetLevelNoticeInfo(uint id)
        {
            return mDB.GetLevelNoticeInfo(id);
        }

        public List<LevelNoticeInfo> GetLevelNoticeInfoByLevel(ushort level)
        {
            return mDB.GetLevelNoticeInfoByLevel(level);
        }

        #endregion

        #region 事件

        public delegate void deleOnProcess(LevelNoticeInfo info);
        public deleOnProcess OnProcessNoticeCallback;
        public deleOnProcess OnProcessSkillCallback;

        public void OnActorInfoChange()
        {
            //升级形成冲的对话通知//
            List<LevelNoticeInfo> infoList = GetLevelNoticeInfoByLevel((ushort)DBActor.LocalActorInfo.level);
            // Walking the list backwards means the slot keeps the earliest entry when a level has
            // several of the same kind. For [A, B], both ENT_NOTICE, the order becomes [B, A] and
            // NoticeInfo is left as A, though the callback fires for both.
            infoList.Reverse();
            foreach (var info in infoList)
            {
                switch (info.type)
                {
                    case (byte)NoticeType.ENT_NOTICE:
                        NoticeInfo = info;
                        if (OnProcessNoticeCallback != null)
                            OnProcessNoticeCallback(info);
                        break;
                    case (byte)NoticeType.ENT_SKILL:
                    case (byte)NoticeType.ENT_NOTICE_ITEM:
                        SkillInfo = info;
                        if (OnProcessSkillCallback != null)
                            OnProcessSkillCallback(info);
                        break;
                    case (byte)NoticeType.ENT_BINDACCOUNT:
                        //提示绑定账号//
                        ShowBindAccountNotice();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The window is shown only for temporary portal accounts, and an existing one is reused
        /// rather than created again.
        /// </summary>
        void ShowBindAccountNotice()
        {
            if (PortalClient.IsTmpAccount(PortalClient.GetInstance().User))
            {
                UIManager uiMgr = UIManager.GetInstance();
                UIBindAccountNoticeWindow wnd = uiMgr.GetWindow<UIBindAccountNoticeWindow>();
                if (wnd == null)
                {
                    wnd = uiMgr.CreateWindow<UIBindAccountNoticeWindow>();
                }

                wnd.Show();
            }            
        }

        //升级提示信息处理//
        public void ProcessNotice()
        {
            if (NoticeInfo == null)
                return;

            // The stored notice is cleared even when the main map window is not open, so it is
            // presented at most once.
            UIMainmapWindow window = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (window != null)
            {
                window.OnProcessNotice(NoticeInfo);
            }
		    ClearNotice();
        }

        //技能学习通知处理//
        public void ProcessSkill()
        {
            if (SkillInfo == null)            
                return;            

            // GetShowWindow sets mWnd, which the AddNotice calls below use.
            GetShowWindow();

            LevelNoticeParam param = new LevelNoticeParam();
            param.Type = SkillInfo.type;
            param.ID = SkillInfo.id;
            param.param = SkillInfo.param;
            
            if (SkillInfo.type == (byte)NoticeType.ENT_SKILL)
            {
                mWnd.AddNotice(param);                             
            }
            else if (SkillInfo.type == (byte)NoticeType.ENT_NOTICE_ITEM)
            {
                // An ENT_NOTICE_ITEM entry is shown only if ItemManager returns an item for its
                // param id; the slot is cleared either way.
                ItemObjectInfo item = ItemManager.GetInstance().GetItem(SkillInfo.param);
                if (item != null)
                    mWnd.AddNotice(param);
            }
		    ClearSkill();
		}

        public void ClearNotice()
        {
            NoticeInfo = null;
        }

        public void ClearSkill()
        {
            SkillInfo = null;
		}

        /// <summary>
        /// The notice is processed first, then the skill; each step does nothing when its slot is
        /// empty.
        /// </summary>
        public void CheckNotice()
        {
            ProcessNotice();
            ProcessSkill();
        }

        public void CheckNoticeItems()
        {
            foreach (var id in NoticeItemIDs)
            {

                ItemObjectInfo item = ItemManager.GetInstance().GetItem(id);
            }
        }

        #endregion
    }
}
