/*
 * Opens the main window inside a TestEnvironment and checks its startup note and title, exiting
 * through the File menu under a real message loop, the help manual being opened from the program's
 * folder, and the About text with the product version.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IxvaTor;
using Xunit;

namespace DAVLoader.Tests
{
	public class StartTests
	{
		[Fact]
		public void D1_MainWindowOpensWithAutostartOff()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain form = MainWindow.Open())
			{
				// With no stored preferences, the only startup note is that autostart is off.
				Assert.Equal("Autostart = false.\r\n", MainWindow.Notes(form));
				Assert.Equal("DAVLoader", form.Text);
			}
		}

		[Fact]
		public void D2_FileExitEndsTheProgram()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain form = new frmMain())
			using (Timer exit = new Timer())
			using (Timer guard = new Timer())
			{
				bool timedOut = false;
				exit.Interval = 300;
				// The exit timer fires inside Application.Run's loop after 300 ms and clicks
				// menuExit. The guard closes the form after 10 s, so a hung exit fails the test
				// instead of blocking it.
				exit.Tick += delegate { exit.Stop(); MainWindow.Menu(form, "menuExit"); };
				guard.Interval = 10000;
				guard.Tick += delegate { guard.Stop(); timedOut = true; form.Close(); };
				exit.Start();
				guard.Start();
				Application.Run(form);
				Assert.False(timedOut);
				// Either outcome, disposed or merely hidden, counts as the window having ended.
				Assert.True(form.IsDisposed || !form.Visible);
			}
		}

		[Fact]
		public void D7_HelpIndexHandsTheManualFromTheProgramsFolderToTheViewer()
		{
			string built = Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "DAVLoader.pdf");
			// The built manual is read as text only to check that it starts with the "%PDF"
			// header.
			Assert.StartsWith("%PDF", File.ReadAllText(built));
			// Under a test host the program's folder is the host's: the manual is put there for the test.
			string manual = Path.Combine(Application.StartupPath, "DAVLoader.pdf");
			// The manual is copied only when absent, and the finally block deletes only a copy
			// this test made.
			bool copied = !File.Exists(manual);
			if (copied)
				File.Copy(built, manual);
			try
			{
				using (TestEnvironment env = new TestEnvironment())
				using (frmMain form = MainWindow.Open())
				using (ModalAnswerer answerer = new ModalAnswerer())
				{
					MainWindow.Menu(form, "menuHelpIndex");
					// Pump leaves time for messages that follow the menu click, so any
					// missing-file notice reaches Seen before the check.
					MainWindow.Pump(300);
					Assert.DoesNotContain(answerer.Seen, text => text.Contains("does not exist"));
				}
			}
			finally
			{
				if (copied)
					File.Delete(manual);
			}
		}

		[Fact]
		public void D8_AboutShowsTitleAndVersion()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain form = MainWindow.Open())
			using (ModalAnswerer answerer = new ModalAnswerer())
			{
				MainWindow.Menu(form, "menuAbout");
				Assert.Single(answerer.Seen);
				Assert.StartsWith("RalraVio Content Intake Library - About", answerer.Seen[0]);
				// The version line is matched between newlines, so it must stand on a line of its
				// own.
				Assert.Contains("\nVersion " + Application.ProductVersion + "\n", answerer.Seen[0]);
			}
		}
	}
}
