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
		static ReqLogin MakeLogin()
		{
			ReqLogin req = new ReqLogin();
			req.version = 1000000002;
			req.server_realm_id = 50001;
			req.login_target_type = 9;
			req.device_type = (byte)ReqLogin.EDevice.ED_others;
			req.OSVersion = "Unkown";
			req.DeviceMac = "00:11:22:33:44:55";
			req.DeviceUuid = "uuid-1";
			req.DeviceModel = "PC";
			req.Data = "0123456789abcdef0123456789abcdef\0";
			return req;
		}

		static void AssertSameLogin(ReqLogin want, ReqLogin got)
		{
			Assert.Equal(ReqLogin.ID, got.header);
			Assert.Equal(want.version, got.version);
			Assert.Equal(want.server_realm_id, got.server_realm_id);
			Assert.Equal(want.login_target_type, got.login_target_type);
			Assert.Equal(want.device_type, got.device_type);
			Assert.Equal(want.OSVersion, got.OSVersion);
			Assert.Equal(want.DeviceMac, got.DeviceMac);
			Assert.Equal(want.DeviceUuid, got.DeviceUuid);
			Assert.Equal(want.DeviceModel, got.DeviceModel);
			Assert.Equal(want.Data, got.Data);
		}

		[Fact]
		public void ALoginRequestReadsBackItsFieldsAlsoThroughTheBaseType()
		{
			ReqLogin req = MakeLogin();
			byte[] wire = req.ToBin();

			ReqLogin own = new ReqLogin();
			own.FromBin(new ByteArray(wire));
			AssertSameLogin(req, own);

			ReqLogin viaBase = new ReqLogin();
			PacketBase packet = viaBase;
			packet.FromBin(new ByteArray(wire));
			AssertSameLogin(req, viaBase);
		}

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
			((PacketBase)info2).FromBin(new ByteArray(info.ToBin()));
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
			PackBaseSTC got = new ReqSpeedHackCheck();
			got.FromBin(new ByteArray(wire));
			ReqSpeedHackCheck read = (ReqSpeedHackCheck)got;
			Assert.Equal(7u, read.check_sn);
			Assert.Equal(250u, read.delay_time);
			Assert.Equal(1u, read.param0);
			Assert.Equal(4u, read.param3);

			ReqDeleteCharacter del = new ReqDeleteCharacter();
			del.char_idx = 42;
			ReqDeleteCharacter del2 = new ReqDeleteCharacter();
			((PacketBase)del2).FromBin(new ByteArray(del.ToBin()));
			Assert.Equal(42u, del2.char_idx);
		}
	}
}
