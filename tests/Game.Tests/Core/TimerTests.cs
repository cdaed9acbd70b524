using System;
using System.Collections.Generic;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	/// <summary>Plays frames on the engine stand-in (1/30 s each), as the game's frame loop ticks its timers.</summary>
	[Collection("Engine")]
	public class TimerTests : IDisposable
	{
		public TimerTests()
		{
			StandIn.Reset();
			TimerManager.GetInstance().Reset();
		}

		public void Dispose()
		{
			TimerManager.GetInstance().Reset();
			StandIn.Reset();
		}

		static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				StandIn.Step();
				// What Game.Update does each frame.
				TimerManager.GetInstance().Update();
			}
		}

		[Fact]
		public void ATimerReportsEachStepAndEndsOnceItsTimeIsUp()
		{
			List<float> remains = new List<float>();
			Timer once = new Timer(300, false, 1000f, r => remains.Add(r));
			List<float> ticks = new List<float>();
			Timer stepped = new Timer(1010, false, 160f, (r, t) => { Assert.Equal("x", t.UserData); ticks.Add(r); }, "x");

			Frames(8);
			Assert.Empty(remains);
			Frames(2);
			Assert.Single(remains);
			Assert.True(remains[0] <= 0f);
			Assert.Equal(2, ticks.Count);
			Assert.InRange(ticks[0], 842f, 845f);
			Assert.Equal(0f, once.Remain);

			Frames(30);
			Assert.Single(remains);
			Assert.Equal(7, ticks.Count);
			Assert.True(ticks[6] <= 0f);
			Assert.NotEqual(once.ID, stepped.ID);
		}

		[Fact]
		public void APausedTimerStandsStillAndADestroyedOneIsSilent()
		{
			int calls = 0;
			Timer t = new Timer(200, false, 1000f, r => calls++);
			t.Pause = true;
			Frames(10);
			Assert.Equal(200f, t.Remain);
			t.Pause = false;
			Frames(3);
			Assert.InRange(t.Remain, 99f, 101f);
			t.Destroy();
			Frames(10);
			Assert.Equal(0, calls);
		}

		[Fact]
		public void ACycleTimerCallsEachPeriodUntilItRunsOut()
		{
			int cycles = 0, ends = 0;
			CycleCallBackTimer t = new CycleCallBackTimer(x => ends++, null, x => cycles++, null);
			t.mfCycle = 0.1f;
			t.Reset(0.35f);
			for (int i = 0; i < 30; i++)
			{
				StandIn.Step();
				t.Update(Time.deltaTime);
				if (i == 4)
				{
					Assert.Equal(1, cycles);
				}
			}
			Assert.Equal(3, cycles);
			Assert.Equal(1, ends);
			Assert.True(t.IsDead);

			t.Reset(0.15f);
			t.Kill();
			t.Update(1f);
			Assert.Equal(1, ends);
		}
	}
}
