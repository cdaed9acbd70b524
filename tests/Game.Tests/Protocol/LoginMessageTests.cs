using Net;
using zenvodor.protocol;
using zenvodor.protocol.c2fep;
using zenvodor.protocol.c2ls;
using zenvodor.protocol.fep2c;
using Xunit;

namespace Game.Tests.Protocol
{
	public class LoginMessageTests
	{
		[Fact]
		public void TheEncryptAndSpeedCheckMessagesKeepTheirFieldOrder()
		{
			ReqEncryptInfo info = new ReqEncryptInfo();
			info.signiture[0] = (byte)'t';
			info.signiture[1] = (byte)'w';
			info.signiture[2] = (byte)'p';
			info.version = 0x3B9ACA02;
			info.flag = 0xFFEFEF12;
			ReqEncryptInfo info2 = new ReqEncryptInfo();
			info2.FromBin(new ByteArray(info.ToBin()));
			Assert.Equal(info.signiture, info2.signiture);
			Assert.Equal(info.version, info2.version);
			Assert.Equal(info.flag, info2.flag);

			ReqSpeedHackCheck check = new ReqSpeedHackCheck();
			check.check_sn = 7;
			check.delay_time = 250;
			check.param0 = 1;
			check.param3 = 4;
			byte[] wire = check.ToBin();
			// Game.OnDataReply tells the check from the first two bytes.
			Assert.Equal(ReplyTypeDefine.REP_SPEED_HACK_CHECK, System.BitConverter.ToUInt16(wire, 0));
			ReqSpeedHackCheck read = new ReqSpeedHackCheck();
			read.FromBin(new ByteArray(wire));
			Assert.Equal(7u, read.check_sn);
			Assert.Equal(250u, read.delay_time);
			Assert.Equal(1u, read.param0);
			Assert.Equal(4u, read.param3);

			ReqDeleteCharacter del = new ReqDeleteCharacter();
			del.char_idx = 42;
			ReqDeleteCharacter del2 = new ReqDeleteCharacter();
			del2.FromBin(new ByteArray(del.ToBin()));
			Assert.Equal(42u, del2.char_idx);
		}
	}
}
