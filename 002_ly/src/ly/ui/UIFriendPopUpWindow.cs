/*
 * Provides the context popup for a friend entry, built on the common window base and its up to
 * five labelled buttons. InitUI resolves the panel root with its collider and auto-hide component,
 * the background, and the inner table holding Button0 to Button4. Each ShowCommon overload runs
 * the base version and then AdjustPosition, which sizes the background and collider to the button
 * bounds and places the root at the mouse or at the caller. The handlers look up the friend's
 * relation info to request player info, open a whisper or send a removal. Losing selection hides
 * the popup, which is kept rather than destroyed.
 */
using UnityEngine;
using zenvodor.data;
using zenvodor.app.relation;
namespace ly.ui {
    public class UIFriendPopUpWindow : UICommonWindowBase {

        public enum EPopUpType {
            EPT_DOWN,
            EPT_UP,
        }

        public enum EPositionType {
            EP_MOUSE_POSITION,
            EP_CALLER_POSITION,
        }

        //弹出类型
        public EPopUpType PopUpType;

        //弹出位置,默认鼠标位置
        public EPositionType PositionType;

        //当前选择好友的id
        public uint Obj_ID;

        //弹出窗扩展大小
        public int XExtend = 20;
        /// <summary>
        /// XExtend and YExtend pad the measured button bounds in AdjustPosition before that size is
        /// applied to the background and collider.
        /// </summary>
        public int YExtend = 20;

        //弹出框位置
        public Vector3 CallerPos = Vector3.zero;

        //弹出框大小
        public Vector3 CallerSize = Vector3.one;


        //Root
        public Transform Root;
        //Background
        public Transform Background;
        //panel
        public Transform PanelInsider;
        private UITable mTable = null;

        /// <summary>
        /// Resized in AdjustPosition to cover the padded buttons; its width and height also set the
        /// offset when placing at the caller.
        /// </summary>
        private BoxCollider mCollider = null;
        /// <summary>
        /// Its selection callback drives OnHide, so clicking elsewhere closes the popup.
        /// </summary>
        private UIAutoHide mAuto = null;


        public UIFriendPopUpWindow() {
            mPrefabName = "UIFriendPopUpWindow";
        }

        protected override void InitUI() {
            // Kept after Hide so the same instance can be shown again with new buttons.
            mbIsDestroyWhenHide = false;
            //// Root
            Root = mUIObject.transform.Find("Panel");

            if (null != Root) {
                mCollider = Root.GetComponent<BoxCollider>();
                mAuto = Root.GetComponent<UIAutoHide>();
            }

            //// background
            Background = mUIObject.transform.Find("Panel/Background");

            // panel
            PanelInsider = mUIObject.transform.Find("Panel/PanelInsider");
            if (null != PanelInsider) {
                mTable = PanelInsider.GetComponent<UITable>();
            }
            if (null != PanelInsider) {
                // Each of the five buttons and its child label is optional; a missing child leaves
                // that pair unassigned here.
                Transform pTransform = PanelInsider.Find("Button0");
                if (null != pTransform) {
                    Button0 = pTransform.GetComponent<UIImageButton>();
                    Label0 = pTransform.GetComponentInChildren<UILabel>();
                }
                pTransform = PanelInsider.Find("Button1");
                if (null != pTransform) {
                    Button1 = pTransform.GetComponent<UIImageButton>();
                    Label1 = pTransform.GetComponentInChildren<UILabel>();
                }
                pTransform = PanelInsider.Find("Button2");
                if (null != pTransform) {
                    Button2 = pTransform.GetComponent<UIImageButton>();
                    Label2 = pTransform.GetComponentInChildren<UILabel>();
                }
                pTransform = PanelInsider.Find("Button3");
                if (null != pTransform) {
                    Button3 = pTransform.GetComponent<UIImageButton>();
                    Label3 = pTransform.GetComponentInChildren<UILabel>();
                }
                pTransform = PanelInsider.Find("Button4");
                if (null != pTransform) {
                    Button4 = pTransform.GetComponent<UIImageButton>();
                    Label4 = pTransform.GetComponentInChildren<UILabel>();
                }
            }
        }

        protected override void InitEvent() {
            base.InitEvent();
            if (null != mAuto) {
                // Added after the base events and removed in UnInitEvent, keeping registration and
                // removal paired.
                mAuto.OnSelectedCallback += OnHide;
            }
           
        }

        protected override void UnInitUI() {

        }

        protected override void UnInitEvent() {
            base.UnInitEvent();
            if (null != mAuto) {
                mAuto.OnSelectedCallback -= OnHide;
            }

        }

        protected override void ResetVar() {

        }

       

        //失去选中时隐藏本界面
        protected void OnHide(bool sel) {
            // Only a loss of selection hides the popup; gaining selection keeps it open.
            if (!sel) {
                Hide();
            }
           
        }

