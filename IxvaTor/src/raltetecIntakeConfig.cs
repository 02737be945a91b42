/*
 * Shows a dialog for editing and saving an XML file that holds producer contact details, content
 * intake server settings, a source directory and two numeric attributes. Loading reads the file,
 * by default from a per-user application data folder seeded from a copy beside the executable, and
 * walks its element tree to fill the controls and a set of cached string fields. Saving checks
 * that six text fields are filled, writes the whole file again from the controls, clears the dirty
 * flag and marks the file as unloaded. Each property getter loads lazily on first use and throws
 * if loading did not succeed. Most members share the state held in strConfigFile, fileIsLoaded and
 * bDirty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace IxvaTor
{
	/// <summary>
	/// Serves two roles: a modal editor when shown, and a lazy reader of the same file through its
	/// public properties when only the getters are used.
	/// </summary>
	public class raltetecIntakeConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NumericUpDown num_MaxVersions;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdSave;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtProducerPhone;
		private System.Windows.Forms.TextBox txtProducerEmail;
		private System.Windows.Forms.TextBox txtProducerName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ComboBox cmbContentIntakePermissions;
		private System.Windows.Forms.TextBox txtContentIntakeDirectory;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtContentIntakeName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label num_ExpirationYears_label;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown num_ExpirationYears;
		private System.Windows.Forms.TextBox txtContentIntakeCustomPermission;
		private System.Windows.Forms.Label lblCustom;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtContentIntakeSourceDir;
		private System.Windows.Forms.Button cmdTargetDir;
		private System.Windows.Forms.Button cmdSourceDir;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		/// <summary>
		/// Path of the configuration file; null until load_config derives the default per-user
		/// location.
		/// </summary>
		private string strConfigFile;
		/// <summary>
		/// Cached values filled only by treeWalkXML from the file's text, so they reflect the file
		/// as last loaded, not unsaved edits in the controls.
		/// </summary>
		private string Producer_Name;
		private string Producer_Email;
		private string Producer_Phone;
		private string Docushare_Content_Intake_Name;
		private string Source_Directory;
		private string Target_Directory;
		private string Permission_Type;
		private string Custom_Permission_Type;
		/// <summary>
		/// Kept as strings exactly as read; the int properties convert them on each read.
		/// </summary>
		private string attr_Max_Versions;
		private string attr_Expiration_Years;
		/// <summary>
		/// Set by every control change handler and cleared after a successful load or save; exposed
		/// through pIsDirty.
		/// </summary>
		private bool bDirty;
		/// <summary>
		/// Guards every property getter: while false, a getter first calls load_config and throws
		/// if this is still false afterwards.
		/// </summary>
		private bool fileIsLoaded;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// ------------------------------------------------------
		//
		// Constructor 1
		//
		// ------------------------------------------------------
		public raltetecIntakeConfig(string userSpecifiedConfigFile)
		{
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// load_config combines CompanyName and ProductName into the default folder path, so
			// both are checked up front before any loading can happen.
			if ((Application.CompanyName == null) || (Application.CompanyName.Length == 0))
			{
				throw new System.ApplicationException("Build error: CompanyName is empty");
			}

			if ((Application.ProductName == null) || (Application.ProductName.Length == 0))
			{
				throw new System.ApplicationException("Build error: ProductName is empty");
			}
			// The file is not read here; it is read on the first property read or when the form's
			// Load event fires.
			strConfigFile = userSpecifiedConfigFile;
			fileIsLoaded = false;
			bDirty = false;

			Producer_Name = "";
			Producer_Email = "";
			Producer_Phone = "";

			Docushare_Content_Intake_Name = "";
			Source_Directory = "";
			Target_Directory = "";
			Permission_Type = "";
			Custom_Permission_Type = "";
			attr_Max_Versions = "";
			attr_Expiration_Years = "";
		}

		// ------------------------------------------------------
		//
		// Constructor 2
		//
		// ------------------------------------------------------
		public raltetecIntakeConfig()
		{
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if ((Application.CompanyName == null) || (Application.CompanyName.Length == 0))
			{
				throw new System.ApplicationException("Build error: CompanyName is empty");
			}

			if ((Application.ProductName == null) || (Application.ProductName.Length == 0))
			{
				throw new System.ApplicationException("Build error: ProductName is empty");
			}
			// A null path makes load_config derive the default file location under the user's
			// application data folder.
			strConfigFile = null;
			fileIsLoaded = false;
			bDirty = false;

			Producer_Name = "";
			Producer_Email = "";
			Producer_Phone = "";

			Docushare_Content_Intake_Name = "";
			Source_Directory = "";
			Target_Directory = "";
			Permission_Type = "";
			Custom_Permission_Type = "";
			attr_Max_Versions = "";
			attr_Expiration_Years = "";
		}

		// ------------------------------------------------------
		//
		//		dispose
		//
		// ------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			// Components are disposed only on an explicit Dispose call, not when the finalizer
			// runs.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// ------------------------------------------------------
		//
		// InitializeComponent
		//
		// ------------------------------------------------------
		private void InitializeComponent()
		{
			this.cmdSave = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtProducerPhone = new System.Windows.Forms.TextBox();
			this.txtProducerEmail = new System.Windows.Forms.TextBox();
			this.txtProducerName = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.cmdTargetDir = new System.Windows.Forms.Button();
			this.cmdSourceDir = new System.Windows.Forms.Button();
			this.txtContentIntakeSourceDir = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lblCustom = new System.Windows.Forms.Label();
			this.txtContentIntakeCustomPermission = new System.Windows.Forms.TextBox();
			this.cmbContentIntakePermissions = new System.Windows.Forms.ComboBox();
			this.txtContentIntakeDirectory = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtContentIntakeName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.num_ExpirationYears = new System.Windows.Forms.NumericUpDown();
			this.num_MaxVersions = new System.Windows.Forms.NumericUpDown();
			this.num_ExpirationYears_label = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.num_ExpirationYears)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_MaxVersions)).BeginInit();
			this.SuspendLayout();
			// 
			// cmdSave
			// 
			this.cmdSave.Location = new System.Drawing.Point(96, 369);
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.Size = new System.Drawing.Size(64, 32);
			this.cmdSave.TabIndex = 17;
			this.cmdSave.Text = "Save";
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(256, 369);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(64, 32);
			this.cmdCancel.TabIndex = 18;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.txtProducerPhone);
			this.groupBox2.Controls.Add(this.txtProducerEmail);
			this.groupBox2.Controls.Add(this.txtProducerName);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Location = new System.Drawing.Point(8, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(416, 108);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "General Information";
			// 
			// txtProducerPhone
			// 
			this.txtProducerPhone.Location = new System.Drawing.Point(116, 76);
			this.txtProducerPhone.Name = "txtProducerPhone";
			this.txtProducerPhone.Size = new System.Drawing.Size(288, 20);
			this.txtProducerPhone.TabIndex = 3;
			this.txtProducerPhone.TextChanged += new System.EventHandler(this.txtProducerPhone_TextChanged);
			// 
			// txtProducerEmail
			// 
			this.txtProducerEmail.Location = new System.Drawing.Point(116, 48);
			this.txtProducerEmail.Name = "txtProducerEmail";
			this.txtProducerEmail.Size = new System.Drawing.Size(288, 20);
			this.txtProducerEmail.TabIndex = 2;
			this.txtProducerEmail.TextChanged += new System.EventHandler(this.txtProducerEmail_TextChanged);
			// 
			// txtProducerName
			// 
			this.txtProducerName.Location = new System.Drawing.Point(116, 20);
			this.txtProducerName.Name = "txtProducerName";
			this.txtProducerName.Size = new System.Drawing.Size(288, 20);
			this.txtProducerName.TabIndex = 1;
			this.txtProducerName.TextChanged += new System.EventHandler(this.txtProducerName_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 79);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(92, 20);
			this.label3.TabIndex = 7;
			this.label3.Text = "Producer Phone:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 51);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(92, 20);
			this.label2.TabIndex = 6;
			this.label2.Text = "Producer Email:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 20);
			this.label1.TabIndex = 5;
			this.label1.Text = "Name:";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.cmdTargetDir);
			this.groupBox3.Controls.Add(this.cmdSourceDir);
			this.groupBox3.Controls.Add(this.txtContentIntakeSourceDir);
			this.groupBox3.Controls.Add(this.label8);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.lblCustom);
			this.groupBox3.Controls.Add(this.txtContentIntakeCustomPermission);
			this.groupBox3.Controls.Add(this.cmbContentIntakePermissions);
			this.groupBox3.Controls.Add(this.txtContentIntakeDirectory);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.txtContentIntakeName);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Location = new System.Drawing.Point(8, 132);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(416, 164);
			this.groupBox3.TabIndex = 7;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Docushare Content Intake Configuration";
			// 
			// cmdTargetDir
			// 
			this.cmdTargetDir.Location = new System.Drawing.Point(380, 76);
			this.cmdTargetDir.Name = "cmdTargetDir";
			this.cmdTargetDir.Size = new System.Drawing.Size(24, 20);
			this.cmdTargetDir.TabIndex = 8;
			this.cmdTargetDir.Text = "...";
			this.cmdTargetDir.Click += new System.EventHandler(this.cmdTargetDir_Click);
			// 
			// cmdSourceDir
			// 
			this.cmdSourceDir.Location = new System.Drawing.Point(380, 48);
			this.cmdSourceDir.Name = "cmdSourceDir";
			this.cmdSourceDir.Size = new System.Drawing.Size(24, 20);
			this.cmdSourceDir.TabIndex = 6;
			this.cmdSourceDir.Text = "...";
			this.cmdSourceDir.Click += new System.EventHandler(this.cmdSourceDir_Click);
			// 
			// txtContentIntakeSourceDir
			// 
			this.txtContentIntakeSourceDir.Location = new System.Drawing.Point(116, 48);
			this.txtContentIntakeSourceDir.Name = "txtContentIntakeSourceDir";
			this.txtContentIntakeSourceDir.Size = new System.Drawing.Size(260, 20);
			this.txtContentIntakeSourceDir.TabIndex = 5;
			this.txtContentIntakeSourceDir.TextChanged += new System.EventHandler(this.txtContentIntakeSourceDir_TextChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(12, 52);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(96, 20);
			this.label8.TabIndex = 17;
			this.label8.Text = "Source Directory:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(12, 107);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(96, 20);
			this.label6.TabIndex = 16;
			this.label6.Text = "Permission Type:";
			// 
			// lblCustom
			// 
			this.lblCustom.Location = new System.Drawing.Point(54, 135);
			this.lblCustom.Name = "lblCustom";
			this.lblCustom.Size = new System.Drawing.Size(56, 16);
			this.lblCustom.TabIndex = 15;
			this.lblCustom.Text = "Custom:";
			this.lblCustom.Visible = false;
			// 
			// txtContentIntakeCustomPermission
			// 
			this.txtContentIntakeCustomPermission.Enabled = false;
			this.txtContentIntakeCustomPermission.Location = new System.Drawing.Point(116, 132);
			this.txtContentIntakeCustomPermission.Name = "txtContentIntakeCustomPermission";
			this.txtContentIntakeCustomPermission.Size = new System.Drawing.Size(260, 20);
			this.txtContentIntakeCustomPermission.TabIndex = 14;
			this.txtContentIntakeCustomPermission.Visible = false;
			this.txtContentIntakeCustomPermission.TextChanged += new System.EventHandler(this.txtContentIntakeCustomPermission_TextChanged);
			// 
			// cmbContentIntakePermissions
			// 
			this.cmbContentIntakePermissions.ItemHeight = 13;
			this.cmbContentIntakePermissions.Items.AddRange(new object[] {
																			 "Restrict to Owner",
																			 "Inherit from Folder"});
			this.cmbContentIntakePermissions.Location = new System.Drawing.Point(116, 104);
			this.cmbContentIntakePermissions.Name = "cmbContentIntakePermissions";
			this.cmbContentIntakePermissions.Size = new System.Drawing.Size(140, 21);
			this.cmbContentIntakePermissions.TabIndex = 13;
			this.cmbContentIntakePermissions.TextChanged += new System.EventHandler(this.cmbContentIntakePermissions_TextChanged);
			// 
			// txtContentIntakeDirectory
			// 
			this.txtContentIntakeDirectory.Location = new System.Drawing.Point(116, 76);
			this.txtContentIntakeDirectory.Name = "txtContentIntakeDirectory";
			this.txtContentIntakeDirectory.Size = new System.Drawing.Size(260, 20);
			this.txtContentIntakeDirectory.TabIndex = 7;
			this.txtContentIntakeDirectory.TextChanged += new System.EventHandler(this.txtContentIntakeDirectory_TextChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(12, 80);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 20);
			this.label5.TabIndex = 11;
			this.label5.Text = "Target Directory:";
			// 
			// txtContentIntakeName
			// 
			this.txtContentIntakeName.Location = new System.Drawing.Point(116, 20);
			this.txtContentIntakeName.Name = "txtContentIntakeName";
			this.txtContentIntakeName.Size = new System.Drawing.Size(260, 20);
			this.txtContentIntakeName.TabIndex = 4;
			this.txtContentIntakeName.TextChanged += new System.EventHandler(this.txtContentIntakeName_TextChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 23);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 20);
			this.label4.TabIndex = 9;
			this.label4.Text = "Name:";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.num_ExpirationYears);
			this.groupBox4.Controls.Add(this.num_MaxVersions);
			this.groupBox4.Controls.Add(this.num_ExpirationYears_label);
			this.groupBox4.Controls.Add(this.label7);
			this.groupBox4.Location = new System.Drawing.Point(8, 308);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(416, 52);
			this.groupBox4.TabIndex = 9;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Attributes:";
			// 
			// num_ExpirationYears
			// 
			this.num_ExpirationYears.Location = new System.Drawing.Point(292, 24);
			this.num_ExpirationYears.Name = "num_ExpirationYears";
			this.num_ExpirationYears.Size = new System.Drawing.Size(48, 20);
			this.num_ExpirationYears.TabIndex = 16;
			this.num_ExpirationYears.ValueChanged += new System.EventHandler(this.num_ExpirationYears_ValueChanged);
			// 
			// num_MaxVersions
			// 
			this.num_MaxVersions.Location = new System.Drawing.Point(92, 24);
			this.num_MaxVersions.Name = "num_MaxVersions";
			this.num_MaxVersions.Size = new System.Drawing.Size(48, 20);
			this.num_MaxVersions.TabIndex = 15;
			this.num_MaxVersions.ValueChanged += new System.EventHandler(this.num_MaxVersions_ValueChanged);
			// 
			// num_ExpirationYears_label
			// 
			this.num_ExpirationYears_label.Location = new System.Drawing.Point(204, 24);
			this.num_ExpirationYears_label.Name = "num_ExpirationYears_label";
			this.num_ExpirationYears_label.Size = new System.Drawing.Size(92, 16);
			this.num_ExpirationYears_label.TabIndex = 17;
			this.num_ExpirationYears_label.Text = "Expiration Years:";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(12, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(76, 16);
			this.label7.TabIndex = 16;
			this.label7.Text = "Max Versions:";
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 410);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(432, 20);
			this.statusBar1.TabIndex = 10;
			this.statusBar1.Text = "statusBar1";
			// 
			// raltetecIntakeConfig
			// 
			this.AcceptButton = this.cmdSave;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(432, 430);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdSave);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "raltetecIntakeConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Content Intake Configuration";
			this.Load += new System.EventHandler(this.raltetecIntakeConfig_Load);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.num_ExpirationYears)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_MaxVersions)).EndInit();
			this.ResumeLayout(false);

		}

		// ------------------------------------------------------
		//
		//	Code: txtProducerName_TextChanged
		//
		// ------------------------------------------------------
		private void txtProducerName_TextChanged(object sender, System.EventArgs e)
		{
			// Each edit handler only raises the dirty flag. load_config assigns control text,
			// which also fires these handlers, so it resets the flag after the tree walk finishes.
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: txtProducerEmail_TextChanged
		//
		// ------------------------------------------------------
		private void txtProducerEmail_TextChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: txtProducerPhone_TextChanged
		//
		// ------------------------------------------------------
		private void txtProducerPhone_TextChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: txtContentIntakeName_TextChanged
		//
		// ------------------------------------------------------
		private void txtContentIntakeName_TextChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: num_MaxVersions_ValueChanged
		//
		// ------------------------------------------------------
		private void num_MaxVersions_ValueChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: num_ExpirationYears_ValueChanged
		//
		// ------------------------------------------------------
		private void num_ExpirationYears_ValueChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: txtContentIntakeDirectory_TextChanged
		//
		// ------------------------------------------------------
		private void txtContentIntakeDirectory_TextChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: cmbContentIntakePermissions_TextChanged
		//
		// ------------------------------------------------------
		private void cmbContentIntakePermissions_TextChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: txtContentIntakeCustomPermission_TextChanged
		//
		// ------------------------------------------------------
		private void txtContentIntakeCustomPermission_TextChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}
		
		// ------------------------------------------------------
		//
		//	Code: txtContentIntakeSourceDir_TextChanged
		//
		// ------------------------------------------------------
		private void txtContentIntakeSourceDir_TextChanged(object sender, System.EventArgs e)
		{
			this.setDirtyFlag();
		}

		// ------------------------------------------------------
		//
		//	Code: cmdSave_Click
		//
		// ------------------------------------------------------
		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			// Save configuration file
			//
			if(save_config(strConfigFile))
			{
				// The form closes only when the save succeeded; on failure it stays open with the
				// user's entries intact.
				this.Close();
				base.Dispose();
			}
		}
		
		// ------------------------------------------------------
		//
		//	Internal Method: setDirtyFlag
		//
		// ------------------------------------------------------
		private void setDirtyFlag()
		{
			bDirty = true;
		}

		// ------------------------------------------------------
		//
		//	Internal Method: clearDirtyFlag
		//
		// ------------------------------------------------------
		private void clearDirtyFlag()
		{
			bDirty = false;
		}

		// ------------------------------------------------------
		//
		//	External Method: checkConfiguration
		//
		// ------------------------------------------------------
		public bool checkConfiguration()
		{
			// Validate certain fields are present
			//
			if(txtContentIntakeDirectory.Text.Length == 0)
			{
				// Checks six text fields in turn and returns false at the first empty one. The
				// permission combo, custom permission and numeric fields are not checked.
				return false;
			}
			if(txtContentIntakeName.Text.Length == 0)
			{
				return false;
			}
			if(txtContentIntakeSourceDir.Text.Length == 0)
			{
				return false;
			}
			if(txtProducerEmail.Text.Length == 0)
			{
				return false;
			}
			if(txtProducerName.Text.Length == 0)
			{
				return false;
			}
			if(txtProducerPhone.Text.Length == 0)
			{
				return false;
			}
			return true;
		}

		// ------------------------------------------------------
		//
		//	Internal Method: save_config
		//
		// ------------------------------------------------------
		private bool save_config(string config_file)
		{
			// Validate certain fields are present
			//
			if(checkConfiguration() == false)
			{
				// Missing fields - notify user
				//
				frmStatus f = new frmStatus("All Content Intake configuration values must be specified.");
				// The message is shown modally and the file is left untouched.
				f.ShowDialog();
				f.Dispose();
				return false;
			}

			// Every return path below resets the cursor to the default before leaving.
			this.Cursor = Cursors.WaitCursor;
			FileStream fStream = null;
			try
			{
				// A null filename makes Trim throw inside the try, and the exception message is
				// then shown through the catch block's status dialog.
				if(config_file.Trim().Equals(""))
				{
					MessageBox.Show(this, "Configuration Filename must be specified");
					this.Cursor = Cursors.Default;
					return false;
				}

				// Create and write configuration file
				//
				fStream = new FileStream(config_file, FileMode.Create, FileAccess.Write, FileShare.Read);
				// StreamWriter defaults to UTF-8, which matches the XML default encoding, since
				// the declaration below names no encoding.
				StreamWriter sWriter = new StreamWriter(fStream);

				sWriter.WriteLine("<?xml version='1.0'?>");
				sWriter.WriteLine("<content_intake_config>");
				sWriter.WriteLine("  <producer>");
				// Escape turns markup characters into entities so that user text cannot break the
				// document; for example "A & B" is written as "A &amp; B".
				sWriter.WriteLine("    <producer_name>" + System.Security.SecurityElement.Escape(txtProducerName.Text) + "</producer_name>");
				sWriter.WriteLine("    <producer_email>" + System.Security.SecurityElement.Escape(txtProducerEmail.Text) + "</producer_email>");
				sWriter.WriteLine("    <producer_phone>" + System.Security.SecurityElement.Escape(txtProducerPhone.Text) + "</producer_phone>");
				sWriter.WriteLine("  </producer>");
				sWriter.WriteLine("  <config>");
				// Element names here must match the case labels in treeWalkXML; the loader matches
				// by name, so their order in the file does not matter.
				sWriter.WriteLine("    <server_intake_directory>" + System.Security.SecurityElement.Escape(txtContentIntakeDirectory.Text) + "</server_intake_directory>");
				sWriter.WriteLine("    <server_intake_name>" + System.Security.SecurityElement.Escape(txtContentIntakeName.Text) + "</server_intake_name>");
				sWriter.WriteLine("    <server_intake_permission>" + System.Security.SecurityElement.Escape(cmbContentIntakePermissions.Text) + "</server_intake_permission>");
				sWriter.WriteLine("    <server_intake_permission_custom>" + System.Security.SecurityElement.Escape(txtContentIntakeCustomPermission.Text) + "</server_intake_permission_custom>");
				sWriter.WriteLine("    <client_source_dir>" + System.Security.SecurityElement.Escape(txtContentIntakeSourceDir.Text) + "</client_source_dir>");
				sWriter.WriteLine("  </config>");
				sWriter.WriteLine("  <attrs>");
				// The numeric fields are written as the controls' display text without escaping;
				// the loader reads them back into the same controls and cached strings.
				sWriter.WriteLine("    <expiration_years>" + num_ExpirationYears.Text + "</expiration_years>");
				sWriter.WriteLine("    <max_versions>" + num_MaxVersions.Text + "</max_versions>");
				sWriter.WriteLine("  </attrs>");
				sWriter.WriteLine("</content_intake_config>");
				// Closing the writer flushes its buffered text to the stream before the stream
				// itself is closed.
				sWriter.Close();
				fStream.Close();

				sWriter = null;
				fStream = null;
				// The dirty flag is cleared only after both writers have closed without an
				// exception. The next property read loads what was written.
				bDirty = false;
				fileIsLoaded = false;
			}
			catch(Exception ex)
			{
				// The file is released, so that Save can be tried again.
				if(fStream != null)
				{
					// Any IOException from this cleanup is ignored so that the original error is
					// still the one reported.
					try { fStream.Dispose(); } catch(IOException) { }
				}
				// Shows the message of whichever step failed, from the file open to the final
				// close.
				frmStatus f = new frmStatus(ex.Message);
				f.ShowDialog();
				f.Dispose();
				this.Cursor = Cursors.Default;
				return false;
			}

			this.Cursor = Cursors.Default;
			return true;
		}

		// ------------------------------------------------------
		//
		//	External Method: load_config
		//
		// ------------------------------------------------------
		public void load_config(string config_file)
		{
			// Locate configuration file
			//
			if(config_file == null)
			{
				// Derive location from Application specification
				//
				string AppFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.CompanyName, Application.ProductName);
				// The folder is created even when no file exists yet, so a later save to this path
				// can succeed.
				if(System.IO.Directory.Exists(AppFolder) == false)
				{
					System.IO.Directory.CreateDirectory(AppFolder);
				}

				// The default file name is fixed; only the folder depends on the user and the
				// application.
				strConfigFile = System.IO.Path.Combine(AppFolder, "RALTETECIntake.xml");
				if(System.IO.File.Exists(strConfigFile) == false)
				{
					// Seeds the per-user file from the copy in the executable's folder. This
					// happens only when the per-user file is missing, so an existing per-user file
					// is never overwritten.
					string defaultConfigFile = System.IO.Path.Combine(Application.StartupPath, "RALTETECIntake.xml");
					if(System.IO.File.Exists(defaultConfigFile) == true)
					{
						System.IO.File.Copy(defaultConfigFile, strConfigFile);
					}
				}
			}
			else
			{
				// An explicit path is used as given, and no default copy is seeded for it.
				strConfigFile = config_file;
			}
			if((strConfigFile == null)||(strConfigFile.Length == 0))
			{
				MessageBox.Show("Content Intake Configuration file not specified.");
				return;
			}
			// On either early return fileIsLoaded is not set, so any property getter that
			// triggered this load then throws.
			if(System.IO.File.Exists(strConfigFile) == false)
			{
				MessageBox.Show("Content Intake Configuration file does not exist: " + strConfigFile);
				return;
			}

			this.Cursor = Cursors.WaitCursor;
			try
			{
				// Load Configuration from XML-formatted file
				//
				XmlDocument configDoc = new XmlDocument();
				// With no resolver, the document's external references are not fetched while
				// loading.
				configDoc.XmlResolver = null;
				configDoc.Load(strConfigFile);
	
				// Walk the configuration XML tree
				//
				treeWalkXML(configDoc.DocumentElement, null);
	
				// Remove dirty-flag
				//
				bDirty = false;

				configDoc = null;
				// Set only after parsing and the tree walk both complete; if either throws, the
				// catch shows the message and the flag keeps its earlier value.
				fileIsLoaded = true;
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, ex.Message);
			}
			this.Cursor = Cursors.Default;
		}

		// ------------------------------------------------------
		//
		//	Code: treeWalkXML
		//
		// ------------------------------------------------------
		private TreeNode treeWalkXML(XmlNode n, TreeNode parentNode)
		{
			// Visits every node depth-first in document order. Each known leaf element copies its
			// trimmed text into its control and cached field, and the container elements match a
			// case that does nothing.
			TreeNode myTreeNode = parentNode;

			if (n.NodeType == XmlNodeType.Element)
			{
				switch(n.Name)
				{
					case "content_intake_config":
					{
						break;
					}
					case "producer":
					{
						break;
					}
					case "config":
					{
						break;
					}
					case "client_use_csv":
					{
						break;
					}
					case "attrs":
					{
						break;
					}
					case "producer_name":
					{
						// Trim removes the indentation and line breaks the save routine writes
						// around values.
						txtProducerName.Text = n.InnerText.Trim();
						Producer_Name = txtProducerName.Text;
						break;
					}
					case "producer_email":
					{
						txtProducerEmail.Text = n.InnerText.Trim();
						Producer_Email = txtProducerEmail.Text;
						break;
					}
					case "producer_phone":
					{
						txtProducerPhone.Text = n.InnerText.Trim();
						Producer_Phone = txtProducerPhone.Text;
						break;
					}
					case "server_intake_directory":
					{
						txtContentIntakeDirectory.Text = n.InnerText.Trim();
						Target_Directory = txtContentIntakeDirectory.Text;
						break;
					}
					case "server_intake_name":
					{
						txtContentIntakeName.Text = n.InnerText.Trim();
						Docushare_Content_Intake_Name = txtContentIntakeName.Text;
						break;
					}
					case "server_intake_permission":
					{
						// The combo box accepts text that is not one of its two items, so any
						// stored permission string is shown as read.
						cmbContentIntakePermissions.Text = n.InnerText.Trim();
						Permission_Type = n.InnerText.Trim();
						break;
					}
					case "server_intake_permission_custom":
					{
						txtContentIntakeCustomPermission.Text = n.InnerText.Trim();
						Custom_Permission_Type = txtContentIntakeCustomPermission.Text;
						break;
					}
					case "client_source_dir":
					{
						txtContentIntakeSourceDir.Text = n.InnerText.Trim();
						Source_Directory = txtContentIntakeSourceDir.Text;
						break;
					}
					case "expiration_years":
					{
						num_ExpirationYears.Text = n.InnerText.Trim();
						// The cached value is taken from the XML text, not from the control, so
						// pExpirationYears converts exactly what the file holds.
						attr_Expiration_Years = n.InnerText.Trim();
						break;
					}
					case "max_versions":
					{
						num_MaxVersions.Text = n.InnerText.Trim();
						attr_Max_Versions = n.InnerText.Trim();
						break;
					}
					default:
					{
						// Elements with unrecognised names are only written to the console; their
						// children are still walked below.
						Console.WriteLine(n.Name + "=" + n.InnerText);
						break;
					}
				}
			}

			// Recursively descend the children of current node
			//
			if(n.HasChildNodes)
			{
				// Child text nodes are also passed down; they fail the element check and have no
				// children, so they do nothing.
				foreach (XmlNode n1 in n)
				{
					myTreeNode = treeWalkXML(n1, parentNode);
				}
			}
			// The value returned is always the parentNode argument passed in; load_config passes
			// null and ignores the result.
			return myTreeNode;
		}

		// ------------------------------------------------------
		//
		//	External Method: setConfiguration
		//
		// ------------------------------------------------------
		public void setConfiguration(string cfgFile)
		{
			// Only records the path; the next property read or the form's Load event reads the new
			// file.
			strConfigFile = cfgFile;
			fileIsLoaded = false;
		}

		// ------------------------------------------------------
		//
		//	public Property: pConfigFile
		//
		// ------------------------------------------------------
		public string pConfigFile
		{
			get 
			{
				// Each getter follows the same two steps: load if needed, then throw if the load
				// failed, so a caller never gets an empty default value in place of a failed load.
				if(fileIsLoaded == false)
				{
					// When strConfigFile is null, this call derives the default location and
					// stores it, so the path returned below is the derived one.
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return strConfigFile;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pProducerName
		//
		// ------------------------------------------------------
		public string pProducerName
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Producer_Name;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pProducerEmail
		//
		// ------------------------------------------------------
		public string pProducerEmail
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Producer_Email;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pProducerPhone
		//
		// ------------------------------------------------------
		public string pProducerPhone
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Producer_Phone;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pContentIntakeName
		//
		// ------------------------------------------------------
		public string pContentIntakeName
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Docushare_Content_Intake_Name;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pSourceDirectory
		//
		// ------------------------------------------------------
		public string pSourceDirectory
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Source_Directory;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pContentIntakeTargetDirectory
		//
		// ------------------------------------------------------
		public string pContentIntakeTargetDirectory
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Target_Directory;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pPermissionType
		//
		// ------------------------------------------------------
		public string pPermissionType
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Permission_Type;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pCustomPermissionType
		//
		// ------------------------------------------------------
		public string pCustomPermissionType
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Custom_Permission_Type;
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pMaxVersions
		//
		// ------------------------------------------------------
		public int pMaxVersions
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				// Converts the cached string on each read; "5" gives 5. If the file had no
				// max_versions element the cached value is empty and Convert throws
				// FormatException.
				return Convert.ToInt32(attr_Max_Versions);
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pExpirationYears
		//
		// ------------------------------------------------------
		public int pExpirationYears
		{
			get 
			{
				if(fileIsLoaded == false)
				{
					load_config(strConfigFile);
				}
				if(fileIsLoaded == false)
				{
					throw new ApplicationException("Content Intake Configuration not loaded");
				}
				return Convert.ToInt32(attr_Expiration_Years);
			}
		}

		// ------------------------------------------------------
		//
		//	public Property: pIsDirty
		//
		// ------------------------------------------------------
		public bool pIsDirty
		{
			get 
			{
				// Does not trigger loading; it reports edits made since the last successful load
				// or save.
				return bDirty;
			}
		}

		// ------------------------------------------------------
		//
		// Code: raltetecIntakeConfig_Load
		//
		// ------------------------------------------------------
		private void raltetecIntakeConfig_Load(object sender, System.EventArgs e)
		{
			// Set Form title
			//
			((Form)sender).Text = Application.ProductName + " - Content Intake Configuration";

			// Load
			//
			if(fileIsLoaded == false)
			{
				// Skipped when a getter has already loaded the file, so showing the dialog
				// afterwards does not read the file again or reset the dirty flag a second time.
				load_config(this.strConfigFile);
			}
		}
		
		// ------------------------------------------------------
		//
		// Code: cmdCancel_Click
		//
		// ------------------------------------------------------
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			// Close the form
			//
			this.Close();
			base.Dispose();
		}

		// ------------------------------------------------------
		//
		// Code: cmdSourceDir_Click
		//
		// ------------------------------------------------------
		private void cmdSourceDir_Click(object sender, System.EventArgs e)
		{
			// Select source directory of interest
			//
			folderBrowserDialog1.Description = "Select Source Directory containing files to load to Docushare Content Intake";
			// Browsing is rooted at the desktop and the new-folder button is hidden, so only
			// existing folders can be chosen.
			folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.Desktop;
			folderBrowserDialog1.ShowNewFolderButton = false;
			// The dialog, shared with the target, starts at this field's folder; Cancel keeps it.
			folderBrowserDialog1.SelectedPath = txtContentIntakeSourceDir.Text;
			if(folderBrowserDialog1.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			// An OK result with no path selected clears the field; the required-field check then
			// blocks saving until it is filled again.
			if(folderBrowserDialog1.SelectedPath.Equals(""))
			{
				txtContentIntakeSourceDir.Text = "";
				return;
			}
			txtContentIntakeSourceDir.Text = folderBrowserDialog1.SelectedPath;
		}
		
		// ------------------------------------------------------
		//
		// Code: cmdTargetDir_Click
		//
		// ------------------------------------------------------
		private void cmdTargetDir_Click(object sender, System.EventArgs e)
		{
			// Select watch directory of interest
			//
			folderBrowserDialog1.Description = "Select Docushare Content Intake Watch Directory";
			folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.Desktop;
			folderBrowserDialog1.ShowNewFolderButton = false;
			// Reuses the same dialog as the source button but sets all four properties again
			// before showing it, so nothing carries over from the source selection.
			folderBrowserDialog1.SelectedPath = txtContentIntakeDirectory.Text;
			if(folderBrowserDialog1.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			if(folderBrowserDialog1.SelectedPath.Equals(""))
			{
				txtContentIntakeDirectory.Text = "";
				return;
			}
			txtContentIntakeDirectory.Text = folderBrowserDialog1.SelectedPath;
		}

		// ------------------------------------------------------
		//
		// disableExpirationYears
		//
		// ------------------------------------------------------
		public void disableExpirationYears()
		{
			// Only disables the control; save_config still writes its current value to the file.
			num_ExpirationYears.Enabled = false;
		}
		
		// ------------------------------------------------------
		//
		// isExpirationYearsEnabled
		//
		// ------------------------------------------------------
		public bool isExpirationYearsEnabled()
		{
			// Reports the control's Enabled state, which is changed only through
			// disableExpirationYears and the designer defaults.
			return num_ExpirationYears.Enabled;
		}
	}
}
