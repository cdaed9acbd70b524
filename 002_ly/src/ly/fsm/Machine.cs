using System.Collections.Generic;
using ly;

namespace fsm
{
    /// <summary>
    /// A hierarchical state machine. The machine holds the current top-level state; a state with
    /// sub-states holds its current child (SetChild). Entering a state calls its Enter and then
    /// enters its current child; leaving it leaves the child first. React hands an event to the
    /// deepest current state first and then to each of its parents in turn: every level that has
    /// a transition for the event takes it, and the event is then also handed into the new
    /// state's current child, so a parent and its sub-states follow one event together. A state
    /// that reacts while it is being entered (from its Enter) only moves its sub-states' pointers,
    /// since they are entered after its Enter returns.
    /// </summary>
    public class Machine
    {
        /// <summary>Events shared by the playing states' sub-machines.</summary>
        public enum Event
        {
            PlayLoadRes = 100,
            InPlay,
            Back,
            ExitInstanceYes,
        }

        /// <summary>Messages that other parts send to an actor's machine (codes of Actor.InitStateMachine).</summary>
        public enum eMessID
        {
            MID_MOVE = 1,
            MID_ATTACK = 6,
        }

        public class State
        {
            public enum StateEvent
            {
                SE_ENTER_BEGIN,
                SE_ENTER_END,
                SE_UPDATE_BEGIN,
                SE_UPDATE_END,
                SE_EXIT_BEGIN,
                SE_EXIT_END,
            }

            public delegate void StateFunction(State s);

            protected uint mID;
            protected Machine mMachine;
            protected State mOwner;
            protected State mCurChild;
            private bool mbActive;
            private Dictionary<uint, State> mTransitions = new Dictionary<uint, State>();
            private StateFunction mEnterFunc;
            private StateFunction mUpdateFunc;
            private StateFunction mExitFunc;

            public State(uint id, Machine machine)
                : this(id, machine, null)
            {
            }

            public State(uint id, Machine machine, State owner)
            {
                mID = id;
                mMachine = machine;
                mOwner = owner;
            }

            public string Name
            {
                get { return GetType().Name + "(" + mID + ")"; }
            }

            public uint GetID()
            {
                return mID;
            }

            public State GetOwner()
            {
                return mOwner;
            }

            public State GetChild()
            {
                return mCurChild;
            }

            /// <summary>Makes s the current sub-state; it is entered whenever this state is entered.</summary>
            public void SetChild(State s)
            {
                mCurChild = s;
            }

            public void AddTransition(uint eventID, State target)
            {
                mTransitions[eventID] = target;
            }

            public void SetEnterFunction(StateFunction f)
            {
                mEnterFunc = f;
            }

            public void SetUpdateFunction(StateFunction f)
            {
                mUpdateFunc = f;
            }

            public void SetExitFunction(StateFunction f)
            {
                mExitFunc = f;
            }

            public virtual void Enter()
            {
                _enter();
            }

            public virtual void Update()
            {
                _update();
            }

            public virtual void Exit()
            {
                _exit();
            }

            /// <summary>The state's own entry (its enter function); the machine enters the current child
            /// after it. Subclasses that override Enter reach it through base.Enter, or here directly.</summary>
            protected void _enter()
            {
                mbActive = true;
                mMachine.FireStateEvent(mID, StateEvent.SE_ENTER_BEGIN, this);
                if (mEnterFunc != null)
                    mEnterFunc(this);
                mMachine.FireStateEvent(mID, StateEvent.SE_ENTER_END, this);
            }

            /// <summary>The update function, then the current child's update.</summary>
            protected void _update()
            {
                mMachine.FireStateEvent(mID, StateEvent.SE_UPDATE_BEGIN, this);
                if (mUpdateFunc != null)
                    mUpdateFunc(this);
                if (mbActive && mCurChild != null && mCurChild.mbActive)
                    mCurChild.Update();
                mMachine.FireStateEvent(mID, StateEvent.SE_UPDATE_END, this);
            }

