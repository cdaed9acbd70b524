using System.Linq;
using ly;
using zenvodor.app.chat;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>A chat line typed on the main map's chat window goes to the server and comes back on its channel.</summary>
	[Collection("Engine")]
	public class ChatTests : SocialTest
	{
		static string[] Lines()
		{
			return UIChatMgr.GetInstance().SavedRecords.Where(r => r.chat_type == ChatType.CT_WORLD).Select(r => r.sender_name + ": " + r.chat_txt).ToArray();
		}

		string[] Heard()
		{
			lock (Server.Store)
				return GameServer.Social.Lines(Server.Store).ToArray();
		}

		[Fact]
		public void AWorldLineIsFilteredAndComesBackOnTheWorldChannel()
		{
			EnterWorld();
			Run("click SwitchChatBtn");
			Run("type ChatInput hello BadWord you");
			Run("click ButtonSend");
			Until(() => Heard().Length > 0, "the line at the server");
			Assert.Equal(new[] { "Hero: hello ******* you" }, Heard());
			Until(() => Lines().Length > 0, "the line back");
			Assert.Equal(Heard(), Lines());
		}

		[Fact]
		public void AnEmptyLineIsNotSent()
		{
			EnterWorld();
			Run("click SwitchChatBtn");
			Run("click ButtonSend");
			Run("type ChatInput hi");
			Run("click ButtonSend");
			Until(() => Heard().Length > 0, "the line at the server");
			Assert.Equal(new[] { "Hero: hi" }, Heard());
		}
	}
}
