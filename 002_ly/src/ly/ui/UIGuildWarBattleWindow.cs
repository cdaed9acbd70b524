/*
 * Shows a guild-war invasion screen that pairs the local character with a matched defender and
 * tracks the local character's battle state. After base InitUI binds the close and help buttons,
 * InitUIWidget resolves the widgets and InitEvent subscribes to two network notifications. Match
 * results load each side's 3D model into a preview texture through asynchronous asset loading.
 * Battle reports update HP, lives and the win/loss record, and rebind the recovery button. Button
 * presses open gold-cost dialogs or send requests keyed by GuildWarManager.SLastSelectID, while
 * the static SIsWindowOpen flag lets other code see whether the window is showing.
 */
namespace ly.ui
{
	using System;
	using Quabeto;
	using UnityEngine;
	using zenvodor.app.activity;
	using static zenvodor.protocol.c2ss;
	using static zenvodor.protocol.ss2c;
	
	public class UIGuildWarBattleWindow : UIGuildWarOperationWindow
	{	
		/// <summary>
		/// Fixed yaw in degrees about the up axis, given to every preview model instantiated in
		/// _ActorAssetLoaded.
		/// </summary>
		private const float SRot = 180f - 86 + 222f;
		private const uint SMaxReportCount = 30000;
		
		/// <summary>
		/// The two preview models are spawned 10 units apart on x, and each is shown through its
		/// own preview texture.
		/// </summary>
		private static readonly Vector3 SMyModelPos = new Vector3(0.0f, 0.0f, 0.0f);
		private static readonly Vector3 SDefenderModelPos = new Vector3(10.0f, 0.0f, 0.0f);
		
		/// Controls
		private UIPreviewTexture mkMyPhoto;				// 自己的头像		
		private UIPreviewTexture mkDefenderPhoto;			// 防守者的头像
		private UILabel mkMyInfoLabel;					// 自己的公会名称
		private UILabel mkDefenderInfoLabel;				// 防守者的公会名称

		private UISlider mkInvasionSlider;				// 攻城进度条
		private UILabel mkLabelProgress;					// 攻城进度label
		
		private UISlider mkMyHPSlider;					// 自己的HP进展条
		private UILabel mkMyHP;							// 自己的HP文字	
		private UILabel mkMyLifeValue;					// 自己的life条
		private UILabel mkMyBattleInfo;					// 自己的战绩
		private UILabel mkMyName;							// 自己的名字
		private UILabel mkDefenderName;					// 防守者的名字
		private UILabel mkLabelLifeRecoverBtn;			// 按钮上的label
		
		private UIImageButton mkIBLifeRecover;
		private UIImageButton mkIBJoinInvasion;			// 参与攻城
		
		/// <summary>
		/// Holds the last battle report for the local character; it starts as a freshly built
		/// message and is replaced only in HandleNotifyGuildWarBattleInfo, and the button handlers
		/// read their HP, life and revive counts from it.
		/// </summary>
		private NotifyGuildWarBattleInfo mkMyBattleInfoMsg = new NotifyGuildWarBattleInfo();	// 自己的战报信息
	
		/// <summary>
		/// Set true in ResetVar and cleared in both HideUI and OnClose.
		/// </summary>
		private static bool SIsWindowOpen = false;
		public static bool IsWindowOpen
		{
			get	{return SIsWindowOpen;}
			set {SIsWindowOpen = value;}
		}
		
		#region UIBaseWindow

		protected override void InitUI()
		{
			// The base InitUI resolves mkRoot and wires the close and help buttons before any
			// widgets here are looked up.
			base.InitUI();
			
			// An exception from a missing child path is reported through SendCoreDump and not
			// rethrown; widgets assigned before the failure stay set and the rest stay null.
			try
			{
				InitUIWidget();
			}
			catch(Exception kEx)
			{
				ly.Game.GetInstance().SendCoreDump(kEx.Message, System.Environment.StackTrace, UnityEngine.LogType.Exception);
			}
		}
		
