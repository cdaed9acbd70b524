/*
 * Asks how many godhood chips to spend on fostering the godhood that Caller points to, and sends
 * that request. ResetVar caches the player's base info and shows the chip total. The left and
 * right buttons step the number typed in LabelInput down to no less than zero and up to no more
 * than the cached chip count. OK checks the number and then sends it together with Caller's group
 * and index.
 */
namespace ly.ui
{
    using System;
    using zenvodor.app.godhood;
    using UnityEngine;

    public class UIGodhoodFosterWindow : UIBaseWindow
    {
        /// <summary>
        /// Set to a fresh object in the constructor, so OnClickOKButton's null check passes even
        /// before a caller is assigned; its group and index become the request target.
        /// </summary>
        public UIMyDragObject Caller;
        public UIImageButton ButtonOK;
        public UIImageButton ButtonCancel;
        public UIImageButton ButtonLeft;
        public UIImageButton ButtonRight;
        public UIInput InputNum;
        public UILabel LabelInput;
        public UILabel LabelChip;
        /// <summary>
        /// Cached by ResetVar and read by OnClickRightButton as the upper bound, so ResetVar must
        /// run before the right button is used.
        /// </summary>
        private GodhoodBaseInfo mGodBaseInfo;

        public UIGodhoodFosterWindow()
        {
            this.Caller = new UIMyDragObject();
            this.mPrefabName = "UIGodhoodFosterWindow";
        }

        protected override void InitEvent()
        {
            if (null != this.ButtonOK)
            {
                this.ButtonOK.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Combine(this.ButtonOK.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickOKButton));
            }
            if (null != this.ButtonCancel)
            {
                this.ButtonCancel.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Combine(this.ButtonCancel.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCancelButton));
            }
            if (null != this.ButtonLeft)
            {
                this.ButtonLeft.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Combine(this.ButtonLeft.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickLeftButton));
            }
            if (null != this.ButtonRight)
            {
                this.ButtonRight.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Combine(this.ButtonRight.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickRightButton));
            }
        }

        protected override void InitUI()
        {
            Transform transform = base.mUIObject.transform.Find("Panel/ButtonCancel");
            if (null != transform)
            {
                this.ButtonCancel = transform.GetComponent<UIImageButton>();
            }
            transform = base.mUIObject.transform.Find("Panel/ButtonOK");
            if (null != transform)
            {
                this.ButtonOK = transform.GetComponent<UIImageButton>();
            }
            transform = base.mUIObject.transform.Find("Panel/ButtonLeft");
            if (null != transform)
            {
                this.ButtonLeft = transform.GetComponent<UIImageButton>();
            }
            transform = base.mUIObject.transform.Find("Panel/ButtonRight");
            if (null != transform)
            {
                this.ButtonRight = transform.GetComponent<UIImageButton>();
            }
            transform = base.mUIObject.transform.Find("Panel/Input");
            if (null != transform)
            {
                this.InputNum = transform.GetComponent<UIInput>();
                // The count is read from this child label's text rather than from the input
                // component.
                this.LabelInput = transform.GetComponentInChildren<UILabel>();
            }
            transform = base.mUIObject.transform.Find("Panel/LabelChip");
            if (null != transform)
            {
                this.LabelChip = transform.GetComponent<UILabel>();
            }
        }

        protected void OnClickCancelButton()
        {
            base.Hide();
        }

        protected void OnClickLeftButton()
        {
            int result = 0;
            if (null != this.LabelInput)
            {
                // Text that does not parse leaves result at 0, so a blank or non-numeric entry
                // counts as zero.
                int.TryParse(this.LabelInput.text, out result);
            }
            // Example: "0" becomes -1 and is clamped back to 0, so the count never goes below
            // zero.
            result--;
            if (result < 0)
            {
                result = 0;
            }
            if (null != this.LabelInput)
            {
                this.LabelInput.text = result.ToString();
            }
        }

        protected void OnClickOKButton()
        {
            if (null != this.Caller)
            {
                int result = 0;
                if (null != this.LabelInput)
                {
                    int.TryParse(this.LabelInput.text, out result);
                }
                // Zero or a negative count is refused with a message and nothing is sent.
                if (result <= 0)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(0x12);
                }
                else
                {
                    GodhoodBaseInfo godhoodBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
                    // When no base info is available, this upper check is skipped and the count is
                    // sent unchecked.
                    if ((godhoodBaseInfo != null) && (result > godhoodBaseInfo.godhood_chip_count))
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(0x16);
                    }
                    else
                    {
                        // The index is narrowed to a byte for the request, and the window closes
                        // only after a request has been sent.
                        GodhoodManager.SendReqChipFosterGodhood(this.Caller.Param.group, (byte) this.Caller.Param.index, (uint) result);
                        base.Hide();
                    }
                }
            }
        }

        protected void OnClickRightButton()
        {
            int result = 0;
            if (null != this.LabelInput)
            {
                int.TryParse(this.LabelInput.text, out result);
            }
            result++;
            // Example: with 5 chips, "5" becomes 6 and is clamped back to 5, so stepping up stops
            // at the player's chip total.
            if (result > this.mGodBaseInfo.godhood_chip_count)
            {
                result = (int) this.mGodBaseInfo.godhood_chip_count;
            }
            if (null != this.LabelInput)
            {
                this.LabelInput.text = result.ToString();
            }
        }

        protected override void ResetVar()
        {
            this.mGodBaseInfo = GodhoodManager.GetInstance().GetGodhoodBaseInfo();
            if (null != this.LabelChip)
            {
                this.LabelChip.text = string.Format("碎片数量 {0}", this.mGodBaseInfo.godhood_chip_count);
            }
        }

        protected override void UnInitEvent()
        {
            if (null != this.ButtonOK)
            {
                this.ButtonOK.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Remove(this.ButtonOK.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickOKButton));
            }
            if (null != this.ButtonCancel)
            {
                this.ButtonCancel.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Remove(this.ButtonCancel.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickCancelButton));
            }
            if (null != this.ButtonLeft)
            {
                this.ButtonLeft.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Remove(this.ButtonLeft.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickLeftButton));
            }
            if (null != this.ButtonRight)
            {
                this.ButtonRight.mOnClickBtn = (UIImageButton.OnClickBtn) Delegate.Remove(this.ButtonRight.mOnClickBtn, new UIImageButton.OnClickBtn(this.OnClickRightButton));
            }
        }

        protected override void UnInitUI()
        {
        }
    }
}
