/*
 * Drives a character-creation screen. Four class buttons store a vocation index from 1 to 4 in
 * mActor. Each pick rescales the buttons, swaps the description texture and starts a timer whose
 * callback shows only the matching model in the preview window. InitUI must run before InitEvent,
 * because the event wiring uses the buttons InitUI finds. ResetUI takes the model objects from the
 * current GameInitState and selects the first class. Confirming checks the typed name and sends a
 * create request; the server reply either shows an error notice or makes the new character the
 * local player and asks to enter the game.
 */
using System.Collections.Generic;
using UnityEngine;
using ly;

namespace ly.ui
{
    public class UICreateActor : UIBaseWindow
    {
        private UIButton mOKBtn;
        private UIButton mBackBtn;

        /// <summary>
        /// Slots 0–3 match vocation ids 1–4; InitUI fills them in warrior, knight, mage, ranger
        /// order, and every lookup elsewhere uses mActor - 1.
        /// </summary>
        private UIButton[] mActorBtns = new UIButton[4];
        private UIInput mNameInput;
        private UITexture mDescTexture;

        /// <summary>
        /// ID of the latest timer started by ShowActor; OnTime ignores any timer whose ID differs,
        /// so after rapid clicks only the last one applies.
        /// </summary>
        private uint mTimerID;

        /// <summary>
        /// Built once in the constructor with ids 1 to 4 and the name and desc columns of the
        /// vocation table.
        /// </summary>
        private List<VocationInfo> mVocInfos = new List<VocationInfo>();

        /// <summary>
        /// Indexed by mActor - 1 in ShowActor and loaded through Resources.Load.
        /// </summary>
        private string[] mDescTextures = {"ui/textures/jufu_jianjie",
											"ui/textures/jianshi_jianjie",
											"ui/textures/fashi_jianjie",
											"ui/textures/youxia_jianjie"};

        /// <summary>
        /// Indexed by the values stored in SName2Idx; GeActorLineByName returns one of these
        /// resource paths.
        /// </summary>
        private static readonly string[] SActorLines =
        {
            "UI/Sound/appearance_dialog/warrioa_dialogue",
			"UI/Sound/appearance_dialog/knight01_dialogue",
			"UI/Sound/appearance_dialog/mage_dialogue",
			"UI/Sound/appearance_dialog/archer_dialogue",
		};

        /// <summary>
        /// Static, so all instances share it; InitActorLinesMap maps two object names per class to
        /// the same voice-line index.
        /// </summary>
        private static Dictionary<string, int> SName2Idx = new Dictionary<string, int>();


        /// <summary>
        /// Concatenates one random entry from each of the tables DBName1, DBName2 and DBName3, in
        /// that order. If a table is missing or is not a DBStringSet, the cast gives null and
        /// db.Data throws.
        /// </summary>
        public static string GenerateName()
        {
            string strName = "";

            for (int i = 0; i < 3; i++)
            {
                DBStringSet db = DBManager.GetInstance().GetDB("DBName" + (i + 1)) as DBStringSet;
                int nIDx = Maths.Random_.Range(0, db.Data.Length - 1);
                strName += db.Data[nIDx];
            }

            return strName;
        }

        ///机型界面放大后的人物预览体大小
        Vector3[] mDescTextureSize = new Vector3[]
	    {
		    new Vector3(270.0f, 422.5f, 1.0f),
		    new Vector3(232.0f, 423.5f, 1.0f),
		    new Vector3(269.5f, 423.0f, 1.0f),
		    new Vector3(270.0f, 423.5f, 1.0f)
	    };

        ///武器资源ID
        uint[] mWeaponIds = new uint[] { 111107, 112107, 113207, 114207 };

        ///骨骼模型资源ID
        uint[] mModelIds = new uint[] { 121106 , 122106, 123206, 124206};

        ///职业模型数组
        GameObject[] mActorGameObjects = new GameObject[4];

        ///UIPreviewWindow组件
        UIPreviewWindow mPreviewWindow;

        ///所选职业的ID
        uint mActor = 100;

        ///特效资源对象
        GameObject mEffectObject;

        //人物生成台词
        static AudioSource SActorLineAudio = null;

