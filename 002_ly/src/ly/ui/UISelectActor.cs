/*
 * Runs the character selection screen: four fixed slots are filled from the server's character
 * list, a 3D model is loaded for each existing character, and the player can pick, delete or start
 * with one. ResetUI drives each showing: it destroys old models, calls SetData to fill the labels
 * and choose mSelectIndex, then starts asynchronous loads whose callbacks store each model in
 * mActorGameObjects by slot. When the last slot's model reports it is ready, a one-second timer
 * shows the chosen actor through OnClickActor and ShowActor. ShowActor starts a 100 ms timer whose
 * ID is kept in mTimerID, so only the most recent selection takes effect. A delete reply shifts
 * the data and models down one slot, and Start may first download a resource group before it sends
 * the enter-game request.
 */
using UnityEngine;
using System.Collections.Generic;
using ly;
using Net;
using System;

namespace ly.ui
{
	public class UISelectActor : UIBaseWindow
	{
		/// <summary>
		/// Exposes the selected slot, where -1 means none; the setter does no range check against
		/// the character list.
		/// </summary>
		public int SelectIndex
		{
			get{return mSelectIndex;}
			set{mSelectIndex = value;}
		}

		/// <summary>
		/// All slot arrays hold four entries, matching the hard-coded four-iteration loops and the
		/// four numbered child objects looked up in InitUI. Starting at -1 makes SetData choose a
		/// default selection.
		/// </summary>
		public UISelectActor()
		{
			mBtnActor = new UIButton[4];
			mLabelName = new UILabel[4];
			mLabelDesc = new UILabel[4];
			mSpriteCreate = new UISprite[4];
			mSpriteActor = new UISprite[4];
			mActorGameObjects = new GameObject[4];
			mSelectIndex = -1;

			mPrefabName = "UISelectActor";
		}

		/// <summary>
		/// Slots below data.count get the name, a level label and a portrait sprite; the other
		/// slots are blanked and show the create sprite. The sprite is picked from the type group
		/// type_id/100, and groups outside 1–4 keep whatever sprite name the slot already had. The
		/// method then settles mSelectIndex.
		/// </summary>
		public void SetData(zenvodor.protocol.ls2c.RepCharacterList data)
		{
			mData = data;

			for( int i=0; i<4; ++i )
			{
				if( i<data.count )
				{
					zenvodor.app.unit.CharacterBaseEx ex = data.data[i];
					mLabelName[i].text = ex.name;
					mLabelDesc[i].text = ex.level.ToString()+"级";
					mSpriteCreate[i].enabled = false;
					// Integer division, so for example type_id 305 gives group 3 and 199 gives
					// group 1.
					int typeID = (int)ex.type_id/100;
					if(typeID==1)
					{
						mSpriteActor[i].spriteName="jufuanniu";
					}
					else if(typeID==2)
					{
						mSpriteActor[i].spriteName="jianshianniu";
					}
					else if(typeID==3)
					{
						mSpriteActor[i].spriteName="fashianniu";
					}
					else if(typeID==4)
					{
						mSpriteActor[i].spriteName="youxiaanniu";
					}
				}
				else
				{
					mLabelName[i].text = "";
					mLabelDesc[i].text = "";
					mSpriteCreate[i].enabled = true;
				}
			}

			//创建新角色的时候不用记录上次登陆的角色
			if( data.count > 0 )
			{
				// A selection that is still in range is kept, which is how the delete handler's
				// choice survives its call to SetData. Otherwise the saved index is restored only
				// when the saved account matches the current one ignoring case and the index fits
				// the list; if not, slot 0 is used.
				if( !Game.GetInstance().mNewCharacterCreated )
				{
					if( mSelectIndex < 0 || mSelectIndex > data.count-1 )//上次登陆的角色ID
					{
						if( GlobalSettings.GetInstance().LastAccount.ToLower()==Game.GetInstance().Account.ToLower() && GlobalSettings.GetInstance().LastActorIndex < data.count ) 
						{
							mSelectIndex = GlobalSettings.GetInstance().LastActorIndex; 
						}
						else
						{
							mSelectIndex = 0;
						}
					}
				}
				else
				{
					// Right after a character is created, the last entry is selected, and the flag
					// is cleared so that this happens only once.
					mSelectIndex = data.count-1;
					Game.GetInstance().mNewCharacterCreated = false;
				}
			}
			else
			{
				mSelectIndex = -1;
			}
		}

