/*
 * Shows a notice that counts down on a Timer, then flies toward a target object and destroys
 * itself. Awake builds the Timer from time and delTime and sends its ticks to OnTick. Near the end
 * of the countdown OnTick can open the main menu. At zero it either aims a SpringPosition at
 * target or, with no target, destroys the notice at once. OnFinishSpring destroys it when the
 * spring arrives, and OnObjectDestroyCallback tells an owner whenever DestroyObject runs.
 */
using UnityEngine;

namespace ly
{
    public class UILevelNotice : MonoBehaviour
    {
        public int time = 2000;
        public int delTime = 500;
        public GameObject target;
        private Timer mTimer;
        private SpringPosition springPos;

        /// <summary>
        /// Both bytes are flags compared with 1. show_main_menu lets OnTick open the main menu
        /// during the last delTime of the countdown. hide means target stays inactive until the
        /// notice ends, when OnDestroy or OnFinishSpring turns it back on.
        /// </summary>
        public byte show_main_menu = 0;
        public byte hide = 0;

        public delegate void deleOnObjectDestroy(UILevelNotice caller);
        public deleOnObjectDestroy OnObjectDestroyCallback = null;

        public void Awake() 
        {
            springPos = GetComponent<SpringPosition>();
            // The spring stays off until OnTick reaches zero and gives it a destination;
            // onFinished then passes control to OnFinishSpring.
            springPos.enabled = false;
            springPos.onFinished = OnFinishSpring;
            mTimer = new Timer(time, false, (float)delTime, OnTick);
        }

        protected void DestroyObject()
        {
            Destroy(gameObject);
            // Unity destroys the object at the end of the frame, so the callback still receives a
            // usable component.
            if (OnObjectDestroyCallback != null)
            {
                OnObjectDestroyCallback(this);
            }
        }
        public void OnDestroy()
        {
            if (mTimer != null)
            {
                mTimer.Destroy();
                mTimer = null;
            }
            if (1 == hide && null != target)
            {
                target.SetActive(true);
            }
            DestroyObject();
        }

        public void OnTick(float remainTime)
        {
			
            // With the defaults time 2000 and delTime 500, this branch covers any tick whose
            // remainTime lies in (0, 500].
            if (remainTime <= delTime && remainTime > 0 && 1 == show_main_menu)
            {
                if ( null != target && null != target.transform.parent && 1 == hide)
                {
                    // The target is switched on only around the Reposition call and then off
                    // again. The parent's MenuGrid is therefore repositioned while the target is
                    // active, and the target ends up hidden.
                    target.SetActive(true);
                    MenuGrid grid = target.transform.parent.GetComponent<MenuGrid>();
                    if (null != grid)
                    {
                        grid.Reposition();
                    }
                    
                    target.SetActive(false);
                }

                ly.ui.UIMainmapWindow window = (ly.ui.UIMainmapWindow)ly.ui.UIManager.GetInstance().GetWindow("UIMainmapWindow");

                if (null != window)
                {
					window.ShowMainMenu(true);                        
                }
            }

            if (remainTime <= 0)
            {
                if (null != target)
                {
                    // The "Root" child is hidden before the flight starts.
                    Transform trans = transform.Find("Root");
                    if (null != trans)
                    {
                        trans.gameObject.SetActive(false);
                    }

                    // The destination is the target's world position with this object's own z, so
                    // the spring only moves the notice in x and y.
                    Vector3 pos = target.transform.position;
                    pos.z = transform.position.z;
                    springPos.mThreshold = 0.001f;
                    springPos.target = pos;
                    springPos.worldSpace = true;
                    springPos.enabled = true;
                }
                else
                {
                    DestroyObject();
                }
            }
        }

        public void OnFinishSpring(SpringPosition caller)
        {
            // When the spring arrives, a hidden target is revealed before the notice is destroyed.
            if (1 == hide && null != target)
            {
                target.SetActive(true);
            }
            DestroyObject();
        }
    }
}
