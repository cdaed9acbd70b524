/*
 * Runs the in-instance battle HUD. InitUI finds the buttons and effect sprites once, InitEvent
 * wires the click handlers and client events, and ResetUI rebuilds the per-instance state each
 * time the window resets. ResetUI restores the saved control and skill panel positions, fills the
 * skill shortcut buttons, and decides whether the trust button, combo guides, chat window and
 * level label appear. Clicks and events mostly restart short sprite animations that hide
 * themselves when they finish, or drive the countdown timer. A drag button toggles a
 * layout-editing mode; on leaving it, the panel positions are clamped to the screen and saved to
 * GlobalSettings.
 */
using static Actor;
using Net;
using System;
using System.Collections.Generic;
using zenvodor.app.scene;
using zenvodor.protocol;
using static zenvodor.protocol.c2ss;
using UnityEngine;

namespace ly.ui
{
	/// <summary>
	/// 副本主面板
	/// </summary>
	class UIInstanceWindow : UIBaseWindow
	{		
		/// <summary>
		/// 控件间缩放系数，仅在Update中效果有效
		/// </summary>
		const float SCloseFactor = 0.85f;
		/// <summary>
		/// 摇杆区域参数，用于限制控制面板位置，仅宽屏情况使用
		/// </summary>
		const float SJoystickLeft = 0.02f;
		const float SJoystickTop = 1.0f;
		/// <summary>
		/// ConstrainPanelArea uses this as the far edge of the allowed area, as a fraction of the
		/// virtual screen width. At 1920x1080 the virtual width is about 1212.4, so the control
		/// panel may reach x ≈ 1188.2 and the skill panel may reach x ≈ -1188.2.
		/// </summary>
		const float SJoystickRight = 0.98f;
		const float SJoystickBottom = 0.02f;

		#region 窗口控件
		UIButton mExitInstanceBtn = null;
		UIButton mTrustBtn = null;
		UIButton mAttackBtn = null;
		UIButton mJmpBtn = null;
		UIButton mRock1Btn = null;
		UIButton mRock2Btn = null;
		UIButton mSkill1Btn = null;
		UIButton mSkill2Btn = null;
		UIButton mSkill3Btn = null;
		UIButton mDragBtn = null;
		/// <summary>
		/// Each button effect is a "Sprite" child paired with its UISpriteAnimation. Playing an
		/// effect activates the child, resets the animation, enables it and sets a finish callback;
		/// the callback disables both again.
		/// </summary>
		UISpriteAnimation mAttackBtnScale = null;
		UISpriteAnimation mJumpBtnScale = null;
		UISpriteAnimation mRock1BtnScale = null;
		UISpriteAnimation mRock2BtnScale = null;
		GameObject mAttackBtnSprite = null;
		GameObject mJumpBtnSprite = null;
		GameObject mRock1BtnSprite = null;
		GameObject mRock2BtnSprite = null;

		UISpriteAnimation mSkill1BtnScale = null;
		UISpriteAnimation mSkill2BtnScale = null;
		UISpriteAnimation mSkill3BtnScale = null;
		GameObject mSkill1BtnSprite = null;
		GameObject mSkill2BtnSprite = null;
		GameObject mSkill3BtnSprite = null;

		/// <summary>
		/// Combo-trail sprites, matched by GameObject name against the rollname values that
		/// DBCommandList returns for a skill in OnRockSkillSuccess.
		/// </summary>
		GameObject BtnRoll11Sprite = null;
		GameObject BtnRoll12Sprite = null;
		GameObject BtnRoll21Sprite = null;
		GameObject BtnRoll22Sprite = null;
		GameObject BtnRoll31Sprite = null;
		GameObject BtnRoll32Sprite = null;
		GameObject BtnRoll41Sprite = null;
		GameObject BtnRoll42Sprite = null;
		GameObject BtnRoll51Sprite = null;
		GameObject BtnRoll52Sprite = null;
		GameObject BtnRoll53Sprite = null;
		UISpriteAnimation BtnRoll11Scale = null;
		UISpriteAnimation BtnRoll12Scale = null;
		UISpriteAnimation BtnRoll21Scale = null;
		UISpriteAnimation BtnRoll22Scale = null;
		UISpriteAnimation BtnRoll31Scale = null;
		UISpriteAnimation BtnRoll32Scale = null;
		UISpriteAnimation BtnRoll41Scale = null;
		UISpriteAnimation BtnRoll42Scale = null;
		UISpriteAnimation BtnRoll51Scale = null;
		UISpriteAnimation BtnRoll52Scale = null;
		UISpriteAnimation BtnRoll53Scale = null;
		/// <summary>
		/// Countdown label inside mRemainTimeObj. ResetUI hides it, OnInstStart starts it, and
		/// OnInstPause and OnInstResume act on it only while its object is active.
		/// </summary>
		UITimerHMS mRemainTimeLabel = null;
		#endregion

		/// <summary>
		/// Ordered as jump, Rock1, Rock2; InitUI fills it, and the wide-screen layout moves these
		/// three together.
		/// </summary>
		UIButton[] mAllRockBtn = new UIButton[3];
		/// <summary>
		/// Skill shortcut buttons in slot order. ResetUI rewrites each button's Param to the
		/// shortcut index it shows, so the slot and the shortcut can differ.
		/// </summary>
		UIButton[] mAllSkillBtn = new UIButton[3];
		GameObject mReadyGo = null;
		GameObject mGoNotice = null;
		GameObject mFighting = null;
		GameObject mLowSignle = null;
		/// <summary>
		/// Parent objects that the layout editor drags. Their localPosition is the value saved to
		/// and restored from GlobalSettings, and ConstrainPanelArea clamps it.
		/// </summary>
		GameObject mPanelSkillParent = null;
		GameObject mPanelControlParent = null;
		/// <summary>
		/// Inner panels. The edit mode shakes them with a TweenPosition, and SetControlPanelVisible
		/// toggles them; their local transform is reset to identity when editing ends.
		/// </summary>
		GameObject mPanelSkill = null;
		GameObject mPanelControl = null;
		GameObject mControlGuideBtn = null;
		/// <summary>
		/// Combo-attack guides for three specific PVE instances. ResetUI turns them on, and a
		/// successful combo in OnRockSkillSuccess turns them off.
		/// </summary>
		GameObject mComboAttackGuide0 = null;
		GameObject mComboAttackGuide1 = null;
		GameObject mComboAttackGuide2 = null;

		GameObject mRemainTimeObj = null;

		GameObject mFStatusBar0 = null;
		GameObject mEStatusBar0 = null;

		//关卡等级
		GameObject mkLevelNumRoot = null;
		/// <summary>
		/// 经验拾取表现预设
		/// </summary>
		GameObject mkSpritePickedEffectTemplate = null;
		/// <summary>
		/// Animation on the optional exp-pickup template. ShowExpPickedEffect restarts it, and it
		/// stays null if the template child is missing.
		/// </summary>
		UISpriteAnimation mkSpriteAnimaExpPicked = null;
		/// <summary>
		/// 显示当前关卡等级
		/// </summary>
		UILabel mkLabelLevelNum = null;

		/// <summary>
		/// Visibility counter for the control and skill panels. The panels are shown while it is
		/// &gt;= 0 and hidden once it drops below 0; InitUI sets it to 0.
		/// </summary>
		int mPanelSkillShowRef = 0;

