using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part001
{
	[Collection("Engine")]
	public class TimedComponentTests : EngineTest
	{
		[Fact]
		public void DestroyByTimeDestroysItsObjectAfterItsTimeAndRunsTheEndCallbacksInOrder()
		{
			GameObject fx = new GameObject("fx");
			DestroyByTimeComponent timer = fx.AddComponent<DestroyByTimeComponent>();
			timer.TimeCount = 0.5f;
			List<object> ended = new List<object>();
			timer.AddEndCallBack(new DestroyByTimeComponent.EndCallBackInfo(o => ended.Add(o), "first"));
			timer.AddEndCallBack(new DestroyByTimeComponent.EndCallBackInfo(o => ended.Add(o), "second"));

			StandIn.Step(14);
			Assert.True(fx != null);
			Assert.Empty(ended);

			StandIn.Step(2);
			Assert.True(fx == null);
			Assert.Equal(new object[] { "first", "second" }, ended);
		}

		[Fact]
		public void DestroyByTimeCountdownPausesWhileDisabled()
		{
			GameObject fx = new GameObject("fx");
			DestroyByTimeComponent timer = fx.AddComponent<DestroyByTimeComponent>();
			timer.TimeCount = 0.5f;
			StandIn.Step(9);
			timer.enabled = false;
			StandIn.Step(60);
			Assert.True(fx != null);

			timer.enabled = true;
			StandIn.Step(5);
			Assert.True(fx != null);
			StandIn.Step(2);
			Assert.True(fx == null);
		}

		[Fact]
		public void ObjectDelayActiveSetsItsTargetAfterTheDelayAndResetReplaysIt()
		{
			GameObject target = new GameObject("target");
			target.SetActive(false);
			ObjectDelayActiveComponent delay = new GameObject("switch").AddComponent<ObjectDelayActiveComponent>();
			delay.Target = target;
			delay.SetActive = true;
			delay.DelayTime = 0.5f;

			StandIn.Step(12);
			Assert.False(target.activeSelf);
			StandIn.Step(6);
			Assert.True(target.activeSelf);

			delay.Reset();
			Assert.False(target.activeSelf);
			StandIn.Step(12);
			Assert.False(target.activeSelf);
			StandIn.Step(6);
			Assert.True(target.activeSelf);
		}

		[Fact]
		public void BehaviourDelayEnableSetsItsTargetOnceTheDelayHasPassed()
		{
			AutoTransfromComponent target = new GameObject("target").AddComponent<AutoTransfromComponent>();
			BehaviourDelayEnableComponent delay = new GameObject("delay").AddComponent<BehaviourDelayEnableComponent>();
			delay.Target = target;
			delay.DelayTime = 0.3f;
			delay.SetEnable = false;

			StandIn.Step(8);
			Assert.True(target.enabled);
			StandIn.Step(4);
			Assert.False(target.enabled);
		}
	}
}
