// Stand-in of the game server's operators (see Server.cs): the server state that a player can't make and that the
// jobs need, set by a line typed on the stand-in's standard input while it runs (Program.cs); tests make the same
// calls. Each line is a word and its values, split at spaces:
//   level NAME N                       the character's level, at the exp of its start (its client is told while it plays)
//   vip NAME N                         its VIP level (and the gift packages of the levels it reaches)
//   code CODE PACKAGE                  a gift code, redeemed once for a package of gift_package_template.csv
//   news CAPTION IMAGE EVENT TEXT      a news item: its picture's URL, its button's event (link|URL, charge or close) and text
//   mail NAME SUBJECT BODY [ITEM N]    a mail to the character, with N of item type ITEM attached
//   war FIEF                           the end of the fief's bidding in the guild war: its top bidder holds it
//   open TYPE                          an activity of activity.csv's types opens (2 camp war, 4 tournament, 5 elimination...)
//   invader TYPE X Y                   an invader of the monster invasion, of that actor type, at that place
//   camphp NAME HP                     the character's hp in the camp war it joined
//   team TEAM LEVEL                    a fixed team's level
//   stones NAME N                      the character's star stones
//   bet SECONDS                        the tournament's betting time left
//   strong NAME NAME...                the players of the elimination
//   winner NAME                        a winner of the hall of fame
//   expire NAME SHOP                   the shop's sale time is over (its client is told while it plays)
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
					case "open":
						Activity.Start(server, ushort.Parse(w[1]));
						return "activity " + w[1] + " open";
					case "invader":
						return "invader " + Activity.AddInvader(server, uint.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3])).Obj;
					case "camphp":
						if (c == null) break;
						Activity.SetCampHp(server, c, uint.Parse(w[2]));
						return c.Name + " has " + w[2] + " hp in the camp war";
					case "team":
						return Team.SetLevel(server, w[1], byte.Parse(w[2])) != null ? "team " + w[1] + " is level " + w[2] : "? no team " + w[1];
					case "stones":
						if (c == null) break;
						Team.SetStarStones(server, c, int.Parse(w[2]));
						return c.Name + " has " + w[2] + " star stones";
					case "bet":
						Cross.SetHallTime(server, uint.Parse(w[1]));
						return "betting open for " + w[1] + " s";
					case "strong":
						lock (server.Store)
							Cross.SetStrong(server, System.Array.ConvertAll(w[1..], server.Store.FindCharacter));
						return "elimination: " + string.Join(" ", w[1..]);
					case "winner":
						if (c == null) break;
						Cross.AddWinner(server, c);
						return c.Name + " is a winner";
					case "war":
						return Guild.EndBidding(server, uint.Parse(w[1]));
					case "expire":
						if (c == null) break;
						Items.ExpireShop(server, c, ushort.Parse(w[2]));
						return "shop " + w[2] + " is over for " + c.Name;
					default:
						return "? level NAME N | vip NAME N | code CODE PACKAGE | news CAPTION IMAGE EVENT TEXT | mail NAME SUBJECT BODY [ITEM N] | war FIEF"
							+ " | open TYPE | invader TYPE X Y | camphp NAME HP | team TEAM LEVEL | stones NAME N | bet SECONDS | strong NAME... | winner NAME | expire NAME SHOP | quit";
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
