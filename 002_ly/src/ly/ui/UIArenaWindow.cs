/*
 * Arena entry window with three buttons, each of which hides the window first. Challenge enters
 * fake scene 0x2712 with UIChallengeWindow, GVG enters the scene id from UIArenaMgr.FakeSceneID
 * with UIGVGWindow, and Close only hides. InitUI finds the buttons by name, InitEvent assigns
 * their handlers in place of any earlier ones, and UnInitEvent sets them back to null.
 */
namespace ly.ui
{
    using UnityEngine;

    public class UIArenaWindow : UIBaseWindow
    {
        private UIImageButton mCloseBtn;
        private UIButton mChallengeBtn;
        private UIButton mGVGBtn;

        public UIArenaWindow()
        {
            this.mPrefabName = "UIArenaWindow";
        }

        private void OnClickChallengeBtn()
        {
            this.Hide();
            // The window is hidden before the scene change is requested.
            Game.GetInstance().EnterFakeScene(0x2712, "UIChallengeWindow");
        }

        private void OnClickCloseBtn()
        {
            this.Hide();
        }

        private void OnClickGVGBtn()
        {
            this.Hide();
            // Reading the id calls UIArenaMgr.GetInstance, which creates the manager and its
            // server subscriptions if no manager exists yet.
            uint id = UIArenaMgr.GetInstance().FakeSceneID;
            Game.GetInstance().EnterFakeScene(id, "UIGVGWindow");
        }

        protected override void HideUI()
        {
            base.HideUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            this.mCloseBtn.mOnClickBtn = new UIImageButton.OnClickBtn(this.OnClickCloseBtn);
            this.mChallengeBtn.mOnClickBtn = new UIButton.OnClickBtn(this.OnClickChallengeBtn);
            this.mGVGBtn.mOnClickBtn = new UIButton.OnClickBtn(this.OnClickGVGBtn);
        }

        protected override void InitUI()
        {
            base.InitUI();
            this.mCloseBtn = base.FindChild("CloseBtn").GetComponent<UIImageButton>();
            this.mChallengeBtn = base.FindChild("ChallengeBtn").GetComponent<UIButton>();
            this.mGVGBtn = base.FindChild("GVGBtn").GetComponent<UIButton>();
        }

        protected override void ResetUI()
        {
            base.ResetUI();
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            this.mCloseBtn.mOnClickBtn = null;
            this.mChallengeBtn.mOnClickBtn = null;
            this.mGVGBtn.mOnClickBtn = null;
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }
    }
}