        ///构造函数
        public UICreateActor()
            : base()
        {
            mPrefabName = "UICreateActor";

            // The as-cast gives null if the table is not a DBCSV, and the loop would then throw on
            // dbVoc.Table.
            DBCSV dbVoc = DBManager.GetInstance().GetDB("DBVocation") as DBCSV;

			// The same string is the table row key and, once parsed, the info id, so the id and
			// the row always match.
			foreach (string id in new string[] { "1", "2", "3", "4" })
            {
				VocationInfo info = new VocationInfo();
				info.id = int.Parse(id);
				info.name = dbVoc.Table.Select(id, "name");
				info.desc = dbVoc.Table.Select(id, "desc");	

				mVocInfos.Add(info);
            }
        }

        //析构函数
        ~UICreateActor()
        {
        }
        
        ////设置预览角色的动画
        public static void _PlayAnimation(string anim, GameObject go)
        {
            // A null object is ignored, so the preview window can call this before any model is
            // set.
            if (go == null)
            {
                return;
            }

            // Adds and initializes an AnimationController on first use; later calls reuse it.
            AnimationController ctrl = go.GetComponent<AnimationController>();
            if (ctrl == null)
            {
                ctrl = go.AddComponent<AnimationController>();
                ctrl.Init();
            }

            // An object with no legacy Animation component skips playback but can still get the
            // voice line below.
            if (go.animation != null)
            {
                AnimationState state = go.animation[anim];

                // A state with an empty clip throws, and the message names the object and the
                // animation.
                if (state.clip == null)
                {
                    throw new MissingReferenceException(
                        string.Format("gameObject[{0}] animation[{1}]",
                        ctrl.gameObject.name, anim));
                }

                ctrl.PlayAnimation(state);
            }

            // The check ignores case, so the "Appearance" clip queued in InitUI is what triggers
            // the class voice line.
            if (anim.ToLower().Equals("appearance"))
            {

                // Names not in SName2Idx give an empty string, so no sound is loaded.
                string strLine = GeActorLineByName(go.name);
                if (strLine != null && strLine.Length > 0)
                {
                    AudioClip clip = Resources.Load(strLine) as AudioClip;
                    if (clip != null)
                    {
                        // Kept in a static field so StopActorLine can cut the line off when the
                        // class changes or the window closes.
                        SActorLineAudio = NGUITools.PlaySound(clip, 1.0f, 1.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when no line is playing; clears the reference after stopping it.
        /// </summary>
        public static void StopActorLine()
        {
            if (SActorLineAudio != null)
            {
                SActorLineAudio.Stop();
                SActorLineAudio = null;
            }
        }

        //判断是否正在播放动作
        public static bool _IsPlayingAnimation(GameObject go)
        {
            if (go == null)
            {
                return false;
            }

            AnimationController ctrl = go.GetComponent<AnimationController>();
            // An object with no controller counts as not playing.
            return ctrl != null ? ctrl.IsPlaying() : false;
        }

        //根据物体名字查找语言声音的路径
        public static string GeActorLineByName(string strGOName)
        {
            // Every lookup misses until InitActorLinesMap has filled the map; a miss returns
            // string.Empty, not null.
            int nIdx = -1;
            if ( SName2Idx.TryGetValue(strGOName,out nIdx) )
            {
                return SActorLines[nIdx];
            }
            return string.Empty;
        }

        //初始化所有界面控件
        protected override void InitUI()
        {
            base.InitUI();

            // Fills the name map before the preview window can ask for voice lines.
            InitActorLinesMap();

            mPreviewWindow = UIObject.AddComponent<UIPreviewWindow>();

            // The queue plays Appearance, then wait2; the window plays them through the two static
            // hooks set below.
            mPreviewWindow.ClearAnimation();
            mPreviewWindow.PushAnimation("Appearance");
            mPreviewWindow.PushAnimation("wait2");

            mPreviewWindow.mCustomPlayAnimation = _PlayAnimation;
            mPreviewWindow.mCustomIsPlayAnimation = _IsPlayingAnimation;

            GameObject obj = FindChild("Button_OK");
            // Each lookup expects the named child to exist; if FindChild returns null, this line
            // throws.
            mOKBtn = obj.GetComponentInChildren<UIButton>();

            obj = FindChild("Input_Name");
            mNameInput = obj.GetComponentInChildren<UIInput>();
            // The name starts empty; OnOK only focuses the input while it stays empty.
            mNameInput.text = "";

            obj = FindChild("Btn_1Warrior");
            mActorBtns[0] = obj.GetComponentInChildren<UIButton>();
            
            obj = FindChild("Btn_2Knight");
            mActorBtns[1] = obj.GetComponentInChildren<UIButton>();

            obj = FindChild("Btn_3Mage");
            mActorBtns[2] = obj.GetComponentInChildren<UIButton>();

            obj = FindChild("Btn_4Ranger");
            mActorBtns[3] = obj.GetComponentInChildren<UIButton>();

            obj = FindChild("TextureDesc");
            mDescTexture = obj.GetComponentInChildren<UITexture>();

            obj = FindChild("Button_Back");
            // Unlike the other lookups, this reads the button from the found object itself, not
            // from its children.
            mBackBtn = obj.GetComponent<UIButton>();            
        }
        
        public static void InitActorLinesMap()
        {
            // The count check makes repeat calls add nothing, which avoids duplicate-key
            // exceptions from Dictionary.Add.
            if ( SName2Idx.Count == 0 )
            {
                SName2Idx.Add( "MaxLevel_Actor_1", 0);
                SName2Idx.Add( "Pre_Warrior(Clone)", 0);

                SName2Idx.Add( "MaxLevel_Actor_2", 1);
                SName2Idx.Add( "Pre_knight(Clone)", 1);

                SName2Idx.Add("MaxLevel_Actor_3", 2);
                SName2Idx.Add("Pre_Mage(Clone)", 2);

                SName2Idx.Add("MaxLevel_Actor_4", 3);
                SName2Idx.Add("Pre_archer(Clone)", 3);
            }
                  
        }

        //初始化游戏事件
        protected override void InitEvent()
        {
            base.InitEvent();

            // Needs the buttons found in InitUI; UnInitEvent removes exactly these handlers so
            // they do not stack.
            mActorBtns[0].mOnClickBtn += this.OnWarriorBtnClick;
            mActorBtns[1].mOnClickBtn += this.OnKnightBtnClick;
            mActorBtns[2].mOnClickBtn += this.OnMageBtnClick;
            mActorBtns[3].mOnClickBtn += this.OnRangerBtnClick;
            mOKBtn.mOnClickBtn += this.OnOK;
            mBackBtn.mOnClickBtn += this.OnBack;

            // Registers for the create-character reply, which HandleServerData handles.
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ls2c.kMSGIDX_REP_CREATE_CHARACTER, this.HandleServerData);
        }

        //取消初始化游戏事件
        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mActorBtns[0].mOnClickBtn -= this.OnWarriorBtnClick;
            mActorBtns[1].mOnClickBtn -= this.OnKnightBtnClick;
            mActorBtns[2].mOnClickBtn -= this.OnMageBtnClick;
            mActorBtns[3].mOnClickBtn -= this.OnRangerBtnClick;
            mOKBtn.mOnClickBtn -= this.OnOK;
            mBackBtn.mOnClickBtn -= this.OnBack;

            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ls2c.kMSGIDX_REP_CREATE_CHARACTER, this.HandleServerData);
        }

        //取消初始化所有控件
        protected override void UnInitUI()
        {
            // Hides each existing model rather than destroying it, because the objects belong to
            // GameInitState.
            StopActorLine();

            for (int i = 0; i < 4; ++i)
            {
                GameObject gameObject = mActorGameObjects[i];
                if (gameObject != null)
                {
                    Actor act = gameObject.GetComponent<Actor>();
                    act.ActorVisible(false);
                }
            }

            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ls2c.kMSGIDX_REP_CREATE_CHARACTER, this.HandleServerData);
        }        

        //对界面上所有控件的重置
        protected override void ResetUI()
        {
            base.ResetUI();

            UIManager.GetInstance().UIMain.ShowLoadingBK(false);

            GameInitState gis = Game.GetInstance().GetFSM().GetCurState() as GameInitState;

            // Takes the shared model array from the current FSM state; if that state is not a
            // GameInitState, the cast gives null and this line throws.
            mActorGameObjects = gis.AllActorGameObjects;
            // 100 is outside 1–4, so the mActor != 1 check in OnWarriorBtnClick passes and
            // ShowActor runs even when warrior was already chosen.
            mActor = 100;
            OnWarriorBtnClick();
        }

        //当已经设置了全部预览模型
        private void OnAllActorLoaded()
        {
            UIManager.GetInstance().UIMain.ShowLoadingBK(false);

            // Same reset as in ResetUI, so the warrior preview starts after the models finish
            // loading.
            mActor = 100;
            OnWarriorBtnClick();
        }
        
        //切换预览模型时的特效输出回调函数
        private void EffectInitCB(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            // Only one effect exists at a time; a new one destroys the one before it.
            if (mEffectObject != null)
            {
                GameObject.Destroy(mEffectObject);
            }

            mEffectObject = go;

            //设置特效的位置
            go.transform.position = new Vector3(-9.367313f, 0.09554672f, -6.514636f);
            
            // The component removes the effect after TimeCount, set here to 5 seconds.
            DestroyByTimeComponent cmp = go.AddComponent<DestroyByTimeComponent>();
            if (cmp != null)
            {
                cmp.TimeCount = 5.0f;
            }

			EffectManager.BindAudio(new EffectManager.AudioData(go,
				"effects/backgroundeffect/SC_Candidates03/sound/SC_Candidates03_ActorAppear_a.mp3", false));
        }

        ///动作切换，一秒钟之后设置预览对象
        private void OnTime(float remainTime, Timer timer)
        {
            // Returns while time remains, so only the final tick acts.
            if (remainTime > 0)
            {
                return;
            }

            // UserData holds mActor as it was when the timer started. Example: clicking Mage (3)
            // and then Ranger (4) quickly leaves the first timer with an old ID, so only the
            // ranger timer changes the model.
            uint actor = (uint)timer.UserData;
            if (mTimerID != timer.ID || actor != mActor)
            {
                return;
            }

            //隐藏3D精灵
            for (int i = 0; i < 4; i++)
            {
                GameObject gameObject = mActorGameObjects[i];
                Actor actorObj = gameObject.GetComponent<Actor>();
                actorObj.ActorVisible(((i + 1) == actor));
            }                        

            // Hands the model to the preview window, which then plays the queued animations.
            mPreviewWindow.PreviewObject = mActorGameObjects[actor - 1];
        }

        ///显示预览对象
        private void ShowActor()
        {
            // Stops the voice line of the previous selection before switching.
            StopActorLine();

            //设置按钮效果
            for (int i = 0; i < 4; i++)
            {
                // The chosen button scales to 1.1 over 0.2 seconds and the others go back to 1.0.
                if (i == mActor - 1)
                {
                    TweenScale.Begin(mActorBtns[i].gameObject, 0.2f, new Vector3(1.1f, 1.1f, 1.1f));
                }
                else
                {
                    TweenScale.Begin(mActorBtns[i].gameObject, 0.2f, new Vector3(1.0f, 1.0f, 1.0f));
                }
            }
                        
            Texture2D _2DTex = Resources.Load(mDescTextures[mActor - 1]) as Texture2D;  // 人职业详细介绍图片
            mDescTexture.mainTexture = _2DTex;

            ///设置对应的预览大小
            mDescTexture.transform.localScale = mDescTextureSize[mActor - 1];
            
            // Passes mActor as user data and keeps the timer ID, so OnTime can tell whether this
            // is still the current selection.
            Timer timer = new Timer(100, false, 100.0f, this.OnTime, mActor);
            mTimerID = timer.ID;
        }

        ///设置了模型资源
        private void _ActorAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            // userData must be an object[] with the vocation id 1–4 as an int at index 1; the
            // model is stored at slot id - 1.
            object[] _userData = userData as object[];            
            int idx = (int)_userData[1];
                        
            UnityEngine.Object asset = obj;
            // A null asset leaves the slot unchanged.
            if (asset == null)
            {
                return;
            }
            
            // Spawns at a fixed position and rotation, then scales by 2.125.
            GameObject go = GameObject.Instantiate(asset, new Vector3(-9.4f, 0.4285f, -6.65f), Quaternion.Euler(0, 145.8f, 0)) as GameObject;
            mActorGameObjects[idx - 1] = go;
            go.transform.localScale *= 2.125f;   //放大2.125倍跟游戏里一样

            Actor actor = go.AddComponent<Actor>();
            actor.ClearTextMesh();

            actor.Freeze(2u);
            actor.ShadowEnable = false;

            uint weaponId = mWeaponIds[idx - 1];
            uint modelId = mModelIds[idx - 1];

            actor.AvatarCtrl = new AvatarCtrl(actor);
            actor.AvatarCtrl.SwitchModel(modelId);
            actor.AvatarCtrl.SwitchWeapon(weaponId);            
                        
            // The root goes on the UIPreview layer and every child renderer on the Player layer.
            int uiPreviewLayer = LayerMask.NameToLayer("UIPreview");
            int playerLayer = LayerMask.NameToLayer("Player");
            go.layer = uiPreviewLayer;
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                r.gameObject.layer = playerLayer;
            }

