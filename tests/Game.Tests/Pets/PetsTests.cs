using System.Linq;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Pets
{
	/// <summary>Logs in with a character of a level and plays from the main map, as the start builds it, against the server stand-in.</summary>
	public abstract class MainMapTest : Server.ServerTest
	{
		protected GameServer.Character Hero;

		/// <summary>Logs in with a character of that level (what setup gives it first) and waits on the main map.</summary>
		protected void EnterWorld(short level, System.Action<GameServer.Character> setup = null)
		{
			Hero = Seed("tester", "Hero", level);
			if (setup != null)
				setup(Hero);
			LogIn("tester");
			PickFirstCharacter();
		}
	}

	/// <summary>Jobs 37 and 40: getting a pet (and its level gate) and training its inner skills.</summary>
	[Collection("Engine")]
	public class PetsTests : MainMapTest
	{
		[Fact]
		public void ALowCharacterIsToldThePetLevel()
		{
			EnterWorld(12);
			Run("click PetBtn");
			Until(() => Says("角色13级开放宠物。"), "the pet level message");
			Assert.False(Shown("UIPetShowWindow"));
		}

		/// <summary>The pet show window's second starter picked; the pet window opens.</summary>
		void PickPet()
		{
			Run("click PetBtn");
			Until(() => Shown("UIPetShowWindow"), "the pet show window");
			Run("click UIRoot(Clone)/Camera/UIPetShowWindow/Panel/PanelProp/TableProp/PageGrid/PetInfo_1/CommonButton");
			Until(() => PetManager.GetInstance().HasPet(), "the pet");
			Run("click PetBtn");
			Until(() => Shown("UIPetMainWindow"), "the pet window");
		}

		[Fact]
		public void APickedStarterBecomesThePet()
		{
			EnterWorld(13);
			PickPet();
			Assert.Equal(1002u, GameServer.Pets.Of(Hero).avatar_idx);
			Assert.Equal(1002u, PetManager.GetInstance().PetInfo.avatar_idx);
			Assert.True(Says("雷鹰"));
		}

		[Fact]
		public void TrainedInnerSkillsAreKeptOnConfirm()
		{
			EnterWorld(13, c => GameServer.Items.Of(c).Silver = 50000);
			PickPet();
			Run("click ButtonSkill");
			Until(() => Shown("UIPetSkillWindow"), "the inner skills window");
			Run("click ButtonNormal");
			Until(() => PetManager.GetInstance().PetFosterInfo != null, "the training");
			Run("click ButtonEnsure");
			zenvodor.app.unit.PetInhesion[] kept = GameServer.Pets.Of(Hero).bin_inhesions.pet_inhesions;
			Until(() => kept.All(i => i.mod_value == PetManager.GetInstance().PetFosterInfo.ValueOf(i.mod_id)) && kept.Any(i => i.mod_value > 0), "the kept values");
			Assert.Equal(30000, GameServer.Items.Of(Hero).Silver);
		}
	}
}
