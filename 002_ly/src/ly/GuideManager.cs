/*
 * Runs step-by-step hint guides. Task-status, instance-start and level-up handlers look up guide
 * rows in DBGuide and queue them in mGuideDict through AddHintGuide, while the first player-info
 * callback loads saved progress. Each frame, Update takes the first queued guide and checks that
 * its target window is shown; for some windows it also checks that a widget is active or that an
 * NPC task matches. When a guide passes, Update points the hint window at it. Clicking the hint
 * marks the step finished, saves progress to the player settings, removes the step and queues its
 * next_step_id. When nothing is queued, the hint window is hidden after a 15-frame delay.
 */
using System.Collections.Generic;
using Net;
using UnityEngine;

using GuideType = ly.GuideManager.TrigerType;
using IconDirType = ly.GuideManager.IconDir;

namespace ly
{
    /// <summary>
    /// Singleton reached through GetInstance. The constructor wires up every event handler, so
    /// guides are only tracked once an instance exists.
    /// </summary>
    public class GuideManager
    {
        private static GuideManager mInstance = null;

        /// <summary>
        /// Values are compared against the byte triger_type of DBGuide rows after casting to byte.
        /// </summary>
        public enum TrigerType
        {
            TYPE_INVALID = -1,     // 无效类型
            TYPE_STORYEND = 0,	// 剧情结束
            TYPE_TASKCANACCEPT = 1,		// 任务可接受
            TYPE_TASKFINISH = 2, // 任务完成
            TYPE_TASKACCEPTED = 3,		// 任务已接受
            TYPE_INSTANCESTART = 4, // 副本开始
            TYPE_LEVELUP = 5        // 升级
        };

        public enum IconDir
        {
            DIR_INVALID = -1,
            DIR_CENTER = 0,
            DIR_TOP,
            DIR_BOTTOM,
            DIR_LEFT,
            DIR_RIGHT,
            DIR_INVRIGHT,
        };

