/*
 * Drives InputBox and frmStatus through their modal loops with a ModalAnswerer, which records each
 * dialog's text, lets a given action fill its controls and then closes it with a chosen result.
 * The tests then check the returned DialogResult, the ref value and the recorded text.
 */
using System;
using System.Windows.Forms;
using IxvaTor;
using DAVLoader.Tests;
using Xunit;

namespace IxvaTor.Tests
{
	public class DialogTests
	{
		static ModalAnswerer Answer(DialogResult result, Action<Form> fill)
		{
			// The wrapped action always returns false, so the answerer closes the dialog with the
			// given result after the fill runs.
			return new ModalAnswerer(result, delegate (Form form) { fill(form); return false; });
		}

		[Fact]
		public void L6_InputBoxReturnsTheAnswerOnOkAndKeepsTheValueOnCancel()
		{
			string value = "old";
			using (Answer(DialogResult.OK, form => form.Controls.Find("txtResponse", false)[0].Text = "new"))
				Assert.Equal(DialogResult.OK, InputBox.Show("Title", "Caption", ref value));
			Assert.Equal("new", value);
			using (Answer(DialogResult.Cancel, form => form.Controls.Find("txtResponse", false)[0].Text = "other"))
				Assert.Equal(DialogResult.Cancel, InputBox.Show("Title", "Caption", ref value));
			// Cancel leaves the earlier "new" in place even though "other" was typed.
			Assert.Equal("new", value);

			string[] choices = { "Restrict to Owner", "Inherit from Folder" };
			using (Answer(DialogResult.OK, form => ((ComboBox)form.Controls.Find("cmbResponse", false)[0]).SelectedIndex = 1))
				InputBox.Show(choices, "Permission", ref value);
			Assert.Equal("Inherit from Folder", value);
			// Text that is no choice gives "".
			value = "Anyone";
			// The default answerer closes with OK without touching the combo box.
			using (new ModalAnswerer())
				InputBox.Show(choices, "Permission", ref value);
			Assert.Equal("", value);
		}

		[Fact]
		public void L7_StatusWindowShowsItsMessageSizedToTheText()
		{
			using (ModalAnswerer answerer = new ModalAnswerer())
			using (frmStatus status = new frmStatus("Batch moved.", "Status"))
			{
				status.ShowDialog();
				// Seen[0] is the title followed by each control's text, each after a newline.
				Assert.StartsWith("Status\n", answerer.Seen[0]);
				Assert.Contains("\nBatch moved.", answerer.Seen[0]);
			}
			using (frmStatus shortText = new frmStatus("OK"))
			using (frmStatus longText = new frmStatus(new string('x', 400)))
			{
				Assert.Equal(120, shortText.Controls.Find("textBox1", false)[0].Width);
				// The 400-character message gives a box wider than the 120 used for "OK" but no
				// wider than 350.
				Assert.InRange(longText.Controls.Find("textBox1", false)[0].Width, 121, 350);
				Assert.True(longText.Height > shortText.Height);
			}
		}
	}
}
