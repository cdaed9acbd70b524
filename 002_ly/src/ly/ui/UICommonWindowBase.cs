/*
 * Runs a reusable dialog with up to five buttons, each matched by index with a label and a click
 * callback. Callers pick the ShowCommon overload for the number of buttons they need. It writes
 * those labels and callbacks, activates exactly those buttons, deactivates the rest and shows the
 * window. InitEvent wires each assigned button to its click handler and UnInitEvent unwires them,
 * so the two must stay in step. A click passes baseParam to that index's callback, if one is set,
 * then hides the window.
 */
using UnityEngine;

namespace ly.ui
{
    public class UICommonWindowBase : UIBaseWindow
    {
        /// <summary>
        /// Handed unchanged to whichever click callback fires; this class never sets it, so callers
        /// assign it before the click.
        /// </summary>
        public object baseParam;

        public delegate void deleOnClickButton(object param);

        /// <summary>
        /// One callback per button index; a null entry means that button only hides the window.
        /// </summary>
        public deleOnClickButton OnClickButton0Callback = null;
        public deleOnClickButton OnClickButton1Callback = null;
        public deleOnClickButton OnClickButton2Callback = null;
        public deleOnClickButton OnClickButton3Callback = null;
        public deleOnClickButton OnClickButton4Callback = null;

        /// <summary>
        /// Buttons and labels match by number, so Label0 names Button0 and so on. Any of them may
        /// be left unassigned, and every use checks for null first.
        /// </summary>
        public UIImageButton Button0;
        public UIImageButton Button1;
        public UIImageButton Button2;
        public UIImageButton Button3;
        public UIImageButton Button4;
        public UILabel Label0;
        public UILabel Label1;
        public UILabel Label2;
        public UILabel Label3;
        public UILabel Label4;

        /// <summary>
        /// Only turns off the inherited mbIsDestroyWhenHide flag; a subclass override that skips
        /// base loses that setting.
        /// </summary>
        protected override void InitUI()
        {
            mbIsDestroyWhenHide = false;
        }

        /// <summary>
        /// Subscribes each assigned button. Adding the same handler twice makes one click run its
        /// callback twice, so this should not run again without UnInitEvent in between.
        /// </summary>
        protected override void InitEvent()
        {
            if (null != Button0)
                Button0.mOnClickBtn += OnClickButton0;
            if (null != Button1)
                Button1.mOnClickBtn += OnClickButton1;
            if (null != Button2)
                Button2.mOnClickBtn += OnClickButton2;
            if (null != Button3)
                Button3.mOnClickBtn += OnClickButton3;
            if (null != Button4)
                Button4.mOnClickBtn += OnClickButton4;
        }

        protected override void UnInitUI()
        {
        }

        /// <summary>
        /// Mirrors InitEvent handler for handler; a button wired there must be unwired here too.
        /// </summary>
        protected override void UnInitEvent()
        {
            if (null != Button0)
                Button0.mOnClickBtn -= OnClickButton0;
            if (null != Button1)
                Button1.mOnClickBtn -= OnClickButton1;
            if (null != Button2)
                Button2.mOnClickBtn -= OnClickButton2;
            if (null != Button3)
                Button3.mOnClickBtn -= OnClickButton3;
            if (null != Button4)
                Button4.mOnClickBtn -= OnClickButton4;
        }

        protected override void ResetVar()
        {
        }

        /// <summary>
        /// The callback runs before Hide, so it still sees the window shown; if the callback
        /// throws, Hide is skipped. Subclasses can override either step, and buttons 1 to 4 follow
        /// the same pattern.
        /// </summary>
        protected virtual void OnClickButton0()
        {
            if (null != OnClickButton0Callback)
                OnClickButton0Callback(baseParam);
            Hide();
        }

        protected virtual void OnClickButton1()
        {
            if (null != OnClickButton1Callback)
                OnClickButton1Callback(baseParam);
            Hide();
        }

        protected virtual void OnClickButton2()
        {
            if (null != OnClickButton2Callback)
                OnClickButton2Callback(baseParam);
            Hide();
        }

        protected virtual void OnClickButton3()
        {
            if (null != OnClickButton3Callback)
                OnClickButton3Callback(baseParam);
            Hide();
        }

        protected virtual void OnClickButton4()
        {
            if (null != OnClickButton4Callback)
                OnClickButton4Callback(baseParam);
            Hide();
        }


        /// <summary>
        /// Deactivates every button before showing the window. Labels and callbacks left by an
        /// earlier call stay in place but cannot be reached by a click.
        /// </summary>
        public virtual void ShowCommon()
        {
            if (null != Button0) Button0.gameObject.SetActive(false);
            if (null != Button1) Button1.gameObject.SetActive(false);
            if (null != Button2) Button2.gameObject.SetActive(false);
            if (null != Button3) Button3.gameObject.SetActive(false);
            if (null != Button4) Button4.gameObject.SetActive(false);
            Show();
        }

