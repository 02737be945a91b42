/*
 * Edits and supplies connection settings for a document server, kept in an XML settings file:
 * server URL, proxy, domain, user, password and a loader executable path. LoadDocushareInfo
 * locates the file, by default in the user's application-data folder seeded from a copy beside the
 * executable. treeWalkXML then copies element values into the text boxes, which act as the single
 * store of the settings. The boxes' TextChanged handlers set bDirty, which OK, Cancel and closing
 * check before SaveDocushareInfo rewrites the file. The public read-only properties load the file
 * on first use, so callers can read settings without showing the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using DSServerMap;
using Microsoft.Win32;

namespace IxvaTor
{
	public class raltetecConfig : System.Windows.Forms.Form
	{

		const int SVRMAP_OPTION_SILENT		= 0x4000;
		const int SVRMAP_OPTION_NOERRORDLG	= 0x8000;
		const int DSAXES_PROPID_CORE_CUSTOM = 0x00000001;
		const int DSAXES_PROPID_CORE_TITLE = 0x00000002;
		const int DSAXES_PROPID_CORE_SUMMARY = 0x00000004;
		const int DSAXES_PROPID_CORE_DESCRIPTION = 0x00000008;
		const int DSAXES_PROPID_CORE_KEYWORDS = 0x00000010;
		const int DSAXES_PROPID_CORE_OWNER = 0x00000040;
		const int DSAXES_PROPID_CORE_CREATEDATE = 0x00000080;
		const int DSAXES_PROPID_CORE_MODIFIEDDATE = 0x00000100;
		const int DSAXES_PROPID_CORE_MODIFIEDBY = 0x00000200;
		const int DSAXES_PROPID_CORE_PARENTHANDLES = 0x00000400;

		const int DSCONTF_PARENT = 0x00000001; // In collection
		const int DSCONTF_FOLDERS = 0x00000002; // Folders (& collections)
		const int DSCONTF_DOCUMENTS = 0x00000004; // all documents (not including collections)
		const int DSCONTF_NONDOCUMENTS = 0x00000008; // non-documents (links, object handles, etc)
		const int DSCONTF_VERSIONS = 0x00000010; // All versions
		const int DSCONTF_IDENTITY = 0x00000020; // This is the given doc
		const int DSCONTF_DESCENDANTS = 0x00000040; // Recurse to descendants
		const int DSCONTF_ASCENDANTS = 0x00000080; // Recurse to ascendants
		const int DSCONTF_ASCEND_ROOTFIRST	 = 0x00000100; // When doing path, show the root first

		/// <summary>
		/// Passed as Options to every test logon made by cmdCheckLogin.
		/// </summary>
		int ds_options = SVRMAP_OPTION_NOERRORDLG;

		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox txtProxy;
		private System.Windows.Forms.Button cmdCheckLogin;
		private System.Windows.Forms.Button cmdLoaderPath;
		private System.Windows.Forms.TextBox txtLoaderPath;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtLogin;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TextBox txtDomain;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Holds a ServerClass only for the duration of one login test; cmdCheckLogin sets it back
		/// to null afterward.
		/// </summary>
		private DSServerMap.ServerClass dsserver;

		/// <summary>
		/// Path of the settings file; null until LoadDocushareInfo runs, and a null value makes
		/// that method choose the default location.
		/// </summary>
		private string sTemplateFile;
		/// <summary>
		/// Set by any TextChanged of the six edit boxes, including changes made by code, so loading
		/// and saving must reset it after touching the boxes.
		/// </summary>
		private bool bDirty = false;
		/// <summary>
		/// True only after a file parsed without error; the property getters reload on each access
		/// until it becomes true.
		/// </summary>
		private bool fileIsLoaded = false;

		private System.ComponentModel.Container components = null;

		public raltetecConfig()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Both names form the settings directory path in LoadDocushareInfo and the window
			// title, so an empty one is rejected at construction.
			if ((Application.CompanyName == null) || (Application.CompanyName.Length == 0)) {
				throw new System.ApplicationException("Build error: CompanyName is empty");
			}
			if ((Application.ProductName == null) || (Application.ProductName.Length == 0)) {
				throw new System.ApplicationException("Build error: ProductName is empty");
			}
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
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtDomain = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.txtProxy = new System.Windows.Forms.TextBox();
			this.cmdLoaderPath = new System.Windows.Forms.Button();
			this.txtLoaderPath = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cmdCheckLogin = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(207, 243);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(52, 24);
			this.cmdOK.TabIndex = 8;
			this.cmdOK.Text = "Save";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(292, 243);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(52, 24);
			this.cmdCancel.TabIndex = 9;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.label1,
																					this.txtDomain,
																					this.label15,
																					this.txtProxy,
																					this.cmdLoaderPath,
																					this.txtLoaderPath,
																					this.label11,
																					this.txtPassword,
																					this.txtLogin,
																					this.label12,
																					this.label10,
																					this.txtServer,
																					this.label4});
			this.groupBox1.Location = new System.Drawing.Point(12, 20);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(452, 208);
			this.groupBox1.TabIndex = 60;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Docushare Configuration";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(14, 112);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 77;
			this.label1.Text = "Domain:";
			// 
			// txtDomain
			// 
			this.txtDomain.Location = new System.Drawing.Point(16, 128);
			this.txtDomain.Name = "txtDomain";
			this.txtDomain.Size = new System.Drawing.Size(132, 20);
			this.txtDomain.TabIndex = 3;
			this.txtDomain.Text = "DocuShare";
			this.txtDomain.TextChanged += new System.EventHandler(this.txtDomain_TextChanged);
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(14, 68);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(80, 16);
			this.label15.TabIndex = 74;
			this.label15.Text = "Proxy Server:";
			// 
			// txtProxy
			// 
			this.txtProxy.Location = new System.Drawing.Point(16, 84);
			this.txtProxy.Name = "txtProxy";
			this.txtProxy.Size = new System.Drawing.Size(412, 20);
			this.txtProxy.TabIndex = 2;
			this.txtProxy.TextChanged += new System.EventHandler(this.txtProxy_TextChanged);
			// 
			// cmdLoaderPath
			// 
			this.cmdLoaderPath.Location = new System.Drawing.Point(404, 172);
			this.cmdLoaderPath.Name = "cmdLoaderPath";
			this.cmdLoaderPath.Size = new System.Drawing.Size(24, 20);
			this.cmdLoaderPath.TabIndex = 6;
			this.cmdLoaderPath.Text = "...";
			this.cmdLoaderPath.Click += new System.EventHandler(this.cmdLoaderPath_Click);
			// 
			// txtLoaderPath
			// 
			this.txtLoaderPath.Enabled = false;
			this.txtLoaderPath.Location = new System.Drawing.Point(16, 172);
			this.txtLoaderPath.Name = "txtLoaderPath";
			this.txtLoaderPath.Size = new System.Drawing.Size(384, 20);
			this.txtLoaderPath.TabIndex = 11;
			this.txtLoaderPath.TabStop = false;
			this.txtLoaderPath.TextChanged += new System.EventHandler(this.txtLoaderPath_TextChanged);
			// 
			// label11
			// 
			this.label11.ForeColor = System.Drawing.Color.Red;
			this.label11.Location = new System.Drawing.Point(14, 156);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(84, 16);
			this.label11.TabIndex = 72;
			this.label11.Text = "DsAxess Path:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(307, 128);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(132, 20);
			this.txtPassword.TabIndex = 5;
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			// 
			// txtLogin
			// 
			this.txtLogin.Location = new System.Drawing.Point(161, 128);
			this.txtLogin.Name = "txtLogin";
			this.txtLogin.Size = new System.Drawing.Size(132, 20);
			this.txtLogin.TabIndex = 4;
			this.txtLogin.TextChanged += new System.EventHandler(this.txtLogin_TextChanged);
			// 
			// label12
			// 
			this.label12.ForeColor = System.Drawing.Color.Red;
			this.label12.Location = new System.Drawing.Point(304, 112);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(64, 16);
			this.label12.TabIndex = 69;
			this.label12.Text = "Password:";
			// 
			// label10
			// 
			this.label10.ForeColor = System.Drawing.Color.Red;
			this.label10.Location = new System.Drawing.Point(158, 112);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(68, 16);
			this.label10.TabIndex = 68;
			this.label10.Text = "User Name:";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(16, 40);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(412, 20);
			this.txtServer.TabIndex = 1;
			this.txtServer.Text = "http://";
			this.txtServer.TextChanged += new System.EventHandler(this.txtServer_TextChanged);
			this.txtServer.Leave += new System.EventHandler(this.txtServer_Leave);
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.Color.Red;
			this.label4.Location = new System.Drawing.Point(14, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(115, 16);
			this.label4.TabIndex = 62;
			this.label4.Text = "Target Server URL:";
			// 
			// cmdCheckLogin
			// 
			this.cmdCheckLogin.Location = new System.Drawing.Point(79, 243);
			this.cmdCheckLogin.Name = "cmdCheckLogin";
			this.cmdCheckLogin.Size = new System.Drawing.Size(100, 24);
			this.cmdCheckLogin.TabIndex = 7;
			this.cmdCheckLogin.Text = "Test Login";
			this.cmdCheckLogin.Click += new System.EventHandler(this.cmdCheckLogin_Click);
			// 
			// raltetecConfig
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(476, 283);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBox1,
																		  this.cmdCancel,
																		  this.cmdOK,
																		  this.cmdCheckLogin});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "raltetecConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configuration";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.raltetecConfig_Closing);
			this.Load += new System.EventHandler(this.raltetecConfig_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// Clearing bDirty before Close keeps the Closing handler from asking again about
			// changes already saved.
			if (bDirty) {
				SaveDocushareInfo(sTemplateFile);
				bDirty = false;
			}
			Close();
		}

		/// <summary>
		/// Walks the XML depth first, copying the trimmed text of known elements into the matching
		/// text box; container and timeout elements are skipped and unknown ones are written to the
		/// console. Text and CDATA children are not elements, so they only count through their
		/// parent's InnerText. Each call returns parentNode unchanged, since every recursive call
		/// is given the same parentNode.
		/// </summary>
		TreeNode treeWalkXML(XmlNode n, TreeNode parentNode) 
		{
			TreeNode currentNode = parentNode;
			if (n.NodeType == XmlNodeType.Element)
			{
				switch (n.Name) 
				{
					case "dsLoader":
						break;
					case "templatename":
						break;
					case "docushare":
						break;
					case "timeout":
						break;
					case "server":
						txtServer.Text = n.InnerText.Trim();
						break;
					case "proxy":
						txtProxy.Text = n.InnerText.Trim();
						break;
					case "domain":
						txtDomain.Text = n.InnerText.Trim();
						break;
					case "dsaxess":
						txtLoaderPath.Text = n.InnerText.Trim();
						break;
					case "user":
						txtLogin.Text = n.InnerText.Trim();
						break;
					case "password":
						txtPassword.Text = n.InnerText.Trim();
						break;
					default:
						Console.WriteLine(n.Name + "=" + n.InnerText);
						break;
				}
				
			}

			if (n.HasChildNodes) 
			{
				foreach (XmlNode n1 in n) {
					currentNode = treeWalkXML(n1, parentNode);
				}
			}

			return currentNode;
		}
		
		private void SaveDocushareInfo(String fn) 
		{
			// fn must not be null here; a blank name is reported and nothing is written.
			if (fn.Trim().Equals("")) {
				MessageBox.Show(this, "Filename must be specified");
				return;
			}

			// FileMode.Create truncates an existing file, so the whole file is rewritten from the
			// current box values.
			FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.Read );
			StreamWriter sw = new StreamWriter(fs);

			// Appending the slash raises TextChanged and sets bDirty again, which is why bDirty is
			// cleared at the end rather than before writing.
			if (!txtServer.Text.EndsWith("/")) {
				txtServer.Text += "/";
			}
			sw.WriteLine ("<?xml version='1.0'?>");
			sw.WriteLine ("<docushare>");
			// Each value is wrapped in CDATA so markup characters in it need no escaping;
			// treeWalkXML reads them back through InnerText.
			sw.WriteLine ("  <server><![CDATA[" + txtServer.Text + "]]></server>");
			sw.WriteLine ("  <proxy><![CDATA[" + txtProxy.Text + "]]></proxy>");
			sw.WriteLine ("  <domain><![CDATA[" + txtDomain.Text + "]]></domain>");
			sw.WriteLine ("  <dsaxess><![CDATA[" + txtLoaderPath.Text + "]]></dsaxess>");
			sw.WriteLine ("  <user><![CDATA[" + txtLogin.Text + "]]></user>");
			sw.WriteLine ("  <password><![CDATA[" + txtPassword.Text + "]]></password>");
			sw.WriteLine ("</docushare>");
			sw.Close();
			fs.Close();

			bDirty = false;
		}

		private void LoadDocushareInfo(string fn)
		{
			// A null fn selects docushare.xml in a CompanyName\ProductName folder under
			// ApplicationData, creating the folder if needed. A docushare.xml from the startup
			// directory is copied in only when the per-user file is missing, so an existing
			// per-user file is never overwritten.
			if (fn == null)
			{
				// make sure the settings directory exists
				string sDocushareDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.CompanyName, Application.ProductName);
				if (!Directory.Exists(sDocushareDir)) 
				{
					Directory.CreateDirectory(sDocushareDir);
				}
				sTemplateFile = Path.Combine(sDocushareDir, "docushare.xml");
				if (!File.Exists(sTemplateFile)) {
					// if docushare.xml does not exist, create it from startup dir
					string sDefaultTemplate = Path.Combine(Application.StartupPath, "docushare.xml");
					if (File.Exists(sDefaultTemplate)) 
					{
						File.Copy(sDefaultTemplate, sTemplateFile);
					}
				}

			}
			else
			{
				// set template filename
				sTemplateFile = fn;
			}

			if ((sTemplateFile == null) || (sTemplateFile.Length == 0))
			{
				MessageBox.Show("DocuShare Configuration file not specified.");
				return;
			}
			
			// Reached when a given path is missing, or when no per-user file existed and no
			// startup copy could seed it.
			if (!File.Exists(sTemplateFile)) {
				MessageBox.Show("DocuShare Configuration file does not exist: " + sTemplateFile);
				return;
			}

			Cursor = Cursors.WaitCursor;
			
			try 
			{
				// load raltetec profile
				XmlDocument tdom = new XmlDocument();

				tdom.Load(sTemplateFile);
			
				// copy the profile values into the fields
				treeWalkXML(tdom.DocumentElement, null);

				// Filling the boxes fired their TextChanged handlers, so the freshly loaded state
				// is marked clean here.
				bDirty = false;
				fileIsLoaded = true;
			}
			catch (Exception ex) 
			{
				// On a parse or read error fileIsLoaded stays false, so the next property read
				// tries loading again.
				MessageBox.Show(this, ex.Message);
			}
			
			Cursor = Cursors.Default;
		}




		private void raltetecConfig_Load(object sender, System.EventArgs e)
		{
			((Form)sender).Text = Application.ProductName + " - Configuration";
			// sTemplateFile is still null on the first load, so this picks the default location;
			// if a property getter already loaded the file, the boxes are not refilled.
			if (!fileIsLoaded) {
				LoadDocushareInfo(sTemplateFile);
			}
		}

		private void cmdLoaderPath_Click(object sender, System.EventArgs e)
		{
			// get default path from registry
			string dsPath = (string) Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Xerox\DocuShare Client\FileMonitor", "Path", null);
			
			// snip off the executable, keep the directory
			if (dsPath != null) 
			{
				// The registry value holds the executable's full path; only its folder is used as
				// the dialog's starting directory, with Program Files as the fallback when the
				// value is absent.
				dsPath = Path.GetDirectoryName(dsPath);
			}
			else
			{
				dsPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}

			openFileDialog1.InitialDirectory = dsPath;
			openFileDialog1.Title = "Select path to Xerox DsAxess.exe Loader";
			openFileDialog1.FileName = "DsAxess.exe";
			openFileDialog1.DefaultExt = "exe";
			openFileDialog1.Filter =  "Exe (*.exe)|*.exe"; 
			// Cancel keeps the path: FileName holds the preset name whatever the answer.
			if (openFileDialog1.ShowDialog() == DialogResult.OK && !openFileDialog1.FileName.Equals(""))
			{
				txtLoaderPath.Text = openFileDialog1.FileName;
			}		
		}

		private void txtServer_TextChanged(object sender, System.EventArgs e)
		{
			bDirty = true;
		}

		private void txtProxy_TextChanged(object sender, System.EventArgs e)
		{
			bDirty = true;
		}

		private void txtLoaderPath_TextChanged(object sender, System.EventArgs e)
		{
			bDirty = true;		
		}

		private void txtLogin_TextChanged(object sender, System.EventArgs e)
		{
			bDirty = true;		
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			bDirty = true;		
		}

		private void txtDomain_TextChanged(object sender, System.EventArgs e)
		{
			bDirty = true;
		}

		/// <summary>
		/// Runs on every close, including those from OK and Cancel, which clear bDirty first so the
		/// prompt appears at most once.
		/// </summary>
		private void raltetecConfig_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SaveIfDirty();		
		}

		private void SaveIfDirty() 
		{
			if (bDirty) {
				DialogResult dr = MessageBox.Show(this, "Unsaved changes detected. Save changes?", "Save changes", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (dr == DialogResult.Yes){
					SaveDocushareInfo(sTemplateFile);
				}
			}
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			// Pending edits are offered for saving here too; bDirty is then cleared so the Closing
			// handler does not prompt a second time.
			SaveIfDirty();
			bDirty = false;
			this.Close();
		}

		private void cmdCheckLogin_Click(object sender, System.EventArgs e)
		{
			// Tests the values currently in the boxes, saved or not, with a fresh server object
			// that is logged off and dropped whatever the outcome.
			dsserver = new ServerClass();
			bool success = ds_Logon(ref dsserver, "", txtServer.Text, txtProxy.Text
				, txtDomain.Text, txtLogin.Text, txtPassword.Text, ds_options);
			dsserver.Logoff();
			dsserver = null;
			if (success)
			{
				MessageBox.Show(this, "Login successful", "Login", MessageBoxButtons.OK);
			}
			else
			{
				MessageBox.Show(this, "Login failed. Please check parameters.", "Login", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Copies the settings onto the server object and reports success only when Logon returns
		/// 0. An empty proxy leaves ProxyAddress at whatever the object already holds.
		/// </summary>
		private bool ds_Logon(ref ServerClass dsserver, string sitename, string url, string proxy, string domain, string user, string pwd, int options)
		{
			long nRetVal;
		
			dsserver.Name = sitename;
			dsserver.DocuShareAddress = url;
			if (proxy.Length > 0)
				dsserver.ProxyAddress = proxy;
			dsserver.UserName = user;
			dsserver.Password = pwd;
			dsserver.Domain = domain;
			dsserver.Options = options;
			nRetVal = dsserver.Logon();
			if (nRetVal == 0)
				return true;
			else
				return false;
		}

		private bool ds_Logoff(ref ServerClass dsserver)
		{
			int retVal;

			retVal = dsserver.Logoff();
			if (retVal == 0)
				return true;
			else
				return false;
			
		}

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			// Saving then reloading rereads the file, so the boxes show exactly what was written,
			// including the trailing slash added to the server URL.
			if (bDirty) {
				SaveDocushareInfo(sTemplateFile);
				LoadDocushareInfo(sTemplateFile);
				bDirty = false;
			}		
		}

		/// <summary>
		/// Each of the six string getters follows the same pattern: load the file if not yet
		/// loaded, throw ApplicationException if that failed, then return the box contents, which
		/// may include unsaved edits.
		/// </summary>
		public string pLoaderPath 
		{
			get 
			{				
				if (!fileIsLoaded) 
				{
					LoadDocushareInfo(sTemplateFile);
				}

				if (!fileIsLoaded) 
				{
					throw new System.ApplicationException("DocuShare Configuration not loaded");
				}
				
				return txtLoaderPath.Text;
			}
		}

		public string pLogin 
		{
			get 
			{				
				if (!fileIsLoaded) 
				{
					LoadDocushareInfo(sTemplateFile);
				}

				if (!fileIsLoaded) 
				{
					throw new System.ApplicationException("DocuShare Configuration not loaded");
				}
				
				return txtLogin.Text;
			}
		}

		public string pPassword 
		{
			get 
			{				
				if (!fileIsLoaded) 
				{
					LoadDocushareInfo(sTemplateFile);
				}

				if (!fileIsLoaded) 
				{
					throw new System.ApplicationException("DocuShare Configuration not loaded");
				}
				
				return txtPassword.Text;
			}
		}

		public string pProxy 
		{
			get 
			{				
				if (!fileIsLoaded) 
				{
					LoadDocushareInfo(sTemplateFile);
				}

				if (!fileIsLoaded) 
				{
					throw new System.ApplicationException("DocuShare Configuration not loaded");
				}
				
				return txtProxy.Text;
			}
		}

		public string pDomain 
		{
			get 
			{				
				if (!fileIsLoaded) 
				{
					LoadDocushareInfo(sTemplateFile);
				}

				if (!fileIsLoaded) 
				{
					throw new System.ApplicationException("DocuShare Configuration not loaded");
				}
				
				return txtDomain.Text;
			}
		}

		public string pServer 
		{
			get 
			{				
				if (!fileIsLoaded) 
				{
					LoadDocushareInfo(sTemplateFile);
				}

				if (!fileIsLoaded) 
				{
					throw new System.ApplicationException("DocuShare Configuration not loaded");
				}
				
				return txtServer.Text;
			}
		}

		/// <summary>
		/// Fixed at 3000 regardless of the file; treeWalkXML ignores any timeout element.
		/// </summary>
		public int pTimeout
		{
			get 
			{				
				return 3000;
				
			}
		}


		private void txtServer_Leave(object sender, System.EventArgs e)
		{
			if (!txtServer.Text.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase) && !txtServer.Text.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
			{
				txtServer.Text = "http://" + txtServer.Text;
			}
			if (!txtServer.Text.EndsWith("/"))
			{
				txtServer.Text = txtServer.Text + "/";
			}
		}


	}
}