		/// <summary>
		/// Each named child is looked up and dereferenced with no null check, so every name here
		/// must exist under the window's prefab.
		/// </summary>
		protected override void InitUI()
		{			
            base.InitUI();
			UICreateActor.InitActorLinesMap();

			UICreateActor.InitActorLinesMap();//可以看连线图
			// The preview window queues the Appearance and then the wait2 animation, and it plays
			// them through UICreateActor's hooks instead of its own playback.
			mPreviewWindow = UIObject.AddComponent<UIPreviewWindow>();
			mPreviewWindow.ClearAnimation();
			mPreviewWindow.PushAnimation("Appearance");
			mPreviewWindow.PushAnimation("wait2");
			
			mPreviewWindow.mCustomPlayAnimation = UICreateActor._PlayAnimation;
			mPreviewWindow.mCustomIsPlayAnimation = UICreateActor._IsPlayingAnimation;

            GameObject tmp = FindChild("Btn_Start");
            mBtnStart = tmp.GetComponentInChildren<UIButton>();
            tmp = FindChild("Btn_Delete");
            mBtnDel = tmp.GetComponentInChildren<UIButton>();

            tmp = FindChild("Btn_Actor1");
			mBtnActor[0] = tmp.GetComponentInChildren<UIButton>();
			tmp = FindChild("Label_Actor1_Name");
			mLabelName[0] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Label_Actor1_Desc");
			mLabelDesc[0] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Actor1Create");
			mSpriteCreate[0] = tmp.GetComponentInChildren<UISprite>();
			tmp = FindChild("Background1");
			mSpriteActor[0] = tmp.GetComponentInChildren<UISprite>();

			tmp = FindChild("Btn_Actor2");
			mBtnActor[1] = tmp.GetComponentInChildren<UIButton>();
			tmp = FindChild("Label_Actor2_Name");
			mLabelName[1] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Label_Actor2_Desc");
			mLabelDesc[1] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Actor2Create");
			mSpriteCreate[1] = tmp.GetComponentInChildren<UISprite>();
			tmp = FindChild("Background2");
			mSpriteActor[1] = tmp.GetComponentInChildren<UISprite>();

			tmp = FindChild("Btn_Actor3");
			mBtnActor[2] = tmp.GetComponentInChildren<UIButton>();
			tmp = FindChild("Label_Actor3_Name");
			mLabelName[2] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Label_Actor3_Desc");
			mLabelDesc[2] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Actor3Create");
			mSpriteCreate[2] = tmp.GetComponentInChildren<UISprite>();
			tmp = FindChild("Background3");
			mSpriteActor[2] = tmp.GetComponentInChildren<UISprite>();

			tmp = FindChild("Btn_Actor4");
			mBtnActor[3] = tmp.GetComponentInChildren<UIButton>();
			tmp = FindChild("Label_Actor4_Name");
			mLabelName[3] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Label_Actor4_Desc");
			mLabelDesc[3] = tmp.GetComponentInChildren<UILabel>();
			tmp = FindChild("Actor4Create");
			mSpriteCreate[3] = tmp.GetComponentInChildren<UISprite>();
			tmp = FindChild("Background4");
			mSpriteActor[3] = tmp.GetComponentInChildren<UISprite>();

			// Unlike the slot controls, the account panel controls use GetComponent on the named
			// object itself, not on its children.
			tmp = FindChild("BtnOtherAccount");
			mBtnOtherAccountLogin = tmp.GetComponent<UIButton>();
			mLoginRoot = FindChild("AccountRoot");
			tmp = FindChild("InputAccount");
			mInputAccount = tmp.GetComponent<UIInput>();
			tmp = FindChild("InputPassword");
			mInputPassword = tmp.GetComponent<UIInput>();
			tmp = FindChild("BtnLoginOK");
			mBtnLoginOK = tmp.GetComponent<UIButton>();
			tmp = FindChild("BtnLoginCancel");
			mBtnLoginCancel = tmp.GetComponent<UIButton>();

			// Paired with the unsubscribe in UnInitUI; both must pass the same handler.
			ly.Game.GetInstance().SubscribeNetNotify( zenvodor.protocol.ls2c.kMSGIDX_REP_DELETE_CHARACTER,HandleServerData );
		}

