/*
 * Helpers shared by the frmMain tests. They write the settings XML files through
 * TestEnvironment.WriteSetting and build and read the repository's folder layout directly: one
 * subfolder per handle, holding title, parent, props and readonly files. They also drive the form.
 * Open shows the form and runs DoEvents once, and the tests read results right after it; Pump
 * keeps messages flowing so timers fire. Controls are found by name and private fields are read by
 * reflection, so the names the tests pass must match frmMain's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DAVLoader.Tests
{
	/// <summary>
	/// Settings files as the program's dialogs write them, the stand-in's repository as it keeps it,
	/// and frmMain as the program starts it.
	/// </summary>
	public static class MainWindow
	{
		/// <summary>
		/// Booleans are concatenated, so they appear as True or False. maxversion is fixed at 4 and
		/// status logging is off.
		/// </summary>
		public static void WritePreferences(TestEnvironment env, bool subDirs, bool delFile, bool delDir, bool version, bool autostart, bool contentIntake, int years)
		{
			env.WriteSetting("preference.xml", "<preferences><loaddirs>" + subDirs + "</loaddirs><deldir>" + delDir
				+ "</deldir><delfile>" + delFile + "</delfile><versiondoc>" + version + "</versiondoc><autostart>" + autostart
				+ "</autostart><maxversion>4</maxversion><expiration>" + years + "</expiration><logstatus>False</logstatus><useContentIntake>"
				+ contentIntake + "</useContentIntake><useWatchedFolders>True</useWatchedFolders></preferences>");
		}

		public static void WriteServer(TestEnvironment env, string password)
		{
			// The password sits in CDATA, so an empty one writes an empty element; the server
			// address and user are fixed.
			env.WriteSetting("docushare.xml", "<docushare><server><![CDATA[http://docushare.example/]]></server><proxy></proxy><domain>DocuShare</domain>"
				+ "<dsaxess></dsaxess><user>loader</user><password><![CDATA[" + password + "]]></password></docushare>");
		}

		/// <summary>Each entry: watched directory, collection ID, filter, move-to directory, properties.</summary>
		public static void WriteWatched(TestEnvironment env, int seconds, params string[][] dirs)
		{
			// With no dirs the file holds only the timeout, which means no watched directory.
			string xml = "<watcheddir><timeout>" + seconds + "</timeout>";
			// Path, move-to and properties are wrapped in CDATA so characters such as & need no
			// escaping; collection ID and filter are not wrapped.
			foreach (string[] d in dirs)
				xml += "<dir><path><![CDATA[" + d[0] + "]]></path><destcol>" + d[1] + "</destcol><filter>" + d[2]
					+ "</filter><copydir><![CDATA[" + d[3] + "]]></copydir><properties><![CDATA[" + d[4] + "]]></properties></dir>";
			env.WriteSetting("Watched.xml", xml + "</watcheddir>");
		}

		public static void WriteIntake(TestEnvironment env, string target, string permission, int years)
		{
			// The producer name is escaped as &amp;. The same target path is written as both the
			// intake directory and the client source dir.
			env.WriteSetting("RALTETECIntake.xml", "<content_intake_config><producer><producer_name>Ann &amp; Co</producer_name>"
				+ "<producer_email>ann@example.com</producer_email><producer_phone>555-0100</producer_phone></producer><config>"
				+ "<server_intake_directory>" + target + "</server_intake_directory><server_intake_name>Intake</server_intake_name>"
				+ "<server_intake_permission>" + permission + "</server_intake_permission><server_intake_permission_custom></server_intake_permission_custom>"
				+ "<client_source_dir>" + target + "</client_source_dir></config><attrs><expiration_years>" + years
				+ "</expiration_years><max_versions>2</max_versions></attrs></content_intake_config>");
		}

		/// <summary>Makes a top collection by hand, as the README says.</summary>
		public static void TopCollection(TestEnvironment env, int number, bool readOnly)
		{
			// A folder with no parent file is a top collection, and an empty readonly file marks
			// it read-only.
			string dir = Path.Combine(env.Repository, "Collection-" + number);
			Directory.CreateDirectory(dir);
			if (readOnly)
				File.WriteAllText(Path.Combine(dir, "readonly"), "");
		}

		/// <summary>The handles whose parent is the given one, by title.</summary>
		public static Dictionary<string, List<string>> Children(TestEnvironment env, string parent)
		{
			// Titles can repeat, so each title maps to every handle that has it.
			Dictionary<string, List<string>> children = new Dictionary<string, List<string>>();
			foreach (string dir in Directory.GetDirectories(env.Repository))
			{
				if (Read(dir, "parent") != parent)
					continue;
				string title = Read(dir, "title");
				if (!children.ContainsKey(title))
					children[title] = new List<string>();
				children[title].Add(Path.GetFileName(dir));
			}
			return children;
		}

		public static string Read(string itemDir, string part)
		{
			string file = Path.Combine(itemDir, part);
			// A missing part reads as "", so an item without a parent file never matches a
			// non-empty parent handle.
			return File.Exists(file) ? File.ReadAllText(file) : "";
		}

		/// <summary>Opens the main window, as Main does, and lets its Load run.</summary>
		public static frmMain Open()
		{
			frmMain form = new frmMain();
			form.Show();
			// One DoEvents call lets Load run before the form is handed back.
			Application.DoEvents();
			return form;
		}

		/// <summary>Clicks one of the form's menu items, such as "menuExit".</summary>
		public static void Menu(Form form, string item)
		{
			Field<MenuItem>(form, item).PerformClick();
		}

		public static T Field<T>(object owner, string name)
		{
			// Reads a private instance field by name. A wrong name makes GetField return null, and
			// the call then throws.
			return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>Lets the window's own loop run for the given time.</summary>
		public static void Pump(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			// Sleeps 20 ms between DoEvents calls so that timer ticks are handled throughout the
			// wait.
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		public static T Find<T>(Control form, string name) where T : Control
		{
			// Searches nested controls too and takes the first match; with no match the index
			// throws.
			return (T)form.Controls.Find(name, true)[0];
		}

		public static void Click(Control form, string button)
		{
			Find<Button>(form, button).PerformClick();
		}

		public static string Notes(Form form)
		{
			return Find<TextBox>(form, "txtStatus").Text;
		}
	}
}
