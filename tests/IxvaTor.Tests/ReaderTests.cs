using System;
using System.Data;
using System.IO;
using System.Linq;
using IxvaTor;
using DAVLoader.Tests;
using Xunit;

namespace IxvaTor.Tests
{
	public class ReaderTests
	{
		static string[] Columns(DataTable table)
		{
			return table.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray();
		}

		static string[] Row(DataTable table, int row)
		{
			return table.Rows[row].ItemArray.Select(Convert.ToString).ToArray();
		}

		[Fact]
		public void L4_CsvReaderTakesQuotedFieldsDoubledQuotesAndRepeatedHeaders()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string file = Path.Combine(env.Root, "people.csv");
				File.WriteAllText(file, "Name:string,Note,Name,Na#me,Amount:int\r\nAnn,\"Hello, world\",Bee,x,3\r\nCid,\"She said \"\"hi\"\"\",Dee,y,4\r\n");
				CSVToDataTableClass csv = new CSVToDataTableClass();
				DataTable table = csv.Convert(file, "People", ",");
				Assert.Equal(new string[] { "Name:string", "Note", "Name", "Name_1", "Amount:int" }, Columns(table));
				Assert.Equal(2, table.Rows.Count);
				Assert.Equal(new string[] { "Ann", "Hello, world", "Bee", "x", "3" }, Row(table, 0));
				Assert.Equal(new string[] { "Cid", "She said \"hi\"", "Dee", "y", "4" }, Row(table, 1));

				DataTable fields = csv.GetFieldNames(file, "Fields", ":");
				Assert.Equal(new string[] { "Name", "string" }, Row(fields, 0));
				Assert.Equal(new string[] { "Note", "" }, Row(fields, 1));
				Assert.Equal(new string[] { "Amount", "int" }, Row(fields, 4));
			}
		}

		[Fact]
		public void L5_TextReaderSplitsADelimitedFile()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string file = Path.Combine(env.Root, "people.txt");
				File.WriteAllText(file, "Name\tCity\tCity\nAnn\tOslo\tRiga\nBob\tBern\tLima");
				TextToDataTableClass text = new TextToDataTableClass();
				DataTable table = text.Convert(file, "People", "\t");
				Assert.Equal(new string[] { "Name", "City", "City_1" }, Columns(table));
				Assert.Equal(new string[] { "Bob", "Bern", "Lima" }, Row(table, 1));
				Assert.Equal(new string[] { "Name", "City", "City" }, text.GetFieldNames(file, "Fields", "\t").Rows.Cast<DataRow>().Select(row => (string)row[0]).ToArray());
			}
		}
	}
}
