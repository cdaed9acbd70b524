using System;
using System.IO;
using System.Reflection;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Console
{
	/// <summary>
	/// Lines typed into the developer console (the start's `console`), offline (GameMode Editor),
	/// in the test instance that the login window's "Debug" box and `instance` lead to, through Main as the start builds it.
	/// What the program prints (the console's lines, the game's log) is read from standard output.
	/// </summary>
	[Collection("Engine")]
	public class ConsoleTests : IDisposable
	{
		readonly StringWriter mOut = new StringWriter();
		readonly TextWriter mStdout = System.Console.Out;
		PlayerStart mStart;

		public ConsoleTests()
		{
			StandIn.Reset();
			Fresh();
			System.Console.SetOut(mOut);
			// each run with its own saved data (settings, keys, tables, replays)
			Application.persistentDataPath = Directory.CreateTempSubdirectory("console").FullName;
		}

		/// <summary>The start with these options, at the login window.</summary>
		void Open(params string[] options)
		{
			mStart = new PlayerStart(options) { Out = mOut };
			Run("frames 20");
		}

		public void Dispose()
		{
			System.Console.SetOut(mStdout);
			StandIn.Reset();
			Fresh();
			Application.persistentDataPath = null;
		}

		static void Fresh()
		{
			Server.ServerTest.ResetSingletons();
		}

		void Run(string command)
		{
			Assert.True(mStart.Run(command));
		}

		string Printed()
		{
			return mOut.ToString();
		}

		/// <summary>The "Debug" box, Enter, and the test instance 20001 with the local player and its two monsters.</summary>
		void EnterTestInstance()
		{
			Open();
			Run("click Checkbox_Debug");
			Run("click Button_Enter");
			Run("frames 10");
			Run("console instance");
			Run("frames 10");
			Assert.IsType<TestInstanceState>(ly.Game.GetInstance().GetFSM().GetCurState());
		}

		static LocalPlayer Player()
		{
			return (LocalPlayer)ly.Game.GetInstance().GetLocalPlayer();
		}

		static int Alive<T>() where T : Actor
		{
			int n = 0;
			foreach (T a in UnityEngine.Object.FindObjectsOfType<T>())
			{
				if (a.ActorAttribute.hp > 0) n++;
			}
			return n;
		}

		[Fact]
		public void HelpListsTheServerCommands()
		{
			Open();
			Run("console help");
			foreach (string cmd in new[] { ".testpve", ".testgve", ".testpvp", ".mail send" })
			{
				Assert.Contains("[console] \t" + cmd, Printed());
			}
		}

		[Fact]
		public void TheDebugBoxAndInstanceOpenTheTestInstanceWithItsMonsters()
		{
			EnterTestInstance();
			// instance.xml: 20001's first section starts with its camp's two monsters
			Assert.Equal(2, Alive<Monster>());
		}

		[Fact]
		public void MonstersSandbagsAndPlayersAreSpawnedBesideTheLocalPlayer()
		{
			EnterTestInstance();
			int monsters = UnityEngine.Object.FindObjectsOfType<Monster>().Length;
			Run("console monster 10001 2");
			// the test units are numbered by the second of the clock
			Run("frames 70");
			Run("console sandbag");
			Run("frames 5");
			Assert.Equal(monsters + 3, UnityEngine.Object.FindObjectsOfType<Monster>().Length);
			Assert.Contains("Create LocalMonster", Printed());

			Run("console player 201");
			Run("frames 5");
			Assert.Single(UnityEngine.Object.FindObjectsOfType<RemotePlayer>());

			Run("console localplayer 301");
			Run("frames 5");
			Assert.Equal(301u, (uint)Player().TypeIdx);
		}

		[Fact]
		public void CombatCheatsKillReliveAndChangeTheLocalPlayer()
		{
			EnterTestInstance();
			Assert.True(Alive<Monster>() > 0);
			Run("console ka");
			Run("frames 5");
			Assert.Equal(0, Alive<Monster>());

			Run("console attackspeed 2");
			Assert.Equal(2f, Player().AttackSpeed);
			Run("console ts 0.5");
			Assert.Equal(0.5f, Time.timeScale);
			bool ai = Player().GetAIEnable();
			Run("console ai");
			Assert.NotEqual(ai, Player().GetAIEnable());
			bool debug = Skill.bShowSkillDebug;
			Run("console skilldebug");
			Assert.NotEqual(debug, Skill.bShowSkillDebug);
			Time.timeScale = 1f;
			Skill.bShowSkillDebug = debug;
		}

		[Fact]
		public void AppearanceSwitchesWeaponModelAndAlpha()
		{
			EnterTestInstance();
			Run("console cw 111107");
			Run("console cm 121106");
			Run("frames 5");
			Main main = ly.Game.GetInstance().MainInterface;
			Assert.NotNull(main.GetWeaponOrEquipmen("resources/Weapon/W111107.prefab"));
			Assert.NotNull(main.GetWeaponOrEquipmen("resources/Actor/Player/Body121106.prefab"));
			Run("console test 128");
			Material faded = Player().GetComponentInChildren<Renderer>().material;
			Assert.Equal("Custom/ActorDistord", faded.shader.name);
			Assert.Equal(128 / 255f, faded.GetColor("_MainColor").a, 3);
		}

		[Fact]
		public void RenderingAndProfilingTogglesChangeTheirState()
		{
			EnterTestInstance();
			Main main = ly.Game.GetInstance().MainInterface;
			DebugUI console = main.CoreObject.GetComponent<DebugUI>();
			Run("console camoff");
			Assert.False(main.GetCamera().enabled);
			Run("console fps");
			Assert.True(console.DrawFPS && console.DrawPing);
			Run("console qtex 2");
			Assert.Equal(2, QualitySettings.masterTextureLimit);
			Run("console gl 1");
			Assert.Equal(1, ly.Game.GetInstance().GraphicLevel);
			Run("console tgshadow");
			Assert.True(ly.Game.GetInstance().ShadowEnable);
			Run("console det_off");
			Assert.False(ly.Game.SShowDetail);
			Renderer body = Player().GetComponentInChildren<Renderer>();
			bool shown = body.enabled;
			Run("console tgp");
			Assert.Equal(!shown, body.enabled);
			Run("console actor_rd_off");
			Assert.False(Player().Visible);
			Run("console ai_off");
			Assert.False(AI.SAllEnable);
			Run("console audio_off");
			Assert.False(EffectManager.SEffectAudioEnable);
			Assert.False(main.CoreObject.GetComponent<AudioSource>().isPlaying);
			Run("console beh_off heart");
			Assert.False(main.CoreObject.GetComponent<Heart>().enabled);
			Run("console all_off");
			Assert.False(ly.Game.GetInstance().GetLocalPlayer().gameObject.activeSelf);
			Assert.True(main.CoreObject.activeSelf);
			Run("console op_assets");
			Assert.Contains("Cache Assets Count", Printed());

			Run("console all_on");
			Run("console beh_on heart");
			Run("console audio_on");
			Run("console ai_on");
			Run("console det_on");
			QualitySettings.masterTextureLimit = 0;
		}

		[Fact]
		public void InspectPrintsThePlayerAndItsState()
		{
			EnterTestInstance();
			LocalPlayer player = Player();
			Run("console pos");
			Assert.Contains("[console] Player Pos:" + player.transform.position, Printed());
			Run("console localplayerid");
			Assert.Contains("[console] type:" + player.UID.type + ",serial_id:" + player.UID.serial_idx + ",obj_id:" + player.UID.obj_idx, Printed());
			string uid = player.UID.type + " " + player.UID.serial_idx + " " + player.UID.obj_idx;
			Run("console fsm_getcurstate " + uid);
			Assert.Contains("[console] CurState: " + player.FSM.GetCurState().Name, Printed());
			Run("console fsm_trace " + uid);
			Assert.True(player.FSM.bIsDebug);
		}

		[Fact]
		public void ConfigureSetsSettingsTheServerAndTheKeys()
		{
			Open();
			Run("console globalcfg mute true");
			Assert.True(GlobalSettings.GetInstance().Mute);
			Run("console ip 127.0.0.1 6101");
			Assert.Equal("127.0.0.1", ly.Game.GetInstance().ServerIP);
			Assert.Equal(6101, ly.Game.GetInstance().ServerPort);
			PortalClient.SaveTmpKey("key");
			Run("console delkey tmpkey");
			Assert.Equal("", PortalClient.GetTmpKey());
			GlobalSettings.GetInstance().Mute = false;
		}

		[Fact]
		public void ExitQuitsOutsideTheEditor()
		{
			Open("--mode", "Debug");
			Run("console exit");
			Assert.False(StandIn.QuitRequested);
			Run("frames 1");
			Assert.True(StandIn.QuitRequested);
		}

		[Fact]
		public void AGameOutsideTheEditorLeavesItsReplayOnQuitKeepingFive()
		{
			string dir = Application.persistentDataPath + "/replays";
			Directory.CreateDirectory(dir);
			for (int i = 0; i < 5; i++)
			{
				File.WriteAllText(dir + "/replay_old" + i + ".replay", "");
				System.Threading.Thread.Sleep(20);
			}
			Open("--mode", "Net");
			mStart.Quit();
			string[] kept = Directory.GetFiles(dir, "*.replay");
			Assert.Equal(5, kept.Length);
			Assert.DoesNotContain(dir + "/replay_old0.replay", kept);
			Assert.Contains(kept, f => Path.GetFileName(f).StartsWith("replay_2"));
		}

		[Fact]
		public void SavebinWritesEveryTableThatTheGameReadsBack()
		{
			string bin = Application.dataPath + "/Resources/DB/dbf/DB_Actor.dbbin";
			if (File.Exists(bin))
				File.Delete(bin);
			Open();
			Run("console savebin");
			Assert.True(Directory.Exists(Application.dataPath + "/Resources/DB/dbf"));
			Assert.True(File.Exists(bin));
			Assert.True(new FileInfo(bin).Length > 0);
		}
	}
}
