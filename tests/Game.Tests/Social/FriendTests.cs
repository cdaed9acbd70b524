using System.Linq;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>A friend added by name in the friends window is kept by the server, listed, and removed from its pop-up;
	/// another player's add is answered from its notice.</summary>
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
		public void AnotherPlayersAddArrivesAsANoticeThatLeadsToThePlayer()
		{
			GameServer.Character elder = Server.Store.AddCharacter(Server.Store.AddAccount("other", null, null), "Elder", 1);
			EnterWorld();
			// the other player's own client, with the game's own messages: its login and entry, then its add
			Net.NetClient other = new Net.NetClient();
			other.Start("127.0.0.1", Server.Port);
			Until(() => other.NetState == Net.NetClient.ENetState.ES_Connected, "the other client");
			other.SendData(new zenvodor.protocol.c2fep.ReqLogin { Data = "other" }.ToBin());
			other.SendData(new zenvodor.protocol.c2fep.ReqLogin { Data = AssetManager.GetMD5("secret") }.ToBin());
			other.SendData(new zenvodor.protocol.c2ws.ReqEnterGame { obj_idx = elder.Id }.ToBin());
			zenvodor.protocol.c2ss.ReqRelationAdd add = new zenvodor.protocol.c2ss.ReqRelationAdd();
			System.Text.Encoding.UTF8.GetBytes("Hero").CopyTo(add.name, 0);
			other.SendData(add.ToBin());

			Until(() => MailManager.GetInstance().miNoticeNum == 1, "the friend notice");
			other.Stop();
			Assert.Equal(new[] { Hero }, GameServer.Social.Friends(elder));
			Run("click NoticeSystemBtn");
			Until(() => Shown("UINoticeSystemWindow"), "the notice window");
			Assert.Contains(": Elder", Shown());
			Run("click ButtonGo");
			Until(() => Shown("UIActorMainWindow"), "the player's window");
			Until(() => GameServer.Social.Mails(Hero).Count == 0, "the notice deleted");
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
