using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part001
{
	/// <summary>Tests that play frames on the engine stand-in share its static state, so they run alone.</summary>
	[CollectionDefinition("Engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}

	/// <summary>Starts and ends each test with an empty scene and a clock at zero (StandIn.FrameTime = 1/30 s).
	/// Each test class also names the collection "Engine" (xunit does not inherit it).</summary>
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest()
		{
			StandIn.Reset();
		}

		public virtual void Dispose()
		{
			StandIn.Reset();
		}
	}
}
