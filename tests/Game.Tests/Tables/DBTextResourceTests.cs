using System.IO;
using ly;
using Xunit;

namespace Game.Tests.Tables
{
	// The tables are registered and loaded the way Game.Init and GameInitState do it, from the
	// files under Resources/TablesTest that this test project ships.
	public class DBTextResourceTests
	{
		[Fact]
		public void CsvTableLoadsFromResourcesAndRoundTripsThroughItsBinaryFile()
		{
			DBManager.InitInstance();
			DBManager dbMgr = DBManager.GetInstance();
			dbMgr.RegisterDB("DBVocation", new DBCSV("vocation", "/TablesTest/vocation.csv"));
			dbMgr.Load();

			DBCSV db = dbMgr.GetDB("DBVocation") as DBCSV;
			Assert.True(dbMgr.IsAllLoaded);
			Assert.Equal("Warrior, the first", db.Table.Select("101", "name"));
			Assert.Equal(120u, DBTextResource.ParseUI_s(db.Table.Select("102", "hp"), 0));

			Directory.CreateDirectory(Path.GetDirectoryName(db.mDBBinaryFileName));
			db.SaveToBinaryFile();
			db.Unload();
			Assert.False(db.IsLoaded);
			Assert.Equal(0, db.Table.Count);
			db.ParseBinaryMemoryStream(new MemoryStream(File.ReadAllBytes(db.mDBBinaryFileName)));
			Assert.Equal(3, db.Table.Count);
			Assert.Equal("two\nlines", db.Table.Select("102", "desc"));
		}

		[Fact]
		public void XmlTableFillsItsDataFieldsByName()
		{
			DBManager.InitInstance();
			DBManager dbMgr = DBManager.GetInstance();
			dbMgr.RegisterDB(new DBSkillWindow("SkillWindowInfo", "/TablesTest/SkillWindowInfo.xml"));
			dbMgr.Load();

			DBSkillWindow db = dbMgr.GetDB<DBSkillWindow>();
			Assert.True(db.IsLoaded);
			DBSkillWindow.ActorSkillInfos infos = db.GetActorSkillInfos(1);
			Assert.Equal(2, infos.mkInitiative.Count);
			Assert.Equal(1100u, infos.mkInitiative[0].IDPre);
			Assert.Equal("slash", infos.mkInitiative[0].Image);
			Assert.Equal(1101u, infos.mkInitiative[0].FirstID);
			// A value that is not a number leaves the field as it was.
			Assert.Equal(0u, infos.mkInitiative[1].FirstID);
			Assert.Equal(9000u, db.mkGuildSkillInfos[0].IDPre);
		}

		[Fact]
		public void MissingResourceLeavesTableUnloaded()
		{
			DBManager.InitInstance();
			DBManager dbMgr = DBManager.GetInstance();
			dbMgr.RegisterDB("DBNone", new DBCSV("none", "/TablesTest/none.csv"));
			dbMgr.Load();

			Assert.False(dbMgr.IsAllLoaded);
		}
	}
}
