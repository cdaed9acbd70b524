using System.Collections.Generic;
using ly;
using Xunit;

namespace Game.Tests.Core
{
	public class ClientEventMgrTests
	{
		public ClientEventMgrTests()
		{
			// a fresh manager: the games of earlier tests leave their subscribers on the old one
			typeof(ClientEventMgr).GetField("sInstance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		}

		[Fact]
		public void AFiredEventReachesItsSubscribersInOrderUntilTheyLeave()
		{
			ClientEventMgr mgr = ClientEventMgr.GetInstance();
			List<string> got = new List<string>();
			ClientEventMgr.ClientEventFunc first = a => got.Add("first:" + a.arg);
			ClientEventMgr.ClientEventFunc second = a => got.Add("second:" + a.arg);
			mgr.SubscribeClientEvent(ClientEvent.CE_GONOTICEUPDATE, first);
			mgr.SubscribeClientEvent(ClientEvent.CE_GONOTICEUPDATE, second);

			mgr.FireEvent(ClientEvent.CE_GONOTICEUPDATE, new CEventBaseArgs(7));
			mgr.FireEvent(ClientEvent.CE_LOTTERYBOXUPDATE, new CEventBaseArgs(8));
			Assert.Equal(new[] { "first:7", "second:7" }, got);

			mgr.UnsubscribeClientEvent(ClientEvent.CE_GONOTICEUPDATE, first);
			mgr.FireEvent(ClientEvent.CE_GONOTICEUPDATE, new CEventBaseArgs(9));
			mgr.UnsubscribeClientEvent(ClientEvent.CE_GONOTICEUPDATE, second);
			mgr.FireEvent(ClientEvent.CE_GONOTICEUPDATE, new CEventBaseArgs(10));
			Assert.Equal(new[] { "first:7", "second:7", "second:9" }, got);
		}

		[Fact]
		public void APostedEventWaitsForTheNextPump()
		{
			ClientEventMgr mgr = ClientEventMgr.GetInstance();
			int calls = 0;
			ClientEventMgr.ClientEventFunc f = a => calls++;
			mgr.SubscribeClientEvent(ClientEvent.CE_SHARE_TRIGGER, f);
			mgr.PostEvent(ClientEvent.CE_SHARE_TRIGGER, null);
			Assert.Equal(0, calls);
			mgr.UpdateMsgPump();
			mgr.UpdateMsgPump();
			mgr.UnsubscribeClientEvent(ClientEvent.CE_SHARE_TRIGGER, f);
			Assert.Equal(1, calls);
		}
	}
}
