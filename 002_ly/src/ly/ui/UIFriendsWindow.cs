/*
 * Builds and maintains a scrollable friends list. InitUI finds the buttons and the table panel by
 * hierarchy path. InitEvent wires button clicks, subscribes to RelationManager's list, add, remove
 * and update callbacks, and then requests the relation list. Each relation callback goes through
 * AddOrUpdateOneFriend, which creates one row per object id from a prefab or refreshes the
 * existing row, and then the UITable is repositioned. mFriendsList maps each object id to its row
 * labels and stays in step with the rows under the table. Clicking a row opens one shared pop-up
 * window, placed from the row's position and size.
 */
using System.Collections.Generic;
using UnityEngine;
using zenvodor.app.relation;

namespace ly.ui
{
    public class UIFriendsWindow : UIBaseWindow
    {
        /// <summary>
        /// Resources path of the row prefab; it is loaded on first need and cached in
        /// FriendItemObject.
        /// </summary>
        public static string ItemPrefab = "UI/UIFriendItem";
        /// <summary>
        /// Base name for each row's root object; AddOrUpdateOneFriend appends "a" for online
        /// friends and "b" for offline ones, so the two states differ by name.
        /// </summary>
        public static string ItemRootName = "FriendItem";
        /// <summary>
        /// Per-row widget references, looked up once when the row is created so later updates need
        /// no hierarchy search.
        /// </summary>
        public class FriendLabels
        {
            public Transform    Root;
            public UILabel      Name;
            public UILabel      Level;
            public UILabel      Vocation;
            public UICheckbox   Checkbox;
        };
        public Color ColorOnLine = new Color(1.0f, 1.0f, 1.0f);
        public Color ColorOffLine = new Color(0.3f, 0.3f, 0.3f);
        
        public UIImageButton ButtonClose;
        public UIImageButton ButtonAddFriend;
        public UIImageButton ButtonAutoAddFriend;
        public UIImageButton ButtonShare;
        
        /// <summary>
        /// The Table transform that parents every row; it is also each row's drag target and the
        /// radio-button root of each row's checkbox.
        /// </summary>
        private Transform mFriendPanel;
        private UIMyScrollPanel mScrollPanel;
        private UITable mTable;
        /// <summary>
        /// Maps a relation's object id to its row. An id has at most one row, which lets add,
        /// update and list refresh share one code path.
        /// </summary>
        private Dictionary<uint, FriendLabels> mFriendsList = new Dictionary<uint, FriendLabels>();
        
        /// <summary>
        /// Created on the first row click and reused for every later click.
        /// </summary>
        private UIFriendPopUpWindow mPopUpWindow;

        /// <summary>
        /// Cached prefab asset; null until the first row is created.
        /// </summary>
        private Object FriendItemObject;
        
        public UIFriendsWindow()
        {
            mPrefabName = "UIFriendsWindow";
        }

        /// <summary>
        /// Looks up child widgets by fixed hierarchy paths. A path that is not found leaves that
        /// field unchanged, and InitEvent skips any button that is still null.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            Transform trans;

            trans = mUIObject.transform.Find("Panel/ButtonClose");
            if (null != trans)
            {
                ButtonClose = trans.GetComponent<UIImageButton>();
            }

            trans = mUIObject.transform.Find("Panel/PanelInside/ButtonAddFriend");
            if (null != trans)
            {
                ButtonAddFriend = trans.GetComponent<UIImageButton>();
            }
            
            trans = mUIObject.transform.Find("Panel/PanelInside/ButtonAutoAddFriend");
            if (null != trans)
            {
                ButtonAutoAddFriend = trans.GetComponent<UIImageButton>();
            }

            mFriendPanel = mUIObject.transform.Find("Panel/PanelInside/PanelView/Table");
            if (null != mFriendPanel)
            {
                mScrollPanel = mFriendPanel.GetComponent<UIMyScrollPanel>();
                mTable = mFriendPanel.GetComponent<UITable>();
            }