		/// <summary>
		/// Non-zero shortcut skill IDs in the order they were placed on the buttons. Its Count is
		/// also the next free button slot.
		/// </summary>
		List<uint> skillIdList;
		/// <summary>
		/// True while layout-editing mode is on; OnClickDragBtn flips it, and ResetUI clears it.
		/// </summary>
		bool mInDrag = false;

		/// <summary>
		/// Chat window created only when the trust button is shown. It stays null otherwise, so
		/// every use checks for null.
		/// </summary>
		UIChatWindow mChatWnd = null;
		#region 生命周期函数

		public UIInstanceWindow()
			: base()
		{

			//资源
			mPrefabName = "UIInstanceWindow";
			
		}

		#region UI
		protected override void InitUI()
		{
			base.InitUI();

			// With no loaded UI object none of the children below can be found, so setup stops
			// here.
			if (null == mUIObject)
			{
				return;
			}
			// Resets the panel-visibility counter so the first hide in SetControlPanelVisible
			// takes it to -1 and hides the panels.
			mPanelSkillShowRef = 0;

			mDragBtn = FindChild("DragBtn").GetComponent<UIButton>();
			mControlGuideBtn = FindChild("ControlGuideBtn");
			mGoNotice = FindChild("GoNotice");
			mFighting = FindChild("Fighting");
			mLowSignle = FindChild("LowSigale");

			mPanelSkillParent = FindChild("PanelSkillParent");
			mPanelControlParent = FindChild("PanelControlParent");
			GameObject lkMoneyPickedPosObj = FindChild("MoneyPickPos");
			// Hands the money pickup anchor to DropEntityManager, so pickup icons fly toward this
			// HUD position.
			DropEntityManager.GetInstance().PlayIconPos = lkMoneyPickedPosObj;
			Transform lkTemp = lkMoneyPickedPosObj.transform.Find("SpritePickedEffectTemplate");
			// The exp-pickup template is optional; when it is absent the field stays null and
			// ShowExpPickedEffect does nothing.
			if(lkTemp != null)
			{
				mkSpritePickedEffectTemplate = lkTemp.gameObject;
				mkSpritePickedEffectTemplate.SetActive(false);
				mkSpriteAnimaExpPicked = mkSpritePickedEffectTemplate.GetComponent<UISpriteAnimation>();
			}
			mPanelSkill = FindChild("PanelSkill");
			mPanelControl = FindChild("PanelControl");

			GameObject lkFriendPanel = FindChild("PanelFriend");
			GameObject lkEnemyPanel = FindChild("PanelEnemy");

			lkEnemyPanel.SetActive(false);
			lkFriendPanel.SetActive(false);
			GameObject lkExitInstanceBtnObj = FindChild("ExitInstanceBtn");
			mExitInstanceBtn = lkExitInstanceBtnObj.GetComponent<UIButton>();
			mTrustBtn = FindChild("TrustBtn").GetComponent<UIButton>();

			// The local lkExitInstanceBtnObj is reused as a scratch variable for every child
			// looked up from here on, not only the exit button.
			lkExitInstanceBtnObj = FindChild("Rock1Btn");
			mRock1Btn = lkExitInstanceBtnObj.GetComponent<UIButton>();
			// Param identifies the button to shared handlers; the skill buttons' Params are set
			// again in ResetUI.
			mRock1Btn.Param = (object)0;
			lkExitInstanceBtnObj = FindChild("Rock2Btn");
			mRock2Btn = lkExitInstanceBtnObj.GetComponent<UIButton>();
			mRock2Btn.Param = (object)1;
			mJmpBtn = FindChild("JumpBtn").GetComponent<UIButton>();
			mAllRockBtn[0] = mJmpBtn;
			mAllRockBtn[1] = mRock1Btn;
			mAllRockBtn[2] = mRock2Btn;

			lkExitInstanceBtnObj = FindChild("Skill1Btn");
			mSkill1Btn = lkExitInstanceBtnObj.GetComponent<UIButton>();
			mSkill1Btn.Param = (object)0;
			lkExitInstanceBtnObj = FindChild("Skill2Btn");
			mSkill2Btn = lkExitInstanceBtnObj.GetComponent<UIButton>();
			mSkill2Btn.Param = (object)1;
			lkExitInstanceBtnObj = FindChild("Skill3Btn");
			mSkill3Btn = lkExitInstanceBtnObj.GetComponent<UIButton>();
			mSkill3Btn.Param = (object)2;

			// The eleven roll sprites are looked up by the same names that OnRockSkillSuccess
			// compares against.
			lkExitInstanceBtnObj = FindChild("SpriteRoll11");
			BtnRoll11Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll11Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll12");
			BtnRoll12Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll12Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll21");
			BtnRoll21Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll21Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll22");
			BtnRoll22Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll22Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll31");
			BtnRoll31Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll31Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll32");
			BtnRoll32Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll32Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll41");
			BtnRoll41Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll41Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll42");
			BtnRoll42Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll42Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll51");
			BtnRoll51Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll51Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll52");
			BtnRoll52Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll52Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();
			lkExitInstanceBtnObj = FindChild("SpriteRoll53");
			BtnRoll53Sprite = lkExitInstanceBtnObj.gameObject;
			BtnRoll53Scale = lkExitInstanceBtnObj.GetComponent<UISpriteAnimation>();

			mAllSkillBtn[0] = mSkill1Btn;
			mAllSkillBtn[1] = mSkill2Btn;
			mAllSkillBtn[2] = mSkill3Btn;


			mReadyGo = FindChild("ReadyAnimation").gameObject;

			mRemainTimeObj = FindChild("RemainTimeObj");
			mRemainTimeLabel = mRemainTimeObj.transform.FindChild("RemainTimeLabel").GetComponent<UITimerHMS>();
			mComboAttackGuide0 = FindChild("ComboAttackGuide0").gameObject;
			// Every combo guide starts hidden; ResetUI decides which one, if any, to show.
			mComboAttackGuide0.SetActive(false);
			mComboAttackGuide1 = FindChild("ComboAttackGuide1").gameObject;
			mComboAttackGuide1.SetActive(false);
			mComboAttackGuide2 = FindChild("ComboAttackGuide2").gameObject;
			mComboAttackGuide2.SetActive(false);

			mkLevelNumRoot = FindChild("LevelNumRoot").gameObject;
			mkLabelLevelNum = mkLevelNumRoot.transform.Find("LabelLevelNum").GetComponent<UILabel>();
			GameObject lkJoystick = FindChild("UIJoystick");
			UIJoystick lkJoystickComp = lkJoystick.GetComponent<UIJoystick>();
			// Registers this window's joystick as the game's active joystick.
			Game.GetInstance().Joystick = lkJoystickComp;
			skillIdList = new List<uint>();

			mFStatusBar0 = FindChild("FStatusBar0");
			mEStatusBar0 = FindChild("EStatusBar0");
			GameObject lkAttackBtnObj = FindChild("AttackBtn");
			mAttackBtn = lkAttackBtnObj.GetComponent<UIButton>();
			//宽屏情况下，由于控件较多，从右下角开始摆是放不下的，按钮布局想绕过屏幕损失的空白区域
			#region 宽屏布局调整
			if (ly.Maths.Util.IsWideScreen())
				{
					//===================================
					{
						// One list is reused for every batch and cleared after each CloseToObject
						// call, so each batch moves only its own objects.
						List<GameObject> lkRockBtns = new List<GameObject>();
						foreach (var k in mAllRockBtn)
						{
							lkRockBtns.Add(k.gameObject);
						}
						CloseToObject(lkRockBtns.ToArray(), lkAttackBtnObj, SCloseFactor);
						lkRockBtns.Clear();

						//连击指引
						for (int i = 0; i < mComboAttackGuide0.transform.childCount; i++)
						{
							Transform trans = mComboAttackGuide0.transform.GetChild(i);
							if (trans.name == "Pointer")
							{
								lkRockBtns.Add(trans.gameObject);
							}
						}
						CloseToObject(lkRockBtns.ToArray(), lkAttackBtnObj, SCloseFactor);
						lkRockBtns.Clear();
						for (int i = 0; i < mComboAttackGuide1.transform.childCount; i++)
						{
							Transform trans = mComboAttackGuide1.transform.GetChild(i);
							if (trans.name == "Pointer")
							{
								lkRockBtns.Add(trans.gameObject);
							}
						}
						CloseToObject(lkRockBtns.ToArray(), lkAttackBtnObj, SCloseFactor);
						lkRockBtns.Clear();
						for (int i = 0; i < mComboAttackGuide2.transform.childCount; i++)
						{
							Transform trans = mComboAttackGuide2.transform.GetChild(i);
							if (trans.name == "Pointer")
							{
								lkRockBtns.Add(trans.gameObject);
							}
						}
						CloseToObject(lkRockBtns.ToArray(), lkAttackBtnObj, SCloseFactor);
						lkRockBtns.Clear();


						//skill
						foreach (var k in mAllSkillBtn)
						{
							lkRockBtns.Add(k.gameObject);
						}
						// Skill buttons are pulled toward the joystick instead of the attack
						// button.
						CloseToObject(lkRockBtns.ToArray(), lkJoystick, SCloseFactor);
						lkRockBtns.Clear();

					}
					//===================================
				}
			#endregion

			#region 挂载特效动画
			// The press effects live on a "Sprite" child of each button; Find is called twice,
			// once for the GameObject and once for its animation.
			mAttackBtnSprite = lkAttackBtnObj.transform.Find("Sprite").gameObject;
			mAttackBtnScale = lkAttackBtnObj.transform.Find("Sprite").GetComponent<UISpriteAnimation>();

			mJumpBtnSprite = mJmpBtn.gameObject.transform.Find("Sprite").gameObject;
			mJumpBtnScale = mJmpBtn.gameObject.transform.Find("Sprite").GetComponent<UISpriteAnimation>();

			mRock1BtnSprite = mRock1Btn.gameObject.transform.Find("Sprite").gameObject;
			mRock1BtnScale = mRock1Btn.gameObject.transform.Find("Sprite").GetComponent<UISpriteAnimation>();

			mRock2BtnSprite = mRock2Btn.gameObject.transform.Find("Sprite").gameObject;
			mRock2BtnScale = mRock2Btn.gameObject.transform.Find("Sprite").GetComponent<UISpriteAnimation>();

			mSkill1BtnSprite = mSkill1Btn.gameObject.transform.Find("Sprite").gameObject;
			mSkill1BtnScale = mSkill1Btn.gameObject.transform.Find("Sprite").GetComponent<UISpriteAnimation>();

			mSkill2BtnSprite = mSkill2Btn.gameObject.transform.Find("Sprite").gameObject;
			mSkill2BtnScale = mSkill2Btn.gameObject.transform.Find("Sprite").GetComponent<UISpriteAnimation>();

			mSkill3BtnSprite = mSkill3Btn.gameObject.transform.Find("Sprite").gameObject;
			mSkill3BtnScale = mSkill3Btn.gameObject.transform.Find("Sprite").GetComponent<UISpriteAnimation>();
			#endregion
			mbIsDestroyWhenHide = false;

		}

