using ly;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>A notice that arrives is read in the notice window, its attachment taken into the bag and the notice deleted.</summary>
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

			int before = ItemManager.GetInstance().GetItemCount(30001u);
			Run("click ButtonPick");
			Until(() => ItemManager.GetInstance().GetItemCount(30001u) == before + 2
				&& (MailManager.GetInstance().MailSet[mail.Id].flags & (uint)zenvodor.app.mail.EMailFlag.EMAILFLAG_NONATTACH) == 0, "the attachment in the bag");

			// the notice opened again shows its delete button once nothing is attached
			Run("click UIRoot(Clone)/Camera/UINoticeSystemWindow/Panel/PanelItemTable/Table/Item0");
			Run("click ButtonDelete");
			Until(() => MailManager.GetInstance().miNoticeNum == 0, "the notice deleted");
			Assert.Empty(GameServer.Social.Mails(Hero));
		}
	}
}
