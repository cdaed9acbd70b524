/*
 * Runs the team creation dialog. It binds its buttons and text inputs from the prefab hierarchy,
 * checks the typed team name before sending a create request, and reacts to two team manager
 * notifications. InitEvent and UnInitEvent add and remove the same click and manager handlers, so
 * the two must stay paired. Cancelling makes the team list window the main map's current child. A
 * create notification closes this window and makes the team window the main map's current child.
 */
using UnityEngine;
using System;
using System.Text;

namespace ly.ui
{
    public class UITeamCreateWindow : UIBaseWindow
    {
        public UIImageButton mCreateBtn;
        public UIImageButton mCancelBtn;
        public UIInput mNameInput;
        public UIInput mInfoInput;

        public UITeamCreateWindow()
        {
            // Only sets the prefab name; the widgets are bound later, in InitUI.
            mPrefabName = "UITeamCreateWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();

            // Each widget is looked up by its path under Panel. A missing child leaves its field
            // null, which is why every later use of these fields is guarded.
            Transform t = mUIObject.transform.Find("Panel/ButtonCreate");
            if (null != t)
            {
                mCreateBtn = t.GetComponent<UIImageButton>();
            }

            t = mUIObject.transform.Find("Panel/ButtonCancel");
            if (null != t)
            {
                mCancelBtn = t.GetComponent<UIImageButton>();
            }

            t = mUIObject.transform.Find("Panel/Input_TeamName");
            if (null != t)
            {
                mNameInput = t.GetComponent<UIInput>();
            }

            t = mUIObject.transform.Find("Panel/Input_TeamInfo");
            if (null != t)
            {
                mInfoInput = t.GetComponent<UIInput>();
            }
        }

        protected override void InitEvent()
        {
            if (null != mCreateBtn)
            {
                mCreateBtn.mOnClickBtn += OnClickCreateButton;
            }

            if (null != mCancelBtn)
            {
                mCancelBtn.mOnClickBtn += OnClickCanceButton;
            }
            // The manager handlers are added without any guard and removed in UnInitEvent. Because
            // the manager is a singleton, a window left subscribed would keep receiving create and
            // hide callbacks.
            TeamManager.GetInstance().OnNotifyTeamCreateCallback += OnNotifyTeamCreateCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback += HideTeamLikeWindowCallback;
        }

        protected override void UnInitUI()
        {

        }

        protected override void UnInitEvent()
        {
            if (null != mCreateBtn)
            {
                mCreateBtn.mOnClickBtn -= OnClickCreateButton;
            }

            if (null != mCancelBtn)
            {
                mCancelBtn.mOnClickBtn -= OnClickCanceButton;
            }
            TeamManager.GetInstance().OnNotifyTeamCreateCallback -= OnNotifyTeamCreateCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback -= HideTeamLikeWindowCallback;
        }

        protected override void ResetVar()
        {
            if (null != mNameInput)
            {
                // Clears only the name field's selection; any text already typed is kept.
                mNameInput.selected = false;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: name byte length, then character
        /// level, then forbidden keywords. Only a name that passes all three is sent.
        /// </summary>
        protected void OnClickCreateButton()
        {
            if (null != mNameInput)
            {
                string strInput = mNameInput.text.Trim();
                System.Text.Encoding defEncoding = Encoding.UTF8;
                // Length is counted in UTF-8 bytes of the trimmed text, not in characters, and
                // must be between 4 and 18. Example: two Chinese characters are 6 bytes and pass,
                // "abc" is 3 bytes and fails, and seven Chinese characters are 21 bytes and fail.
                var bytes = defEncoding.GetBytes(strInput);
                if (bytes.Length < 4 || bytes.Length > zenvodor.app.team.TeamDef.MAX_TEAM_NAME_LENGTH)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(86u);
                    return;
                }

                // The local character must be at least level 20 (MIN_TEAM_LEVEL_LIMIT).
                if (DBActor.LocalActorInfo.level < zenvodor.app.team.TeamDef.MIN_TEAM_LEVEL_LIMIT)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage(85u);
                    return;
                }

                if (!DBManager.GetInstance().GetDB<DBForbiddenKeyword>().IsStringVaild(strInput))
                {
                    UIManager.GetInstance().ShowNoticeDlg("战队名字非法，请重新输入");
                    return;
                }
                TeamManager.SendReqTeamCreate(mNameInput.text);
            }
        }
        /// <summary>
        /// Registered with the team manager so that the manager can close this window from outside.
        /// </summary>
        private void HideTeamLikeWindowCallback()
        {
            Hide();
        }

        protected void OnClickCanceButton()
        {
           // If either window is missing, this window is only hidden. Otherwise the list window
           // becomes the main map's current child, and its reference back to a create window is
           // cleared before this one hides.
           UITeamListWindow mNoTeamListWindow = (UITeamListWindow)UIManager.GetInstance().CreateWindow("UITeamListWindow");
            UIMainmapWindow mainmapWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (mainmapWindow != null && mNoTeamListWindow != null)
            {
                mainmapWindow.SetCurChildWnd(mNoTeamListWindow);
                mNoTeamListWindow.mTeamCreateWindow = null;
                Hide();
            }
            else
                Hide();
        }

        /// <summary>
        /// Runs when the manager reports a created team. This window hides first and message 85 is
        /// shown. The team window is then shown as the main map's child, but only if both windows
        /// can be obtained.
        /// </summary>
        protected void OnNotifyTeamCreateCallback()
        {
            Hide();
            UINotifyMessageManager.GetInstance().ShowMessage(85u);
            UIMainmapWindow mainmapWindow = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            UITeamWindow window = (UITeamWindow)UIManager.GetInstance().CreateWindow("UITeamWindow");
            if (mainmapWindow != null && window != null)
            {
                mainmapWindow.SetCurChildWnd(window);
                window.Show();
            }
        }
    }
}
