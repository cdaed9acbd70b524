/*
 * A modal notice with up to two buttons and an optional checkbox, which hands the caller's
 * parameter back to the callback for the pressed button; in the checkbox form it also passes the
 * checkbox state. Each Show overload stores one pair of callbacks and clears the other pair, fills
 * the texts, makes the window visible and then calls AjustSize. AjustSize measures the content and
 * wraps long text. It then scales the background and lays out buttons, checkbox and content upward
 * from the bottom according to mShowFlag.
 */
using ly;
using System;
using UnityEngine;
namespace ly.ui
{
    public class UINoticeDialog : UIBaseWindow
    {
        /// <summary>
        /// Bit flags for mShowFlag; FLAG_OKCANCEL equals FLAG_OK | FLAG_CANCEL, so it shows both
        /// buttons.
        /// </summary>
        public const int FLAG_OK = 1;
        public const int FLAG_CANCEL = 2;
        public const int FLAG_OKCANCEL = 3;
        /// <summary>
        /// Read only by AjustSize and never reset by Show, so a caller sets it before Show and it
        /// stays in force for later dialogs.
        /// </summary>
        public int mShowFlag = FLAG_OKCANCEL;
        private UIImageButton mOkBtn = null;
        private UILabel mOKBtnText = null;
        private UIImageButton mCancelBtn = null;
        private UILabel mCancelBtnText = null;
        private UILabel mNoticeLabel = null;
        private UILabel mCheckLabel = null;
        private UICheckbox mCheckbox = null;
        private Transform mBG;
        private Transform mContent;
        // call back
        private UIManager.OnNoticeDlgOK mOnDlgOk = null;
        private UIManager.OnNoticeDlgCancel mOnDlgCancel = null;
        private UIManager.OnNoticeDlgOKExtend mOnDlgOKExtend = null;
        private UIManager.OnNoticeDlgCancelOKExtend mOnDlgCancelExtend = null;
        private System.Object mOkParam = null;
        private System.Object mCancelParam = null;
        public UINoticeDialog()
        {
            mPrefabName = "UINoticeDialog";
        }

        protected override void InitUI()
        {
            base.InitUI();

            GameObject obj = FindChild("OkBtn");
            mOkBtn = obj.GetComponentInChildren<UIImageButton>();
            mOKBtnText = obj.transform.Find("Label").GetComponent<UILabel>();
            obj = FindChild("CancelBtn");
            mCancelBtn = obj.GetComponentInChildren<UIImageButton>();
            mCancelBtnText = obj.transform.Find("Label").GetComponent<UILabel>();
            obj = FindChild("NoticeLabel");
            mNoticeLabel = obj.GetComponentInChildren<UILabel>();
            obj = FindChild("Checkbox");
            mCheckLabel = obj.GetComponentInChildren<UILabel>();
            mCheckbox = obj.GetComponent<UICheckbox>();
            obj = FindChild("bg");
            mBG = obj.transform;
            obj = FindChild("Content");
            mContent = obj.transform;
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // Plain assignment replaces any earlier handler, so repeated InitEvent calls do not
            // stack clicks.
            mOkBtn.mOnClickBtn = OnClickOkBtn;
            mCancelBtn.mOnClickBtn = OnClickCancelBtn;
           
        }

