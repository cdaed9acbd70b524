using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
	[Collection("Engine")]
	public class DebugUITests : System.IDisposable
	{
		public DebugUITests()
		{
			StandIn.Reset();
		}

		public void Dispose()
		{
			StandIn.Reset();
		}

		[Fact]
		public void ATypedLineGoesToTheProcessorsUntilOneTakesIt()
		{
			// As Main.Awake hooks Main.OnProcessCmd to the console on the Core object.
			DebugUI console = new GameObject("Core").AddComponent<DebugUI>();
			List<string> seen = new List<string>();
			console.SubscribeProcessCmd(cmd => { seen.Add("a:" + cmd.main); return false; });
			console.SubscribeProcessCmd(cmd => { seen.Add("b:" + cmd.main + "(" + string.Join(",", cmd.paramArray) + ")"); return cmd.main == "ts"; });
			console.SubscribeProcessCmd(cmd => { seen.Add("c:" + cmd.main); return true; });

			Assert.True(console.InputCommand("  ts   0.5 "));
			Assert.Equal(new[] { "a:ts", "b:ts(0.5)" }, seen);
			Assert.False(console.InputCommand("   "));

			console.UnsubscribeAllProcessCmd();
			seen.Clear();
			Assert.False(console.InputCommand("help"));
			Assert.Empty(seen);
		}
	}
}
