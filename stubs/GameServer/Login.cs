// Stand-in of the game server's login family (see Server.cs): the connection's key, the two-step
// login, the character list, creating and deleting characters. Not the real server's rules.
using System.Security.Cryptography;
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;
using zenvodor.protocol.c2fep;
using zenvodor.protocol.c2ls;

namespace GameServer
{
	public static class Login
	{
		// The raw requests that the client builds by hand (Game, UICreateActor).
		public const ushort kReqCharacterList = 3001;
		public const ushort kReqCreateCharacter = 3002;
		// MSG_LSC_LOGIN's errno: 1 logs in, 11 asks for the proof; any other fails (ELoginResult).
		public const int kLoginOk = 1;
		public const int kLoginAskProof = 11;
		public const int kLoginRefused = 0;

		public static void Register(Server server)
		{
			server.On(ReqEncryptInfo.ID, OnEncryptInfo);
			server.On(ReqLogin.ID, OnLogin);
			server.On(kReqCharacterList, OnCharacterList);
			server.On(kReqCreateCharacter, OnCreateCharacter);
			server.On(ReqDeleteCharacter.ID, OnDeleteCharacter);
		}

		// Answers with the connection's key; from then on both sides code their messages with it.
		static void OnEncryptInfo(Session s, ByteArray bin)
		{
			ReqEncryptInfo req = new ReqEncryptInfo();
			req.FromBin(bin);
			byte[] key = RandomNumberGenerator.GetBytes(32);
			ByteArray reply = new ByteArray();
			reply.Put(ReplyTypeDefine.MSG_SC_CONNECTED);
			reply.Put(0u);
			reply.Put(key);
			s.Send(reply.GetData());
			s.Net.Encrypt.SetKey(key);
		}

		// The first ReqLogin names the account, the second proves it: with no platform the MD5 of
		// the password, else the name's MD5, the portal's token and MD5(name MD5 + game check + device).
		static void OnLogin(Session s, ByteArray bin)
		{
			ReqLogin req = new ReqLogin();
			req.FromBin(bin);
			string data = req.Data.TrimEnd('\0');
			if (s.LoginData == null)
			{
				s.LoginData = data;
				SendLoginResult(s, kLoginAskProof);
				return;
			}
			string login = s.LoginData;
			s.LoginData = null;
			bool platform = req.login_target_type != 0;
			Store store = s.Server.Store;
			Account account = store.FindByLogin(login, platform);
			if (account == null)
				account = store.AddAccount(null, login, null);
			bool proved;
			if (!platform || Cross.IsCrossAccount(account))
			{
				if (account.PasswordMD5 == null)
					account.PasswordMD5 = data;
				proved = account.PasswordMD5 == data;
			}
			else
			{
				// A token that no portal sign-in here issued (the web launcher's) is taken as given.
				string token = account.Token;
				if (token == "" && data.StartsWith(login) && data.Length >= login.Length + 32)
					token = data.Substring(login.Length, data.Length - login.Length - 32);
				proved = data == login + token + AssetManager.GetMD5(login + account.GameCheck + req.DeviceUuid);
			}
			if (!proved)
				SendLoginResult(s, kLoginRefused);
			else if (s.Server.Online(account) != null)
				SendLoginResult(s, (int)ELoginResult.E_FAILED_ALREADYLOGIN);
			else
			{
				s.Account = account;
				SendLoginResult(s, kLoginOk);
			}
		}

		static void SendLoginResult(Session s, int errno)
		{
			ByteArray reply = new ByteArray();
			reply.Put(ReplyTypeDefine.MSG_LSC_LOGIN);
			reply.Put(errno);
			s.Send(reply.GetData());
		}

		static void OnCharacterList(Session s, ByteArray bin)
		{
			if (s.Account == null)
				return;
			ls2c.RepCharacterList reply = new ls2c.RepCharacterList();
			reply.header = ls2c.kMSGIDX_REP_CHARACTER_LIST;
			reply.account_idx = s.Account.Id;
			reply.last_sel_idx = s.Account.LastSelected;
			foreach (Character c in s.Account.Characters)
				reply.data.Add(ToCharacterBaseEx(c));
			reply.count = (byte)reply.data.Count;
			s.Send(reply.ToBin());
		}

		public static CharacterBaseEx ToCharacterBaseEx(Character c)
		{
			CharacterBaseEx info = new CharacterBaseEx();
			info.obj_id = c.Id;
			info.name = c.Name;
			info.type_id = c.TypeId;
			info.level = c.Level;
			return info;
		}

		// The request as UICreateActor writes it: id, two zero ints, a 25-byte name, the class.
		static void OnCreateCharacter(Session s, ByteArray bin)
		{
			if (s.Account == null)
				return;
			ushort id;
			int zero;
			uint vocation;
			bin.Get_(out id);
			bin.Get_(out zero);
			bin.Get_(out zero);
			string name = bin.GetStringData(CharacterBase.LIMIT_NAME_STR_LENGTH + 1);
			bin.Get_(out vocation);

			ls2c.RepCreateCharacter reply = new ls2c.RepCreateCharacter();
			Store store = s.Server.Store;
			if (name.Trim().Length == 0)
				reply.e_result = (int)ls2c.RepCreateCharacter.EResult.E_FAILED_INALIDNAME;
			else if (vocation < 1 || vocation > 4)
				reply.e_result = (int)ls2c.RepCreateCharacter.EResult.E_FAILED_INVALIDPARAM;
			else if (s.Account.Characters.Count >= Store.kMaxCharacters)
				reply.e_result = (int)ls2c.RepCreateCharacter.EResult.E_FAILED_REACHLIMIT;
			else if (store.FindCharacter(name) != null)
				reply.e_result = (int)ls2c.RepCreateCharacter.EResult.E_FAILED_REPEATEDNAME;
			else
			{
				Character c = store.AddCharacter(s.Account, name, vocation);
				s.Account.LastSelected = (byte)(s.Account.Characters.Count - 1);
				reply.e_result = (int)ls2c.RepCreateCharacter.EResult.E_SUCCESS;
				reply.charidx_created = c.Id;
			}
			s.Send(reply.ToBin());
		}

		static void OnDeleteCharacter(Session s, ByteArray bin)
		{
			if (s.Account == null)
				return;
			ReqDeleteCharacter req = new ReqDeleteCharacter();
			req.FromBin(bin);
			ls2c.RepDeleteCharacter reply = new ls2c.RepDeleteCharacter();
			int removed = s.Account.Characters.RemoveAll(c => c.Id == req.char_idx);
			reply.e_result = (int)(removed > 0 ? ls2c.RepDeleteCharacter.EResult.E_SUCCESS : ls2c.RepDeleteCharacter.EResult.E_FAILED);
			s.Account.LastSelected = 0;
			s.Send(reply.ToBin());
		}
	}
}
