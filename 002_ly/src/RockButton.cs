/*
 * Fires skill press and release events tagged with RockIdx, and turns the UI camera's stickyPress
 * off when pressed. stickyPress is turned back on by UnPress, in any frame where nothing is
 * hovered, and when the object is destroyed.
 */
using UnityEngine;


public class RockButton : MonoBehaviour
{
    // 摇杆按键编号
    // 与rockidx 一样数字对应技能
    public int RockIdx;
    UICamera uiCam;

    void Awake()
    {
        uiCam = veltalix.ui.UIManager.GetInstance().UIMain.MainCam.GetComponent<UICamera>();
    }

    void OnPress(bool isPressed)
    {
        if (!veltalix.Game.GetInstance().GetEnableInput())
        {
            return;
        }

        if (isPressed)
        {
            // 外部关闭uiCam.stickyPress这个功能，我自己开启这个功能
            uiCam.stickyPress = false;
            veltalix.ClientEventMgr.GetInstance().FireEvent(veltalix.ClientEvent.CE_TRIGGER_SKILL_PRESS_BUTTON, new veltalix.CEventBaseArgs(RockIdx));
        }
    }

    void UnPress()
    {
        uiCam.stickyPress = true;
        veltalix.ClientEventMgr.GetInstance().FireEvent(veltalix.ClientEvent.CE_TRIGGER_SKILL_RELEASE_BUTTON, new veltalix.CEventBaseArgs(RockIdx));
    }
	
    void Update()
    {
        // Any frame in which no UI object is hovered turns stickyPress back on, undoing the press
        // handler's change.
        if (UICamera.hoveredObject == null)
        {
            uiCam.stickyPress = true;
        }
    }

    // 还原
    void OnDestroy()
    {
        uiCam.stickyPress = true;
    }
}
