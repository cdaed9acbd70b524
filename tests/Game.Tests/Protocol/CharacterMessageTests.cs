using Net;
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

		// Read as the server stand-in reads a request: the header (its id first), then each field in turn.
		[Fact]
		public void ThePauseAndScenarioRequestsCarryTheirIdAndFields()
		{
			c2ss.ReqUnderAttackIntermissionNotify pause = new c2ss.ReqUnderAttackIntermissionNotify();
			pause.unit_idx = new UnitID(1, 0, 7);
			pause.time = 250;
			ByteArray bin = new ByteArray(pause.ToBin());
			c2ss.ReqUnderAttackIntermissionNotify readPause = new c2ss.ReqUnderAttackIntermissionNotify();
			readPause.FromBin(bin);
			readPause.unit_idx.FromBin(bin);
			bin.Get_(out readPause.time);
			Assert.Equal(c2ss.kMSGIDX_REQ_UNDER_ATTACK_INTERMISSION_NOTIFY, readPause.header);
			Assert.Equal(new UnitID(1, 0, 7), readPause.unit_idx);
			Assert.Equal(250u, readPause.time);

			c2ss.ReqQuestBoardcastScenario scenario = new c2ss.ReqQuestBoardcastScenario();
			scenario.scenario_idx = 3;
			bin = new ByteArray(scenario.ToBin());
			c2ss.ReqQuestBoardcastScenario readScenario = new c2ss.ReqQuestBoardcastScenario();
			readScenario.FromBin(bin);
			bin.Get_(out readScenario.scenario_idx);
			Assert.Equal(3u, readScenario.scenario_idx);
		}
	}
}
