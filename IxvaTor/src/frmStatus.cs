/*
 * Shows a message in a fixed dialog whose OK button closes it. Each constructor builds the
 * controls, sets the text and caption (the product name unless a title is given), then calls
 * resizeForm. resizeForm measures the message and resizes the text box, button and form to fit, so
 * the text must be set before it runs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxvaTor
{
	/// <summary>
	/// Adds status form with message to calling program
	/// </summary>
	public class frmStatus : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.ComponentModel.Container components;

		private frmStatus() 
		{
			InitializeComponent();
			this.Text = Application.ProductName;
			resizeForm();
		}


		public frmStatus(string msg) 
		{
			InitializeComponent();
			textBox1.Text = msg;
			this.Text = Application.ProductName;
			resizeForm();
		}

		public frmStatus(string msg, string title) 
		{
			InitializeComponent();
			textBox1.Text = msg;
			this.Text = title;
			resizeForm();
		}


		/// <summary>
		/// Clean up resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(16, 12);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(276, 116);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "";
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(128, 136);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(48, 23);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// vScrollBar1
			// 
			this.vScrollBar1.Location = new System.Drawing.Point(272, 156);
			this.vScrollBar1.Name = "vScrollBar1";
			this.vScrollBar1.TabIndex = 2;
			// 
			// frmStatus
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(302, 167);
			this.Controls.Add(this.vScrollBar1);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmStatus";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Status";
			this.Load += new System.EventHandler(this.Status_Load);
			this.ResumeLayout(false);

		}
		#endregion


		#region Form Methods

		private void Status_Load(object sender, System.EventArgs e)
		{
		
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Resize the form to show full text contents in the contents window
		/// depending on the size of the passed message.
		/// </summary>
		private void resizeForm()
		{
			Graphics g = this.CreateGraphics();
			// The text is measured wrapped at the text box's current width, so the height counts
			// wrapped lines.
			SizeF stringSize = g.MeasureString(textBox1.Text, this.Font, textBox1.Width);
			g.Dispose();
			int newHeight = System.Convert.ToInt32(stringSize.Height + 10);
			int newWidth = System.Convert.ToInt32(stringSize.Width + 30);

			// Padding is added, then the width is clamped to 120..350. For example, a measured
			// width of 50 becomes 80 and then 120.
			if (newWidth < 120) {
				newWidth = 120;
			} else if (newWidth > 350)
			{
				newWidth = 350;
			}
			
			if (stringSize.Height < this.Font.Height -1)
			{
				int oldHeight = textBox1.Height;
					
				textBox1.Width = newWidth;
				// The button moves up by the height difference here, while textBox1.Height still
				// holds the old value.
				cmdOK.Top = cmdOK.Top - (textBox1.Height - newHeight);
				cmdOK.Refresh();

				textBox1.Height = newHeight;
				textBox1.Refresh();
				// The form width adds the text box's left offset on both sides, giving equal
				// margins.
				this.Width = textBox1.Width + textBox1.Left * 2;
				this.Height = this.Height - (oldHeight - newHeight);
				cmdOK.Left = (this.Width - cmdOK.Width) / 2;
				cmdOK.Refresh();
				
			} else {

				int oldHeight = textBox1.Height;
				textBox1.Width = newWidth;
				textBox1.Refresh();
				this.Width = textBox1.Width + textBox1.Left * 2;
				// This branch only shrinks the box. Taller text keeps the designed height and
				// relies on the scroll bars.
				if (newHeight < textBox1.Height) {
					textBox1.Height = newHeight;
					textBox1.Refresh();
					cmdOK.Top = textBox1.Top + newHeight + 10;
					cmdOK.Left = (this.Width - cmdOK.Width) / 2;
					cmdOK.Refresh();
					this.Height = this.Height - (oldHeight - newHeight);
				}
			}
			textBox1.SelectionStart = 0;
		}
		#endregion

	}
}