            /// <summary>The state's own exit (its exit function); the machine has left the child before.</summary>
            protected void _exit()
            {
                mMachine.FireStateEvent(mID, StateEvent.SE_EXIT_BEGIN, this);
                if (mExitFunc != null)
                    mExitFunc(this);
                mbActive = false;
                mMachine.FireStateEvent(mID, StateEvent.SE_EXIT_END, this);
            }

            internal bool IsActive
            {
                get { return mbActive; }
            }

            internal bool CanReact(uint eventID)
            {
                return mTransitions.ContainsKey(eventID) || (mCurChild != null && mCurChild.CanReact(eventID));
            }

            internal bool React(uint eventID)
            {
                bool ret = mCurChild != null && mCurChild.React(eventID);
                State target;
                if (mTransitions.TryGetValue(eventID, out target))
                {
                    if (mbActive)
                    {
                        mMachine.Transit(this, target, eventID);
                    }
                    else if (mOwner != null)
                    {
                        mOwner.mCurChild = target;
                        if (target.mCurChild != null)
                            target.mCurChild.React(eventID);
                    }
                    ret = true;
                }
                return ret;
            }

            internal void SwitchChild(State s)
            {
                mCurChild = s;
            }
        }

        /// <summary>When set, every state change is logged (console command fsm_trace).</summary>
        public bool bIsDebug = false;
        private State mCurState;
        private State mLastState;
        private Dictionary<uint, EventCtrl> mStateEvents = new Dictionary<uint, EventCtrl>();

        public State GetCurState()
        {
            return mCurState;
        }

        /// <summary>The top-level state that was current before the last top-level change.</summary>
        public State GetLastState()
        {
            return mLastState;
        }

        /// <summary>Leaves the current state and enters s (and its current sub-states).</summary>
        public void SetCurState(State s)
        {
            if (mCurState != null)
                ExitDeep(mCurState);
            mLastState = mCurState;
            mCurState = s;
            if (s != null)
                EnterDeep(s);
        }

        /// <summary>Returns true when some level of the current states took the event.</summary>
        public bool React(uint eventID)
        {
            return mCurState != null && mCurState.React(eventID);
        }

        public bool CanReact(uint eventID)
        {
            return mCurState != null && mCurState.CanReact(eventID);
        }

        public void Update()
        {
            if (mCurState != null)
                mCurState.Update();
        }

        public void SubscribeStateEvent(uint stateID, State.StateEvent e, EventCtrl.EventProcessFunc func)
        {
            EventCtrl ctrl;
            if (!mStateEvents.TryGetValue(stateID, out ctrl))
            {
                ctrl = new EventCtrl();
                mStateEvents[stateID] = ctrl;
            }
            ctrl.SubscribeEvent((uint)e, ref func);
        }

        public void UnsubscribeStateEvent(uint stateID, State.StateEvent e, EventCtrl.EventProcessFunc func)
        {
            EventCtrl ctrl;
            if (mStateEvents.TryGetValue(stateID, out ctrl))
                ctrl.UnSubscribeEvent((uint)e, ref func);
        }

        internal void FireStateEvent(uint stateID, State.StateEvent e, State s)
        {
            EventCtrl ctrl;
            if (mStateEvents.TryGetValue(stateID, out ctrl))
                ctrl.FireEvent((uint)e, new CEventBaseArgs(s));
        }

        internal void Transit(State from, State to, uint eventID)
        {
            if (bIsDebug)
                UnityEngine.Debug.Log("fsm: " + from.Name + " -> " + to.Name);
            ExitDeep(from);
            State owner = from.GetOwner();
            if (owner == null)
            {
                mLastState = from;
                mCurState = to;
            }
            else
            {
                owner.SwitchChild(to);
            }
            to.Enter();
            State child = to.GetChild();
            if (to.IsActive && child != null)
            {
                child.React(eventID);
                EnterDeep(to.GetChild());
            }
        }

        private void EnterDeep(State s)
        {
            s.Enter();
            if (s.IsActive && s.GetChild() != null)
                EnterDeep(s.GetChild());
        }

        private void ExitDeep(State s)
        {
            if (s.GetChild() != null && s.GetChild().IsActive)
                ExitDeep(s.GetChild());
            s.Exit();
        }
    }
}
