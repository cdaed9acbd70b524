/*
 * Runs a fake-scene level as a parent state with two children, load-level and in-play. The finish
 * transition leads from loading to play, and the replay transition leads back. Every Enter resets
 * the child to load-level before the base Enter runs. The load child polls Game's async load each
 * update; when the load is done it fires the finish transition, sends a resources-loaded message
 * in network mode, and switches to the fake-scene UI. The parent Update refreshes Game's unit
 * cache while the main interface carries a CameraControl.
 */
namespace ly
{
	public class PlayingFakeSceneState : fsm.Machine.State
	{
		private fsm.Machine.State mInitChildState;
		private ulong mInstanceID;

		public PlayingFakeSceneState(uint id, fsm.Machine machine)
			: base(id, machine)
		{
			Init();
		}

		public PlayingFakeSceneState(uint id, fsm.Machine machine, fsm.Machine.State owner)
			: base(id, machine, owner)
		{
			Init();
		}

		/// <summary>
		/// Called from both constructors after the base constructor has run, so mMachine is
		/// available and each instance builds its own pair of children.
		/// </summary>
		protected void Init()
		{
			 fsm.Machine.State kLoadlevelChild = new fsm.Machine.State((uint)ELevel.EL_Loadlevel, mMachine, this);

			 fsm.Machine.State kInplayChild = new fsm.Machine.State((uint)ELevel.EL_InPlay, mMachine, this);

			kLoadlevelChild.SetEnterFunction(new fsm.Machine.State.StateFunction(StateEnter_Loadlevel));
			kLoadlevelChild.SetUpdateFunction(new fsm.Machine.State.StateFunction(StateUpdate_Loadlevel));

			kInplayChild.SetEnterFunction(new fsm.Machine.State.StateFunction(StateEnter_InPlay));
			kInplayChild.SetUpdateFunction(new fsm.Machine.State.StateFunction(StateUpdate_InPlay));

			kLoadlevelChild.AddTransition((uint)ETransition.ET_Finish2Play, kInplayChild);
			kInplayChild.AddTransition((uint)ETransition.ET_Replay, kLoadlevelChild);

			mInitChildState = kLoadlevelChild;
			SetChild(kLoadlevelChild);
		}

		public override void Update()
		{
			base.Update();

			if(Game.GetInstance().MainInterface.GetComponent<CameraControl>() != null)
			{
				Game.GetInstance().UpdateUnitCache(false);
			}
		}

		public override void Enter()
		{
			// Re-selecting the initial child means a state left during play starts again at
			// loading on its next entry.
			if (mInitChildState != null)
			{
				SetChild(mInitChildState);
			}
			else
			{
				UnityEngine.Debug.LogError("PlayingFakeSceneState's child state is null.");
			}

			base.Enter();

			Game.GetInstance().SubscribeNetNotify((ushort)Net.MsgDef.kMSGIDX_CRUSADE_SCENE_MAP_INFO, HandleServerData);
		}

		public override void Exit()
		{
			base.Exit();

			Game.GetInstance().UnsubscribeNetNotify((ushort)Net.MsgDef.kMSGIDX_CRUSADE_SCENE_MAP_INFO, HandleServerData);
		}

		private void StateEnter_Loadlevel(fsm.Machine.State s)
		{

		}

		private void StateUpdate_Loadlevel(fsm.Machine.State s)
		{
			// With no load operation yet, the state keeps waiting and this check repeats on the
			// next update.
			if (Game.GetInstance().GetLoadAsyncOp() == null)
				return;

			if (Game.GetInstance().GetLoadAsyncOp().isDone)
			{
				mMachine.React((uint)ETransition.ET_Finish2Play);
				// GameMode is tested as a bit flag, so the notice is sent whenever the network bit
				// is set, even if other mode bits are combined with it.
				if ((Game.GetInstance().GameMode & Game.EGameMode.GM_Net) == Game.EGameMode.GM_Net)
				{
					Net.ByteArray array = new Net.ByteArray();
					// The message is the ID followed by two zero values written with Put.
					array.Put((ushort)Net.MsgDef.kMSGIDX_SCENE_RES_LOADED);
					array.Put(0);
					array.Put(0);
					Net.NetClient.GetInstance().SendData(array.GetData());

					Game.GetInstance().Log("<<<kMSGIDX_SCENE_RES_LOADED");
				}


                string strUI = ly.ui.UIManager.GetInstance().FakeSceneUI;
                ly.ui.UIManager.GetInstance().SwitchUI(strUI);
			}
		}

		private void StateEnter_InPlay(fsm.Machine.State s)
		{

		}

		private void StateUpdate_InPlay(fsm.Machine.State s)
		{
			
		}

		private void HandleServerData(ushort protocol, byte[] data)
		{
			Net.ByteArray kStream = new Net.ByteArray(data);

			switch (protocol)
			{
				case (ushort)Net.MsgDef.kMSGIDX_CRUSADE_SCENE_MAP_INFO:
                    {

                    }
					break;
			}
		}
	}
}
