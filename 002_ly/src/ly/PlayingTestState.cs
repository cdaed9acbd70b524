using UnityEngine;

namespace ly
{
    /// <summary>
    /// The offline test scene that Game.SwitchTest enters from the login window. Its load-level
    /// child waits for the scene; its in-play child puts the local player in the scene and opens
    /// the instance window, as Game.IsInInstance counts this state as a fight scene. From here
    /// GE_SwitchInstance leads to the test instance.
    /// </summary>
    public class PlayingTestState : fsm.Machine.State
    {
        public PlayingTestState(fsm.Machine machine)
            : base((uint)Game.EGameState.GS_Playing_Test, machine)
        {
            fsm.Machine.State loadlevel = new fsm.Machine.State((uint)ECoreStates.ECS_Play_Loadlevel, mMachine, this);
            fsm.Machine.State inplay = new fsm.Machine.State((uint)ECoreStates.ECS_Play_InPlay, mMachine, this);
            loadlevel.SetUpdateFunction(StateUpdate_Loadlevel);
            inplay.SetEnterFunction(StateEnter_InPlay);
            loadlevel.AddTransition((uint)EStateTransition.EST_LoadScene, inplay);
            inplay.AddTransition((uint)EStateTransition.EST_LoadLevel, loadlevel);
            SetChild(loadlevel);
        }

        public override void Enter()
        {
            base.Enter();
            // Every entry waits for the newly switched scene again.
            mMachine.React((uint)EStateTransition.EST_LoadLevel);
        }

        public override void Update()
        {
            base.Update();
            if (Game.GetInstance().MainInterface.GetComponent<CameraControl>() != null)
            {
                Game.GetInstance().UpdateUnitCache(false);
            }
        }

        void StateUpdate_Loadlevel(fsm.Machine.State s)
        {
            if (Game.GetInstance().GetLoadAsyncOp() != null && Game.GetInstance().GetLoadAsyncOp().isDone)
            {
                mMachine.React((uint)EStateTransition.EST_LoadScene);
            }
        }

        void StateEnter_InPlay(fsm.Machine.State s)
        {
            ui.UIManager.GetInstance().SwitchUI("UIInstanceWindow");

            Game.UnitCacheInfo kUnitCache = new Game.UnitCacheInfo();
            kUnitCache.UnitID = Game.GetInstance().LocalPlayerID;
            kUnitCache.CacheType = Game.UnitCacheInfo.EType.ET_Create;
            kUnitCache.PosBorn = new Vector3(5.0f, 2.0f, 3.0f);
            kUnitCache.IsMoving = false;
            kUnitCache.UnitID.type = 0;
            kUnitCache.AOIPlayer.type_idx = 0;
            Game.GetInstance().PushUnitCacheData(kUnitCache);
        }
    }
}
