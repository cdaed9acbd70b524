// Stand-in of the game server's client-settings family (see Server.cs): the settings block that the
// client saves for its character (the guide's progress), kept in memory as the client sent it.
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.unit;
using zenvodor.protocol;

namespace GameServer
{
	public static class Settings
	{
		static readonly ConditionalWeakTable<Character, CharacterClientSettings> sSaved = new ConditionalWeakTable<Character, CharacterClientSettings>();

		public static void Register(Server server)
		{
			server.On(c2ss.kMSGIDX_REQ_SAVE_CLIENT_SETTING, OnSave);
		}

		// What the character's client saved last (all zeros until then).
		public static CharacterClientSettings Of(Character c)
		{
			return sSaved.GetValue(c, x => new CharacterClientSettings());
		}

		static void OnSave(Session s, ByteArray bin)
		{
			if (s.Character == null)
				return;
			new PackBaseCTS().FromBin(bin);
			Of(s.Character).FromBin(bin);
		}
	}
}
