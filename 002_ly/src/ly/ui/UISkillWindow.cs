/*
 * Builds and runs a skill window with two tabs. One tab holds the active-skill list and three
 * shortcut slots; the other holds the passive-skill list. Each tab has a detail panel showing the
 * selected skill and the cost of learning it or of its next level. InitUI finds the scene nodes,
 * creates both detail panels and wires their buttons, then InitSkillTable clones one template cell
 * per configured skill and builds the shortcut slots. Clicks and drops send requests through
 * SkillManager. The shown state is rebuilt when SkillManager events for skill change, shortcut
 * change, slot unlock and level-up arrive, and also on player attribute or bag changes. Selection
 * indices and maShortCutIdx are shared between the click handlers and the event handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ly.ui
{

	/// <summary>
	/// Window deriving from UIBaseWindow; InitUI stores it in the static SInstance that GetInstance
	/// returns.
	/// </summary>
	public class UISkillWindow : UIBaseWindow
	{

		/// <summary>
		/// Tags which panel a cell or checkbox belongs to. OnDropShortCutItem, for example, accepts
		/// a drag only when it comes from an OP_Initiative list cell.
		/// </summary>
		public enum OperationPanel
		{
			OP_None,

			OP_Initiative,						//主动技能操作界面
			OP_InitiatvieShortCut,				//操作快捷技能界面

			OP_Passivity,						//被动技能操作界面
		};

		/// <summary>
		/// Stored in UICheckbox.Param so the shared state-change callbacks can read, through
		/// UICheckbox.current, which panel and which list index was clicked.
		/// </summary>
		private class ItemCheckParam
		{
			public OperationPanel meOPType = OperationPanel.OP_None;
			public int miIndex = 0;

			public ItemCheckParam(OperationPanel eType, int iIndex)
			{
				meOPType = eType;
				miIndex = iIndex;
			}
		}

		/// <summary>
		/// Per-cell bundle: widget references that InitSkillItemInfo finds under the cell root,
		/// plus the window configuration row and the learned skill record. A null mkSkill means the
		/// skill is not learned (see IsLock).
		/// </summary>
		private class SkillItemInfo
		{
			public GameObject mkRoot = null;				//技能Item根节点
			/// <summary>
			/// Position of the cell in its list, or the slot number for a shortcut cell; slot
			/// numbers are compared against SkillManager.UnlockShortCut.
			/// </summary>
			public byte mbtIndex = 0;
			public OperationPanel meOPType = OperationPanel.OP_None;	//操作界面类型


			public UICheckbox mkCheckBox = null;
			public UITexture mkIcon = null;					//技能Icon
			public UILabel mkLevel = null;					//技能等级
			public GameObject mkPutOn = null;				//被送屏控件
			public UITexture mkLockBackGround = null;		//技能Icon背景
			public DBSkillSev.SkillInfoSev mkSkill = null;	///读取技能信息当前学习信息
			public DBSkillWindow.Data mkWindowInfo = null;	///读取技能窗口显示信息
			public UISpriteAnimation mkSpriteAnimation = null;//技能可学习精灵特效
		}



		/// <summary>
		/// Detail panel widgets plus the skill now shown. The level-up and activate buttons hold
		/// this object as their Param, so their click handlers read mkBaseInfo and
		/// mkReauirementInfo from whichever panel was clicked.
		/// </summary>
		public class SkillDetailInfo
		{
			public UITexture mkTexture = null;

			public UILabel mkName = null;					//名字

			public UILabel mkDescription = null;			//描述

			public UILabel mkWantLv = null;					//等级需求

			public UILabel mkWantMoney = null;				//金钱需求

			public UILabel mkWantHonor = null;				//门贡需求

			public UILabel mkCurrentHonor = null;			//当前门贡

			public DBSkillSev.SkillInfoSev mkBaseInfo = null;			///显示的技能信息

			/// <summary>
			/// For a skill not yet learned this is the same record as mkBaseInfo; for a learned
			/// skill it is the next-level record; it is null at the last level.
			/// </summary>
			public DBSkillSev.SkillInfoSev mkReauirementInfo = null;			//技能需求信息

			public UISpriteAnimation mkSpritEffect = null;		//技能升级后特效

			#region 成员函数
			/// <summary>
			/// Looks up each child widget by name under kParent; a missing child leaves its field
			/// null, and a null kParent leaves every field null.
			/// </summary>
			public virtual void Init(Transform kParent)
			{
				if (null == kParent)
				{
					return;
				}

				Transform kTransform = null;

				//技能Icon
				kTransform = kParent.Find("SkillImage");
				if (null != kTransform)
				{
					mkTexture = kTransform.GetComponent<UITexture>() as UITexture;
				}

				//技能名称
				kTransform = kParent.Find("SkillName");
				if (null != kTransform)
				{
					mkName = kTransform.GetComponent<UILabel>() as UILabel;
				}

				//技能描述
				kTransform = kParent.Find("SkillDescription");
				if (null != kTransform)
				{
					mkDescription = kTransform.GetComponent<UILabel>() as UILabel;
				}

				//技能描述
				kTransform = kParent.Find("SkillDescription");
				if (null != kTransform)
				{
					mkDescription = kTransform.GetComponent<UILabel>() as UILabel;
				}

				//技能需求等级数值
				kTransform = kParent.Find("SkillWantLv_v");
				if (null != kTransform)
				{
					mkWantLv = kTransform.GetComponent<UILabel>() as UILabel;
				}

				//技能需求金钱
				kTransform = kParent.Find("SkillWantMoney_v");
				if (null != kTransform)
				{
					mkWantMoney = kTransform.GetComponent<UILabel>() as UILabel;
				}

				//技能需求门贡
				kTransform = kParent.Find("SkillWantHonor_v");
				if (null != kTransform)
				{
					mkWantHonor = kTransform.GetComponent<UILabel>() as UILabel;
				}

				//当前门贡
				kTransform = kParent.Find("SkillCurrentHonor_v");
				if (null != kTransform)
				{
					mkCurrentHonor = kTransform.GetComponent<UILabel>() as UILabel;
				}
				
				//升级技能特效
				kTransform = kParent.Find("SpriteEffect");
				if (null != kTransform)
				{
					mkSpritEffect = kTransform.GetComponent<UISpriteAnimation>() as UISpriteAnimation;
					// The finish callback hides the effect object after one play. The effect then
					// starts hidden until a level-up event turns it on.
					mkSpritEffect.OnFinishCallback = OnEffectPlayFinish;
					LevelupEffectEnable(false);
				}
			}

			private void OnEffectPlayFinish(UISpriteAnimation kCaller)
			{
				kCaller.gameObject.SetActive(false);
			}

			//是否启用技能升级特效
			public void LevelupEffectEnable(bool bEnable)
			{
				mkSpritEffect.enabled = bEnable;
				mkSpritEffect.gameObject.SetActive(bEnable);
				if (bEnable)
				{
				mkSpritEffect.Reset();
				}
			}

			//修改技能详细信息
			public virtual void ModifySelectdSkillDetail(Texture kTexture, DBSkillSev.SkillInfoSev kBaseInfo, DBSkillSev.SkillInfoSev kReauirementInfo)
			{
				mkBaseInfo = kBaseInfo;
				mkReauirementInfo = kReauirementInfo;

				mkTexture.mainTexture = kTexture;
				mkName.text			  = kBaseInfo.mstrName;
				mkDescription.text	  = kBaseInfo.mstrDestription;

				if (null == kReauirementInfo)
				{
					mkWantLv.text			= "";

					mkWantMoney.text		= "";

					mkWantHonor.text		= "";
				}
				else							//学习
				{
					// Without a local player the requirement labels keep whatever text they had
					// before.
					Actor kActor = Game.GetInstance ().GetLocalPlayer ();
					if (null != kActor)
					{
						UInt16 usLv = 0;

						// Pet skills are checked against the pet's level, not the player's. If
						// PetInfo is null the level stays 0.
						if (mkBaseInfo.HasFlag(Skill.SkillFlag.SKILL_FLAG_PET_SKILL))
						{
							zenvodor.app.unit.PetInfoForClient petInfo = PetManager.GetInstance().PetInfo;

							if (petInfo != null)
							{
								usLv = petInfo.level;
							}
						}
						else
						{
							usLv = (ushort)kActor.ActorAttribute.level;
						}

						// Each requirement is shown plainly when met and wrapped in an NGUI color
						// tag, closed by "[-]", when not. Example: with a required level of 25,
						// level 30 gives "25级", while level 20 gives the tagged form.
						mkWantLv.text = (byte)usLv >= kReauirementInfo.mbtRequireLv ? kReauirementInfo.mbtRequireLv.ToString()+"级" : "[ff0000]"+kReauirementInfo.mbtRequireLv.ToString()+"级"+"[-]";

						// Silver and honor follow the same pattern: compare the player's current
						// value with the requirement, and tag the text when the player has less.
						mkWantMoney.text = kActor.ActorAttribute.silver >= kReauirementInfo.muiRequireSilver ? kReauirementInfo.muiRequireSilver.ToString() : "[ff0000]"+kReauirementInfo.muiRequireSilver.ToString()+"[-]";

						mkWantHonor.text = kActor.ActorAttribute.honor >= kReauirementInfo.muiRequireSkillPoint ? kReauirementInfo.muiRequireSkillPoint.ToString() : "[ff0000]"+kReauirementInfo.muiRequireSkillPoint.ToString()+"[-]";

						mkCurrentHonor.text = kActor.ActorAttribute.honor.ToString();
					}
				}
			}
			#endregion 成员函数
		}



		/// <summary>
		/// Detail panel used for active skills; it adds a label for the cost taken from
		/// muiCostMPHand.
		/// </summary>
		public class InivSkillDetailInfo : SkillDetailInfo
		{
			public UILabel mkSkillMPRequire = null;//主动技能怒气需求

			#region 成员函数
			public override void Init(Transform kParent)
			{
				if (null == kParent)
				{
					return;
				}

				base.Init(kParent);

				//技能描述
				mkSkillMPRequire = kParent.Find("SkillMPRequire").GetComponent<UILabel>() as UILabel;
			}

			//修改技能详细信息
			public override void ModifySelectdSkillDetail(Texture kTexture, DBSkillSev.SkillInfoSev kBaseInfo, DBSkillSev.SkillInfoSev kReauirementInfo)
			{
				base.ModifySelectdSkillDetail(kTexture, kBaseInfo, kReauirementInfo);
				// Runs after the base fill, so the cost label always reflects the base record just
				// stored.
				mkSkillMPRequire.text = string.Format("怒气消耗：{0}", kBaseInfo.muiCostMPHand);
			}
			#endregion 成员函数
		}




		private UIButton mkBTNClose = null;								//关闭按钮

		private GameObject mkSkillItemTemplate = null;					//技能Item节点
	
		private DBSkillSev mkDBSkillSev = null;							//服务器技能数据库

		private DBSkillWindow mkDBSkillWindow = null;					//窗口技能数据库

		/// <summary>
		/// Set as the last step of InitUI; ResetUI checks it so it does not refresh detail panels
		/// before the lists exist.
		/// </summary>
		private Boolean mbIsInited = false;								//是否已经初始化过窗口

		#region 主动技能
		/// <summary>
		/// Set in InitUI only after the "Panel" node is found; until then GetInstance returns null.
		/// </summary>
		private static UISkillWindow SInstance = null;					//技能窗口单例

		private UICheckbox mkCBInitiative = null;					//主动技能选择按钮



		private GameObject mkInitiativePanel = null;		//主动技能面板

		private UIGrid mkInitiativeTable = null;			//主动技能列表

		/// <summary>
		/// -1 means the current selection came from the active list. OnClickFitOut uses this to
		/// choose between auto-placement and the chosen slot.
		/// </summary>
		private int miShortCutSelected = -1;				//快捷技能选择ID（负数为主动技能表被选中的技能）

		/// <summary>
		/// SelectInitiative sets it and SelectShortCut resets it to -1, so at most one of the two
		/// selection indices is non-negative after a click.
		/// </summary>
		private int miInitiativeSelected = -1;				//主动技能表选择ID

		private List<SkillItemInfo> mkInitiativeInfoList = null;		//主动技能列表Item列表

		/// <summary>
		/// For each slot, the index in mkInitiativeInfoList of the cell whose equipped marker this
		/// slot turned on, or -1. UpdateInitiativePutOn uses it to turn the old marker off.
		/// </summary>
		private int[] maShortCutIdx = new int[3];

		/// <summary>
		/// The capacity fixes the slot count: InitSkillTable loops up to Capacity and adds one
		/// entry per slot, which then matches maShortCutIdx.
		/// </summary>
		private List<SkillItemInfo>mkShortCutInfoList = new List<SkillItemInfo>(3);		//主动技能快捷栏

		private SkillDetailInfo mkInitiativeDetail = null;				//主动技能详细信息

		private UIImageButton mkBTNFitOut = null;						//技能装配按钮

		private UIImageButton mkBTNGetOff = null;						//技能卸载按钮

		private UIImageButton mkBTNLevelUp_Initi = null;				//技能升级按钮

		private UITexture mkDragObjctTexture = null;					//拖拽复制对象贴图控件


		#endregion 主动技能

		#region 被动技能
		private UICheckbox mkCBPassivity = null;					//被动技能选择按钮


		private GameObject mkPassivityPanel = null;					//技能选择面板

		private UIGrid mkPassivityTable = null;			//技能列表

		private int miPassiveSelected = -1;				//被动技能表选择ID

		private List<SkillItemInfo> mkPassivityInfoList = null;		//Item列表

		private SkillDetailInfo mkPassivityDetail = null;		//技能详细信息

		private UIImageButton mkBTNActive = null;					//技能学习按钮

		private UIImageButton mkBTNLevelUp_Pass = null;						//技能升级按钮

		#endregion 被动技能
		public UISkillWindow():base()
		{
			mPrefabName = "UISkillWindow";
		}

		/// <summary>
		/// Order matters here. The tables and the cell template must be found before
		/// InitSkillTable, which clones the template into the tables and selects the first cells
		/// into the detail panels created just above.
		/// </summary>
		protected override void InitUI()
		{
			base.InitUI ();

			if (null == mUIObject)
			{
				return;
			}

			// Always-update mode and the scroll-up and scroll-down alpha fades are set before the
			// panel lookup, so they apply even if the rest of the setup returns early.
			mbIsAlwaysUpdate = true;
			mFadeInFlag = (UIBaseWindow.EFade)(UIBaseWindow.EFade.F_AlphaScrollUp);
			mFadeOutFlag = (UIBaseWindow.EFade)(UIBaseWindow.EFade.F_AlphaScrollDown);

			Transform kSkillPanel = mUIObject.transform.Find("Panel");
			if (null == kSkillPanel)
			{
				return;
			}

			SInstance = this;

			mkDBSkillSev = DBManager.GetInstance().GetDB<DBSkillSev>();

			mkDBSkillWindow = DBManager.GetInstance ().GetDB<DBSkillWindow> ();

			Transform kTransform = kSkillPanel.Find("CheckGroup/Initiative");

			//主动技能被动技能切换按钮
			if (null != kTransform)
			{
				mkCBInitiative = kTransform.GetComponent<UICheckbox>() as UICheckbox;
			}
			kTransform = kSkillPanel.Find("CheckGroup/Passivity");
			if (null != kTransform)
			{
				mkCBPassivity = kTransform.GetComponent<UICheckbox>() as UICheckbox;
			}

			//关闭按钮
			kTransform = kSkillPanel.Find("ButtonClose");
			if (null != kTransform)
			{
				mkBTNClose = kTransform.GetComponent<UIButton>() as UIButton;
			}
			#region Initiative 主动技能
			

			kTransform = kSkillPanel.Find("InitiativePanel");
			//技能面板
			if (null != kTransform)
			{
				mkInitiativePanel = kTransform.gameObject;
			}

			kTransform = kSkillPanel.Find("PassivivyPanel");
			//技能面板
			if (null != kTransform)
			{
				mkPassivityPanel = kTransform.gameObject;
			}

			// The table lookups dereference mkInitiativePanel and mkPassivityPanel directly, so
			// both panel nodes have to exist by this point.
			kTransform = mkInitiativePanel.transform.Find("DragRoot/ItemScrollPanel/ItemTable");
			//技能表
			if (null != kTransform)
			{
				mkInitiativeTable = kTransform.GetComponent<UIGrid>() as UIGrid;
			}
			kTransform = mkPassivityPanel.transform.Find("DragRoot/ItemScrollPanel/ItemTable");
			//技能表
			if (null != kTransform)
			{
				mkPassivityTable = kTransform.GetComponent<UIGrid>() as UIGrid;
			}
	
			

			//技能模板
			kTransform = mkInitiativePanel.transform.Find("DragRoot/SkillItem");
			if (null != kTransform)
			{
				mkSkillItemTemplate = kTransform.gameObject;
			}

			if (null != mkInitiativePanel)
			{
				//技能详细
				kTransform = mkInitiativePanel.transform.Find("SelectedPanel");
				// The active side uses the subclass so the cost label is filled as well.
				mkInitiativeDetail = new InivSkillDetailInfo();
				mkInitiativeDetail.Init(kTransform);
				//技能装配按钮
				Transform kButtonTransform = kTransform.Find("BTNFitOut");
				if (null != kButtonTransform)
				{
					mkBTNFitOut = kButtonTransform.GetComponent<UIImageButton>() as UIImageButton;
					mkBTNFitOut.mOnClickBtn += OnClickFitOut;
				}

				//技能卸载按钮
				kButtonTransform = kTransform.Find("BTNGetOff");
				if (null != kButtonTransform)
				{
					mkBTNGetOff = kButtonTransform.GetComponent<UIImageButton>() as UIImageButton;
					mkBTNGetOff.mOnClickBtn += OnClickGetOff;
				}

				//技能升级按钮
				kButtonTransform = kTransform.Find("BTNLevelUp");
				if (null != kButtonTransform)
				{
					mkBTNLevelUp_Initi= kButtonTransform.GetComponent<UIImageButton>() as UIImageButton;
					// The level-up button carries the detail object as Param. OnClickLevelUp is
					// shared by both panels and reads the records from it.
					mkBTNLevelUp_Initi.Param = mkInitiativeDetail;
					mkBTNLevelUp_Initi.mOnClickBtnEx += OnClickLevelUp;
				}

			}
			#endregion Initiative 主动技能

			#region Passivity 被动技能
			
			if (null != mkPassivityPanel)
			{
				//技能详细
				kTransform = mkPassivityPanel.transform.Find("SelectedPanel");
				mkPassivityDetail = new SkillDetailInfo();
				mkPassivityDetail.Init(kTransform);

				//技能激活按钮
				Transform kButtonTransform = kTransform.Find("BTNActive");
				if (null != kButtonTransform)
				{
					mkBTNActive = kButtonTransform.GetComponent<UIImageButton>() as UIImageButton;
					// Param lets OnClickSkillActive read which skill record is now shown in the
					// passive detail panel.
					mkBTNActive.Param = mkPassivityDetail;
					mkBTNActive.mOnClickBtnEx += OnClickSkillActive;
				}

				//技能升级按钮
				kButtonTransform = kTransform.Find("BTNLevelUp");
				if (null != kButtonTransform)
				{
					mkBTNLevelUp_Pass = kButtonTransform.GetComponent<UIImageButton>() as UIImageButton;
					mkBTNLevelUp_Pass.Param = mkPassivityDetail;
					mkBTNLevelUp_Pass.mOnClickBtnEx += OnClickLevelUp;
				}
				
			}
			#endregion Passivity 被动技能



			InitSkillTable();

			mbIsInited = true;
		}

		/// <summary>
		/// Every subscription added here has a matching removal in UnInitEvent, so the handlers
		/// stop once the window tears down its events.
		/// </summary>
		protected override void InitEvent()
		{
			base.InitEvent ();

			//添加删除技能事件
			SkillManager.GetInstance().RegisterEvent(SkillManager.ChangeEvent.CE_SelfSkillChange, HandleSelfSkillChange);
			SkillManager.GetInstance().RegisterEvent(SkillManager.ChangeEvent.CE_ShortCutChange, HandleShortCutChange);
			SkillManager.GetInstance().RegisterEvent(SkillManager.ChangeEvent.CE_ShortCutUnlock, HandleUnlockSlot);
			SkillManager.GetInstance().RegisterEvent(SkillManager.ChangeEvent.CE_SkillLevelUp, HandleSelfSkillLevelUp);

			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, HandleAttributeChanged);

			//主动技能选择区的选择按钮
			mkCBInitiative.onStateChange += OnCheckInitiative;

			//被动技能选择区的选择按钮
			mkCBPassivity.onStateChange += OnCheckPassivity;


			//窗口关闭按钮
			mkBTNClose.mOnClickBtn += OnClickClose;


			// Bag changes can change skill-book counts, which decide whether the learnable effect
			// shows on unlearned cells.
			ItemManager.GetInstance().OnPageProChangeCallback += OnBagChange;
			ItemManager.GetInstance().OnRepItemDeleteCallback += OnBagChange;
		}

		protected override void UnInitUI()
		{
			base.UnInitUI ();

		}

		protected override void UnInitEvent()
		{
			base.UnInitEvent ();

			//删除技能数据更新事件
			SkillManager.GetInstance().UnregisterEvent(SkillManager.ChangeEvent.CE_SelfSkillChange, HandleSelfSkillChange);
			SkillManager.GetInstance().UnregisterEvent(SkillManager.ChangeEvent.CE_ShortCutChange, HandleShortCutChange);
			SkillManager.GetInstance().UnregisterEvent(SkillManager.ChangeEvent.CE_ShortCutUnlock, HandleUnlockSlot);
			SkillManager.GetInstance().UnregisterEvent(SkillManager.ChangeEvent.CE_SkillLevelUp, HandleSelfSkillLevelUp);

			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, HandleAttributeChanged);

			//主动技能选择区的选择按钮
			mkCBInitiative.onStateChange -= OnCheckInitiative;

			//被动技能选择区的选择按钮
			mkCBPassivity.onStateChange -= OnCheckPassivity;


			//窗口关闭按钮
			mkBTNClose.mOnClickBtn -= OnClickClose;
			ItemManager.GetInstance().OnPageProChangeCallback -= OnBagChange;
			ItemManager.GetInstance().OnRepItemDeleteCallback -= OnBagChange;
		}

		//主界面技能界面切换按钮选择回调
		public void OnCheckInitiative(Boolean bState)
		{
			mkInitiativePanel.SetActive(bState);
		}
		public void OnCheckPassivity(Boolean bState)
		{
			mkPassivityPanel.SetActive(bState);
		}
		/// <summary>
		/// 关闭按钮回调
		/// </summary>
		public void OnClickClose()
		{
			UIMainmapWindow kMainmapWindow = UIManager.GetInstance().GetWindow<UIMainmapWindow>();
			kMainmapWindow.SetCurChildWnd(null);
		}

		/// <summary>
		/// 初始化技能列表
		/// </summary>
		void InitSkillTable()
		{
			Actor localPlayer = Game.GetInstance().GetLocalPlayer();
			if (null == localPlayer)
			{
				Game.GetInstance().LogError("主角不存在?");
				return;
			}
			
			DBSkillWindow.ActorSkillInfos actorSkillInfos = mkDBSkillWindow.GetActorSkillInfos((uint)localPlayer.VocationID);
			if (null == actorSkillInfos)
			{
				Game.GetInstance().LogError(string.Format("SkillWindowInfo.xml不存在Type为[{0}]的记录", localPlayer.TypeIdx));
				return ;
			}

			//根据技能数量计算技能表大小

			Int32 iItemCnt = actorSkillInfos.mkInitiative.Count;

			mkInitiativeInfoList = new List<SkillItemInfo>(iItemCnt);
			// The drag copy stays hidden until OnDragItem shows it, and OnPressItem hides it again
			// on release.
			mkDragObjctTexture = mkInitiativePanel.transform.Find("DragObject/DragObjctTexture").GetComponent<UITexture>();
			mkDragObjctTexture.gameObject.SetActive(false);
			//生成主动技能表
			InitSkillItemList(mkInitiativeTable, actorSkillInfos.mkInitiative, mkInitiativeInfoList, OperationPanel.OP_Initiative, mkInitiativePanel.transform, OnClickSkillInitiativeItem);
			// Every active-list cell becomes a drag source. Dragging shows a copy of its icon, and
			// releasing the press hides that copy.
			foreach(SkillItemInfo item in mkInitiativeInfoList)
			{
				UIMyDragObject kDragObj = item.mkRoot.AddComponent<UIMyDragObject>();

				kDragObj.CommonParam		= item;
				kDragObj.OnDragCallBack		+= OnDragItem;
				kDragObj.OnPressCallBack	+= OnPressItem;
			}



			UIMyDragObject kDragObject = null;
			SkillItemInfo kItemInfo = null;
			DBSkillSev.SkillInfoSev kSkillInfo = null;

			//生成快捷技能列表
			SkillItemInfo kShortCutItem = null;
			GameObject kShortCutObj = null;
			// Builds each slot. A slot holding a skill borrows the config row of the matching list
			// cell. An empty slot at or above UnlockShortCut shows the lock and gets an unlock
			// button. Example: with UnlockShortCut 1, empty slots 1 and 2 are locked and slot 0 is
			// open.
			for (int i = 0; i < mkShortCutInfoList.Capacity; i++)
			{
				kShortCutItem = new SkillItemInfo();
				
				mkShortCutInfoList.Add(kShortCutItem);
				
				//主动技能快捷键
				kShortCutObj = mkInitiativePanel.transform.Find(string.Format("SkillShortCuts/SkillShortCut{0}", i)).gameObject;
				kShortCutItem.mkRoot = kShortCutObj;
				kShortCutItem.meOPType = OperationPanel.OP_InitiatvieShortCut;
				kSkillInfo = SkillManager.GetInstance().GetShortCutSkillInfo(i);
				Int32 iIndex = 0;
				// The slot's skill is matched against the learned list cells by exact skill ID. If
				// no cell matches, the slot is treated as empty.
				if (null != kSkillInfo && GetItemInfoBySkillID(kSkillInfo.muiID, mkInitiativeInfoList, out iIndex, out kItemInfo))
				{		
					InitSkillItemInfo(kShortCutItem, (byte)i, kShortCutObj, kItemInfo.mkWindowInfo, kSkillInfo);
					ShowLock(kShortCutItem, false);
				}
				else
				{
					InitSkillItemInfo(kShortCutItem, (byte)i, kShortCutObj, null, null);
					if (i >= SkillManager.GetInstance().UnlockShortCut)
					{
						ShowLock(kShortCutItem, true);
						UIButton kUnlockBtn = kShortCutObj.GetComponent<UIButton>();
						if (null != kUnlockBtn)
						{
							kUnlockBtn.enabled = true;
							kUnlockBtn.mOnClickBtn += OnClickUnlockButton;
						}
					}
					else
					{
						ShowLock(kShortCutItem, false);
					}
				}
				InitSkillIcon(kShortCutItem);
				InitSkillLevel(kShortCutItem);
				kShortCutItem.mkCheckBox.Param = new ItemCheckParam(OperationPanel.OP_InitiatvieShortCut, i);
				kShortCutItem.mkCheckBox.onStateChange += OnClickSkillShortCutItem;

				// Cleared first so UpdateInitiativePutOn sees no earlier marker and only turns on
				// the marker for the slot's current skill.
				maShortCutIdx[i] = -1;
				UpdateInitiativePutOn(i);

				// Slots are drop targets: OnDropShortCutItem receives cells dragged from the
				// active list.
				kDragObject = kShortCutItem.mkRoot.AddComponent<UIMyDragObject>();

				kDragObject.CommonParam		= kShortCutItem;
				kDragObject.OnDropCallback	+= OnDropShortCutItem;
				kDragObject.OnPressCallBack	+= OnPressItem;
			}

			//生成被动技能表
			iItemCnt = actorSkillInfos.mkPassivity.Count;

			mkPassivityInfoList = new List<SkillItemInfo>(iItemCnt);

			InitSkillItemList(mkPassivityTable, actorSkillInfos.mkPassivity, mkPassivityInfoList, OperationPanel.OP_Passivity, mkPassivityTable.transform, OnClickCommonItem);

			//主动技能
			if (mkInitiativeInfoList.Count > 0)
			{
				mkInitiativeInfoList[0].mkCheckBox.SetChecked = true;
				SelectInitiative(0);
			}

			//被动技能
			if (mkPassivityInfoList.Count > 0)
			{
				mkPassivityInfoList[0].mkCheckBox.SetChecked = true;
				SelectCommon(new ItemCheckParam(OperationPanel.OP_Passivity, 0));
			}

			// Only the passive list is checked for learnable effects (see
			// UpdateAllSkillSpritEffect).
			UpdateAllSkillSpritEffect();
		}

		/// <summary>
		/// 初始化技能列表
		/// </summary>
		private void InitSkillItemList(UIGrid kTable, List<DBSkillWindow.Data> kDatas, List<SkillItemInfo> kItemInfos, OperationPanel eOperationPanel, Transform kCheckRoot, UICheckbox.OnStateChange kFunc)
		{
			GameObject kSkillItemObj = null;

			SkillItemInfo kItemInfo = null;

			DBSkillWindow.Data kInfo = null;

			SkillManager kSkillManager = SkillManager.GetInstance ();

			for (Int32 i = 0; i < kDatas.Count; i++)
			{
				kItemInfo = new SkillItemInfo();
				kItemInfos.Add(kItemInfo);

				kInfo = kDatas[i];

				kSkillItemObj = UnityEngine.Object.Instantiate(mkSkillItemTemplate) as GameObject;
				kSkillItemObj.name = "InitiativeSkill" + i;
				kSkillItemObj.transform.parent = kTable.transform;

				// Assigning transform.parent keeps the world position, so the local transform is
				// reset for the clone to sit where the grid lays it out.
				kSkillItemObj.transform.localPosition = UnityEngine.Vector3.zero;
				kSkillItemObj.transform.localRotation = UnityEngine.Quaternion.identity;
				kSkillItemObj.transform.localScale	  = UnityEngine.Vector3.one;

				kSkillItemObj.SetActive(true);

				InitSkillItemInfo(kItemInfo, (byte)i, kSkillItemObj, kInfo, kSkillManager.GetSelfSkillByIDPre(kInfo.IDPre));

				InitSkillIcon(kItemInfo);

				InitSkillLevel(kItemInfo);

				InitSkillLock(kItemInfo);

				kItemInfo.meOPType = eOperationPanel;

				// UICheckbox 单选切换 
				kItemInfo.mkCheckBox.radioButtonRoot = kCheckRoot;
				// The stored index equals the cell's position in kItemInfos, which is what the
				// select callbacks use to index back into the list.
				kItemInfo.mkCheckBox.Param = new ItemCheckParam(eOperationPanel, i);

				kItemInfo.mkCheckBox.onStateChange += kFunc;
			}


			kTable.Reposition();
		}

		//初始化技能Item信息
		private void InitSkillItemInfo(SkillItemInfo kItemInfo, Byte btIndex, GameObject kItemOjb, DBSkillWindow.Data kInfo, DBSkillSev.SkillInfoSev kSkill)
		{
			Transform kTransform;

			kItemInfo.mkRoot = kItemOjb;

			kItemInfo.mbtIndex = btIndex;

			UICheckbox kCheckBox = kItemOjb.GetComponent<UICheckbox>() as UICheckbox;

			kItemInfo.mkCheckBox = kCheckBox;

			kTransform = kItemOjb.transform.Find("Icon");

			kItemInfo.mkIcon = kTransform.GetComponent<UITexture>() as UITexture;

			kTransform = kItemOjb.transform.Find("Label");

			kItemInfo.mkLevel = kTransform.GetComponent<UILabel>() as UILabel;


			//被送屏控件通知
			kTransform = kItemOjb.transform.Find("LabelPuton");

			if (null != kTransform)
			{
				kItemInfo.mkPutOn = kTransform.gameObject;

				kTransform.gameObject.SetActive(false);
			}

			kTransform = kItemOjb.transform.Find("LockBackground");

			kItemInfo.mkLockBackGround = kTransform.GetComponent<UITexture>() as UITexture;


			kTransform = kItemOjb.transform.Find("SpriteEffectRoot/SpriteEffect");

			if (null != kTransform)
			{
				kItemInfo.mkSpriteAnimation = kTransform.GetComponent<UISpriteAnimation>() as UISpriteAnimation;
				ShowSpritEffect(kItemInfo, false);
			}

			kItemInfo.mkWindowInfo = kInfo;

			kItemInfo.mkSkill = kSkill;
		}

		//显示技能可学习精灵特效
		private void ShowSpritEffect(SkillItemInfo kItem, bool bShow)
		{
			if (null != kItem.mkSpriteAnimation)
			{
				kItem.mkSpriteAnimation.gameObject.SetActive(bShow);
			}
		}

		//显示图标暗显
		private void ShowLock(SkillItemInfo kItem, bool bShow)
		{
			kItem.mkLockBackGround.gameObject.SetActive(bShow);
		}


		//显示技能激活状态
		private void ShowActive(SkillItemInfo kItem, bool bShow)
		{
			ShowLock(kItem, !bShow);
			if (bShow)
			{
				kItem.mkIcon.color = Color.white;
				ShowSpritEffect(kItem, false);
			}
			else
			{
				kItem.mkIcon.color = Color.gray;
			}
		}

		//指定技能信息是否没学

		private Boolean IsLock(SkillItemInfo kItem)
		{
			if (kItem == null)
			{
				return true;
			}
			return null == kItem.mkSkill;
		}

		private void InitSkillIcon(SkillItemInfo kItemInfo)
		{
			if (null != kItemInfo.mkWindowInfo)
			{
				// Loads the icon through ItemManager using the config row's Image; a cell with no
				// config row gets no texture.
				ItemManager.GetInstance().GetItemIcon(kItemInfo.mkIcon, kItemInfo.mkWindowInfo.Image);
			}
			else
			{
				kItemInfo.mkIcon.mainTexture = null;
			}
		}

		private void InitSkillLevel(SkillItemInfo kItemInfo)
		{
			if (null != kItemInfo.mkSkill)
			{
				kItemInfo.mkLevel.text = kItemInfo.mkSkill.mbtSkillLevel.ToString();
			}
			else
			{
				kItemInfo.mkLevel.text = "";
			}
		}

		private void InitSkillLock(SkillItemInfo kItemInfo)
		{
			if (null != kItemInfo.mkSkill)
			{
				ShowActive(kItemInfo, true);
			}
			else
			{
				ShowActive(kItemInfo, false);
			}
		}

		#region 主动技能

		/// <summary>
		/// 选择主动技能中的技能回调
		/// </summary>
		private void OnClickSkillInitiativeItem(Boolean bState)
		{
			if (bState)
			{
				SelectInitiative((UICheckbox.current.Param as ItemCheckParam).miIndex);
			}
		}

		private void OnClickCommonItem(Boolean bState)
		{
			if (bState)
			{
				SelectCommon((UICheckbox.current.Param as ItemCheckParam));
			}
		}

		/// <summary>
		/// 选择快捷栏中的技能回调
		/// </summary>
		private void OnClickSkillShortCutItem(Boolean bState)
		{
			if (bState)
			{
				SelectShortCut((UICheckbox.current.Param as ItemCheckParam).miIndex);
			}
		}


		private void OnClickUnlockButton()
		{
			// The cost is 100 times the number of slots already unlocked; for example, with 2
			// unlocked it is 200. The same amount is passed on to OnUnlockDialogOK as its param.
			int unlockCost = 100 * SkillManager.GetInstance().UnlockShortCut;
			string unlockMsg = string.Format("开启该技能格需花费[ff0000]{0}[-]金币\n（优先使用绑定金币）", unlockCost);
			UIManager.GetInstance().ShowNoticeDlg(unlockMsg, OnUnlockDialogOK, null, unlockCost);
		}

		#endregion 主动技能

		/// <summary>
		/// Linear scans like this one return the first match with its index. They return false with
		/// -1 and null when nothing matches.
		/// </summary>
		private Boolean GetItemInfoByCheckBox(UICheckbox kKey, List<SkillItemInfo> kSkillList, out Int32 iIndex, out SkillItemInfo kInfo)
		{
			SkillItemInfo item;
			for (int i=0;i<kSkillList.Count;i++)
			{
				item = kSkillList[i];
				if (item.mkCheckBox == kKey)
				{
					iIndex = i;
					kInfo = item;
					return true;
				}
			}
			iIndex = -1;
			kInfo = null;
			return false;
		}

		/// <summary>
		/// Matches the exact skill ID, which includes the level, and skips cells with no learned
		/// record.
		/// </summary>
		private Boolean GetItemInfoBySkillID(uint uiSkillID, List<SkillItemInfo> kSkillList, out Int32 iIndex, out SkillItemInfo kInfo)
		{
			SkillItemInfo item;
			for (int i=0;i<kSkillList.Count;i++)
			{
				item = kSkillList[i];
				if (null != item.mkSkill && item.mkSkill.muiID == uiSkillID)
				{
					iIndex = i;
					kInfo = item;
					return true;
				}
			}
			iIndex = -1;
			kInfo = null;
			return false;
		}

		/// <summary>
		/// Matches on the config row's IDPre, whether or not the skill is learned. Callers get
		/// IDPre by dividing a skill ID by 1000.
		/// </summary>
		private Boolean GetItemInfoByIDPre(uint uiIDPre, List<SkillItemInfo> kSkillList, out Int32 iIndex, out SkillItemInfo kInfo)
		{
			SkillItemInfo item;
			for (int i=0;i<kSkillList.Count;i++)
			{
				item = kSkillList[i];
				if (null != item.mkWindowInfo && item.mkWindowInfo.IDPre == uiIDPre)
				{
					iIndex = i;
					kInfo = item;
					return true;
				}
			}
			iIndex = -1;
			kInfo = null;
			return false;
		}
		/// <summary>
		/// 选择主动技能中的某项技能
		/// </summary>
		private void SelectInitiative(Int32 iIndex)
		{
			miShortCutSelected = -1;
			miInitiativeSelected = iIndex;
			SkillItemInfo kItem = mkInitiativeInfoList[iIndex];
			ShowInfoToInitiative(kItem);
	

			
		}
		/// <summary>
		/// 选择快捷栏中的某项技能
		/// </summary>
		private void SelectShortCut(Int32 iIndex)
		{
			miShortCutSelected = iIndex;
			miInitiativeSelected = -1;
			SkillItemInfo kItem = mkShortCutInfoList[iIndex];
			if (null != kItem.mkWindowInfo)
			{
				ShowInfoToInitiative(kItem);
			}

		}

		/// <summary>
		/// Only the passive panel type selects a cell here; it records the index and shows that
		/// cell's details.
		/// </summary>
		private void SelectCommon(ItemCheckParam kParam)
		{
			SkillItemInfo kItemInfo = null;
			switch(kParam.meOPType)
			{
			case OperationPanel.OP_Passivity:
				miPassiveSelected = kParam.miIndex;
				kItemInfo = mkPassivityInfoList[kParam.miIndex];
				break;
			}
			ShowInfoToCommon(kParam.meOPType, kItemInfo);
		}

		/// <summary>
		/// Not learned: the first-level record is both base and requirement, and fit-out and
		/// level-up are disabled. Learned: the base is the learned record and the requirement is
		/// the next-level record, if any. Level-up is enabled only when a next level exists.
		/// </summary>
		private void ShowInfoToInitiative(SkillItemInfo kItemInfo)
		{
			DBSkillSev.SkillInfoSev kBaseInfo = null;
			DBSkillSev.SkillInfoSev kRequireInfo = null;

			Boolean bIsLock = IsLock(kItemInfo);
			EnableFitoutGetOff(!bIsLock);
			// 没学
			if (bIsLock)
			{
				EnableLevelUpIniti(false);
				kBaseInfo = mkDBSkillSev.GetSkillInfo(kItemInfo.mkWindowInfo.FirstID);
				kRequireInfo = kBaseInfo;
			}
			else
			{
				kBaseInfo = kItemInfo.mkSkill;
				if (kBaseInfo.muiNextSkill != 0)
				{
					kRequireInfo = mkDBSkillSev.GetSkillInfo(kBaseInfo.muiNextSkill);
				}

				if (null == kRequireInfo)
				{
					EnableLevelUpIniti(false);
				}
				else
				{
					EnableLevelUpIniti(true);
				}
			}

			mkInitiativeDetail.ModifySelectdSkillDetail(kItemInfo.mkIcon.mainTexture, kBaseInfo, kRequireInfo);

			Boolean bPutOn = false;

			// The skill counts as equipped when an unlocked slot shares the same config row
			// reference. Fit Out or Get Off is then shown, never both.
			for (int i = 0; i < SkillManager.GetInstance().UnlockShortCut; i++)
			{
				if (mkShortCutInfoList[i].mkWindowInfo == kItemInfo.mkWindowInfo)
				{
					bPutOn = true;
					break;
				}
			}

			mkBTNFitOut.gameObject.SetActive(!bPutOn);
			mkBTNGetOff.gameObject.SetActive(bPutOn);
		}

		/// <summary>
		/// Sets both the button's interactive state and the component's enabled flag.
		/// </summary>
		private void EnableLevelUpIniti(Boolean bEnable)
		{
			mkBTNLevelUp_Initi.isEnabled = bEnable;
			mkBTNLevelUp_Initi.enabled = bEnable;
		}

		private void EnableFitoutGetOff(Boolean bEnable)
		{
			mkBTNFitOut.isEnabled = bEnable;
			mkBTNFitOut.enabled = bEnable;
			mkBTNGetOff.isEnabled = bEnable;
			mkBTNGetOff.enabled = bEnable;
		}

		private void EnableActive(Boolean bEnable)
		{
			mkBTNActive.isEnabled = bEnable;
			mkBTNActive.enabled = bEnable;
		}

		/// <summary>
		/// bIsUnlock holds IsLock's result, so it is true for a skill not yet learned. Then the
		/// activate button shows and the level-up button hides; a learned skill shows the reverse.
		/// </summary>
		private void ShowInfoToCommon(OperationPanel eOperationPanel, SkillItemInfo kItemInfo)
		{
			DBSkillSev.SkillInfoSev kBaseInfo = null;
			DBSkillSev.SkillInfoSev kRequireInfo = null;

			//该技能是否被激活
			Boolean bIsUnlock = IsLock(kItemInfo);

			UIImageButton kButton = null;
			SkillDetailInfo kDetail = null;
			switch(eOperationPanel)
			{
			case OperationPanel.OP_Passivity:
				mkBTNActive.gameObject.SetActive(bIsUnlock);
				mkBTNLevelUp_Pass.gameObject.SetActive(!bIsUnlock);
				kButton = mkBTNLevelUp_Pass;
				kDetail = mkPassivityDetail;
				break;
			}
			if (bIsUnlock)		// 没学
			{
				kBaseInfo = mkDBSkillSev.GetSkillInfo(kItemInfo.mkWindowInfo.FirstID);
				kRequireInfo = kBaseInfo;
			}
			else
			{
				kBaseInfo = kItemInfo.mkSkill;
				if (kBaseInfo.muiNextSkill != 0)
				{
					kRequireInfo = mkDBSkillSev.GetSkillInfo(kBaseInfo.muiNextSkill);
				}

				if (null == kRequireInfo)
				{
					EnableLevelUp(kButton, false);
				}
				else
				{
					EnableLevelUp(kButton, true);
				}
			}

			kDetail.ModifySelectdSkillDetail(kItemInfo.mkIcon.mainTexture, kBaseInfo, kRequireInfo);
		}

		private void EnableLevelUp(UIImageButton kButton, Boolean bEnable)
		{
			kButton.isEnabled = bEnable;
			kButton.enabled = bEnable;
		}

		//技能装配
		private void OnClickFitOut()
		{
			// 自动装配
			if (miShortCutSelected == -1)
			{
				for (int i = 0; i < SkillManager.GetInstance().UnlockShortCut; i++)
				{
					if (SkillManager.GetInstance().GetShortCutSkillID(i) == 0)
					{
						SkillManager.GetInstance().SendAddSkillToSlot((byte)i, mkInitiativeDetail.mkBaseInfo.muiID);
						return;
					}
				}

				UINotifyMessageManager.GetInstance().ShowMessage(12);
			}
			// 手动装配
			else
			{
				if (miShortCutSelected < SkillManager.GetInstance().UnlockShortCut)
				{
					SkillManager.GetInstance().SendAddSkillToSlot((byte)miShortCutSelected, mkInitiativeDetail.mkBaseInfo.muiID);
				}
				else
				{
					UINotifyMessageManager.GetInstance().ShowMessage(13);
				}
			}
		}

		//技能卸载
		private void OnClickGetOff()
		{
			SkillItemInfo kItem;
			Int32 iIndex;
			if (GetItemInfoBySkillID(mkInitiativeDetail.mkBaseInfo.muiID, mkShortCutInfoList, out iIndex, out kItem))
			{
				SkillManager.GetInstance().SendRemoveSkillFromSlot((byte)iIndex);
			}
		}

        //技能编辑
        private void OnClickCmdEdit()
        {
			UIMainmapWindow kMainmapWindow = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
			if (null == kMainmapWindow)
            {
                return;
            }

			UISkillCommandWindow kCommandWindow = UIManager.GetInstance().GetWindow("UISkillCommandWindow") as UISkillCommandWindow;
			if (null == kCommandWindow)
			{
				kCommandWindow = UIManager.GetInstance().CreateWindow("UISkillCommandWindow") as UISkillCommandWindow;
				kMainmapWindow.AddChildWindow(kCommandWindow);
			}

			if (null != kCommandWindow)
			{
				kMainmapWindow.SetCurChildWnd(kCommandWindow);
				kCommandWindow.ChangeVisible();
			}

			kCommandWindow.SetSelectedSkillItem(mkInitiativeDetail.mkBaseInfo.muiID);
        }

		//技能激活
		private void OnClickSkillActive(UIImageButton kButton)
		{
			SkillManager.GetInstance().SkillActiveBySkillInfo((kButton.Param as SkillDetailInfo).mkBaseInfo);
		}

		//技能升级
		private void OnClickLevelUp(UIImageButton kButton)
		{
			SkillDetailInfo kInfo = kButton.Param as SkillDetailInfo;

			SkillManager.GetInstance().SkillLevelUp(kInfo.mkBaseInfo, kInfo.mkReauirementInfo);
		}

		/// <summary>
		/// Finds the shown skill's cell again by IDPre and redraws it, so a newer learned record is
		/// used. Example: shown ID 12003 gives IDPre 12.
		/// </summary>
		private void UpdateInitiativeSelectInfo()
		{
			Int32 iIndex = 0;
			SkillItemInfo kItem;
			if (null != mkInitiativeDetail.mkBaseInfo && GetItemInfoByIDPre(mkInitiativeDetail.mkBaseInfo.muiID / 1000, mkInitiativeInfoList, out iIndex, out kItem))
			{
				ShowInfoToInitiative(kItem);
			}
		}
		private void UpdatePassivitySelectInfo()
		{
			Int32 iIndex = 0;
			SkillItemInfo kItem;
			if (null != mkPassivityDetail.mkBaseInfo && GetItemInfoByIDPre(mkPassivityDetail.mkBaseInfo.muiID / 1000, mkPassivityInfoList, out iIndex, out kItem))
			{
				ShowInfoToCommon(OperationPanel.OP_Passivity, kItem);
			}
		}

		/// <summary>
		/// Refreshes both detail panels once initialised, which recolours the requirement labels
		/// against the player's current values.
		/// </summary>
		protected override void ResetUI()
		{
			base.ResetUI ();
			if (mbIsInited)
			{
				UpdateInitiativeSelectInfo();
				UpdatePassivitySelectInfo();
			}
		}

		/// <summary>
		/// param is the boxed cost from OnClickUnlockButton. The unlock request is sent only if
		/// bind gold covers it; otherwise notice 2 is shown.
		/// </summary>
		public void OnUnlockDialogOK(object param)
		{
			Actor kActor = Game.GetInstance().GetLocalPlayer();
			if (null != kActor)
			{
				if (kActor.IsBindGoldEnough((int)param))
				{
					SkillManager.GetInstance().SendUnlockSkillSlot();
				} 
				else
				{
					UINotifyMessageManager.GetInstance().ShowMessage(2);
				}
			}
		}

		#region 公共逻辑

		/// <summary>
		/// 切换操作界面
		/// </summary>
		/// <param name="eOperationPanel">操作界面枚举</param>
		public void SwitchOperationPanel(OperationPanel eOperationPanel)
		{
			switch(eOperationPanel)
			{
			case OperationPanel.OP_Initiative:
			case OperationPanel.OP_InitiatvieShortCut:
				mkCBInitiative.isChecked = true;
				break;
			case OperationPanel.OP_Passivity:
				mkCBPassivity.isChecked = true;
				break;
			}
		}

		//判断是否弹出学习满足条件技能项
		private void UpdateSkillSpritEffect(List<SkillItemInfo> kSkillInfos)
		{
			DBSkillSev.SkillInfoSev kInfo = null;
			ItemManager itemManager = ItemManager.GetInstance();

			foreach(SkillItemInfo info in kSkillInfos)
			{
				if (IsLock(info))
				{
					kInfo = DBSkillSev.GetInstance().GetSkillInfo(info.mkWindowInfo.FirstID);
					if (kInfo != null && itemManager.GetItemCount(kInfo.muiRequireSkillBook) != 0)
					{
						ShowSpritEffect(info, true);
					}
					else
					{
						ShowSpritEffect(info, false);
					}
				}
			}
		}

		private void UpdateAllSkillSpritEffect()
		{
			UpdateSkillSpritEffect(mkPassivityInfoList);
		}


		#endregion 公共逻辑
		/// <summary>
		/// Example: slot 0 last marked cell 4 and now holds the skill of cell 2. Cell 2's marker
		/// turns on, maShortCutIdx[0] becomes 2, and cell 4's marker turns off. An emptied slot
		/// turns off its old cell and stores -1.
		/// </summary>
		private void UpdateInitiativePutOn(int iIndex)
		{
			if (iIndex >= 3)
			{
				return;
			}

			DBSkillSev.SkillInfoSev kInfo = SkillManager.GetInstance().GetShortCutSkillInfo(iIndex);

			Int32 iChangeIndex = -1;
			if (null == kInfo)
			{
				iChangeIndex = maShortCutIdx[iIndex];
				maShortCutIdx[iIndex] = -1;
			}
			else
			{
				SkillItemInfo kItemInfo;
				Int32 iIndex1 = 0;
				Boolean bRet = GetItemInfoBySkillID(kInfo.muiID, mkInitiativeInfoList, out iIndex1, out kItemInfo);
				if (bRet)
				{
					kItemInfo.mkPutOn.SetActive(true);
					if (iIndex1 != maShortCutIdx[iIndex])
					{
						iChangeIndex = maShortCutIdx[iIndex];
						maShortCutIdx[iIndex] = iIndex1;
					}
				}

			}

			if (iChangeIndex != -1 && iChangeIndex < mkInitiativeInfoList.Count)
			{
				mkInitiativeInfoList[iChangeIndex].mkPutOn.SetActive(false);
			}
		}

		/// <summary>
		/// 拖拽复制
		/// </summary>
		/// <param name="caller">控件所属对象</param>
		/// <param name="delta">拖拽偏移</param>
		private void OnDragItem(UIMyDragObject caller, Vector2 delta)
		{
			//未解锁
			if(IsLock(caller.CommonParam as SkillItemInfo))
			{
				return ;
			}

			if (!mkDragObjctTexture.gameObject.activeSelf)
			{
				mkDragObjctTexture.gameObject.SetActive(true);
				SkillItemInfo item = caller.CommonParam as SkillItemInfo;
				if(item != null)
					mkDragObjctTexture.mainTexture = item.mkIcon.mainTexture;
				else
				{
					Debug.LogError("为复制信息的拖拽控件");
				}
			}

			Vector3 pos = UIManager.GetInstance().UIMain.MainCam.ScreenToWorldPoint(Input.mousePosition);
			pos.z = mkDragObjctTexture.transform.position.z;
			mkDragObjctTexture.transform.position = pos;
			
		}

		/// <summary>
		/// caller is the slot and drop is the dragged cell. A request is sent only when the slot is
		/// unlocked, the cell comes from the active list, and the slot does not already hold that
		/// exact skill.
		/// </summary>
		private void OnDropShortCutItem(UIMyDragObject caller, UIMyDragObject drop)
		{
			//界面失活时可能触发
			if (null == drop)
			{
				return;
			}
			//未解锁
			if(IsLock(drop.CommonParam as SkillItemInfo))
			{
				return ;
			}
			SkillItemInfo dropItem = drop.CommonParam as SkillItemInfo;			//被拖过来的技能
			SkillItemInfo item = caller.CommonParam as SkillItemInfo;			//被拖技能的接受者
			if(dropItem == null || item == null)
			{
				return;
			}
			if (item.mbtIndex < SkillManager.GetInstance().UnlockShortCut	//目标位置已解锁
				&&dropItem.meOPType == OperationPanel.OP_Initiative)			//被拖技能来自于技能列表中
			{	
				if(!(item.mkSkill != null && dropItem.mkSkill.muiID == item.mkSkill.muiID))
				{
					SkillManager.GetInstance().SendAddSkillToSlot(item.mbtIndex, dropItem.mkSkill.muiID);
				}
			}
		}

		/// <summary>
		/// Releasing the press hides the drag copy, whether or not it was dropped on a slot.
		/// </summary>
		private void OnPressItem(UIMyDragObject caller, Boolean press)
		{
			if (!press)
			{
				mkDragObjctTexture.gameObject.SetActive(false);
			}
		}

		public static UISkillWindow GetInstance()
		{
			return UISkillWindow.SInstance as UISkillWindow;
		}

		#region 消息响应函数
		/// <summary>
		/// For each slot now below UnlockShortCut that holds no skill, this removes the lock
		/// overlay and unhooks its unlock button.
		/// </summary>
		private void HandleUnlockSlot(CEventBaseArgs kArgs)
		{
			for (int i = 0; i < SkillManager.GetInstance().UnlockShortCut; i++)
			{
				SkillItemInfo kItemInfo = mkShortCutInfoList[i];

				if (IsLock(kItemInfo))
				{
					ShowLock(kItemInfo, false);
					UIButton kUnlockBtn = kItemInfo.mkCheckBox.GetComponent<UIButton>();
					if (null != kUnlockBtn)
					{
						kUnlockBtn.enabled = false;
						kUnlockBtn.mOnClickBtn -= OnClickUnlockButton;
					}
				}
			}
		}

		//技能信息改变
		private void HandleSelfSkillChange(CEventBaseArgs kArgs)
		{
			SkillManager.EventArgsSkillChanged kChangedArgs = kArgs as SkillManager.EventArgsSkillChanged;
			DBSkillSev.SkillInfoSev kChangedInfo = kChangedArgs.ChangedSkill;
			if(null == kChangedInfo)
				return;

			Int32 iIndex = 0;
			SkillItemInfo kItemInfo;
			UInt32 uiIDPre = kChangedInfo.muiID / 1000;

			//更新主动技能
			if (GetItemInfoByIDPre(uiIDPre, mkInitiativeInfoList, out iIndex, out kItemInfo))
			{
				ShowActive(kItemInfo, true);
				kItemInfo.mkSkill = kChangedInfo;
				InitSkillLevel(kItemInfo);

				UpdateInitiativeSelectInfo();

			}

			//更新被动技能
			else if (GetItemInfoByIDPre(uiIDPre, mkPassivityInfoList, out iIndex, out kItemInfo))
			{
				ShowActive(kItemInfo, true);
				kItemInfo.mkSkill = kChangedInfo;
				InitSkillLevel(kItemInfo);

				UpdatePassivitySelectInfo();
			}
		}

		//技能升级
		private void HandleSelfSkillLevelUp(CEventBaseArgs kArgs)
		{
			SkillManager.EventArgsSkillChanged kChangedArgs = kArgs as SkillManager.EventArgsSkillChanged;
			DBSkillSev.SkillInfoSev kChangedInfo = kChangedArgs.ChangedSkill;
			if(null == kChangedInfo)
				return;

			Int32 iIndex = 0;
			SkillItemInfo kItemInfo;
			UInt32 uiIDPre = kChangedInfo.muiID / 1000;

			//更新主动技能
			if (GetItemInfoByIDPre(uiIDPre, mkInitiativeInfoList, out iIndex, out kItemInfo))
			{
				mkInitiativeDetail.LevelupEffectEnable(true);
			}

			//更新被动技能
			else if (GetItemInfoByIDPre(uiIDPre, mkPassivityInfoList, out iIndex, out kItemInfo))
			{
				mkPassivityDetail.LevelupEffectEnable(true);
			}
		}

		//快捷栏改变
		private void HandleShortCutChange(CEventBaseArgs kArgs)
		{
			CEventByteArgs kChangedArgs = kArgs as CEventByteArgs;
			DBSkillSev.SkillInfoSev kChangedInfo = SkillManager.GetInstance().GetShortCutSkillInfo(kChangedArgs.BTValue);
			SkillItemInfo kItemInfo = mkShortCutInfoList[kChangedArgs.BTValue];

			Int32 iIndex = 0;
			SkillItemInfo kTightInfo;
			if (null != kChangedInfo && GetItemInfoBySkillID(kChangedInfo.muiID, mkInitiativeInfoList, out iIndex, out kTightInfo))
			{
				kItemInfo.mkWindowInfo = kTightInfo.mkWindowInfo;
				kItemInfo.mkSkill	   = kTightInfo.mkSkill;
			}
			else
			{
				kItemInfo.mkWindowInfo = null;
				kItemInfo.mkSkill	   = null;
			}

			InitSkillIcon(kItemInfo);
			InitSkillLevel(kItemInfo);

			UpdateInitiativePutOn(kChangedArgs.BTValue);
			UpdateInitiativeSelectInfo();
		}

		//属性变化
		private void HandleAttributeChanged(CEventBaseArgs kArgs)
		{
			CEventActorArgs kInfo = kArgs as CEventActorArgs;
			Actor kActor = Game.GetInstance().GetLocalPlayer();
			if (kInfo.Act == kActor)
			{
				ResetUI();
			}
		}

		/// <summary>
		/// Item page or deletion changes re-check the learnable effect on unlearned cells.
		/// </summary>
		private void OnBagChange(zenvodor.app.item.ItemStorageType group, ushort page)
		{
			UpdateAllSkillSpritEffect();
		}

		#endregion 消息响应函数

	}
}