		/// <summary>
		/// Destroys the loaded models but leaves the old references in mActorGameObjects; ResetUI
		/// destroys them again before it reloads.
		/// </summary>
		protected override void UnInitUI()
		{
			UICreateActor.StopActorLine();
			ly.Game.GetInstance().UnsubscribeNetNotify( zenvodor.protocol.ls2c.kMSGIDX_REP_DELETE_CHARACTER,HandleServerData );

			for( int i=0; i<4; ++i )
			{
				GameObject go = mActorGameObjects[i];
				if( go != null )
				{
					GameObject.Destroy( go );
				}
			}
		}

		/// <summary>
		/// Relies on InitUI having filled every button field and array entry.
		/// </summary>
		protected override void InitEvent()
		{
            base.InitEvent();

            mBtnActor[0].mOnClickBtn = OnClickActor0;
			mBtnActor[1].mOnClickBtn = OnClickActor1;
			mBtnActor[2].mOnClickBtn = OnClickActor2;
			mBtnActor[3].mOnClickBtn = OnClickActor3;

            mBtnStart.mOnClickBtn = OnClickStart;
			mBtnDel.mOnClickBtn = OnClickDelete;

			mBtnOtherAccountLogin.mOnClickBtn = OnClickOtherAccount;
			mBtnLoginOK.mOnClickBtn = OnClickLoginOK;
			mBtnLoginCancel.mOnClickBtn = OnClickLoginCancel;
		}

		/// <summary>
		/// The loading background stays up until OnAllActorLoaded hides it. _CreateActor is called
		/// for all four slots, and it skips any slot at or above the character count.
		/// </summary>
		protected override void ResetUI()
		{
			base.ResetUI();

			mBtnOtherAccountLogin.gameObject.SetActive(false);

			UIManager.GetInstance().UIMain.ShowLoadingBK(true);
			UIManager.GetInstance().UIMain.SetLoadingTip("正在创建角色...请稍后...");

			for( int i=0; i<4; ++i )
			{
				GameObject go = mActorGameObjects[i];
				if( go != null )
				{
					GameObject.Destroy( go );
				}
			}

			SetData( Game.GetInstance().CharacterList );

			for( int i=0; i<4; ++i )
			{
				_CreateActor( i );
			}
		}

		void OnAllActorLoaded()
		{
			UIManager.GetInstance().UIMain.ShowLoadingBK(false);
			//延迟显示第一个选择的角色模型。
			//得分延迟显示，因为模型加载后第一次调用setActive可能不显示
			new ly.Timer(1000,false,1000,OnDelayShow);
		}

		/// <summary>
		/// Ticks that still have time remaining are ignored. The selection is reset to -1 first
		/// because OnClickActor does nothing when the index equals the current selection; this
		/// forces ShowActor for the remembered slot. With a remembered index of -1, the index -1 is
		/// below any count but equals the reset value, so nothing is shown.
		/// </summary>
		void OnDelayShow( float remainTime, Timer timer )
		{
			if(remainTime > 0)
			{
				return;
			}

			int starIndex = mSelectIndex;
			mSelectIndex = -1;
			OnClickActor( starIndex );
		}

		void OnClickOtherAccount()
		{
			mLoginRoot.SetActive( true );
		}

		/// <summary>
		/// Both fields must be non-empty. The password is passed through AssetManager.GetMD5 before
		/// it is stored, then a login to the current server starts and the panel closes.
		/// </summary>
		void OnClickLoginOK()
		{
			string user = mInputAccount.text;
			string password = mInputPassword.text;
			if( user.Length == 0 )
			{
				UIManager.GetInstance().ShowNoticeDlg( "请输入账号" );
				return;
			}
			if( password.Length == 0 )
			{
				UIManager.GetInstance().ShowNoticeDlg( "密码不能为空" );
				return;
			}
			PortalClient.GetInstance().User = user;
			PortalClient.GetInstance().Password = AssetManager.GetMD5( password );
			PortalClient.GetInstance().Login( Game.GetInstance().ServerID,0 );
			mLoginRoot.SetActive( false );
		}

		void OnClickLoginCancel()
		{
			mLoginRoot.SetActive( false );
		}

