/*
 * Turns button presses into combo commands that start attacks and skills or report run and jump
 * commands. Presses come from client events or, without the sim joystick, from polled input axes.
 * OnPress queues one op flag per press, and Update consumes one queued op per frame, holding back
 * a repeated op for 0.2 s. Each Command advances when the frame's op equals its next expected op,
 * times out after mDelay milliseconds, and is marked triggered once every op has matched. On
 * release, on a 0.2 s repeat or after 200 ms without an op, CheckTrigger fires the first triggered
 * command through TrggerSkill and all commands reset.
 */
namespace ly {
	/// <summary>
	/// The command list starts empty, and Update returns at once while it is empty. Init or
	/// UseDefaultCommandList has to fill it before any combo can match.
	/// </summary>
	public class RockCommandSystem : Singleton<RockCommandSystem> {
		/// <summary>
		/// Cleared to CT_Null at the start of each Update that has commands, and set by TrggerSkill
		/// when an action fires. Outside EC_ALWAYSRUN_CANJUMP it is replaced by CT_Run when nothing
		/// fired, so readers see only the current frame's result.
		/// </summary>
		public DBCommandList.Command.CmdType TriggerCmdType {
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return mTriggerdCmdType;
			}
		}
		
		public bool Enable {
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return mEnable;
			}
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
				mEnable = value;
			}
		}
		
		public AttackButtonEvent AttackButton {
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return mAtkButton;
			}
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
				mAtkButton = value;
			}
		}
		
		public JumpButtonEvent JumpButton {
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return mJumpButton;
			}
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
				mJumpButton = value;
			}
		}
		
		/// <summary>
		/// Writes are dropped while mStartAtk is set, so the direction TrggerSkill passes to
		/// TurnDir for skills and defence stays as it was.
		/// </summary>
		public UnityEngine.Vector3 StdForward {
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
				if (!mStartAtk) {
					mStdForward = value;
				}
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////
		/////for trainning
		///////////////////////////////////////////////////////////////////////////////////
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Command GetSkillCommandBySkillID(uint skillId) {
			// Linear scan in sorted order. With duplicate skill IDs the first match wins, and null
			// means no command uses the ID.
			for (int i = 0; i < mCommandList.Count; ++i) {
				Command cmd = mCommandList [i];
				if (cmd.mSkillID == skillId) {
					return cmd;
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Command GetSkillCommandByIndex(int index) {
			// The index is a position in the sorted list, so the same index can name a different
			// command after SetSkillCommand or UseDefaultCommandList re-sorts it.
			if (index < 0 || index > mCommandList.Count - 1) {
				return null;
			}
			return mCommandList [index];
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetSkillCommand (uint skillId, System.Collections.Generic.List<DBCommandList.Command.OPFlag> opList, int delayTime) {
			int i;
			for (i = 0; i < mCommandList.Count; ++i) {
				Command cmd = mCommandList [i];
				// Only the first command with this skill ID is updated. Its type is kept while
				// delay and operations are replaced, and a null opList leaves it with no
				// operations.
				if (cmd.mSkillID == skillId) {
					cmd.mDelay = delayTime;
					cmd.mItems.Clear ();
					if (opList != null) {
						cmd.mItems.AddRange (opList);
					}
					
					break;
				}
			}
			// The loop ran to the end without a break, so no command had this ID and a new
			// CT_Skill command is appended.
			if (i >= mCommandList.Count) {
				Command cmd = new Command ();
				cmd.mType = DBCommandList.Command.CmdType.CT_Skill;
				cmd.mSkillID = skillId;
				cmd.mDelay = delayTime;
				if (opList != null) {
					cmd.mItems.AddRange (opList);
				}
				mCommandList.Add (cmd);
			}
			// List.Sort is not stable, so commands with equal operation counts may change their
			// relative order. That order decides which of them CheckTrigger fires first.
			mCommandList.Sort (mCmdComparer);
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UseDefaultCommandList() {
			DBCommandList db = DBManager.GetInstance ().GetDB<DBCommandList> ();
			// Without the DB the method returns before clearing, so the current list, possibly
			// empty, is kept.
			if (db == null) {
				return;
			}
			mCommandList.Clear ();
			int playerTypeIdx = (int)Game.GetInstance ().GetLocalPlayer ().TypeIdx;
			DBCommandList.Vocation vocation = null;
			// When the local player's TypeIdx has no vocation entry, the list stays empty and
			// Update does nothing.
			if (db.Data.TryGetValue (playerTypeIdx, out vocation)) {
				foreach (DBCommandList.Command cmd in vocation.mCmdSet) { 
					// Each DB command is copied into a new Command with its own op list, so later
					// SetSkillCommand edits change these copies and not the DB's lists.
					Command c = new Command ();
					c.mType = cmd.mType;
					c.mSkillID = cmd.mSkillID;
					c.mDelay = cmd.mDelay;
					foreach (DBCommandList.Command.OPFlag op in cmd.mOpList) {
						DBCommandList.Command.OPFlag o = op;
						c.mItems.Add (o);
					}
					mCommandList.Add (c);
				}
			}
			mCommandList.Sort(mCmdComparer);
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Init() {
			UseDefaultCommandList ();
			// Removing each handler before adding it again lets Init be called repeatedly, and the
			// list is rebuilt from the DB each time.
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_PRESS_BUTTON, OnPress);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_RELEASE_BUTTON, OnRelease);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_PRESS_BUTTON, OnPress);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TRIGGER_SKILL_RELEASE_BUTTON, OnRelease);
			// Listeners are told only after the list is rebuilt and the handlers are in place.
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TRIGGER_SKILL_INITED, null);
		}

		private DBCommandList.Command.CmdType mTriggerdCmdType = DBCommandList.Command.CmdType.CT_Null;
		private bool mEnable = true;
		/// <summary>
		/// Milliseconds since the last frame that produced an op. Update runs CheckTrigger once it
		/// passes 200.
		/// </summary>
		private int mOPTime = 0;
		/// <summary>
		/// Index of the last button accepted by OnPress, sent with the trail event.
		/// </summary>
		private int mButtonIndex = 0;
		protected AttackButtonEvent mAtkButton = null;
		protected JumpButtonEvent mJumpButton = null;
		protected bool mStartAtk = false;
		/// <summary>
		/// Facing used by TurnDir before skills and defence, starting along +X.
		/// </summary>
		protected UnityEngine.Vector3 mStdForward = new UnityEngine.Vector3(1,0,0);
		/// <summary>
		/// Kept sorted by mCmdComparer, longest op sequence first, after every rebuild or edit.
		/// </summary>
		protected System.Collections.Generic.List<Command> mCommandList = new System.Collections.Generic.List<Command>();

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnPress(CEventBaseArgs arg){
			// Only buttons 0 to 3 map to OP_A to OP_D. Other indices are dropped before anything
			// is queued or fired.
			int index = (int)arg.arg;
			if (index < 0 || index > 3) {
				return;
			}
			DBCommandList.Command.OPFlag op = BtnToOPFlag (index);
			// Ops are queued rather than matched here. Update takes one per frame through
			// GetCurOp, so a burst of presses is spread over several frames.
			mCacheOPList.AddLast (op);
			mButtonIndex = index;

			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TRIGGER_SKILL_TRAIL, new CEventBaseArgs(mButtonIndex));
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnRelease(CEventBaseArgs arg){
			// CheckTrigger must run before ResetAllCmd, which clears every mTriggered flag.
			CheckTrigger ();
			ResetAllCmd ();
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private DBCommandList.Command.OPFlag BtnToOPFlag(int btn){
			if(btn == 0){
				return DBCommandList.Command.OPFlag.OP_A;
			}else if(btn == 1){
				return DBCommandList.Command.OPFlag.OP_B;
			}else if(btn == 2){
				return DBCommandList.Command.OPFlag.OP_C;
			}else if(btn == 3){
				return DBCommandList.Command.OPFlag.OP_D;
			}
			return DBCommandList.Command.OPFlag.OP_None;
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual DBCommandList.Command.OPFlag GetCurOp() {
			// Extract operations from user input
			DBCommandList.Command.OPFlag op = DBCommandList.Command.OPFlag.OP_None;
			Main ticker = Game.GetInstance().MainInterface;
			// Returning here leaves mCacheOPList untouched, so ops queued while the camera or
			// player is missing are consumed later.
			if (ticker == null || ticker.GetCamera() == null || ticker.GetLocalPlayer() == null) {
				return DBCommandList.Command.OPFlag.OP_None;
			}
			UnityEngine.Vector3 dragDir = GameInput.GetInstance().Position;
			// At most one op leaves the queue per call, oldest first.
			if (mCacheOPList.Count > 0) {
				DBCommandList.Command.OPFlag ret = mCacheOPList.First.Value;
				mCacheOPList.RemoveFirst();
				return ret;
			}
			return op;
		}
		
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ResetAllCmd() {
			foreach (Command item in mCommandList) {
				item.Reset();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsDirOP(DBCommandList.Command.OPFlag op) {
			return op == DBCommandList.Command.OPFlag.OP_Forward 
				|| op == DBCommandList.Command.OPFlag.OP_Back
				|| op == DBCommandList.Command.OPFlag.OP_Up 
				|| op == DBCommandList.Command.OPFlag.OP_Down;
		}
				
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool TrggerSkill(Command item) {
			// Only commands whose whole op sequence matched go further.
			if (!item.mTriggered) {
				return false;
			}
			// The flag is cleared before the skill ID check. A command whose ID resolves to 0
			// therefore returns false here, and CheckTrigger goes on to the next command.
			item.mTriggered = false;
			// The stored ID is passed through SkillManager to get the ID used for the attack,
			// while the success event later carries the stored ID.
			uint skillID = SkillManager.GetInstance().GetCurrentSkillIDByIDPre(item.mSkillID);
			if (item.mType == DBCommandList.Command.CmdType.CT_Skill
				|| item.mType == DBCommandList.Command.CmdType.CT_JumpAtk
				|| item.mType == DBCommandList.Command.CmdType.CT_RunningAtk) {
				if (skillID == 0) {
					return false;
				}
			}
				
			bool actionTriggered = false;
			// Normal attacks need the player grounded, not jumping and not in IsPlayingGrounded,
			// and count only if Attack returns true. In EC_ALWAYSRUN_CANJUMP the player must also
			// not be running.
			if (item.mType == DBCommandList.Command.CmdType.CT_NormalAtk) { 
				if (Game.GetInstance().ControlMode != Game.EControlMode.EC_ALWAYSRUN_CANJUMP) {
					if (!Game.GetInstance().MainInterface.GetLocalPlayer().IsJumping()
						&& Game.GetInstance().MainInterface.GetLocalPlayer().IsGrounded()
						&& !Game.GetInstance().MainInterface.GetLocalPlayer().IsPlayingGrounded()
						&& Game.GetInstance().MainInterface.GetLocalPlayer().AttackCtrl.Attack(skillID)) {
						actionTriggered = true;
					}
				} else {
					if (!Game.GetInstance().MainInterface.GetLocalPlayer().IsRunning() && !Game.GetInstance().MainInterface.GetLocalPlayer().IsJumping()
						&& Game.GetInstance().MainInterface.GetLocalPlayer().IsGrounded() 
						&& !Game.GetInstance().MainInterface.GetLocalPlayer().IsPlayingGrounded()
						&& Game.GetInstance().MainInterface.GetLocalPlayer().AttackCtrl.Attack(skillID)) {
						actionTriggered = true;
					}
				}
			} else if (item.mType == DBCommandList.Command.CmdType.CT_Skill || item.mType == DBCommandList.Command.CmdType.CT_Defance) { 
				if (Game.GetInstance().ControlMode != Game.EControlMode.EC_ALWAYSRUN_CANJUMP) {
					if (!Game.GetInstance().MainInterface.GetLocalPlayer().IsJumping() 
						&& Game.GetInstance().MainInterface.GetLocalPlayer().IsGrounded()) {
						Game.GetInstance().MainInterface.GetLocalPlayer().TurnDir(mStdForward);
						Game.GetInstance().MainInterface.GetLocalPlayer().AttackCtrl.AttackByCmd(skillID);
						actionTriggered = true;
					}
				} else {
					if (!Game.GetInstance().MainInterface.GetLocalPlayer().IsRunning() 
						&& !Game.GetInstance().MainInterface.GetLocalPlayer().IsJumping() 
						&& Game.GetInstance().MainInterface.GetLocalPlayer().IsGrounded()) {
						Game.GetInstance().MainInterface.GetLocalPlayer().TurnDir(mStdForward);
						Game.GetInstance().MainInterface.GetLocalPlayer().AttackCtrl.AttackByCmd(skillID);
						actionTriggered = true;
					}
				}
			} else if (Game.GetInstance().ControlMode == Game.EControlMode.EC_ALWAYSRUN_CANJUMP && item.mType == DBCommandList.Command.CmdType.CT_RunningAtk) { 
				if (Game.GetInstance().MainInterface.GetLocalPlayer().IsRunning() 
				    && Game.GetInstance().MainInterface.GetLocalPlayer().AttackCtrl.Attack(skillID)) {
					actionTriggered = true;
				}
			} else if (item.mType == DBCommandList.Command.CmdType.CT_JumpAtk) { 
				Actor player = Game.GetInstance().MainInterface.GetLocalPlayer();
				// h stays 0 while the vertical speed is positive, so the height test below then
				// only needs y above 0.
				float h = 0;
				if (player.Verticalspeed <= 0) {		//只有当角色的y轴速度小于0时才可以检测跳跃灌气
					Skill playerSkill = Game.GetInstance().MainInterface.GetLocalPlayer().GetSelfSkill(item.mSkillID);	//先获取技能
					Skill.SkillAction mAction = playerSkill.GetAction(0);				//获取技能减速动作
					// Worked case: jump speed 10, RigidityPoint 0.5 and Gravity 20 give h = 10*0.5
					// + 0.5*(-20)*0.25 = 2.5.
					h =
						player.GetMoveSpeed(Actor.EAnimation.jump) * mAction.mkActionData.RigidityPoint +
							0.5f * (-DBActor.Gravity) * mAction.mkActionData.RigidityPoint *
							mAction.mkActionData.RigidityPoint;				//计算角色减速结束时的高度
				}
				if (player.IsJumping() && h < player.transform.position.y) {	//判断是的到达最高点
					// The return value of Attack is not checked, so this branch counts as
					// triggered whenever the player is jumping above h.
					Game.GetInstance().MainInterface.GetLocalPlayer().AttackCtrl.Attack(skillID);
					actionTriggered = true;
				}
			} else if (Game.GetInstance().ControlMode == Game.EControlMode.EC_ALWAYSRUN_CANJUMP && item.mType == DBCommandList.Command.CmdType.CT_Run) { 
				actionTriggered = true;
			} else if (Game.GetInstance().ControlMode != Game.EControlMode.EC_ALWAYSRUN_NOJUMP && item.mType == DBCommandList.Command.CmdType.CT_Jump) { 
				actionTriggered = true;
			}
			// The command is reset whether or not its action fired, so a failed attempt needs the
			// full sequence again.
			item.Reset();
			mStartAtk = false;
			if (actionTriggered) {
				// Any fired command interrupts movement. Only CT_Skill also resets every other
				// command and announces success with its stored skill ID.
				Game.GetInstance().GetLocalPlayer().MoveCtrl.Interrupt();
				mTriggerdCmdType = item.mType;
				if (item.mType == DBCommandList.Command.CmdType.CT_Skill) {
					ResetAllCmd();
				}

				if(mTriggerdCmdType == DBCommandList.Command.CmdType.CT_Skill){
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_TRIGGER_SKILL_SUCCESS, new CEventBaseArgs(item.mSkillID));
				}
			}
			// True means a triggered command was consumed, even if no action fired, and this stops
			// CheckTrigger from trying shorter commands.
			return true;
		}
		
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CheckTrigger() {
			// Visits commands in sorted order and stops at the first one consumed. Example: with
			// [A,B,C] and [A], pressing A, B, C marks both triggered; [A,B,C] comes first and
			// fires, and the reset that follows clears [A].
			for (int i=0; i<mCommandList.Count; ++i) {
				Command item = mCommandList[i];
				if (TrggerSkill(item)) {
					return;
				}
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void OnShortCutClick(int iIdx) {
			SkillManager sm = SkillManager.GetInstance ();
			// Shortcut indices at or above UnlockShortCut are ignored, and a slot whose skill ID
			// is 0 does nothing.
			if (iIdx >= sm.UnlockShortCut) {
				return;
			}
			uint skillId = SkillManager.GetInstance().GetShortCutSkillID(iIdx);
			LocalPlayer player = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
			if (skillId != 0 && player != null) {
				player.AttackCtrl.Attack(skillId);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Update() {
			if (mCommandList.Count == 0) {
				return;
			}
			mTriggerdCmdType = DBCommandList.Command.CmdType.CT_Null;
			// When disabled, TriggerCmdType reads CT_Null for this frame and no input is read.
			if (!mEnable) {
				return;
			}
			//输入模拟，当没有引入simjoystick时，使用默认的输入模拟
			if (!Game.GetInstance().UseSimJoyStick) {
				// Shortcut axes 0 to 2 call OnShortCutClick on every frame they are non-zero.
				for (int i = 0; i < 3; ++i) {
					float isPress = UnityEngine.Input.GetAxisRaw("SkillShortCut" + i);
					if (isPress != 0) {
						OnShortCutClick(i);
					}
				}
				// While a Command axis is held, OnPress queues its op every frame. OnRelease runs
				// once, on the frame the axis drops back to 0.
				for (int i = 0; i < 4; ++i) {
					float fIsPress = UnityEngine.Input.GetAxisRaw("Command" + i);
					// One event object is reused for all four axes, so arg is set before either
					// call.
					mkInputEvent.arg = i;
					if (fIsPress != 0) {
						OnPress(mkInputEvent);
						mbIsPress[i] = true;
					}else{
						if (mbIsPress[i]) {
							OnRelease(mkInputEvent);
							mbIsPress[i] = false;
						}
					}
				}
			}

			bool trigger = false;
			DBCommandList.Command.OPFlag curOP = GetCurOp();
			// Repeat filter: an op equal to the previous frame's is turned into OP_None until it
			// has repeated for mPressedTriggerDeltaTime, and then it sets trigger. This applies to
			// OP_None as well, so a run of idle frames also sets trigger.
			if (curOP == mPrevOp) {
				mPressedTime = mPressedTime + UnityEngine.Time.deltaTime;
				if (mPressedTime < mPressedTriggerDeltaTime) {
					curOP = DBCommandList.Command.OPFlag.OP_None;
				} else {
					trigger = true;
					mPressedTime = 0.0f;
				}
			} else {
				mPrevOp = curOP;
				mPressedTime = 0.0f;
			}
			
			if (curOP != DBCommandList.Command.OPFlag.OP_None) {
				mOPTime = 0;
			} else {
				// Idle time is counted in whole milliseconds. At 60 fps each frame adds (int)16.6
				// = 16, so the thirteenth idle frame brings it to 208 and passes 200.
				mOPTime += (int)(UnityEngine.Time.deltaTime * 1000.0f);
			}
			
			// Either path checks for a finished command and then clears all partial progress.
			// Combo steps must therefore arrive before the idle or repeat limit is reached.
			if (trigger || mOPTime > 200) {
				CheckTrigger();
				mOPTime = 0;
				ResetAllCmd();
				mStartAtk = false;
				if (Game.GetInstance().ControlMode != Game.EControlMode.EC_ALWAYSRUN_CANJUMP) {
					if (mTriggerdCmdType == DBCommandList.Command.CmdType.CT_Null) {
						mTriggerdCmdType = DBCommandList.Command.CmdType.CT_Run;
					}
				}
				return;
			}
			//post process active command
			bool bActing = false;
			foreach (Command item in mCommandList) {
				// The timer runs only after the first op has matched. With mDelay 500 and 16 ms
				// frames the command resets on the 32nd frame, when mTime reaches 512.
				if (item.mCurActiveIndex > 0) {
					int dt = (int)(UnityEngine.Time.deltaTime * 1000.0f);
					item.mTime += dt;
					if (item.mTime >= item.mDelay) {
						item.Reset();
						continue;
					}
					bActing = true;
				}
				if (!trigger && !item.mTriggered && item.mCurActiveIndex < item.mItems.Count) {
					// mCurActiveIndex is kept below mItems.Count here, because reaching Count
					// sets mTriggered, and a command with no operations is skipped.
					DBCommandList.Command.OPFlag op = item.mItems[item.mCurActiveIndex];
					// A different op does not reset the command. It keeps waiting for its next op
					// until the timer runs out.
					if (op == curOP) {
						item.mCurActiveIndex = item.mCurActiveIndex + 1;
						bActing = true;
						if (item.mCurActiveIndex >= item.mItems.Count) {
							item.mTriggered = true;
							//we should trigger normal attack as soon as possible!
							if (item.mType == DBCommandList.Command.CmdType.CT_NormalAtk) {
								// TrggerSkill clears mTriggered, so CheckTrigger will not fire
								// this normal attack a second time.
								TrggerSkill(item);
							}
						}
					}
				}
			}
			// mStartAtk is cleared once no command is in the middle of a sequence.
			if (mStartAtk && !bActing) {
				mStartAtk = false;
			}
			if (Game.GetInstance().ControlMode != Game.EControlMode.EC_ALWAYSRUN_CANJUMP) {
				if (mTriggerdCmdType == DBCommandList.Command.CmdType.CT_Null) {
					mTriggerdCmdType = DBCommandList.Command.CmdType.CT_Run;
				}
			}
		}
		
		/// <summary>
		/// Runtime state of one combo. mItems is the op sequence, mCurActiveIndex the next op to
		/// match, mTime the milliseconds since matching began, and mTriggered whether every op
		/// matched.
		/// </summary>
		public class Command {
			public DBCommandList.Command.CmdType mType = DBCommandList.Command.CmdType.CT_Skill;
			public uint mSkillID;
			/// <summary>
			/// Time window in milliseconds, compared with mTime.
			/// </summary>
			public int mDelay = 500;
			public System.Collections.Generic.List<DBCommandList.Command.OPFlag> mItems = new System.Collections.Generic.List<DBCommandList.Command.OPFlag>();
			public bool mTriggered;
			public int mTime = 0;
			public int mCurActiveIndex = 0;
			
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public void Reset() {
				mTriggered = false;
				mTime = 0;
				mCurActiveIndex = 0;
			}
		}
		
		public class CommandComparer : System.Collections.Generic.IComparer<Command> {
			[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public int Compare (Command cmd1, Command cmd2) {
				// Negating the comparison sorts by op count descending, so a 3-op command comes
				// before a 1-op one.
				return -1 * cmd1.mItems.Count.CompareTo (cmd2.mItems.Count);
			}
		}

		/// <summary>
		/// Op seen on the last frame, compared by the repeat filter in Update.
		/// </summary>
		protected DBCommandList.Command.OPFlag mPrevOp;
		/// <summary>
		/// Seconds an op must repeat before Update treats it as a trigger.
		/// </summary>
		protected float mPressedTriggerDeltaTime = 0.2f;
		protected float mPressedTime = 0.0f;
		/// <summary>
		/// First-in, first-out queue of ops from OnPress, drained one per frame by GetCurOp.
		/// </summary>
		protected System.Collections.Generic.LinkedList<DBCommandList.Command.OPFlag > mCacheOPList = new System.Collections.Generic.LinkedList<DBCommandList.Command.OPFlag > ();
		protected CommandComparer mCmdComparer = new CommandComparer ();
		private CEventBaseArgs mkInputEvent = new CEventBaseArgs();
		/// <summary>
		/// Press state of the four Command axes from the previous poll, used to detect a release.
		/// </summary>
		private bool[] mbIsPress = new bool[4];
	}
}
