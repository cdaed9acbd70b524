// Stand-in of the game server's operators (see Server.cs): the server state that a player can't make and that the
// jobs need, set by a line typed on the stand-in's standard input while it runs (Program.cs); tests make the same
// calls. Each line is a word and its values, split at spaces:
//   level NAME N                       the character's level (its client is told while it plays)
//   vip NAME N                         its VIP level (and the gift packages of the levels it reaches)
//   code CODE PACKAGE                  a gift code, redeemed once for a package of gift_package_template.csv
//   news CAPTION IMAGE EVENT TEXT      a news item: its picture's URL, its button's event (link|URL, charge or close) and text
//   mail NAME SUBJECT BODY [ITEM N]    a mail to the character, with N of item type ITEM attached
//   war FIEF                           the end of the fief's bidding in the guild war: its top bidder holds it
// Also the GM command that the client's console sends (`.mail send SUBJECT BODY`, DebugCommand): a mail to the sender.
using System;
using System.Collections.Generic;
using System.Linq;
using Net;
using zenvodor.protocol;

namespace GameServer
{
	public static class Operator
	{
		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_DEBUG_COMMAND, OnDebugCommand);
		}

		// Carries out one operator line; what it did, or why not.
		public static string Run(Server server, string line)
		{
			string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			Character c;
			lock (server.Store)
				c = w.Length > 1 ? server.Store.FindCharacter(w[1]) : null;
			try
			{
				switch (w.Length > 0 ? w[0] : "")
				{
					case "level":
						if (c == null) break;
						Level.Set(server, c, short.Parse(w[2]));
						return c.Name + " is level " + c.Level;
					case "vip":
						if (c == null) break;
						lock (server.Store)
						{
							Goods g = Items.Of(c);
							List<uint> held = new List<uint>(g.Gifts.Keys);
							g.VipLevel = byte.Parse(w[2]);
							Session s = server.Online(c);
							if (s != null)
							{
								Items.SendMoney(s);
								foreach (uint gift in g.Gifts.Keys.Except(held))
									Items.SendGift(s, gift);
							}
						}
						return c.Name + " is VIP " + w[2];
					case "code":
						lock (server.Store)
							Items.Codes(server.Store)[w[1]] = uint.Parse(w[2]);
						return "code " + w[1] + " gives package " + w[2];
					case "news":
						return "news " + News.Post(server, w[1], w[2], w[3], w[4]).Id + " posted";
					case "mail":
						if (c == null) break;
						Social.SendMail(server, c, w[2], w[3], w.Length > 5 ? uint.Parse(w[4]) : 0, w.Length > 5 ? ushort.Parse(w[5]) : (ushort)0);
						return "mail sent to " + c.Name;
					case "war":
						return Guild.EndBidding(server, uint.Parse(w[1]));
					default:
						return "? level NAME N | vip NAME N | code CODE PACKAGE | news CAPTION IMAGE EVENT TEXT | mail NAME SUBJECT BODY [ITEM N] | war FIEF | quit";
				}
				return "? no character " + (w.Length > 1 ? w[1] : "");
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is OverflowException)
			{
				return "? " + line + ": " + e.Message;
			}
		}

		// DebugCommand: the command's words, each followed by a space; `mail send SUBJECT BODY` is carried out.
		static void OnDebugCommand(Session s, ByteArray bin)
		{
			new PackBaseCTS().FromBin(bin);
			ushort len;
			bin.Get_(out len);
			string[] w = bin.GetStringData(len).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (s.Character != null && w.Length >= 4 && w[0] == "mail" && w[1] == "send")
				Social.SendMail(s.Server, s.Character, w[2], w[3], 0, 0);
		}
	}
}