        /// <summary>
        /// Plain form: the checkbox is hidden, and AjustSize only places the checkbox when it
        /// measures a non-zero height.
        /// </summary>
        public void Show(String text, String okText, UIManager.OnNoticeDlgOK onOk, String cancelText, UIManager.OnNoticeDlgCancel onCancel, System.Object okParam, System.Object cancelParam)
        {
            mNoticeLabel.text = text;
            mOnDlgOk = onOk;
            mOnDlgCancel = onCancel;
            mOkParam = okParam;
            mCancelParam = cancelParam;
            mOnDlgOKExtend = null;
            mOnDlgCancelExtend = null;
            mCheckbox.gameObject.SetActive(false);
            // The window is shown before the captions are set and the layout is measured, so
            // AjustSize works on the final texts.
            this.Show();
            mOKBtnText.text = okText;
            mCancelBtnText.text = cancelText;
            AjustSize();
        }
        /// <summary>
        /// Checkbox form: the button captions are left as a previous call set them.
        /// </summary>
        public void Show(bool isChecked, String checkText, String notice, UIManager.OnNoticeDlgOKExtend onOK, UIManager.OnNoticeDlgCancelOKExtend onCancel, System.Object okParam, System.Object cancelParam)
        {
            mOnDlgOKExtend = onOK;
            mOnDlgCancelExtend = onCancel;
            mOkParam = okParam;
            mCancelParam = cancelParam;
            mNoticeLabel.text = notice;
            mCheckLabel.text = checkText;
            mOnDlgOk = null;
            mOnDlgCancel = null;
            mCheckbox.gameObject.SetActive(true);
            mCheckbox.isChecked = isChecked;
            this.Show();
            AjustSize();
        }
        private void OnClickOkBtn()
        {			
            // Hiding before invoking the callbacks means a callback that opens another dialog is
            // not hidden straight afterwards.
            Hide();
            if (mOnDlgOk != null)
            {
                mOnDlgOk(mOkParam);
            }
            if (mOnDlgOKExtend != null)
            {
                mOnDlgOKExtend(mOkParam, mCheckbox.isChecked);
            }
        }
        private void OnClickCancelBtn()
        {
            Hide();
            if (mOnDlgCancel != null)
            {
                mOnDlgCancel(mCancelParam);
            }
            if (mOnDlgCancelExtend != null)
            {
                mOnDlgCancelExtend(mCancelParam, mCheckbox.isChecked);
            }
        }
        private void AjustSize()
        {
            // Measure the text on one unbounded line first; if the content is wider than 400
            // units, wrap at 400 with left alignment and measure again.
            mNoticeLabel.pivot = UIWidget.Pivot.Center;
            mNoticeLabel.lineWidth = 0;
            Bounds vMB = NGUIMath.CalculateRelativeWidgetBounds(mContent);
            if (vMB.size.x > 400)
            {
                mNoticeLabel.lineWidth = 400;
                mNoticeLabel.pivot = UIWidget.Pivot.Left;
                vMB = NGUIMath.CalculateRelativeWidgetBounds(mContent);
            }
            // set buttons'`s position and scale
            mCancelBtn.gameObject.SetActive(true);
            // Both buttons are activated before measuring, so their bounds have size even when the
            // layout below hides one of them.
            mOkBtn.gameObject.SetActive(true);
            Bounds vCheckbounds = NGUIMath.CalculateRelativeWidgetBounds(mCheckbox.transform);
            Bounds vOkbounds = NGUIMath.CalculateRelativeWidgetBounds(mOkBtn.transform);
            Bounds vCancelbounds = NGUIMath.CalculateRelativeWidgetBounds(mCancelBtn.transform);
            Vector3 vBGScale = Vector3.zero;
            // Background gets 60 units of margin and at least 480 by 250; e.g. content 300x50, no
            // checkbox and a 40-high OK button give max(480, 360) = 480 by max(250, 50+60+40+0+40
            // = 190) = 250.
            vBGScale.x = Mathf.Max(480, vMB.size.x + 60);
            vBGScale.y = Mathf.Max(250, vMB.size.y + 60 + 40 + vCheckbounds.size.y + vOkbounds.size.y);
            vBGScale.z = 1.0f;
			mBG.transform.localScale = vBGScale;

            float vButtonY = 0;
            Vector3 vBtnPos = Vector3.zero;
            // vButtonY tracks the height used from the bottom; with both buttons at x = -90 and 90
            // and a 40-high OK button, both centres sit at 30+20 = 50 and vButtonY becomes 70.
            if ((mShowFlag & FLAG_OK) != 0 && (mShowFlag & FLAG_CANCEL) != 0)
            {
                mOkBtn.gameObject.SetActive(true);
                vBtnPos = mOkBtn.transform.localPosition;
                vBtnPos.x = -90;
                vBtnPos.y = 30 + vOkbounds.size.y * 0.5f;
                mOkBtn.transform.localPosition = vBtnPos;
                mCancelBtn.gameObject.SetActive(true);
                vBtnPos = mCancelBtn.transform.localPosition;
                vBtnPos.x = 90;
                vBtnPos.y = 30 + vOkbounds.size.y * 0.5f;
                vButtonY = 30 + vOkbounds.size.y;
                mCancelBtn.transform.localPosition = vBtnPos;
            }
            else if ((mShowFlag & FLAG_OK) == FLAG_OK)
            {
                mCancelBtn.gameObject.SetActive(false);
                mOkBtn.gameObject.SetActive(true);
                vBtnPos = mOkBtn.transform.localPosition;
                vBtnPos.y = 30 + vOkbounds.size.y * 0.5f;
                vBtnPos.x = 0;
                vButtonY = 30 + vOkbounds.size.y;
                mOkBtn.transform.localPosition = vBtnPos;
            }
            else if ((mShowFlag & FLAG_CANCEL) == FLAG_CANCEL)
            {
                mCancelBtn.gameObject.SetActive(true);
                mOkBtn.gameObject.SetActive(false);
                vBtnPos = mCancelBtn.transform.localPosition;
                // The lone Cancel button is positioned using the OK button's measured height.
                vBtnPos.y = 30 + vOkbounds.size.y * 0.5f;
                vBtnPos.x = 0;
                vButtonY = 30 + vOkbounds.size.y;
                mCancelBtn.transform.localPosition = vBtnPos;
            }
            else
            {
                // With neither flag set both buttons are hidden and only the 30-unit bottom margin
                // is reserved.
                mCancelBtn.gameObject.SetActive(false);
                mOkBtn.gameObject.SetActive(false);
                vButtonY = 30;
            }
            vBtnPos = mCheckbox.transform.localPosition;
            // The checkbox is stacked 20 units above the buttons only when it measured a non-zero
            // height.
            if (vCheckbounds.size.y > 0)
            {
                vBtnPos.y = vButtonY + 20 + vCheckbounds.size.y * 0.5f;
                vButtonY = vButtonY + 20 + vCheckbounds.size.y;

                mCheckbox.transform.localPosition = vBtnPos;
            }
            Vector3 vPos = mContent.localPosition;
            // Content is centred in the space above the buttons: with a 250-high background and
            // vButtonY 70, y = 70 + 180*0.5 = 160.
            float vYOffset = vBGScale.y - vButtonY;
            vPos.y = vButtonY + vYOffset * 0.5f;
            mContent.localPosition = vPos;
        }

    }
}
