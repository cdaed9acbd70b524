// Stand-in of the game server's item family (see Server.cs): what a character carries (bag, worn gear,
// unlocked slots, money, gift packages), and the requests of the bag, strengthening, compounds, gems, the
// shop, the raffle, stamina, the money tree and gift packages. Not the real server's rules: a request
// moves, adds or takes what the client names, at the price that the game's own tables or windows show;
// real money is never credited here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.item;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public class Item
	{
		public uint Type;
		public uint Serial;
		public ushort Amount = 1;
		public byte Strengthen;
		public bool[] Holes = new bool[ItemDefines.MAX_ENCHASE_AMOUNT];
		public uint[] Gems = new uint[ItemDefines.MAX_ENCHASE_AMOUNT];
	}

	// What a character carries and owns, kept beside the Store's character.
	public class Goods
	{
		public int Gold = 1000, BindGold = 100, Silver = 5000;
		byte mVipLevel;
		public short Vp = 100, VpBuyTimes, MoneyTreeTimes, LuckRaffles, HighRaffles;
		public ushort Unlocked = ItemDefines.INIT_INVENTORY_SLOT_COUNT;
		public readonly Item[] Bag = new Item[ItemDefines.INVENTORY_SLOT_ITEM_SIZE];
		public readonly Item[] Worn = new Item[ItemDefines.CHAR_EQUIP_SLOT_TOTALSIZE];
		public readonly Dictionary<uint, byte> Gifts = new Dictionary<uint, byte>();   // pending gift packages
		public readonly Dictionary<uint, ushort> Bought = new Dictionary<uint, ushort>(); // limited wares bought
		public uint NextSerial = 1;

		// Each VIP level reached makes its gift package of gift_package_template.csv (13000 + level) pending.
		public byte VipLevel
		{
			get { return mVipLevel; }
			set
			{
				for (int v = mVipLevel + 1; v <= value; v++)
				{
					if (Items.Table("gift_package_template").RecordExist((13000 + v).ToString()))
						Gifts[(uint)(13000 + v)] = 1;
				}
				mVipLevel = value;
			}
		}

		public Item[] Group(byte group)
		{
			return group == (byte)ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT ? Worn
				: group == (byte)ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM ? Bag : null;
		}

		public int FreeSlot()
		{
			for (int i = 0; i < Unlocked && i < Bag.Length; i++)
				if (Bag[i] == null)
					return i;
			return -1;
		}
	}

	public static class Items
	{
		public const byte kInventory = (byte)ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM;
		static readonly ConditionalWeakTable<Character, Goods> sGoods = new ConditionalWeakTable<Character, Goods>();
		static readonly ConditionalWeakTable<Store, Dictionary<string, uint>> sCodes = new ConditionalWeakTable<Store, Dictionary<string, uint>>();
		static readonly Dictionary<string, csv.Table> sTables = new Dictionary<string, csv.Table>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_ITEM_USE, OnUse);
			server.On(c2ss.kMSGIDX_REQ_ITEM_MOVE, OnMove);
			server.On(c2ss.kMSGIDX_REQ_ITEM_EQUIP, OnEquip);
			server.On(c2ss.kMSGIDX_REQ_ITEM_UNEQUIP, OnUnEquip);
			server.On(c2ss.kMSGIDX_REQ_ITEM_SELL_ITEM, OnSell);
			server.On(c2ss.kMSGIDX_REQ_ITEM_UNLOCK_BAGSLOT, OnUnlock);
			server.On(c2ss.kMSGIDX_REQ_BUY_WARE, OnBuyWare);
			server.On(c2ss.kMSGIDX_REQ_BUY_VP, OnBuyVp);
			server.On(c2ss.kMSGIDX_REQ_SHAKE_MONEY_TREE, OnShakeMoneyTree);
			server.On(c2ss.kMSGIDX_REQ_DRAW_GIFT_PACKAGE, OnDrawGiftPackage);
			server.On(c2ss.kMSGIDX_REQ_REDEEM_CODE, OnRedeemCode);
			server.On(c2ss.kMSGIDX_REQ_ITEM_STRENGTHEN_UP, OnStrengthen);
			server.On(c2ss.kMSGIDX_REQ_ITEM_COMPOUND, OnCompound);
			server.On(c2ss.kMSGIDX_REQ_ITEM_RAFFLE, OnRaffle);
			server.On(c2ss.kMSGIDX_REQ_ITEM_EQUIP_HOLE, OnHole);
			server.On(c2ss.kMSGIDX_REQ_ITEM_EQUIP_ENCHASE, OnEnchase);
			server.On(c2ss.kMSGIDX_REQ_ITEM_EQUIP_UNENCHASE, OnUnEnchase);
		}

		// A character's goods; a new character starts with its class's first gear and a few goods.
		public static Goods Of(Character c)
		{
			return sGoods.GetValue(c, Start);
		}

		static Goods Start(Character c)
		{
			Goods g = new Goods();
			csv.Table items = Table("item_template");
			for (int row = 0; row < items.Count; row++)
			{
				if (items.Select(row, "main_type") == "1" && items.Select(row, "item_level") == "1" && items.Select(row, "need_vacation") == c.Vocation.ToString())
					Add(g, uint.Parse(items.Select(row, "type_idx")), 1);
			}
			Add(g, 20001, 5);
			Add(g, 30001, 10);
			Add(g, 40001, 1);
			g.Gifts[1] = 1; // the new player's gift package of gift_package_template.csv
			return g;
		}

		// The gift codes that this server redeems, each for a gift package.
		public static Dictionary<string, uint> Codes(Store store)
		{
			return sCodes.GetValue(store, s => new Dictionary<string, uint>());
		}

		// A table of the game's data, as the game ships it beside the program.
		public static csv.Table Table(string name)
		{
			lock (sTables)
			{
				csv.Table t;
				if (!sTables.TryGetValue(name, out t))
				{
					t = new csv.Table();
					t.InitFromString(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DB", name + ".csv")));
					sTables[name] = t;
				}
				return t;
			}
		}

		// Puts amount of type into the first free unlocked slot; the slot, or -1 when the bag is full.
		public static int Add(Goods g, uint type, ushort amount)
		{
			int slot = g.FreeSlot();
			if (slot >= 0)
				g.Bag[slot] = new Item { Type = type, Amount = amount, Serial = g.NextSerial++ };
			return slot;
		}

		// Puts amount of type into the bag of s's character and shows the client the new slot; the slot, or -1 when the bag is full.
		public static int Give(Session s, uint type, ushort amount)
		{
			Goods g = Of(s.Character);
			int slot = Add(g, type, amount);
			if (slot >= 0)
				SendSlots(s, kInventory, g.Bag, 0, slot);
			return slot;
		}

		// Once the character is in the world: its unlocked slots, money, bag, gear and gift packages.
		public static void OnEnterScene(Session s)
		{
			Goods g = Of(s.Character);
			ByteArray info = Wire.Header(ss2c.kMSGIDX_NOTIFY_BAG_UNLOCK_SLOT_INFO);
			info.Put((byte)ItemDefines.CHAR_EQUIP_SLOT_TOTALSIZE);
			info.Put((byte)ItemDefines.PET_EQUIP_SLOT_TOTALSIZE);
			info.Put((byte)g.Unlocked);
			s.Send(info.GetData());
			SendMoney(s);
			SendSlots(s, (byte)ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, g.Worn, 1);
			SendSlots(s, kInventory, g.Bag, 1);
			ByteArray gifts = Wire.Header(ss2c.kMSGIDX_NOTIFY_GIFT_PACKAGE_LIST);
			gifts.Put((byte)1);
			gifts.Put(0u);
			gifts.Put((ushort)g.Gifts.Count);
			foreach (KeyValuePair<uint, byte> p in g.Gifts)
			{
				gifts.Put(p.Key);
				gifts.Put(p.Value);
			}
			s.Send(gifts.GetData());
			Godhoods.OnEnterScene(s);
		}

		// The filled slots of a group, all at once (flag 1) or as news (flag 0, marked new in the bag).
		static void SendSlots(Session s, byte group, Item[] slots, byte flag)
		{
			List<int> filled = new List<int>();
			for (int i = 0; i < slots.Length; i++)
				if (slots[i] != null)
					filled.Add(i);
			SendSlots(s, group, slots, flag, filled.ToArray());
		}

		static void SendSlots(Session s, byte group, Item[] slots, byte flag, params int[] indexes)
		{
			if (indexes.Length == 0)
				return;
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_REP_ITEM_QUERYITEMINFO_BY_POS);
			bin.Put(flag);
			bin.Put(group);
			bin.Put((ushort)indexes.Length);
			foreach (int i in indexes)
			{
				Item it = slots[i];
				bin.Put((ushort)i);
				bin.Put(it.Type);
				bin.Put(new UnitID(0, s.Character.Id, it.Serial).ToBin()); // the owner and the item's own number
				bin.Put(it.Amount);
				bin.Put(0u);
				bin.Put(0u);
				bin.Put(it.Strengthen);
				for (int a = 0; a < ItemDefines.MAX_APPATTR_ATTRIBUTE_AMOUNT; a++)
				{
					bin.Put((byte)0);
					bin.Put(0);
					bin.Put((byte)0);
				}
				for (int e = 0; e < ItemDefines.MAX_ENCHASE_AMOUNT; e++)
				{
					bin.Put(it.Holes[e]);
					bin.Put(it.Gems[e]);
				}
			}
			s.Send(bin.GetData());
		}

		// The money and counters that the item requests change, as one modification of the character.
		public static void SendMoney(Session s)
		{
			Goods g = Of(s.Character);
			SendModification(s, new Dictionary<UnitModType, int> {
				{ UnitModType.UMT_gold, g.Gold }, { UnitModType.UMT_bind_gold, g.BindGold }, { UnitModType.UMT_silver, g.Silver },
				{ UnitModType.UMT_vip_level, g.VipLevel }, { UnitModType.UMT_vp, g.Vp }, { UnitModType.UMT_vp_buy_times, g.VpBuyTimes },
				{ UnitModType.UMT_money_tree_times, g.MoneyTreeTimes }, { UnitModType.UMT_lucly_raffle_times, g.LuckRaffles },
				{ UnitModType.UMT_high_raffle_times, g.HighRaffles } });
		}

		// A price in gold that the client's window names, taken from the bound gold first and then the gold, and the
		// money shown; false (nothing taken, the refusal told) when both together fall short.
		public static bool Pay(Session s, int cost)
		{
			Goods g = Of(s.Character);
			if (g.BindGold + g.Gold < cost)
				return Refuse(s);
			int bound = Math.Min(cost, g.BindGold);
			g.BindGold -= bound;
			g.Gold -= cost - bound;
			SendMoney(s);
			return true;
		}

		// NotifyMessage: the client's 金币不足。 (client_string 2), shown at once; false.
		public static bool Refuse(Session s)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_MESSAGE);
			bin.Put((byte)1);
			bin.Put(2u);
			bin.Put((ushort)0);
			s.Send(bin.GetData());
			return false;
		}

		// NotifyCharModification: each change is its type, its size and its value (little-endian, so
		// a reader of fewer bytes reads the same value).
		internal static void SendModification(Session s, Dictionary<UnitModType, int> mods)
		{
			ByteArray buffer = new ByteArray();
			foreach (KeyValuePair<UnitModType, int> m in mods)
			{
				buffer.Put((ushort)m.Key);
				buffer.Put((byte)4);
				buffer.Put(m.Value);
			}
			byte[] data = buffer.GetData();
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_CHAR_MODIFICATION);
			bin.Put((ushort)(23 + data.Length));
			bin.Put(new UnitID((byte)EUnitType.UNITTYPE_PLAYER, 0, s.Character.Id).ToBin());
			bin.Put((ushort)mods.Count);
			bin.Put(data);
			s.Send(bin.GetData());
		}

		static void SendMove(Session s, ushort id, byte srcGroup, ushort src, byte dstGroup, ushort dst)
		{
			ByteArray bin = Wire.Header(id);
			bin.Put(srcGroup);
			bin.Put(src);
			bin.Put(dstGroup);
			bin.Put(dst);
			s.Send(bin.GetData());
		}

		static void SendDelete(Session s, byte group, ushort index)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_REP_ITEM_DELETE);
			bin.Put(group);
			bin.Put(index);
			s.Send(bin.GetData());
		}

		// Moves an item between two slots, or swaps it with what lies there.
		static void MoveOrSwap(Session s, byte srcGroup, ushort src, byte dstGroup, ushort dst)
		{
			Goods g = Of(s.Character);
			Item[] from = g.Group(srcGroup), to = g.Group(dstGroup);
			if (from == null || to == null || src >= from.Length || dst >= to.Length || from[src] == null)
				return;
			Item there = to[dst];
			to[dst] = from[src];
			from[src] = there;
			SendMove(s, there == null ? ss2c.kMSGIDX_REP_ITEM_MOVE : ss2c.kMSGIDX_REP_ITEM_EXCHANGE_POS, srcGroup, src, dstGroup, dst);
		}

		// Reads a request's header; the character it is for, or null before one entered the world.
		static Goods Read(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return null;
			new PackBaseCTS().FromBin(bin);
			return Of(s.Character);
		}

		// Takes amount from a slot of the bag (or of another group): the slot is emptied or shows what is left.
		internal static void Take(Session s, ushort index, ushort amount, byte group = kInventory)
		{
			Item[] slots = Of(s.Character).Group(group);
			Item it = slots[index];
			if (it.Amount > amount)
			{
				it.Amount -= amount;
				SendSlots(s, group, slots, 1, index);
			}
			else
			{
				slots[index] = null;
				SendDelete(s, group, index);
			}
		}

		static void OnUse(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			ushort index, amount;
			bin.Get_(out index);
			bin.Get_(out amount);
			if (g != null && index < g.Bag.Length && g.Bag[index] != null && amount > 0 && Pets.Eats(s, g.Bag[index].Type)) // pet food feeds the pet
				Take(s, index, Math.Min(amount, g.Bag[index].Amount));
		}

		// Puts a stack onto a part stack of its type, up to the stack limit; what is left stays.
		static void Merge(Session s, ushort src, ushort dst)
		{
			Goods g = Of(s.Character);
			int moved = Math.Min(g.Bag[src].Amount, ItemDefines.MAX_ITEM_STACK_NUM - g.Bag[dst].Amount);
			g.Bag[dst].Amount += (ushort)moved;
			SendSlots(s, kInventory, g.Bag, 1, dst);
			Take(s, src, (ushort)moved);
		}

		// The bag's sort: pairs of bag slots, each a merge of stacks, a move or a swap.
		static void OnMove(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			ushort amount, src, dst;
			bin.Get_(out amount);
			for (int i = 0; g != null && i < amount; i++)
			{
				bin.Get_(out src);
				bin.Get_(out dst);
				if (src < g.Bag.Length && dst < g.Bag.Length && src != dst && g.Bag[src] != null && g.Bag[dst] != null && g.Bag[src].Type == g.Bag[dst].Type)
					Merge(s, src, dst);
				else
					MoveOrSwap(s, kInventory, src, kInventory, dst);
			}
		}

		static void OnEquip(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			ushort src, dst;
			byte group;
			bin.Get_(out src);
			bin.Get_(out group);
			bin.Get_(out dst);
			if (g != null && group == (byte)ItemStorageType.ITEM_STORAGE_TYPE_BADGE_ITEM)
				Team.Wear(s, src, dst);
			else if (g != null)
				MoveOrSwap(s, kInventory, src, group, dst);
		}

		static void OnUnEquip(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			byte group;
			ushort src;
			bin.Get_(out group);
			bin.Get_(out src);
			int free = g != null ? g.FreeSlot() : -1;
			if (free >= 0)
				MoveOrSwap(s, group, src, kInventory, (ushort)free);
		}

		// Selling pays the item's sell price from item_template in silver.
		static void OnSell(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			ushort index;
			bin.Get_(out index);
			if (g == null || index >= g.Bag.Length || g.Bag[index] == null)
				return;
			int price;
			int.TryParse(Table("item_template").Select(g.Bag[index].Type.ToString(), "sell_price"), out price);
			g.Silver += price * g.Bag[index].Amount;
			Take(s, index, g.Bag[index].Amount);
			SendMoney(s);
		}

		static readonly int[] sSlotPrices = { 4, 10, 20, 30, 50, 80, 100, 150 };

		static void OnUnlock(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			byte group;
			ushort count;
			bin.Get_(out group);
			bin.Get_(out count);
			if (g == null || group != kInventory)
				return;
			// the bag window's price (ItemManager.GetBagUnLockCost): each slot past the first 64, by eights
			int cost = 0;
			for (int i = g.Unlocked - ItemDefines.INIT_INVENTORY_SLOT_COUNT; i < g.Unlocked - ItemDefines.INIT_INVENTORY_SLOT_COUNT + count && i < 64; i++)
				cost += sSlotPrices[i / 8];
			if (!Pay(s, cost))
				return;
			g.Unlocked = (ushort)Math.Min(g.Bag.Length, g.Unlocked + count);
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_NOTIFY_BAG_UNLOCK);
			reply.Put(group);
			reply.Put(g.Unlocked);
			s.Send(reply.GetData());
		}

		// A ware of shop_item.csv, paid at its price in its pay type (1 gold, 2 bound gold, 3 silver).
		static void OnBuyWare(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			uint code, count;
			bin.Get_(out code);
			bin.Get_(out count);
			csv.Table wares = Table("shop_item");
			string key = code.ToString();
			if (g == null || !wares.RecordExist(key) || count == 0)
				return;
			int price = int.Parse(wares.Select(key, "price")) * (int)count;
			string pay = wares.Select(key, "pay_type");
			ushort limit = ushort.Parse(wares.Select(key, "limit_buy_amount"));
			ushort bought;
			g.Bought.TryGetValue(code, out bought);
			int money = pay == "1" ? g.Gold : pay == "2" ? g.BindGold : g.Silver;
			if (price > money || (limit != 0 && bought + count > limit))
				return;
			int slot = Add(g, uint.Parse(wares.Select(key, "ware_type_idx")), (ushort)count);
			if (slot < 0)
				return;
			if (pay == "1")
				g.Gold -= price;
			else if (pay == "2")
				g.BindGold -= price;
			else
				g.Silver -= price;
			SendSlots(s, kInventory, g.Bag, 0, slot);
			SendMoney(s);
			if (limit != 0)
			{
				g.Bought[code] = (ushort)(bought + count);
				ByteArray reply = Wire.Header(ss2c.kMSGIDX_UPDATE_SHOP_LIMIT_INFO);
				reply.Put(code);
				reply.Put(g.Bought[code]);
				s.Send(reply.GetData());
			}
		}

		// Operator: the shop's sale time is over; the character's client, while it plays, is told.
		public static void ExpireShop(Server server, Character c, ushort shop)
		{
			lock (server.Store)
			{
				Session s = server.Online(c);
				if (s == null)
					return;
				ByteArray notice = Wire.Header(ss2c.kMSGIDX_NOTIFY_SHOP_EXPIRE);
				notice.Put(shop);
				s.Send(notice.GetData());
			}
		}

		// Stamina at the price UIBuyVpWindow shows: 40 for (times bought + 1) * 20 gold each.
		static void OnBuyVp(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			ushort count;
			bin.Get_(out count);
			for (int i = 0; g != null && i < count && (g.VpBuyTimes + 1) * 20 <= g.Gold; i++)
			{
				g.Gold -= (g.VpBuyTimes + 1) * 20;
				g.VpBuyTimes++;
				g.Vp += 40;
			}
			if (g != null)
				SendMoney(s);
		}

		// A shake at the price and for the silver that UIMoneyTreeWindow shows: (vip + 1) * 2 * (shakes today + 1)
		// gold for (20000 + (level - 1) * 40000 / 49) * (vip + 1)^0.678 silver, in tens.
		static void OnShakeMoneyTree(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			if (g == null)
				return;
			int cost = (g.VipLevel + 1) * 2 * (g.MoneyTreeTimes + 1);
			bool paid = cost <= g.Gold;
			if (paid)
			{
				g.Gold -= cost;
				g.MoneyTreeTimes++;
				g.Silver += (int)((20000 + (s.Character.Level - 1) * 40000 / 49) * Math.Pow(g.VipLevel + 1, 0.678071952) / 10) * 10;
				SendMoney(s);
			}
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_NOTIFY_MONEY_TREE_RESULT);
			reply.Put((byte)(paid ? 0 : 1));
			s.Send(reply.GetData());
		}

		// A pending gift package is opened: its items (the type 2 entries of gift_package_template.csv) go into the bag.
		static void OnDrawGiftPackage(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			uint type;
			bin.Get_(out type);
			if (g == null || !g.Gifts.ContainsKey(type))
				return;
			csv.Table gifts = Table("gift_package_template");
			List<int> slots = new List<int>();
			for (int i = 0; i < 8; i++)
			{
				uint item;
				ushort amount;
				if (gifts.Select(type.ToString(), "gift_item_type_" + i) == "2"
					&& uint.TryParse(gifts.Select(type.ToString(), "gift_item_idx_" + i), out item)
					&& ushort.TryParse(gifts.Select(type.ToString(), "amount_value_" + i), out amount))
					slots.Add(Add(g, item, amount));
			}
			slots.RemoveAll(i => i < 0);
			if (--g.Gifts[type] == 0)
			{
				g.Gifts.Remove(type);
				ByteArray reply = Wire.Header(ss2c.kMSGIDX_NOTIFY_DELETE_GIFT_PACKAGE);
				reply.Put(type);
				s.Send(reply.GetData());
			}
			SendSlots(s, kInventory, g.Bag, 0, slots.ToArray());
		}

		static void SendResult(Session s, ushort id, byte result)
		{
			ByteArray reply = Wire.Header(id);
			reply.Put(result);
			s.Send(reply.GetData());
		}

		// One level up, at the silver that item_strengthen_template.csv asks for the class and level.
		static void OnStrengthen(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			byte group;
			ushort index;
			bin.Get_(out group);
			bin.Get_(out index);
			Item[] slots = g != null ? g.Group(group) : null;
			if (slots == null || index >= slots.Length || slots[index] == null)
				return;
			Item it = slots[index];
			int cost;
			string row = (s.Character.Vocation * 1000 + it.Strengthen + 1).ToString();
			bool paid = int.TryParse(Table("item_strengthen_template").Select(row, "cost_silver_" + Table("item_template").Select(it.Type.ToString(), "sub_type")), out cost) && cost <= g.Silver;
			if (paid)
			{
				g.Silver -= cost;
				it.Strengthen++;
				SendSlots(s, group, slots, 1, index);
				SendMoney(s);
			}
			SendResult(s, ss2c.kMSGIDX_NOTIFY_STRENGTHEN_RESULT, (byte)(paid ? 0 : 1));
		}

		// A recipe of item_compound_template.csv: its stuff (from the bag or the worn gear) and silver taken, its
		// product (the recipe's id) given.
		static void OnCompound(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			uint recipe;
			ushort times;
			bin.Get_(out recipe);
			bin.Get_(out times);
			csv.Table recipes = Table("item_compound_template");
			string key = recipe.ToString();
			if (g == null || !recipes.RecordExist(key))
				return;
			int money = int.Parse(recipes.Select(key, "need_money")) * times;
			Dictionary<uint, int> stuff = new Dictionary<uint, int>();
			for (int k = 1; k <= ItemDefines.MAX_ITEM_COMPOUND_STUFF_COUNT; k++)
			{
				uint type;
				if (uint.TryParse(recipes.Select(key, "item_idx_" + k), out type))
					stuff[type] = int.Parse(recipes.Select(key, "item_amount_" + k)) * times;
			}
			Item[] all = g.Bag.Concat(g.Worn).ToArray();
			bool enough = money <= g.Silver && g.FreeSlot() >= 0;
			foreach (KeyValuePair<uint, int> p in stuff)
				enough &= Array.FindAll(all, it => it != null && it.Type == p.Key).Sum(it => it.Amount) >= p.Value;
			if (enough)
			{
				g.Silver -= money;
				foreach (KeyValuePair<uint, int> p in stuff)
				{
					for (int left = p.Value, i = 0; left > 0; i++)
					{
						if (all[i] == null || all[i].Type != p.Key)
							continue;
						ushort taken = (ushort)Math.Min(left, all[i].Amount);
						left -= taken;
						if (i < g.Bag.Length)
							Take(s, (ushort)i, taken);
						else
							Take(s, (ushort)(i - g.Bag.Length), taken, (byte)ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
					}
				}
				SendSlots(s, kInventory, g.Bag, 0, Add(g, recipe, times));
				SendMoney(s);
			}
			SendResult(s, ss2c.kMSGIDX_NOTIFY_ITEM_COMPOUND_RESULT, (byte)(enough ? 0 : 1));
		}

		static readonly Random sRandom = new Random();

		// One, ten or fifty draws (raffle_index 0, 1, 2), each for a star chart of the kind (0 luck, 1 high),
		// each a prize of raffle.csv's rows of that kind, picked at random.
		static void OnRaffle(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			byte type, index;
			bin.Get_(out type);
			bin.Get_(out index);
			if (g == null || index > 2)
				return;
			int draws = new int[] { 1, 10, 50 }[index];
			uint chart = type == 0 ? 300110u : 300111u;
			List<uint> prizes = new List<uint>();
			csv.Table raffle = Table("raffle");
			for (int row = 0; row < raffle.Count; row++)
			{
				if (raffle.Select(row, "type") == type.ToString())
					prizes.Add(uint.Parse(raffle.Select(row, "item_id")));
			}
			int charts = Array.FindAll(g.Bag, it => it != null && it.Type == chart).Sum(it => it.Amount);
			if (prizes.Count > 0 && charts >= draws && g.FreeSlot() >= 0)
			{
				for (int left = draws, i = 0; left > 0; i++)
				{
					if (g.Bag[i] == null || g.Bag[i].Type != chart)
						continue;
					ushort taken = (ushort)Math.Min(left, g.Bag[i].Amount);
					left -= taken;
					Take(s, (ushort)i, taken);
				}
				ByteArray list = Wire.Header(ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_LIST);
				list.Put((ushort)draws);
				List<int> slots = new List<int>();
				for (int d = 0; d < draws; d++)
				{
					uint prize = prizes[sRandom.Next(prizes.Count)];
					slots.Add(Add(g, prize, 1));
					list.Put(prize);
					list.Put((ushort)1);
				}
				if (type == 0)
					g.LuckRaffles += (short)draws;
				else
					g.HighRaffles += (short)draws;
				slots.RemoveAll(i => i < 0);
				SendSlots(s, kInventory, g.Bag, 0, slots.ToArray());
				SendMoney(s);
				s.Send(list.GetData());
			}
			s.Send(Wire.Header(ss2c.kMSGIDX_NOTIFY_ITEM_RAFFLE_RESULT).GetData());
		}

		// The gear that a gem request names (group, index), or null.
		static Item Gear(Goods g, ByteArray bin, out byte group, out ushort index)
		{
			bin.Get_(out group);
			bin.Get_(out index);
			Item[] slots = g != null ? g.Group(group) : null;
			return slots != null && index < slots.Length ? slots[index] : null;
		}

		static void OnHole(Session s, ByteArray bin)
		{
			byte group, hole;
			ushort index;
			Item it = Gear(Read(s, bin), bin, out group, out index);
			bin.Get_(out hole);
			Goods g = Of(s.Character);
			int cost = 200 * hole; // the bound gold that UIDiamondWindow asks for the second and third hole
			if (it == null || hole >= it.Holes.Length || cost > g.BindGold)
				return;
			g.BindGold -= cost;
			it.Holes[hole] = true;
			SendSlots(s, group, g.Group(group), 1, index);
			SendMoney(s);
		}

		// A gem of the bag set into an open hole.
		static void OnEnchase(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			byte group, hole;
			ushort index, gem;
			Item it = Gear(g, bin, out group, out index);
			bin.Get_(out gem);
			bin.Get_(out hole);
			if (it == null || hole >= it.Holes.Length || !it.Holes[hole] || it.Gems[hole] != 0 || gem >= g.Bag.Length || g.Bag[gem] == null)
				return;
			it.Gems[hole] = g.Bag[gem].Type;
			Take(s, gem, 1);
			SendSlots(s, group, g.Group(group), 1, index);
		}

		// A set gem taken back into the bag; hole 3 takes them all.
		static void OnUnEnchase(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			byte group, hole;
			ushort index;
			Item it = Gear(g, bin, out group, out index);
			bin.Get_(out hole);
			if (it == null)
				return;
			List<int> slots = new List<int>();
			for (int i = 0; i < it.Gems.Length; i++)
			{
				if ((hole == i || hole == it.Gems.Length) && it.Gems[i] != 0 && g.FreeSlot() >= 0)
				{
					slots.Add(Add(g, it.Gems[i], 1));
					it.Gems[i] = 0;
				}
			}
			SendSlots(s, group, g.Group(group), 1, index);
			SendSlots(s, kInventory, g.Bag, 0, slots.ToArray());
		}

		// A code that this server knows gives its gift package once.
		static void OnRedeemCode(Session s, ByteArray bin)
		{
			Goods g = Read(s, bin);
			string code = bin.GetStringData(bin.Length - bin.Position);
			Dictionary<string, uint> codes = Codes(s.Server.Store);
			uint type;
			if (g == null || !codes.TryGetValue(code, out type))
				return;
			codes.Remove(code);
			byte held;
			g.Gifts.TryGetValue(type, out held);
			g.Gifts[type] = (byte)(held + 1);
			SendGift(s, type);
		}

		// A gift package that became pending, as the client is told of it.
		public static void SendGift(Session s, uint type)
		{
			ByteArray reply = Wire.Header(ss2c.kMSGIDX_NOTIFY_ADD_GIFT_PACKAGE);
			reply.Put(type);
			reply.Put((byte)1);
			s.Send(reply.GetData());
		}
	}
}
