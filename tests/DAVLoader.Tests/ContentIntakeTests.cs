/*
 * Tests of frmMain's Content Intake mode. Each test writes settings files into a TestEnvironment
 * and opens the main window so that Load runs with autostart. It then checks the zips in the
 * intake folder, their XML manifests, and where the watched files ended up. Batches reads each zip
 * back and takes its last entry as the manifest; Texts returns the inner text of every node an
 * XPath selects. An empty answerer.Seen is asserted wherever no message is expected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace DAVLoader.Tests
{
	public class ContentIntakeTests
	{
		/// <summary>Each zip in the folder: its entry names, and its manifest.</summary>
		static List<KeyValuePair<string[], XmlDocument>> Batches(string folder)
		{
			List<KeyValuePair<string[], XmlDocument>> batches = new List<KeyValuePair<string[], XmlDocument>>();
			// Ordering by write time makes the first batch the one written first, which the first
			// test expects to be the watched folder itself before its sub folder.
			foreach (string zip in Directory.GetFiles(folder, "*.zip").OrderBy(File.GetLastWriteTimeUtc))
			{
				using (ZipFile file = new ZipFile(zip))
				{
					List<string> names = new List<string>();
					foreach (ZipEntry entry in file)
						names.Add(entry.Name);
					XmlDocument manifest = new XmlDocument();
					// The manifest is the entry after the packed files, so the last name is used.
					manifest.Load(file.GetInputStream(file.GetEntry(names[names.Count - 1])));
					batches.Add(new KeyValuePair<string[], XmlDocument>(names.ToArray(), manifest));
				}
			}
			return batches;
		}

		static string[] Texts(XmlDocument manifest, string xpath)
		{
			return manifest.SelectNodes(xpath).Cast<XmlNode>().Select(node => node.InnerText).ToArray();
		}

		[Fact]
		public void D10_AutostartPacksEachFolderIntoAZipWithItsManifest()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "a.txt", "meta.xml");
				env.Folder("watched/sub", "b.txt");
				string moveTo = env.Folder("moved");
				string target = env.Folder("intake");
				// Preferences ask for 3 expiration years while the intake settings below ask for
				// 2; the manifest must show the intake's value.
				MainWindow.WritePreferences(env, true, false, false, false, true, true, 3);
				MainWindow.WriteIntake(env, target, "Restrict to Owner", 2);
				// The properties hold two name=value pairs separated by a semicolon and a tab, and
				// every document in the manifest gets both.
				MainWindow.WriteWatched(env, 60, new string[] { watched, "", "*.*", moveTo, "author=Ann;\tdept=R&D" });

				using (MainWindow.Open())
				{
					List<KeyValuePair<string[], XmlDocument>> batches = Batches(target);
					Assert.Equal(2, batches.Count);
					string[] names = batches[0].Key;
					XmlDocument manifest = batches[0].Value;
					// The two packed files may appear in either order. meta.xml is packed as
					// meta.xml.txt, while the copy in the move-to folder keeps its own name.
					Assert.Equal(new string[] { "a.txt", "meta.xml.txt" }, names.Take(2).OrderBy(n => n).ToArray());
					Assert.Matches("^cfdszip_[0-9]+\\.xml$", names[2]);
					Assert.Equal(new string[] { "b.txt" }, batches[1].Key.Take(1).ToArray());

					// The producer name is written escaped as &amp; in the settings and reads back
					// with a plain ampersand.
					Assert.Equal("Ann & Co", Texts(manifest, "/BULK_TRANSACTION/CUSTOMER")[0]);
					Assert.Equal("ann@example.com", Texts(manifest, "//PRODUCER_EMAIL")[0]);
					Assert.Equal("555-0100", Texts(manifest, "//PRODUCER_PHONE")[0]);
					// Each document's IMAGE_PATH is its entry name, in zip order.
					Assert.Equal(names.Take(2).ToArray(), Texts(manifest, "//DOCUMENT/IMAGE/IMAGE_PATH"));
					// Files at the top of the watched folder get an empty FOLDER, and files from
					// sub get "sub".
					Assert.Equal(new string[] { "", "" }, Texts(manifest, "//DOCUMENT/DCTM_LOCATION/FOLDER"));
					Assert.Equal(new string[] { "sub" }, Texts(batches[1].Value, "//DOCUMENT/DCTM_LOCATION/FOLDER"));
					// The date is month/day/year with no leading zeros: month 3 and day 7 give
					// "3/7/" followed by the year.
					DateTime expires = DateTime.Now.AddYears(2);
					Assert.Equal(expires.Month + "/" + expires.Day + "/" + expires.Year, Texts(manifest, "//ATTRIBUTES/expiration_date")[0]);
					Assert.Equal(new string[] { "Ann", "Ann" }, Texts(manifest, "//ATTRIBUTES/author"));
					Assert.Equal(new string[] { "R&D", "R&D" }, Texts(manifest, "//ATTRIBUTES/dept"));
					// "Restrict to Owner" maps to the USER schema.
					Assert.Equal(new string[] { "USER", "USER" }, Texts(manifest, "//SECURITY/SECURITY_SCHEMA"));

					// All watched files, sub's included, land flat in the move-to folder, and the
					// watched tree is left without files.
					Assert.Equal(new string[] { "a.txt", "b.txt", "meta.xml" }, Directory.GetFiles(moveTo).Select(Path.GetFileName).OrderBy(n => n).ToArray());
					Assert.Empty(Directory.GetFiles(watched, "*", SearchOption.AllDirectories));
					// The working folder under local application data, named by company and
					// product, must keep no cfdszip_ leftovers.
					string work = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName);
					Assert.Empty(Directory.GetFiles(work, "cfdszip_*"));
					Assert.Empty(answerer.Seen);
				}
			}
		}

		[Fact]
		public void InheritFromFolderGivesFolderSecurityAndDeleteFileRemovesThePackedFiles()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "a.txt", "skip.log");
				string target = env.Folder("intake");
				MainWindow.WritePreferences(env, false, true, false, false, true, true, 1);
				// "Inherit from Folder" maps to the FOLDER schema, and empty properties add no
				// author attribute.
				MainWindow.WriteIntake(env, target, "Inherit from Folder", 1);
				MainWindow.WriteWatched(env, 60, new string[] { watched, "", "*.txt", "", "" });

				using (MainWindow.Open())
				{
					XmlDocument manifest = Batches(target).Single().Value;
					Assert.Equal(new string[] { "FOLDER" }, Texts(manifest, "//SECURITY/SECURITY_SCHEMA"));
					Assert.Equal(new string[] { "a.txt" }, Texts(manifest, "//DOCUMENT/DOC_ID"));
					Assert.Empty(manifest.SelectNodes("//ATTRIBUTES/author"));
					// Delete on load removes only what matched *.txt, so skip.log stays.
					Assert.Equal(new string[] { "skip.log" }, Directory.GetFiles(watched).Select(Path.GetFileName).ToArray());
					Assert.Empty(answerer.Seen);
				}
			}
		}

		[Fact]
		public void FailedPackingLeavesTheFilesInTheWatchedDirectory()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched");
				string target = env.Folder("intake");
				MainWindow.WritePreferences(env, false, true, false, false, true, true, 1);
				MainWindow.WriteIntake(env, target, "Restrict to Owner", 1);
				// A one-second interval lets a timer pass run during the 1.5-second pump below.
				MainWindow.WriteWatched(env, 1, new string[] { watched, "", "*.*", "", "" });

				using (MainWindow.Open())
				{
					// The intake directory goes away, as a network share does, before the timer's pass.
					Directory.Delete(target);
					env.Folder("watched", "x.txt");
					MainWindow.Pump(1500);
					// The failed pass reports the missing directory and leaves the new file where
					// it was.
					Assert.Contains(target + " does not exist. Terminating process...", answerer.Seen);
					Assert.Equal(new string[] { "x.txt" }, Directory.GetFiles(watched).Select(Path.GetFileName).ToArray());
				}
			}
		}

		[Fact]
		public void StartRefusesWithoutIntakeSettingsOrTargetDirectory()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "a.txt");
				string missing = Path.Combine(env.Root, "missing");
				MainWindow.WritePreferences(env, false, false, false, false, true, true, 1);
				MainWindow.WriteWatched(env, 60, new string[] { watched, "", "*.*", "", "" });
				using (frmMain form = MainWindow.Open())
					Assert.EndsWith("Content Intake upload mode requested, but Content Intake is not configured.\r\nProcess not started.\r\n", MainWindow.Notes(form));
				MainWindow.WriteIntake(env, missing, "Restrict to Owner", 1);
				using (frmMain form = MainWindow.Open())
					Assert.EndsWith("Content Intake upload mode requested, but Content Intake watch dir '" + missing + "' does not exist.\r\nProcess not started.\r\n", MainWindow.Notes(form));
				Assert.True(File.Exists(Path.Combine(watched, "a.txt")));
				Assert.Empty(answerer.Seen);
			}
		}
	}
}
