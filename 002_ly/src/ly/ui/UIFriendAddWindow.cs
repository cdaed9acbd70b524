/*
 * Lets the player type a name and send a friend request for it. InitUI finds the input, its label
 * and the OK and Cancel buttons, and InitEvent wires both buttons. OK sends a relation-add request
 * of friend type with the label's text, and Cancel hides the window. ResetVar clears the label so
 * the field starts empty.
 */
using UnityEngine;
using zenvodor.data;
namespace ly.ui {
    //好友系统加好友界面
    public class UIFriendAddWindow : UIBaseWindow {
        //name's input
        public UIInput InputName;
        //name
        public UILabel LabelName;
        //ok
        public UIImageButton ButtonOK;
        //cancel
        public UIImageButton ButtonCancel;

        public UIFriendAddWindow() {
            mPrefabName = "UIFriendAddWindow";
        }


        protected override void InitUI() {

            //init input
            Transform pTransform = mUIObject.transform.Find("Panel/Input");
            if (null != pTransform) {
                // The label is taken from the input's children, and its text, not the input's, is
                // what OK sends.
                LabelName = pTransform.GetComponentInChildren<UILabel>();
                InputName = pTransform.GetComponent<UIInput>();
            }

            //init button
            pTransform = mUIObject.transform.Find("Panel/ButtonOK");
            if (null != pTransform) {
                ButtonOK = pTransform.GetComponent<UIImageButton>();
            }
            pTransform = mUIObject.transform.Find("Panel/ButtonCancel");
            if (null != pTransform) {
                ButtonCancel = pTransform.GetComponent<UIImageButton>();
            }
            // Compares width to height against 4:3 without dividing. For 1920x1080, 5760 > 4320,
            // so the window is scaled to 1.22. For 1024x768, 3072 equals 3072, so the scale stays
            // one.
            if (Screen.width * 3 > Screen.height * 4) {
                //不小心选了个16：10，只好做特殊处理了
                Vector3 Scale = new Vector3(1.22f, 1.22f, 1.22f);
                mUIObject.transform.localScale = Scale;
            }
        }

        protected override void InitEvent() {
            if (null != ButtonOK) {
                ButtonOK.mOnClickBtn += OnClickOKButton;
            }
            if (null != ButtonCancel) {
                ButtonCancel.mOnClickBtn += OnClickCancelButton;
            }
        }

        protected override void UnInitUI() {

        }

        protected override void UnInitEvent() {
            if (null != ButtonOK) {
                ButtonOK.mOnClickBtn -= OnClickOKButton;
            }
            if (null != ButtonCancel) {
                ButtonCancel.mOnClickBtn -= OnClickCancelButton;
            }
        }

        protected override void ResetVar() {
            if (null != LabelName) {
                LabelName.text = "";
            }
        }



        //点击了OK按钮
        protected void OnClickOKButton() {
            // The window stays open after sending; if the label was not found, nothing is sent.
            if (null != LabelName) {
                RelationManager.GetInstance().SendRelationAdd(LabelName.text, 0, zenvodor.app.relation.RelatoinType.RELATION_TYPE_FRIEND);
            }
           
        }

        //点击了cancel按钮
        protected void OnClickCancelButton() {
            Hide();
        }
       

    }
}