        /// <summary>
        /// Configures only index 0. Callbacks set for higher indices by earlier calls are kept, but
        /// their buttons are deactivated here.
        /// </summary>
        public virtual void ShowCommon(string name0, deleOnClickButton call0)
        {
            if (null != Label0) Label0.text = name0;
            OnClickButton0Callback = call0;

            if (null != Button0) Button0.gameObject.SetActive(true);
            if (null != Button1) Button1.gameObject.SetActive(false);
            if (null != Button2) Button2.gameObject.SetActive(false);
            if (null != Button3) Button3.gameObject.SetActive(false);
            if (null != Button4) Button4.gameObject.SetActive(false);
            Show();
        }

        /// <summary>
        /// Names come first, then callbacks, in index order. For example, ShowCommon("OK",
        /// "Cancel", onOk, onCancel) sets Label0 to OK and Label1 to Cancel, activates Button0 and
        /// Button1 and deactivates Button2 to Button4.
        /// </summary>
        public virtual void ShowCommon(string name0, string name1, deleOnClickButton call0, deleOnClickButton call1)
        {
            if (null != Label0) Label0.text = name0;
            if (null != Label1) Label1.text = name1;
            OnClickButton0Callback = call0;
            OnClickButton1Callback = call1;

            if (null != Button0) Button0.gameObject.SetActive(true);
            if (null != Button1) Button1.gameObject.SetActive(true);
            if (null != Button2) Button2.gameObject.SetActive(false);
            if (null != Button3) Button3.gameObject.SetActive(false);
            if (null != Button4) Button4.gameObject.SetActive(false);
            Show();
        }

        /// <summary>
        /// Same pattern for three buttons: indices 0 to 2 are set and shown, and 3 and 4 are
        /// hidden.
        /// </summary>
        public virtual void ShowCommon(string name0, string name1, string name2, deleOnClickButton call0, deleOnClickButton call1, deleOnClickButton call2)
        {
            if (null != Label0) Label0.text = name0;
            if (null != Label1) Label1.text = name1;
            if (null != Label2) Label2.text = name2;
            OnClickButton0Callback = call0;
            OnClickButton1Callback = call1;
            OnClickButton2Callback = call2;

            if (null != Button0) Button0.gameObject.SetActive(true);
            if (null != Button1) Button1.gameObject.SetActive(true);
            if (null != Button2) Button2.gameObject.SetActive(true);
            if (null != Button3) Button3.gameObject.SetActive(false);
            if (null != Button4) Button4.gameObject.SetActive(false);
            Show();
        }

        /// <summary>
        /// With four buttons, only Button4 is deactivated, and its earlier callback is left
        /// untouched.
        /// </summary>
        public virtual void ShowCommon(string name0, string name1, string name2, string name3, deleOnClickButton call0, deleOnClickButton call1, deleOnClickButton call2, deleOnClickButton call3)
        {
            if (null != Label0) Label0.text = name0;
            if (null != Label1) Label1.text = name1;
            if (null != Label2) Label2.text = name2;
            if (null != Label3) Label3.text = name3;
            OnClickButton0Callback = call0;
            OnClickButton1Callback = call1;
            OnClickButton2Callback = call2;
            OnClickButton3Callback = call3;
            
            if (null != Button0) Button0.gameObject.SetActive(true);
            if (null != Button1) Button1.gameObject.SetActive(true);
            if (null != Button2) Button2.gameObject.SetActive(true);
            if (null != Button3) Button3.gameObject.SetActive(true);
            if (null != Button4) Button4.gameObject.SetActive(false);
            Show();
        }

        /// <summary>
        /// Sets all five labels and callbacks and activates every button. A null callback here
        /// still leaves that button visible, and clicking it just hides the window.
        /// </summary>
        public virtual void ShowCommon(string name0, string name1, string name2, string name3, string name4, deleOnClickButton call0, deleOnClickButton call1, deleOnClickButton call2, deleOnClickButton call3, deleOnClickButton call4)
        {
            if (null != Label0) Label0.text = name0;
            if (null != Label1) Label1.text = name1;
            if (null != Label2) Label2.text = name2;
            if (null != Label3) Label3.text = name3;
            if (null != Label4) Label4.text = name4;
            OnClickButton0Callback = call0;
            OnClickButton1Callback = call1;
            OnClickButton2Callback = call2;
            OnClickButton3Callback = call3;
            OnClickButton4Callback = call4;

            if (null != Button0) Button0.gameObject.SetActive(true);
            if (null != Button1) Button1.gameObject.SetActive(true);
            if (null != Button2) Button2.gameObject.SetActive(true);
            if (null != Button3) Button3.gameObject.SetActive(true);
            if (null != Button4) Button4.gameObject.SetActive(true);
            Show();
        }
    }
}