            trans = mUIObject.transform.Find("Panel/PanelInside/ButtonShare");
            if (null != trans)
            {
                ButtonShare = trans.GetComponent<UIImageButton>();
            }
            // On platforms without sharing, the share button is hidden and the two remaining
            // buttons move to x = 100 (add) and x = -100 (auto add), so they sit evenly on either
            // side.
            if (Game.GetInstance().IsNoSharePlatform())
            {
                Vector3 pos;
                
                pos = ButtonAddFriend.transform.localPosition;
                pos.x = 100;
                ButtonAddFriend.transform.localPosition = pos;
                
                pos = ButtonAutoAddFriend.transform.localPosition;
                pos.x = -100;
                ButtonAutoAddFriend.transform.localPosition = pos;

                ButtonShare.gameObject.SetActive(false);
            }
            else
            {
                ButtonShare.gameObject.SetActive(true);
            }
        }
     
        /// <summary>
        /// Subscribes to the relation callbacks before sending the list request, so the handler is
        /// already registered when RelationListCallback fires for the reply. Each += here has a
        /// matching -= in UnInitEvent; keep them paired so that a torn-down window stops receiving
        /// relation events.
        /// </summary>
        protected override void InitEvent()
        {
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn += OnClickCloseButton;
            }
            
            if (null != ButtonAddFriend)
            {
                ButtonAddFriend.mOnClickBtn += OnClickAddFriendButton;
            }
            
            if (null != ButtonAutoAddFriend)
            {
                ButtonAutoAddFriend.mOnClickBtn += OnClickAutoAddFriendButton;
            }

            if (null != ButtonShare)
            {
                ButtonShare.mOnClickBtn += OnClickShareButton;
            }
            
