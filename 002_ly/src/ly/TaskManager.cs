/*
 * Keeps the client's view of quests and instance progress in step with server notifications, and
 * turns a chosen quest into an action for the player. The constructor registers HandleServerData
 * for ten protocol ids. Each decoded packet updates one of the keyed quest maps (active,
 * can-accept, schedule) or the instance progress and times records, then fires CE_TASKSUPDATE so
 * listeners can refresh. AcceptTask and CommitTask only send requests; the maps change later, when
 * the server's update notify comes back. Sorting helpers rank tasks through static (type, status)
 * order tables, and TaskAction routes the player to an NPC, a portal or a UI window.
 */
namespace ly
{
    using System;
    using System.Collections.Generic;
    using zenvodor.app;
    using zenvodor.app.unit;
    using zenvodor.protocol;
    using static zenvodor.protocol.c2ss;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    /// <summary>
    /// Meant to be reached through GetInstance, so every handler and UI caller reads and writes the
    /// same maps and instance records.
    /// </summary>
    public class TaskManager
    {
        /// <summary>
        /// Created lazily by GetInstance; nothing in this class ever sets it back to null.
        /// </summary>
        public static TaskManager mInstance = null;
        /// <summary>
        /// Static quest table; handlers look up incoming quest ids here and skip any id the table
        /// does not know.
        /// </summary>
        private DBQuest mTaskTable = null;
        /// <summary>
        /// Tasks whose quest_type is not 3 and that the server reported as active or moved to
        /// status 1 or 2; keyed by quest id.
        /// </summary>
        private Dictionary<ushort, TaskInfo> mActiveTasks;
        /// <summary>
        /// Tasks whose quest_type is not 3 that can be accepted, plus the next-level main task when
        /// both this map and the active map are empty.
        /// </summary>
        private Dictionary<ushort, TaskInfo> mCanAcceptTasks;
        /// <summary>
        /// Every task with quest_type 3, whatever its status; such tasks never enter the active or
        /// can-accept maps.
        /// </summary>
        private Dictionary<ushort, TaskInfo> mScheduleTasks;
        /// <summary>
        /// Only ever cleared in this class; no handler adds to it.
        /// </summary>
        private Dictionary<ushort, TaskInfo> mFinishedTasks;
        private TaskInfo mSingleInstTask;
        private TaskInfo mNextLevelTask;
        /// <summary>
        /// Plain value slot for other code, zeroed on enter-game and Reset.
        /// </summary>
        private uint mNeedInstId;
        /// <summary>
        /// Highest quest id of quest_type 1 seen in a finish list or a removal; it is the input for
        /// finding the next-level task.
        /// </summary>
        private ushort mMaxMainTaskId;
        /// <summary>
        /// Whole per-map instance progress from notify 0x4a7f, then patched in place by 0x4a80 and
        /// 0x4a81.
        /// </summary>
        private zenvodor.app.unit.CharacterInstanceCompleted mInstanceCompleted;
        /// <summary>
        /// Per-index play counts from notify 0x4a7f, patched by 0x4a82.
        /// </summary>
        private zenvodor.app.unit.CharacterInstanceTimes mInstanceTimes;
        /// <summary>
        /// Time.time of the last accept or commit request; Reset sets it to 0.
        /// </summary>
        public float mSelectTaskTime;
        /// <summary>
        /// Rank of each (type, status) pair for NPC task lists in CompareFunc; lower sorts first.
        /// </summary>
        private static Dictionary<ComStatus, uint> mTaskOrder = new Dictionary<ComStatus, uint>();
        /// <summary>
        /// Same pairs ranked for choosing the chase task in CompareFunc2; the last four ranks are
        /// ordered differently from mTaskOrder.
        /// </summary>
        private static Dictionary<ComStatus, uint> mTaskChaseOrder = new Dictionary<ComStatus, uint>();
        /// <summary>
        /// Remaining cooldown in seconds-style units as returned by the CD controller, with
        /// uint.MaxValue stored as 0.
        /// </summary>
        private uint mCurRefreshTime = 0;

        /// <summary>
        /// Sends the accept request and fires CE_ACCEPTMISSION at once, without waiting for the
        /// reply; the quest only moves between maps when a 0x4b86 update arrives.
        /// </summary>
        public void AcceptTask(ushort type_idx)
        {
            ReqQuestAccept accept = new ReqQuestAccept();
            accept.quest_idx = type_idx;
            Net.NetClient.GetInstance().SendData(accept.ToBin());
            this.mSelectTaskTime = Time.time;
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ACCEPTMISSION, new CEventBaseArgs(type_idx));
        }

