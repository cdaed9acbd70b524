/*
 * Drives the 1v1, 2v2 and 3v3 matching window. Each mode button sends a join request and switches
 * its panel into a matching state. Each panel's cancel button sends a leave request and restores
 * that mode's remaining reward count. mMatchState records which mode is pending and blocks further
 * joins until a cancel or ResetUI sets it back to 0. InitUI looks up the controls and layers a
 * chat window in front; InitEvent then wires handlers that UnInitEvent clears again, including the
 * FreeWarManager member-count callback and the actor-info client event. Reward counts are a fixed
 * cap per mode minus the local actor's challenge count, never below zero.
 */
using System.Runtime.CompilerServices;
using ly;
using zenvodor.app.groupdef;
using static zenvodor.protocol.ss2c;
using Net;
using static zenvodor.protocol.c2ss;
using UnityEngine;

namespace ly.ui
{
	public class UIGVGWindow : UIBaseWindow
	{

		private UIImageButton mCloseBtn;
		private UIButton m1v1Btn;
		private UIButton m2v2Btn;
		private UIButton m3v3Btn;
		private UILabel mRemainTimeLabel;
		private UILabel mDescLable;
		private UILabel mDescLable2;
		private UILabel mDescLable3;
		private UILabel mNumLable;
		private UILabel mNumLable2;
		private UILabel mNumLable3;
		private UICheckbox mNearMatchBtn;
		private UIButton mCancelMatchBtn;
		private UIButton mCancelMatchBtn2;
		private UIButton mCancelMatchBtn3;
		private Transform mMatching;
		private Transform mCancelBtn;
		private Transform mCancelBtn2;
		private Transform mCancelBtn3;
		/// <summary>
		/// Matching, the cancel handlers, HideUI and UnInitEvent each destroy and null this
		/// whenever it is set.
		/// </summary>
		private Timer mCountdownTime;
		/// <summary>
		/// 0 when idle; otherwise the Matching type (1, 2 or 3) of the mode waiting for a match.
		/// </summary>
		private short mMatchState;
		private UIChatWindow mChatWnd;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UIGVGWindow(): base()
		{
			mPrefabName = "UIGVGWindow";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitUI() 
		{
			base.InitUI();
			GameObject objUI = FindChild("CloseBtn");
			mCloseBtn = objUI.GetComponent<UIImageButton>();
			m1v1Btn = FindChild("1v1Btn").GetComponent<UIButton>();
			m2v2Btn = FindChild("2v2Btn").GetComponent<UIButton>();
			m3v3Btn = FindChild("3v3Btn").GetComponent<UIButton>();
			mNearMatchBtn = FindChild("NearMatchBtn").GetComponent<UICheckbox>();
			mMatching = FindChild("Matching").transform;
			mRemainTimeLabel = mMatching.FindChild("Info/RemainTimeLabel").GetComponent<UILabel>();
			mDescLable = mMatching.FindChild("Info/Desc").GetComponent<UILabel>();
			mDescLable2 = mMatching.FindChild("Info2/Desc").GetComponent<UILabel>();
			mDescLable3 = mMatching.FindChild("Info3/Desc").GetComponent<UILabel>();
			mNumLable = mMatching.FindChild("Info/Label").GetComponent<UILabel>();
			mNumLable2 = mMatching.FindChild("Info2/Label").GetComponent<UILabel>();
			mNumLable3 = mMatching.FindChild("Info3/Label").GetComponent<UILabel>();
			// The paths must match the prefab hierarchy. Each cancel button is fetched twice: as a
			// Transform for showing and hiding, and as a UIButton for its click handler.
			mCancelBtn = mMatching.FindChild("Info/CancelMatchBtn").transform;
			mCancelBtn2 = mMatching.FindChild("Info2/CancelMatchBtn").transform;
			mCancelBtn3 = mMatching.FindChild("Info3/CancelMatchBtn").transform;
			mCancelMatchBtn = mMatching.FindChild("Info/CancelMatchBtn").GetComponent<UIButton>();
			mCancelMatchBtn2 = mMatching.FindChild("Info2/CancelMatchBtn").GetComponent<UIButton>();
			mCancelMatchBtn3 = mMatching.FindChild("Info3/CancelMatchBtn").GetComponent<UIButton>();
			mMatchState = 0;

			// The chat window is placed one unit lower in z than this window, with its button at
			// fixed (20, 10, -2) and its panel at z -15. If creation returns null, the window runs
			// without chat.
			mChatWnd = (UIChatWindow)UIManager.GetInstance().CreateWindow("UIChatWindow");
			if(mChatWnd != null)
			{
				float fParamZ = mUIObject.transform.localPosition.z;
				Vector3 pos = mChatWnd.UIObject.transform.localPosition;
				pos.z = fParamZ - 1.0f;
				mChatWnd.UIObject.transform.localPosition = pos;
				
				Transform trans = mChatWnd.FindChild("ChatBtnPos").transform;
				pos = trans.localPosition;
				pos.x = 20.0f;
				pos.y = 10.0f;
				pos.z = -2.0f;
				trans.localPosition = pos;
				
				trans = mChatWnd.FindChild("ChatWindow").transform;
				pos = trans.localPosition;
				pos.z = -15f;
				trans.localPosition = pos;
				mChatWnd.Show();

				mChatWnd.SetChatNoticeVisible(false);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void UnInitUI()
		{
			base.UnInitUI();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitEvent()
		{
			base.InitEvent();
			// Every handler set here is cleared in UnInitEvent. The FreeWarManager += must stay
			// paired with its -=, or the manager keeps calling into a closed window.
			mCloseBtn.mOnClickBtn = OnClickCloseBtn;
			m1v1Btn.mOnClickBtn = OnClick1v1Btn;
			m2v2Btn.mOnClickBtn = OnClick2v2Btn;
			m3v3Btn.mOnClickBtn = OnClick3v3Btn;
			mNearMatchBtn.onStateChange = OnNearChkStateChange;
			mCancelMatchBtn.mOnClickBtn = OnClickCancelMatchBtn;
			mCancelMatchBtn2.mOnClickBtn = OnClickCancelMatchBtn2;
			mCancelMatchBtn3.mOnClickBtn = OnClickCancelMatchBtn3;
			FreeWarManager.GetInstance().OnMemberCountCallback += OnMemberCountCallback;
			ClientEventMgr clientEvent = ClientEventMgr.GetInstance();
			clientEvent.SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void UnInitEvent()
		{
			base.UnInitEvent();
			// Any countdown still held is destroyed on teardown, as in HideUI.
			if (mCountdownTime != null) {
				mCountdownTime.Destroy ();
				mCountdownTime = null;
			}
			mCloseBtn.mOnClickBtn = null;
			m1v1Btn.mOnClickBtn = null;
			m2v2Btn.mOnClickBtn = null;
			m3v3Btn.mOnClickBtn = null;
			mCancelMatchBtn.mOnClickBtn = null;
			mCancelMatchBtn2.mOnClickBtn = null;
			mCancelMatchBtn3.mOnClickBtn = null;
			mNearMatchBtn.onStateChange = null;
			FreeWarManager.GetInstance().OnMemberCountCallback -= OnMemberCountCallback;
			ClientEventMgr clientEvent = ClientEventMgr.GetInstance();
			clientEvent.UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnMemberCountCallback()
		{
			// The maximum count selects the panel: 2 goes to the first, 4 to the second, 6 to the
			// third, and any other value updates nothing. For example, 3 members of 4 shows "3/4"
			// on the second panel.
			byte memberCount = FreeWarManager.GetInstance().mMemberCount;
			byte maxMemberCount = FreeWarManager.GetInstance().mMaxMemberCount;
			string descText = string.Format("{0}/{1}", memberCount, maxMemberCount);
			if (maxMemberCount == 2)
				mDescLable.text = descText;
			else if (maxMemberCount == 4)
				mDescLable2.text = descText;
			else if (maxMemberCount == 6)
				mDescLable3.text = descText;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnActorInfoUpdate(CEventBaseArgs kArgs)
		{
			// Each mode's remaining rewards are its cap minus challenges used, floored at 0. With
			// 12 1v1 challenges the first label shows 38; with 55 it shows 0. ResetUI and the
			// cancel handlers repeat the same caps of 50, 20 and 10.
			byte rewardNum = 0;
			if(50 > DBActor.LocalActorInfo.gvg_1v1_challenge_times)
			{
				rewardNum = (byte)(50 - DBActor.LocalActorInfo.gvg_1v1_challenge_times);
			}
			
			byte rewardNum2 = 0;
			if(20 > DBActor.LocalActorInfo.gvg_2v2_challenge_times)
			{
				rewardNum2 = (byte)(20 - DBActor.LocalActorInfo.gvg_2v2_challenge_times);
			}
			
			byte rewardNum3 = 0;
			if(10 > DBActor.LocalActorInfo.gvg_3v3_challenge_times)
			{
				rewardNum3 = (byte)(10 - DBActor.LocalActorInfo.gvg_3v3_challenge_times);
			}

			mNumLable.text = rewardNum.ToString();
			mNumLable2.text = rewardNum2.ToString();
			mNumLable3.text = rewardNum3.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ResetUI()
		{
			base.ResetUI();

			// Reopening the window clears any pending matching state, so the mode buttons accept a
			// join again.
			mMatchState = 0;
			byte rewardNum = 0;
			if(50 > DBActor.LocalActorInfo.gvg_1v1_challenge_times)
			{
				rewardNum = (byte)(50 - DBActor.LocalActorInfo.gvg_1v1_challenge_times);
			}
			
			byte rewardNum2 = 0;
			if(20 > DBActor.LocalActorInfo.gvg_2v2_challenge_times)
			{
				rewardNum2 = (byte)(20 - DBActor.LocalActorInfo.gvg_2v2_challenge_times);
			}
			
			byte rewardNum3 = 0;
			if(10 > DBActor.LocalActorInfo.gvg_3v3_challenge_times)
			{
				rewardNum3 = (byte)(10 - DBActor.LocalActorInfo.gvg_3v3_challenge_times);
			}

			mNumLable.text = rewardNum.ToString();
			mNumLable2.text = rewardNum2.ToString();
			mNumLable3.text = rewardNum3.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ResetVar()
		{
			base.ResetVar();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void HideUI()
		{
			base.HideUI();
			if (mCountdownTime != null) {
				mCountdownTime.Destroy ();
				mCountdownTime = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Matching(int type)
		{
			// An earlier countdown is discarded before a new match starts.
			if(mCountdownTime != null)
			{
				mCountdownTime.Destroy();
				mCountdownTime = null;
			}

			// Types outside 1 to 3 only hide the time label and leave mMatchState unchanged.
			mRemainTimeLabel.enabled = false;
			if(type == 1)
			{
				mMatchState = 1;
				mNumLable.text = "正在匹配中...";
				UIManager.GetInstance().UIMain.ShowUIObjEx(mCancelBtn.gameObject, true, 0.0f);
			}
			else if(type == 2)
			{
				mMatchState = 2;
				mNumLable2.text = "正在匹配中...";
				UIManager.GetInstance().UIMain.ShowUIObjEx(mCancelBtn2.gameObject, true, 0.0f);
			}
			else if(type == 3)
			{
				mMatchState = 3;
				mNumLable3.text = "正在匹配中...";
				UIManager.GetInstance().UIMain.ShowUIObjEx(mCancelBtn3.gameObject, true, 0.0f);
			}
		}

		#region
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClickCloseBtn()
		{
			// Leaves by switching back to the last city through that city's portal, using a new
			// PortalData with ID 0 whose goto_hole is the portal's ID. If the city has no portal,
			// the click does nothing.
			uint lastCityID = Game.GetInstance().LastCityID;
			DBMap db = DBManager.GetInstance().GetDB<DBMap>();
			DBMap.City city = db.GetCity(lastCityID);
			DBMap.PortalData portal = city.GetCityPortal();
			if(portal != null)
			{
				DBMap.PortalData pd = new DBMap.PortalData();
				pd.ID = 0;
				pd.goto_hole = portal.ID;
				Game.GetInstance().SwitchMap(lastCityID, pd);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClick1v1Btn()
		{
			// A pending match in any mode blocks a new join.
			if(mMatchState > 0)
			{
				//正在匹配中
				return;
			}

			ReqPVPGroupJoin req = new ReqPVPGroupJoin();
			// The request's pvp_type counts from 0 while the Matching type counts from 1, so 1v1
			// sends 0 and calls Matching(1).
			req.pvp_type = 0;
			NetClient.GetInstance().SendData(req.ToBin());
			Matching(1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClick2v2Btn()
		{
			if(mMatchState > 0)
			{
				//正在匹配中
				return;
			}

			ReqPVPGroupJoin req = new ReqPVPGroupJoin();
			// 2v2 sends pvp_type 1 and puts the second panel into its matching state.
			req.pvp_type = 1;
			NetClient.GetInstance().SendData(req.ToBin());
			Matching(2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClick3v3Btn()
		{
			if(mMatchState > 0)
			{
				//正在匹配中
				return;
			}

			ReqPVPGroupJoin req = new ReqPVPGroupJoin();
			req.pvp_type = 2;
			NetClient.GetInstance().SendData(req.ToBin());
			Matching(3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClickCancelMatchBtn()
		{
			if(mCountdownTime != null)
			{
				mCountdownTime.Destroy();
				mCountdownTime = null;
			}
			// Resetting to 0 lets the mode buttons send a new join. The leave request carries no
			// mode, so all three cancel handlers send the same message.
			mMatchState = 0;
			ReqGroupleave req = new ReqGroupleave();
			NetClient.GetInstance().SendData(req.ToBin());
			// The description goes back to its reward caption and the number label to the
			// recomputed remaining rewards, replacing the text Matching wrote.
			mDescLable.text = "奖励次数";
			byte rewardNum = 0;
			if(50 > DBActor.LocalActorInfo.gvg_1v1_challenge_times)
			{
				rewardNum = (byte)(50 - DBActor.LocalActorInfo.gvg_1v1_challenge_times);
			}
			mNumLable.text = rewardNum.ToString();
			UIManager.GetInstance().UIMain.ShowUIObjEx(mCancelBtn.gameObject, false, 0.0f);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClickCancelMatchBtn2()
		{
			if(mCountdownTime != null)
			{
				mCountdownTime.Destroy();
				mCountdownTime = null;
			}
			mMatchState = 0;
			ReqGroupleave req = new ReqGroupleave();
			NetClient.GetInstance().SendData(req.ToBin());
			mDescLable2.text = "奖励次数";
            byte rewardNum2 = 0;
			if(20 > DBActor.LocalActorInfo.gvg_2v2_challenge_times)
			{
				rewardNum2 = (byte)(20 - DBActor.LocalActorInfo.gvg_2v2_challenge_times);
			}
			mNumLable2.text = rewardNum2.ToString();
			// Same flow as the first cancel handler, applied to the second panel with a cap of 20.
			UIManager.GetInstance().UIMain.ShowUIObjEx(mCancelBtn2.gameObject, false, 0.0f);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnClickCancelMatchBtn3()
		{
			if(mCountdownTime != null)
			{
				mCountdownTime.Destroy();
				mCountdownTime = null;
			}
			mMatchState = 0;
			ReqGroupleave req = new ReqGroupleave();
			NetClient.GetInstance().SendData(req.ToBin());
			mDescLable3.text = "奖励次数";
			byte rewardNum3 = 0;
			if(10 > DBActor.LocalActorInfo.gvg_3v3_challenge_times)
			{
				rewardNum3 = (byte)(10 - DBActor.LocalActorInfo.gvg_3v3_challenge_times);
			}
			// Third panel, with a cap of 10.
			mNumLable3.text = rewardNum3.ToString();
			UIManager.GetInstance().UIMain.ShowUIObjEx(mCancelBtn3.gameObject, false, 0.0f);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnNearChkStateChange(bool isCheck)
		{
			// A request is sent on every state change; no field of it is set from isCheck.
			ReqPVPUpdateNearbyStatus reqNearbyStatus = new ReqPVPUpdateNearbyStatus();
			NetClient.GetInstance().SendData(reqNearbyStatus.ToBin());
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTimeUpdate(float fRemainTime)
		{
			// Divides by 1000 and rounds up, so 2500 shows 3 and 1 shows 1. The label reads 0 only
			// once the remaining value is no longer positive.
			int iRemainSecond = Mathf.CeilToInt(fRemainTime / 1000);
			mRemainTimeLabel.text = iRemainSecond.ToString();
			
			// Time is up.
			if (iRemainSecond == 0)
			{
				// On timeout only the first panel's description changes. The matching area is
				// hidden and a leave request is sent, but mMatchState is not reset here.
				mDescLable.text = "匹配失败...";
				UIManager.GetInstance().UIMain.ShowUIObjEx(mMatching.gameObject, false, 1.0f);

				ReqGroupleave req = new ReqGroupleave();
				NetClient.GetInstance().SendData(req.ToBin());
			}
		}

		#endregion
	}
}