		void OnClickDelete()
		{
			// _delActor runs as the dialog's callback.
			UIManager.GetInstance().ShowNoticeDlg("确定要删除该角色吗？",_delActor);
		}

		/// <summary>
		/// The index is checked against the data list, the selected character's obj_id is sent, and
		/// the delete button stays disabled until HandleServerData handles a reply with e_result 1.
		/// </summary>
		void _delActor(object param)
		{			
			if( mSelectIndex >= 0 && mSelectIndex < mData.data.Count )
			{
				zenvodor.protocol.c2ls.ReqDeleteCharacter req = new zenvodor.protocol.c2ls.ReqDeleteCharacter();
				req.char_idx = mData.data[mSelectIndex].obj_id;
				NetClient.GetInstance().SendData( req.ToBin() );

				mBtnDel.enabled = false;
				mBtnDel.isEnabled = false;
			}
		}

		/// <summary>
		/// The four wrappers adapt the parameterless button callbacks to the shared OnClickActor.
		/// </summary>
		void OnClickActor0()
		{
			OnClickActor(0);
		}

		void OnClickActor1()
		{
			OnClickActor(1);	
		}

		void OnClickActor2()
		{
			OnClickActor(2);	
		}

		void OnClickActor3()
		{
			OnClickActor(3);	
		}

		/// <summary>
		/// An occupied slot becomes selected and is shown only if it differs from the current one.
		/// An empty slot clears the selection and switches to the creation window; for example,
		/// with two characters, clicking the third slot (index 2) switches.
		/// </summary>
		void OnClickActor(int index)
		{			
			if( index < mData.count )
			{
				if(mSelectIndex!=index)
				{
					mSelectIndex = index;
					ShowActor( index );	
				}
			}
			else
			{
				//invite to CreateActor
				mSelectIndex = -1;
				UIManager kUI = UIManager.GetInstance();
				kUI.SwitchUI( "UICreateActor" );
			}
		}

		/// <summary>
		/// A null instance is ignored. The previously tracked effect is destroyed, so only the
		/// newest one is kept in mEffectObject, and each instance also removes itself after 5
		/// seconds through DestroyByTimeComponent.
		/// </summary>
		void EffectInitCB( GameObject go )
		{			
			if( go == null )
			{
				return;
			}

			if( mEffectObject != null )
			{
				GameObject.Destroy( mEffectObject );
			}
			mEffectObject = go;

			// This fixed world position lies next to the model spawn point used in
			// _ActorAssetLoaded.
			go.transform.position = new Vector3(-9.367313f,0.09554672f,-6.514636f);

			DestroyByTimeComponent dtc = go.AddComponent<DestroyByTimeComponent>();
			if( dtc != null )
			{
				dtc.TimeCount = 5.0f;
			}

			EffectManager.BindAudio( new EffectManager.AudioData( go,"base/effects/backgroundeffect/SC_Candidates03/sound/SC_Candidates03_ActorAppear_a.mp3",false ));
		}

		/// <summary>
		/// Only the final tick of the timer most recently started by ShowActor acts; older timers
		/// fail the ID check, so rapid clicks end on the last slot clicked. The slot index travels
		/// in timer.UserData.
		/// </summary>
		void OnTime(float remainTime,Timer timer)
		{
			if(remainTime > 0)
			{
				return;
			}

			if( mTimerID != timer.ID )
			{
				return;
			}

			int index = (int)timer.UserData;
			
			for( int i=0; i<4; ++i )
			{
				GameObject go = mActorGameObjects[i];
				if( go != null )
				{
					Actor act = go.GetComponent<Actor>();
					
					// The loop makes exactly one model visible, the one in the chosen slot.
					act.ActorVisible(i==index);
				}
			}

			
			if( index >= 0 && index < mActorGameObjects.Length ) 
			{			
				mPreviewWindow.PreviewObject = mActorGameObjects[index];
			}
		}

		/// <summary>
		/// Used when a deletion leaves no characters: every model is hidden and every slot button
		/// tweens back to normal size.
		/// </summary>
		void HideAllActor()
		{
			for( int i=0; i<4; ++i )
			{
				GameObject go = mActorGameObjects[i];
				if( go != null )
				{
					Actor act = go.GetComponent<Actor>();
					
					act.ActorVisible(false);
				}
			}

			for( int i=0; i<4; ++i )
			{
				TweenScale.Begin( mBtnActor[i].gameObject,0.2f,new Vector3(1.0f,1.0f,1.0f) );
			}

		}

