using Xunit;

namespace Game.Tests.Tables
{
	public class TableTests
	{
		const string Csv = "id,name,hp,desc\r\n101,\"Warrior, the first\",250,\"says \"\"hi\"\"\"\r\n102,Mage,120,\"two\nlines\"\r\n\r\n103,Archer,,plain\r\n";

		[Fact]
		public void QuotedFieldsKeepCommasQuotesAndLineBreaks()
		{
			csv.Table table = new csv.Table();
			table.InitFromString(Csv);

			Assert.Equal(3, table.Count);
			Assert.Equal("Warrior, the first", table.Select(0, "name"));
			Assert.Equal("says \"hi\"", table.Select("101", "desc"));
			Assert.Equal("two\nlines", table.Select("102", "desc"));
			Assert.Equal("plain", table.Select(2, "desc"));
		}

		[Fact]
		public void MissingKeyRowOrColumnSelectsEmpty()
		{
			csv.Table table = new csv.Table();
			table.InitFromString(Csv);

			Assert.False(table.RecordExist("104"));
			Assert.True(table.RecordExist("103"));
			Assert.Equal(string.Empty, table.Select("104", "name"));
			Assert.Equal(string.Empty, table.Select("101", "mp"));
			Assert.Equal(string.Empty, table.Select(3, "name"));
		}

		[Fact]
		public void NumberColumnParsesWithDefaultForEmptyCell()
		{
			csv.Table table = new csv.Table();
			table.InitFromString(Csv);

			Assert.Equal(250u, ly.DBTextResource.ParseUI_s(table.Select("101", "hp"), 0));
			Assert.Equal(-1, ly.DBTextResource.ParseI_s(table.Select("103", "hp"), -1));
			Assert.Equal(0, ly.DBTextResource.ParseI(table.Select("103", "hp")));
		}
	}
}