            //等武器加载完了再显示模型
            if (weaponId != 0)
            {
                actor.Visible = false;
                actor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, this.OnActorWeaponLoaded);
            }
            else if(modelId != 0)
            {
                actor.Visible = false;
                actor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, this.OnActorModelLoaded);
            }
        }

        //主角骨骼模型已经加载完成
        private void OnActorModelLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs kActorEvent = kArgs as CEventActorArgs;            
            Actor actor = kActorEvent.Act;
            if (actor != null)
            {
                if (actor.gameObject != null)
                {
                    // Only the object in slot 3 (ranger) triggers OnAllActorLoaded; the other
                    // slots just unsubscribe.
                    if (actor.gameObject == mActorGameObjects[3])
                    {
                        OnAllActorLoaded();
                    }
                }

                actor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, this.OnActorModelLoaded);
            }
        }

        //主角骨骼武器已经加载完成
        private void OnActorWeaponLoaded(CEventBaseArgs kArgs)
        {
            CEventActorArgs kActorEvent = kArgs as CEventActorArgs;
            Actor actor = kActorEvent.Act;
            if (actor != null)
            {
                if (actor.gameObject != null)
                {
                    if (actor.gameObject == mActorGameObjects[3])
                    {
                        OnAllActorLoaded();
                    }
                }

                actor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, this.OnActorWeaponLoaded);
            }
        }

        //更新选中框
        private void UpdateCheckBtns()
        {
            // Skips null buttons; on the button whose index + 1 equals mActor, every UICheckButton
            // is checked and all others are cleared.
            for (int i = 0; i < mActorBtns.Length; i++)
            {
                if (mActorBtns[i] == null)
                {
                    continue;
                }

                UICheckButton[] checkebtns = mActorBtns[i].GetComponents<UICheckButton>();

                foreach (UICheckButton btn in checkebtns)
                {
                    btn.Checked = ((i + 1) == (int)mActor);
                }
            }
        }

        ///随机产生一个角色名
        private void OnGenerateNameBtnClick()
        {
            string strName = GenerateName();
            mNameInput.text = strName;
        }

        ///点击战士按钮
        private void OnWarriorBtnClick()
        {
            if (mActor != 1)
            {
                mActor = 1;
                ShowActor();
            }
        }

        ///点击骑士按钮
        private void OnKnightBtnClick()
        {
            if (mActor != 2)
            {
                mActor = 2;
                ShowActor();
            }
        }

        ///点击法师按钮
        private void OnMageBtnClick()
        {
            if (mActor != 3)
            {
                mActor = 3;
                ShowActor();
            }
        }

        ///点击游侠按钮
        private void OnRangerBtnClick()
        {
            if (mActor != 4)
            {
                mActor = 4;
                ShowActor();
            }
        }
        
        ///判断该字符串是否为纯数字字符串
        bool IsAllNumChar(string str)
        {
            // Each character is looked up in the digit string; an empty string returns true.
            for (int i = 0; i < str.Length; i++)
            {
                string num = "0123456789";
                string chr = str.Substring(i, 1);
                int compareNum = num.IndexOf(chr);
                if (compareNum < 0)
                {
                    return false;
                }
            }
            return true;
        }

        ///检查汉字长度
        int chineseLength(string str)
        {
            // Counts UTF-16 chars, so a Chinese character and a Latin letter each count as one.
            char[] withchinese = str.ToCharArray();
            int n = withchinese.Length;

            return n;
        }

        ///点击确定按钮
        private void OnOK()
        {
            // Reads the label text of the input, not a separate value.
            string strName = mNameInput.label.text;
            if (strName.Length == 0)
            {
                mNameInput.selected = true;
                return;
            }
            if (strName.Length > 0)
            {
                // The packet begins with message id 3002 and two zero values, followed by the name
                // field.
                Net.ByteArray ba = new Net.ByteArray();
                ba.Put((ushort)3002);
                ba.Put(0);
                ba.Put(0);

                // Fixed 25-byte name field, zeroed before the UTF-8 bytes are copied in.
                byte[] nameIndexs = new byte[25];
                Net.ByteArray.ArraySet<byte>(nameIndexs, 0);

				int limitwordcount = 6;

				long tmp = 0;
				// A purely numeric name below 10^11 may have up to 11 characters. For example,
				// "12345678901" parses to a value under 100000000000 and passes, while "abcdefg"
				// has 7 chars, more than 6, and is rejected.
				bool isNumber = long.TryParse(strName, out tmp);
				if (isNumber && tmp < Mathf.Pow(10, 11))
				{
					limitwordcount = 11;
				}

				int chardLength = 0;	//获取字符串长度
				chardLength = chineseLength(strName);	//获取字符串长度个数				
				byte[] name = System.Text.Encoding.UTF8.GetBytes(strName);

				if (chardLength > limitwordcount)
                {
					UIManager.GetInstance().ShowNoticeDlg("名称过长，最多输入6个汉字或者6个英文字符！");
                    return;
                }

                // The forbidden-word check runs only after the length check passes.
                DBForbiddenKeyword keyword = DBManager.GetInstance().GetDB<DBForbiddenKeyword>();
                if (!keyword.IsStringVaild(strName))
                {
                    UIManager.GetInstance().ShowNoticeDlg("名字非法，请重新输入");
                    return;
                }
                   
                // Copies at most 24 bytes, so the last byte stays zero and longer UTF-8 is cut
                // off; six Chinese characters take 18 bytes and fit.
                System.Array.Copy(name, nameIndexs, Mathf.Min(name.Length, nameIndexs.Length - 1));
                ba.Put(nameIndexs);

                // The chosen vocation id follows the name field.
                ba.Put(mActor);

                Net.NetClient.GetInstance().SendData(ba.GetData());
                // The waiting notice stays up until HandleServerData shows a result or enters the
                // game.
                UIManager.GetInstance().ShowNoticeDlgNoBtn("连接中，请稍后...");

                // Stores the character count from before creation as the last actor index and
                // saves the settings.
                GlobalSettings.GetInstance().LastActorIndex = Game.GetInstance().CharacterList.count;
                GlobalSettings.GetInstance().Save();
            }
        }

        //点击返回按钮
        private void OnBack()
        {
            // Return works only when characters exist; otherwise message 96 is shown and the
            // screen stays.
            if (Game.GetInstance().CharacterList.count > 0)
            {
                UIManager.GetInstance().SwitchUI("UISelectActor");
            }
            else
            {
				// 无角色， 屏蔽返回按钮
				UINotifyMessageManager.GetInstance().ShowMessage(96);
			}
        }

        //处理服务器端发送的数据
        private void HandleServerData(ushort protocol, byte[] data)
        {
            // Checks the protocol id again before parsing.
            if(protocol == zenvodor.protocol.ls2c.kMSGIDX_REP_CREATE_CHARACTER)
            {
                Net.ByteArray ba = new Net.ByteArray(data);

                zenvodor.protocol.ls2c.RepCreateCharacter rs = new zenvodor.protocol.ls2c.RepCreateCharacter();

                rs.FromBin(ba);

                string strText = "";

                // Code 1 means success and leaves the text empty. Codes 4, 5 and 2 show
                // invalid-name, duplicate-name and character-limit notices, and any other code
                // shows a general core-error notice.
                if (rs.e_result == 1)
                {
                    strText = "";
                }
                else if (rs.e_result == 4)
                {
                    strText = "非法的名字";
                }
                else if (rs.e_result == 5)
                {
                    strText = "名字重复";
                }
                else if (rs.e_result == 2)
                {
                    strText = "角色数量达到上限";
                }
                else
                {
                    strText = "核心错误";
                }

                if(strText != "")
                {
                    UIManager.GetInstance().ShowNoticeDlg(strText);
                    return;
                }

                {
                    // On success, sets the portal flag and makes a UnitID with type 0, serial 0
                    // and the created index as the local player.
                    PortalClient.SetValue("HasActor", "1");

                    zenvodor.app.unit.UnitID wow = new zenvodor.app.unit.UnitID();
                    wow.type = 0;
                    wow.serial_idx = 0;
                    wow.obj_idx = rs.charidx_created;
                    Game.GetInstance().LocalPlayerID = wow;
                    
                    // The type id is 100 × mActor + 1; for example, mage (3) gives 301.
                    Game.GetInstance().LocalPlayerTypeID = 100 * mActor + 1;

                    // Requests game entry for the newly created character index.
                    zenvodor.protocol.c2ws.ReqEnterGame req = new zenvodor.protocol.c2ws.ReqEnterGame();

                    req.obj_idx = rs.charidx_created;
                    Net.NetClient.GetInstance().SendData(req.ToBin());
                }
            }
        }
    
        // 职业简介数据结构
		private class VocationInfo
        {
			/// <summary>
			/// Holds the vocation id 1–4, the same as the table row key.
			/// </summary>
			public int id;
            public string name;
            public string desc;

			/// <summary>
			/// Name and desc default to empty strings, not null.
			/// </summary>
			public VocationInfo()
            {
                name = "";
                desc = "";
            }
        }

    };
}
