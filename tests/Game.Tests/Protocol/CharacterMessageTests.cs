using Net;
using zenvodor.app;
using zenvodor.app.scene;
using zenvodor.app.unit;
using zenvodor.protocol;
using Xunit;

namespace Game.Tests.Protocol
{
	public class CharacterMessageTests
	{
		static CharacterBaseEx Character(uint id, string name, short level)
		{
			CharacterBaseEx c = new CharacterBaseEx();
			c.obj_id = id;
			c.name = name;
			c.type_id = 101;
			c.level = level;
			c.weapon_idx = 3001;
			c.loricae_idx = 3002;
			c.clothing_idx = 3003;
			return c;
		}

		[Fact]
		public void TheCharacterListReadsBackEveryCharacterAlsoThroughTheBaseType()
		{
			ls2c.RepCharacterList list = new ls2c.RepCharacterList();
			list.header = ls2c.kMSGIDX_REP_CHARACTER_LIST;
			list.account_idx = 77;
			list.count = 2;
			list.last_sel_idx = 1;
			list.data.Add(Character(5, "勇者", 12));
			list.data.Add(Character(6, "mage", 3));
			byte[] wire = list.ToBin();

			ls2c.RepCharacterList got = new ls2c.RepCharacterList();
			PackBaseSTC packet = got;
			packet.FromBin(new ByteArray(wire));

			Assert.Equal(ReplyTypeDefine.MSG_LS_REPCHARACTERLIST, got.header);
			Assert.Equal(77u, got.account_idx);
			Assert.Equal(1, got.last_sel_idx);
			Assert.Equal(2, got.data.Count);
			Assert.Equal("勇者", got.data[0].name);
			Assert.Equal(12, got.data[0].level);
			Assert.Equal(6u, got.data[1].obj_id);
			Assert.Equal(3003u, got.data[1].clothing_idx);
		}

		[Fact]
		public void ANameLongerThanItsFieldIsCutToTheFieldOnTheWire()
		{
			ls2c.RepCharacterList list = new ls2c.RepCharacterList();
			list.count = 1;
			list.data.Add(Character(5, new string('x', 30), 1));
			ls2c.RepCharacterList got = new ls2c.RepCharacterList();
			got.FromBin(new ByteArray(list.ToBin()));
			Assert.Equal(new string('x', 25), got.data[0].name);
			Assert.Equal(101u, got.data[0].type_id);
		}

		[Fact]
		public void EnterSceneReadsBackTheLocationAndRuleAlsoThroughTheBaseType()
		{
			ss2c.EnterScene scene = new ss2c.EnterScene();
			scene.header = ReplyTypeDefine.CREATE_OR_RECONNECT;
			scene.location.scene_type_idx = 1001;
			scene.location.pos = new Position(-350, 1200);
			scene.instance_rule_type = (byte)InstanceRuleType.IRT_CROSS_WAR;
			byte[] wire = scene.ToBin();

			ss2c.EnterScene got = new ss2c.EnterScene();
			((PacketBase)got).FromBin(new ByteArray(wire));
			Assert.Equal(ReplyTypeDefine.CREATE_OR_RECONNECT, got.header);
			Assert.Equal(1001u, got.location.scene_type_idx);
			Assert.Equal(-350, got.location.pos.x);
			Assert.Equal(1200, got.location.pos.y);
			Assert.Equal((byte)InstanceRuleType.IRT_CROSS_WAR, got.instance_rule_type);
		}
	}
}
