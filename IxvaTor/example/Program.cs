/*
 * Runs one library job, chosen by the first argument, and prints what comes back. Each verb checks
 * its own minimum argument count. Any other verb, or too few arguments, prints the usage text to
 * standard error and exits with 2; every handled verb exits with 0. The zip and intake verbs build
 * a CFProcess from full paths. The batch verb drives one CFProcess through a fixed order of calls:
 * start, a whole file, a file added in parts between its start and end calls, end, then move. The
 * csv and text verbs print each converter's tables, and input, choose and status show dialogs.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace IxvaTor.Example
{
	/// <summary>
	/// The IxvaTor library's example: one verb a job, its arguments the files and folders to use;
	/// it prints what the library gives back.
	/// </summary>
	static class Program
	{
		const string Usage =
			"IxvaTorExample zip <folder> <zip name> <pattern> [overwrite]\n" +
			"IxvaTorExample intake <config.xml> <folder> <target folder> <zip name> <manifest name> [csv] [pattern]\n" +
			"IxvaTorExample batch <config.xml> <folder> <target folder> <zip name> <manifest name> <file> <file> [name=value ...]\n" +
			"IxvaTorExample csv <file.csv>\n" +
			"IxvaTorExample text <file> <delimiter, or tab>\n" +
			"IxvaTorExample input <title> <caption> <default>\n" +
			"IxvaTorExample choose <caption> <default> <choice> [choice ...]\n" +
			"IxvaTorExample status <message>";

		/// <summary>
		/// The dialogs shown by input, choose and status need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// With no arguments the verb is empty, so it matches no branch and ends in the usage
			// text.
			string verb = args.Length > 0 ? args[0] : "";
			if (verb == "zip" && args.Length >= 4)
			{
				// The zip name is taken in the folder; the library leaves the zip itself out.
				string zip = Path.Combine(Path.GetFullPath(args[1]), args[2]);
				// The constructor does all the work, and the only result reported is whether the
				// zip file now exists. Overwrite is set only when the fifth argument is exactly
				// "overwrite".
				new CFProcess(Path.GetFullPath(args[1]), args[2], args[3], args.Length > 4 && args[4] == "overwrite");
				Console.WriteLine("zip: " + (File.Exists(zip) ? zip : "none"));
			}
			else if (verb == "intake" && args.Length >= 6)
			{
				// The csv argument defaults to empty and the pattern to "*.*". A pattern given as
				// the eighth argument replaces it after construction and before validate runs.
				CFProcess intake = new CFProcess(Path.GetFullPath(args[1]), Path.GetFullPath(args[2]), Path.GetFullPath(args[3]), args[4], args[5], args.Length > 6 ? args[6] : "", "*.*", true);
				if (args.Length > 7)
					intake.setFilePattern(args[7]);
				// Validation runs and is printed before the directory is processed.
				Console.WriteLine("validate: " + intake.validate());
				Console.WriteLine("raltetec_process_dir: " + intake.raltetec_process_dir());
			}
			else if (verb == "batch" && args.Length >= 8)
			{
				// The first file goes in whole, by its full path; the second in parts, by its name in the folder.
				string whole = Path.GetFullPath(Path.Combine(args[2], args[6]));
				CFProcess batch = new CFProcess(Path.GetFullPath(args[1]), Path.GetFullPath(args[2]), Path.GetFullPath(args[3]), args[4], args[5], true);
				// name=value, split at the last '=': a name may carry attributes (type="date"), which
				// only the document added in parts takes.
				Hashtable props = new Hashtable(), parts = new Hashtable();
				// Indexes 6 and 7 are the two files, so name=value pairs start at index 8.
				for (int i = 8; i < args.Length; i++)
				{
					// For 'due type="date"=x', LastIndexOf finds the '=' before x, giving the name
					// 'due type="date"' and the value 'x'. Every extra argument must contain '='.
					string name = args[i].Substring(0, args[i].LastIndexOf('=')), value = args[i].Substring(args[i].LastIndexOf('=') + 1);
					parts[name] = value;
					// A name holding a space carries attributes, so it goes only into parts; a
					// plain name goes into both tables.
					if (name.IndexOf(' ') < 0)
						props[name] = value;
				}
				Console.WriteLine("raltetec_start: " + batch.raltetec_start());
				Console.WriteLine("raltetec_add_file: " + batch.raltetec_add_file(whole, "", props, "USER"));
				// The flag is parts.Count > 0, and the end call below gets the same value.
				Console.WriteLine("raltetec_add_file_start: " + batch.raltetec_add_file_start(args[7], "", "FOLDER", parts.Count > 0));
				foreach (DictionaryEntry prop in parts)
					batch.raltetec_add_file_prop((string)prop.Key, (string)prop.Value);
				Console.WriteLine("raltetec_add_file_end: " + batch.raltetec_add_file_end(args[7], "", "FOLDER", parts.Count > 0));
				Console.WriteLine("raltetec_end: " + batch.raltetec_end());
				// Move comes last, after the batch has been ended.
				Console.WriteLine("raltetec_move: " + batch.raltetec_move());
			}
			else if (verb == "csv" && args.Length >= 2)
			{
				CSVToDataTableClass csv = new CSVToDataTableClass();
				// The field names are read with ':' as the delimiter, while the table uses ','.
				Print(csv.Convert(args[1], "Table", ","));
				Print(csv.GetFieldNames(args[1], "Fields", ":"));
			}
			else if (verb == "text" && args.Length >= 3)
			{
				// The word "tab" becomes a tab character; any other argument is used as given.
				string delimiter = args[2] == "tab" ? "\t" : args[2];
				TextToDataTableClass text = new TextToDataTableClass();
				Print(text.Convert(args[1], "Table", delimiter));
				Print(text.GetFieldNames(args[1], "Fields", delimiter));
			}
			else if (verb == "input" && args.Length >= 4)
			{
				string value = args[3];
				// value goes in as the default and holds whatever the dialog left in it
				// afterwards. The line prints the Show result, then that value.
				Console.WriteLine(InputBox.Show(args[1], args[2], ref value) + ": " + value);
			}
			else if (verb == "choose" && args.Length >= 4)
			{
				string value = args[2];
				// Every argument after the default is a choice, so exactly four arguments give one
				// choice.
				string[] choices = new string[args.Length - 3];
				Array.Copy(args, 3, choices, 0, choices.Length);
				Console.WriteLine(InputBox.Show(choices, args[1], ref value) + ": " + value);
			}
			else if (verb == "status" && args.Length >= 2)
			{
				// The form is disposed once its modal dialog closes.
				using (frmStatus status = new frmStatus(args[1]))
					status.ShowDialog();
			}
			else
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// Prints the table name, a line of bracketed column names, then one line per row with its
		/// values joined by " | ".
		/// </summary>
		static void Print(DataTable table)
		{
			Console.WriteLine(table.TableName + ":");
			foreach (DataColumn column in table.Columns)
				Console.Write("[" + column.ColumnName + "] ");
			Console.WriteLine();
			foreach (DataRow row in table.Rows)
				Console.WriteLine("  " + string.Join(" | ", Array.ConvertAll(row.ItemArray, Convert.ToString)));
		}
	}
}