		private void InitUIWidget()
		{
			mkMyPhoto = mUIObject.transform.Find("CameraMyPhoto").GetComponent<UIPreviewTexture>();
			mkDefenderPhoto = mUIObject.transform.Find("CameraDefenderPhoto").GetComponent<UIPreviewTexture>();		
			Transform kPanel = mUIObject.transform.Find("Panel");	
			{	
				mkMyInfoLabel = kPanel.Find("MyInfo/LabelName").GetComponent<UILabel>();
				mkDefenderInfoLabel = kPanel.Find("DefenderInfo/LabelName").GetComponent<UILabel>();				
				mkMyName = 	kPanel.Find("MyPhoto/LabelName").GetComponent<UILabel>();
				mkDefenderName = kPanel.Find("DefenderPhoto/LabelName").GetComponent<UILabel>();	
				
				Transform kBattleInfo = kPanel.Find("BattleInfo");
				{
					Transform kBottomRoot = kBattleInfo.Find("BottomRoot");
					mkMyHPSlider = kBottomRoot.Find("SliderHP").GetComponent<UISlider>();
					mkMyHP = kBottomRoot.Find("LabelHPValue").GetComponent<UILabel>();
					mkMyLifeValue = kBottomRoot.Find("LabelMyLife_v").GetComponent<UILabel>();
					mkMyBattleInfo = kBottomRoot.Find("LabelMyBattleInfo").GetComponent<UILabel>();
					
					mkIBLifeRecover = kBottomRoot.Find("IBLifeRecover").GetComponent<UIImageButton>();
					mkLabelLifeRecoverBtn = mkIBLifeRecover.transform.Find("Label").GetComponent<UILabel>();			
					mkIBJoinInvasion = kBottomRoot.Find("IBJoinInvasion").GetComponent<UIImageButton>();
					
					Transform kSliderRoot = kBattleInfo.Find("SliderRoot");				
					{
						mkInvasionSlider = kSliderRoot.Find("Slider").GetComponent<UISlider>();
						mkLabelProgress = kSliderRoot.Find("LabelProgress").GetComponent<UILabel>();
					}
				}
			}											
		}
		
		protected override void ResetVar()
		{
			SIsWindowOpen = true;
			// Joining stays disabled until a match result names a character other than the local
			// one, which enables it in UpdateDefenderInfo.
			EnableJoinInvasion( false );
		}
		
		protected override void HideUI()
		{
			// Destroys the instantiated preview models before the base hide runs.
			DestroyAllPhoto();
	
			base.HideUI();
			SIsWindowOpen = false;
		}
		
		#endregion
		
		#region EventFunction
		
		/// 订阅事件
		protected override void InitEvent()
		{
			Game kGame = Game.GetInstance();
			kGame.SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_WAR_MATCH_RESULT, HandleNotifyGuildWarMatchResult);
			kGame.SubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_WAR_BATTLE_INFO, HandleNotifyGuildWarBattleInfo);
			
