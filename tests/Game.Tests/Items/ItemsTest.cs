using System.Linq;
using System.Reflection;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Items
{
	/// <summary>Plays the items jobs from the main map, as the start builds it, against the server stand-in.</summary>
	public abstract class ItemsTest : Server.ServerTest
	{
		protected GameServer.Character Hero;
		protected GameServer.Goods Goods;

		/// <summary>The managers that these jobs fill are made afresh too, as each run of the program makes them.</summary>
		protected ItemsTest()
		{
			foreach (System.Type t in new[] { typeof(ItemManager), typeof(ShopManager), typeof(RewardManager), typeof(GodhoodManager) })
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				{
					if (f.FieldType == t)
						f.SetValue(null, null);
				}
			}
		}

		/// <summary>Logs in with a character of that level (its goods first given what setup adds) and waits on
		/// the main map until its bag has come. With start options the vendor SDK of that platform signs in.</summary>
		protected void EnterWorld(short level, System.Action<GameServer.Goods> setup = null, params string[] platform)
		{
			Hero = Seed("tester", "Hero", level);
			Goods = GameServer.Items.Of(Hero);
			if (setup != null)
				setup(Goods);
			if (platform.Length == 0)
				LogIn("tester");
			else
				Open(platform);
			PickFirstCharacter();
			Until(() => ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, 0) != null
				&& DBActor.LocalActorInfo.gold == Goods.Gold, "the bag");
		}

		protected const string Bag = "UIRoot(Clone)/Camera/UIBagWindow/Panel/";
		protected const string PopUp = "UIRoot(Clone)/Camera/UIPropPopUpDlg/Panel/Panel/";

		/// <summary>Plays frames until the stand-in's goods meet done (it answers on its own thread).</summary>
		protected void UntilServer(System.Func<GameServer.Goods, bool> done, string what)
		{
			Until(() => { lock (Server.Store) return done(Goods); }, what);
		}
	}
}
