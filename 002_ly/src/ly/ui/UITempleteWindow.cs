/*
 * Minimal UIBaseWindow subclass. The constructor names the prefab to load, and InitUI fetches the
 * button under the child named "Btn". Every other lifecycle override only forwards to the base
 * class, which gives a starting shape for new windows.
 */
using UnityEngine;

namespace ly.ui
{
    public class UITempleteWindow : UIBaseWindow
    {
        UIButton mBtn;

        public UITempleteWindow()
            : base()
        {
            mPrefabName = "UITempleteWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();

            // The button is only looked up here. No handler is attached to it in InitEvent.
            GameObject goBtn = FindChild("Btn");
            mBtn = goBtn.GetComponent<UIButton>();
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
        }

        protected override void ResetUI()
        {
            base.ResetUI();
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void HideUI()
        {
            base.HideUI();
        }     
    }
}
