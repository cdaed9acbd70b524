/*
 * Lets the player choose an encouragement count from a fixed set and send it to the server after
 * confirming the gold cost. The add and subtract buttons step an index into the set and redraw
 * through ResetUI, which clamps the index. OK shows a confirmation dialog whose callback sends the
 * request and closes the window.
 */
using zenvodor.app.item;
using zenvodor.protocol;
using UnityEngine;
using TextEncode;
using Net;

namespace ly.ui
{
	///<summary>
	///UI菜单窗口
	///</summary>
	public class UICrossEncourageWindow : UIBaseWindow
	{
		UIButton mBtnAdd;
        UIButton mBtnSub;
        UIButton mBtnClose;
        UIButton mBtnOK;
        UILabel mLabelCount;
        /// <summary>
        /// Selectable counts; the gold cost shown in the confirmation is ten times the chosen
        /// count.
        /// </summary>
        int[] mCountSet = new int[] { 1,10, 50, 100 };
        /// <summary>
        /// Index into mCountSet; ResetUI brings it back into range.
        /// </summary>
        int mCurIndex = 0;
		public UICrossEncourageWindow()
		{
            mPrefabName = "UICrossEncourageWindow";
		}
		
		///<summary>
		///控件初始化
		///</summary>
		protected override void InitUI()
		{
			base.InitUI();

            GameObject uiChild = FindChild("ButtonAdd");
            mBtnAdd = uiChild.GetComponent<UIButton>();

            uiChild = FindChild("ButtonSub");
            mBtnSub = uiChild.GetComponent<UIButton>();

            uiChild = FindChild("LabelCount");
            mLabelCount = uiChild.GetComponent<UILabel>();

            uiChild = FindChild("ButtonOK");
            mBtnOK = uiChild.GetComponent<UIButton>();

            uiChild = FindChild("ButtonClose");
            mBtnClose = uiChild.GetComponent<UIButton>();
		}

        ///<summary>
		///初始化窗口事件
		///</summary>
        protected override void InitEvent()
        {
            base.InitEvent();

            mBtnAdd.mOnClickBtn += OnClickAdd;
            mBtnSub.mOnClickBtn += OnClickSub;
            mBtnOK.mOnClickBtn += OnOK;
            mBtnClose.mOnClickBtn += OnCancel;
        }

        ///<summary>
		///反初始化窗口事件
		///</summary>
        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mBtnAdd.mOnClickBtn -= OnClickAdd;
            mBtnSub.mOnClickBtn -= OnClickSub;
            mBtnOK.mOnClickBtn -= OnOK;
            mBtnClose.mOnClickBtn -= OnCancel;
        }

        ///<summary>
		///重置UI
		///</summary>
        protected override void ResetUI()
        {
            base.ResetUI();
            // Clamping here bounds the add and subtract buttons. At the last entry, OnClickAdd
            // raises the index to 4 and this brings it back to 3, so the label stays at 100.
            // Subtracting at index 0 likewise stays at 1.
            mCurIndex = Mathf.Clamp(mCurIndex, 0, mCountSet.Length - 1);
            int count = mCountSet[mCurIndex];
            mLabelCount.text = count.ToString();
        }

        void OnClickAdd()
        {
            mCurIndex++;
            ResetUI();
        }

        void OnClickSub()
        {
            mCurIndex--;
            ResetUI();
        }

        void OnOK()
        {
            // Cost is the count times 10; for example, index 2 gives 50, shown as 500 gold in
            // yellow by the color markup.
            string text = string.Format("确定要消耗[ffff00]{0}金币[-]进行鼓舞吗？", mCountSet[mCurIndex] * 10);
            UIManager.GetInstance().ShowNoticeDlg(text, OnConfirm, null);
        }

        void OnConfirm(System.Object param)
        {
            zenvodor.protocol.c2ss.ReqCrossWarEncourage kMsg = new zenvodor.protocol.c2ss.ReqCrossWarEncourage();
            // Sends the count, not the gold cost.
            kMsg.encourage_count = (uint)mCountSet[mCurIndex];
            NetClient.GetInstance().SendData(kMsg.ToBin());
            Hide();
        }

        void OnCancel()
        {
            Hide();
        }
	}
}
