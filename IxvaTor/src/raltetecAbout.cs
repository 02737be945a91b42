/*
 * Shows an about dialog. The designer code lays out an icon box, title and version labels, a
 * read-only scrolling text box and a Close button. The Load handler then fills in the title, the
 * version and a fixed description. The Close button is also the AcceptButton, so Enter closes the
 * form as well.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxvaTor
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	public class raltetecAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtAbout;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public raltetecAbout()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.txtAbout = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// txtAbout
			// 
			this.txtAbout.Location = new System.Drawing.Point(12, 76);
			this.txtAbout.Multiline = true;
			this.txtAbout.Name = "txtAbout";
			this.txtAbout.ReadOnly = true;
			this.txtAbout.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAbout.Size = new System.Drawing.Size(312, 220);
			this.txtAbout.TabIndex = 10;
			this.txtAbout.Text = "";
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(140, 308);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(64, 23);
			this.cmdOK.TabIndex = 9;
			this.cmdOK.Text = "Close";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(76, 40);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(248, 23);
			this.lblVersion.TabIndex = 8;
			this.lblVersion.Text = "Version";
			// 
			// lblTitle
			// 
			this.lblTitle.Location = new System.Drawing.Point(76, 16);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(248, 23);
			this.lblTitle.TabIndex = 7;
			this.lblTitle.Text = "Application Title";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(16, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(44, 48);
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			// 
			// raltetecAbout
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(340, 345);
			this.Controls.Add(this.txtAbout);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.pictureBox1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "raltetecAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RalraVio Content Intake Library - About";
			this.Load += new System.EventHandler(this.frmAbout_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Runs when the form first loads and replaces the placeholder texts set by the designer.
		/// </summary>
		private void frmAbout_Load(object sender, System.EventArgs e)
		{

			this.lblTitle.Text = "RalraVio Content Intake Library " ;
			// ProductVersion is read from the assembly's version attributes, so the label follows
			// the build version without any change here.
			this.lblVersion.Text = "Version " + Application.ProductVersion;

			this.txtAbout.Text = "RalraVio Content Library is designed to \r\n" +
				"facilitate loading of content on a local PC file system to \r\n" + 
				"your Docushare server.\r\n\r\n" + 
				"Supports Docushare v6.0 Content Intake Manager.\r" +
				"\r\n" +
				"Copyright (c) 2008 by RalraVio\r\n" +
				"http://www.ralravio.example\r\n\r\n";
			// Puts the caret before the first character of the description.
			this.txtAbout.SelectionStart = 0;
		}
	}
}
