using UnityEngine;
using Xunit;

namespace Game.Tests.Part001
{
	[Collection("Engine")]
	public class MotionComponentTests : EngineTest
	{
		[Fact]
		public void DirectionFlyMovesItsObjectAlongItsDirectionAndGravityBendsItDown()
		{
			GameObject arrow = new GameObject("arrow");
			arrow.transform.position = new Vector3(1f, 5f, 0f);
			arrow.AddComponent<DirectionFlyComponent>().Init(3f, Vector3.right, 10f);

			StandIn.Step(30);

			// one second: x grows by speed; y falls by g * dt^2 * (0 + 1 + ... + 29)
			Assert.Equal(4f, arrow.transform.position.x, 3);
			Assert.Equal(5f - 10f * 435f / 900f, arrow.transform.position.y, 3);
			Assert.Equal(0f, arrow.transform.position.z, 3);
		}

		[Fact]
		public void AutoRotateTurnsItsParentAboutItsForwardAndLeavesItAtStopAngleWhenDisabled()
		{
			GameObject parent = new GameObject("parent");
			parent.transform.localRotation = Quaternion.Euler(0f, 0f, 30f);
			GameObject child = new GameObject("child");
			child.transform.parent = parent.transform;
			AutoRotateComponent rotate = child.AddComponent<AutoRotateComponent>();
			rotate.AngleSpeed = 90f;
			rotate.StopAngle = 45f;

			StandIn.Step(20);
			Assert.Equal(60f, parent.transform.eulerAngles.z, 1);

			rotate.enabled = false;
			Assert.Equal(45f, parent.transform.eulerAngles.z, 1);
		}

		[Fact]
		public void EvenSpeedUpMovesItsParentOnTheGroundUntilItsSpeedRunsOutThenDisablesItself()
		{
			ComponentHelper.delGetHeight old = ComponentHelper.GetHeight;
			ComponentHelper.GetHeight = (x, z) => 1.5f;
			try
			{
				GameObject parent = new GameObject("parent");
				GameObject child = new GameObject("child");
				child.transform.parent = parent.transform;
				EvenSpeedUpComponent move = child.AddComponent<EvenSpeedUpComponent>();
				move.Speed = 2f;
				move.AdditionSpeed = -1f;
				move.mkMoveDir = Vector3.forward;

				StandIn.Step(30);
				Assert.True(move.enabled);
				Assert.Equal(1.5f, parent.transform.position.y);

				StandIn.Step(40);
				Assert.False(move.enabled);
				float z = parent.transform.position.z;
				// the speed falls from 2 to 0 over two seconds: about two units
				Assert.InRange(z, 2f, 2.1f);
				StandIn.Step(10);
				Assert.Equal(z, parent.transform.position.z);
			}
			finally
			{
				ComponentHelper.GetHeight = old;
			}
		}
	}
}
