using System.Text;
using ly;
using Xunit;

namespace Game.Tests.Tables
{
	public class CfgTests
	{
		[Fact]
		public void ConfigBytesGiveTheirKeysAndAMissingKeyIsReportedAbsent()
		{
			// As Game.Init reads core/config/cfg: UTF-8 bytes, here with a BOM and CRLF lines.
			byte[] raw = Encoding.UTF8.GetBytes("\uFEFFDBLoadFromBin=1\r\n// PortalURL=old\r\n; x=y\r\nAssetsURL = http://assets.test/res/\r\nDBLoadFromBin=0\r\n");
			cfg.Cfg config = new cfg.Cfg(raw);

			string value;
			Assert.True(config.GetValue("DBLoadFromBin", out value));
			Assert.Equal("1", value);
			Assert.Equal("http://assets.test/res/", config.GetValue("AssetsURL"));
			Assert.False(config.GetValue("PortalURL", out value));
			Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => config.GetValue("x"));
		}

		[Fact]
		public void AValueKeepsTheEqualsSignsAfterTheFirst()
		{
			cfg.Cfg config = new cfg.Cfg("PortalURL=http://portal.test/scportal?zone=2\r\nKey = a=b\r\n");

			Assert.Equal("http://portal.test/scportal?zone=2", config.GetValue("PortalURL"));
			Assert.Equal("a=b", config.GetValue("Key"));
		}

		[Fact]
		public void IniConfigAnswersAMissingKeyWithItsDefault()
		{
			ClientUpdateCfg off = new ClientUpdateCfg("ClientUpdateCfg");
			off.InitFromString("Other=1");
			Assert.Equal(string.Empty, off.GetValue("ClientUpdateEnable"));
			Assert.False(off.ClientUpdateEnable);

			ClientUpdateCfg on = new ClientUpdateCfg("ClientUpdateCfg");
			on.InitFromString("ClientUpdateEnable=1");
			Assert.True(on.ClientUpdateEnable);
		}
	}
}