		/// <summary>
		/// The chosen button grows to 1.1 times its size and the others return to 1.0 over 0.2 s.
		/// Then the appearance effect spawns and a 100 ms timer carrying the index is started;
		/// keeping its ID makes any earlier pending timer a no-op.
		/// </summary>
		void ShowActor(int index)
		{
			UICreateActor.StopActorLine();

			for( int i=0; i<4; ++i )
			{
				if(i==index)
				{
					TweenScale.Begin( mBtnActor[i].gameObject,0.2f,new Vector3(1.1f,1.1f,1.1f) );
				}
				else
				{
					TweenScale.Begin( mBtnActor[i].gameObject,0.2f,new Vector3(1.0f,1.0f,1.0f) );
				}
			}

			EffectEmitter ee = EffectManager.GetInstance().GetEffectEmitter( "base/effects/backgroundeffect/SC_Candidates03/SC_Candidates03_xialuoguang_p.prefab" );
			
			ee.CreateInstance(EffectInitCB);

			Timer timer = new Timer(100,false,100,OnTime,index);
			mTimerID = timer.ID;
		}

		/// <summary>
		/// An empty prefab name leaves the slot without a model. The name, slot index and unit info
		/// are packed into an object array in that order, and _ActorAssetLoaded unpacks them by the
		/// same positions.
		/// </summary>
		void _CreateActor( int index )
		{
			if( index >= 0 && index < mData.count )
			{
				Game.UnitCacheInfo info = new Game.UnitCacheInfo();
				info.UnitID.type = 0;
				info.AOIPlayer.type_idx = mData.data[index].type_id;
				info.AOIPlayer.level = mData.data[index].level;
				info.AOIPlayer.name = mData.data[index].name;

				string name = Game.GetInstance().MainInterface.GetPrefabName(info);
				if( name == "" )
				{
					return;
				}
				name += ".prefab"; 

				object[] param = new object[]{ name,index,info };

				Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend( name,_ActorAssetLoaded,null,param );
			}
		}

		/// <summary>
		/// A null asset is logged and the slot keeps no model; otherwise the instance is stored at
		/// the slot index it was requested for, whatever order the loads finish in.
		/// </summary>
		void _ActorAssetLoaded( string name, AssetBundle bundle, UnityEngine.Object obj, object userData )
		{
			object[] param = userData as object[];

			int index = (int)param[1];
			Game.UnitCacheInfo info = param[2] as Game.UnitCacheInfo;

			UnityEngine.Object go = obj;
			if( go == null )
			{
				Debug.LogError("角色加载失败:" + name);
				return;
			}

			// The model spawns at a fixed preview position, turned 145.8 degrees about the
			// vertical axis.
			GameObject actorGO = UnityEngine.Object.Instantiate( go,new Vector3(-9.4f,0.4285f,-6.65f),Quaternion.Euler(0,145.8f,0) ) as GameObject;

			//可能有多次修改
			mActorGameObjects[index] = actorGO;
			//若要修改，如果有小方块，必须也修改位置
			actorGO.transform.localScale = 2.125f * actorGO.transform.localScale;

			// The actor is frozen, has no shadow, and gets an avatar controller that swaps in the
			// character's armour and weapon by their ids.
			Actor pkActor = actorGO.AddComponent<Actor>();
			pkActor.InitActorData( info,false );
			pkActor.Freeze( 2 );
			pkActor.ShadowEnable = false;
			pkActor.AvatarCtrl = new AvatarCtrl( pkActor );
			
			uint loricaeID = mData.data[index].loricae_idx;
			uint weaponID = mData.data[index].weapon_idx;
			pkActor.AvatarCtrl.SwitchModel( loricaeID );
			pkActor.AvatarCtrl.SwitchWeapon( weaponID );

			// The root goes on the UIPreview layer while every renderer goes on the Player layer.
			int uiLayer = LayerMask.NameToLayer( "UIPreview" );
			int defLayer = LayerMask.NameToLayer( "Player" );
			actorGO.layer = uiLayer;

			Renderer[] rArray = actorGO.GetComponentsInChildren<Renderer>();
			foreach( Renderer r in rArray )
			{
				r.gameObject.layer = defLayer;
			}

			// control actor visibility
			{
				AnimationController animCtrl = actorGO.GetComponent<AnimationController>();
				if( animCtrl == null )
				{
					animCtrl = actorGO.AddComponent<AnimationController>();
				}

				animCtrl.Init();
				
				string[] animations = new string[]{
					"Appearance"
				};
				EffectManager.GetInstance().InitEffectOption(animations,animCtrl.EffectComponent,null, null);


				// One event marks a model as loaded: the weapon switch if a weapon is set,
				// otherwise the armour switch if armour is set, otherwise the model counts as
				// ready now. The loading screen ends only when the actor that finishes is the one
				// in slot count-1, whatever state the other slots are in.
				if( weaponID != 0 )
				{
					pkActor.SubscribeActorEvent( Actor.ActorEvent.AE_SwitchWeapon,OnActorWeaponLoaded );
				}
				else if( loricaeID != 0 )
				{
					pkActor.SubscribeActorEvent( Actor.ActorEvent.AE_SwitchModel,OnActorModelLoaded );
				}
				else
				{
					pkActor.ActorVisible(false);
					if(pkActor.gameObject!=null&&pkActor.gameObject==mActorGameObjects[mData.count-1]) 
					{//如果没有动作，在这里通知
						OnAllActorLoaded();
					}
				}
			}

		}

