using System;
using System.Collections.Generic;
using System.IO;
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
				MainWindow.WriteWatched(env, 60,
					new string[] { first, "1", "*.*", moveTo, "author=Ann;\tdept=HR=1" },
					new string[] { second, "2", "*.txt", "", "" });
				MainWindow.TopCollection(env, 1, false);
				MainWindow.TopCollection(env, 2, false);

				using (frmMain form = MainWindow.Open())
				{
					Console.WriteLine(MainWindow.Notes(form));
					Dictionary<string, List<string>> top = MainWindow.Children(env, "Collection-1");
					Assert.Equal(new string[] { "a.txt", "b.txt", "sub" }, Sorted(top.Keys));
					Dictionary<string, List<string>> sub = MainWindow.Children(env, top["sub"][0]);
					Assert.Equal(new string[] { "c.txt" }, Sorted(sub.Keys));
					Assert.Equal(new string[] { "d.txt" }, Sorted(MainWindow.Children(env, "Collection-2").Keys));
					string doc = Path.Combine(env.Repository, top["a.txt"][0]);
					Assert.Equal("a.txt", File.ReadAllText(Path.Combine(doc, "v1")));
					Assert.Contains("expiration_date=" + DateTime.Today.AddYears(2).ToString("MM/dd/yyyy"), MainWindow.Read(doc, "props"));
					Assert.Contains("dept=HR=1", MainWindow.Read(doc, "props"));
					Assert.True(File.Exists(Path.Combine(moveTo, "c.txt")));
					Assert.False(File.Exists(Path.Combine(first, "a.txt")));
					Assert.True(File.Exists(Path.Combine(second, "d.txt")));
					Assert.Empty(answerer.Seen);
				}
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
