/*
 * Quit confirmation dialog. InitUI finds the OK and Cancel buttons under NoticeDlg, and InitEvent
 * and UnInitEvent attach and detach their click handlers. OK hides the window and quits the game,
 * while Cancel or the Escape key only hides it.
 */
using UnityEngine;


namespace ly.ui
{
    public class UIQuitNoticeWindow : UIBaseWindow
    {
        //Button
        UIImageButton mkOkBtn = null;
        UIImageButton mkCancelBtn = null;

        override protected void InitUI()
        {
            base.InitUI();

            if (mUIObject == null)
                return;

            Transform okBtn = mUIObject.transform.Find("NoticeDlg/OkBtn");
            // A missing child or component leaves the field null, and the event methods then skip
            // that button.
            if (okBtn != null)
                mkOkBtn = okBtn.GetComponent<UIImageButton>();

            Transform cancelBtn = mUIObject.transform.Find("NoticeDlg/CancelBtn");
            if (cancelBtn != null)
                mkCancelBtn = cancelBtn.GetComponent<UIImageButton>();
        }

        override protected void InitEvent()
        {
            base.InitEvent();

            if (mkOkBtn != null)
                mkOkBtn.mOnClickBtn += OnOkClick;

            if (mkCancelBtn != null)
                mkCancelBtn.mOnClickBtn += OnCancelClick;
        }

        override protected void UnInitEvent()
        {
            base.UnInitEvent();

            // This detaches exactly the handlers InitEvent added, so a later InitEvent does not
            // subscribe them twice.
            if (mkOkBtn != null)
                mkOkBtn.mOnClickBtn -= OnOkClick;

            if (mkCancelBtn != null)
                mkCancelBtn.mOnClickBtn -= OnCancelClick;
        }


        override protected void UnInitUI()
        {
            base.UnInitUI();
        }

        void OnOkClick()
        {
            Hide();

            Game.GetInstance().Quit();
        }

        void OnCancelClick()
        {
            Hide();
        }

        override public void Update()
        {
            base.Update();

            // Checked on every call to the window's Update. Escape acts the same as Cancel.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCancelClick();
            }
        }
    }
}