            RelationManager.GetInstance().RelationListCallback += OnRelationList;
            RelationManager.GetInstance().RelationAddCallback += OnRelationAdd;
            RelationManager.GetInstance().RelationRemoveCallback += OnRelationRemove;
            RelationManager.GetInstance().RelationUpdateCallback += OnRelationUpdate;
            RelationManager.GetInstance().SendRequestRelationList();
        }

        protected override void UnInitUI()
        {

        }

        protected override void UnInitEvent()
        {
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn -= OnClickCloseButton;
            }
            
            if (null != ButtonAddFriend)
            {
                ButtonAddFriend.mOnClickBtn -= OnClickAddFriendButton;
            }
            
            if (null != ButtonAutoAddFriend)
            {
                ButtonAutoAddFriend.mOnClickBtn -= OnClickAutoAddFriendButton;
            }

            if (null != ButtonShare)
            {
                ButtonShare.mOnClickBtn -= OnClickShareButton;
            }
            
            RelationManager.GetInstance().RelationListCallback -= OnRelationList;
            RelationManager.GetInstance().RelationAddCallback -= OnRelationAdd;
            RelationManager.GetInstance().RelationRemoveCallback -= OnRelationRemove;
            RelationManager.GetInstance().RelationUpdateCallback -= OnRelationUpdate;
        }

        /// <summary>
        /// Rebuilds rows from RelationManager's current data without sending a new request;
        /// existing rows are updated in place, not duplicated.
        /// </summary>
        protected override void ResetVar()
        {
            OnRelationList();
        }

        protected void OnClickCloseButton()
        {
            this.Hide();
        }
 
        /// <summary>
        /// Reuses the add-friend window if it already exists. A newly created window is attached as
        /// a child of the main map window, but only when the main map window exists.
        /// </summary>
        protected void OnClickAddFriendButton()
        {
            UIMainmapWindow ui_mainmap = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            UIBaseWindow ui_window = UIManager.GetInstance().GetWindow("UIFriendAddWindow");
            if (ui_window == null)
            {
                ui_window = UIManager.GetInstance().CreateWindow("UIFriendAddWindow");
                if (ui_mainmap != null)
                {
                    ui_mainmap.AddChildWindow(ui_window);
                }
            }
            if (ui_window != null)
            {
                ui_window.Show();
            }
        }

        protected void OnClickAutoAddFriendButton()
        {
            RelationManager.GetInstance().SendRelationAutoAdd();
        }

        /// <summary>
        /// A press that ended a drag also arrives here. HasDraged filters it out, so scrolling the
        /// list does not open the pop-up.
        /// </summary>
        protected void OnClickItem(UIMyDragObject caller)
        {
            if (caller.HasDraged == true)
            {
                return;
            }

            if (mPopUpWindow == null)
            {
                UIMainmapWindow ui_mainmap = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
                mPopUpWindow = (UIFriendPopUpWindow)UIManager.GetInstance().GetWindowWhenNullCreate("UIFriendPopUpWindow");
                if (ui_mainmap != null)
                {
                    ui_mainmap.AddChildWindow(mPopUpWindow);
                }
            }
            
            // Gives the pop-up the object id it acts on (both baseParam and Obj_ID), plus the
            // clicked row's world position and size, so it can open below the row at the mouse
            // position. The three labels pair in order with the three pop-up actions.
            if (mPopUpWindow != null)
            {
                mPopUpWindow.PositionType = UIFriendPopUpWindow.EPositionType.EP_MOUSE_POSITION;
                mPopUpWindow.PopUpType = UIFriendPopUpWindow.EPopUpType.EPT_DOWN;
                mPopUpWindow.baseParam = caller.Param.id;
                mPopUpWindow.Obj_ID = caller.Param.id;
                mPopUpWindow.CallerPos = caller.transform.position;
                mPopUpWindow.CallerSize = caller.Size;
                mPopUpWindow.ShowCommon("玩家信息",
                                        "删除好友",
                                        "私聊",
                                        mPopUpWindow.PlayerInfomation,
                                        mPopUpWindow.DeleteFriend,
                                        mPopUpWindow.Chat);
            }
        }
        
        /// <summary>
        /// Null info, such as an id that RelationManager cannot find, is ignored. An unknown id
        /// instantiates the prefab, makes sure it has a UIMyDragObject tagged with the id and this
        /// window's click handler, and stores its labels. A known id reuses its row. Both paths
        /// then write the text and re-parent the row.
        /// </summary>
        protected void AddOrUpdateOneFriend(RelationInfoForClient info)
        {
            if (info == null)
            {
                return;
            }
            
            FriendLabels friend = null;
            
            Transform trans = null;
            if(!mFriendsList.ContainsKey(info.obj_id))
            {
                if (null == FriendItemObject)
                {
                   FriendItemObject = Resources.Load(ItemPrefab);
                }
                
                if (null != FriendItemObject)
                {
                    
                    GameObject newobj = (GameObject)GameObject.Instantiate(FriendItemObject);
                    if (null != newobj)
                    {
                        trans = newobj.transform;
                        UIMyDragObject drag = trans.GetComponent<UIMyDragObject>();
                        if (null == drag)
                        {
                            drag = newobj.AddComponent<UIMyDragObject>();
                        }
                        drag.Target = mFriendPanel;
                        drag.Param.id = info.obj_id;
                        drag.OnClickCallBack = this.OnClickItem;
                        friend = new FriendLabels();
                        friend.Root = trans;
                        friend.Name = trans.Find("LabelName").GetComponent<UILabel>();
                        friend.Level = trans.Find("LabelLevel").GetComponent<UILabel>();
                        friend.Vocation = trans.Find("LabelVocation").GetComponent<UILabel>();
                        friend.Checkbox = trans.GetComponent<UICheckbox>();
                        if (null != friend.Checkbox)
                        {
                            friend.Checkbox.radioButtonRoot = mFriendPanel;
                        }
                        mFriendsList.Add(info.obj_id, friend);
                    }
                }
            }
            else
            {
                friend = mFriendsList[info.obj_id];
                trans = mFriendsList[info.obj_id].Root;
            }
            
            // Only is_online equal to exactly 1 counts as online; any other value, for example 0
            // or 2, takes the offline branch. Offline text is wrapped in an NGUI color tag that
            // "[-]" closes.
            if (1 == info.is_online)
            {
                friend.Root.name = ItemRootName + "a";
                friend.Name.text = info.name;
                friend.Level.text = info.level.ToString();
                friend.Vocation.text = ItemManager.GetVocationName((byte)info.vocation_type);
            }
            else
            {
                friend.Root.name = ItemRootName + "b";
                friend.Name.text = "[5c5c5c]" + info.name + "[-]";
                friend.Level.text = "[5c5c5c]" + info.level.ToString() + "[-]";
                friend.Vocation.text = "[5c5c5c]" + ItemManager.GetVocationName((byte)info.vocation_type) + "[-]";
            }
            
            // Re-parenting can change the local transform, so position is reset to (0, 0, -2) and
            // scale to one. Every caller then runs mTable.Reposition to arrange the rows.
            trans.parent = mFriendPanel;
            
            Vector3 pt = new Vector3(0, 0, -2);
            trans.localPosition = pt;
            trans.localScale = Vector3.one;
        }

        /// <summary>
        /// Adds or refreshes a row for every relation RelationManager holds. Rows whose ids are no
        /// longer in that dictionary are left alone here; only OnRelationRemove deletes rows.
        /// </summary>
        protected void OnRelationList()
        {
            Dictionary<uint, RelationInfoForClient> info_list = RelationManager.GetInstance().GetAllRelations();
            foreach (var info in info_list.Values)
            {
                AddOrUpdateOneFriend(info);
            }
            if (null != mTable)
            {
                mTable.Reposition();
            }
        }
        
        /// <summary>
        /// Follows the same row path as an update, and also hides any open pop-up, whose stored
        /// CallerPos was taken from the layout before this Reposition.
        /// </summary>
        protected void OnRelationAdd(uint obj_id)
        {
            RelationInfoForClient info = RelationManager.GetInstance().GetRelationInfoByObjectID(obj_id);
            AddOrUpdateOneFriend(info);
            if (null != mTable)
            {
                mTable.Reposition();
            }
            if (mPopUpWindow != null && mPopUpWindow.IsShow)
            {
                mPopUpWindow.Hide();
            }
        }
        
        /// <summary>
        /// An unknown id skips straight to the relayout. The row is deactivated and unparented
        /// before Destroy, because Unity destroys objects at the end of the frame; without these
        /// steps the table would still treat the row as a child during this Reposition.
        /// </summary>
        protected void OnRelationRemove(uint obj_id)
        {
            if(mFriendsList.ContainsKey(obj_id))
            {
                FriendLabels friend = mFriendsList[obj_id];
                if (null != friend && null != friend.Root)
                {
                    friend.Root.gameObject.SetActive(false);
                    friend.Root.parent = null;
                    Object.Destroy(friend.Root.gameObject);
                }
                mFriendsList.Remove(obj_id);
            }
            if (null != mTable)
            {
                mTable.Reposition();
            }
        }

        /// <summary>
        /// Same as OnRelationAdd except that an open pop-up stays open. An update for an id that
        /// has no row yet creates the row.
        /// </summary>
        protected void OnRelationUpdate(uint obj_id)
        {
            RelationInfoForClient info = RelationManager.GetInstance().GetRelationInfoByObjectID(obj_id);
            AddOrUpdateOneFriend(info);
            if (null != mTable)
            {
                mTable.Reposition();
            }
        }

        /// <summary>
        /// Opens the share window through the main map window.
        /// </summary>
        protected void OnClickShareButton()
        {
            UIMainmapWindow ui_mainmap = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            ui_mainmap.OnOpenShareWindow();
        }
    }
}
