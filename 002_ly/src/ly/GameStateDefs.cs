namespace ly
{
    // IDs and events of the game machine's sub-states. The top-level states take the
    // Game.EGameEvent values (0 and up); the sub-machines' values lie apart from them and from
    // each other, because an event is handed to every level of the current states.

    /// <summary>Top-level state IDs as GetCurState().GetID() gives them: InView is the instance being played.</summary>
    public static class EFSMStateID
    {
        public const uint InView = (uint)Game.EGameState.GS_Playing_Instance;
    }

    /// <summary>Init state (GameInitState) and its steps.</summary>
    public enum EFsmStateDef
    {
        EState_GameInit = (int)Game.EGameState.GS_Init,
        EState_GameInit_Begin = 300,
        EState_GameInit_DownloadClient,
        EState_GameInit_DownloadRes_Wait,
        EState_GameInit_DownloadRes_Start,
        EState_GameInit_ReturnToSelectRole,
        EState_Init_DBLoading_Start,
        EState_Init_TentativeLoading_Start,
        EState_GameInit_LoginPlatform,
        EState_GameInit_ChangeRole,
        EState_GameInit_Success,
    }

    /// <summary>Events between the init steps.</summary>
    public enum EFsmEventBase
    {
        EEvent_AlreadyNewVersion = 400,
        EEvent_ClientVersionOK,
        EEvent_ClientNeedUpdate,
        EEvent_DataReceive,
        EEvent_NeedDecompress,
        EEvent_HasNewVersion,
        EEvent_TentativeLoading_Prepare,
        EEvent_ArchiveData_OK,
        EEvent_NeedLogin,
        EEvent_ReturnToSelectRole,
    }

    /// <summary>The main map state (PlayingMapState) and its sub-states.</summary>
    public enum ECoreStates
    {
        ECS_Play = (int)Game.EGameState.GS_Playing_Map,
        ECS_Play_Loadlevel = 130,
        ECS_Play_InPlay,
    }

    public enum EStateTransition
    {
        EST_LoadLevel = 120,
        EST_LoadScene,
        EST_Login,
    }

    /// <summary>Sub-states and events of the instance state (PlayingInstanceState).</summary>
    public enum PlayingInstanceStateID
    {
        PIS_LOADLEVEL = 200,
        PIS_LOADRES,
        PIS_INPLAY,
        PIS_WALKINGTONEXT,
        PIS_WALKWAIT,
        PIS_INPAUSE,
        PIS_WAITSERVER,
        PIS_LASTMONSTERDEAD,
        PIS_COMPLETE,
        PIS_CENTERINPLAY,
        PIS_CENTER_GO_GO_GO,
        PIS_CENTER_TRANSFERNEXTLEVEL,
        PIS_NEXTLOADRES,
        PIS_READYGO,
        PIS_RESET,
        PIS_START_NEXTLEVEL,
        PIS_START_WAITING,
        PIS_FINISH_INSTANCE,
        PIS_CLEAR_ENEMIES,
        PIS_WAIT,
        PIS_PAUSE,
        PIS_RESUME,
        PIS_RESTNEXTRES,
        PIS_NEXTNEXTRES,
        PIS_START_TRANSFER,
    }

    /// <summary>Sub-states of the PVD state; Complete is also the event that leads to it.</summary>
    public enum InstanceState
    {
        Loadlevel = 110,
        LoadRes,
        InPlay,
        Complete,
    }

    /// <summary>Sub-states of the GVG state; eComplete is also the event that leads to it.</summary>
    public enum PlayingState
    {
        eInit = 140,
        eLoadRes,
        eInPlaying,
        eComplete,
    }

    public enum PStateEvent
    {
        PE_LevelLoaded = 150,
        PE_ResLoaded = PlayingState.eInPlaying,   // the GVG state reacts with eInPlaying to leave LoadRes
        PE_Abort = 152,
    }

    /// <summary>Sub-states of the test instance state (TestInstanceState).</summary>
    public enum ECombatState
    {
        CS_LoadLevel = 160,
        CS_LoadRes,
        CS_InPlay,
        CS_WaningToNext,
        CS_COMPLETE,
    }

    public enum ETransition
    {
        TR_LoadRes = 170,
        TR_InPlay,
        TR_WaningToNext,
        TR_COMPLETE,
        TR_NextSection,
        TR_NextLevel,
        ET_Finish2Play,
        ET_Replay,
    }

    /// <summary>Sub-states of the fake scene state, and the ID of the cross-server state.</summary>
    public enum ELevel
    {
        EL_Loadlevel = 180,
        EL_InPlay,
        EL_CrossServer = (int)Game.EGameState.GS_Cross_Server,
    }
}
