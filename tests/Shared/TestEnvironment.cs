using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DAVLoader.Tests
{
	/// <summary>
	/// A home of the test's own: the per-user settings and data folders and the stand-in's
	/// repository all lie under one new temporary folder.
	/// </summary>
	public sealed class TestEnvironment : IDisposable
	{
		public readonly string Root;
		/// <summary>The stand-in's repository.</summary>
		public readonly string Repository;

		public TestEnvironment()
		{
			Root = Path.Combine(Path.GetTempPath(), "davtest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
			Repository = Path.Combine(Root, "docushare");
			Environment.SetEnvironmentVariable("DOCUSHARE_STANDIN", Repository);
			Directory.CreateDirectory(SettingsDir);
		}

		/// <summary>ApplicationData/CompanyName/ProductName, where the settings files live.</summary>
		public string SettingsDir
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.CompanyName, Application.ProductName); }
		}

		/// <summary>A new folder under the test's root, with the files named (each holding its name).</summary>
		public string Folder(string name, params string[] files)
		{
			string dir = Path.Combine(Root, name);
			Directory.CreateDirectory(dir);
			foreach (string file in files)
				File.WriteAllText(Path.Combine(dir, file), file);
			return dir;
		}

		public void WriteSetting(string file, string xml)
		{
			File.WriteAllText(Path.Combine(SettingsDir, file), "<?xml version='1.0'?>\n" + xml);
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(Path.GetTempPath());
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// Answers every modal window (message box, dialog) that opens while it lives: records its text,
	/// then hands it to the given action, or closes it with the given result. Of nested answerers,
	/// the newest alone answers.
	/// </summary>
	public sealed class ModalAnswerer : IDisposable
	{
		public readonly List<string> Seen = new List<string>();
		private readonly Timer timer = new Timer();
		private readonly HashSet<Form> handled = new HashSet<Form>();
		private readonly Func<Form, bool> act;
		private readonly DialogResult answer;
		private Exception failure;
		private static ModalAnswerer newest;
		private readonly ModalAnswerer outer;

		public ModalAnswerer() : this(DialogResult.OK, null) { }

		/// <param name="act">Given each new modal window; returns false to have it closed with answer.</param>
		public ModalAnswerer(DialogResult answer, Func<Form, bool> act)
		{
			this.answer = answer;
			this.act = act;
			outer = newest;
			newest = this;
			timer.Interval = 50;
			timer.Tick += delegate { Answer(); };
			timer.Start();
		}

		/// <summary>A message box's message, else the window's title and the text of its controls.</summary>
		public static string TextOf(Control control)
		{
			FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			if (message != null)
				return (string)message.GetValue(control);
			string text = control.Text;
			foreach (Control child in control.Controls)
				text += "\n" + TextOf(child);
			return text;
		}

		/// <summary>Answers the newest modal window only: one opened by another's Load comes first.</summary>
		private void Answer()
		{
			if (newest != this)
				return;
			Form top = null;
			foreach (Form form in Application.OpenForms)
				if (form.Modal && form.Visible)
					top = form;
			if (top == null || handled.Contains(top))
				return;
			handled.Add(top);
			Seen.Add(TextOf(top));
			// Answered from the window's own loop, so that a window it opens in turn is answered too.
			top.BeginInvoke((MethodInvoker)delegate
			{
				try
				{
					if (act == null || !act(top))
						top.DialogResult = answer;
				}
				catch (Exception e)
				{
					// Closed all the same, so that no window is left waiting; Dispose reports the failure.
					failure = failure ?? e;
					top.DialogResult = answer;
				}
			});
		}

		public void Dispose()
		{
			timer.Stop();
			timer.Dispose();
			newest = outer;
			if (failure != null)
				throw new InvalidOperationException("Answering a modal window failed", failure);
		}
	}
}
