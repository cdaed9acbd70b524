// Stand-in of the game server's tarot family (see Server.cs): each character's seven cards (closed,
// open with their prize, or the one that may be turned next). Not the real server's rules: the
// first card may be turned at the start, a turned card's prize is the item of item_template.csv in
// the card's row (the real prize table is the server's), it goes into the bag, and the next card
// is always activated.
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Tarot
	{
		static readonly ConditionalWeakTable<Character, TarotInfo[]> sCards = new ConditionalWeakTable<Character, TarotInfo[]>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_AWARD_TAROT_CARD, OnTurn);
		}

		public static TarotInfo[] Of(Character c)
		{
			return sCards.GetValue(c, x =>
			{
				TarotInfo[] cards = new TarotInfo[PreDef.TAROT_CARD_INDEX_MAX];
				for (int i = 0; i < cards.Length; i++)
					cards[i] = new TarotInfo();
				cards[0].card_status = (byte)CardStatus.CS_ACTIVATED;
				return cards;
			});
		}

		static void Put(ByteArray bin, TarotInfo card)
		{
			bin.Put(card.reset_count);
			bin.Put(card.card_status);
			bin.Put(card.item_id);
			bin.Put(card.item_count);
		}

		// NotifyTarotInfo once the character is in the world: its cards, and no free reset used.
		public static void OnEnterScene(Session s)
		{
			ByteArray bin = Wire.Header(ss2c.kMSGIDX_NOTIFY_TAROT_INFO);
			foreach (TarotInfo card in Of(s.Character))
				Put(bin, card);
			bin.Put((byte)0);
			s.Send(bin.GetData());
		}

		// The activated card is turned: its prize goes into the bag and the next card is activated.
		static void OnTurn(Session s, ByteArray bin)
		{
			c2ss.ReqAwardTarotCard req = new c2ss.ReqAwardTarotCard(0);
			req.FromBin(bin);
			bin.Get_(out req.card_index);
			TarotInfo[] cards = s.Character == null ? null : Of(s.Character);
			uint prize;
			if (cards == null || req.card_index >= cards.Length || cards[req.card_index].card_status != (byte)CardStatus.CS_ACTIVATED
				|| !uint.TryParse(Items.Table("item_template").Select(req.card_index, "type_idx"), out prize)
				|| Items.Add(Items.Of(s.Character), prize, 1) < 0)
				return;
			TarotInfo card = cards[req.card_index];
			card.card_status = (byte)CardStatus.CS_OPEN;
			card.item_id = prize;
			card.item_count = 1;
			bool next = req.card_index + 1 < cards.Length;
			if (next)
				cards[req.card_index + 1].card_status = (byte)CardStatus.CS_ACTIVATED;
			ByteArray rep = Wire.Header(ss2c.kMSGIDX_NOTIFY_ITEM_TAROT_DATA);
			rep.Put(req.card_index);
			Put(rep, card);
			rep.Put(next);
			s.Send(rep.GetData());
		}
	}
}
