using UnityEngine;
using Xunit;

namespace Game.Tests.Part001
{
	[Collection("Engine")]
	public class SwitchComponentTests : EngineTest
	{
		[Fact]
		public void BehaviourSwitchAppliesItsListEachTimeItIsEnabled()
		{
			GameObject host = new GameObject("host");
			host.SetActive(false);
			AutoTransfromComponent near = host.AddComponent<AutoTransfromComponent>();
			AutoTransfromComponent far = new GameObject("far").AddComponent<AutoTransfromComponent>();
			far.enabled = false;
			BehaviourSwitchComponent sw = host.AddComponent<BehaviourSwitchComponent>();
			sw.DataList = new BehaviourSwitchData[]
			{
				new BehaviourSwitchData { Target = near, SetEnable = false },
				null,
				new BehaviourSwitchData { Target = far, SetEnable = true },
			};

			host.SetActive(true);
			Assert.False(near.enabled);
			Assert.True(far.enabled);

			near.enabled = true;
			far.enabled = false;
			sw.enabled = false;
			sw.enabled = true;
			Assert.False(near.enabled);
			Assert.True(far.enabled);
		}
	}
}
