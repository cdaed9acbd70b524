using System.Linq;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>Job 62: a friend added by name in the friends window is kept by the server, listed, and removed from its pop-up.</summary>
	[Collection("Engine")]
	public class FriendTests : SocialTest
	{
		static GameObject Part(string window, string path)
		{
			return UIManager.GetInstance().GetWindow(window).UIObject.transform.Find(path).gameObject;
		}

		[Fact]
		public void AFriendAddedByNameIsListedAndRemoved()
		{
			GameServer.Character elder = Server.Store.AddCharacter(Server.Store.AddAccount("other", null, null), "Elder", 1);
			EnterWorld();
			Run("click FriendBtn");
			Until(() => Shown("UIFriendsWindow"), "the friends window");
			Run("click ButtonAddFriend");
			Until(() => Shown("UIFriendAddWindow"), "the add window");
			UICamera.Type(Part("UIFriendAddWindow", "Panel/Input"), "Elder");
			UICamera.Click(Part("UIFriendAddWindow", "Panel/ButtonOK"));
			Until(() => RelationManager.GetInstance().IsHavenThisFriend("Elder"), "the new friend");
			Assert.Equal(new[] { elder }, GameServer.Social.Friends(Hero));
			Transform row = Part("UIFriendsWindow", "Panel/PanelInside/PanelView/Table").transform.GetChild(0);
			Assert.Equal("[5c5c5c]Elder[-]", row.Find("LabelName").GetComponent<UILabel>().text);

			UICamera.Click(row.gameObject);
			Until(() => Shown("UIFriendPopUpWindow"), "the friend's pop-up");
			UICamera.Click(UIManager.GetInstance().GetWindow("UIFriendPopUpWindow").UIObject.GetComponentsInChildren<UIImageButton>().First(b => b.name == "Button1").gameObject);
			Until(() => !RelationManager.GetInstance().IsHavenThisFriend("Elder"), "the removal");
			Assert.Empty(GameServer.Social.Friends(Hero));
		}

		[Fact]
		public void OneselfIsNotAddedAsAFriend()
		{
			EnterWorld();
			Run("click FriendBtn");
			Until(() => Shown("UIFriendsWindow"), "the friends window");
			Run("click ButtonAddFriend");
			Until(() => Shown("UIFriendAddWindow"), "the add window");
			UICamera.Type(Part("UIFriendAddWindow", "Panel/Input"), "Hero");
			UICamera.Click(Part("UIFriendAddWindow", "Panel/ButtonOK"));
			Until(() => Shown().Contains("不能添加自己为好友!"), "the refusal");
			Assert.Empty(GameServer.Social.Friends(Hero));
		}
	}
}
