using Net;
using zenvodor.app.chat;
using zenvodor.protocol;
using Xunit;

namespace Game.Tests.Protocol
{
	public class ItemChatMessageTests
	{
		[Fact]
		public void AnItemMoveReadsBackItsPositionsAlsoThroughTheBaseType()
		{
			ss2c.RepItemMove move = new ss2c.RepItemMove();
			move.header = (ushort)ss2c.ePacketHeader.NOTIFY_ITEM_MOVE;
			move.src_group = 3;
			move.src_index = 17;
			move.dst_group = 1;
			move.dst_index = 0;

			ss2c.RepItemMove got = new ss2c.RepItemMove();
			((PacketBase)got).FromBin(new ByteArray(move.ToBin()));
			Assert.Equal((ushort)ss2c.ePacketHeader.NOTIFY_ITEM_MOVE, got.header);
			Assert.Equal(3, got.src_group);
			Assert.Equal(17, got.src_index);
			Assert.Equal(1, got.dst_group);
			Assert.Equal(0, got.dst_index);
		}

		[Fact]
		public void AChatLineReadsBackItsSenderAndTextAlsoThroughTheBaseType()
		{
			ss2c.RepChat chat = new ss2c.RepChat();
			chat.chat_type = ChatType.CT_PRIVATE;
			chat.sender_idx = 9;
			chat.sender_name = "甲";
			chat.sender_type_idx = 201;
			chat.sender_level = 30;
			chat.receiver_idx = 10;
			chat.receiver_name = "b";
			chat.chat_txt = "你好 world";
			chat.txt_size = (ushort)System.Text.Encoding.UTF8.GetByteCount(chat.chat_txt);

			ss2c.RepChat got = new ss2c.RepChat();
			PackBaseSTC packet = got;
			packet.FromBin(new ByteArray(chat.ToBin()));
			Assert.Equal(ChatType.CT_PRIVATE, got.chat_type);
			Assert.Equal(9u, got.sender_idx);
			Assert.Equal("甲", got.sender_name);
			Assert.Equal(201u, got.sender_type_idx);
			Assert.Equal(30, got.sender_level);
			Assert.Equal("b", got.receiver_name);
			Assert.Equal("你好 world", got.chat_txt);
		}
	}
}
