/*
 * Tests of frmMain's scripted upload mode against the repository folder. With autostart and a
 * successful logon, each watched folder loads into the collection its destcol number names, and
 * sub folders become sub collections when enabled. The tests cover filters, moving and deleting
 * loaded files and emptied folders, and versioning versus adding a second document. They also
 * cover a read-only collection, a failed upload that pauses processing, and refusals to start.
 * Results are read through MainWindow from the parent and title files, and Sorted orders keys
 * ordinally so titles differing only in case compare the same way every run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DAVLoader.Tests
{
	public class ScriptedUploadTests
	{
		[Fact]
		public void D9_AutostartUploadsWatchedFoldersIntoTheirCollections()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string first = env.Folder("first", "a.txt", "b.txt");
				env.Folder("first/sub", "c.txt");
				string second = env.Folder("second", "d.txt", "skip.log");
				string moveTo = env.Folder("moved");
				MainWindow.WritePreferences(env, true, false, false, false, true, false, 2);
				MainWindow.WriteServer(env, "secret");
				// destcol "1" names Collection-1. The first folder moves what it loads to moveTo
				// and carries a dept value that contains its own '='.
				MainWindow.WriteWatched(env, 60,
					new string[] { first, "1", "*.*", moveTo, "author=Ann;\tdept=HR=1" },
					new string[] { second, "2", "*.txt", "", "" });
				MainWindow.TopCollection(env, 1, false);
				MainWindow.TopCollection(env, 2, false);

				using (frmMain form = MainWindow.Open())
				{
					// Writes the status notes to the test output.
					Console.WriteLine(MainWindow.Notes(form));
					Dictionary<string, List<string>> top = MainWindow.Children(env, "Collection-1");
					Assert.Equal(new string[] { "a.txt", "b.txt", "sub" }, Sorted(top.Keys));
					Dictionary<string, List<string>> sub = MainWindow.Children(env, top["sub"][0]);
					Assert.Equal(new string[] { "c.txt" }, Sorted(sub.Keys));
					Assert.Equal(new string[] { "d.txt" }, Sorted(MainWindow.Children(env, "Collection-2").Keys));
					string doc = Path.Combine(env.Repository, top["a.txt"][0]);
					Assert.Equal("a.txt", File.ReadAllText(Path.Combine(doc, "v1")));
					// Expiration is MM/dd/yyyy with leading zeros, two years from today as the
					// preference says.
					Assert.Contains("expiration_date=" + DateTime.Today.AddYears(2).ToString("MM/dd/yyyy"), MainWindow.Read(doc, "props"));
					// The stored property keeps everything after the first '=', so "HR=1" survives
					// whole.
					Assert.Contains("dept=HR=1", MainWindow.Read(doc, "props"));
					// c.txt from the sub folder is moved as well, flat into moveTo, and a.txt is
					// gone from the watched folder.
					Assert.True(File.Exists(Path.Combine(moveTo, "c.txt")));
					Assert.False(File.Exists(Path.Combine(first, "a.txt")));
					// The second folder has no move-to folder and delete is off, so d.txt stays;
					// skip.log fails *.txt and is never loaded.
					Assert.True(File.Exists(Path.Combine(second, "d.txt")));
					Assert.Empty(answerer.Seen);
				}
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void SecondPassFindsTheSubCollectionAndVersionsOrAddsTheDocument(bool version)
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched");
				string sub = env.Folder("watched/sub", "report.txt");
				MainWindow.WritePreferences(env, true, true, false, version, true, false, 1);
				MainWindow.WriteServer(env, "secret");
				MainWindow.WriteWatched(env, 60, new string[] { watched, "1", "*.*", "", "" });
				MainWindow.TopCollection(env, 1, false);
				using (frmMain form = MainWindow.Open())
				{
					// Written after the first pass has deleted report.txt, under a title that
					// differs only in case.
					File.WriteAllText(Path.Combine(sub, "REPORT.txt"), "second");
					// Pause then Start runs a second pass at once rather than after the 60-second
					// interval.
					MainWindow.Click(form, "cmdPause");
					MainWindow.Click(form, "cmdStart");

					Dictionary<string, List<string>> top = MainWindow.Children(env, "Collection-1");
					// The second pass finds the existing sub collection instead of making another.
					Assert.Single(top["sub"]);
					Dictionary<string, List<string>> docs = MainWindow.Children(env, top["sub"][0]);
					// With versioning, the new file matches the old title regardless of case and
					// is stored as v2; without it, the file becomes a second document titled
					// REPORT.txt.
					if (version)
					{
						string doc = Path.Combine(env.Repository, docs["report.txt"][0]);
						Assert.Single(docs);
						Assert.Equal("second", File.ReadAllText(Path.Combine(doc, "v2")));
					}
					else
						Assert.Equal(new string[] { "REPORT.txt", "report.txt" }, Sorted(docs.Keys));
					Assert.Empty(answerer.Seen);
				}
			}
		}

		[Fact]
		public void DeleteFileAndDirectoryOnLoadRemoveTheLoadedFilesAndEmptiedFolders()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "a.txt", "keep.log");
				env.Folder("watched/done", "b.txt");
				env.Folder("watched/left", "c.log");
				MainWindow.WritePreferences(env, true, true, true, false, true, false, 1);
				MainWindow.WriteServer(env, "secret");
				MainWindow.WriteWatched(env, 60, new string[] { watched, "1", "*.txt", "", "" });
				MainWindow.TopCollection(env, 1, false);
				using (frmMain form = MainWindow.Open())
				{
					Assert.Equal(new string[] { "keep.log" }, Directory.GetFiles(watched).Select(Path.GetFileName).ToArray());
					// done, emptied of its only file, is deleted; left keeps c.log, which the
					// filter skipped.
					Assert.Equal(new string[] { "left" }, Directory.GetDirectories(watched).Select(Path.GetFileName).ToArray());
					Assert.Contains("Deleted empty folder: " + Path.Combine(watched, "done"), MainWindow.Notes(form));
					// left gets no collection because none of its files matched the filter.
					Assert.Equal(new string[] { "a.txt", "done" }, Sorted(MainWindow.Children(env, "Collection-1").Keys));
				}
			}
		}

		[Fact]
		public void ReadOnlyCollectionStopsWithItsMessage()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "a.txt");
				MainWindow.WritePreferences(env, true, false, false, false, true, false, 1);
				MainWindow.WriteServer(env, "secret");
				MainWindow.WriteWatched(env, 60, new string[] { watched, "7", "*.*", "", "" });
				MainWindow.TopCollection(env, 7, true);
				using (frmMain form = MainWindow.Open())
				{
					// The only message names the collection by handle, and nothing is loaded.
					Assert.Equal(new string[] { "Collection-7 is read only. Cannot continue." }, answerer.Seen.ToArray());
					Assert.True(File.Exists(Path.Combine(watched, "a.txt")));
					Assert.Empty(MainWindow.Children(env, "Collection-7"));
				}
			}
		}

		[Fact]
		public void FailedUploadEndsThePassPausedAndStartLoadsTheFilesLeft()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "locked.txt");
				string sub = env.Folder("watched/sub", "a.txt", "b.txt");
				MainWindow.WritePreferences(env, true, true, false, false, true, false, 1);
				MainWindow.WriteServer(env, "secret");
				MainWindow.WriteWatched(env, 60, new string[] { watched, "1", "*.*", "", "" });
				MainWindow.TopCollection(env, 1, false);
				// Opened with FileShare.None so the upload cannot read the file and fails with
				// "Open file".
				FileStream locked = new FileStream(Path.Combine(watched, "locked.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None);
				using (frmMain form = MainWindow.Open())
				{
					// Released once the failed pass has paused, so the next Start can read it.
					locked.Dispose();
					Assert.Equal(new string[] { "Error encountered: Open file. \r\nProcessing will be paused for user evaluation." }, answerer.Seen.ToArray());
					Assert.Equal("Paused", MainWindow.Find<Label>(form, "lblStatus").Text);
					Assert.False(MainWindow.Field<Timer>(form, "timer1").Enabled);
					Assert.True(MainWindow.Find<Button>(form, "cmdStart").Enabled);
					// All three files remain, so the pass stopped at the failure and did not go on
					// into sub.
					Assert.Equal(3, Directory.GetFiles(watched, "*", SearchOption.AllDirectories).Length);

					// Start loads every file left, the locked one included, and shows no new
					// message.
					MainWindow.Click(form, "cmdStart");
					Assert.Empty(Directory.GetFiles(watched, "*", SearchOption.AllDirectories));
					Dictionary<string, List<string>> top = MainWindow.Children(env, "Collection-1");
					Assert.Equal(new string[] { "locked.txt", "sub" }, Sorted(top.Keys));
					Assert.Equal(new string[] { "a.txt", "b.txt" }, Sorted(MainWindow.Children(env, top["sub"][0]).Keys));
					Assert.Single(answerer.Seen);
				}
			}
		}

		[Fact]
		public void StartRefusesWithoutLogonOrWatchedDirectories()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "a.txt");
				MainWindow.WritePreferences(env, false, false, false, false, true, false, 1);
				// An empty password makes the logon fail.
				MainWindow.WriteServer(env, "");
				MainWindow.WriteWatched(env, 60, new string[] { watched, "1", "*.*", "", "" });
				MainWindow.TopCollection(env, 1, false);
				using (frmMain form = MainWindow.Open())
				{
					Assert.EndsWith("Scripted upload mode requested, but failed to logon to DocuShare server 'http://docushare.example/'.\r\nProcess not started.\r\n", MainWindow.Notes(form));
					Assert.Equal("Startup aborted", MainWindow.Find<Label>(form, "lblStatus").Text);
					Assert.True(MainWindow.Find<Button>(form, "cmdStart").Enabled);
				}
				// Rewritten with no directories to reach the second refusal.
				MainWindow.WriteWatched(env, 60);
				using (frmMain form = MainWindow.Open())
					Assert.EndsWith("No watched directories configured.\r\nProcess not started.\r\n", MainWindow.Notes(form));
				// Neither refusal touched the watched file.
				Assert.True(File.Exists(Path.Combine(watched, "a.txt")));
				Assert.Empty(answerer.Seen);
			}
		}

		static string[] Sorted(IEnumerable<string> keys)
		{
			List<string> list = new List<string>(keys);
			list.Sort(StringComparer.Ordinal);
			return list.ToArray();
		}
	}
}