		/// <summary>
		/// 把一堆物件向指定物件靠拢一定量，采用GameObject而不是Transform是因为后者无法获取父偏移值。
		/// </summary>
		/// <param name="kObjects">靠拢物件</param>
		/// <param name="kSrcObj">靠拢目标物件</param>
		/// <param name="fCloseFactor">靠拢比例</param>
		void CloseToObject(GameObject[] kObjects, GameObject kSrcObj, float fCloseFactor)
		{
			//统一设置Z为0好计算
			Vector3 lkSrcPos = kSrcObj.transform.position;
			lkSrcPos.z = 0;
			foreach(var k in kObjects)
			{
				Vector3 lkObjPos = k.transform.position;
				lkObjPos.z = 0;
				// Lerp runs from the source to the object, so a factor of 1 leaves the object in
				// place and 0 puts it on the target.
				Vector3 lkDstPos = Vector3.Lerp(lkSrcPos, lkObjPos, fCloseFactor);
				lkDstPos.z = k.transform.position.z;
				k.transform.position = lkDstPos;
			}

		}

		protected override void UnInitUI()
		{
			base.UnInitUI();
		}
		#endregion

		#region UI Event
		protected override void InitEvent()
		{
			base.InitEvent();

			mExitInstanceBtn.mOnClickBtn = OnClickExitBtn;
			mTrustBtn.mOnClickBtn = OnClickTrustBtn;
			// The skill buttons use the Ex callback, which passes the clicked button, so one
			// handler can read its Param.
			mSkill1Btn.mOnClickBtnEx = OnClickSkillBtn;
			mSkill2Btn.mOnClickBtnEx = OnClickSkillBtn;
			mSkill3Btn.mOnClickBtnEx = OnClickSkillBtn;
			mDragBtn.mOnClickBtn = OnClickDragBtn;
			// Each subscription is matched by an unsubscribe in UnInitEvent with the same handler,
			// so a window that is set up again does not get duplicate callbacks.
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GONOTICEUPDATE, OnGoNoticeUpdate);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PVEINST_START, OnInstStart);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PVEINST_PAUSE, OnInstPause);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PVEINST_RESUME, OnInstResume);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GUIDEPROCESSUPDATE, OnGuideProcessUpdate);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_SUCCESS, OnRockSkillSuccess);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_TRAIL, OnUpdateTrail);
		}

		protected override void UnInitEvent()
		{
			base.UnInitEvent();
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GONOTICEUPDATE, OnGoNoticeUpdate);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PVEINST_START, OnInstStart);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PVEINST_PAUSE, OnInstPause);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PVEINST_RESUME, OnInstResume);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GUIDEPROCESSUPDATE, OnGuideProcessUpdate);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_SUCCESS, OnRockSkillSuccess);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_TRAIL, OnUpdateTrail);
			mExitInstanceBtn.mOnClickBtn = null;
			mTrustBtn.mOnClickBtn = null;
			mSkill1Btn.mOnClickBtnEx = null;
			mSkill2Btn.mOnClickBtnEx = null;
			mSkill3Btn.mOnClickBtnEx = null;
			mDragBtn.mOnClickBtn = null;
		}
		/// <summary>
		/// Returns true for the challenge, arena, camp-war, guild-war and cross-war rule types; in
		/// those types ResetUI hides all three skill shortcut buttons.
		/// </summary>
		bool IsSkillShortCutInvisiable(InstanceRuleType eType)
		{
			bool Result = false;
			switch (eType)
			{
				case InstanceRuleType.IRT_CHALLENGE:
				case InstanceRuleType.IRT_ARENA:
				case InstanceRuleType.IRT_CAMP_WAR:
				case InstanceRuleType.IRT_GUILD_WAR:
				case InstanceRuleType.IRT_CROSS_WAR:
					Result = true;
					break;
			}
			return Result;
		}
		#endregion

		protected override void ResetUI()
		{
			base.ResetUI();
			
			mInDrag = false;
			//重置控制面板位置
			string lkCtrlPos = GlobalSettings.GetInstance().ControlPanelPos;
			// Saved positions are stored as "x,y" text, as written by OnClickDragBtn with two
			// decimals. If a part fails to parse, TryParse leaves that coordinate at 0; with fewer
			// than two parts the panel goes to its origin.
			string[] lkCtrlPoses = lkCtrlPos.Split(',');
			if (lkCtrlPoses.GetLength(0) >= 2)
			{
				float lfCtrlPosX;
				float lfCtrlPosY;
				float.TryParse(lkCtrlPoses[0],out lfCtrlPosX); 
				float.TryParse(lkCtrlPoses[1],out lfCtrlPosY);
				mPanelControlParent.transform.localPosition = new Vector3(lfCtrlPosX, lfCtrlPosY,0);
			}
			else
			{
				mPanelControlParent.transform.localPosition = new Vector3(0, 0, 0);
			}



			lkCtrlPos = GlobalSettings.GetInstance().SkillPanelPos;
			lkCtrlPoses = lkCtrlPos.Split(',');
			if (lkCtrlPoses.GetLength(0) >= 2)
			{
				float lfCtrlPosX;
				float lfCtrlPosY;
				float.TryParse(lkCtrlPoses[0], out lfCtrlPosX);
				float.TryParse(lkCtrlPoses[1], out lfCtrlPosY);
				mPanelSkillParent.transform.localPosition = new Vector3(lfCtrlPosX, lfCtrlPosY, 0);
			}
			else
			{
				mPanelSkillParent.transform.localPosition = new Vector3(0, 0, 0);
			}

			// Clamping runs after both positions are restored, so a position saved on a different
			// screen size cannot leave a panel off screen.
			ConstrainPanelArea();
			//------------------------------------------------------------------
			//刷新技能图标
			skillIdList.Clear();
			if (IsSkillShortCutInvisiable((InstanceRuleType)Game.GetInstance().CurInstanceType))
			{
				foreach (UIButton btn in mAllSkillBtn)
				{
					btn.gameObject.SetActive(false);
				}
			}
			else
			{
				byte unlockSkillCnt = SkillManager.GetInstance().UnlockShortCut;
				// Fills buttons in order, skipping empty shortcuts. With 3 unlocked shortcuts
				// where shortcut 1 is empty, button 0 gets Param 0 and button 1 gets Param 2, and
				// skillIdList holds two IDs.
				for (int i = 0; i < unlockSkillCnt; i++)
				{
					uint skillID = SkillManager.GetInstance().GetShortCutSkillID(i);
					if (skillID != 0)
					{
						mAllSkillBtn[skillIdList.Count].Param = i;
						skillIdList.Add(skillID);
					}
				}
				// Shows and enables each filled button and loads its icon when the skill has a
				// non-empty icon name.
				for (int i = 0; i < skillIdList.Count && i < mAllSkillBtn.GetLength(0); i++)
				{
					uint lSkillID = skillIdList[i];
					if (lSkillID == 0)
					{
						if (null != mAllSkillBtn[i])
						{
							if (null != mAllSkillBtn[i].tweenTarget)
							{
								UITexture lkTex = mAllSkillBtn[i].tweenTarget.GetComponent<UITexture>();
								if (null != lkTex)
								{
									ItemManager.GetInstance().GetItemIcon(lkTex, "skill1");
								}
							}
							mAllSkillBtn[i].isEnabled = false;
						}
					}
					else if (null != mAllSkillBtn[i])
					{
						mAllSkillBtn[i].isEnabled = true;
						mAllSkillBtn[i].gameObject.SetActive(true);
						string iconName = SkillManager.GetInstance().GetSkillIcon(lSkillID);
						if ("" != iconName)
						{
							if (null != mAllSkillBtn[i].tweenTarget)
							{
								UITexture lkTex = mAllSkillBtn[i].tweenTarget.GetComponent<UITexture>();
								if (null != lkTex)
								{
									ItemManager.GetInstance().GetItemIcon(lkTex, iconName);
								}
							}
						}
					}
				}
				// Buttons beyond the filled count get the lock icon and are disabled and hidden.
				for (int i = skillIdList.Count; i < mAllSkillBtn.GetLength(0); i++)
				{
					if (null != mAllSkillBtn[i].tweenTarget)
					{
						UITexture lkTex = mAllSkillBtn[i].tweenTarget.GetComponent<UITexture>();
						if (null != lkTex)
						{
							ItemManager.GetInstance().GetItemIcon(lkTex, "lockalpha");
						}
					}
					mAllSkillBtn[i].isEnabled = false;
					mAllSkillBtn[i].gameObject.SetActive(false);
				}
			}
			//------------------------------------------------------------------
			//关闭副本倒计时
			mRemainTimeObj.SetActive(false);
			// The trust button is shown only in the InView state and only for an instance found in
			// DBInstance whose type is PVE, drainage, tower or prey; every other path hides it.
			if (EFSMStateID.InView == Game.GetInstance().GetFSM().GetCurState().GetID())
			{
				//初始化托管按钮
				uint curInstTypeID = Game.GetInstance().CurSceneTypeID;
				DBInstance dbInstance = DBManager.GetInstance().GetDB<DBInstance>();
				DBMap lkDBMap = DBManager.GetInstance().GetDB<DBMap>();
				if (null != dbInstance)
				{
					DBInstance.Instance instance = dbInstance.GetInstance(curInstTypeID);
					if (null == instance)
					{
						this.mTrustBtn.gameObject.SetActive(false);
					}
					else
					{
						if (instance.mType == (int)STCDefinition.InstSubType.ST_PVE)
						{
							this.mTrustBtn.gameObject.SetActive(true);
							mComboAttackGuide0.SetActive(false);
							mComboAttackGuide1.SetActive(false);
							mComboAttackGuide2.SetActive(false);
							// For three specific PVE instances, one combo guide is shown while
							// that instance's task is not finished. Normal2 and Normal3 also
							// require that the player already has the second or third rock skill
							// for their vocation.
							switch ((STCDefinition.PVEInstanceEnum)instance.mID)
							{
								case STCDefinition.PVEInstanceEnum.PVEI_BASE:
									{
										uint lPapID;
										uint lInstID;
										if (lkDBMap.GetInstHole(instance.mID, out lPapID, out lInstID) && !TaskManager.GetInstance().InstHasFinish(lPapID, lInstID))
										{
											mComboAttackGuide0.SetActive(true);
										}
										break;
									}
								case STCDefinition.PVEInstanceEnum.Normal2:
									{
										DBSkillSev.SkillInfoSev InitSkill = DBSkillSev.GetInstance().GetInitSkillByVocationLv((EVocationType)(int)DBActor.LocalActorInfo.vocation_type, (int)VOConfigureNamespace.ConstSkillLevel.SecondRockVal);
										Skill SecondRock = SkillManager.GetInstance().GetSelfInitiSkill(InitSkill.muiID);
										uint lPapID;
										uint lInstID;
										if (lkDBMap.GetInstHole(instance.mID, out lPapID, out lInstID) && !TaskManager.GetInstance().InstHasFinish(lPapID, lInstID) && SecondRock != null)
										{
											mComboAttackGuide1.SetActive(true);
										}
										break;
									}
								case STCDefinition.PVEInstanceEnum.Normal3:
									{
										DBSkillSev.SkillInfoSev InitSkill = DBSkillSev.GetInstance().GetInitSkillByVocationLv((EVocationType)(int)DBActor.LocalActorInfo.vocation_type, (int)VOConfigureNamespace.ConstSkillLevel.ThirdRockVal);
										Skill SecondRock = SkillManager.GetInstance().GetSelfInitiSkill(InitSkill.muiID);
										uint lPapID;
										uint lInstID;
										if (lkDBMap.GetInstHole(instance.mID, out lPapID, out lInstID) && !TaskManager.GetInstance().InstHasFinish(lPapID, lInstID) && SecondRock != null)
										{
											mComboAttackGuide2.SetActive(true);
										}
										break;
									}
							}
						}
						else if (instance.mType == (int)STCDefinition.InstSubType.ST_DRAINAGE
							|| instance.mType == (int)STCDefinition.InstSubType.ST_TOWER
							|| instance.mType == (int)STCDefinition.InstSubType.ST_PREY
							)
						{
							this.mTrustBtn.gameObject.SetActive(true);
						}
						else
						{
							this.mTrustBtn.gameObject.SetActive(false);
						}
					}
				}
				else
				{
					this.mTrustBtn.gameObject.SetActive(false);
				}
			}
			else
			{
				this.mTrustBtn.gameObject.SetActive(false);
			}

			// The level label exists only for the prey rule type; SetLevel fills in its number.
			if (Game.GetInstance().CurInstanceType == (int)InstanceRuleType.IRT_PREY)
			{
				mkLevelNumRoot.SetActive(true);
			}
			else
			{
				mkLevelNumRoot.SetActive(false);
			}


			// The chat window is set up only alongside the trust button, since SetTrustStatus
			// shows it while trust is active.
			if (this.mTrustBtn.gameObject.activeSelf)
			{
				//聊天面板
				mChatWnd = (UIChatWindow)UIManager.GetInstance().CreateWindow("UIChatWindow");
				if (mChatWnd != null)
				{
					float instanceZ = mUIObject.transform.localPosition.z;
					Vector3 vPos = mChatWnd.UIObject.transform.localPosition;
					// Places the chat window one z unit in front of this window and pins its
					// button and panel depths, so they draw over the HUD.
					vPos.z = instanceZ - 1;
					mChatWnd.UIObject.transform.localPosition = vPos;

					Transform ChatBtnPos = mChatWnd.FindChild("ChatBtnPos").transform;
					Vector3 pos = ChatBtnPos.localPosition;
					pos.x = 20f;
					pos.y = 10f;
					pos.z = -2f;
					ChatBtnPos.localPosition = pos;

					Transform ChatWindow = mChatWnd.FindChild("ChatWindow").transform;
					Vector3 ChatWindowPos = ChatWindow.localPosition;
					ChatWindowPos.z = -15;
					ChatWindow.localPosition = ChatWindowPos;

					// The window is shown only long enough to turn on its chat notice, then hidden
					// again until trust mode shows it.
					mChatWnd.Show();
					mChatWnd.SetChatNoticeVisible(true);
					mChatWnd.Hide();
				}
			}
			else
			{
				mChatWnd = null;
			}

			//控制指引
			byte lkGuideProcess = GuideManager.GetInstance().GuideProcess;
			// The control guide button shows only while GuideProcess is 0; OnGuideProcessUpdate
			// applies the same rule when the value changes.
			if (lkGuideProcess < 1)
			{
				mControlGuideBtn.SetActive(true);
			}
			else
			{
				mControlGuideBtn.SetActive(false);
			}

		}

		protected override void ResetVar()
		{
			base.ResetVar();
		}
		protected override void HideUI()
		{
			base.HideUI();
		}
		#endregion

		public void OnUpdateTrail(CEventBaseArgs arg)
		{
			// The event argument is a CommandType value. It plays the press effect on the attack,
			// jump, Rock1 or Rock2 button; any other command does nothing.
			int index = (int)arg.arg;
			if ((int)CommandType.CT_ATTACK == index)
			{
				mAttackBtnSprite.SetActive(true);
				mAttackBtnScale.Reset();
				mAttackBtnScale.enabled = true;
				mAttackBtnScale.OnFinishCallback = OnAttackBtnFinish;
			}
			else if ((int)CommandType.CT_JMP == index)
			{
				mJumpBtnSprite.SetActive(true);
				mJumpBtnScale.Reset();
				mJumpBtnScale.enabled = true;
				mJumpBtnScale.OnFinishCallback = OnJumpBtnFinish;
			}
			else if ((int)CommandType.CT_ROCK == index)
			{
				mRock1BtnSprite.SetActive(true);
				mRock1BtnScale.Reset();
				mRock1BtnScale.enabled = true;
				mRock1BtnScale.OnFinishCallback = OnRock1BtnFinish;
			}
			else if ((int)CommandType.CT_ROCK2 == index)
			{
				mRock2BtnSprite.SetActive(true);
				mRock2BtnScale.Reset();
				mRock2BtnScale.enabled = true;
				mRock2BtnScale.OnFinishCallback = OnRock2BtnFinish;
			}
		}

		void InitFace()
		{
		}

		void OnUpdateMeshReder(CEventBaseArgs arg)
		{
		}

		/// <summary>
		/// Finish callbacks for the press and trail effects. Each hides its sprite and disables its
		/// animation, so the effect runs once per trigger.
		/// </summary>
		void OnAttackBtnFinish(UISpriteAnimation tween)
		{
			mAttackBtnSprite.SetActive(false);
			mAttackBtnScale.enabled = false;
		}
		void OnJumpBtnFinish(UISpriteAnimation tween)
		{
			mJumpBtnSprite.SetActive(false);
			mJumpBtnScale.enabled = false;
		}
		void OnRock1BtnFinish(UISpriteAnimation tween)
		{
			mRock1BtnSprite.SetActive(false);
			mRock1BtnScale.enabled = false;
		}
		void OnRock2BtnFinish(UISpriteAnimation tween)
		{
			mRock2BtnSprite.SetActive(false);
			mRock2BtnScale.enabled = false;
		}
		void OnSkill1BtnFinish(UISpriteAnimation tween)
		{
			mSkill1BtnScale.enabled = false;
			mSkill1BtnSprite.SetActive(false);
		}
		void OnSkill2BtnFinish(UISpriteAnimation tween)
		{
			mSkill2BtnScale.enabled = false;
			mSkill2BtnSprite.SetActive(false);
		}
		void OnSkill3BtnFinish(UISpriteAnimation tween)
		{
			mSkill3BtnScale.enabled = false;
			mSkill3BtnSprite.SetActive(false);
		}
		void OnBtnRoll11Finish(UISpriteAnimation tween)
		{
			BtnRoll11Scale.enabled = false;
			BtnRoll11Sprite.SetActive(false);
		}
		void OnBtnRoll12Finish(UISpriteAnimation tween)
		{
			BtnRoll12Scale.enabled = false;
			BtnRoll12Sprite.SetActive(false);
		}
		void OnBtnRoll21Finish(UISpriteAnimation tween)
		{
			BtnRoll21Scale.enabled = false;
			BtnRoll21Sprite.SetActive(false);
		}
		void OnBtnRoll22Finish(UISpriteAnimation tween)
		{
			BtnRoll22Scale.enabled = false;
			BtnRoll22Sprite.SetActive(false);
		}

		void OnBtnRoll31Finish(UISpriteAnimation tween)
		{
			BtnRoll31Scale.enabled = false;
			BtnRoll31Sprite.SetActive(false);
		}
		void OnBtnRoll32Finish(UISpriteAnimation tween)
		{
			BtnRoll32Scale.enabled = false;
			BtnRoll32Sprite.SetActive(false);
		}
		void OnBtnRoll41Finish(UISpriteAnimation tween)
		{
			BtnRoll41Scale.enabled = false;
			BtnRoll41Sprite.SetActive(false);
		}
		void OnBtnRoll42Finish(UISpriteAnimation tween)
		{
			BtnRoll42Scale.enabled = false;
			BtnRoll42Sprite.SetActive(false);
		}
		void OnBtnRoll51Finish(UISpriteAnimation tween)
		{
			BtnRoll51Scale.enabled = false;
			BtnRoll51Sprite.SetActive(false);
		}
		void OnBtnRoll52Finish(UISpriteAnimation tween)
		{
			BtnRoll52Scale.enabled = false;
			BtnRoll52Sprite.SetActive(false);
		}
		void OnBtnRoll53Finish(UISpriteAnimation tween)
		{
			BtnRoll53Scale.enabled = false;
			BtnRoll53Sprite.SetActive(false);
		}

		/// <summary>
		/// 显示当前关卡等级
		/// </summary>
		/// <param name="iCurLevel"></param>
		public void SetLevel(int iCurLevel)
		{
			mkLabelLevelNum.text = iCurLevel.ToString();
		}

		#region 控件事件
		void OnClickExitBtn()
		{
			// Asks for confirmation; only OnOk, passed as the confirm callback, actually leaves
			// the instance.
			UIManager.GetInstance().ShowNoticeDlg("你确定要退出副本么？", OnOk, null);
		}
		void OnClickTrustBtn()
		{
			// Only fires the trust event; the button's look changes when other code calls
			// SetTrustStatus.
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PLAYERTRUST, new CEventBaseArgs());
		}
		void OnOk(System.Object obj)
		{
			// Sends the exit request to the server, then tells local listeners right away, without
			// waiting for a reply.
			ReqExitInstance req = new ReqExitInstance();
			NetClient.GetInstance().SendData(req.ToBin());
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_EXITINSTANCE, new CEventBaseArgs());
		}
		void OnClickSkillBtn(UIButton btn)
		{
			// Clicks are ignored while game input is disabled.
			if (!Game.GetInstance().GetEnableInput()) return;
			// Param is the shortcut index set in ResetUI. It picks both the shortcut sent to
			// RockCommandSystem and which of the three skill effects plays.
			int index = (int)btn.Param;
			Singleton<RockCommandSystem>.GetInstance().OnShortCutClick(index);
			if (index == 0)
			{
				mSkill1BtnSprite.SetActive(true);
				mSkill1BtnScale.Reset();
				mSkill1BtnScale.enabled = true;
				mSkill1BtnScale.OnFinishCallback = OnSkill1BtnFinish;
			}
			else if (index == 1)
			{
				mSkill2BtnSprite.SetActive(true);
				mSkill2BtnScale.Reset();
				mSkill2BtnScale.enabled = true;
				mSkill2BtnScale.OnFinishCallback = OnSkill2BtnFinish;
			}
			else if (index == 2)
			{
				mSkill3BtnSprite.SetActive(true);
				mSkill3BtnScale.Reset();
				mSkill3BtnScale.enabled = true;
				mSkill3BtnScale.OnFinishCallback = OnSkill3BtnFinish;
			}

		}

		void OnClickDragBtn()
		{
			// First click enters edit mode, second click leaves it and saves the layout.
			if (!mInDrag)
			{
				#region 关闭直接拖动，开启拖动区并捕获点击
				mInDrag = true;

				// Moves the colliders' centers to z = -5 so they sit in front of the panel
				// contents and catch the drag touches. Only the control parent's collider is
				// toggled enabled; the skill parent's only has its center moved.
				BoxCollider lkBox = mPanelControlParent.GetComponent<BoxCollider>();
				if (lkBox != null)
				{
					lkBox.enabled = true;
					var center = lkBox.center;
					center.z = -5;
					lkBox.center = center;
				}
				lkBox = mPanelSkillParent.GetComponent<BoxCollider>();
				if (lkBox != null)
				{
					var center = lkBox.center;
					center.z = -5;
					lkBox.center = center;
				}
				// DragableItem is added the first time and only re-enabled after that.
				var lkDragable = mPanelControlParent.GetComponent<DragableItem>();
				if (lkDragable == null)
				{
					mPanelControlParent.AddComponent<DragableItem>();
				}
				else
				{
					lkDragable.enabled = true;
				}
				lkDragable = mPanelSkillParent.GetComponent<DragableItem>();
				if (lkDragable == null)
				{
					mPanelSkillParent.AddComponent<DragableItem>();
				}
				else
				{
					lkDragable.enabled = true;
				}
				#endregion

				#region 动画曲线
				// The curve alternates between 0 and 1 every 0.125 of the cycle, so during each
				// 0.3-second loop the panel jumps 6 units right and back four times as an
				// edit-mode shake.
				AnimationCurve lkAttToActCurve = new AnimationCurve();
				lkAttToActCurve.AddKey(0F, 0);
				lkAttToActCurve.AddKey(0.125F, 1);
				lkAttToActCurve.AddKey(0.250F, 0);
				lkAttToActCurve.AddKey(0.375F, 1);
				lkAttToActCurve.AddKey(0.5F, 0);
				lkAttToActCurve.AddKey(0.625F, 1);
				lkAttToActCurve.AddKey(0.75F, 0);
				lkAttToActCurve.AddKey(0.875F, 1);
				lkAttToActCurve.AddKey(1.0F, 0);

				Vector3 lkTo = mPanelControl.transform.localPosition;
				lkTo.x = lkTo.x + 6;
				TweenPosition pos = TweenPosition.Begin(mPanelControl, 0.3f, lkTo);
				pos.enabled = true;
				pos.animationCurve = lkAttToActCurve;
				pos.style = TweenPosition.Style.Loop;

				lkTo = mPanelSkill.transform.localPosition;
				lkTo.x = lkTo.x + 6;
				pos = TweenPosition.Begin(mPanelSkill, 0.3f, lkTo);
				pos.enabled = true;
				pos.animationCurve = lkAttToActCurve;
				pos.style = TweenPosition.Style.Loop;
				#endregion
				mDragBtn.GetComponentInChildren<UILabel>().text ="完\n成\n编\n辑";
			}
			else
			{
				mInDrag = false;
				// Assumes the TweenPosition components created when edit mode began; stopping them
				// freezes the shake.
				var lkTweenPos = mPanelControl.GetComponent<TweenPosition>();
				lkTweenPos.enabled = false;
				 lkTweenPos = mPanelSkill.GetComponent<TweenPosition>();
				lkTweenPos.enabled = false;

				BoxCollider lkBox = mPanelControlParent.GetComponent<BoxCollider>();
				if (lkBox != null)
				{
					lkBox.enabled = false;
					var center = lkBox.center;
					center.z = 0;
					lkBox.center = center;
				}
				lkBox = mPanelSkillParent.GetComponent<BoxCollider>();
				if (lkBox != null)
				{
					var center = lkBox.center;
					center.z = 0;
					lkBox.center = center;
				}
				var lkDragable = mPanelControlParent.GetComponent<DragableItem>();
				if (lkDragable != null)
				{
					lkDragable.enabled = false;
				}
				lkDragable = mPanelSkillParent.GetComponent<DragableItem>();
				if (lkDragable != null)
				{
					lkDragable.enabled = false;
				}
				
				// Clamps before saving, so the stored "x,y" values are always inside the allowed
				// area.
				ConstrainPanelArea();
				//保存当前位置
				Vector3 lkSkillPanelPos = mPanelSkillParent.transform.localPosition;
				Vector3 lkControlPanelPos = mPanelControlParent.transform.localPosition;
				GlobalSettings.GetInstance().SkillPanelPos = string.Format("{0:F2},{1:F2}", lkSkillPanelPos.x, lkSkillPanelPos.y);
				GlobalSettings.GetInstance().ControlPanelPos = string.Format("{0:F2},{1:F2}", lkControlPanelPos.x, lkControlPanelPos.y);
				GlobalSettings.GetInstance().SavePanelPos();

				// The shake moved the inner panels, so their local transforms are reset, leaving
				// only the parent positions that were just saved.
				mPanelControl.transform.localPosition = Vector3.zero;
				mPanelControl.transform.localScale= Vector3.one;
				mPanelControl.transform.localRotation=Quaternion.identity;
				mPanelSkill.transform.localPosition = Vector3.zero;
				mPanelSkill.transform.localScale = Vector3.one;
				mPanelSkill.transform.localRotation = Quaternion.identity;
				mDragBtn.GetComponentInChildren<UILabel>().text = "编\n辑\n界\n面";
			}

		}

		void OnGoNoticeUpdate(CEventBaseArgs data)
		{
			// The argument is a bool. When true, the go notice is shown and a sound is played from
			// Resources if the clip loads.
			bool lbogo = (bool)data.arg;
			if (mGoNotice != null)
			{
				mGoNotice.SetActive(lbogo);
			}
			if (lbogo)
			{
				var lkClip = Resources.Load("UI/Sound/gogogo") as AudioClip;
				if (lkClip != null)
				{
					NGUITools.PlaySound(lkClip);
				}
			}
		}

		/// <summary>
		/// 副本关卡开始
		/// <param name="data"></param>
		/// </summary>
		void OnInstStart(CEventBaseArgs data)
		{
			// The argument is the remaining time in milliseconds, with -1 meaning no countdown.
			// For example, 90000 starts the timer at 90 seconds.
			int lRemainTime = (int)data.arg;
			if (lRemainTime == -1)
			{
				return;
			}
			mRemainTimeObj.SetActive(true);
			mRemainTimeLabel.Reset(lRemainTime * 0.001f);
		}
		//副本关卡暂停
		void OnInstPause(CEventBaseArgs data)
		{
			// Pause and resume are ignored when no countdown was started, since the timer object
			// is hidden.
			if (!mRemainTimeObj.activeSelf)
				return;				       
			if (mRemainTimeLabel != null)
			{
				mRemainTimeLabel.Pause(true); 
			}
		}
		//副本关卡恢复
		void OnInstResume(CEventBaseArgs data)
		{
			if (!mRemainTimeObj.activeSelf)
				return;       
			// -1 simply unpauses the timer; any other value restarts it from that many
			// milliseconds.
			int lRemain = (int)data.arg;
			if (lRemain != -1)
			{
				mRemainTimeLabel.Reset((float)lRemain * 0.001f);
			}
			else
			{
				mRemainTimeLabel.Pause(false); 
			}
		}

		//指引更新
		void OnGuideProcessUpdate(CEventBaseArgs data)
		{
			// Guide changes while the window is hidden are skipped; ResetUI applies the current
			// value when the window is next reset.
			if (!IsShow)
			{
				return;
			}
			byte lkGuideProcess = GuideManager.GetInstance().GuideProcess;
			if (lkGuideProcess < 1)
			{
				mControlGuideBtn.SetActive(true);
			}
			else
			{
				mControlGuideBtn.SetActive(false);
			}
		}

		/// <summary>
		/// 技能搓招成功
		/// </summary>
		/// <param name="data"></param>
		void OnRockSkillSuccess(CEventBaseArgs data)
		{
			if (!IsShow)
			{
				return;
			}
			//关闭指引
			if (mComboAttackGuide0.activeSelf)
			{
				mComboAttackGuide0.SetActive(false);
			}
			if (mComboAttackGuide1.activeSelf)
			{
				mComboAttackGuide1.SetActive(false);
			}
			if (mComboAttackGuide2.activeSelf)
			{
				mComboAttackGuide2.SetActive(false);
			}
			// The argument is a skill ID. Its roll entries name the trail sprites to flash;
			// unknown names are ignored, and a null list plays nothing.
			uint id = (uint)data.arg;
			DBCommandList lkCommandListDB = DBManager.GetInstance().GetDB<DBCommandList>();
			List<DBCommandList.RollInfo> lkInfo = lkCommandListDB.GetSkillRollInfo(id);
			if (null != lkInfo)
			{
				foreach (DBCommandList.RollInfo k in lkInfo)
				{
					if (k.rollname == "SpriteRoll11")
					{
						BtnRoll11Sprite.SetActive(true);
						BtnRoll11Scale.Reset();
						BtnRoll11Scale.enabled = true;
						BtnRoll11Scale.OnFinishCallback = OnBtnRoll11Finish;
					}
					else if (k.rollname == "SpriteRoll12")
					{
						BtnRoll12Sprite.SetActive(true);
						BtnRoll12Scale.Reset();
						BtnRoll12Scale.enabled = true;
						BtnRoll12Scale.OnFinishCallback = OnBtnRoll12Finish;
					}
					else if (k.rollname == "SpriteRoll21")
					{
						BtnRoll21Sprite.SetActive(true);
						BtnRoll21Scale.Reset();
						BtnRoll21Scale.enabled = true;
						BtnRoll21Scale.OnFinishCallback = OnBtnRoll21Finish;
					}
					else if (k.rollname == "SpriteRoll22")
					{
						BtnRoll22Sprite.SetActive(true);
						BtnRoll22Scale.Reset();
						BtnRoll22Scale.enabled = true;
						BtnRoll22Scale.OnFinishCallback = OnBtnRoll22Finish;
					}
					else if (k.rollname == "SpriteRoll31")
					{
						BtnRoll31Sprite.SetActive(true);
						BtnRoll31Scale.Reset();
						BtnRoll31Scale.enabled = true;
						BtnRoll31Scale.OnFinishCallback = OnBtnRoll31Finish;
					}
					else if (k.rollname == "SpriteRoll32")
					{
						BtnRoll32Sprite.SetActive(true);
						BtnRoll32Scale.Reset();
						BtnRoll32Scale.enabled = true;
						BtnRoll32Scale.OnFinishCallback = OnBtnRoll32Finish;
					}
					else if (k.rollname == "SpriteRoll41")
					{
						BtnRoll41Sprite.SetActive(true);
						BtnRoll41Scale.Reset();
						BtnRoll41Scale.enabled = true;
						BtnRoll41Scale.OnFinishCallback = OnBtnRoll41Finish;
					}
					else if (k.rollname == "SpriteRoll42")
					{
						BtnRoll42Sprite.SetActive(true);
						BtnRoll42Scale.Reset();
						BtnRoll42Scale.enabled = true;
						BtnRoll42Scale.OnFinishCallback = OnBtnRoll42Finish;
					}
					else if (k.rollname == "SpriteRoll51")
					{
						BtnRoll51Sprite.SetActive(true);
						BtnRoll51Scale.Reset();
						BtnRoll51Scale.enabled = true;
						BtnRoll51Scale.OnFinishCallback = OnBtnRoll51Finish;
					}
					else if (k.rollname == "SpriteRoll52")
					{
						BtnRoll52Sprite.SetActive(true);
						BtnRoll52Scale.Reset();
						BtnRoll52Scale.enabled = true;
						BtnRoll52Scale.OnFinishCallback = OnBtnRoll52Finish;
					}
					else if (k.rollname == "SpriteRoll53")
					{
						BtnRoll53Sprite.SetActive(true);
						BtnRoll53Scale.Reset();
						BtnRoll53Scale.enabled = true;
						BtnRoll53Scale.OnFinishCallback = OnBtnRoll53Finish;
					}
				}
			}
		}
		#endregion

		public void Ready()
		{
			// Shows the ready animation through the main UI; Finish hides it.
			UIManager.GetInstance().UIMain.ShowUIObjEx(mReadyGo, true);
		}
		public void Go()
		{

		}
		public void Finish()
		{
			mReadyGo.SetActive(false);
		}

		public void SetTrustStatus(bool isTrust)
		{
			// Swaps the trust button's background sprite and resizes it to the new sprite. While
			// trust is on, the fighting indicator and chat window show, and the control panels and
			// drag button hide.
			UISprite TrustBtn_Background = this.mTrustBtn.transform.FindChild("Background").GetComponent<UISprite>();
			if (isTrust)
			{
				TrustBtn_Background.spriteName = "quxiaotuoguan";
				TrustBtn_Background.MakePixelPerfect();
				mFighting.SetActive(true);
				if (mChatWnd != null)
					mChatWnd.Show();

				// Goes through the counter, so each trust on/off pair lowers and restores it by
				// one.
				SetControlPanelVisible(false);
				mDragBtn.gameObject.SetActive(false);
			}
			else
			{
				TrustBtn_Background.spriteName = "tuoguan";
				TrustBtn_Background.MakePixelPerfect();
				mFighting.SetActive(false);
				if (mChatWnd != null)
					mChatWnd.Hide();
				SetControlPanelVisible(true);
				mDragBtn.gameObject.SetActive(true);
			}
		}
		public void SetLowSignle(bool isVisible)
		{
			mLowSignle.SetActive(isVisible);
		}

		/// <summary>
		/// 显示/隐藏控制面板（技能面板为其子面板）。
		/// 要求显示了必须对应隐藏。
		/// </summary>
		/// <param name="isVisible">显示或隐藏</param>
		public void SetControlPanelVisible(bool isVisible)
		{
			// Shows and hides must be paired. Starting from 0: a hide takes it to -1 (hidden), a
			// second hide to -2, one show to -1 (still hidden), and another show to 0 (shown).
			if (isVisible)
			{
				++mPanelSkillShowRef;
				if (mPanelSkillShowRef >= 0)
				{
					mPanelControl.SetActive(true); ;
					mPanelSkill.SetActive(true);
				}
			}
			else
			{
				--mPanelSkillShowRef;
				if (mPanelSkillShowRef < 0)
				{
					mPanelControl.SetActive(false); ;
					mPanelSkill.SetActive(false);
				}
			}
		}

		/// <summary>
		/// 显示经验拾取表现
		/// </summary>
		public void ShowExpPickedEffect()
		{
			if(mkSpritePickedEffectTemplate == null)
			{
				return;
			}
			// Restarts the pickup effect on the template itself, so a new pickup cuts off one that
			// is still playing.
			mkSpritePickedEffectTemplate.SetActive(true);
			mkSpriteAnimaExpPicked.Reset();
		}

		/// <summary>
		/// 约束控制面板与技能面板只在安全区内
		/// </summary>
		void ConstrainPanelArea()
		{
			//约束控制面板
			if (null != mPanelControlParent)
			{
				// The panel's widget bounds are scaled by the parent's local scale and offset by
				// its local position, then ConstrainRect returns the shift that moves that
				// rectangle inside the allowed area.
				float ldX = mPanelControlParent.transform.localPosition.x;
				float ldY = mPanelControlParent.transform.localPosition.y;
				Bounds lkBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanelControlParent.transform);
				Vector3 lkScale = mPanelControlParent.transform.localScale;
				lkBounds.min = Vector3.Scale(lkBounds.min, lkScale);
				lkBounds.max = Vector3.Scale(lkBounds.max, lkScale);
				Vector3 lkWorldMin = mPanelControlParent.transform.localPosition + lkBounds.min;
				Vector3 lkWorldMax = mPanelControlParent.transform.localPosition + lkBounds.max;
				//原点为（0，0，0）
				float lfWidth = Screen.width * 682f / Screen.height;
				Vector2 lkSizeMin = new Vector2(lfWidth * 0.02f, 682f * 0.02f);
				Vector2 lkSizeMax = new Vector2(lfWidth * SJoystickRight, 682f);
				var lkAdj = NGUIMath.ConstrainRect(lkWorldMin, lkWorldMax, lkSizeMin, lkSizeMax);
				ldX += lkAdj.x;
				ldY += lkAdj.y;
				mPanelControlParent.transform.localPosition = new Vector3(ldX, ldY, 0);
			}
			//约束技能面板
			if (null != mPanelSkillParent)
			{
				float ldX = mPanelSkillParent.transform.localPosition.x;
				float ldY = mPanelSkillParent.transform.localPosition.y;
				Bounds lkBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanelSkillParent.transform);
				Vector3 lkScale = mPanelSkillParent.transform.localScale;
				lkBounds.min = Vector3.Scale(lkBounds.min, lkScale);
				lkBounds.max = Vector3.Scale(lkBounds.max, lkScale);
				Vector3 lkWorldMin = mPanelSkillParent.transform.localPosition + lkBounds.min;
				Vector3 lkWorldMax = mPanelSkillParent.transform.localPosition + lkBounds.max;
				//原点为（0，0，0）
				float lfWidth = Screen.width * 682f / Screen.height;
				// The skill panel's allowed area mirrors the control panel's on the negative x
				// side, about x -1188.2 to -24.2 at 1920x1080, with the same vertical range.
				Vector2 lkSizeMin = new Vector2(-lfWidth * SJoystickRight, 682f * 0.02f);
				Vector2 lkSizeMax = new Vector2(-lfWidth * 0.02f, 682f);
				var lkAdj = NGUIMath.ConstrainRect(lkWorldMin, lkWorldMax, lkSizeMin, lkSizeMax);
				ldX += lkAdj.x;
				ldY += lkAdj.y;
				mPanelSkillParent.transform.localPosition = new Vector3(ldX, ldY, 0);
			}
		}
	}
}
