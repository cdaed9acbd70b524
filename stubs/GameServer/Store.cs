// Stand-in of the game server's records (see Server.cs): accounts, characters and the groups (guilds, teams) they found, in memory only.
using System.Collections.Generic;

namespace GameServer
{
	public class Character
	{
		public uint Id;
		public string Name;
		public uint Vocation;          // 1..4, the class picked in UICreateActor
		public short Level = 1;
		public int Exp;                // the experience gathered in all, as the level table counts it
		public uint Flags;             // ActorMyFlags; NEWFLAG_HAVEN_PLAYER once the intro was entered
		public uint Scene = 1001;      // the map the character stands in

		public uint TypeId { get { return 100 * Vocation + 1; } }
	}

	public class Account
	{
		public uint Id;
		public string Name;            // the portal's user name; null for one first seen by the game server
		public string Login;           // what the game login sends to name it, when not the name's MD5
		public string PasswordMD5;     // null until set
		public bool Temp;              // a temp (guest) account until upgraded
		public string Device;          // the device hash that a temp account belongs to
		public string Token = "";      // issued by the portal's login, proved in the game login
		public string GameCheck = "";
		public byte LastSelected;
		public List<Character> Characters = new List<Character>();
	}

	// A guild or a fixed team: a group that a leader founds under a name, with its members and applicants.
	public class GroupRecord
	{
		public ulong Id;
		public string Name;
		public Character Leader;
		public byte Level = 1;
		public string Notice = "";
		public ulong Created;
		public readonly List<Character> Members = new List<Character>();
		public readonly List<Character> Applicants = new List<Character>();

		// A new group in all, numbered after the others, its leader its first member.
		public static T Found<T>(List<T> all, string name, Character leader) where T : GroupRecord, new()
		{
			T g = new T { Id = all.Count > 0 ? all[all.Count - 1].Id + 1 : 1, Name = name, Leader = leader };
			g.Created = (ulong)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			g.Members.Add(leader);
			all.Add(g);
			return g;
		}
	}

	public class Store
	{
		public const int kMaxCharacters = 4;

		public readonly List<Account> Accounts = new List<Account>();
		private uint mNextAccount = 1;
		private uint mNextCharacter = 1;

		public Account AddAccount(string name, string login, string passwordMD5)
		{
			Account a = new Account();
			a.Id = mNextAccount++;
			a.Name = name;
			a.Login = login;
			a.PasswordMD5 = passwordMD5;
			Accounts.Add(a);
			return a;
		}

		public Account FindByName(string name)
		{
			return Accounts.Find(a => a.Name != null && a.Name == name);
		}

		// The game login names the account by its name (no platform) or the name's MD5 (a platform).
		public Account FindByLogin(string login, bool md5)
		{
			return Accounts.Find(a => a.Login == login || (a.Name != null && (md5 ? AssetManager.GetMD5(a.Name) : a.Name) == login));
		}

		public Character FindCharacter(string name)
		{
			foreach (Account a in Accounts)
			{
				Character c = a.Characters.Find(x => x.Name == name);
				if (c != null)
					return c;
			}
			return null;
		}

		public Character AddCharacter(Account account, string name, uint vocation)
		{
			Character c = new Character();
			c.Id = mNextCharacter++;
			c.Name = name;
			c.Vocation = vocation;
			account.Characters.Add(c);
			return c;
		}
	}
}
