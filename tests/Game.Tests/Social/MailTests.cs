using System.Linq;
using ly;
using ly.ui;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>Job 63: a notice that arrives is read in the notice window, its attachment taken into the bag and the notice deleted.</summary>
	[Collection("Engine")]
	public class MailTests : SocialTest
	{
		[Fact]
		public void ANoticeIsReadItsAttachmentTakenAndItIsDeleted()
		{
			EnterWorld();
			GameServer.Mail mail = GameServer.Social.SendMail(Server, Hero, "奖励", "送你药水", 30001, 2);
			Until(() => MailManager.GetInstance().miNoticeNum == 1, "the notice");
			Run("click NoticeSystemBtn");
			Until(() => Shown("UINoticeSystemWindow"), "the notice window");
			Until(() => (mail.Flags & (uint)zenvodor.app.mail.EMailFlag.EMAILFLAG_TOREAD) != 0, "the notice read");
			Assert.Contains(": 送你药水", Shown());

			int before = GameServer.Items.Of(Hero).Bag.Count(i => i != null);
			Run("click ButtonPick");
			Until(() => mail.Item == 0, "the attachment taken");
			Assert.Equal(before + 1, GameServer.Items.Of(Hero).Bag.Count(i => i != null));
			Assert.Contains(GameServer.Items.Of(Hero).Bag, i => i != null && i.Type == 30001 && i.Amount == 2);

			// the notice opened again shows its delete button once nothing is attached
			UIBaseWindow window = UIManager.GetInstance().GetWindow("UINoticeSystemWindow");
			UICamera.Click(window.UIObject.transform.Find("Panel/PanelItemTable/Table").GetComponentsInChildren<UIImageButton>()[0].gameObject);
			Run("click ButtonDelete");
			Until(() => MailManager.GetInstance().miNoticeNum == 0, "the notice deleted");
			Assert.Empty(GameServer.Social.Mails(Hero));
		}
	}
}
