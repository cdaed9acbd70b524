/********************************************************************
	date:	2014/1/6
	filename: 	UIVersionNoticeWindow.cs
	
	purpose:	用户版本更新公告显示界面
*********************************************************************/

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// Version notice window: shows the version change log and offers close and update buttons,
    /// with the update button only forwarding to onUpdate.
    /// </summary>
    public class UIVersionNoticeWindow : UIBaseWindow
    {
        public delegate void OnUpdate();
        /// <summary>
        /// Set by the owner to handle the update button; if left null, the button does nothing.
        /// </summary>
        public OnUpdate onUpdate = null;

        [MethodImpl( MethodImplOptions.NoInlining )]
        public UIVersionNoticeWindow()
        {
            mPrefabName = "UIVersionNoticeWindow";

            // Four page slots, but InitUI fills only slot 0; OnPageChanged ignores slots left
            // null.
            mPages = new GameObject[4];
        }

        #region  UIBaseWindow interface
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            GameObject obj = FindChild("Btn_Close");
            // The prefab must contain Btn_Close, Btn_Update and LabelLog, since each lookup result
            // is used without a null check.
            mBtnClose = obj.GetComponent<UIImageButton>();

            obj = FindChild("Btn_Update");
            mBtnUpdate = obj.GetComponent<UIImageButton>();

			obj = FindChild("LabelLog");
			mLabelLog = obj.GetComponent<UILabel>();

            mPages[0] = FindChild("Page_0");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitUI()
        {
            base.UnInitUI();
        }
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void InitEvent()
        {
            base.InitEvent();
            // Assigning replaces any earlier handler; UnInitEvent resets both to null.
            mBtnClose.mOnClickBtn = OnBtnClose;
            mBtnUpdate.mOnClickBtn = OnBtnUpdate;

        }
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mBtnClose.mOnClickBtn = null;
            mBtnUpdate.mOnClickBtn = null;

        }


		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetUI()
        {
            base.ResetUI();
			ly.DBVersion dbVersion = ly.DBManager.GetInstance().GetDB<DBVersion>();
			if(dbVersion != null)
			{
				string strLogs = "";
				foreach(KeyValuePair<string,string> item in dbVersion.mVersions)
				{
					// Each entry adds its title from mVersionTotals under a [ccff99] color tag,
					// then its text. Key v1 with text fixes and title 1.0 gives [ccff99]1.0 with
					// fixes on the next line. A key missing from mVersionTotals throws
					// KeyNotFoundException.
					strLogs += "[ccff99]" + dbVersion.mVersionTotals[item.Key] + "\r\n" + item.Value + "\r\n";
				}
				mLabelLog.text = strLogs;
			}
			else
			{
				// Without a version table the log is cleared instead of keeping old text.
				mLabelLog.text = "";
			}

        }
        
        #endregion

        #region page interface 


        [MethodImpl( MethodImplOptions.NoInlining )]
        private void OnPage0Changed(bool check)
        {
            OnPageChanged(0, check);
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private void OnPageChanged(int index, bool check)
        {
            // index must be 0 to 3; a null slot is skipped.
            GameObject obj = mPages[index];
            if (obj != null) obj.SetActive(check);
        }

        #endregion


        #region UI Event
        [MethodImpl( MethodImplOptions.NoInlining )]
        private void OnBtnClose()
        {
            // Only hides through the base window; onUpdate is not called.
            Hide();
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private void OnBtnUpdate()
        {
            if (onUpdate != null)
            {
                onUpdate();
            }
        }
        #endregion

        private UIImageButton mBtnClose = null;
        private UIImageButton mBtnUpdate = null;
		private UILabel mLabelLog = null;
        private GameObject[] mPages = null;
    }
}