		/// <summary>
		/// Handles the event only once: it checks whether this is the last slot, unsubscribes, and
		/// hides the model until ShowActor's timer reveals it.
		/// </summary>
		void OnActorModelLoaded( CEventBaseArgs kArgs)
		{
			CEventActorArgs pkArgs = kArgs as CEventActorArgs;
			Actor pkActor = pkArgs.Act;
			if( pkActor != null )
			{
				if(pkActor.gameObject!=null)
				{
					if(pkActor.gameObject==mActorGameObjects[mData.count-1])
					{
						OnAllActorLoaded();
					}
				}

				pkActor.UnsubscribeActorEvent( Actor.ActorEvent.AE_SwitchModel,OnActorModelLoaded);

				pkActor.ActorVisible(false);

			}
		}

		/// <summary>
		/// Weapon counterpart of OnActorModelLoaded, with the same last-slot check and one-shot
		/// unsubscribe.
		/// </summary>
		void OnActorWeaponLoaded( CEventBaseArgs kArgs)
		{
			CEventActorArgs pkArgs = kArgs as CEventActorArgs;
			Actor pkActor = pkArgs.Act;
			if( pkActor != null )
			{
				if(pkActor.gameObject!=null)
				{
					if(pkActor.gameObject==mActorGameObjects[mData.count-1])
					{
						OnAllActorLoaded();
					}
				}

				pkActor.UnsubscribeActorEvent( Actor.ActorEvent.AE_SwitchWeapon,OnActorWeaponLoaded );

				pkActor.ActorVisible(false);
			}
		}

		/// <summary>
		/// A selection is required. The resource group check applies only when packages are in use,
		/// the character is level 25 or higher and the group is not at the newest version. The
		/// differing files fill the shared wait list in GameInitState; when files are listed, their
		/// byte total is shown and OnClickDownloadOK continues, and otherwise Login runs directly.
		/// A missing main interface or asset manager ends the click silently.
		/// </summary>
		void OnClickStart()
		{
			if( this.mSelectIndex<0 )
			{
				UIManager.GetInstance().ShowNoticeDlg( "请选择一个角色" );
				return;
			}

			zenvodor.app.unit.CharacterBaseEx info = this.mData.data[this.mSelectIndex];

			//check if files need download 
			BundleFilesManager bfm = BundleFilesManager.GetInstance();
			uint groupId = 2;//角色捏脸中所使用的资源
			if( Game.GetInstance().IsUsePackage() && //用户使用了package
			    info.level>=25 && //满足需要检查的最低角色等级
			    !bfm.IsBundleFilesNewVersion(groupId) )
			{
				Main kMain = Game.GetInstance().MainInterface;
				if( kMain == null )
				{
					return;
				}
				//从服务器拿到下载清单
				AssetManager assetMgr = kMain.GetAssetManager();
				if( assetMgr == null )
				{
					return;
				}
				List<ResourceFileInfo> infoList = assetMgr.GetDifferentFiles();

				//清空等待group/category下载的目录列表
				GameInitState.mkWaitForDownloadFiles.Clear();
				//从groupId的list文件中获得列表，并下载
				bfm.GetDiffFileList( groupId,GameInitState.mkWaitForDownloadFiles,infoList);
				if( GameInitState.mkWaitForDownloadFiles.Count > 0 )
				{
					long byteSize = AssetManager.GetFilesByteCount(GameInitState.mkWaitForDownloadFiles);
					UIManager.GetInstance().ShowNoticeDlg( AssetManager.GetUpdateMsg(byteSize),OnClickDownloadOK );
				}
				else
				{
					Login( info );
				}
			}
			else
			{
				Login( info );
			}
		}

