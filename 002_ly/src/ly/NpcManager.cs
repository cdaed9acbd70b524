/*
 * Tracks the NPCs of the current scene, the NPC the player has selected, and a multi-map walking
 * path toward a target NPC. The constructor subscribes to scene switch, player control and task
 * update events: a scene switch clears the NPC list and queues the scene's NPCs for creation,
 * player control cancels the pending target, and task updates refresh each NPC's notice texture.
 * Update must run every frame; it opens the NPC task window once the selected NPC is within reach
 * and steers the player toward the next portal on the path, which GotoNpcPos sets up.
 */
using System.Collections.Generic;
using zenvodor.protocol;
using zenvodor.app;
using zenvodor.app.unit;
using UnityEngine;

namespace ly
{
    public class NpcManager
    {
        /// <summary>
        /// Public and lazily filled by GetInstance; the constructor is also public, and every
        /// instance subscribes to the client events on its own.
        /// </summary>
        public static NpcManager mInstance = null;
        public static NpcManager GetInstance()
        {
            if(mInstance == null)
            {
                mInstance = new NpcManager();
            }

            return mInstance;
        }

        public void AddNpc(uint npcId, Npc npc)
        {
            // An existing entry under the same id is replaced.
            mNpcs[npcId] = npc;
        }

        public uint CurNpcId
        {
            get
            {
                return mCurNpcId;
            }
            set
            {
                // Setting the id arms mSelectTrigger so Update opens the task window once the
                // player reaches that NPC; an id not in mNpcs leaves mCurNpc null and nothing
                // opens.
                mSelectTrigger = true;
                mCurNpcId = value;

                Npc npc = null;
                mNpcs.TryGetValue(mCurNpcId, out npc);
                mCurNpc = npc;
            }
        }

        public bool PlayerHasMoved
        {
            get
            {
                return mPlayerHasMoved;
            }
            set
            {
                mPlayerHasMoved = value;
            }
        }