        /// <summary>
        /// Mirrors AcceptTask for committing; GetInstance() here is the same object as this while
        /// the singleton is in use.
        /// </summary>
        public void CommitTask(ushort type_idx)
        {
            ReqQuestCommit commit = new ReqQuestCommit();
            commit.quest_idx = type_idx;
            Net.NetClient.GetInstance().SendData(commit.ToBin());
            GetInstance().mSelectTaskTime = Time.time;
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_COMMITMISSION, new CEventBaseArgs(type_idx));
        }

        public static TaskManager GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new TaskManager();
            }
            return mInstance;
        }

        /// <summary>
        /// Returns the task only while its status is 1, and forgets it the first time a read sees
        /// any other status.
        /// </summary>
        public TaskInfo SingleInstTask
        {
            get
            {
                if (this.mSingleInstTask != null)
                {
                    // The stored TaskInfo can change status after being set, so the check is
                    // repeated on every read.
                    if (this.mSingleInstTask.status != 1)
                    {
                        this.mSingleInstTask = null;
                    }
                    return this.mSingleInstTask;
                }
                return null;
            }
            // Keeps the given object only if the active map holds an entry with the same type_idx
            // whose status is 1; otherwise clears the slot. It stores the passed object, not the
            // map's entry.
            set
            {
                if (value == null)
                {
                    this.mSingleInstTask = null;
                }
                else
                {
                    TaskInfo info = value;
                    TaskInfo activeInfo;
                    if (this.mActiveTasks.TryGetValue(info.type_idx, out activeInfo))
                    {
                        if (activeInfo.status == 1)
                        {
                            this.mSingleInstTask = info;
                        }
                        else
                        {
                            this.mSingleInstTask = null;
                        }
                    }
                    else
                    {
                        this.mSingleInstTask = null;
                    }
                }
            }
        }

        public uint NeedInstId
        {
            get
            {
                return this.mNeedInstId;
            }
            set
            {
                this.mNeedInstId = value;
            }
        }

        /// <summary>
        /// Must run once per process: the order tables are static and filled with Add, which throws
        /// on a key already present, so a second construction would fail.
        /// </summary>
        public TaskManager()
        {
            this.mActiveTasks = new Dictionary<ushort, TaskInfo>();
            this.mCanAcceptTasks = new Dictionary<ushort, TaskInfo>();
            this.mFinishedTasks = new Dictionary<ushort, TaskInfo>();
            this.mScheduleTasks = new Dictionary<ushort, TaskInfo>();
            this.mNextLevelTask = null;
            this.mTaskTable = DBManager.GetInstance().GetDB<DBQuest>();
            this.mNeedInstId = 0;
            this.mMaxMainTaskId = 0;
            // ComStatus(type, status) keys; for example, a type 1 task with status 2 gets rank 0
            // in both tables, and a type 2 task with status 1 gets rank 5 here and 4 in the chase
            // table.
            ComStatus key = new ComStatus(1, 2);
            mTaskOrder.Add(key, 0);
            key = new ComStatus(2, 2);
            mTaskOrder.Add(key, 1);
            key = new ComStatus(1, 0);
            mTaskOrder.Add(key, 2);
            key = new ComStatus(2, 0);
            mTaskOrder.Add(key, 3);
            key = new ComStatus(1, 1);
            mTaskOrder.Add(key, 4);
            key = new ComStatus(2, 1);
            mTaskOrder.Add(key, 5);
            key = new ComStatus(1, 2);
            mTaskChaseOrder.Add(key, 0);
            key = new ComStatus(2, 2);
            mTaskChaseOrder.Add(key, 1);
            key = new ComStatus(1, 1);
            mTaskChaseOrder.Add(key, 2);
            key = new ComStatus(1, 0);
            mTaskChaseOrder.Add(key, 3);
            key = new ComStatus(2, 1);
            mTaskChaseOrder.Add(key, 4);
            key = new ComStatus(2, 0);
            mTaskChaseOrder.Add(key, 5);
            Game.GetInstance().SubscribeNetNotify(0x4b83, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4b84, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4b85, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4b86, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4b88, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4b89, new Game.DataReplyDelegate(this.HandleServerData));
            // Clears the quest maps when the game is entered, so lists sent for the new session do
            // not merge with stale entries.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ENTER_GAME, new ClientEventMgr.ClientEventFunc(this.OnTaskEnterGame));
            Game.GetInstance().SubscribeNetNotify(0x4a7f, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4a80, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4a81, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4a82, new Game.DataReplyDelegate(this.HandleServerData));
        }

        /// <summary>
        /// Unsubscribes with new delegate objects; delegates compare equal by target and method, so
        /// each one matches the registration made in the constructor.
        /// </summary>
        ~TaskManager()
        {
            Game.GetInstance().UnsubscribeNetNotify(0x4b83, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4b84, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4b85, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4b86, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4b88, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4b89, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a7f, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a80, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a81, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a82, new Game.DataReplyDelegate(this.HandleServerData));
            this.mActiveTasks = null;
            this.mCanAcceptTasks = null;
            this.mFinishedTasks = null;
            this.mScheduleTasks = null;
            this.mNextLevelTask = null;
            this.mTaskTable = null;
        }

        /// <summary>
        /// Clears the quest maps and main-task tracking but keeps the instance progress and times
        /// records, unlike Reset.
        /// </summary>
        private void OnTaskEnterGame(CEventBaseArgs kArgs)
        {
            this.mMaxMainTaskId = 0;
            this.mNeedInstId = 0;
            this.mNextLevelTask = null;
            this.mActiveTasks.Clear();
            this.mCanAcceptTasks.Clear();
            this.mFinishedTasks.Clear();
            this.mScheduleTasks.Clear();
        }

        /// <summary>
        /// Single entry point for every subscribed notify; the protocol id selects which packet
        /// type to decode from the byte array.
        /// </summary>
        private void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray packet = new Net.ByteArray(data);
            switch (protocol)
            {
                case 0x4b83:
                {
                    // Full active list. Entries are written into the maps without clearing them
                    // first, so ids sent earlier and not repeated stay in place.
                    NotifyActiveQuestList activeList = new NotifyActiveQuestList();
                    activeList.FromBin(packet);
                    for (int j = 0; j < activeList.listCount; j++)
                    {
                        NotifyActiveQuestListElem elem = activeList.elements[j];
                        ushort quest_idx = elem.quest_idx;
                        TaskInfo taskInfo = this.mTaskTable.GetTaskInfo(quest_idx);
                        if (taskInfo != null)
                        {
                            // Status and progress are written onto the TaskInfo returned by the
                            // table lookup before it is stored.
                            taskInfo.status = elem.quest_status;
                            taskInfo.complete_value = elem.complete_value;
                            // Type 3 goes to the schedule map; all other types go to the active
                            // map, whatever status the server sent.
                            if (taskInfo.quest_type == 3)
                            {
                                this.mScheduleTasks[quest_idx] = taskInfo;
                            }
                            else
                            {
                                this.mActiveTasks[quest_idx] = taskInfo;
                            }
                        }
                    }
                    // Argument 0 is used here for a general refresh; the per-type updates
                    // elsewhere use 1, 2 or 3.
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(0));
                    break;
                }
                case 0x4b84:
                {
                    NotifyCanAcceptQuestList list = new NotifyCanAcceptQuestList();
                    list.FromBin(packet);
                    // When the flag is 1, schedule entries with status 1 or 2 are kept and all
                    // others dropped before the new can-accept ids are merged in.
                    if (list.is_clean_tach_quest == 1)
                    {
                        // Built as a new dictionary instead of removing inside the foreach,
                        // because changing a Dictionary while enumerating it throws.
                        Dictionary<ushort, TaskInfo> dictionary = new Dictionary<ushort, TaskInfo>();
                        foreach (ushort scheduleId in this.mScheduleTasks.Keys)
                        {
                            TaskInfo scheduleInfo = this.mScheduleTasks[scheduleId];
                            if ((scheduleInfo.status == 2) || (scheduleInfo.status == 1))
                            {
                                dictionary[scheduleId] = scheduleInfo;
                            }
                        }
                        this.mScheduleTasks = dictionary;
                    }
                    // Adds can-accept ids without clearing mCanAcceptTasks first; ids missing from
                    // the quest table are skipped.
                    for (int k = 0; k < list.count; k++)
                    {
                        ushort key = list.quest_list[k];
                        TaskInfo acceptInfo = this.mTaskTable.GetTaskInfo(key);
                        if (acceptInfo != null)
                        {
                            if (acceptInfo.quest_type == 3)
                            {
                                this.mScheduleTasks[key] = acceptInfo;
                            }
                            else
                            {
                                this.mCanAcceptTasks[key] = acceptInfo;
                            }
                        }
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(0));
                    break;
                }
                case 0x4b85:
                    this.OnFinishQuestList(packet);
                    break;

                // Status change for one quest. Only tasks already in the active, can-accept or
                // schedule map are found; unknown ids are ignored.
                case 0x4b86:
                {
                    NotifyQuestUpdated updated = new NotifyQuestUpdated();
                    updated.FromBin(packet);
                    TaskInfo task = GetInstance().GetTask(updated.quest_idx);
                    if (task != null)
                    {
                        task.status = updated.quest_status;
                        task.complete_value = updated.complete_value;
                        // Status 0 moves a non-schedule task from active to can-accept; status 1
                        // or 2 moves it the other way; status 3 removes it. Type 3 tasks stay in
                        // or leave the schedule map. Other status values only update the fields.
                        if (updated.quest_status == 0)
                        {
                            if (task.quest_type == 3)
                            {
                                GetInstance().UpdateScheduleTask(updated.quest_idx, task);
                            }
                            else
                            {
                                GetInstance().UpdateCanAcceptTask(updated.quest_idx, task);
                                GetInstance().RemoveActiveTask(updated.quest_idx);
                            }
                        }
                        else if ((updated.quest_status == 1) || (updated.quest_status == 2))
                        {
                            if (task.quest_type == 3)
                            {
                                GetInstance().UpdateScheduleTask(updated.quest_idx, task);
                            }
                            else
                            {
                                // UpdateActiveTask also fires CE_GUIDETASKUPDATE, so entering
                                // status 1 or 2 raises that event before the CE_TASKSUPDATE below.
                                GetInstance().UpdateActiveTask(updated.quest_idx, task);
                                GetInstance().RemoveCanAcceptTask(updated.quest_idx);
                            }
                        }
                        else if (updated.quest_status == 3)
                        {
                            if (task.quest_type == 3)
                            {
                                GetInstance().RemoveScheduleTask(updated.quest_idx);
                            }
                            else
                            {
                                GetInstance().RemoveActiveTask(updated.quest_idx);
                            }
                        }
                        if (task.quest_type == 3)
                        {
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(3));
                        }
                        else
                        {
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(0));
                        }
                    }
                    break;
                }
                case 0x4b88:
                {
                    NotifyQuestRemove remove = new NotifyQuestRemove();
                    remove.FromBin(packet);
                    TaskInfo info = GetInstance().GetTask(remove.quest_idx);
                    // The type is captured before RemoveTask so the main-task tracking further
                    // down still has it after the entry is gone.
                    uint type = (info != null) ? info.quest_type : 0;
                    if (info != null)
                    {
                        // Reward messages are shown only when remove_reason is 0; any other reason
                        // removes the task silently.
                        if (remove.remove_reason == 0)
                        {
                            List<int> rewardItemIds;
                            List<string> rewardDescs;
                            // Fills two lists: text descriptions shown as-is, and item ids
                            // resolved through the item table to names.
                            info.GetRewardDesc(out rewardItemIds, out rewardDescs);
                            foreach (string str in rewardDescs)
                            {
                                ui.UINotifyMessageManager.GetInstance().ShowMessage(str);
                            }
                            DBItem itemTable = DBManager.GetInstance().GetDB<DBItem>();
                            zenvodor.app.item.ItemTypeInfo iteminfo = null;
                            foreach (int itemId in rewardItemIds)
                            {
                                iteminfo = itemTable.GetItemInfoByID((uint) itemId);
                                // Builds the notification from a fixed prefix string and the
                                // item's name.
                                ui.UINotifyMessageManager.GetInstance().ShowMessage("获得[c8c800]" + iteminfo.name);
                            }
                        }
                        GetInstance().RemoveTask(remove.quest_idx);
                        // Fires the refresh for the removed task's own type; the three refreshes
                        // after the block fire again for all types.
                        if (info.quest_type == 3)
                        {
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(3));
                        }
                        else if (info.quest_type == 1)
                        {
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(1));
                        }
                        else if (info.quest_type == 2)
                        {
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(2));
                        }
                    }
                    // Only quest_type 1 removals raise the highest main-task id, and only upward.
                    // For example, with mMaxMainTaskId 12, removing type 1 quest 15 sets it to 15,
                    // while removing quest 9 leaves it at 12.
                    if ((remove.quest_idx > this.mMaxMainTaskId) && (type == 1))
                    {
                        this.mMaxMainTaskId = remove.quest_idx;
                    }
                    // When nothing is active or acceptable, the quest after the highest main task
                    // is offered as acceptable, so the player always has a next main quest if the
                    // table has one.
                    if ((this.mCanAcceptTasks.Count <= 0) && (this.mActiveTasks.Count <= 0))
                    {
                        ushort nextLevelTaskID = this.GetNextLevelTaskID(this.mMaxMainTaskId);
                        // 1 is GetNextLevelTaskID's value for no match, so it is never offered
                        // here.
                        if (nextLevelTaskID != 1)
                        {
                            this.mNextLevelTask = this.mTaskTable.GetTaskInfo(nextLevelTaskID);
                            if (this.mNextLevelTask != null)
                            {
                                this.mCanAcceptTasks[nextLevelTaskID] = this.mNextLevelTask;
                            }
                        }
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(1));
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(2));
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(3));
                    break;
                }
                case 0x4a7f:
                {
                    // Replaces both instance records wholesale; the later update notifies patch
                    // these objects and depend on this one having arrived first.
                    zenvodor.protocol.ss2c.RepInstanceInfosNotify notify = new zenvodor.protocol.ss2c.RepInstanceInfosNotify();
                    notify.FromBin(packet);
                    this.mInstanceCompleted = notify.bin_instance_completed;
                    this.mInstanceTimes = notify.bin_instance_times;
                    break;
                }
                case 0x4a80:
                {
                    zenvodor.protocol.ss2c.RepInstanceCompletedUpdate update = new zenvodor.protocol.ss2c.RepInstanceCompletedUpdate();
                    update.FromBin(packet);
                    uint map_id = update.map_id;
                    // A map id past the array ends the handler with no change instead of indexing
                    // out of range.
                    if (map_id >= this.mInstanceCompleted.map_instance_progress.GetLength(0))
                    {
                        return;
                    }
                    MapInstanceProgress progress = this.mInstanceCompleted.map_instance_progress[map_id];
                    // The instance index is range-checked as well; an out-of-range index leaves
                    // the progress untouched.
                    if (update.map_instance_id < progress.progress.GetLength(0))
                    {
                        progress.progress[update.map_instance_id].finish_flag = update.finish_flag;
                    }
                    break;
                }
                case 0x4a81:
                {
                    zenvodor.protocol.ss2c.RepInstanceStarUpdate starUpdate = new zenvodor.protocol.ss2c.RepInstanceStarUpdate();
                    starUpdate.FromBin(packet);
                    uint starMapId = starUpdate.map_id;
                    if (starMapId >= this.mInstanceCompleted.map_instance_progress.GetLength(0))
                    {
                        return;
                    }
                    MapInstanceProgress starProgress = this.mInstanceCompleted.map_instance_progress[starMapId];
                    // The map-level star total is written even when the instance index is out of
                    // range and the per-instance star is skipped.
                    starProgress.finish_all_star = starUpdate.finish_all_star;
                    if (starUpdate.map_instance_id < starProgress.progress.GetLength(0))
                    {
                        starProgress.progress[starUpdate.map_instance_id].finish_star = starUpdate.finish_star;
                    }
                    break;
                }
                case 0x4a82:
                {
                    zenvodor.protocol.ss2c.RepInstanceTimesUpdate timesUpdate = new zenvodor.protocol.ss2c.RepInstanceTimesUpdate();
                    timesUpdate.FromBin(packet);
                    // The index is checked against hard_times only; the same index is then used
                    // for pay_hard_times.
                    if (timesUpdate.hard_times_index < this.mInstanceTimes.hard_times.GetLength(0))
                    {
                        this.mInstanceTimes.hard_times[timesUpdate.hard_times_index] = timesUpdate.hard_times_value;
                        this.mInstanceTimes.pay_hard_times[timesUpdate.hard_times_index] = timesUpdate.pay_hard_times_value;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Scans the finished ids for the highest one of quest_type 1 above mMaxMainTaskId. For
        /// example, ids {3, 8, 5}, all type 1, with a maximum of 4 leave the maximum at 8. An empty
        /// list changes nothing and fires no events.
        /// </summary>
        private void OnFinishQuestList(Net.ByteArray packet)
        {
            NotifyFinishQuestList list = new NotifyFinishQuestList();
            list.FromBin(packet);
            if (list.count > 0)
            {
                for (int i = 0; i < list.count; i++)
                {
                    TaskInfo taskInfo = this.mTaskTable.GetTaskInfo(list.quest_list[i]);
                    if ((taskInfo != null) && (list.quest_list[i] > this.mMaxMainTaskId))
                    {
                        if (taskInfo.quest_type == 1)
                        {
                            this.mMaxMainTaskId = list.quest_list[i];
                        }
                    }
                }
                // Same fallback as the removal handler: offers the next main quest when both the
                // can-accept and active maps are empty.
                if ((this.mCanAcceptTasks.Count <= 0) && (this.mActiveTasks.Count <= 0))
                {
                    ushort nextLevelTaskID = this.GetNextLevelTaskID(this.mMaxMainTaskId);
                    if (nextLevelTaskID != 1)
                    {
                        this.mNextLevelTask = this.mTaskTable.GetTaskInfo(nextLevelTaskID);
                        if (this.mNextLevelTask != null)
                        {
                            this.mCanAcceptTasks[nextLevelTaskID] = this.mNextLevelTask;
                        }
                    }
                }
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(1));
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(2));
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TASKSUPDATE, new CEventBaseArgs(3));
            }
        }

        /// <summary>
        /// Clears quest maps and instance data but leaves mMaxMainTaskId and mNextLevelTask as they
        /// were.
        /// </summary>
        public void Reset()
        {
            this.mActiveTasks.Clear();
            this.mCanAcceptTasks.Clear();
            this.mScheduleTasks.Clear();
            this.mFinishedTasks.Clear();
            this.mSingleInstTask = null;
            this.mInstanceCompleted = null;
            this.mInstanceTimes = null;
            this.mSelectTaskTime = 0f;
            this.mNeedInstId = 0;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later server updates and any
        /// change a caller makes affects this manager.
        /// </summary>
        public Dictionary<ushort, TaskInfo> ActiveTasks
        {
            get
            {
                return this.mActiveTasks;
            }
        }

        public Dictionary<ushort, TaskInfo> CanAcceptTasks
        {
            get
            {
                return this.mCanAcceptTasks;
            }
        }

        public Dictionary<ushort, TaskInfo> ScheduleTasks
        {
            get
            {
                return this.mScheduleTasks;
            }
        }

        /// <summary>
        /// Inserts or overwrites and always fires CE_GUIDETASKUPDATE with the TaskInfo, even when
        /// the entry was already present.
        /// </summary>
        public void UpdateActiveTask(ushort task_id, TaskInfo info)
        {
            this.mActiveTasks[task_id] = info;
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GUIDETASKUPDATE, new CEventBaseArgs(info));
        }

        /// <summary>
        /// The ContainsKey guard makes removal of an absent id a no-op.
        /// </summary>
        public void RemoveActiveTask(ushort task_id)
        {
            if (this.mActiveTasks.ContainsKey(task_id))
            {
                this.mActiveTasks.Remove(task_id);
            }
        }

        public void UpdateCanAcceptTask(ushort task_id, TaskInfo info)
        {
            this.mCanAcceptTasks[task_id] = info;
        }

        public void RemoveCanAcceptTask(ushort task_id)
        {
            if (this.mCanAcceptTasks.ContainsKey(task_id))
            {
                this.mCanAcceptTasks.Remove(task_id);
            }
        }

        public void UpdateScheduleTask(ushort task_id, TaskInfo info)
        {
            this.mScheduleTasks[task_id] = info;
        }

        public void RemoveScheduleTask(ushort task_id)
        {
            if (this.mScheduleTasks.ContainsKey(task_id))
            {
                this.mScheduleTasks.Remove(task_id);
            }
        }

        /// <summary>
        /// Clears the id from all three quest maps, since a caller may not know which map currently
        /// holds it.
        /// </summary>
        public void RemoveTask(ushort task_id)
        {
            this.RemoveActiveTask(task_id);
            this.RemoveCanAcceptTask(task_id);
            this.RemoveScheduleTask(task_id);
        }

        /// <summary>
        /// Linear scan of the whole quest table for the entry whose type_idx is finishid and whose
        /// quest_type is 1, returning its next_quest_idx. It returns 1 when nothing matches,
        /// including finishid 0 on a fresh session.
        /// </summary>
        public ushort GetNextLevelTaskID(ushort finishid)
        {
            int level = DBActor.LocalActorInfo.level;
            foreach (TaskInfo info in this.mTaskTable.TaskInfoMap.Values)
            {
                if ((finishid == info.type_idx) && (info.quest_type == 1))
                {
                    return info.next_quest_idx;
                }
            }
            return 1;
        }

        /// <summary>
        /// Looks in active, then can-accept, then schedule, returning the first hit; finished tasks
        /// are not consulted.
        /// </summary>
        public TaskInfo GetTask(ushort task_id)
        {
            TaskInfo info = null;
            if (this.mActiveTasks.TryGetValue(task_id, out info))
            {
                return info;
            }
            if (this.mCanAcceptTasks.TryGetValue(task_id, out info))
            {
                return info;
            }
            if (this.mScheduleTasks.TryGetValue(task_id, out info))
            {
                return info;
            }
            return null;
        }

        /// <summary>
        /// Reads the static table directly, so a result is returned even for quests the server
        /// never listed.
        /// </summary>
        public TaskInfo GetTaskTableInfo(ushort task_id)
        {
            return this.mTaskTable.GetTaskInfo(task_id);
        }

        /// <summary>
        /// Collects active tasks with status 2 whose end NPC matches or status 1 whose begin NPC
        /// matches, plus every can-accept task whose begin NPC matches, then sorts them with
        /// CompareFunc. Schedule tasks are not included.
        /// </summary>
        public List<TaskInfo> GetAllTasksFromNpc(uint npc_id)
        {
            List<TaskInfo> list = new List<TaskInfo>();
            foreach (TaskInfo info in this.mActiveTasks.Values)
            {
                if ((info.end_npc_id == npc_id) && (info.status == 2))
                {
                    list.Add(info);
                    // The continue stops a task that matches both NPC tests from being added
                    // twice.
                    continue;
                }
                if ((info.begin_npc_id == npc_id) && (info.status == 1))
                {
                    list.Add(info);
                }
            }
            foreach (TaskInfo acceptInfo in this.mCanAcceptTasks.Values)
            {
                if (acceptInfo.begin_npc_id == npc_id)
                {
                    list.Add(acceptInfo);
                }
            }
            list.Sort(new Comparison<TaskInfo>(TaskManager.CompareFunc));
            return list;
        }

        /// <summary>
        /// Maps the CD controller's uint.MaxValue to 0, so stored values are always real counts.
        /// </summary>
        public uint CurRefreshTime
        {
            set
            {
                if (value != uint.MaxValue)
                {
                    this.mCurRefreshTime = value;
                }
                else
                {
                    this.mCurRefreshTime = 0;
                }
            }
        }

        /// <summary>
        /// Polls the server cooldown each call and applies the same uint.MaxValue-to-0 rule as the
        /// CurRefreshTime setter.
        /// </summary>
        public void Update()
        {
            this.mCurRefreshTime = Game.GetInstance().mServerCDCtrl.GetCDRemainTime(0x67);
            if (this.mCurRefreshTime == uint.MaxValue)
            {
                this.mCurRefreshTime = 0;
            }
        }

        /// <summary>
        /// Orders first by mTaskOrder rank of (quest_type, status). A pair missing from the table
        /// leaves its rank at the TryGetValue default of 0, so it ties with (1, 2). For example, a
        /// (1, 2) task against a (2, 0) task compares 0 with 3 and returns -1.
        /// </summary>
        public static int CompareFunc(TaskInfo a, TaskInfo b)
        {
            ComStatus statusA = new ComStatus {
                type = a.quest_type,
                status = a.status
            };
            ComStatus statusB = new ComStatus {
                type = b.quest_type,
                status = b.status
            };
            uint orderA = 0;
            mTaskOrder.TryGetValue(statusA, out orderA);
            uint orderB = 0;
            mTaskOrder.TryGetValue(statusB, out orderB);
            if (orderA < orderB)
            {
                return -1;
            }
            if (orderA > orderB)
            {
                return 1;
            }
            // Ties between two tasks that both have an instance fall back to the first difficulty
            // entry's id, then the instance id. Any other tie returns 0, and List.Sort does not
            // keep the original order for equal items.
            if ((a.instance_id != 0) && (b.instance_id != 0))
            {
                DBInstance instanceTable = DBManager.GetInstance().GetDB<DBInstance>();
                DBInstance.Instance instanceA = instanceTable.GetInstance(a.instance_id);
                DBInstance.Instance.Hard hardA = instanceA.mHards[0];
                DBInstance.Instance instanceB = instanceTable.GetInstance(b.instance_id);
                DBInstance.Instance.Hard hardB = instanceB.mHards[0];
                if (hardA.mID == hardB.mID)
                {
                    if (a.instance_id < b.instance_id)
                    {
                        return -1;
                    }
                    if (a.instance_id > b.instance_id)
                    {
                        return 1;
                    }
                    return 0;
                }
                if (hardA.mID < hardB.mID)
                {
                    return -1;
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Same comparison as CompareFunc but ranks through mTaskChaseOrder. For example, (1, 1)
        /// ranks 2 and (1, 0) ranks 3, so an in-progress main task wins over an acceptable one
        /// here, while CompareFunc ranks them the other way.
        /// </summary>
        public static int CompareFunc2(TaskInfo a, TaskInfo b)
        {
            ComStatus statusA = new ComStatus {
                type = a.quest_type,
                status = a.status
            };
            ComStatus statusB = new ComStatus {
                type = b.quest_type,
                status = b.status
            };
            uint orderA = 0;
            mTaskChaseOrder.TryGetValue(statusA, out orderA);
            uint orderB = 0;
            mTaskChaseOrder.TryGetValue(statusB, out orderB);
            if (orderA < orderB)
            {
                return -1;
            }
            if (orderA > orderB)
            {
                return 1;
            }
            if ((a.instance_id != 0) && (b.instance_id != 0))
            {
                DBInstance instanceTable = DBManager.GetInstance().GetDB<DBInstance>();
                DBInstance.Instance instanceA = instanceTable.GetInstance(a.instance_id);
                DBInstance.Instance.Hard hardA = instanceA.mHards[0];
                DBInstance.Instance instanceB = instanceTable.GetInstance(b.instance_id);
                DBInstance.Instance.Hard hardB = instanceB.mHards[0];
                if (hardA.mID == hardB.mID)
                {
                    if (a.instance_id < b.instance_id)
                    {
                        return -1;
                    }
                    if (a.instance_id > b.instance_id)
                    {
                        return 1;
                    }
                    return 0;
                }
                if (hardA.mID < hardB.mID)
                {
                    return -1;
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Merges active and can-accept tasks, sorts them by CompareFunc2 and returns the top one,
        /// or null when both maps are empty. Schedule tasks are never chosen.
        /// </summary>
        public TaskInfo GetChaseTaskInfo()
        {
            List<TaskInfo> list = new List<TaskInfo>();
            foreach (TaskInfo info in this.mActiveTasks.Values)
            {
                list.Add(info);
            }
            foreach (TaskInfo acceptInfo in this.mCanAcceptTasks.Values)
            {
                list.Add(acceptInfo);
            }
            list.Sort(new Comparison<TaskInfo>(TaskManager.CompareFunc2));
            if (list.Count > 0)
            {
                return list[0];
            }
            return null;
        }

        /// <summary>
        /// Fires CE_LEADTOMISSION, then acts by status: 0 walks to the begin NPC, 2 walks to the
        /// end NPC, 1 acts on the first completion requirement. Other statuses do nothing after the
        /// event.
        /// </summary>
        public void TaskAction(TaskInfo info)
        {
            // No action at all, not even the event, when there is no local player or it has no
            // move controller.
            if ((Game.GetInstance().GetLocalPlayer() == null) || (Game.GetInstance().GetLocalPlayer().MoveCtrl == null))
            {
                return;
            }
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_LEADTOMISSION, new CEventBaseArgs(info.type_idx));
            // uint.MaxValue marks that no NPC was chosen, so an NPC id of 0 would still count as a
            // target.
            uint targetNpcId = uint.MaxValue;
            if (info.status == 0)
            {
                targetNpcId = info.begin_npc_id;
            }
            else if (info.status == 2)
            {
                targetNpcId = info.end_npc_id;
            }
            if (targetNpcId != uint.MaxValue)
            {
                NpcManager.GetInstance().GotoNpcPos(targetNpcId);
                return;
            }
            if (info.status == 1)
            {
                DBMap mapTable = DBManager.GetInstance().GetDB<DBMap>();
                if (mapTable == null)
                {
                    return;
                }
                // Only the first completion requirement is used; an empty requirement array means
                // nothing is done.
                if (info.complete_required.GetLength(0) <= 0)
                {
                    return;
                }
                zenvodor.app.quest.FinishRequired required = info.complete_required[0];
                switch (required.req_idx)
                {
                    case 1:
                    case 2:
                    case 4:
                    {
                        // This branch works only inside a city scene; elsewhere it returns without
                        // recording the task or moving.
                        DBMap.City city = mapTable.GetCity(Game.GetInstance().CurSceneTypeID);
                        if (city != null)
                        {
                            // Records the task so its status can be checked later through
                            // SingleInstTask; the setter drops it unless the active map holds it
                            // with status 1.
                            GetInstance().SingleInstTask = info;
                            DBMap.PortalData instancePortal = city.GetInstancePortal();
                            if (instancePortal != null)
                            {
                                // The portal's 2D y coordinate becomes the world z axis, and the
                                // height is fixed at 0.
                                Vector3 target = new Vector3(instancePortal.x, 0f, instancePortal.y);
                                Game.GetInstance().GetLocalPlayer().MoveCtrl.TryRunTo(target);
                                NpcManager.GetInstance().PlayerHasMoved = true;
                            }
                        }
                        return;
                    }
                    case 3:
                    {
                        // Reuses an open window or creates one, then shows it and announces it as
                        // a main-map child window; case 12 follows the same pattern.
                        ui.UIBaseWindow window = ui.UIManager.GetInstance().GetWindow("UIArenaWindow");
                        if (window == null)
                        {
                            window = ui.UIManager.GetInstance().CreateWindow("UIArenaWindow");
                        }
                        if (window != null)
                        {
                            window.Show();
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_MAINMAPCHILDWND, new CEventBaseArgs(window));
                        }
                        return;
                    }
                    case 5:
                    {
                        // The remaining requirement kinds press a button on the main map window
                        // and do nothing if that window is not open; ids 8 and 11 both open the
                        // pet view.
                        ui.UIMainmapWindow mainmap = (ui.UIMainmapWindow) ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainmap != null)
                        {
                            mainmap.OnClickStrengthenButton();
                        }
                        return;
                    }
                    case 6:
                    case 7:
                    {
                        ui.UIMainmapWindow mainmap = (ui.UIMainmapWindow) ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainmap != null)
                        {
                            mainmap.OnClickSkillBtn();
                        }
                        return;
                    }
                    case 8:
                    {
                        ui.UIMainmapWindow mainmap = (ui.UIMainmapWindow) ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainmap != null)
                        {
                            mainmap.OnClickPetBtn();
                        }
                        return;
                    }
                    case 9:
                    {
                        ui.UIMainmapWindow mainmap = (ui.UIMainmapWindow) ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainmap != null)
                        {
                            mainmap.OnClickDiamondBtn();
                        }
                        return;
                    }
                    case 10:
                    {
                        ui.UIMainmapWindow mainmap = (ui.UIMainmapWindow) ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainmap != null)
                        {
                            mainmap.OnClickPolisBtn();
                        }
                        return;
                    }
                    case 11:
                    {
                        ui.UIMainmapWindow mainmap = (ui.UIMainmapWindow) ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainmap != null)
                        {
                            mainmap.OnClickPetBtn();
                        }
                        return;
                    }
                    case 12:
                    {
                        ui.UIBaseWindow moneyTree = ui.UIManager.GetInstance().GetWindow("UIMoneyTreeWindow");
                        if (moneyTree == null)
                        {
                            moneyTree = ui.UIManager.GetInstance().CreateWindow("UIMoneyTreeWindow");
                        }
                        if (moneyTree != null)
                        {
                            moneyTree.Show();
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_MAINMAPCHILDWND, new CEventBaseArgs(moneyTree));
                        }
                        return;
                    }
                    case 0x11:
                    {
                        ui.UIBaseWindow mainWindow = ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainWindow != null)
                        {
                            ((ui.UIMainmapWindow) mainWindow).OnClickBagButton();
                        }
                        return;
                    }
                    case 0x12:
                    {
                        ui.UIBaseWindow mainWindow = ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");
                        if (mainWindow != null)
                        {
                            ((ui.UIMainmapWindow) mainWindow).OnClickRaffleBtn();
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// True only when every level of the progress data exists, both indices are in range, and
        /// finish_flag is exactly 1; any missing data counts as not finished.
        /// </summary>
        public bool InstHasFinish(uint mapId, uint holeId)
        {
            if ((((this.mInstanceCompleted != null) && (this.mInstanceCompleted.map_instance_progress != null)) && (mapId < this.mInstanceCompleted.map_instance_progress.GetLength(0))) && ((this.mInstanceCompleted.map_instance_progress[mapId] != null) && (this.mInstanceCompleted.map_instance_progress[mapId].progress != null)))
            {
                MapInstanceProgress progress = this.mInstanceCompleted.map_instance_progress[mapId];
                if (holeId < progress.progress.GetLength(0))
                {
                    InstanceProgress holeProgress = progress.progress[holeId];
                    if (holeProgress.finish_flag == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the hole by ID in the map's transition list. A pooled hole (is_heap) needs the
        /// map's star total to reach finish_all_star. A hole with no prerequisite is always open,
        /// and any other hole needs its prerequisite instance finished. An unknown hole id returns
        /// false.
        /// </summary>
        public bool InsCanDo(uint mapId, uint holeId)
        {
            DBMap mapTable = DBManager.GetInstance().GetDB<DBMap>();
            DBMap.TransInstMap transInstMap = mapTable.GetTransInstMap(mapId);
            foreach (DBMap.InstHole hole in transInstMap.insts)
            {
                if (hole.ID == holeId)
                {
                    if (hole.is_heap)
                    {
                        if (this.GetMapStar(mapId) >= transInstMap.finish_all_star)
                        {
                            return true;
                        }
                        return false;
                    }
                    if (hole.require_finish_instance == 0)
                    {
                        return true;
                    }
                    uint requiredMapId;
                    uint requiredHoleId;
                    // Converts the prerequisite id into a map and hole pair so InstHasFinish can
                    // index the progress arrays.
                    mapTable.GetInstHole(hole.require_finish_instance, out requiredMapId, out requiredHoleId);
                    return this.InstHasFinish(requiredMapId, requiredHoleId);
                }
            }
            return false;
        }

        /// <summary>
        /// 0 when progress has not arrived or mapId is out of range; callers cannot tell that apart
        /// from a real total of zero stars.
        /// </summary>
        public int GetMapStar(uint mapId)
        {
            if ((((this.mInstanceCompleted != null) && (this.mInstanceCompleted.map_instance_progress != null)) && (mapId < this.mInstanceCompleted.map_instance_progress.GetLength(0))) && (this.mInstanceCompleted.map_instance_progress[mapId] != null))
            {
                return this.mInstanceCompleted.map_instance_progress[mapId].finish_all_star;
            }
            return 0;
        }

        /// <summary>
        /// Same guards as InstHasFinish; returns 0 stars whenever any level of the data is missing
        /// or an index is out of range.
        /// </summary>
        public int GetInstStar(uint mapId, uint holeId)
        {
            if ((((this.mInstanceCompleted != null) && (this.mInstanceCompleted.map_instance_progress != null)) && (mapId < this.mInstanceCompleted.map_instance_progress.GetLength(0))) && ((this.mInstanceCompleted.map_instance_progress[mapId] != null) && (this.mInstanceCompleted.map_instance_progress[mapId].progress != null)))
            {
                MapInstanceProgress progress = this.mInstanceCompleted.map_instance_progress[mapId];
                if (holeId < progress.progress.GetLength(0))
                {
                    InstanceProgress holeProgress = progress.progress[holeId];
                    return holeProgress.finish_star;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns -1 instead of 0 when the times data is missing or idx is past the end, so
        /// callers can tell no data from a count of zero.
        /// </summary>
        public int GetHardTimes(int idx)
        {
            if ((this.mInstanceTimes != null) && (this.mInstanceTimes.hard_times != null) && (idx < this.mInstanceTimes.hard_times.GetLength(0)))
            {
                return this.mInstanceTimes.hard_times[idx];
            }
            return -1;
        }

        /// <summary>
        /// Reads pay_hard_times with the same -1 rule as GetHardTimes.
        /// </summary>
        public int GetHasPlayTimes(int idx)
        {
            if ((this.mInstanceTimes != null) && (this.mInstanceTimes.pay_hard_times != null) && (idx < this.mInstanceTimes.pay_hard_times.GetLength(0)))
            {
                return this.mInstanceTimes.pay_hard_times[idx];
            }
            return -1;
        }

        /// <summary>
        /// Dictionary key for the order tables; it overrides Equals and GetHashCode so a freshly
        /// built instance finds the entry added in the constructor.
        /// </summary>
        public class ComStatus
        {
            public uint type;
            public byte status;

            public ComStatus(uint t, byte s)
            {
                this.type = t;
                this.status = s;
            }

            /// <summary>
            /// Used by the object initializers in the comparers, which set both fields afterwards.
            /// </summary>
            public ComStatus()
            {
            }

            /// <summary>
            /// Uses only status and type, the same fields Equals compares, so equal keys always
            /// hash alike as Dictionary requires.
            /// </summary>
            public override int GetHashCode()
            {
                return (int) (this.status & (((ushort) this.type) << 8) & 0xffffffffL);
            }

            public override bool Equals(object obj)
            {
                TaskManager.ComStatus status = obj as TaskManager.ComStatus;
                if (status == null)
                {
                    return false;
                }
                // Both fields must match; a null or a different type of object is never equal.
                return ((status.status == this.status) && (status.type == this.type));
            }
        }
    }
}
