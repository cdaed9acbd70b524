/*
 * Shows the first-charge offer panel over the main map. ResetVar hides the main map window and
 * turns off the chat window's switch button. UnLoadRes shows the main map again and re-enables its
 * first-charge button. The charge button shows the main map and hands off to its pay handler, and
 * the close button hides this panel. Item clicks open the shared prop popup next to the clicked
 * item.
 */
using UnityEngine;
using System;
using zenvodor.data;
using ly;
 

namespace ly.ui {
    public class UIFirstChargeWindow : UIBaseWindow {
        //----------------------------------property---------------------------//
        //控件
        public UIImageButton ButtonCharge;
        /// <summary>
        /// Allocated with four empty slots in the constructor, the same number as COUNT.
        /// </summary>
        public ItemManager.ItemElem[] mItems;

        public const int COUNT = 4;
        public const UInt32 ID = 14001;

        /// <summary>
        /// Multiplies the clicked item's size in OnClickItem, so the popup lines up when this panel
        /// is drawn at a scale other than one.
        /// </summary>
        public Vector3 scale = Vector3.one;

        //关闭
        public UIImageButton ButtonClose;

        public UIFirstChargeWindow() {
            mPrefabName = "UIFirstChargeWindow";
            mItems = new ItemManager.ItemElem[4];
        }

        protected override void InitUI() {
            base.InitUI();

            mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
            mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;

            //充值
            Transform pTransform = mUIObject.transform.Find("ButtonEvent");
            // The charge button lives under the child named ButtonEvent; if that child is missing,
            // ButtonCharge stays null and InitEvent skips it.
            if (pTransform != null) {
                ButtonCharge = pTransform.GetComponent<UIImageButton>();
            }

            pTransform = mUIObject.transform.Find("ButtonClose");
            if (pTransform != null) {
                ButtonClose = pTransform.GetComponent<UIImageButton>();
            }


        }
        protected override void InitEvent() {
            if (null != ButtonCharge) {
                ButtonCharge.mOnClickBtn += OnClickChargeButton;
            }

            if (null != ButtonClose) {
                ButtonClose.mOnClickBtn += OnClickCloseButton;
            }
        }
        protected override void UnInitUI() {
        }
        /// <summary>
        /// Removes exactly the handlers InitEvent added, behind the same null checks, so a missing
        /// button is skipped both ways.
        /// </summary>
        protected override void UnInitEvent() {
            if (null != ButtonCharge) {
                ButtonCharge.mOnClickBtn -= OnClickChargeButton;
            }

            if (null != ButtonClose) {
                ButtonClose.mOnClickBtn -= OnClickCloseButton;
            }
        }

        public override void UnLoadRes() {
            base.UnLoadRes();

            // Undoes what ResetVar did to the main map by showing it and turning its first-charge
            // button back on; the cast throws if the window registered under that name is another
            // type.
            UIMainmapWindow pWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

            if (pWindow != null) {
                pWindow.Show();
                pWindow.mButtonFirstCharge.gameObject.SetActive(true);
            }
            


        }

        protected override void ResetVar() {
            // Hides the main map and the chat window's switch button so this panel stands alone;
            // each window is skipped if the manager returns null.
            UIMainmapWindow pWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (pWindow != null) {
                pWindow.Hide();
            }

            UIChatWindow pChatWindow = (UIChatWindow)UIManager.GetInstance().GetWindow("UIChatWindow");
            if (pChatWindow != null) {
                pChatWindow.mSwitchChatBtn.gameObject.SetActive(false);

            }
         
        }

        protected void OnClickChargeButton() {
            // Shows the main map first and then calls its pay handler, so payment starts from the
            // main map; if the main map is not found, nothing happens and this panel stays open.
            UIMainmapWindow pWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (pWindow != null) {
                pWindow.Show();

                pWindow.OnClickPayBtn();
            }

        }

        protected void OnClickItem(UIMyDragObject caller) {
            // An id of 0 marks an empty slot, so no popup opens for it.
            if (caller.Param.id == 0) {
                return;
            }

            UIPropPopUpDlg pWindow = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            pWindow.CallerPos = caller.transform.position;
            pWindow.CallerSize = caller.Size;

            // A 64x64 item with scale (1.5, 1.5) gives the popup a 96x96 caller size.
            pWindow.CallerSize.x *= scale.x;
            pWindow.CallerSize.y *= scale.y;

            pWindow.baseParam = caller.Param;
            // The popup gets group 0 and index 0 with the item's id, while the full parameter goes
            // into baseParam.
            pWindow.Param.group = 0;
            pWindow.Param.id = caller.Param.id;
            pWindow.Param.index = 0;
            pWindow.ShowCommon();
        }
       

        protected void OnClickCloseButton() {
            Hide();
        }
    
       
    
       
    }
}