        public NpcManager()
        {
            mMapPath = new List<DBMap.PathData>();
            mNpcs = new Dictionary<uint, Npc>();
            // uint.MaxValue is the sentinel for no current and no target NPC.
            mCurNpcId = uint.MaxValue;
            mTargetNpcId = uint.MaxValue;

            mMapTable = (DBMap)DBManager.GetInstance().GetDB<DBMap>();


            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_SWITCHSCENE, OnSwitchScene);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PLAYERCONTROLED, OnPlayerControled);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);
        }
        ~NpcManager()
        {
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_SWITCHSCENE, OnSwitchScene);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PLAYERCONTROLED, OnPlayerControled);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);

            mMapTable = null;
        }

        private void AddNpcCache(uint map_id)
        {
            DBMap.City city = mMapTable.GetCity(map_id);
            if (city != null)
            {
                List<DBMap.NpcData> npcs = city.mNpcs;
                DBActor dbActorTable = (DBActor)DBManager.GetInstance().GetDB<DBActor>();
                foreach (DBMap.NpcData it in npcs)
                {
                    // Entries with type_idx 0 are skipped; the others are converted from map to
                    // world position and queued as standing NPC units. An unknown map id queues
                    // nothing.
                    if (it.type_idx != 0)
                    {
                        Vector3 vpos = Game.GetInstance().MainInterface.GetPosition(it.pos_x, it.pos_y);
                        Game.UnitCacheInfo cacheData = new Game.UnitCacheInfo();
                        cacheData.UnitID.type = (byte)UnitType.UT_NPC;
                        cacheData.ClientNpc = it;
                        cacheData.CacheType = Game.UnitCacheInfo.EType.ET_Create;
                        cacheData.PosBorn = vpos;
                        cacheData.IsMoving = false;
                        Game.GetInstance().PushUnitCacheData(cacheData);
                    }
                }
            }
        }

        private void OnSwitchScene(CEventBaseArgs data)
        {
            // The walking path is kept across the switch so Update can continue with the leg for
            // the new scene; data.arg must be the new map id as a boxed uint.
            mNpcs.Clear();
            mCurNpcId = uint.MaxValue;
            mCurNpc = null;
            mSelectTrigger = false;

            AddNpcCache((uint)data.arg);
        }

        
        public void Update()
        {
            if (mCurNpc != null)
            {
                Actor player = Game.GetInstance().GetLocalPlayer();
                if (player == null)
                {
                    return;
                }

                float distance = Vector3.Distance(player.transform.position, mCurNpc.transform.position);
                // Within 2 units, an armed selection stops the player, ends any walk, shows the
                // task window with this NPC's tasks (creating the window if needed) and disarms
                // the trigger, so the window opens once per selection.
                if (distance <= 2.0f)
                {
                    if (mSelectTrigger == true)
                    {
                        player.Stop();
                        mMapPath.Clear();

                        List<TaskInfo> tasks = TaskManager.GetInstance().GetAllTasksFromNpc(mCurNpc.mObjId);
                        ly.ui.UINpcTaskWindow npcTaskWindow = (ly.ui.UINpcTaskWindow) ly.ui.UIManager.GetInstance().GetWindow("UINpcTaskWindow");
                        if (npcTaskWindow == null)
                        {
                            npcTaskWindow = (ly.ui.UINpcTaskWindow)ly.ui.UIManager.GetInstance().CreateWindow("UINpcTaskWindow");
                        }

                        if (npcTaskWindow != null)
                        {
                            npcTaskWindow.InitTaskData(tasks);
                            npcTaskWindow.InitNpcData(mCurNpc);
                            npcTaskWindow.Show();
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_MAINMAPCHILDWND, new CEventBaseArgs(npcTaskWindow));
                        }

                        mSelectTrigger = false;
                    }
                }
                else
                {
                    // Out of range while still armed keeps the NPC so the player can walk up to
                    // it; once disarmed, walking away drops the selection. The task windows are
                    // hidden on every frame the player stays out of range.
                    if (mSelectTrigger == false)
                    {
                        mCurNpc = null;
                    }

                    ly.ui.UINpcTaskWindow npcTaskWindow = (ly.ui.UINpcTaskWindow)ly.ui.UIManager.GetInstance().GetWindow("UINpcTaskWindow");
                    if(npcTaskWindow != null)
                    {
                        npcTaskWindow.Hide();
                    }
                    ly.ui.UINpcSelectedTaskWindow selectTaskWindow = (ly.ui.UINpcSelectedTaskWindow)ly.ui.UIManager.GetInstance().GetWindow("UINpcSelectedTaskWindow");
                    if (selectTaskWindow != null)
                    {
                        selectTaskWindow.Hide();
                    }
                }
            }

            if (mMapPath.Count > 0)
            {
                uint mapID = Game.GetInstance().CurSceneTypeID;
                DBMap.PortalData gotoPortal = null;
                bool findPortal = false;
                int gotoIndex = 0;
                // The first leg whose cityId is the current scene is the one to act on; if none
                // match, the path waits unchanged.
                foreach (DBMap.PathData it in mMapPath)
                {
                    if (it.cityId == mapID)
                    {
                        gotoPortal = it.portal;
                        findPortal = true;
                        break;
                    }
                    gotoIndex++;
                }

                if (findPortal == true)
                {
                    // A matching leg with no portal ends the walk: the path is cleared and
                    // mTargetNpcId is left as it is.
                    if (gotoPortal == null)
                    {
                        mMapPath.Clear();
                        return;
                    }

                    Actor player = Game.GetInstance().GetLocalPlayer();
                    if (player == null)
                    {
                        return;
                    }

                    // The portal's x and y are used as world x and z, keeping the player's current
                    // height.
                    Vector3 vGotoPos = new Vector3();
                    DBMap.PortalData data = mMapPath[gotoIndex].portal;
                    vGotoPos.x = data.x;
                    vGotoPos.y = player.transform.position.y;
                    vGotoPos.z = data.y;
                player.MoveCtrl.TryRunTo(vGotoPos);

                    // The matched leg and all legs before it are removed, so the run order is
                    // issued once per leg. E.g. with legs for cities A, B, C and the player in B,
                    // gotoIndex is 1 and two legs go, leaving C.
                    for (int i = 0; i <=  gotoIndex; ++i)
                    {
                        mMapPath.Remove(mMapPath[0]);
                    }

                    // When removal empties the path and a target is pending, the target is
                    // selected so the task window opens on arrival.
                    if (mMapPath.Count == 0 && mTargetNpcId != uint.MaxValue)
                    {
                        CurNpcId = mTargetNpcId;
                        mTargetNpcId = uint.MaxValue;
                    }
                }
            }
        }

        private void OnPlayerControled(CEventBaseArgs data)
        {
            Actor player = (Actor)data.arg;
            uint localTypeID = Game.GetInstance().LocalPlayerTypeID;
            // Only control of an actor with the local player's type id drops the path, but any
            // control event cancels the pending target and marks the player as moved.
            if (player != null && player.TypeIdx == localTypeID)
            {
                mMapPath.Clear();
            }
            mTargetNpcId = uint.MaxValue;
            mPlayerHasMoved = true;
        }

        private void OnTasksUpdate(CEventBaseArgs data)
        {
            foreach (Npc it in mNpcs.Values)
            {
                List<TaskInfo> tasks = TaskManager.GetInstance().GetAllTasksFromNpc(it.mObjId);
                if (tasks.Count > 0)
                {
                    // Only the first task's status picks the notice texture, with one texture name
                    // for each of the three listed statuses; an NPC without tasks gets its texture
                    // cleared.
                    TaskInfo firstTask = tasks[0];
                    string texPath = "";
                    switch (firstTask.status)
                    {
                        case (byte)TaskInfo.TaskStatus.TASK_UNACCEPT:  // 可接
                            {
                                texPath = "TaskNoticeCanAccept";
                            }
                            break;
                        case (byte)TaskInfo.TaskStatus.TASK_COMPELETE:   // 可完成
                            {
                                texPath = "TaskNocticeCanFinish";
                            }
                            break;
                        case (byte)TaskInfo.TaskStatus.TASK_ACCEPTED: // 进行中
                            {
                                texPath = "TaskNoticeActive";
                            }
                            break;
                    }

                    // The loaded asset is cast with as, so anything that is not a Texture is
                    // passed on as null.
                    Object arg = Resources.Load("UI/Textures/" + texPath);
                    it.SetNoticeTexture(arg as Texture);
                }
                else
                {
                    it.SetNoticeTexture(null);
                }
            }
        }

        /// <summary>
        /// Clears all state but keeps the event subscriptions.
        /// </summary>
        public void Reset()
        {
            mNpcs.Clear();
            mMapPath.Clear();
            mCurNpcId = uint.MaxValue;
            mTargetNpcId = uint.MaxValue;
            mCurNpc = null;
            mSelectTrigger = false;
            mPlayerHasMoved = false;
        }

        public void GotoNpcPos(uint npcId)
        {
            // The target is stored in both cases; if the NPC is already in this scene it is
            // selected at once, otherwise the selection is dropped and left for Update to select
            // when the path empties after a portal leg.
            mTargetNpcId = npcId;

            Npc npc = null;
            if (mNpcs.TryGetValue(npcId, out npc))
            {
                DBMap dbMapTable = (DBMap)DBManager.GetInstance().GetDB<DBMap>();
                uint mapID = Game.GetInstance().CurSceneTypeID;
                mMapPath = dbMapTable.GetPathByNpc(mapID, npcId);
                CurNpcId = npcId; 
            }
            else
            {
                DBMap dbMapTable = (DBMap)DBManager.GetInstance().GetDB<DBMap>();
                uint mapID = Game.GetInstance().CurSceneTypeID;
                mMapPath = dbMapTable.GetPathByNpc(mapID, npcId);
                mCurNpc = null;
            }
        }

        /// <summary>
        /// Returns null for an id not loaded in the current scene.
        /// </summary>
        public Npc GetNpc(uint npcId)
        {
            Npc npc = null;
            mNpcs.TryGetValue(npcId, out npc);
            return npc;
        }

        private Dictionary<uint, Npc> mNpcs;
        private uint mCurNpcId;
        private uint mTargetNpcId;
        private Npc mCurNpc;
        /// <summary>
        /// Armed by the CurNpcId setter and cleared when the task window opens, on scene switch and
        /// on Reset; while armed, Update keeps the selected NPC even out of range.
        /// </summary>
        private bool mSelectTrigger;

        /// <summary>
        /// Set on any player control event and cleared by Reset; read only through PlayerHasMoved.
        /// </summary>
        private bool mPlayerHasMoved;
        /// <summary>
        /// Ordered legs of a walk, each a city id and the portal to take there; Update consumes
        /// them from the front.
        /// </summary>
        private List<DBMap.PathData> mMapPath;
        private DBMap mMapTable;
    }
}