        public static GuideManager GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new GuideManager();
            }
            return mInstance;
        }

        /// <summary>
        /// 0xff in mGuideProcess means progress is not yet known, and uint.MaxValue in mGuideCurID
        /// means there is no current step. Both are replaced from the saved player settings in
        /// OnPlayerInfoUpdate.
        /// </summary>
        public GuideManager()
        {
            mProcessInited = false;
            mGuideProcess = 0xff;
            mGuideCurID = uint.MaxValue;
            mHintWindow = null;
            mCurGuide = null;
            mGuideDict = new Dictionary<uint, DBGuide.Guide>();

            // 指引
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CLICKUIHINT, new ClientEventMgr.ClientEventFunc(OnClickUIHint));
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GUIDETASKUPDATE, new ClientEventMgr.ClientEventFunc(OnGuideTaskUpdate));
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_INSTANCESTART, new ClientEventMgr.ClientEventFunc(OnInstanceStart));
            DBActor.OnPlayerInfoCallback += new DBActor.deleOnPlayerInfo(OnPlayerInfoUpdate);
            DBActor.GetInstance().OnLevelUpCallback += new DBActor.deleOnPlayerInfoModify(OnPlayerLevelup);
        }

        ~GuideManager()
        {
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CLICKUIHINT, new ClientEventMgr.ClientEventFunc(OnClickUIHint));
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GUIDETASKUPDATE, new ClientEventMgr.ClientEventFunc(OnGuideTaskUpdate));
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_INSTANCESTART, new ClientEventMgr.ClientEventFunc(OnInstanceStart));
            DBActor.OnPlayerInfoCallback -= new DBActor.deleOnPlayerInfo(OnPlayerInfoUpdate);
            DBActor.GetInstance().OnLevelUpCallback -= new DBActor.deleOnPlayerInfoModify(OnPlayerLevelup);
        }

        /// <summary>
        /// OnClickUIHint stops and clears this when a hint is clicked.
        /// </summary>
        public static veltalix.ui.CustomGuideBase SCustomGuide = null;

        /// <summary>
        /// 当前引导进度,从1开始,取值范围: 新手引导当前引导阶段代码 200
        /// </summary>
        public byte GuideProcess { get { return mGuideProcess; } }

        /// <summary>
        /// 当前引导ID 从201到209 对应就是局部进度值82到90
        /// </summary>
        public uint GuideCurID
        {
            get { return mGuideCurID; }
            set
            {
                // Only a changed ID is saved. The setting keeps the last two decimal digits, so
                // 205 stores 5, which matches how OnPlayerInfoUpdate rebuilds the ID as
                // process*100 + step.
                if (mGuideCurID != value)
                {
                    mGuideCurID = value;

                    // 记忆本阶段的进度完成进度
                    // 先拿出来
                    PlayerSettingInSeverCfg mPlayerSettingInSeverCfg = PlayerSettingInSeverCfg.GetInstance();
                    // 修改
                    mPlayerSettingInSeverCfg.SetPlayerSetting(PlayerSettingInSeverCfg.PlayerSetting.PS_NewGuide_Step, (byte)(mGuideCurID % 100));
                    // 然后保存
                    mPlayerSettingInSeverCfg.Save();
                }
            }
        }

        /// <summary>
        /// 每帧更新
        /// </summary>
        public void Update()
        {
            // Only the first key the enumeration yields is considered each frame. Other queued
            // guides wait until that one is removed.
            if (mGuideDict.Count > 0)
            {
                uint FirstID = 0;
                foreach (uint id in mGuideDict.Keys)
                {
                    FirstID = id;
                    break;
                }

                // mCurGuide is cleared here so it stays null unless one of the window checks below
                // accepts this guide.
                mCurGuide = null;
                DBGuide.Guide firstGuide = mGuideDict[FirstID];

                veltalix.ui.UIBaseWindow window = (veltalix.ui.UIManager.GetInstance().GetWindow(firstGuide.window_name));
                if (window != null && window.IsShow)
                {
                    // 每个指引需要判断是否需要第二个条件
                    if (firstGuide.window_name == "UINpcTaskWindow" && (firstGuide.triger_type == (byte)GuideType.TYPE_TASKCANACCEPT || firstGuide.triger_type == (byte)GuideType.TYPE_TASKFINISH))
                    {
                        // 依赖NPC头顶上是否冒泡
                        List<TaskInfo> taskList = ((veltalix.ui.UINpcTaskWindow)window).NpcTaskList;
                        if (taskList.Count > 0 && taskList[0].type_idx == firstGuide.triger_param)
                        {
                            mCurGuide = firstGuide;
                        }
                    }
                    else
                    {
                        // 目前判断下比较特殊的界面
                        if ((firstGuide.window_name == "UIMainmapWindow" || firstGuide.window_name == "UIInstanceWindow"))
                        {
                            GameObject go = window.FindChild(firstGuide.widget_name);
                            if (go != null && go.activeInHierarchy)
                            {
                                mCurGuide = firstGuide;
                            }
                        }
                        else if (firstGuide.window_name == "UIInstRewardWindow" && firstGuide.widget_name == "ExitInstBtn")
                        {
                            GameObject go = window.FindChild(firstGuide.widget_name);
                            if (go != null && go.activeInHierarchy)
                            {
                                mCurGuide = firstGuide;
                            }
                        }
                        else if (firstGuide.window_name == "UIInstDescWindow" && firstGuide.widget_name == "Item0")
                        {
                            GameObject go = window.FindChild(firstGuide.widget_name);
                            if (go != null && go.activeInHierarchy)
                            {
                                mCurGuide = firstGuide;
                            }
                        }
                        else
                        {
                            mCurGuide = firstGuide;
                        }
                    }
                }

                if (mCurGuide != null)
                {
                    // 显示界面
                    if (mHintWindow == null || mHintWindow.UIObject == null)
                    {
                        mHintWindow = veltalix.ui.UIManager.GetInstance().CreateWindow("UIHintWindow") as veltalix.ui.UIHintWindow;
                    }

                    // Keeping the previous guide lets the block below run once when the main map
                    // guide changes, instead of every frame.
                    DBGuide.Guide oldGuide = mHintWindow.GetGuide();
                    mHintWindow.SetGuide(mCurGuide);
                    mHintWindow.Show();

                    // 主界面水滴触摸框，需要看是否被引导指向的水滴穿透了
                    if (oldGuide != mCurGuide && mCurGuide.window_name == "UIMainmapWindow")
                    {
                        // 显示镂空之前先停止寻路
                        Actor player = veltalix.Game.GetInstance().GetLocalPlayer();
                        if (player != null)
                        {
                            player.MoveCtrl.TryWalkAlongStop();
                        }

                        // 只要是在主界面，引导就隐藏当前打开的窗口
                        window = (veltalix.ui.UIManager.GetInstance().GetWindow(mCurGuide.window_name));
                        if (window != null)
                        {
                            // mCurGuide can only be firstGuide at this point, so firstGuide's
                            // widget name is the guided widget.
                            GameObject widget = window.FindChild(firstGuide.widget_name);
                            if (widget != null)
                            {
                                // Only a guided widget that carries UIMainMenuOrder closes the
                                // main map's open child window.
                                UIMainMenuOrder mainMenu = widget.GetComponent<UIMainMenuOrder>();
                                if (mainMenu != null)
                                {
                                    (window as veltalix.ui.UIMainmapWindow).HideCurChildWnd();
                                }
                            }
                        }
                    }

                    // 如果是主界面弹出目录的按钮，把整个目录弹出来
                    if (mCurGuide.window_name == "UIMainmapWindow")
                    {
                        window = (veltalix.ui.UIManager.GetInstance().GetWindow(mCurGuide.window_name));
                        if (window != null)
                        {
                            GameObject widget = window.FindChild(firstGuide.widget_name);
                            // Only a widget whose direct parent is named MenuBkH triggers
                            // ShowMainMenu(true).
                            if (widget != null && widget.transform.parent.name == "MenuBkH")
                            {
                                (window as veltalix.ui.UIMainmapWindow).ShowMainMenu(true);
                            }
                        }
                    }
                    // 副本控制引导，如果在控制区域点击，则进度向前继续
                    else if (mCurGuide.window_name == "UIInstanceWindow" && mCurGuide.widget_name == "ControlGuideBtn")
                    {
                        veltalix.ui.UIJoystick joystick = Game.GetInstance().MainInterface.GetJoyStick();
                        // A finger down on the joystick counts as clicking the hint.
                        // controlGuidePass stops this from firing again on later frames until
                        // Reset clears it.
                        if (joystick != null && joystick.IsFingerDown() && !controlGuidePass)
                        {
                            this.OnClickUIHint(null);
                            controlGuidePass = true;
                        }
                    }

                    // A guide being shown cancels any pending delayed hide.
                    hideNextFrame = false;
                    nextFrame = -1;
                }
                else
                {
                    // When a queued guide fails its checks, the hint is hidden in this same frame,
                    // because a nextFrame of -1 has already been reached.
                    hideNextFrame = true;
                    nextFrame = -1;
                }
            }
            else if (hideNextFrame == false)
            {
                hideNextFrame = true;
                nextFrame = Time.frameCount + 15;
            }
            // 延时隐藏
            if (hideNextFrame && Time.frameCount >= nextFrame)
            {
                this.HideHintWindow();
                mCurGuide = null;
                hideNextFrame = false;
                nextFrame = -1;
            }
        }

        /// <summary>
        /// 外部接口，指引去到guide表中指定的id编号项
        /// </summary>
        public void SetToGuide(uint uiID)
        {
            // Reset drops every queued guide before the chosen row is queued, so that row becomes
            // the only pending guide.
            this.Reset();

            DBGuide dbGuide = DBManager.GetInstance().GetDB<DBGuide>();
            DBGuide.Guide dbGuideItem = dbGuide.GetGuideByID(uiID);

            AddHintGuide(dbGuideItem);
        }

        public void Reset()
        {
            // Clearing mProcessInited makes the next player-info callback reload progress from the
            // saved settings.
            mProcessInited = false;
            mGuideProcess = 0xff;
            // The hint window reference is dropped rather than hidden, so Update calls
            // CreateWindow again when the next guide applies.
            mHintWindow = null;
            mCurGuide = null;
            controlGuidePass = false;
            mGuideDict.Clear();

            DBGuide dbGuide = DBManager.GetInstance().GetDB<DBGuide>();
            dbGuide.ResetGuideStatus();
        }

        public void AddHintGuide(DBGuide.Guide guide)
        {
            // 先删一次，指引顶掉会隐藏
            List<uint> removeList = new List<uint>();
            // Every queued guide with can_skip set is removed first, so a new guide displaces
            // skippable ones while others stay queued. Keys are collected before removal because a
            // Dictionary cannot be changed while it is being enumerated.
            foreach (uint id in mGuideDict.Keys)
            {
                DBGuide.Guide removeGuide = mGuideDict[id];
                if (removeGuide.can_skip)
                {
                    removeList.Add(id);
                }
            }

            foreach (uint id in removeList)
            {
                mGuideDict.Remove(id);
            }

            // The indexer replaces an entry with the same id instead of throwing on a duplicate
            // key, and CE_GUIDEBEG fires in either case.
            mGuideDict[guide.id] = guide;
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GUIDEBEG, new CEventBaseArgs(guide.id));
        }

        public void HideHintWindow()
        {
            if (mHintWindow != null && mHintWindow.IsShow)
            {
                mHintWindow.Hide();
            }
        }

        /// <summary>
        /// 除了角色创建的新手引导，其他活动引导是否做完
        /// </summary>
        public bool ActivityGuideFinished()
        {
            // Returns true only when progress is known (not 0xff) and past NEW_GUIDE.NG_ROLE_END.
            // For example, right after Reset the value is 0xff, so the result is false.
            if (mGuideProcess != 0xff && mGuideProcess > (byte)NEW_GUIDE.NG_ROLE_END)
            {
                return true;
            }
            return false;
        }

        #region 根据服务器下发数据包制作客户端数据 类型：arraybyte
        /// <summary>
        /// 处理服务器下发数据包
        /// </summary>
        void HandleServerData(ushort protocol, byte[] data)
        {
            ByteArray byteArray = new ByteArray(data);

            switch (protocol)
            {
                default:
                    break;
            }
        }
        #endregion
        private void OnClickUIHint(CEventBaseArgs data)
        {
            // Clicks are ignored when there is no current guide, including clicks that arrive
            // after Update has cleared mCurGuide.
            if (mCurGuide == null) return;

            if (SCustomGuide != null)
            {
                SCustomGuide.StopGuide();
                SCustomGuide = null;
            }

            mHintWindow.SetGuide(null);

            // 取消主界面镂空
            veltalix.ui.UIMainmapWindow mainmapUI = veltalix.ui.UIManager.GetInstance().GetWindow<veltalix.ui.UIMainmapWindow>();
            if (mainmapUI != null && mainmapUI.IsShow)
            {
                mainmapUI.UpdateTouchColliderEnable();
            }

            // 关闭小手
            if (mHintWindow != null) mHintWindow.HidePoint();

            // 第一次点击才算
            if (!mCurGuide.finished)
            {
                mCurGuide.finished = true;

                // Guide IDs encode group*100 + step, and only the first step of a group advances
                // progress. For example, id 301 gives group 3, and mGuideProcess becomes 3 unless
                // it is already higher; 0xff counts as unset and is always overwritten.
                if (mCurGuide.id % 100 == 1)
                {
                    byte thisGuideGroup = (byte)(mCurGuide.id / 100);
                    if (mGuideProcess == 0xff || mGuideProcess < thisGuideGroup)
                    {
                        mGuideProcess = (byte)thisGuideGroup;
                    }

                    // 进度更新
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GUIDEPROCESSUPDATE, new CEventBaseArgs(mGuideProcess));

                    // 记忆
                    // 先拿出来
                    PlayerSettingInSeverCfg mPlayerSettingInSeverCfg = PlayerSettingInSeverCfg.GetInstance();
                    // 修改
                    mPlayerSettingInSeverCfg.SetPlayerSetting(PlayerSettingInSeverCfg.PlayerSetting.PS_NewGuide, mGuideProcess);
                    // 然后保存
                    mPlayerSettingInSeverCfg.Save();
                }
            }

            // 然后删除
            if (mGuideDict.ContainsKey(mCurGuide.id))
            {
                mGuideDict.Remove(mCurGuide.id);
            }

            // 一段新手引导结束了
            if (mCurGuide.next_step_id == 0)
            {
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GUIDEEND, new CEventBaseArgs(mCurGuide));
            }
            else
            {
                // 添加下一步
                DBGuide guidDB = DBManager.GetInstance().GetDB<DBGuide>();
                DBGuide.Guide nextGuide = guidDB.GetGuideByID(mCurGuide.next_step_id);
                if (nextGuide != null)
                {
                    // A next step triggered by task completion is queued here only if that task's
                    // status is already TASK_COMPELETE. Otherwise this click does not queue it.
                    if (nextGuide.triger_type == (byte)GuideType.TYPE_TASKFINISH)
                    {
                        TaskInfo task = TaskManager.GetInstance().GetTask((ushort)nextGuide.triger_param);
                        if (task != null && task.status == (byte)TaskInfo.TaskStatus.TASK_COMPELETE)
                        {
                            AddHintGuide(nextGuide);
                        }
                    }
                    else
                    {
                        AddHintGuide(nextGuide);
                    }
                }
            }
        }

        private void OnGuideTaskUpdate(CEventBaseArgs data)
        {
            // The event argument is cast directly to TaskInfo. Each of the three statuses maps to
            // one trigger type, and any other status queues nothing.
            TaskInfo info = (TaskInfo)data.arg;
            if (info != null)
            {
                DBGuide dbGuide = DBManager.GetInstance().GetDB<DBGuide>();
                DBGuide.Guide guide = null;
                // 可接取
                if (info.status == (byte)TaskInfo.TaskStatus.TASK_UNACCEPT)
                {
                    guide = dbGuide.GetGuideByTriger((byte)GuideType.TYPE_TASKCANACCEPT, info.type_idx);
                }
                else if (info.status == (byte)TaskInfo.TaskStatus.TASK_ACCEPTED)
                {
                    guide = dbGuide.GetGuideByTriger((byte)GuideType.TYPE_TASKACCEPTED, info.type_idx);
                }
                else if(info.status == (byte)TaskInfo.TaskStatus.TASK_COMPELETE)
                {
                    guide = dbGuide.GetGuideByTriger((byte)GuideType.TYPE_TASKFINISH, info.type_idx);
                }
                // Rows already marked finished are not queued again.
                if (guide != null && guide.finished == false)
                {
                    AddHintGuide(guide);
                }
            }
        }

        // 进度的刷新都通过玩家进度
        private void OnPlayerInfoUpdate()
        {
            // Only the first player-info callback after construction or Reset loads progress.
            // Later callbacks change nothing.
            if (!mProcessInited)
            {
                mProcessInited = true;

                byte serverSavedGuideProcess = PlayerSettingInSeverCfg.GetInstance().GetPlayerSetting(PlayerSettingInSeverCfg.PlayerSetting.PS_NewGuide);
                byte localStep = PlayerSettingInSeverCfg.GetInstance().GetPlayerSetting(PlayerSettingInSeverCfg.PlayerSetting.PS_NewGuide_Step);

                mGuideProcess = serverSavedGuideProcess;
                // Rebuilds the step ID from the two saved values, so process 2 and step 5 give
                // 205. It writes the field directly instead of using the GuideCurID setter, so
                // nothing is saved back.
                mGuideCurID = serverSavedGuideProcess * 100u + localStep;

                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GUIDEPROCESSUPDATE, new CEventBaseArgs(mGuideProcess));

                DBGuide dbGuide = DBManager.GetInstance().GetDB<DBGuide>();
                // DBGuide receives the loaded progress as well.
                dbGuide.SetGuideProcess(mGuideProcess);
            }
        }

        private void OnPlayerLevelup()
        {
            DBGuide dbGuide = DBManager.GetInstance().GetDB<DBGuide>();
            // A level-up guide is queued whenever one matches the new level, without the finished
            // check that the task and instance handlers apply.
            DBGuide.Guide guide = dbGuide.GetGuideByTriger((byte)GuideType.TYPE_LEVELUP, DBActor.LocalActorInfo.level);
            if (guide != null)
            {
                AddHintGuide(guide);
            }
        }

        private void OnInstanceStart(CEventBaseArgs data)
        {
            // The event argument must be a boxed uint; any other boxed type makes the unboxing
            // cast throw.
            uint instanceID = (uint)data.arg;
            DBGuide dbGuide = DBManager.GetInstance().GetDB<DBGuide>();
            DBGuide.Guide guide = dbGuide.GetGuideByTriger((byte)GuideType.TYPE_INSTANCESTART, instanceID);
            if (guide != null && guide.finished == false)
            {
                AddHintGuide(guide);
            }
        }

        /// <summary>
        /// Pending guides keyed by guide id. Update reads only the first entry, AddHintGuide adds
        /// entries, and OnClickUIHint and AddHintGuide remove them.
        /// </summary>
        private Dictionary<uint, DBGuide.Guide> mGuideDict;             // 所有引导中
        private veltalix.ui.UIHintWindow mHintWindow;
        private DBGuide.Guide mCurGuide;

        private uint mGuideCurID;                                       // 指引步骤代码 博产指引一般为2位
        private byte mGuideProcess;										// 公共引导代码
        private bool mProcessInited; // 是否初始化过进度
        //--------------------------------------------------------------------------
        private bool hideNextFrame, controlGuidePass;
        private int nextFrame = -1;
    }
}
