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
	}
}
