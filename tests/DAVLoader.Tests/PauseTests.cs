/*
 * Tests of frmMain's timer passes in scripted mode, using a one-second interval, delete on load
 * and Collection-1 as the target. One test checks three things: each interval's pass picks up new
 * files, Pause stops the passes, and Start runs a pass at once. The other checks that closing the
 * window during a pass is refused, whether the pass is the one Start runs or a later timer pass.
 * Titles lists the loaded documents' titles in ordinal order.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DAVLoader.Tests
{
	public class PauseTests
	{
		[Fact]
		public void D11_PassRepeatsEveryIntervalPauseStopsItAndStartResumes()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				string watched = env.Folder("watched", "first.txt");
				Settings(env, watched);
				using (frmMain form = MainWindow.Open())
				{
					// Autostart is off here, so nothing loads until Start, whose pass has finished
					// when the click returns.
					MainWindow.Click(form, "cmdStart");
					Assert.Equal(new string[] { "first.txt" }, Titles(env));
					File.WriteAllText(Path.Combine(watched, "second.txt"), "second");
					MainWindow.Pump(2500);
					Assert.Equal(new string[] { "first.txt", "second.txt" }, Titles(env));

					MainWindow.Click(form, "cmdPause");
					File.WriteAllText(Path.Combine(watched, "third.txt"), "third");
					// 2.5 seconds spans two intervals, yet while paused none of them loads
					// third.txt.
					MainWindow.Pump(2500);
					Assert.Equal(2, Titles(env).Length);

					MainWindow.Click(form, "cmdStart");
					Assert.Equal(3, Titles(env).Length);
					Assert.Equal("Started", MainWindow.Find<Label>(form, "lblStatus").Text);
					Assert.Empty(answerer.Seen);
				}
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ClosingDuringAPassIsRefused(bool passThatStartRuns)
		{
			using (TestEnvironment env = new TestEnvironment())
			using (ModalAnswerer answerer = new ModalAnswerer())
			using (Timer closer = new Timer())
			{
				string watched = env.Folder("watched");
				Settings(env, watched);
				using (frmMain form = MainWindow.Open())
				{
					closer.Interval = 100;
					// Polls every 100 ms for the private bProcessing flag and closes the form once
					// that flag is set.
					closer.Tick += delegate
					{
						if (MainWindow.Field<bool>(form, "bProcessing"))
						{
							closer.Stop();
							form.Close();
						}
					};
					// A pass takes half a second a file: the window is closed meanwhile.
					Action files = delegate
					{
						env.Folder("watched", "a.txt", "b.txt");
						closer.Start();
					};
					// With true, the files exist before Start, so Start's own pass is the one
					// interrupted; with false, they appear afterwards for a timer pass.
					if (passThatStartRuns)
						files();
					MainWindow.Click(form, "cmdStart");
					if (!passThatStartRuns)
						files();
					MainWindow.Pump(3000);
					Assert.Contains("Process is currently running.", answerer.Seen);
					Assert.False(form.IsDisposed);
					Assert.True(form.Visible);
					// Both files still load, so the refused close does not cut the pass short.
					Assert.Equal(2, Titles(env).Length);
				}
			}
		}

		/// <summary>Scripted mode, a pass a second, deleting what it loads into Collection-1.</summary>
		static void Settings(TestEnvironment env, string watched)
		{
			MainWindow.WritePreferences(env, false, true, false, false, false, false, 1);
			MainWindow.WriteServer(env, "secret");
			MainWindow.WriteWatched(env, 1, new string[] { watched, "1", "*.*", "", "" });
			MainWindow.TopCollection(env, 1, false);
		}

		static string[] Titles(TestEnvironment env)
		{
			System.Collections.Generic.List<string> titles = new System.Collections.Generic.List<string>(MainWindow.Children(env, "Collection-1").Keys);
			titles.Sort(StringComparer.Ordinal);
			return titles.ToArray();
		}
	}
}
