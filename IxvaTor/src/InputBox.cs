/*
 * Prompts the user for one string in a modal dialog and hands it back through a ref parameter.
 * Each static Show overload builds the form with one of two private constructors. One constructor
 * shows a free-text box and the other a drop-down list, hiding the control it does not use. Show
 * then runs ShowDialog and disposes the form. Only an OK result overwrites the caller's string;
 * Cancel, including Escape through CancelButton, leaves it unchanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxvaTor
{
	public class InputBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.TextBox txtResponse;
		private System.Windows.Forms.ComboBox cmbResponse;
		private System.ComponentModel.Container components = null;

		private InputBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private InputBox(string title, string caption, string defaultValue) : this()
		{
			this.Text = title;
			label1.Text = caption;
			txtResponse.Text = defaultValue;
			txtResponse.Focus();
			cmbResponse.Visible = false;
		}

		/// <summary>
		/// The window title keeps the designer text here, and defaultValue is not applied in this
		/// constructor; the list Show overload sets the combo text after construction.
		/// </summary>
		private InputBox(string[] values, string caption, string defaultValue) : this()
		{
			for  (int i=0; i<values.Length; i++) {
				cmbResponse.Items.Add(values[i]);
			}
			label1.Text = caption;
			cmbResponse.Focus();
			txtResponse.Visible = false;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if( components != null ) {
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
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtResponse = new System.Windows.Forms.TextBox();
			this.cmbResponse = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cmdOK
			// 
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(228, 8);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(62, 20);
			this.cmdOK.TabIndex = 3;
			this.cmdOK.Text = "Save";
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(228, 36);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(62, 20);
			this.cmdCancel.TabIndex = 4;
			this.cmdCancel.Text = "Cancel";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(206, 52);
			this.label1.TabIndex = 2;
			this.label1.Text = "label1";
			// 
			// txtResponse
			// 
			this.txtResponse.Location = new System.Drawing.Point(8, 68);
			this.txtResponse.Name = "txtResponse";
			this.txtResponse.Size = new System.Drawing.Size(280, 20);
			this.txtResponse.TabIndex = 1;
			this.txtResponse.Text = "";
			// 
			// cmbResponse
			// 
			this.cmbResponse.Location = new System.Drawing.Point(4, 68);
			this.cmbResponse.Name = "cmbResponse";
			this.cmbResponse.Size = new System.Drawing.Size(280, 21);
			this.cmbResponse.TabIndex = 5;
			// 
			// InputBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(299, 99);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.cmdCancel,
																		  this.cmdOK,
																		  this.txtResponse,
																		  this.cmbResponse});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "InputBox";
			this.Load += new System.EventHandler(this.InputBox_Load);
			this.Closed += new System.EventHandler(this.InputBox_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		public static DialogResult Show(string title, string caption, ref string defaultValue) 
		{
			using(InputBox ib = new InputBox(title, caption, defaultValue))
			{
				DialogResult dr = ib.ShowDialog();
				if (dr == DialogResult.OK) 
				{
					defaultValue = ib.txtResponse.Text;
				}
				return dr;
			}
		}

		public static DialogResult Show(string[] values, string caption, ref string defaultValue)
		{
			using(InputBox ib = new InputBox(values, caption, defaultValue))
			{
				ib.cmbResponse.Text = defaultValue;
				DialogResult dr = ib.ShowDialog();
				if (dr == DialogResult.OK) 
				{
					// On OK the result comes from the selected item only, so text typed into the
					// combo without picking an item yields an empty string.
					if (ib.cmbResponse.SelectedIndex == -1)
					{
						defaultValue = "";
					}
					else 
					{
						defaultValue = ib.cmbResponse.Items[ib.cmbResponse.SelectedIndex].ToString();
					}
				}
				return dr;
			}
		}


		private void InputBox_Closed(object sender, System.EventArgs e)
		{
		
		}

		private void InputBox_Load(object sender, System.EventArgs e)
		{
		
		}



	}

}
