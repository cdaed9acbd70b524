/*
 * Decides whether a main menu entry is active: always, once the local player's level reaches
 * ConditionValue, or once guide or task progress allows it. Awake sets the initial state and, when
 * the condition is not yet met, subscribes to level-up callbacks or client task events, which
 * OnDestroy removes again. After Awake the handlers only activate the object and never hide it.
 * Each activation asks the parent MenuGrid to Reposition so the layout includes the new entry.
 */
using UnityEngine;
using ly;

public class UIMainMenuOrder : MonoBehaviour
{
    //主菜单元素播放动画顺序
    public int mMainMenuIndex = 0;

    public enum ActiveCondition
    {
        NONE = 0,        
        LEVELUP = 1,
        TASKCANACCEPT = 2,
    }

    public ActiveCondition condition = ActiveCondition.NONE;
    /// <summary>
    /// For LEVELUP this is the minimum player level; for TASKCANACCEPT it is compared with the
    /// task's type_idx.
    /// </summary>
    public int ConditionValue = 0;    
    public object param = 0;
    //gm不控制的，以免gm操作会反转active状态
    public bool registerLevelup = true;

    void Awake()
    {
        if (condition == ActiveCondition.NONE)
        {
            gameObject.SetActive(true);
        }
        else
        {
            // Conditional entries start hidden and are shown below only if their condition already
            // holds.
            gameObject.SetActive(false);
            if (condition == ActiveCondition.LEVELUP)
            {
                if (DBActor.LocalActorInfo.level >= ConditionValue)
                {
                    gameObject.SetActive(true);
                }
                // Subscribes even when the level already suffices, so OnLevelupCallback still
                // fires on later level-ups.
                RegisterLevelupCallback();
            }
            else if (condition == ActiveCondition.TASKCANACCEPT)
            {
                DBGuide guideDB = DBManager.GetInstance().GetDB<DBGuide>();
                // A finished guide or the level gate shows the entry at once, and no task events
                // are subscribed.
                if (GuideManager.GetInstance().GuideProcess >= guideDB.GetMaxGuideProcess())
                {
                    gameObject.SetActive(true);
                }
                else if (DBActor.LocalActorInfo.level >= 30) ///<! 屏蔽未领取任务，为降低难度，最大需求等级为【30】
                {
                    gameObject.SetActive(true);
                }
                else
                {
                    // Until then, either event can show the entry, and the subscriptions stay
                    // until OnDestroy.
                    ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GUIDETASKUPDATE, OnGuideTasksUpdate);
                    ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);
                }
            } 
        }

        // Runs after the active state is settled, so the grid is rearranged with this entry's
        // final state.
        if (null != transform.parent)
        {
            MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
            if (null != grid)
            {
                grid.Reposition();
            }
        }
    }

    void Update()
    {


    }
    public void RegisterLevelupCallback()
    {
        // registerLevelup only controls subscribing; unsubscribing a handler that was never added
        // is a no-op for a C# delegate.
        if (registerLevelup && condition == ActiveCondition.LEVELUP)
        {
            DBActor.GetInstance().OnLevelUpCallback += OnPlayerInfoUpdate;
        }
    }
    public void UnRegisterLevelupCallback()
    {
        if (condition == ActiveCondition.LEVELUP)
        {
            DBActor.GetInstance().OnLevelUpCallback -= OnPlayerInfoUpdate;
        }
    }
    void OnDestroy()
    {
        // Detaches from DBActor so the destroyed object is no longer called back on level-up.
        UnRegisterLevelupCallback();

        if (condition == ActiveCondition.TASKCANACCEPT)
        {
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GUIDETASKUPDATE, OnGuideTasksUpdate);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);
        }

    }
    public delegate void deleOnLevelupCallback(UIMainMenuOrder caller);
    public deleOnLevelupCallback OnLevelupCallback;
    /// <summary>
    /// Each level-up at or above ConditionValue shows the entry if it is hidden and then notifies
    /// OnLevelupCallback, even when the entry was already shown; below the threshold nothing
    /// happens. Example: with ConditionValue 20, level 19 does nothing, and level 20 activates the
    /// entry and notifies.
    /// </summary>
    public void OnPlayerInfoUpdate()
    {
        if (DBActor.LocalActorInfo.level >= ConditionValue)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
                if (null != grid)
                {
                    grid.Reposition();
                }
            }

            if (OnLevelupCallback != null)
            {
                OnLevelupCallback(this);
            }
        }

    }

    public void Reposition()
    {
        MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
        if (null != grid)
        {
            grid.Reposition();
        }
    }

    void OnGuideTasksUpdate(CEventBaseArgs data)
    {
        // The event argument is cast directly to TaskInfo, and a null argument ends the handler.
        TaskInfo taskInfo = (TaskInfo)data.arg;
        if (taskInfo == null)
        {
            return;
        }
        // For quest_type 1 with ConditionValue 5: type_idx 6 shows the entry, type_idx 5 shows it
        // only with status 1 or 2, and type_idx 4 leaves it as is. quest_type 2 shows it
        // unconditionally, while 3 and other types change nothing.
        switch (taskInfo.quest_type)
        {
            case 1:
                {
                    if (taskInfo.type_idx > ConditionValue)
                    {
                        if (!gameObject.activeSelf)
                        {
                            gameObject.SetActive(true);
                            MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
                            if (null != grid)
                            {
                                grid.Reposition();
                            }
                        }
                    }
                    else if (taskInfo.type_idx == ConditionValue)
                    {
                        if ((taskInfo.status == 1 || taskInfo.status == 2) && (!gameObject.activeSelf))
                        {
                            gameObject.SetActive(true);
                            MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
                            if (null != grid)
                            {
                                grid.Reposition();
                            }
                        }
                    }
                }

                break;
            case 2:
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                    MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
                    if (null != grid)
                    {
                        grid.Reposition();
                    }
                }
                break;
            case 3:
                break;

        }

    }

    void OnTasksUpdate(CEventBaseArgs data)
    {
        // Ignores the event data and reads the current chase task instead, then applies the same
        // rules as OnGuideTasksUpdate.
        TaskInfo taskInfo = TaskManager.GetInstance().GetChaseTaskInfo();
        if (taskInfo == null)
        {
            return;
        }
        switch (taskInfo.quest_type)
        {
            case 1:
                {
                    if (taskInfo.type_idx > ConditionValue)
                    {
                        if (!gameObject.activeSelf)
                        {
                            gameObject.SetActive(true);
                            MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
                            if (null != grid)
                            {
                                grid.Reposition();
                            }
                        }
                    }
                    else if (taskInfo.type_idx == ConditionValue)
                    {
                        if ((taskInfo.status == 1 || taskInfo.status == 2) && (!gameObject.activeSelf))
                        {
                            gameObject.SetActive(true);
                            MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
                            if (null != grid)
                            {
                                grid.Reposition();
                            }
                        }
                    }
                }

                break;
            case 2:
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                    MenuGrid grid = transform.parent.GetComponent<MenuGrid>();
                    if (null != grid)
                    {
                        grid.Reposition();
                    }
                }
                break;
            case 3:
                break;

        }

    }
}
