/*
 * Drives the settings dialogs end to end inside a TestEnvironment. Each test opens a dialog,
 * either through the main window's menu or directly, fills its controls by name and presses its
 * buttons. It then constructs a fresh instance of the same dialog class and checks that the stored
 * values come back. Answer builds a ModalAnswerer that hands the dialog under test to a scripted
 * action and answers Yes to the unsaved-changes prompt. The answerer's Seen list is then checked
 * for the texts shown along the way, by content or by position. Reflection calls protected event
 * methods such as OnLeave, OnKeyPress and OnMouseDown, so focus loss, typing and row clicks reach
 * the dialogs' handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using IxvaTor;
using Xunit;

namespace DAVLoader.Tests
{
	/// <summary>The settings dialogs, opened from the main window's Settings menu.</summary>
	public class SettingsTests
	{
		/// <summary>
		/// Setting Checked raises the box's CheckedChanged as a click would, so linked boxes react
		/// too, as chkDelDir and chkDelFile do below.
		/// </summary>
		static void Check(Control form, string box, bool value)
		{
			MainWindow.Find<CheckBox>(form, box).Checked = value;
		}

		static bool Checked(Control form, string box)
		{
			return MainWindow.Find<CheckBox>(form, box).Checked;
		}

		/// <summary>
		/// The control is looked up as a plain Control, so combo boxes such as
		/// cmbContentIntakePermissions are filled the same way as text boxes. Setting Text raises
		/// neither Leave nor KeyPress, which is why Raise is used where those matter.
		/// </summary>
		static void Type(Control form, string box, string text)
		{
			MainWindow.Find<Control>(form, box).Text = text;
		}

		/// <summary>Raises a protected event method of a control, such as OnLeave, as Windows Forms does.</summary>
		static void Raise(Control control, string method, EventArgs e)
		{
			// The method is looked up on Control but invoked on the actual control, so overrides
			// in TextBox or ListView run. Handlers attached to the matching event (Leave,
			// KeyPress, MouseDown) then fire. A misspelled method name yields null from GetMethod
			// and a NullReferenceException here.
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
		}

		/// <summary>Answers "Save changes?" with Yes, and hands the dialog of type T to the action.</summary>
		static ModalAnswerer Answer<T>(Action<T> action) where T : Form
		{
			// The callback returns true for the two kinds of form it deals with: the dialog of
			// type T, and the unsaved-changes prompt. Every other form gets false, and OK is the
			// result given to the answerer.
			return new ModalAnswerer(DialogResult.OK, delegate (Form form)
			{
				if (form is T)
				{
					action((T)form);
					return true;
				}
				// The prompt is recognised only by the start of its text, so notices such as "file
				// does not exist" fall through to the false branch.
				if (ModalAnswerer.TextOf(form).StartsWith("Unsaved changes detected."))
				{
					// Yes means save before closing; the close-by-title-bar step of D3 depends on
					// it to get the change written.
					form.DialogResult = DialogResult.Yes;
					return true;
				}
				return false;
			});
		}

		[Fact]
		public void D3_PreferencesAreSavedAndReadBack()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain main = MainWindow.Open())
			{
				// On the first opening no preference.xml exists yet, which is reported. Turning
				// content intake on also brings a reminder to configure it; both texts are looked
				// up anywhere in Seen, not at fixed positions.
				using (ModalAnswerer answerer = Answer<raltetecPref>(delegate (raltetecPref pref)
				{
					// chkDelFile is never set here; checking chkDelDir turns it on, which is why
					// pDelFileOnLoad is asserted true below.
					foreach (string box in new string[] { "chkLoadSubDir", "chkDelDir", "chkVerDoc", "chkAutostart", "chkCreateLog", "chkContentIntake", "chkWatchedFolders" })
						Check(pref, box, true);
					MainWindow.Find<NumericUpDown>(pref, "numVersions").Value = 3;
					// 0 = no expiration.
					MainWindow.Find<NumericUpDown>(pref, "numYears").Value = 0;
					MainWindow.Click(pref, "cmdOK");
				}))
				{
					MainWindow.Menu(main, "menuPreferences");
					Assert.Contains("Preferences file does not exist: " + Path.Combine(env.SettingsDir, "preference.xml"), answerer.Seen);
					Assert.Contains("Verify content intake configuration is properly configured.\nSettings->Content Intake...", answerer.Seen);
				}
				// The new raltetecPref is never shown, yet its properties already hold the saved
				// values, so the file is read when the form is constructed.
				using (raltetecPref read = new raltetecPref())
				{
					Assert.True(read.pLoadSubDir && read.pDelDirOnLoad && read.pDelFileOnLoad && read.pVersionDocs && read.pAutostart);
					Assert.True(read.pCreateLogFile && read.pUseContentIntake && read.pUseWatchedFolders);
					Assert.Equal(3, read.pMaxVersions);
					Assert.Equal(0, read.pExpirationYears);
				}
				// Closed by its title bar with a change: asked to save, and saved.
				using (ModalAnswerer answerer = Answer<raltetecPref>(delegate (raltetecPref pref)
				{
					// Calling Close instead of clicking cmdOK, with a box changed, is what raises
					// the unsaved-changes prompt.
					Check(pref, "chkVerDoc", false);
					pref.Close();
				}))
				{
					MainWindow.Menu(main, "menuPreferences");
					Assert.Contains("Unsaved changes detected. Save changes?", answerer.Seen);
				}
				using (raltetecPref read = new raltetecPref())
					Assert.False(read.pVersionDocs);
			}
		}

		[Fact]
		public void DeletingDirectoriesImpliesDeletingFiles()
		{
			// The dialog is never shown; its check-box handlers still run because setting Checked
			// raises CheckedChanged.
			using (TestEnvironment env = new TestEnvironment())
			using (raltetecPref pref = new raltetecPref())
			{
				// The link works both ways: setting deldir sets delfile, and clearing delfile
				// clears deldir.
				Check(pref, "chkDelDir", true);
				Assert.True(Checked(pref, "chkDelFile"));
				Check(pref, "chkDelFile", false);
				Assert.False(Checked(pref, "chkDelDir"));
				// Read from a file too: a stored delfile of False clears deldir.
				MainWindow.WritePreferences(env, false, false, true, false, false, false, 1);
				using (raltetecPref read = new raltetecPref())
					Assert.False(read.pDelDirOnLoad);
			}
		}

		[Fact]
		public void D4_ConfigurationTestsTheLoginAndIsSaved()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain main = MainWindow.Open())
			{
				using (ModalAnswerer answerer = Answer<raltetecConfig>(delegate (raltetecConfig config)
				{
					Type(config, "txtServer", "docushare.example");
					Raise(MainWindow.Find<TextBox>(config, "txtServer"), "OnLeave", EventArgs.Empty);
					Type(config, "txtProxy", "proxy.example:8080");
					Type(config, "txtDomain", "Staff");
					Type(config, "txtLogin", "loader");
					// This first login check has no password yet and is expected to fail
					// (Seen[2]); the second check, after the password is typed, is expected to
					// succeed (Seen[3]).
					MainWindow.Click(config, "cmdCheckLogin");
					Type(config, "txtPassword", "secret");
					MainWindow.Click(config, "cmdCheckLogin");
					// The browse prompt for the loader path is Seen[4], and it is answered with
					// OK.
					MainWindow.Click(config, "cmdLoaderPath");
					MainWindow.Click(config, "cmdOK");
				}))
				{
					MainWindow.Menu(main, "menuConfiguration");
					// The indices fix the order of messages: the missing-file notice comes first,
					// before any button is pressed.
					Assert.Equal("DocuShare Configuration file does not exist: " + Path.Combine(env.SettingsDir, "docushare.xml"), answerer.Seen[0]);
					Assert.Equal("Login failed. Please check parameters.", answerer.Seen[2]);
					Assert.Equal("Login successful", answerer.Seen[3]);
					Assert.StartsWith("Select path to Xerox DsAxess.exe Loader", answerer.Seen[4]);
				}
				using (raltetecConfig read = new raltetecConfig())
				{
					Assert.Equal("http://docushare.example/", read.pServer);
					Assert.Equal("proxy.example:8080", read.pProxy);
					Assert.Equal("Staff", read.pDomain);
					Assert.Equal("loader", read.pLogin);
					// The password is read back exactly as typed.
					Assert.Equal("secret", read.pPassword);
				}
			}
		}

		[Fact]
		public void ConfigurationSavesAChangedDomainAlone()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain main = MainWindow.Open())
			{
				// Starts from an already stored configuration, so the save below changes only the
				// domain.
				MainWindow.WriteServer(env, "secret");
				using (ModalAnswerer answerer = Answer<raltetecConfig>(delegate (raltetecConfig config)
				{
					Type(config, "txtDomain", "OtherDomain");
					MainWindow.Click(config, "cmdOK");
				}))
					MainWindow.Menu(main, "menuConfiguration");
				using (raltetecConfig read = new raltetecConfig())
					Assert.Equal("OtherDomain", read.pDomain);
			}
		}

		[Fact]
		public void CancellingTheDsAxessBrowseKeepsThePath()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain main = MainWindow.Open())
			{
				MainWindow.WriteServer(env, "secret");
				string path = Path.Combine(env.Root, "DsAxess.exe");
				// This answerer replies Cancel and has no unsaved-changes branch; the browse
				// prompt opened by cmdLoaderPath is therefore cancelled.
				using (ModalAnswerer answerer = new ModalAnswerer(DialogResult.Cancel, delegate (Form form)
				{
					if (!(form is raltetecConfig))
						return false;
					// The path is typed before browsing, so after the cancelled browse it is still
					// the value saved with cmdOK.
					Type(form, "txtLoaderPath", path);
					MainWindow.Click(form, "cmdLoaderPath");
					MainWindow.Click(form, "cmdOK");
					return true;
				}))
				{
					MainWindow.Menu(main, "menuConfiguration");
					Assert.StartsWith("Select path to Xerox DsAxess.exe Loader", answerer.Seen[1]);
				}
				using (raltetecConfig read = new raltetecConfig())
					Assert.Equal(path, read.pLoaderPath);
			}
		}

		[Theory]
		[InlineData("docushare.example", "http://docushare.example/")]
		[InlineData("https://docushare.example/ds", "https://docushare.example/ds/")]
		[InlineData("HTTP://docushare.example/", "HTTP://docushare.example/")]
		public void ServerUrlGetsHttpAndATrailingSlash(string typed, string completed)
		{
			using (TestEnvironment env = new TestEnvironment())
			using (raltetecConfig config = new raltetecConfig())
			{
				TextBox server = MainWindow.Find<TextBox>(config, "txtServer");
				server.Text = typed;
				Raise(server, "OnLeave", EventArgs.Empty);
				Assert.Equal(completed, server.Text);
			}
		}

		[Fact]
		public void D5_WatchedDirectoriesAreAddedEditedRemovedAndSaved()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain main = MainWindow.Open())
			{
				string watched = env.Folder("watched");
				string moveTo = env.Folder("moved");
				List<string> validation = new List<string>();
				ModalAnswerer edit = null;
				// The edit answerer is created inside the list dialog's callback, so it covers
				// only the edit dialog that cmdAdd opens.
				using (ModalAnswerer answerer = Answer<raltetecWatched>(delegate (raltetecWatched list)
				{
					using (edit = Answer<raltetecEditWatchedDir>(delegate (raltetecEditWatchedDir dir)
					{
						Type(dir, "txtWatchedDir", watched);
						Type(dir, "txtCollectionID", "42");
						Check(dir, "chkMoveFiles", true);
						Type(dir, "txtMoveDir", moveTo);
						Type(dir, "txtPropertyName1", "author");
						Type(dir, "txtPropertyValue1", "Ann");
						// Property rows 1 and 3 are filled and row 2 is left empty. Only the
						// filled pairs are stored, joined as name=value with ";\t" between pairs,
						// and a value may itself contain "=".
						Type(dir, "txtPropertyName3", "query");
						Type(dir, "txtPropertyValue3", "a=b");
						MainWindow.Click(dir, "cmdSave");
					}))
						MainWindow.Click(list, "cmdAdd");
					// txtSeconds is read back as pWatchInterval.
					Type(list, "txtSeconds", "30");
					MainWindow.Click(list, "cmdOK");
				}))
					MainWindow.Menu(main, "menuWatchedDirs");
				using (raltetecWatched read = new raltetecWatched())
				{
					Assert.Equal(new string[] { watched }, read.pWatchedDirs);
					Assert.Equal(new string[] { "42" }, read.pLoadCollection);
					// The filter is never typed, so its default "*.*" is what gets stored.
					Assert.Equal(new string[] { "*.*" }, read.pFileFilters);
					Assert.Equal(new string[] { moveTo }, read.pCopyDir);
					Assert.Equal(new string[] { "author=Ann;\tquery=a=b" }, read.pProperties);
					Assert.Equal(30, read.pWatchInterval);
				}

				// Clicking the row edits it: its properties come back as name=value pairs; then it is removed.
				string[] shown = null;
				// -1 makes the count assertion fail if the list callback never ran.
				int left = -1;
				using (ModalAnswerer answerer = Answer<raltetecWatched>(delegate (raltetecWatched list)
				{
					ListView rows = MainWindow.Find<ListView>(list, "listFiles");
					Rectangle row = rows.Items[0].Bounds;
					using (edit = Answer<raltetecEditWatchedDir>(delegate (raltetecEditWatchedDir dir)
					{
						// The query pair, entered in row 3, shows in row 2: stored pairs are
						// reloaded into consecutive rows, with no gap.
						shown = new string[] { MainWindow.Find<TextBox>(dir, "txtPropertyName2").Text, MainWindow.Find<TextBox>(dir, "txtPropertyValue2").Text, MainWindow.Find<TextBox>(dir, "txtMoveDir").Text };
						MainWindow.Click(dir, "cmdRemove");
					}))
						Raise(rows, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, row.X + 5, row.Y + 5, 0));
					// The row count is read while the list dialog is still open, so it shows that
					// cmdRemove took the row off the list and not only out of the file.
					left = rows.Items.Count;
					MainWindow.Click(list, "cmdOK");
				}))
					MainWindow.Menu(main, "menuWatchedDirs");
				Assert.Equal(new string[] { "query", "a=b", moveTo }, shown);
				Assert.Equal(0, left);
				using (raltetecWatched read = new raltetecWatched())
					Assert.Empty(read.pWatchedDirs);
			}
		}

		[Fact]
		public void WatchedDirectoryWithoutACollectionIdKeepsItsOtherColumns()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				// The dir element has no collection id. The read must still keep filter, copydir
				// and properties at index 0, with "" in the collection column.
				env.WriteSetting("Watched.xml", "<watcheddir><timeout>60</timeout><dir><path>/in</path><filter>*.txt</filter><copydir>/out</copydir><properties>a=b</properties></dir></watcheddir>");
				using (raltetecWatched read = new raltetecWatched())
				{
					Assert.Equal(new string[] { "" }, read.pLoadCollection);
					Assert.Equal(new string[] { "*.txt" }, read.pFileFilters);
					Assert.Equal(new string[] { "/out" }, read.pCopyDir);
					Assert.Equal(new string[] { "a=b" }, read.pProperties);
				}
			}
		}

		[Fact]
		public void WatchedDirectoryEditStaysOpenThroughRefusalsAndTakesDigitsOnlyAsCollectionId()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (raltetecWatched list = new raltetecWatched())
			{
				int saves = 0;
				// The args objects are kept so that Handled can be checked afterwards: true means
				// the key was rejected.
				KeyPressEventArgs letter = new KeyPressEventArgs('x'), digit = new KeyPressEventArgs('7');
				using (ModalAnswerer answerer = Answer<raltetecEditWatchedDir>(delegate (raltetecEditWatchedDir dir)
				{
					Raise(MainWindow.Find<TextBox>(dir, "txtCollectionID"), "OnKeyPress", letter);
					Raise(MainWindow.Find<TextBox>(dir, "txtCollectionID"), "OnKeyPress", digit);
					Type(dir, "txtWatchedDir", "");
					// Worked refusals: first, the watched dir is empty, so only "not specified" is
					// reported, because the filter keeps its default and Move is unchecked.
					// Second, with the dir missing, the filter blank and Move checked with no
					// target, three lines appear. Third, the move dir is now typed but missing, so
					// its line turns to "does not exist".
					MainWindow.Click(dir, "cmdSave");
					Type(dir, "txtWatchedDir", Path.Combine(env.Root, "missing"));
					Type(dir, "txtFilter", "");
					Check(dir, "chkMoveFiles", true);
					MainWindow.Click(dir, "cmdSave");
					Type(dir, "txtMoveDir", Path.Combine(env.Root, "missing"));
					MainWindow.Click(dir, "cmdSave");
					// This line is reached only after all three refused saves have returned,
					// showing the dialog stayed open through them.
					saves = 3;
					// Still open, from its own loop: corrected, it saves.
					dir.BeginInvoke((MethodInvoker)delegate
					{
						Type(dir, "txtWatchedDir", env.Root);
						Type(dir, "txtFilter", "*.txt");
						Type(dir, "txtCollectionID", "7");
						Check(dir, "chkMoveFiles", false);
						// This save passes validation and closes the dialog, which ends the cmdAdd
						// call the test is waiting on.
						MainWindow.Click(dir, "cmdSave");
					});
				}))
				{
					list.Show();
					MainWindow.Click(list, "cmdAdd");
					Assert.Equal(3, saves);
					Assert.True(letter.Handled);
					Assert.False(digit.Handled);
					Assert.Equal(new string[] {
						"Watched directory not specified.\n",
						"Watched directory does not exist.\nFilter not specified.\nMove-to directory not specified.\n",
						"Watched directory does not exist.\nFilter not specified.\nMove-to directory does not exist.\n" },
						answerer.Seen.FindAll(text => text.EndsWith(".\n")).ToArray());
				}
				ListViewItem row = MainWindow.Find<ListView>(list, "listFiles").Items[0];
				// The fourth column is "" because chkMoveFiles was cleared before the accepted
				// save.
				Assert.Equal(new string[] { env.Root, "7", "*.txt", "" }, new string[] { row.SubItems[0].Text, row.SubItems[1].Text, row.SubItems[2].Text, row.SubItems[3].Text });
			}
		}

		[Fact]
		public void D6_ContentIntakeRequiresEveryFieldThenIsSaved()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (frmMain main = MainWindow.Open())
			{
				string target = env.Folder("intake");
				using (ModalAnswerer answerer = Answer<raltetecIntakeConfig>(delegate (raltetecIntakeConfig intake)
				{
					// Saving with every field empty is refused, with the message that all values
					// must be specified.
					MainWindow.Click(intake, "cmdSave");
					Type(intake, "txtProducerName", "Ann & Co");
					Type(intake, "txtProducerEmail", "ann@example.com");
					Type(intake, "txtProducerPhone", "555-0100");
					Type(intake, "txtContentIntakeDirectory", target);
					Type(intake, "txtContentIntakeName", "Intake");
					Type(intake, "txtContentIntakeSourceDir", env.Root);
					Type(intake, "cmbContentIntakePermissions", "Inherit from Folder");
					MainWindow.Find<NumericUpDown>(intake, "num_ExpirationYears").Value = 4;
					MainWindow.Find<NumericUpDown>(intake, "num_MaxVersions").Value = 2;
					MainWindow.Click(intake, "cmdSave");
				}))
				{
					MainWindow.Menu(main, "menuContentIntake");
					Assert.Equal("Content Intake Configuration file does not exist: " + Path.Combine(env.SettingsDir, "RALTETECIntake.xml"), answerer.Seen[0]);
					Assert.Contains(answerer.Seen, text => text.Contains("\nAll Content Intake configuration values must be specified."));
				}
				// Unlike the other dialogs, this one is given its settings file path in its
				// constructor.
				using (raltetecIntakeConfig read = new raltetecIntakeConfig(Path.Combine(env.SettingsDir, "RALTETECIntake.xml")))
				{
					Assert.Equal("Ann & Co", read.pProducerName);
					Assert.Equal("ann@example.com", read.pProducerEmail);
					Assert.Equal("555-0100", read.pProducerPhone);
					Assert.Equal(target, read.pContentIntakeTargetDirectory);
					Assert.Equal("Intake", read.pContentIntakeName);
					Assert.Equal(env.Root, read.pSourceDirectory);
					Assert.Equal("Inherit from Folder", read.pPermissionType);
					Assert.Equal(4, read.pExpirationYears);
					Assert.Equal(2, read.pMaxVersions);
				}
			}
		}

		[Fact]
		public void ContentIntakeKeepsItsTargetOnACancelledBrowseAndReadsBackWhatItSaved()
		{
			using (TestEnvironment env = new TestEnvironment())
			{
				string target = env.Folder("intake");
				// Seeds the intake settings file, so the dialog opens with stored values,
				// including a target directory.
				MainWindow.WriteIntake(env, target, "Restrict to Owner", 1);
				using (raltetecIntakeConfig intake = new raltetecIntakeConfig(Path.Combine(env.SettingsDir, "RALTETECIntake.xml")))
				{
					Assert.Equal("Ann & Co", intake.pProducerName);
					string kept = null;
					// Cancel answers the target-directory browse (Seen[1]), so the target text box
					// keeps the stored path, which is captured in kept.
					using (ModalAnswerer answerer = new ModalAnswerer(DialogResult.Cancel, delegate (Form form)
					{
						if (!(form is raltetecIntakeConfig))
							return false;
						Type(form, "txtContentIntakeSourceDir", env.Root);
						MainWindow.Click(form, "cmdTargetDir");
						kept = MainWindow.Find<TextBox>(form, "txtContentIntakeDirectory").Text;
						Type(form, "txtProducerName", "Bee");
						MainWindow.Click(form, "cmdSave");
						// A refused Save leaves the dialog open: it is closed, so that the test goes on.
						return form.IsDisposed;
					}))
					{
						// The dialog is shown modally from the test itself, not from the main
						// menu.
						intake.ShowDialog();
						Assert.Contains("Select Docushare Content Intake Watch Directory", answerer.Seen[1]);
					}
					Assert.Equal(target, kept);
					// The properties are read from the same instance after ShowDialog returns: the
					// target survived the cancelled browse, while the typed source dir and
					// producer name are reflected.
					Assert.Equal(target, intake.pContentIntakeTargetDirectory);
					Assert.Equal(env.Root, intake.pSourceDirectory);
					Assert.Equal("Bee", intake.pProducerName);
				}
			}
		}

		[Fact]
		public void ContentIntakeNeedsEachRequiredField()
		{
			using (TestEnvironment env = new TestEnvironment())
			using (raltetecIntakeConfig intake = new raltetecIntakeConfig(Path.Combine(env.SettingsDir, "RALTETECIntake.xml")))
			{
				// Only text fields are listed; the permission combo and the numeric boxes are left
				// at their defaults, and checkConfiguration still passes.
				string[] required = { "txtProducerName", "txtProducerEmail", "txtProducerPhone", "txtContentIntakeDirectory", "txtContentIntakeName", "txtContentIntakeSourceDir" };
				foreach (string field in required)
					Type(intake, field, "x");
				Assert.True(intake.checkConfiguration());
				foreach (string field in required)
				{
					Type(intake, field, "");
					// Each field is emptied in turn and then restored, so exactly one field is
					// missing per check; field is passed so a failure names it.
					Assert.False(intake.checkConfiguration(), field);
					Type(intake, field, "x");
				}
			}
		}
	}
}