		/// <summary>
		/// The local player ID is built as type 0, serial 0 and the character's obj_id. The
		/// selected index is saved so a later SetData can restore it, and then enter-game is sent.
		/// On the UC platform the role is also reported to its SDK, and the zone fields are filled
		/// only when the login server ID is found in the server list.
		/// </summary>
		void Login(zenvodor.app.unit.CharacterBaseEx kCBInfo)
		{
			zenvodor.app.unit.UnitID id = new zenvodor.app.unit.UnitID();
			id.type = 0;//Player
			id.serial_idx = 0;
			id.obj_idx = kCBInfo.obj_id;
			Game.GetInstance().LocalPlayerID = id;
			Game.GetInstance().LocalPlayerTypeID = kCBInfo.type_id;

			//settings
			GlobalSettings.GetInstance().LastActorIndex = mSelectIndex;
			GlobalSettings.GetInstance().Save();
			
			zenvodor.protocol.c2ws.ReqEnterGame kServer = new zenvodor.protocol.c2ws.ReqEnterGame();
			kServer.obj_idx = kCBInfo.obj_id;
			NetClient.GetInstance().SendData(kServer.ToBin());
			
			if( Game.GetInstance().Platform == Game.EPlatform.EP_UC )
			{
				SDKUC ucsdk = PlatformSDKManager.GetInstance().GetPlatformSDK<SDKUC>();
				
				SDKUCLoginRoleInfo info = new SDKUCLoginRoleInfo();
				info.roleId = kCBInfo.obj_id.ToString();
				info.roleName = kCBInfo.name;
				info.roleLevel = kCBInfo.level.ToString();
				
				PortalClient.ServerInfo _info = new PortalClient.ServerInfo();
				if( PortalClient.GetInstance().ServerList.TryGetValue( PortalClient.GetInstance().LoginServerId,out _info ) )
				{
					info.zoneId = PortalClient.GetInstance().LoginServerId.ToString();
					info.zoneName = _info.name;
				}
				Debug.Log ("UC SubmitExtendData  roleId:" + info.roleId + "roleName:" + info.roleName + info.zoneId + info.zoneName);
				
				ucsdk.SubmitExtendData( info );
			}	
			
			UIManager.GetInstance().ShowNoticeDlgNoBtn("连接中，请稍后...");		
		}
		/// <summary>
		/// Set for the whole group download so that Update keeps refreshing the progress display.
		/// </summary>
		private bool	mbUpdateDownload = false;
		/// <summary>
		/// The download runs from GameInitState's wait list, which OnClickStart has just filled,
		/// and OnAllFilesDownload is called when it finishes.
		/// </summary>
		private void OnClickDownloadOK(object kObject)
		{
			mbUpdateDownload	= true;	
			AssetManager.GetInstance().ClearDownloadInfos();
			GameInitState.DownloadWaitList(OnAllFilesDownload);
		}

		/// <summary>
		/// Clears the progress flag, updates the local version records, then re-runs OnClickStart,
		/// which checks the group again and reaches Login when no differing files remain.
		/// </summary>
		private void OnAllFilesDownload( string lastAsset, object userData )
		{
			Main kMain = Game.GetInstance().MainInterface;
			if( kMain == null )
			{
				return;
			}
			AssetManager assetMgr = kMain.GetAssetManager();
			if( assetMgr == null )
			{
				return;
			}
			mbUpdateDownload	= false;
			assetMgr.UpdateLocalVersionFile();

			//更新本地list缓存
			BundleFilesManager.GetInstance().UpdateAllBundleVersionInfo();
			//执行OnClickStart()
			OnClickStart();
		}

