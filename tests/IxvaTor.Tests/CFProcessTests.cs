/*
 * Exercises CFProcess, which zips a folder's matching files and, for content intake, packs an XML
 * manifest into the zip, taking producer and attribute values from the settings file written by
 * Config. The helpers reopen the output with SharpZipLib to list entry names and parse the
 * manifest, which Texts queries by XPath. The four-argument constructor zips on construction. The
 * intake constructors are followed by validate or a process method, each returning "" on success
 * and a message otherwise. The batch-by-file test calls raltetec_start, then add-file steps, then
 * raltetec_end and raltetec_move, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using IxvaTor;
using DAVLoader.Tests;
using Xunit;

namespace IxvaTor.Tests
{
	public class CFProcessTests
	{
		static string[] Entries(string zip)
		{
			using (ZipFile file = new ZipFile(zip))
				return file.Cast<ZipEntry>().Select(entry => entry.Name).ToArray();
		}

		static XmlDocument Manifest(string zip, string name)
		{
			using (ZipFile file = new ZipFile(zip))
			{
				XmlDocument manifest = new XmlDocument();
				manifest.Load(file.GetInputStream(file.GetEntry(name)));
				return manifest;
			}
		}

		static string[] Texts(XmlDocument manifest, string xpath)
		{
			// Returns the InnerText of each matching node in document order; with no match the
			// array is empty.
			return manifest.SelectNodes(xpath).Cast<XmlNode>().Select(node => node.InnerText).ToArray();
		}

		/// <summary>A Content Intake settings file, as the intake dialog writes it.</summary>
		static string Config(TestEnvironment env)
		{
			string file = Path.Combine(env.Root, "intake.xml");
			// In this file the server intake directory and permission are empty, with
			// expiration_years 2 and max_versions 3; the manifest checks below use these values.
			File.WriteAllText(file, "<?xml version='1.0'?><content_intake_config><producer><producer_name>Ann</producer_name>"
				+ "<producer_email>ann@example.com</producer_email><producer_phone>555</producer_phone></producer><config>"
				+ "<server_intake_directory></server_intake_directory><server_intake_name>I</server_intake_name><server_intake_permission>"
				+ "</server_intake_permission></config><attrs><expiration_years>2</expiration_years><max_versions>3</max_versions></attrs></content_intake_config>");
			return file;
		}

		[Fact]
		public void L1_ZipsTheMatchingFilesAndRefusesAnExistingZipWithoutOverwrite()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string folder = env.Folder("folder", "a.txt", "b.txt", "c.log");
				string zip = Path.Combine(folder, "out.zip");
				// No method is called: construction alone writes out.zip, and "*.txt" leaves c.log
				// out.
				new CFProcess(folder, "out.zip", "*.txt", false);
				Assert.Equal(new string[] { "a.txt", "b.txt" }, Entries(zip).OrderBy(n => n).ToArray());

				new CFProcess(folder, "out.zip", "*.*", false);
				// Without overwrite the existing zip is left as it was: still two entries, though
				// "*.*" would match more.
				Assert.Equal(2, Entries(zip).Length);
				// With overwrite the zip is made anew, and leaves itself out though it matches.
				new CFProcess(folder, "out.zip", "*.*", true);
				Assert.Equal(new string[] { "a.txt", "b.txt", "c.log" }, Entries(zip).OrderBy(n => n).ToArray());
			}
		}

		[Fact]
		public void L2_FolderIntakePacksTheFolderWithItsManifestAndCsvIds()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string folder = env.Folder("folder", "a.txt", "b.txt", "c.log");
				string target = env.Folder("target");
				// A header row, then one row mapping a.txt to DOC-7; b.txt has no row.
				File.WriteAllText(Path.Combine(folder, "ids.csv"), "file,id,note\na.txt,DOC-7,first\n");
				CFProcess intake = new CFProcess(Config(env), folder, target, "batch.zip", "batch.xml", "ids.csv", "*.*", false);
				// Narrows the "*.*" given to the constructor, so c.log and ids.csv are not packed
				// and batch.xml is the only non-txt entry.
				intake.setFilePattern("*.txt");
				Assert.Equal("", intake.validate());
				Assert.Equal("", intake.raltetec_process_dir());

				string zip = Path.Combine(target, "batch.zip");
				Assert.Equal(new string[] { "batch.xml" }, Entries(zip).Where(n => !n.EndsWith(".txt")).ToArray());
				XmlDocument manifest = Manifest(zip, "batch.xml");
				Assert.Equal("Ann", Texts(manifest, "//CUSTOMER")[0]);
				// a.txt's DOCUMENT carries two DOC_ID elements, its file name and the id from the
				// CSV, while b.txt's carries only its name.
				Assert.Equal(new string[] { "a.txt", "DOC-7" }, Texts(manifest, "//DOCUMENT[IMAGE/IMAGE_PATH='a.txt']/DOC_ID"));
				Assert.Equal(new string[] { "b.txt" }, Texts(manifest, "//DOCUMENT[IMAGE/IMAGE_PATH='b.txt']/DOC_ID"));
				// max_versions comes from Config and appears once per packed document.
				Assert.Equal(new string[] { "3", "3" }, Texts(manifest, "//ATTRIBUTES/max_versions"));
				// Zip and manifest end up only in the target; nothing of them is left in the
				// source folder.
				Assert.False(File.Exists(Path.Combine(folder, "batch.zip")) || File.Exists(Path.Combine(folder, "batch.xml")));
			}
		}

		[Fact]
		public void FolderIntakeFailureComesBackAsAMessage()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				// A file named batch.zip already sits in the source folder and overwrite is false,
				// so processing fails with a message and nothing reaches the target.
				string folder = env.Folder("folder", "a.txt", "batch.zip");
				string target = env.Folder("target");
				string result = new CFProcess(Config(env), folder, target, "batch.zip", "batch.xml", "", "*.*", false).raltetec_process_dir();
				Assert.NotEqual("", result);
				Assert.Empty(Directory.GetFiles(target));
			}
		}

		[Fact]
		public void ContentIntakeWithOverwriteReplacesAnEarlierZipOfTheSameName()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string folder = env.Folder("folder", "a.txt");
				string target = env.Folder("target");
				for (int run = 0; run < 2; run++)
					Assert.Equal("", new CFProcess(Config(env), folder, folder, target, "", new ArrayList { "a.txt" }, "batch.zip", "batch.xml", "", "*.*", true).raltetec_process());
				Assert.Equal(new string[] { "a.txt", "batch.xml" }, Entries(Path.Combine(target, "batch.zip")));
			}
		}

		[Fact]
		public void ValidateNamesTheFirstMissingFolderOrFile()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string folder = env.Folder("folder"), target = env.Folder("target");
				string source = Path.Combine(env.Root, "no-source"), output = Path.Combine(env.Root, "no-target"), config = Path.Combine(env.Root, "no-config.xml");
				// Checked in order: source folder, then target folder, then config file; only the
				// first missing one is named.
				Assert.Equal(source + " does not exist. Terminating process...", new CFProcess(config, source, output, "z", "x", false).validate());
				Assert.Equal(output + " does not exist. Terminating process...", new CFProcess(config, folder, output, "z", "x", false).validate());
				Assert.Equal(config + " does not exist. Terminating process...", new CFProcess(config, folder, target, "z", "x", false).validate());
				Assert.Equal("", new CFProcess(Config(env), folder, target, "z", "x", false).validate());
			}
		}

		[Fact]
		public void L3_BatchByFileWritesABalancedManifestAndMovesTheZip()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string folder = env.Folder("folder", "a.txt", "b.txt");
				string target = env.Folder("target");
				// The zip name is given without ".zip"; the file found in the target below is
				// batch.zip.
				CFProcess batch = new CFProcess(Config(env), folder, target, "batch", "batch.xml", false);
				Hashtable props = new Hashtable();
				// A value with &, <, > and quotes comes back intact, so it is escaped when the
				// manifest is written.
				props["dept"] = "R&D <\"1\">";
				Assert.True(batch.raltetec_start());
				Assert.True(batch.raltetec_add_file(Path.Combine(folder, "a.txt"), "in/a", props, "USER"));
				Assert.True(batch.raltetec_add_file_start("b.txt", "", "folder", true));
				// The name carries XML attribute text, which appears in the manifest as
				// type="date" on the expiration_date element.
				batch.raltetec_add_file_prop("expiration_date type=\"date\"", "1/1/2030");
				batch.raltetec_add_file_prop("dept", "R&D");
				Assert.True(batch.raltetec_add_file_end("b.txt", "", "folder", true));
				Assert.True(batch.raltetec_end());
				// The move puts the zip in the target while the source files stay in place, as the
				// last assertion checks.
				Assert.True(batch.raltetec_move());

				string zip = Path.Combine(target, "batch.zip");
				XmlDocument manifest = Manifest(zip, "batch.xml");
				Assert.Equal(new string[] { "a.txt", "b.txt" }, Texts(manifest, "//DOCUMENT/IMAGE/IMAGE_PATH"));
				// Each file's entry is the IMAGE_PATH its DOCUMENT names, though a.txt was given with its folder.
				Assert.Equal(new string[] { "a.txt", "b.txt", "batch.xml" }, Entries(zip).OrderBy(n => n).ToArray());
				// a.txt's DOCUMENT has FOLDER "in/a"; b.txt, started with "", has an empty FOLDER.
				Assert.Equal(new string[] { "in/a", "" }, Texts(manifest, "//DOCUMENT/DCTM_LOCATION/FOLDER"));
				Assert.Equal(new string[] { "R&D <\"1\">", "R&D" }, Texts(manifest, "//ATTRIBUTES/dept"));
				Assert.Equal("date", manifest.SelectSingleNode("//ATTRIBUTES/expiration_date/@type").Value);
				// Anything but exactly USER gives FOLDER security.
				Assert.Equal(new string[] { "USER", "FOLDER" }, Texts(manifest, "//SECURITY/SECURITY_SCHEMA"));
				Assert.Equal(new string[] { "a.txt", "b.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray());
			}
		}
	}
}
