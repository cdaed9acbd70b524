using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	/// <summary>
	/// Windows that need the game started and a player in the world (its tables, managers and the player's data):
	/// opened by UIManager by class name on the main map, as the start builds it against the server stand-in.
	/// </summary>
	[Collection("Engine")]
	public class WorldWindowTests : Server.ServerTest
	{
		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		[Fact]
		public void TheCharacterWindowOpensByNameAndItsCloseButtonClosesIt()
		{
			Seed("tester", "Hero", 25);
			LogIn("tester");
			PickFirstCharacter();

			UIBaseWindow wnd = UIManager.GetInstance().CreateWindow("UIActorMainWindow");
			wnd.Show();
			Start.Frames(1);
			Assert.True(Shown("UIActorMainWindow"));

			Run("click " + PathOf(wnd.FindChild("ButtonClose").transform));
			Start.Frames(1);
			Assert.False(Shown("UIActorMainWindow"));
		}
	}
}
