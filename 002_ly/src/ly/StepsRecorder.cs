/*
 * Records progress checkpoints for the server. It listens to client events: scene switch, guide
 * start, story end, instance start and exit, and mission lead, accept and commit. Each handler
 * turns its event into a StepType and an id. OnStep looks that pair up in the DBStep table and
 * sends the matching step index to the server. Init must run before anything is recorded, and
 * Uninit removes the same handlers.
 */
namespace ly
{
    public class StepsRecorder
    {
        /// <summary>
        /// The single shared instance, created when the type is first used; Instance hands out this
        /// object.
        /// </summary>
        static private StepsRecorder _instance = new StepsRecorder();
        public StepsRecorder() { }
        public static StepsRecorder Instance
        {
            get
            {
                return _instance;
            }
        }

        //leading
        public void OnEnterScene(CEventBaseArgs args)
        {
            uint sceneId = (uint)args.arg;
            // Only a switch to scene id 29999 is recorded, as a Loading step; every other scene
            // switch is ignored.
            if (sceneId == 29999)
            {
                this.OnStep(StepType.Loading, sceneId);
            }
        }

        //new guide
        public void OnGuideBeg(CEventBaseArgs args)
        {
            this.OnStep(StepType.Guild, (uint)args.arg);
        }
        //story
        public void OnStoryEnd(CEventBaseArgs args)
        {
            DBStory.Story story = args.arg as DBStory.Story;
            // The argument must be a DBStory.Story; for any other type `as` gives null, and
            // reading id would then throw.
            this.OnStep(StepType.PlotDialogue, story.id);
        }

        //exit instance
        public void OnExitInstance(CEventBaseArgs args)
        {
            // The id comes from the current scene type kept by Game, not from the event argument,
            // which this handler ignores.
            uint instTypeId = Game.GetInstance().CurSceneTypeID;
            this.OnStep(StepType.ExitInstance, instTypeId);
        }

        //instance start
        public void OnInstanceStart(CEventBaseArgs args)
        {
            uint instTypeId = (uint)args.arg;
            this.OnStep(StepType.EnterInstance, instTypeId);
        }

        //redirect task
        public void OnLeadtoMission(CEventBaseArgs args)
        {
            // Unboxing needs the argument to be boxed as exactly ushort, otherwise the cast
            // throws; the value is widened to uint for OnStep.
            ushort task_id = (ushort)args.arg;
            this.OnStep(StepType.LeadtoMission, task_id);
        }

        public void OnAcceptMission(CEventBaseArgs args)
        {
            ushort task_id = (ushort)args.arg;
            this.OnStep(StepType.AcceptMission, task_id);
        }

        public void OnCommitMission(CEventBaseArgs args)
        {
            ushort task_id = (ushort)args.arg;
            this.OnStep(StepType.CommitMission, task_id);
        }
  
        public void Init()
        {
            // Each event and handler subscribed here is unsubscribed in Uninit with the same pair,
            // so the two lists must be changed together.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_SWITCHSCENE, OnEnterScene);

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GUIDEBEG, OnGuideBeg);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_STORYEND, OnStoryEnd);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_INSTANCESTART, OnInstanceStart);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, OnExitInstance);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_LEADTOMISSION, OnLeadtoMission);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACCEPTMISSION, OnAcceptMission);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_COMMITMISSION, OnCommitMission);
        }
        public void Uninit()
        {
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_SWITCHSCENE, OnEnterScene);

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GUIDEBEG, OnGuideBeg);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_STORYEND, OnStoryEnd);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_INSTANCESTART, OnInstanceStart);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, OnExitInstance);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_LEADTOMISSION, OnLeadtoMission);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ACCEPTMISSION, OnAcceptMission);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_COMMITMISSION, OnCommitMission);

        }

        /// <summary>
        /// Nothing is sent if the step table is not loaded, if it has no entries for this type, or
        /// if parm is not among them. For example, accepting task 12 looks up
        /// GetSteps((byte)StepType.AcceptMission)[12] and, if the entry is found, saves its index.
        /// </summary>
        public void OnStep(StepType type, uint parm)
        {
            DBStep db = DBManager.GetInstance().GetDB<DBStep>();
            if (db != null)
            {
                var steps = db.GetSteps((byte)type);
                if (steps != null)
                {
                    StepInfo s;
                    if (steps.TryGetValue(parm, out s))
                        this.SaveStep(s.index);
                }
            }
        }

        private void SaveStep(uint point_idx)
        {
            // Builds the request holding only the step index, serializes it with ToBin and sends
            // it; no reply is handled here.
            zenvodor.protocol.c2ss.ReqLostPoint req = new zenvodor.protocol.c2ss.ReqLostPoint();
            req.point_idx = point_idx;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }
    }
}