			// The life-recover button is not bound here, because each battle report assigns its
			// handler.
			mkIBJoinInvasion.mOnClickBtn += OnJoinInvasionClick;
		}

		/// 注销事件
		protected override void UnInitEvent()
		{
			Game kGame = Game.GetInstance();
			kGame.UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_WAR_MATCH_RESULT, HandleNotifyGuildWarMatchResult);
			kGame.UnsubscribeNetNotify(kMSGIDX_NOTIFY_GUILD_WAR_BATTLE_INFO, HandleNotifyGuildWarBattleInfo);
			
			// Cleared by assignment rather than removal, because every battle report replaces this
			// handler instead of adding to it.
			mkIBLifeRecover.mOnClickBtn = null;
			mkIBJoinInvasion.mOnClickBtn -= OnJoinInvasionClick;
		}
		
		private void EnableJoinInvasion( bool bHasInvasion )
		{
			// Both flags are set together so the button neither reacts nor looks active while
			// disabled.
			mkIBJoinInvasion.enabled = bHasInvasion;
			mkIBJoinInvasion.isEnabled = bHasInvasion;
		}
		
		/// 关闭按钮
		protected override void OnClose()
		{
			SIsWindowOpen = false;
			UIGuildWarWindow.Instance.CloseGuildWarBattleWindow();
		}
		
		/// 恢复满血按钮响应
		private void OnLifeRecover_FillHP_Click()
		{	
			// If HP is already full, message 69 is shown and no dialog opens.
			if ( mkMyBattleInfoMsg.char_battle_info.left_hp == DBActor.LocalActorInfo.hp_max )
			{
				UINotifyMessageManager.GetInstance().ShowMessage(69u);
				return;
			}			
			// The flat price is passed as the dialog argument so that OnOkClick can compare it
			// with the player's gold.
			uint uiGoldCount = 200u;			
			UIManager.GetInstance().ShowNoticeDlg( string.Format("是否花费{0}金币回满血量？", uiGoldCount), OnOkClick, null, uiGoldCount );
		}
		
		/// 生命回复的按钮
		private void OnLifeRecover_AddLife_Click()
		{
			uint uiGoldCount = GetAddLifeGoldCount();
			UIManager.GetInstance().ShowNoticeDlg( string.Format("是否花费{0}金币复活？", uiGoldCount), OnOkClick, null, uiGoldCount);
		}
		
		/// 复活费用
		uint GetAddLifeGoldCount()
		{
			// The price grows by 200 with each earlier revive: relive_count 0 costs 200 and
			// relive_count 2 costs 600.
			return (mkMyBattleInfoMsg.char_battle_info.relive_count + 1) * 200;
		}
		
		/// 金币不足弹出提示框确定按钮
		void OnOkClick( object kArgs )
		{
			// kArgs is the price given to ShowNoticeDlg; if it exceeds the player's gold, message
			// 2 is shown and nothing is sent.
			if( (uint)kArgs > (uint)DBActor.LocalActorInfo.gold )
			{
				UINotifyMessageManager.GetInstance().ShowMessage(2u);
				return;
			}
			
			// The fill-HP dialog and both revive dialogs confirm through this method, so any of
			// them sends the same supply-HP request.
			SendFillHP();
		}
		
		/// 发送补满血量
		private void SendFillHP()
		{
			ReqGuildWarSupplyHp kGuildProtocol = new ReqGuildWarSupplyHp();
			kGuildProtocol.fief_idx = GuildWarManager.SLastSelectID;
			
			Net.NetClient.GetInstance().SendData(kGuildProtocol.ToBin());
		}
		
		/// 加入攻城按钮响应
		private void OnJoinInvasionClick()
		{
			// With no lives left, the player is offered a paid revive instead of joining.
			if ( mkMyBattleInfoMsg.char_battle_info.life_count == 0 )
			{
				uint iNeedGoldCount = GetAddLifeGoldCount();
				UIManager.GetInstance().ShowNoticeDlg( string.Format("生命数已耗尽，是否花费{0}金币复活？", iNeedGoldCount), OnOkClick, null, iNeedGoldCount);
				return;
			}
			ReqGuildWarStartInvasionBattle msg = new ReqGuildWarStartInvasionBattle();
			msg.fief_idx = GuildWarManager.SLastSelectID;
			Net.NetClient.GetInstance().SendData( msg.ToBin() );
		}
		
		#endregion
		
		#region MemberFunction
		
		private void DestroyAllPhoto()
		{
            GameObject targetObject;
            // Each preview texture holds at most one model, and a null target means its model was
            // never loaded or has already been cleared.
            targetObject = mkMyPhoto.TargetObject;
		
			if (targetObject != null)
			{
				GameObject.Destroy(targetObject);
			}
			
			targetObject = mkDefenderPhoto.TargetObject;
            
			if (targetObject != null)
			{
				GameObject.Destroy(targetObject);
			}
		}

		private void UpdateMyInfo( zenvodor.app.activity.GuildWarMatchCharInfo kActorInfo )
		{
			mkMyName.text = kActorInfo.name;
			
			string strModelName = DBActor.GetInstance().GetModelNameByID(kActorInfo.type_idx.ToString());
			
			// Loading is asynchronous, and _ActorAssetLoaded unpacks this array by index, so the
			// order of texture, position, weapon and lorica must match there.
			AssetManager.GetInstance().LoadAsset(strModelName, 
			                                     _ActorAssetLoaded, 
			                                     new object[]{ mkMyPhoto, SMyModelPos, kActorInfo.weapon_idx, kActorInfo.loricae_idx } );
	
		}
		
		private void UpdateDefenderInfo( zenvodor.app.activity.GuildWarMatchCharInfo kActorInfo )
		{
			// A defender in a match result is the only thing that enables the join button.
			EnableJoinInvasion( true );
			
			mkDefenderName.text = kActorInfo.name;
			
			string strModelName = DBActor.GetInstance().GetModelNameByID(kActorInfo.type_idx.ToString());
			
			AssetManager.GetInstance().LoadAsset(strModelName, 
			                                     _ActorAssetLoaded, 
			                                     new object[]{ mkDefenderPhoto, SDefenderModelPos, kActorInfo.weapon_idx, kActorInfo.loricae_idx } );
	
		}
		
		public void SetGuildName( string strDefenderGuild, string strMyGuild )
		{
			mkDefenderInfoLabel.text = strDefenderGuild;
			mkMyInfoLabel.text = strMyGuild;
		}
		
		public void SetProgress( float fProgress )
		{
			mkInvasionSlider.sliderValue = fProgress;
			// For example, 0.456 sets the slider to 0.456 and the label to "46%", because "f0"
			// rounds to a whole number.
			mkLabelProgress.text = (fProgress * 100.0f).ToString("f0") + "%";
		}
		
		private void SetMyCurrentHP(int iHP)
		{
		    if ( DBActor.LocalActorInfo == null )
			{
			   return;
			}		
			
			mkMyHP.text = iHP + "/" + DBActor.LocalActorInfo.hp_max;
			// The cast to float keeps the ratio fractional: 150 of 200 HP gives 0.75, not 0.
			mkMyHPSlider.sliderValue = (float) iHP / (float)DBActor.LocalActorInfo.hp_max;
		}		
		
		private void _ActorAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
		{
			UnityEngine.Object kAsset = obj;
			
			// A missing asset or user data leaves the current preview unchanged.
			if (kAsset == null || userData == null)
			{
				return;
			}
			
			object[] kUserData = userData as object[];
			
			UIPreviewTexture kUIPreviewTexture = kUserData[0] as UIPreviewTexture;
			Vector3 kModelPos = (Vector3)kUserData[1];
			uint iWeaponID = (uint)kUserData[2];
			uint iLoricaID = (uint)kUserData[3];
			
			GameObject kGameObject = GameObject.Instantiate(kAsset, kModelPos, Quaternion.AngleAxis(SRot, Vector3.up)) as GameObject;

			// Destroys any earlier model first, so repeated match results for the same side keep
			// only the newest one.
			if (kUIPreviewTexture.TargetObject != null)
			{
				GameObject.Destroy(kUIPreviewTexture.TargetObject);
			}
			kUIPreviewTexture.TargetObject = kGameObject;	
			Actor kActor = kGameObject.AddComponent<Actor>();
			kActor.ClearTextMesh();/// 清除特效信息
			// The Actor component is disabled and its shadow turned off; only the "wait2"
			// animation is played, at normal speed.
			kActor.enabled = false;
			kActor.ShadowEnable = false;
			kActor.AnimationCtrl.PlayAnimation(kActor.animation["wait2"]);
			kActor.AnimationCtrl.CurrentState.speed = 1.0f;
										
			// The lorica index chooses the body model and the weapon index chooses the weapon.
			kActor.AvatarCtrl = new AvatarCtrl(kActor);
			kActor.AvatarCtrl.SwitchModel(iLoricaID);
			kActor.AvatarCtrl.SwitchWeapon(iWeaponID);

			// Every object with a renderer is moved to the "UIPreview" layer and its renderer
			// enabled, not only the root object.
			int layer = LayerMask.NameToLayer("UIPreview");
			kGameObject.layer = layer;
			Renderer[] kRenderers = kGameObject.GetComponentsInChildren<Renderer>();
			//所有带Renderer的子节点都一定适用UIPreview层
			foreach(Renderer kRenderer in kRenderers)
			{
				kRenderer.gameObject.layer = layer;					
				kRenderer.enabled = true;
			}
		}
		#endregion
	
		/// 获取本城匹配的成员信息时接收的协议
		private void HandleNotifyGuildWarMatchResult(ushort protocol, byte[] data)
		{
			if (DBActor.LocalActorInfo == null)
			{
				return;
			}
			
			Net.ByteArray kReceiveMsg = new Net.ByteArray(data);
			NotifyGuildWarMatchResult kProtocol = new NotifyGuildWarMatchResult(); 
			kProtocol.FromBin(kReceiveMsg);
			
			// Routing is by char_idx: the local character's id updates its own side, 0 closes the
			// window, and any other id fills the defender side.
			if (kProtocol.player_match_info.char_idx == DBActor.LocalActorInfo.obj_id)
			{
				UpdateMyInfo(kProtocol.player_match_info);
			}
			else if ( kProtocol.player_match_info.char_idx == 0 )
			{
				Close();
			}
			else
			{
				UpdateDefenderInfo(kProtocol.player_match_info);
			}
		}		

		/// 接收本人战报信息
		private void HandleNotifyGuildWarBattleInfo(ushort protocol, byte[] data)
		{
			if (DBActor.LocalActorInfo == null)
			{
				return;
			}
			
			Net.ByteArray kReceiveMsg = new Net.ByteArray(data);

			// The message is decoded into a local first and stored only when it belongs to the
			// local character, so later cost and life checks read the player's own report.
			NotifyGuildWarBattleInfo kMsg = new NotifyGuildWarBattleInfo();
			kMsg.FromBin(kReceiveMsg);
			
			if ( kMsg.char_idx != DBActor.LocalActorInfo.obj_id )
			{
				return;
			}
			mkMyBattleInfoMsg = kMsg;
			
			// The report is applied to the life count, the win/loss record and the HP bar.
			GuildWarCharBattleInfo kBattleInfo = mkMyBattleInfoMsg.char_battle_info;
			
			mkMyLifeValue.text = kBattleInfo.life_count.ToString();
			mkMyBattleInfo.text = string.Format("{0}胜{1}负", kBattleInfo.total_win_count, kBattleInfo.total_loss_count);
			SetMyCurrentHP((int)kBattleInfo.left_hp);
			
			// Zero lives turns the recovery button into a revive button labelled "复活"; otherwise
			// it becomes a fill-HP button labelled "满血".
			if ( mkMyBattleInfoMsg.char_battle_info.life_count == 0 )
			{
				mkLabelLifeRecoverBtn.text = "复活";
				mkIBLifeRecover.mOnClickBtn = OnLifeRecover_AddLife_Click;
			}
			else	
			{	
				mkLabelLifeRecoverBtn.text = "满血";
				mkIBLifeRecover.mOnClickBtn = OnLifeRecover_FillHP_Click;
			}
		}
	}
	
}
