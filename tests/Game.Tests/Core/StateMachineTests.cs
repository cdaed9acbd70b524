using System.Collections.Generic;
using fsm;
using ly;
using Xunit;

namespace Game.Tests.Core
{
	public class StateMachineTests
	{
		readonly List<string> mLog = new List<string>();

		Machine.State Logged(Machine.State s, string name)
		{
			s.SetEnterFunction(x => mLog.Add(name + ".enter"));
			s.SetExitFunction(x => mLog.Add(name + ".exit"));
			return s;
		}

		string TakeLog()
		{
			string s = string.Join(" ", mLog);
			mLog.Clear();
			return s;
		}

		/// <summary>Like PlayingMapState: every entry sends its sub-machine back to loading.</summary>
		class ReloadingState : Machine.State
		{
			public ReloadingState(uint id, Machine m) : base(id, m) { }

			public override void Enter()
			{
				base.Enter();
				mMachine.React(301);
			}
		}

		[Fact]
		public void ParentsAreEnteredBeforeAndLeftAfterTheirSubStatesWhichTheyKeep()
		{
			Machine m = new Machine();
			Machine.State a = Logged(new Machine.State(1, m), "A");
			Machine.State a1 = Logged(new Machine.State(10, m, a), "A1");
			Machine.State a2 = Logged(new Machine.State(11, m, a), "A2");
			Machine.State b = Logged(new Machine.State(2, m), "B");
			a.SetChild(a1);
			a1.AddTransition(100, a2);
			a.AddTransition(200, b);
			b.AddTransition(201, a);

			m.SetCurState(a);
			Assert.Equal("A.enter A1.enter", TakeLog());

			Assert.True(m.React(100));
			Assert.Equal("A1.exit A2.enter", TakeLog());
			Assert.Same(a, m.GetCurState());
			Assert.Same(a2, a.GetChild());

			Assert.True(m.React(200));
			Assert.Equal("A2.exit A.exit B.enter", TakeLog());
			Assert.Same(b, m.GetCurState());
			Assert.Same(a, m.GetLastState());

			// A comes back in the sub-state it was left in.
			Assert.True(m.React(201));
			Assert.Equal("B.exit A.enter A2.enter", TakeLog());

			Assert.False(m.CanReact(999));
			Assert.False(m.React(999));
			Assert.Equal("", TakeLog());
			Assert.True(m.CanReact(200));
		}

		[Fact]
		public void AnEventMovesTheSubStateAndItsParentAndGoesOnIntoTheNewParentsSubState()
		{
			// A part of Actor.InitStateMachine: 7 throws a standing actor away, 5 ends it.
			Machine m = new Machine();
			Machine.State all = new Machine.State(1, m);
			Machine.State normal = new Machine.State(0, m, all);
			Machine.State idle = new Machine.State(5, m, all);
			Machine.State hit = new Machine.State(3, m);
			Machine.State hitNull = new Machine.State(0, m, hit);
			Machine.State thrown = new Machine.State(10, m, hit);
			all.SetChild(idle);
			hit.SetChild(hitNull);
			all.AddTransition(7, hit);
			hit.AddTransition(5, all);
			idle.AddTransition(7, normal);
			normal.AddTransition(5, idle);
			hitNull.AddTransition(7, thrown);
			thrown.AddTransition(5, hitNull);
			int hitEntered = 0, hitLeft = 0;
			m.SubscribeStateEvent(3, Machine.State.StateEvent.SE_ENTER_END, x => hitEntered++);
			m.SubscribeStateEvent(3, Machine.State.StateEvent.SE_EXIT_END, x => hitLeft++);
			m.SetCurState(all);

			Assert.False(m.CanReact(9));
			Assert.True(m.React(7));
			Assert.Same(hit, m.GetCurState());
			Assert.Same(thrown, hit.GetChild());
			Assert.Same(normal, all.GetChild());
			Assert.Equal(1, hitEntered);

			Assert.True(m.React(5));
			Assert.Same(all, m.GetCurState());
			Assert.Same(idle, all.GetChild());
			Assert.Same(hitNull, hit.GetChild());
			Assert.Equal(1, hitLeft);
			Assert.Same(hit, m.GetLastState());
		}

		[Fact]
		public void AReactionInsideEnterChoosesTheSubStateBeforeItIsEntered()
		{
			Machine m = new Machine();
			Machine.State init = new Machine.State(0, m);
			ReloadingState map = new ReloadingState(4, m);
			Machine.State load = Logged(new Machine.State(130, m, map), "load");
			Machine.State play = Logged(new Machine.State(131, m, map), "play");
			map.SetChild(play);
			play.AddTransition(301, load);
			init.AddTransition(2, map);
			m.SetCurState(init);

			Assert.True(m.React(2));
			Assert.Same(map, m.GetCurState());
			Assert.Same(load, map.GetChild());
			// The play sub-state is never entered: no play logic runs before the load.
			Assert.Equal("load.enter", TakeLog());
		}
	}
}
