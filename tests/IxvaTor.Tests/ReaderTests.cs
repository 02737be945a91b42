/*
 * Tests CSVToDataTableClass and TextToDataTableClass on files written under a TestEnvironment's
 * temporary root. Column names and rows are compared as string arrays through two helpers.
 * Released checks that a reader has closed its file by trying to open it exclusively.
 */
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
			// Each cell goes through Convert.ToString, so typed and untyped cells compare as text.
			return table.Rows[row].ItemArray.Select(Convert.ToString).ToArray();
		}

		[Fact]
		public void L4_CsvReaderTakesQuotedFieldsDoubledQuotesAndRepeatedHeaders()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string file = Path.Combine(env.Root, "people.csv");
				// The header repeats "Name" and has "Na#me". The data rows hold a quoted comma and
				// doubled quotes.
				File.WriteAllText(file, "Name:string,Note,Name,Na#me,Amount:int\r\nAnn,\"Hello, world\",Bee,x,3\r\nCid,\"She said \"\"hi\"\"\",Dee,y,4\r\n");
				CSVToDataTableClass csv = new CSVToDataTableClass();
				DataTable table = csv.Convert(file, "People", ",");
				// The second plain "Name" is expected to stay as it is, while "Na#me" is expected
				// as "Name_1".
				Assert.Equal(new string[] { "Name:string", "Note", "Name", "Name_1", "Amount:int" }, Columns(table));
				Assert.Equal(2, table.Rows.Count);
				Assert.Equal(new string[] { "Ann", "Hello, world", "Bee", "x", "3" }, Row(table, 0));
				Assert.Equal(new string[] { "Cid", "She said \"hi\"", "Dee", "y", "4" }, Row(table, 1));

				// Each header is split at ":" into a name and a type. A header without ":" gives
				// an empty type, and row 4 is the fifth column, Amount.
				DataTable fields = csv.GetFieldNames(file, "Fields", ":");
				Assert.Equal(new string[] { "Name", "string" }, Row(fields, 0));
				Assert.Equal(new string[] { "Note", "" }, Row(fields, 1));
				Assert.Equal(new string[] { "Amount", "int" }, Row(fields, 4));
			}
		}

		/// <summary>Whether the reader let go of the file: Mono refuses a second exclusive opener.</summary>
		static bool Released(string file)
		{
			try
			{
				// FileShare.None succeeds only when no other handle is open on the file. Returning
				// inside the using block closes this one again.
				using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
					return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		[Fact]
		public void CsvReaderReadsTheLastFieldLineBreaksInQuotesAndHeaderOnlyFilesAndLetsGoOfThem()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				CSVToDataTableClass csv = new CSVToDataTableClass();
				string file = Path.Combine(env.Root, "data.csv");
				// No newline after the last line, ending in an empty quoted field, then in a plain one.
				File.WriteAllText(file, "Name,Note\r\nAnn,\"\"");
				Assert.Equal(new string[] { "Ann", "" }, Row(csv.Convert(file, "T", ","), 0));
				// The quoted field spans a CRLF, and the last line has no newline and ends in a
				// plain field.
				File.WriteAllText(file, "Name,Note,X\r\nAnn,\"line 1\r\nline 2\",y\r\nBob,x,Last");
				DataTable table = csv.Convert(file, "T", ",");
				Assert.Equal(2, table.Rows.Count);
				Assert.Equal(new string[] { "Ann", "line 1\r\nline 2", "y" }, Row(table, 0));
				Assert.Equal(new string[] { "Bob", "x", "Last" }, Row(table, 1));
				// Checked after Convert and again after GetFieldNames, since both open the file.
				Assert.True(Released(file));
				csv.GetFieldNames(file, "F", ":");
				Assert.True(Released(file));
				// A header-only file gives its columns and no rows.
				File.WriteAllText(file, "Name,Note\r\n");
				table = csv.Convert(file, "T", ",");
				Assert.Equal(new string[] { "Name", "Note" }, Columns(table));
				Assert.Equal(0, table.Rows.Count);
			}
		}

		[Fact]
		public void L5_TextReaderSplitsADelimitedFile()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string file = Path.Combine(env.Root, "people.txt");
				// Uses bare "\n" line endings with no newline after the last row. The repeated
				// "City" is expected as "City_1".
				File.WriteAllText(file, "Name\tCity\tCity\nAnn\tOslo\tRiga\nBob\tBern\tLima");
				TextToDataTableClass text = new TextToDataTableClass();
				DataTable table = text.Convert(file, "People", "\t");
				Assert.Equal(new string[] { "Name", "City", "City_1" }, Columns(table));
				Assert.Equal(new string[] { "Bob", "Bern", "Lima" }, Row(table, 1));
				// GetFieldNames keeps the raw header names, so the duplicate "City" is not renamed
				// here.
				Assert.Equal(new string[] { "Name", "City", "City" }, text.GetFieldNames(file, "Fields", "\t").Rows.Cast<DataRow>().Select(row => (string)row[0]).ToArray());
				Assert.True(Released(file));
				// Windows line endings, and a newline after the last row.
				File.WriteAllText(file, "Name\tCity\r\nAnn\tOslo\r\nBob\tBern\r\n");
				table = text.Convert(file, "People", "\t");
				// The trailing CRLF adds no empty third row.
				Assert.Equal(2, table.Rows.Count);
				Assert.Equal(new string[] { "Bob", "Bern" }, Row(table, 1));
				Assert.True(Released(file));
			}
		}
	}
}
