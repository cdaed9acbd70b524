using Xunit;

namespace Game.Tests.Combat
{
	[Collection("Engine")]
	public class ProbeTests : Server.ServerTest
	{
		[Fact]
		public void Probe()
		{
			System.AppDomain.CurrentDomain.FirstChanceException += (o, e) => { if (e.Exception is System.NullReferenceException) System.Console.WriteLine("NRE " + new System.Diagnostics.StackTrace(1, true).ToString().Substring(0, 1500)); };
			Seed("tester", "Hero", 12);
			LogIn("tester", "--mode", "Editor,Net");
		}
	}
}
