// Stand-in of the game server's skill family (see Server.cs): the skills a character (or its pet)
// has learnt (from its creation on, its actor type's default skills), its shortcut slots, and the
// requests of the skill window. Not the real server's rules: a skill learns or goes to the next level
// that skill.csv names, for the silver that it names, and a slot holds what the client put.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public class SkillBook
	{
		public readonly List<uint> Learnt = new List<uint>();
		public readonly uint[] Slots = new uint[3];
		public byte Unlocked;
	}

	public static class Skills
	{
		static readonly ConditionalWeakTable<Character, SkillBook> sBooks = new ConditionalWeakTable<Character, SkillBook>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_SKILL_UP, OnSkillUp);
			server.On(c2ss.kMSGIDX_REQ_ADD_SKILL_TO_SLOT, OnAddToSlot);
			server.On(c2ss.kMSGIDX_REQ_REMOVE_SKILL_FROM_SLOT, OnRemoveFromSlot);
			server.On(c2ss.kMSGIDX_REQ_UNLOCK_SKILL_SLOT, OnUnlockSlot);
		}

		// A character's skills; a new character has learnt the default skills of its actor type (Actor.csv's skill_idx_N,
		// as SkillManager.GetActorSkills reads them).
		public static SkillBook Of(Character c)
		{
			return sBooks.GetValue(c, Start);
		}

		static SkillBook Start(Character c)
		{
			SkillBook book = new SkillBook();
			csv.Table actors = Items.Table("Actor");
			string type = c.TypeId.ToString();
			for (int i = 0; i < int.Parse(actors.Select(type, "skill_count")); i++)
				book.Learnt.Add(uint.Parse(actors.Select(type, "skill_idx_" + i)));
			return book;
		}

		// Once the character is in the world: the skills it has learnt and its shortcut slots.
		public static void OnEnterScene(Session s)
		{
			SkillBook book = Of(s.Character);
			ByteArray list = Wire.Header(ss2c.kMSGIDX_NOTIFY_SKILL_LIST);
			list.Put(new UnitID((byte)EUnitType.UNITTYPE_PLAYER, 0, s.Character.Id).ToBin());
			list.Put((byte)book.Learnt.Count);
			foreach (uint skill in book.Learnt)
				list.Put(skill);
			s.Send(list.GetData());
			ByteArray slots = Wire.Header(ss2c.kMSGIDX_NOTIFY_SKILL_SLOT_DATA);
			slots.Put(book.Unlocked);
			for (int i = 0; i < book.Unlocked; i++)
				slots.Put(book.Slots[i]);
			s.Send(slots.GetData());
		}

		// A skill not yet learnt is learnt as it is; a learnt one becomes its next level.
		static void OnSkillUp(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqSkillUp req = new c2ss.ReqSkillUp();
			req.FromBin(bin);
			req.unit_idx = new UnitID();
			req.unit_idx.FromBin(bin);
			bin.Get_(out req.skill_idx);
			SkillBook book = Of(s.Character);
			uint next = req.skill_idx;
			if (book.Learnt.Contains(req.skill_idx))
			{
				next = uint.Parse(Column(req.skill_idx, "next_skill_idx") ?? "0");
				Goods g = Items.Of(s.Character);
				int cost = next == 0 ? 0 : int.Parse(Column(next, "require_silver"));
				if (next == 0 || g.Silver < cost)
					return;
				g.Silver -= cost;
				Items.SendMoney(s);
				book.Learnt.Remove(req.skill_idx);
				for (int i = 0; i < book.Slots.Length; i++)
				{
					if (book.Slots[i] == req.skill_idx)
						book.Slots[i] = next;
				}
			}
			book.Learnt.Add(next);
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_SKILL_UP);
			rep.Put(req.unit_idx.ToBin());
			rep.Put(req.skill_idx);
			rep.Put(next);
			s.Send(rep.GetData());
		}

		// A column of the skill's row in skill.csv, or null.
		static string Column(uint skill, string column)
		{
			csv.Table skills = Items.Table("skill");
			for (int row = 0; row < skills.Count; row++)
			{
				if (skills.Select(row, "skill_idx") == skill.ToString())
					return skills.Select(row, column);
			}
			return null;
		}

		static void OnAddToSlot(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqAddSkillToSlot req = new c2ss.ReqAddSkillToSlot();
			req.FromBin(bin);
			bin.Get_(out req.skill_idx);
			bin.Get_(out req.dst_slot_index);
			SkillBook book = Of(s.Character);
			if (req.dst_slot_index >= book.Unlocked || !book.Learnt.Contains(req.skill_idx))
				return;
			for (int i = 0; i < book.Slots.Length; i++)
			{
				if (book.Slots[i] == req.skill_idx)
					book.Slots[i] = 0;
			}
			book.Slots[req.dst_slot_index] = req.skill_idx;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_ADD_SKILL_TO_SLOT);
			rep.Put(req.dst_slot_index);
			rep.Put(req.skill_idx);
			s.Send(rep.GetData());
		}

		static void OnRemoveFromSlot(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			c2ss.ReqRemoveSkillFromSlot req = new c2ss.ReqRemoveSkillFromSlot();
			req.FromBin(bin);
			bin.Get_(out req.slot_index);
			SkillBook book = Of(s.Character);
			if (req.slot_index >= book.Slots.Length)
				return;
			book.Slots[req.slot_index] = 0;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_REMOVE_SKILL_FROM_SLOT);
			rep.Put(req.slot_index);
			s.Send(rep.GetData());
		}

		// The next slot, at the price that the skill window shows (100 gold a slot already open, bound gold first).
		static void OnUnlockSlot(Session s, ByteArray bin)
		{
			SkillBook book = s.Character == null ? null : Of(s.Character);
			if (book == null || book.Unlocked >= book.Slots.Length)
				return;
			Goods g = Items.Of(s.Character);
			int cost = 100 * book.Unlocked;
			if (g.BindGold + g.Gold < cost)
				return;
			int bound = System.Math.Min(cost, g.BindGold);
			g.BindGold -= bound;
			g.Gold -= cost - bound;
			Items.SendMoney(s);
			book.Unlocked++;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_REP_UNLOCK_SKILL_SLOT);
			rep.Put(book.Unlocked);
			s.Send(rep.GetData());
		}
	}
}
