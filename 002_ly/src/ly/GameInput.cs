/*
 * Reads the player's input each tick (direction from keyboard axes or an on-screen joystick,
 * click-to-move through a raycast, attack, jump and a two-finger pinch scale) and either exposes
 * it live or records it for replay. While Record is on, Update turns each live input into an Oper,
 * and PushInput and PushNetMsg append commands to a FrameCommandSet stamped with a millisecond
 * clock; RecordFrameCommands closes that frame into AllCommand. Bin serializes the local player
 * id, the frames and the floats given to PushRandom, and Save writes them to a timestamped file.
 * Load parses such a file and Start switches Update into playback. In playback, due frames are
 * popped and restore the same flags or are passed to Game.OnDataReply, while Random_ hands back
 * the recorded floats in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.IO;
using System.Collections;


namespace ly {
	public class GameInput
	{
		/// <summary>
		/// Created on the first GetInstance call and shared from then on.
		/// </summary>
		static private GameInput msInstance = null;
		/// <summary>
		/// Holds the local player id and the frame list; recording appends to the end of that list,
		/// and playback removes from the front.
		/// </summary>
		private AllCommand mAllCmds;/*所有指令*/

        /*临时变量*/
        private RaycastHit mHitInfo;
        private HandScaleDistinguish mHandScale;
		private Vector2 mCurPos;
        private Vector3 mDstPos;
		private bool mJump;
		private bool mAttack;
		private bool mRecord;
		private bool mPopCmd;
        private bool mWalkDst;
        /// <summary>
        /// Milliseconds since Record was turned on or Start ran, summed in Update from truncated
        /// frame deltas, for example a 16.7 ms frame adds 16; frame timestamps are compared against
        /// it.
        /// </summary>
        private uint mTime;
        /// <summary>
        /// Frame being filled during the current tick: the first PushInput or PushNetMsg creates it
        /// and stamps it with mTime, and RecordFrameCommands hands it to mAllCmds and clears it.
        /// </summary>
        private FrameCommandSet mCurFrame = null;
		private class FrameCommandSet{
			public class Command{
				public enum EType{
					ET_Input = 0,
					ET_NetMsg = 1,
				}
				/// <summary>
				/// 0 means an input Oper and 1 means raw network bytes, matching EType; ToBin and
				/// FromBin compare these raw ints.
				/// </summary>
				public int type;
				public int len;
				public byte[] data;
				public Oper op;
			}
			public uint time;
			public List<Command> cmdSet;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public byte[] ToBin(){
				var msg = new Net.ByteArray ();
				msg.Put (time);
				msg.Put (cmdSet.Count);
				if (cmdSet.Count == 0) {
					Debug.LogError ("Record error!");
				}
				foreach (var cmd in cmdSet) {
                    msg.Put(cmd.type);
                    if (cmd.type == 0)
                    {
                        msg.Put(cmd.op.ToBin());
                    }
                    else if (cmd.type == 1)
                    {
                        msg.Put(cmd.data.Length);
                        msg.Put(cmd.data);
                    }
				}
				return msg.GetData ();
			}
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void FromBin(Net.ByteArray bin){
				bin.Get_ (out time);
				int num = 0;
				bin.Get_ (out num);
				for (int i = 0; i < num; ++i) {
					int type = 0;
					bin.Get_ (out type);
					var cmd = new Command ();
					cmd.type = type;
					if (type == 0) {
						cmd.op = new GameInput.Oper ();
						cmd.op.FromBin (bin);
					} else if (type == 1) {
						bin.Get_ (out cmd.len);
						cmd.data = bin.GetByteArray_ (cmd.len);
					}
					cmdSet.Add (cmd);
				}
			}
			public FrameCommandSet()
			{
				cmdSet = new List<Command> ();
			}
		};
        private class AllCommand
        {
            public string scene;
            public uint sceneId;
			public zenvodor.protocol.ss2c.EnterScene entersceneMsg;
            public zenvodor.app.unit.UnitID localplayerUID;
            public List<FrameCommandSet> frames;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public byte[] ToBin()
            {
                var msg = new Net.ByteArray();
                localplayerUID = Game.GetInstance().LocalPlayerID;
                msg.Put(localplayerUID.ToBin());
                msg.Put(frames.Count);
                foreach (var frame in frames)
                {
                    msg.Put(frame.ToBin());
                }
                return msg.GetData();
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void FromBin(Net.ByteArray bin)
            {
                localplayerUID.FromBin(bin);
                int num = 0;
                bin.Get_(out num);
                for (int i = 0; i < num; ++i)
                {
                    FrameCommandSet frame = new FrameCommandSet();
                    frame.FromBin(bin);
                    frames.Add(frame);
                }
            }
            public AllCommand()
            {
				entersceneMsg = new zenvodor.protocol.ss2c.EnterScene ();
				localplayerUID = new zenvodor.app.unit.UnitID ();
                frames = new List<FrameCommandSet>();
            }
        };
		/// <summary>
		/// A single recorded action; only the fields that fit the type carry meaning, but all of
		/// them are always serialized, so every Oper has the same size: one int and five floats.
		/// </summary>
		public class Oper{
			public enum EType{
				T_Dir = 0,
				T_ToDst = 1,
				T_Jump = 2,
				T_Atk = 3
			};
			public EType type;
			public Vector2 pos;
            public Vector3 dst;
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public byte[] ToBin()
			{
				var msg = new Net.ByteArray ();
				msg.Put ((int)type);
				msg.Put (pos.x);
				msg.Put (pos.y);
                msg.Put(dst.x);
                msg.Put(dst.y);
                msg.Put(dst.z);
				return msg.GetData ();
			}
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void FromBin(Net.ByteArray bin)
			{
				int type_ = 0;
				bin.Get_ (out type_);
				type = (EType)type_;
				bin.Get_ (out pos.x);
				bin.Get_ (out pos.y);
                bin.Get_(out dst.x);
                bin.Get_(out dst.y);
                bin.Get_(out dst.z);
			}
		}

		/// <summary>
		/// Detects a two-finger pinch and reports the current distance between the fingers divided
		/// by their starting distance.
		/// </summary>
		public class HandScaleDistinguish{
			/// <summary>
			/// -1 before the first Update, 1 after any reset, otherwise the latest pinch ratio.
			/// </summary>
			public float Scale{get{ return mScale; }}
			
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			private void Reset(){
				mFingerIds [0] = -1;
				mFingerIds [1] = -1;
				mStartPos [0] = Vector2.zero;
				mStartPos [1] = Vector2.zero;
				mCurPos [0] = Vector2.zero;
				mCurPos [1] = Vector2.zero;
				mScale = 1.0f;
			}

			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			public void Update(){
				int touchCount = Input.touchCount;
				if (2 != touchCount) {
					Reset();
				} else {
					for(int i = 0 ; i < touchCount; ++i){
						Touch touch = Input.GetTouch(i);
						if(-1 == mFingerIds[i]){
							mFingerIds[i] = touch.fingerId;
							mStartPos[i] = touch.position;
						}
						if(mFingerIds[i] == touch.fingerId){
							mCurPos[i] = touch.position;
						}
					}
					Vector2[] dir = new Vector2[]{Vector2.zero, Vector2.zero };
					dir[0] = mCurPos[0] - mStartPos[0];
					dir[1] = mCurPos[1] - mStartPos[1];
					if(Vector2.zero != dir[0] && Vector2.zero != dir[1]){
						float dot = Vector2.Dot(dir[0].normalized, dir[1].normalized);
						if(dot < 0.0f){
							float dis0 = (mStartPos[0] - mStartPos[1]).magnitude;
							float dis1 = (mCurPos[0] - mCurPos[1]).magnitude;
							mScale = dis1 / dis0;
						}else{
							Reset();
						}
					}
				}

			}
			private float mScale;
			private int[] mFingerIds;
			private Vector2[] mStartPos;
			private Vector2[] mCurPos;
			public HandScaleDistinguish()
			{
				mScale = -1.0f;
				mFingerIds = new int[]{-1, -1};
				mStartPos = new Vector2[]{Vector2.zero, Vector2.zero};
				mCurPos = new Vector2[]{Vector2.zero, Vector2.zero};
			}
		}

		/// <summary>
		/// Orders replay files by creation time, oldest first, so Save can delete from the start of
		/// the sorted array.
		/// </summary>
		public class FileComparer : IComparer
		{
			public int Compare(object o1, object o2)
			{
				FileInfo file1 = o1 as FileInfo;
				FileInfo file2 = o2 as FileInfo;

				return file1.CreationTime.CompareTo(file2.CreationTime);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		static public GameInput GetInstance(){
			if(null == msInstance){
				msInstance = new GameInput();
			}
			return msInstance;
		}
        public string Scene
        {
            get { return mAllCmds.scene; }
            set { mAllCmds.scene = value; }
        }

        public bool IsWalkDst
        {
            get { return mWalkDst; }
        }
		public bool IsJump
		{
			get {return mJump; }
		}
		public bool IsAttack
		{
			get { return mAttack; }
		}


		public Vector2 Position
		{
			get { return mCurPos; }
		}
        public Vector3 WalkDst
        {
            get { return mDstPos; }
        }
		/// <summary>
		/// Turning recording on restarts the clock and captures the current local player id;
		/// turning it off keeps the frames already gathered.
		/// </summary>
		public bool Record
		{
			get { return mRecord; }
			set { 
                mRecord = value;
                if (mRecord) 
                {
                    mTime = 0;
                    mAllCmds.localplayerUID = Game.GetInstance().LocalPlayerID;
                }
            }
		}
        public RaycastHit HitInfo
        {
            get { return mHitInfo; }
        }
        public float HandScale
        {
			get{ return mHandScale.Scale; }
        }
		public zenvodor.protocol.ss2c.EnterScene EnterSceneMsg
		{
			set{ mAllCmds.entersceneMsg = value; }
		}
        private List<float> mRandoms;
        private int mRandomIndex;
        /// <summary>
        /// In replay mode this returns the recorded floats in the order PushRandom stored them, one
        /// per read; outside replay mode it returns 0.
        /// </summary>
        public float Random_
        {
            get
            {
                if (Game.GetInstance().IsReplayMode())
                {
                    return mRandoms[mRandomIndex++];
                }
                else
                {
                    return 0f;
                }
            }
        }
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public GameInput()
		{
			mAllCmds = new AllCommand ();
			mHandScale = new HandScaleDistinguish ();
			mCurPos = new Vector2 ();
            mDstPos = new Vector3();
            mRandoms = new List<float>();
		}
        /// <summary>
        /// Writes the AllCommand bytes, then the count of random floats, then each float, which is
        /// the order Load reads back.
        /// </summary>
        public byte[] Bin
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                Net.ByteArray msg = new Net.ByteArray();
                msg.Put(mAllCmds.ToBin());
                msg.Put(mRandoms.Count);
                foreach (var rand in mRandoms)
                {
                    float tmp = (float)rand;
                    msg.Put(tmp);
                }
                return msg.GetData();
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Load(string fileName)
        {
            string filePath = AssetManager.GetLocalPathNoPrefix("replays/" + fileName);

            FileStream fs = new FileStream(filePath, FileMode.Open);
            byte[] buffer = new byte[fs.Length];
            fs.Read(buffer, 0, (int)fs.Length);
            fs.Close();

            Net.ByteArray byteArray = new Net.ByteArray(buffer);
            mAllCmds.frames.Clear();
            mRandoms.Clear();
            mAllCmds.FromBin(byteArray);
            int num = 0;
            byteArray.Get_(out num);
            for (int i = 0; i < num; ++i)
            {
                float rand = 0;
                byteArray.Get_(out rand);
                mRandoms.Add(rand);
            }
            mRandomIndex = 0;
        }
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Start()
		{
			mPopCmd = true;
			mTime = 0;
            Game.GetInstance().LocalPlayerID = mAllCmds.localplayerUID;
		}
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Save(){
			string fileName = string.Format("replay_{0:D2}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}.replay", 
			                                DateTime.Now.Year,
			                                DateTime.Now.Month,
			                                DateTime.Now.Day,
			                                DateTime.Now.Hour,
			                                DateTime.Now.Minute,
			                                DateTime.Now.Second);
			string filePath = AssetManager.GetLocalPathNoPrefix("replays/" + fileName);
			string dir = System.IO.Path.GetDirectoryName(filePath);
			if(false == Directory.Exists(dir)){
				Directory.CreateDirectory(dir);
			} else{
				DirectoryInfo directory = new DirectoryInfo(dir);
				FileInfo[] files = directory.GetFiles("*.replay");
				Array.Sort(files, new FileComparer());
				for(int i = 0 ; i < files.Length - 4; ++i){
					File.Delete(files[i].FullName);
				}
			}

			byte[] bin = Bin;
			FileStream fs = new FileStream(filePath, FileMode.Create);
			fs.Write (bin, 0, bin.Length);
			fs.Flush ();
			fs.Close ();
		}
	
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool GetClickDst(out Vector3 dst)
		{
			dst = Vector3.zero;
            if (Input.GetMouseButtonDown(0) && !UICamera.HasTouchUILayer() )
			{
				int lNpc = LayerMask.NameToLayer("Npc");
				int lIgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
                int lInvasion = LayerMask.NameToLayer("Invasion");
                Vector3 v = Input.mousePosition;
				Ray ray = Game.GetInstance().MainInterface.GetCamera().ScreenPointToRay(Input.mousePosition);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, 1 << 0 | 1 << lNpc | 1 << lIgnoreRaycast|1<<lInvasion))
				{
                    mHitInfo = hitInfo;
                    dst = new Vector3(hitInfo.point.x, hitInfo.point.y, hitInfo.point.z);
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// 获取任何输入设备的输出直线操作向量
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private Vector2 GetInputDir()
        {
            float y = 0;
            float x = 0;
            if (!Game.GetInstance().MainInterface.UseSimJoyStick)
            {
                y = Input.GetAxis("Vertical");
                x = Input.GetAxis("Horizontal");
                // Keyboard axes are snapped to -1, 0 or 1 so smoothing gives full-strength
                // movement at once; joystick values pass through unchanged.
                if (0 != y) y = y > 0 ? 1 : -1;
                if (0 != x) x = x > 0 ? 1 : -1;
            }
            else
            {
                y = Game.GetInstance().MainInterface.GetJoyStick().position.y;
                x = Game.GetInstance().MainInterface.GetJoyStick().position.x;
            }
            return new Vector2(x, y);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool GetJump() {
            var control = Singleton<RockCommandSystem>.GetInstance();
            var controlobj = control.JumpButton;

            if (Input.GetKeyDown(KeyCode.Space) || (controlobj != null && controlobj.Pressed))
            {
                return true;
            }
            return false;
        
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool GetAttack()
        {
            var control = Singleton<RockCommandSystem>.GetInstance();
            var controlobj = control.AttackButton;
            if (Input.GetAxis("Command0") > 0 || (controlobj != null && controlobj.Pressed))
            {
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void PushRandom(float v)
        {

            mRandoms.Add(v);
        }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void PushInput(Oper op){
            if (mCurFrame == null)
            {
                mCurFrame = new FrameCommandSet();
                mCurFrame.time = mTime;
            }
            var cmd = new FrameCommandSet.Command();
            cmd.type = 0;
            cmd.op = op;
            mCurFrame.cmdSet.Add(cmd);
		}
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void PushNetMsg(byte[] data)
        {

            if (mCurFrame == null)
            {
                mCurFrame = new FrameCommandSet();
                mCurFrame.time = mTime;
            }
            var cmd = new FrameCommandSet.Command();
            cmd.type = 1;
            cmd.len = data.Length;
            cmd.data = new byte[data.Length];
            Array.Copy(data, cmd.data, data.Length);
            mCurFrame.cmdSet.Add(cmd);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void RecordFrameCommands(){
			if (mRecord && mCurFrame != null) {
				mAllCmds.frames.Add (mCurFrame);
                mCurFrame = null;
			}
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Update()
		{
			mHandScale.Update ();
			mTime += (uint)(Time.deltaTime * 1000);
            if (!mPopCmd)
            {
                // Direction is always exposed but is recorded only when non-zero, so idle frames
                // produce no T_Dir op.
                Vector2 pos = GetInputDir();
                mCurPos = pos;
                if (pos.x != 0 || pos.y != 0)
                {
                    if (mRecord)
                    {
                        var op = new GameInput.Oper();
                        op.type = Oper.EType.T_Dir;
                        op.pos = pos;
                        PushInput(op);
                    }
                }
                Vector3 clickDst = Vector3.zero;
                // Ops are pushed in the order direction, destination, attack, jump, and playback
                // applies them in stored order.
                mWalkDst = GetClickDst(out clickDst);
                mDstPos = clickDst;
                if (mRecord && mWalkDst)
                {
                    var op = new GameInput.Oper();
                    op.type = Oper.EType.T_ToDst;
                    op.dst = clickDst;
                    PushInput(op);
                }
                mAttack = GetAttack();
                if (mRecord && mAttack)
                {
                    var op = new GameInput.Oper();
                    op.type = Oper.EType.T_Atk;
                    PushInput(op);
                }
                mJump = GetJump();
                if (mRecord && mJump)
                {
                    var op = new GameInput.Oper();
                    op.type = Oper.EType.T_Jump;
                    PushInput(op);
                }
            }
            else
            {
                // During playback attack, jump, direction and walk destination reset every frame.
                mAttack = false;
                mJump = false;
                mWalkDst = false;
                mCurPos = Vector2.zero;
                // At most one due frame is consumed per Update. For example, with mTime at 50 and
                // frames stamped 20 and 40, this tick plays 20 and the next tick plays 40.
                if (mAllCmds.frames.Count > 0)
                {
                    var frame = mAllCmds.frames[0];
                    if (frame.time <= mTime)
                    {
                        mAllCmds.frames.RemoveAt(0);

                        foreach (var cmd in frame.cmdSet)
                        {
                            if (cmd.type == 0)
                            {
                                Oper op = cmd.op;
                                if (op.type == Oper.EType.T_Atk)
                                {
                                    mAttack = true;
                                }
                                else if (op.type == Oper.EType.T_Jump)
                                {
                                    mJump = true;
                                }
                                else if (op.type == Oper.EType.T_Dir)
                                {
                                    mCurPos = op.pos;
                                }
                                else if (op.type == Oper.EType.T_ToDst)
                                {
                                    mWalkDst = true;
                                    mDstPos = op.dst;
                                }
                            }else{
								// Recorded network messages are fed back into Game as if they had
								// just arrived.
								Game.GetInstance().OnDataReply(cmd.data);
							}
                        }
                        // Shows a notice dialog once the last frame has been played.
                        if (mAllCmds.frames.Count == 0)
                        {
                            ly.ui.UIManager.GetInstance().ShowNoticeDlg("录像播放完毕");
                        }
                    }
                }
            }
		}
	

	}
}