        protected void AdjustPosition() {
            //调整背景框的大小
            UnityEngine.Bounds pBounds = NGUIMath.CalculateRelativeWidgetBounds(PanelInsider);
            Vector3 size = pBounds.size;
            size.x += XExtend;
            size.y += YExtend;
            if (null != Background) {
                Background.localScale = size;
            }
            if (null != mCollider) {
                mCollider.size = size;
                mCollider.center = new Vector3(size.x / 2, -size.y / 2, 0);
            }
            //调整弹出位置
            if (null != Root) {
                // Mouse placement converts the screen mouse position through the main UI camera
                // and keeps the caller's z, so CallerPos still sets the depth.
                if (EPositionType.EP_MOUSE_POSITION == PositionType) {
                    Vector3 fit = Input.mousePosition;
                    fit = UIManager.GetInstance().UIMain.MainCam.ScreenToWorldPoint(fit); 
                    fit.z = CallerPos.z;
                    Root.position = fit;
                } else if (EPositionType.EP_CALLER_POSITION == PositionType) {
                    Vector3 fit = CallerPos;
                    // Down centers the popup horizontally on the caller, with the panel growing
                    // downward from its origin; up also lifts it by its full height. With a 120x60
                    // collider and root scale 0.5, x moves left by 30 and, for up, y rises by 30.
                    if (UIFriendPopUpWindow.EPopUpType.EPT_DOWN == PopUpType) {
                        fit.x -= mCollider.size.x / 2 * (UIManager.GetInstance().UIMain.Root.transform.localScale.x);
                    } else if (EPopUpType.EPT_UP == PopUpType) {
                        fit.x -= mCollider.size.x / 2 * (UIManager.GetInstance().UIMain.Root.transform.localScale.x);
                        fit.y += mCollider.size.y * (UIManager.GetInstance().UIMain.Root.transform.localScale.y);
                    }
                    fit.z = CallerPos.z;
                    Root.position = fit;
                }
            }
            
        }

        public void PlayerInfomation(System.Object param) {
            // param must be a boxed uint object id, since any other type throws on the cast. Info
            // is requested by name only when the friend's is_online is 1; otherwise message 40 is
            // shown.
            uint id = (uint)param;
            RelationInfoForClient pRelation = RelationManager.GetInstance().GetRelationInfoByObjectID(id);
            if (null != pRelation && pRelation.is_online == 1) {
                ItemManager.SendReqOtherPlayerInfo(pRelation.name);
            } else {
                UINotifyMessageManager.GetInstance().ShowMessage(40);
            }
        }

        public void Chat(System.Object param) {
            uint id = (uint)param;
            RelationInfoForClient pRelation = RelationManager.GetInstance().GetRelationInfoByObjectID(id);
            if (null != pRelation && pRelation.is_online == 1) {
                // Opens a whisper with the friend's id, name and level, under the same online
                // check as PlayerInfomation; nothing happens if the chat window is not found.
                UIChatWindow window = (UIChatWindow)(UIManager.GetInstance().GetWindow("UIChatWindow"));
                if (null != window) {
                    window.WhisperOther(id, pRelation.name, pRelation.level);
                }
            } else {
                UINotifyMessageManager.GetInstance().ShowMessage(40);
            }
        }

        public void DeleteFriend(System.Object param) {
            // Uses Obj_ID rather than param, so Obj_ID must be set before the popup is shown; the
            // popup hides right after sending.
            RelationManager.GetInstance().SendRelationRemove(Obj_ID);
            Hide();
        }

        public override void ShowCommon(string name0, deleOnClickButton call0) {
            base.ShowCommon(name0, call0);
            // Every overload runs AdjustPosition after the base call, so sizing and placement use
            // the panel as the base call left it.
            AdjustPosition();
        }

        public override void ShowCommon(string name0, string name1, deleOnClickButton call0, deleOnClickButton call1) {
            base.ShowCommon(name0, name1, call0, call1);
            AdjustPosition();
        }

        public override void ShowCommon(string name0, string name1, string name2, deleOnClickButton call0, deleOnClickButton call1, deleOnClickButton call2) {
            base.ShowCommon(name0, name1, name2, call0, call1, call2);
            AdjustPosition();
        }

        public override void ShowCommon(string name0, string name1, string name2, string name3, deleOnClickButton call0, deleOnClickButton call1, deleOnClickButton call2, deleOnClickButton call3) {
            base.ShowCommon(name0, name1, name2, name3, call0, call1, call2, call3);
            AdjustPosition();
        }

        public override void ShowCommon(string name0, string name1, string name2, string name3, string name4, deleOnClickButton call0, deleOnClickButton call1, deleOnClickButton call2, deleOnClickButton call3, deleOnClickButton call4) {
            base.ShowCommon(name0, name1, name2, name3, name4, call0, call1, call2, call3, call4);
            AdjustPosition();
        }
    }
}