		#region ui update
		public override void Update()
		{
			//如果进入bundlefiles下载
			if(mbUpdateDownload)
				GameInitState.ShowDownloadInfo();
		}
		#endregion

		#region net callback
		/// <summary>
		/// Only the delete reply is handled. On e_result 1 the selected entry leaves the list, the
		/// count drops but not below zero, its model is destroyed, and the later models shift down
		/// one slot. The selection then walks back to the nearest slot with a model. For example,
		/// deleting slot 2 of three characters leaves the models as [A,B,null,null], and the
		/// selection moves from 2 to 1.
		/// </summary>
		void HandleServerData(ushort protocol, byte[] data)
		{
			switch( protocol )
			{
			case zenvodor.protocol.ls2c.kMSGIDX_REP_DELETE_CHARACTER:
				{
					zenvodor.protocol.ls2c.RepDeleteCharacter resp = new zenvodor.protocol.ls2c.RepDeleteCharacter();
					ByteArray kBuffer = new ByteArray( data );
					resp.FromBin( kBuffer );
					if( resp.e_result == 1 )
					{
						//从UI结构中删除数据游戏对象移走
						if( mSelectIndex >= 0 && 
						    mData.data.Count > mSelectIndex )
						{
						
							mData.data.RemoveAt( mSelectIndex );
							--(mData.count);
							if( mData.count < 0 )
							{
								mData.count = 0;
							}
							//游戏对象的移走
							GameObject.DestroyObject( mActorGameObjects[mSelectIndex] );
							mActorGameObjects[mSelectIndex] = null;

							//角色序号往前移
							if(mData.count>0)
							{
								int index = mSelectIndex;
								// Shifting keeps each model at the same index as its entry in the
								// shortened data list.
								for( int i=index;i<3; ++i )
								{
									mActorGameObjects[i] = mActorGameObjects[i+1];
								}
								mActorGameObjects[3] = null;
							}
						
							
							//向前选择角色
							while( mSelectIndex > 0 && mActorGameObjects[mSelectIndex] == null )
							{
								--mSelectIndex;
							}

							if( mSelectIndex < 0 && mData.data.Count > 0 )
							{
								mSelectIndex = 0;
							}
							if( mData.data.Count == 0 )
							{
								mSelectIndex = -1;
							}
							// The selection is already in range here, so SetData keeps it while it
							// rewrites the labels of all four slots.
							this.SetData(this.mData);
							
							//显示
							if( mSelectIndex >= 0 )
							{
								ShowActor( mSelectIndex );
							}
							else
							{
								HideAllActor();
							}
						
						}
						mBtnDel.enabled = true;
						mBtnDel.isEnabled = true;
					}
				}
				break;
			}
		}
		#endregion

		UIButton				mBtnStart;
		UIButton				mBtnDel;

		UIButton[]				mBtnActor;
		UILabel[]				mLabelName;
		UILabel[]				mLabelDesc;
		UISprite[]				mSpriteCreate;
		UISprite[]				mSpriteActor;

		/// <summary>
		/// Indexed by slot, with null where no model is loaded. The delete handler shifts entries
		/// to stay aligned with mData.data.
		/// </summary>
		GameObject[]			mActorGameObjects;

		UIButton				mBtnOtherAccountLogin;
		GameObject				mLoginRoot;
		UIInput					mInputAccount;
		UIInput					mInputPassword;
		UIButton				mBtnLoginOK;
		UIButton				mBtnLoginCancel;
		/// <summary>
		/// ID of the latest ShowActor timer; OnTime ignores any other timer.
		/// </summary>
		uint					mTimerID;
		GameObject				mEffectObject;
		UIPreviewWindow			mPreviewWindow;

		/// <summary>
		/// The character list from the server; the delete handler edits both its data list and its
		/// count in place.
		/// </summary>
		zenvodor.protocol.ls2c.RepCharacterList	mData;
		/// <summary>
		/// Selected slot, or -1 for none; it is indexed into mData.data without any further check
		/// in OnClickStart.
		/// </summary>
		int						mSelectIndex;
	}
}
