/*
 * Runs a Windows Forms monitor that moves files from configured watched directories into a
 * document server on a timer. Files are loaded either by uploading each one through the
 * DSServerMap server object, or by packing them into zip packages with control files for a content
 * intake folder. Start checks settings through ReadyToStart, runs one Process pass at once, then
 * lets timer1 run later passes; each pass walks the watched directories, collects their files and
 * loads them. State is shared through fields and also through UI text: lblStatus reading "Paused"
 * ends the pass loops, and txtWatchedDir and txtCopyDir hold the paths that CreateHierarchy and
 * the load methods read.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using DSServerMap;
using DSITEMENUMLib;
using IxvaTor;

namespace DAVLoader
{
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuContentIntake;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuSettings;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuHelpIndex;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuConfiguration;
		private System.Windows.Forms.MenuItem menuWatchedDirs;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuPreferences;
		private System.Windows.Forms.MenuItem menuSeperator1;
		private System.Windows.Forms.MenuItem menuSeperator2;
		private System.Windows.Forms.MenuItem menuSeperator3;
		private System.Windows.Forms.MenuItem menuSeperator5;

		
		// SVRMAP constants
		const int SVRMAP_OPTION_SILENT = 0x00004000;
		/// <summary>
		/// Combined into ds_options in ReadyToStart so logon and later server calls run without
		/// connect or error dialogs; the two bits don't overlap, so adding them equals OR-ing them:
		/// 0x4000 + 0x8000 = 0xC000.
		/// </summary>
		const int SVRMAP_OPTION_NOERRORDLG = 0x00008000;
		const int DSAXES_PROPID_CORE_CUSTOM = 0x00000001;		// all properties unknown to the default logic
		const int DSAXES_PROPID_CORE_TITLE = 0x00000002;			// string
		const int DSAXES_PROPID_CORE_SUMMARY = 0x00000004;		// string
		const int DSAXES_PROPID_CORE_DESCRIPTION = 0x00000008;	// string
		const int DSAXES_PROPID_CORE_KEYWORDS = 0x00000010;		// string
		const int DSAXES_PROPID_CORE_OWNER = 0x00000040;			// string (read only)
		const int DSAXES_PROPID_CORE_CREATEDATE = 0x00000080;	// string (read only)
		const int DSAXES_PROPID_CORE_MODIFIEDDATE = 0x00000100;	// string (read only)
		const int DSAXES_PROPID_CORE_MODIFIEDBY = 0x00000200;	// string (read only)
		const int DSAXES_PROPID_CORE_PARENTHANDLES = 0x00000400;	// array of document handles
		// DSGetChildTypes Options
		const int DSCONTF_PARENT = 0x00000001;	// item must have current item as a parent to be returned
		const int DSCONTF_FOLDERS = 0x00000002;			// items returned must be folders
		const int DSCONTF_DOCUMENTS = 0x00000004;		// items returned must be documents
		const int DSCONTF_NONDOCUMENTS = 0x00000008;	// items returned must be other non-documents (e.g. URLs)
		const int DSCONTF_VERSIONS = 0x00000010;		// items returned must be document versions
		const int DSCONTF_IDENTITY = 0x00000020;		// items returned must be user identities
		const int DSCONTF_DESCENDANTS = 0x00000040;	// the full list of descendants (incl. dups.) is returned
		const int DSCONTF_ASCENDANTS = 0x00000080;		// the full list of ascendants (incl. dups.) is returned
		const int DSCONTF_ASCEND_ROOTFIRST = 0x00000100;// ascendants are returned with topmost ascendant first
		/// <summary>
		/// 0x2 | 0x4 | 0x8 = 0xE; getCollectionHasDocument uses it so a title clash with a child of
		/// any of these kinds counts as a match.
		/// </summary>
		const int DSCONTF_CHILDREN = (DSCONTF_FOLDERS|DSCONTF_DOCUMENTS|DSCONTF_NONDOCUMENTS); 
		// end SVRMAP constants
		// DAV constants
		const int READ_ONLY = -2;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblWatchedDir;
        private System.Windows.Forms.Label lblCurrentDir;
		private System.Windows.Forms.Label lblCurrentFile;
		private System.Windows.Forms.Label lblCurrentFileSize;
		private System.Windows.Forms.Label lblMoveToDir;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblNotes;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.TextBox txtWatchedDir;
		private System.Windows.Forms.TextBox txtCopyDir;
        private System.Windows.Forms.TextBox txtCurDir;
		private System.Windows.Forms.TextBox txtCurFile;
		private System.Windows.Forms.TextBox txtCurFileSize;
		private System.Windows.Forms.TextBox txtStatus;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button cmdPause;
		private System.Windows.Forms.Button cmdStart;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Full paths of matching files for the current watched directory, filled by
		/// DirSearch_direct and cleared before each directory; ProcessFileList walks it in order.
		/// </summary>
		private ArrayList alLoadFiles = new ArrayList();
		/// <summary>
		/// Every directory visited for the current watched directory, parents before their
		/// children, starting with the watched directory itself; Process relies on that order when
		/// deleting empty folders.
		/// </summary>
		private ArrayList alLoadDirs = new ArrayList();
		/// <summary>
		/// colNameList and colNameIDList are parallel: the item at index k in the first is a path
		/// relative to the watched directory, and the item at index k in the second is the
		/// collection handle found or created for it. ProcessFileList clears both for each watched
		/// directory.
		/// </summary>
		private ListBox colNameList = new System.Windows.Forms.ListBox();
		private ListBox colNameIDList = new System.Windows.Forms.ListBox();
		/// <summary>
		/// True while a pass runs. frmMain_Closing refuses to close then, because the DoEvents
		/// calls inside a pass let a close request arrive before the pass ends.
		/// </summary>
		private bool bProcessing			= false;
		/// <summary>
		/// Decided per watched directory from its move-to entry; when set, each loaded file is
		/// copied into txtCopyDir's path and its source deleted.
		/// </summary>
		private bool bMoveFile 				= false;
		private bool bLoadSubDir 			= false;
		private bool bDelFileOnLoad 		= false;
		private bool bDelDirOnLoad 			= false;
		private bool bVersionDocs 			= false;
		private bool bUseContentIntake 		= false;
		private int  iMaxVersions 			= 1;
		/// <summary>
		/// Years added to today's date for the expiration_date property; zero or less leaves that
		/// property unset.
		/// </summary>
		private int  iExpirationYears 		= 1;
		private int  curProcessedObject  	= 0;
		private string strLOGFILE;
		
		/// <summary>
		/// One server session object reused by every logon, logoff and CreateObject call; ds_Logon
		/// reconfigures it each time.
		/// </summary>
		private ServerClass dsserver = new ServerClass();
		private string sConfigFile;                   // path to docushare config
		/// <summary>
		/// Intake target directory read from the intake config in ReadyToStart; DirSearch_CIM hands
		/// it to CFProcess as the place packages go.
		/// </summary>
		private string sConfigWatchDir           = ""; // path to Docushare watch folder
		/// <summary>
		/// Milliseconds DirSearch_CIM sleeps on the UI thread after each directory that produced a
		/// package.
		/// </summary>
		private int    CONTENT_INTAKE_DELAY_MS   = 5000;
		private int    ds_options                = 0;
		/// <summary>
		/// Result list of GetCollectionChildren, replaced by a new list on each call.
		/// </summary>
		private ArrayList lc;
		/// <summary>
		/// Subdirectory array for DirSearch_direct. A foreach keeps its own reference to the array,
		/// so nested calls setting the field to null don't disturb the outer loop.
		/// </summary>
		private string[] dl;
		/// <summary>
		/// wd, wdc, wdf, wdd and wdp are parallel arrays from the watched-directory settings: index
		/// i of each describes the same watched directory, so each needs at least wd.Length
		/// entries.
		/// </summary>
		private string[] wd;	// watched dir
		private string[] wdc;	// load collection
		private string[] wdf;	// file filter
		private string[] wdd; 	// copied dir, if needed
		private string[] wdp; 	// properties to add to uploaded documents, format: "name=value;"
		/// <summary>
		/// Rebuilt by Process for each watched directory from its wdp entry; null when that entry
		/// has no properties.
		/// </summary>
		private string[][] customProperties; // custom properties split into arrays: {{ "name1", "value1"}, { "name2", "value2"}, ...
		/// <summary>
		/// Seconds between passes; cmdStart_Click multiplies by 1000 for timer1, so 30 gives a
		/// 30000 ms interval.
		/// </summary>
		private int g_watchinterval = 1;

		/// <summary>
		/// Constructor
		/// </summary>
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// CompanyName and ProductName form the working, config and log paths below, so startup
			// stops with an exception when either is empty.
			if(Application.CompanyName == null || Application.CompanyName.Length == 0)
			{
				throw new ApplicationException("Build error: CompanyName is empty");
			}

			if(Application.ProductName == null || Application.ProductName.Length == 0)
			{
				throw new ApplicationException("Build error: ProductName is empty");
			}
			
			// create working dir
			string workingDir = 
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					Application.CompanyName,
					Application.ProductName);
			if (!Directory.Exists(workingDir)) Directory.CreateDirectory(workingDir);
			
			//set up data files
			this.sConfigFile = Path.Combine(workingDir, "RALTETECIntake.xml");
			// On first run the default config next to the executable is copied into the per-user
			// working directory, and later runs keep that copy. If neither exists, sConfigFile
			// names a missing file, which ReadyToStart reports only in content intake mode.
			if (!File.Exists(this.sConfigFile))
			{
				//use the default one
				string defaultConfigFile = Path.Combine(Application.StartupPath, "RALTETECIntake.xml");
				if (File.Exists(defaultConfigFile))
				{
					File.Copy(defaultConfigFile, this.sConfigFile);
				}
			}
			
			// Logs go under local application data rather than the roaming folder used for the
			// config.
			string logDir = 
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				Application.CompanyName,
				Application.ProductName);
			if (!Directory.Exists(logDir)) Directory.CreateDirectory(logDir);

			this.strLOGFILE = Path.Combine(logDir, Application.ProductName + ".log");
			// Any log left by an earlier run is removed at startup.
			if (File.Exists(this.strLOGFILE))
			{
				File.Delete(this.strLOGFILE);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// timer1's 5000 ms interval set here is replaced by cmdStart_Click before the timer first
		/// starts, and cmdPause begins disabled until a first pass finishes.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuSettings = new System.Windows.Forms.MenuItem();
			this.menuPreferences = new System.Windows.Forms.MenuItem();
			this.menuSeperator1 = new System.Windows.Forms.MenuItem();
			this.menuConfiguration = new System.Windows.Forms.MenuItem();
			this.menuSeperator2 = new System.Windows.Forms.MenuItem();
			this.menuWatchedDirs = new System.Windows.Forms.MenuItem();
			this.menuSeperator3 = new System.Windows.Forms.MenuItem();
			this.menuContentIntake = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpIndex = new System.Windows.Forms.MenuItem();
			this.menuSeperator5 = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtCopyDir = new System.Windows.Forms.TextBox();
			this.lblMoveToDir = new System.Windows.Forms.Label();
			this.txtCurFileSize = new System.Windows.Forms.TextBox();
			this.lblCurrentFileSize = new System.Windows.Forms.Label();
			this.txtCurFile = new System.Windows.Forms.TextBox();
			this.lblCurrentFile = new System.Windows.Forms.Label();
			this.txtCurDir = new System.Windows.Forms.TextBox();
			this.lblCurrentDir = new System.Windows.Forms.Label();
			this.txtWatchedDir = new System.Windows.Forms.TextBox();
			this.lblWatchedDir = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.lblNotes = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.cmdStart = new System.Windows.Forms.Button();
			this.cmdPause = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			this.SuspendLayout();
			//
			// mainMenu
			//
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuFile,
			this.menuSettings,
			this.menuHelp});
			//
			// menuFile
			//
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuExit});
			this.menuFile.Text = "&File";
			//
			// menuExit
			//
			this.menuExit.Index = 0;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			//
			// menuSettings
			//
			this.menuSettings.Index = 1;
			this.menuSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuPreferences,
			this.menuSeperator1,
			this.menuConfiguration,
			this.menuSeperator2,
			this.menuWatchedDirs,
			this.menuSeperator3,
			this.menuContentIntake});
			this.menuSettings.Text = "&Settings";
			//
			// menuPreferences
			//
			this.menuPreferences.Index = 0;
			this.menuPreferences.Text = "Preferences...";
			this.menuPreferences.Click += new System.EventHandler(this.menuPreferences_Click);
			//
			// menuSeperator1
			//
			this.menuSeperator1.Index = 1;
			this.menuSeperator1.Text = "-";
			//
			// menuConfiguration
			//
			this.menuConfiguration.Index = 2;
			this.menuConfiguration.Text = "Configuration...";
			this.menuConfiguration.Click += new System.EventHandler(this.menuConfiguration_Click);
			//
			// menuSeperator2
			//
			this.menuSeperator2.Index = 3;
			this.menuSeperator2.Text = "-";
			//
			// menuWatchedDirs
			//
			this.menuWatchedDirs.Index = 4;
			this.menuWatchedDirs.Text = "Watched Directories...";
			this.menuWatchedDirs.Click += new System.EventHandler(this.menuWatchedDirs_Click);
			//
			// menuSeperator3
			//
			this.menuSeperator3.Index = 5;
			this.menuSeperator3.Text = "-";
			//
			// menuContentIntake
			//
			this.menuContentIntake.Index = 6;
			this.menuContentIntake.Text = "Content Intake...";
			this.menuContentIntake.Click += new System.EventHandler(this.menuContentIntake_Click);
			//
			// menuHelp
			//
			this.menuHelp.Index = 2;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuHelpIndex,
			this.menuSeperator5,
			this.menuAbout});
			this.menuHelp.Text = "&Help";
			//
			// menuHelpIndex
			//
			this.menuHelpIndex.Index = 0;
			this.menuHelpIndex.Text = "Index...";
			this.menuHelpIndex.Click += new System.EventHandler(this.menuHelpIndex_Click);
			//
			// menuSeperator5
			//
			this.menuSeperator5.Index = 1;
			this.menuSeperator5.Text = "-";
			//
			// menuAbout
			//
			this.menuAbout.Index = 2;
			this.menuAbout.Text = "&About...";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.txtCopyDir);
			this.groupBox1.Controls.Add(this.lblMoveToDir);
			this.groupBox1.Controls.Add(this.txtCurFileSize);
			this.groupBox1.Controls.Add(this.lblCurrentFileSize);
			this.groupBox1.Controls.Add(this.txtCurFile);
			this.groupBox1.Controls.Add(this.lblCurrentFile);
			this.groupBox1.Controls.Add(this.txtCurDir);
			this.groupBox1.Controls.Add(this.lblCurrentDir);
			this.groupBox1.Controls.Add(this.txtWatchedDir);
			this.groupBox1.Controls.Add(this.lblWatchedDir);
			this.groupBox1.Location = new System.Drawing.Point(12, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(436, 164);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Processing Status:";
			//
			// txtCopyDir
			//
			this.txtCopyDir.Enabled = false;
			this.txtCopyDir.Location = new System.Drawing.Point(112, 78);
			this.txtCopyDir.Name = "txtCopyDir";
			this.txtCopyDir.Size = new System.Drawing.Size(312, 20);
			this.txtCopyDir.TabIndex = 9;
			//
			// lblMoveToDir
			//
			this.lblMoveToDir.Location = new System.Drawing.Point(8, 82);
			this.lblMoveToDir.Name = "lblMoveToDir";
			this.lblMoveToDir.Size = new System.Drawing.Size(100, 16);
			this.lblMoveToDir.TabIndex = 8;
			this.lblMoveToDir.Text = "Move To Directory:";
			//
			// txtCurFileSize
			//
			this.txtCurFileSize.Enabled = false;
			this.txtCurFileSize.Location = new System.Drawing.Point(112, 132);
			this.txtCurFileSize.Name = "txtCurFileSize";
			this.txtCurFileSize.Size = new System.Drawing.Size(312, 20);
			this.txtCurFileSize.TabIndex = 7;
			//
			// lblCurrentFileSize
			//
			this.lblCurrentFileSize.Location = new System.Drawing.Point(8, 136);
			this.lblCurrentFileSize.Name = "lblCurrentFileSize";
			this.lblCurrentFileSize.Size = new System.Drawing.Size(96, 16);
			this.lblCurrentFileSize.TabIndex = 6;
			this.lblCurrentFileSize.Text = "Current File Size:";
			//
			// txtCurFile
			//
			this.txtCurFile.Enabled = false;
			this.txtCurFile.Location = new System.Drawing.Point(112, 104);
			this.txtCurFile.Name = "txtCurFile";
			this.txtCurFile.Size = new System.Drawing.Size(312, 20);
			this.txtCurFile.TabIndex = 5;
			//
			// lblCurrentFile
			//
			this.lblCurrentFile.Location = new System.Drawing.Point(8, 108);
			this.lblCurrentFile.Name = "lblCurrentFile";
			this.lblCurrentFile.Size = new System.Drawing.Size(96, 16);
			this.lblCurrentFile.TabIndex = 4;
			this.lblCurrentFile.Text = "Current File:";
			//
			// txtCurDir
			//
			this.txtCurDir.Enabled = false;
			this.txtCurDir.Location = new System.Drawing.Point(112, 52);
			this.txtCurDir.Name = "txtCurDir";
			this.txtCurDir.Size = new System.Drawing.Size(312, 20);
			this.txtCurDir.TabIndex = 3;
			//
			// lblCurrentDir
			//
			this.lblCurrentDir.Location = new System.Drawing.Point(8, 56);
			this.lblCurrentDir.Name = "lblCurrentDir";
			this.lblCurrentDir.Size = new System.Drawing.Size(96, 16);
			this.lblCurrentDir.TabIndex = 2;
			this.lblCurrentDir.Text = "Current Directory:";
			//
			// txtWatchedDir
			//
			this.txtWatchedDir.Enabled = false;
			this.txtWatchedDir.Location = new System.Drawing.Point(112, 24);
			this.txtWatchedDir.Name = "txtWatchedDir";
			this.txtWatchedDir.Size = new System.Drawing.Size(312, 20);
			this.txtWatchedDir.TabIndex = 1;
			//
			// lblWatchedDir
			//
			this.lblWatchedDir.Location = new System.Drawing.Point(8, 28);
			this.lblWatchedDir.Name = "lblWatchedDir";
			this.lblWatchedDir.Size = new System.Drawing.Size(100, 16);
			this.lblWatchedDir.TabIndex = 0;
			this.lblWatchedDir.Text = "Watched Directory:";
			//
			// groupBox2
			//
			this.groupBox2.Controls.Add(this.lblStatus);
			this.groupBox2.Controls.Add(this.txtStatus);
			this.groupBox2.Controls.Add(this.lblNotes);
			this.groupBox2.Controls.Add(this.progressBar1);
			this.groupBox2.Controls.Add(this.cmdStart);
			this.groupBox2.Controls.Add(this.cmdPause);
			this.groupBox2.Location = new System.Drawing.Point(12, 192);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(436, 188);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Processing Status:";
			//
			// lblStatus
			//
			this.lblStatus.Location = new System.Drawing.Point(126, 16);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.lblStatus.Size = new System.Drawing.Size(234, 16);
			this.lblStatus.TabIndex = 6;
			this.lblStatus.Text = "Stopped";
			//
			// txtStatus
			//
			this.txtStatus.AcceptsReturn = true;
			this.txtStatus.HideSelection = false;
			this.txtStatus.Location = new System.Drawing.Point(12, 84);
			this.txtStatus.Multiline = true;
			this.txtStatus.Name = "txtStatus";
			this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtStatus.Size = new System.Drawing.Size(412, 92);
			this.txtStatus.TabIndex = 2;
			//
			// lblNotes
			//
			this.lblNotes.Location = new System.Drawing.Point(16, 68);
			this.lblNotes.Name = "lblNotes";
			this.lblNotes.Size = new System.Drawing.Size(80, 16);
			this.lblNotes.TabIndex = 1;
			this.lblNotes.Text = "Notes:";
			//
			// progressBar1
			//
			this.progressBar1.Location = new System.Drawing.Point(12, 32);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(348, 24);
			this.progressBar1.TabIndex = 0;
			//
			// cmdStart
			//
			this.cmdStart.Image = ((System.Drawing.Image)(resources.GetObject("cmdStart.Image")));
			this.cmdStart.Location = new System.Drawing.Point(372, 16);
			this.cmdStart.Name = "cmdStart";
			this.cmdStart.Size = new System.Drawing.Size(56, 24);
			this.cmdStart.TabIndex = 5;
			this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
			//
			// cmdPause
			//
			this.cmdPause.Enabled = false;
			this.cmdPause.Image = ((System.Drawing.Image)(resources.GetObject("cmdPause.Image")));
			this.cmdPause.Location = new System.Drawing.Point(372, 44);
			this.cmdPause.Name = "cmdPause";
			this.cmdPause.Size = new System.Drawing.Size(56, 24);
			this.cmdPause.TabIndex = 3;
			this.cmdPause.Click += new System.EventHandler(this.cmdPause_Click);
			//
			// timer1
			//
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			//
			// statusBar1
			//
			this.statusBar1.Location = new System.Drawing.Point(0, 389);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
			this.statusBarPanel1});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(458, 22);
			this.statusBar1.TabIndex = 2;
			//
			// statusBarPanel1
			//
			this.statusBarPanel1.Name = "statusBarPanel1";
			this.statusBarPanel1.Width = 458;
			//
			// frmMain
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(458, 411);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.Name = "frmMain";
			this.Text = "DAVLoader";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Closed += new System.EventHandler(this.frmMain_Closed);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmMain_Load(object sender, System.EventArgs e)
		{

			try
			{
				bool bAutostart = false;

				// hold off starting
				this.timer1.Stop();

				// Preferences
				raltetecPref pref = new raltetecPref();
				// Autostart is honoured only when the preferences file loaded; otherwise it stays
				// false.
				if (pref.isFileLoaded) bAutostart = pref.pAutostart;
				pref.Dispose(); pref = null;
				if(bAutostart) 
				{
					this.txtStatus.Text = "Autostart = true.\r\n";
					// Goes through the same path as the Start button, so with autostart the first
					// pass runs inside the Load event, before the window is first shown.
					cmdStart_Click(this, new System.EventArgs());
				}
				else 
					this.txtStatus.Text = "Autostart = false.\r\n";
				Application.DoEvents();
			}
			catch (Exception exc)
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
		}

		/// <summary>
		/// Credentials saved here are read again by every ProcessFileList call, so they apply to
		/// the next watched directory loaded, even during a run.
		/// </summary>
		private void menuConfiguration_Click(object sender, System.EventArgs e)
		{
			raltetecConfig f = new raltetecConfig();
			f.ShowDialog();
			f.Dispose();
			f.Close();
			f = null;
		}
		
		/// <summary>
		/// The timer is stopped first so no tick begins a pass during shutdown.
		/// </summary>
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.timer1.Stop();
			Application.ExitThread();
			Application.Exit();
		}

		/// <summary>
		/// Preference values are copied into fields only by ReadyToStart, so edits take effect on
		/// the next Start.
		/// </summary>
		private void menuPreferences_Click(object sender, System.EventArgs e)
		{
			raltetecPref pref = new raltetecPref();
			pref.ShowDialog();
			pref.Dispose();
			pref.Close();
			pref = null;
		}

		/// <summary>
		/// Watched-directory arrays and the interval are copied only by ReadyToStart, so changes
		/// apply on the next Start.
		/// </summary>
		private void menuWatchedDirs_Click(object sender, System.EventArgs e)
		{
			raltetecWatched wd = new raltetecWatched();
			wd.ShowDialog();
			wd.Dispose();
			wd.Close();
			wd = null;
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			raltetecAbout frmAbout = new raltetecAbout();
			frmAbout.ShowDialog();
			frmAbout.Dispose();
			frmAbout.Close();
			frmAbout = null;
		}

		private void menuContentIntake_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Created without a config path, unlike ReadyToStart, which passes sConfigFile to
				// the same class.
				IxvaTor.raltetecIntakeConfig intakeDialog = new IxvaTor.raltetecIntakeConfig();
				intakeDialog.ShowDialog();
				intakeDialog.Close();
				intakeDialog.Dispose();
				intakeDialog = null;
			}
			catch (Exception exc)
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
		}

		private void cmdStart_Click(object sender, System.EventArgs e)
		{
			// Disabled at once so a second click can't start an overlapping run; each failure path
			// below enables it again.
			this.cmdStart.Enabled = false;
			
			try
			{
				if (this.ReadyToStart())
				{
					this.lblStatus.Text = "Started";
					this.timer1.Interval = this.g_watchinterval * 1000;

					this.txtStatus.Clear();
					this.txtStatus.AppendText("Starting. Delay = " + this.g_watchinterval + " seconds.\r\n");

					this.statusBarPanel1.Text = "";

					// The first pass runs right away. The timer only handles later passes.
					// bProcessing blocks closing the form during this pass too.
					this.bProcessing = true;
					this.Process();
					this.bProcessing = false;
					// Pause becomes usable only after the first pass ends.
					this.cmdPause.Enabled = true;
					// A pass that paused on an error leaves the timer stopped until the user restarts.
					if (!this.lblStatus.Text.Equals("Paused")) this.timer1.Start();
				}
				else
				{
					// ReadyToStart has already written the reason to txtStatus.
					this.lblStatus.Text = "Startup aborted";
					this.cmdStart.Enabled = true;
				}
			}
			catch (Exception exc)
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
				this.lblStatus.Text = "Startup aborted";
				this.cmdStart.Enabled = true;
			}
		}

		private void cmdPause_Click(object sender, System.EventArgs e)
		{
			lblStatus.Text = "Paused";
			// Pause is disabled while a tick's pass runs, so this normally acts between passes: it
			// stops the timer and sets the label text that keeps timer1_Tick and Process from
			// continuing.
			bProcessing = false;
			statusBarPanel1.Text = "";
			cmdStart.Enabled = true;
			cmdPause.Enabled = false;
			timer1.Stop();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// Stopping the timer first keeps new ticks from re-entering Process through its
				// DoEvents calls while this pass runs.
				timer1.Stop();
				bProcessing = true;
				cmdPause.Enabled = false;
				Console.WriteLine("timer executed");
				statusBarPanel1.Text = "";
				Process();
				// Restarted only if the pass didn't end in the Paused state that
				// reportErrorMessage sets.
				if (!lblStatus.Text.Equals("Paused")) timer1.Start();
				cmdPause.Enabled = true;
				bProcessing = false;
				statusBarPanel1.Text = "waiting...";
				Application.DoEvents();
			}
			catch (Exception exc)
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
		}
#region data load filed routines
		/// <summary>
		/// Copies preferences and watched-directory settings into fields, then checks that the
		/// chosen mode can run. No watched directories fails; content intake mode needs the config
		/// file and an existing target directory; direct mode needs a successful test logon.
		/// Returns true only when every check passes, and otherwise appends the reason to
		/// txtStatus.
		/// </summary>
		private bool ReadyToStart()
		{
			this.lblStatus.Text = "Preparing to start";

			// Use this in all SVRMAP function calls
			// to avoid popup of connect dialogs
			this.ds_options = (SVRMAP_OPTION_SILENT + SVRMAP_OPTION_NOERRORDLG);
			
			// Preferences
			raltetecPref pref = new raltetecPref();
			this.bLoadSubDir           = pref.pLoadSubDir;
			this.bDelFileOnLoad        = pref.pDelFileOnLoad;
			this.bDelDirOnLoad         = pref.pDelDirOnLoad;
			this.bVersionDocs          = pref.pVersionDocs;
			this.bUseContentIntake     = pref.pUseContentIntake;
			this.iMaxVersions          = pref.pMaxVersions;
			this.iExpirationYears      = pref.pExpirationYears;
			pref.Dispose(); pref = null;
			
			// Watched dirs
			raltetecWatched wdCfg = new raltetecWatched();
			this.wd   = wdCfg.pWatchedDirs;
			this.wdc  = wdCfg.pLoadCollection;
			this.wdf  = wdCfg.pFileFilters;
			this.wdd  = wdCfg.pCopyDir;
			this.wdp  = wdCfg.pProperties;

			this.g_watchinterval = wdCfg.pWatchInterval;

			wdCfg.Dispose(); wdCfg = null;
			
			// wd.Length drives the Process loop, so an empty list would start a timer that never
			// loads anything.
			if (this.wd.Length == 0)
			{
				// no watched directories have been configured
				this.txtStatus.AppendText("No watched directories configured.\r\n");
				this.txtStatus.AppendText("Process not started.\r\n");
				return false;
			}
			else if (this.bUseContentIntake)
			{
				// Make sure Content Intake has been configured
				if (!File.Exists(this.sConfigFile))
				{
					// no content intake configuration. 
					this.txtStatus.AppendText("Content Intake upload mode requested, but Content Intake is not configured.\r\n");
					this.txtStatus.AppendText("Process not started.\r\n");
					return false;
				}
				else
				{
					// get configuration info.
					raltetecIntakeConfig intakeCfg = new raltetecIntakeConfig(this.sConfigFile);
					this.sConfigWatchDir = intakeCfg.pContentIntakeTargetDirectory;
					intakeCfg.Dispose(); intakeCfg = null;
					if (!Directory.Exists(this.sConfigWatchDir))
					{
						this.txtStatus.AppendText("Content Intake upload mode requested, but Content Intake watch dir '" + this.sConfigWatchDir + "' does not exist.\r\n");
						this.txtStatus.AppendText("Process not started.\r\n");
						return false;
					}
				}
			}
			else
			{
				// Scripted Intake mode:
				// Make sure user/pass are set.
				raltetecConfig authCfg = new raltetecConfig();

				string serverName = authCfg.pServer;
				// This logon only tests the credentials: the session is closed right after, and
				// ProcessFileList logs on again for each watched directory.
				bool bSuccess = this.ds_Logon(
					ref this.dsserver,
					"",
					authCfg.pServer,
					authCfg.pProxy,
					authCfg.pDomain,
					authCfg.pLogin,
					authCfg.pPassword,
					this.ds_options);
				this.ds_Logoff(ref this.dsserver);
				authCfg.Dispose(); authCfg = null;
				if (!bSuccess)
				{
					this.txtStatus.AppendText("Scripted upload mode requested, but failed to logon to DocuShare server '" + serverName + "'.\r\n");
					this.txtStatus.AppendText("Process not started.\r\n");
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Runs one pass over every watched directory in order: it sets the per-directory move
		/// target and custom properties, loads files by the chosen mode, optionally deletes emptied
		/// folders, and reports a count. Exceptions are shown and end the pass, and the status
		/// fields are cleared only when the loop finishes normally.
		/// </summary>
		private void Process()
		{
			try
			{
				int iTotalFiles = 0;
				// A pass paused by a failed upload skips the watched directories left.
				for (int i = 0; i < this.wd.Length && !this.lblStatus.Text.Equals("Paused"); i++) 
				{
					this.curProcessedObject++;
					this.txtWatchedDir.Text = this.wd[i];
					this.txtStatus.AppendText("Examining watched directory:\r\n    " + this.wd[i] + "\r\n");
					// Does the copy folder exist?
					this.bMoveFile = Directory.Exists(this.wdd[i]);
					if (this.bMoveFile) 
						this.txtCopyDir.Text = this.wdd[i];
					else 
						this.txtCopyDir.Clear();

					this.progressBar1.Value = 0;
					if (Directory.Exists(this.wd[i])) 
					{
						// if there are properties to set, split them into arrays of {name,value} pairs
						this.customProperties = null;
						// Entries are separated by a semicolon followed by a tab, and each entry
						// splits on its first '=' only: "a=1;\tb=x=y" gives {"a","1"} and
						// {"b","x=y"}.
						string[] propertyEntries = this.wdp[i].Split(new string[]{";\t" }, StringSplitOptions.RemoveEmptyEntries);
						if (propertyEntries.Length > 0 && propertyEntries[0].Length > 0)
						{
							this.customProperties = new string[propertyEntries.Length][];

							for (int l = 0; l < propertyEntries.Length; l++)
							{
								this.customProperties[l] = propertyEntries[l].Split(new char[]{'='}, 2);
							}
							Console.WriteLine(this.customProperties);
						}

						// Clearing both lists keeps the previous watched directory's files and
						// folders out of this load and out of the folder cleanup.
						this.alLoadFiles.Clear();
						this.alLoadDirs.Clear();

						// Content intake mode searches and packs in one recursive call that
						// returns the file count; direct mode first collects the paths, sizes the
						// progress bar to their count, then uploads them.
						if (this.bUseContentIntake)
						{
							// package files in to zip files, and write control file
							iTotalFiles = this.DirSearch_CIM(this.wd[i], this.wd[i], this.wdf[i]);
						}
						else
						{
							this.DirSearch_direct(this.wd[i], this.wdf[i]);
							this.progressBar1.Minimum = 0;
							this.progressBar1.Maximum = this.alLoadFiles.Count;
							this.progressBar1.Value = 0;
							// upload files directly via webdav
							iTotalFiles = this.ProcessFileList(this.wd[i], Convert.ToInt32(this.wdc[i]));
						}
						
						// alLoadDirs lists parents before children, so walking it backwards
						// removes the deepest folders first, and a parent emptied by that removal
						// can go in the same pass. The loop stops before index 0, the watched
						// directory itself, so that one is never deleted; folders still holding
						// anything are kept.
						if (this.bDelDirOnLoad) 
						{
							// try to delete directories in reverse order
							for (int j = this.alLoadDirs.Count - 1; j > 0; j--) 
							{
								string p_sDir = (string) this.alLoadDirs[j];
								// Folders that are gone, locked or lack rights are skipped
								// silently; any other exception is shown and the loop continues
								// with the next folder.
								try 
								{
									if (Directory.Exists(p_sDir)) 
									{
										string[] p_Files = Directory.GetFiles(p_sDir);
										string[] p_Dirs = Directory.GetDirectories(p_sDir);
										if (p_Files.Length == 0 && p_Dirs.Length == 0) 
										{
											Directory.Delete(p_sDir);
											this.txtStatus.AppendText("Deleted empty folder: " + p_sDir + "\r\n");
										}
									}
								}
								catch (System.IO.DirectoryNotFoundException) {}
								catch (UnauthorizedAccessException) {}
								catch (System.IO.IOException) {}
								catch (Exception exc) 
								{
									StringBuilder sb = new StringBuilder(100);
									sb.AppendLine(exc.Message);
									sb.AppendLine("Stacktrace: ");
									sb.Append(exc.StackTrace);
									MessageBox.Show(sb.ToString(), "Run-time Exception");
								}
							}
						}
						// iTotalFiles is reassigned by both branches, so each message reports only
						// this watched directory.
						if (iTotalFiles > 0) 
							this.txtStatus.AppendText("Completed loading " + iTotalFiles.ToString() + " files.\r\n");
						else 
							this.txtStatus.AppendText("No files found.\r\n");
					}
					else
					{
						this.txtStatus.AppendText(this.wd[i] + " does not exist. Skipping.");
					}
				}
				this.txtCurDir.Clear();
				this.txtCopyDir.Clear();
				this.txtWatchedDir.Clear();
				this.txtCurFile.Clear();
				this.txtCurFileSize.Clear();
				
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
		}

		/// <summary>
		/// Recursively appends matching file paths to alLoadFiles and each visited directory to
		/// alLoadDirs, in pre-order, descending only when bLoadSubDir is set. An exception is shown
		/// and ends the search of that subtree, but files already queued stay queued and sibling
		/// folders are still searched.
		/// </summary>
		private void DirSearch_direct(string sDir, string sFilter) 
		{
			try 
			{
				this.dl = null;
				this.txtCurDir.Text = sDir;
				this.alLoadDirs.Add(sDir);
				// Load all files that match the filter
				foreach (string f in Directory.GetFiles(sDir, sFilter))
				{
					this.alLoadFiles.Add(f);
				}
				// free up the log display when getting large
				if (this.txtStatus.Text.Length > 20 * 1024) 
					this.txtStatus.Text = this.txtStatus.Text.Substring(this.txtStatus.Text.Length - (2 * 1024));

				// The trim just before this keeps the last 2048 characters once the log passes
				// 20480; a 25000-character log keeps characters 22952 onward.
				Application.DoEvents();
				if (this.bLoadSubDir) 
				{
					// Check for subdirs
					this.dl = Directory.GetDirectories(sDir);
					foreach (string d in this.dl)
					{
						this.DirSearch_direct(d, sFilter);
					}
					// done with the array for this pass
					this.dl = null;
				}
				
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
		}

		/// <summary>
		/// Packs up to 100 matching files from sDir into one zip package with a control file in the
		/// intake target directory, then moves, deletes or keeps them. It waits for the server to
		/// pick the package up, and recurses into subdirectories when bLoadSubDir is set. Returns
		/// the files packed here plus those packed in subdirectories, or the count reached so far
		/// after an exception.
		/// </summary>
		private int DirSearch_CIM(string baseDir, string sDir, string sFilter)
		{
			int iFileCount = 0;

			try
			{
				// setup for packaging files
				string            ddStatus   = "";
				string            ddTimeMs   = "";
				string            ddPkgName  = "";
				string            ddCtlName  = "";

				int               ddCount    = 0;
				ArrayList         filesList  = new ArrayList();
					
				string originalDir = System.IO.Directory.GetCurrentDirectory();
				// The FileInfo and delete calls below use bare file names, so the current
				// directory is switched to sDir and restored after this directory's work, before
				// recursion.
				Directory.SetCurrentDirectory(sDir);

				this.txtCurDir.Text  = sDir;
				
				// Get the current directory.
				DirectoryInfo    di = new DirectoryInfo(sDir);
				FileInfo[]       fi = null;

				System.Console.WriteLine("processing raltetec_DirSearch: " + sDir);
				this.alLoadDirs.Add(sDir);
				try 
				{
					fi = di.GetFiles(sFilter);
					ddCount = fi.Length;
					if (ddCount > 0) 
					{
						// Only the first 100 files of the listing go into one package; with 250
						// matches, 100 are packed now, and the rest are reached on later passes
						// once these are moved or deleted.
						if (ddCount > 100) ddCount = 100; // zip file size limit based on filecount
						this.progressBar1.Minimum = 0;
						// Twice the count: one step per file listed and one per file moved or
						// deleted, so 100 files give a maximum of 200. The keep-files branch jumps
						// straight to the maximum.
						this.progressBar1.Maximum = ddCount * 2;
						this.progressBar1.Value = 0;
						Application.DoEvents();
						for (int i = 0; i < ddCount; i++)
						{
							filesList.Add(fi[i].Name);
							FileInfo tfi = new FileInfo(fi[i].Name);
							this.txtCurFile.Text = tfi.Name;
							this.txtCurFileSize.Text = tfi.Length.ToString() + " bytes";
							tfi = null;
							this.progressBar1.Value += 1;
							iFileCount++;
							Application.DoEvents();
						}
						if (this.txtStatus.Text.Length > 20 * 1024) 
							this.txtStatus.Text = this.txtStatus.Text.Substring(this.txtStatus.Text.Length - (2 * 1024));

						// naming convention for cis package and data file
						ddTimeMs  = DateTime.Now.Ticks.ToString();
						// Both names share one tick count so the package and its control file pair
						// up as cfdszip_<ticks>.zip and cfdszip_<ticks>.xml.
						ddPkgName = "cfdszip_" + ddTimeMs + ".zip";
						ddCtlName = "cfdszip_" + ddTimeMs + ".xml";
						
						this.lblStatus.Text = "Packing files";
						// initialize the cis process
						IxvaTor.CFProcess myProc = new IxvaTor.CFProcess(
							this.sConfigFile, 
							baseDir,
							sDir, 
							this.sConfigWatchDir,
							"", 
							filesList,
							ddPkgName, 
							ddCtlName,
							"", 
							sFilter, 
							true);
						// Each name/value pair for this watched directory is set as a static
						// attribute on the package.
						if (this.customProperties != null)
						{
							foreach (string[] customProp in this.customProperties)
							{
								myProc.setStaticAttribute(customProp[0], customProp[1]);
							}
						}

						// An empty string from raltetec_process means success; any other text is shown
						// as the error, and the files stay for a later pass.
						ddStatus = myProc.raltetec_process();
						myProc = null;
						// On an error message the files are neither moved nor deleted, so the next
						// pass packs them again.
						if (ddStatus != "") 
						{
							MessageBox.Show(this, ddStatus, "Content Intake Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else if (this.bMoveFile) 
						{
							this.lblStatus.Text = "Moving processed files";
							try 
							{
								// txtCopyDir holds this watched directory's move-to path, set by
								// Process.
								if (Directory.Exists(this.txtCopyDir.Text)) 
								{
									for (int j = 0; j < ddCount; j++)
									{
										FileInfo cfi = new FileInfo(fi[j].Name);
										this.txtCurDir.Text = cfi.DirectoryName;
										this.txtCurFile.Text = cfi.Name;
										this.txtCurFileSize.Text = cfi.Length.ToString() + " bytes";
										cfi = null;
										// Copy with overwrite, then delete the source: a file of
										// the same name already in the move-to directory is
										// replaced.
										File.Copy(Path.Combine(sDir,fi[j].Name),Path.Combine(this.txtCopyDir.Text,fi[j].Name), true);
										File.Delete(Path.Combine(sDir,fi[j].Name));
										this.progressBar1.Value += 1;
										Application.DoEvents();
									}
								}
							}
							catch (Exception ex) 
							{
								StringBuilder sb = new StringBuilder(100);
								sb.AppendLine(ex.Message);
								sb.AppendLine("Stacktrace: ");
								sb.Append(ex.StackTrace);
								MessageBox.Show(sb.ToString(), "Run-time Exception");
							}
						}
						else if (this.bDelFileOnLoad) {
							try 
							{							
								for (int j = 0; j < ddCount; j++)
								{
									// Relative name, resolved against sDir as the current
									// directory.
									if (File.Exists(fi[j].Name)) File.Delete(fi[j].Name);
									this.progressBar1.Value += 1;
									Application.DoEvents();
								}
							}
							catch (Exception ex) 
							{
								StringBuilder sb = new StringBuilder(100);
								sb.AppendLine(ex.Message);
								sb.AppendLine("Stacktrace: ");
								sb.Append(ex.StackTrace);
								MessageBox.Show(sb.ToString(), "Run-time Exception");
							}
						}
						else
						{
							this.progressBar1.Value = this.progressBar1.Maximum; 
							Application.DoEvents();
						}
					}
				}
				catch (Exception exc) 
				{
					StringBuilder sb = new StringBuilder(100);
					sb.AppendLine(exc.Message);
					sb.AppendLine("Stacktrace: ");
					sb.Append(exc.StackTrace);
					MessageBox.Show(sb.ToString(), "Run-time Exception");
				}
				finally
				{
					di = null;
					fi = null;
				}
				
				Directory.SetCurrentDirectory(originalDir);
				// ddCount is the capped count, so a directory with 250 matches reports 100.
				this.txtStatus.AppendText(sDir + " (" + ddCount + " files)\r\n");

				// The sleep below blocks the UI thread for CONTENT_INTAKE_DELAY_MS, once per
				// directory that had files.
				if(ddCount > 0)
				{
					this.lblStatus.Text = "Waiting for DocuShare";
					// to give DocuShare a chance to process, pause briefly before letting the CI watchdir timer start
					System.Threading.Thread.Sleep(this.CONTENT_INTAKE_DELAY_MS);
					Application.DoEvents();
				}
				this.lblStatus.Text = "Processing";
				// get the next part of the directory tree, recurse!
				if (this.bLoadSubDir)
				{
					// Each subdirectory gets its own package, so three folders holding files yield
					// three packages in one pass.
					foreach (string d in Directory.GetDirectories(sDir))
					{
						// collect total file count
						iFileCount += this.DirSearch_CIM(baseDir, d, sFilter);
					}
				}
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return iFileCount;
		}

		
#endregion

#region WebDAV routines
		/// <summary>
		/// Logs on once, uploads each queued file that still exists through LoadFile into the
		/// collection tree under pColId, then logs off. Returns the number of files handed to
		/// LoadFile, counted whether or not the upload succeeded. Returns 0 on logon failure or an
		/// exception.
		/// </summary>
		private int ProcessFileList(string sDir, int pColId)
		{
			try 
			{
				int iFileCount              = 0;
				// The path-to-handle cache is only valid under one watched directory's root
				// collection, so it starts empty for each one.
				colNameList.Items.Clear();
				colNameIDList.Items.Clear();

				// login
				raltetecConfig authCfg = new raltetecConfig();
				bool logonSucess = this.ds_Logon(
					ref this.dsserver, 
					"", 
					authCfg.pServer, 
					authCfg.pProxy, 
					authCfg.pDomain, 
					authCfg.pLogin, 
					authCfg.pPassword, 
					this.ds_options);

				authCfg.Dispose(); authCfg = null;

				if (logonSucess) 
				{ 
					//upload each file in this watched dir
					for (int i = 0; i < this.alLoadFiles.Count; i++) 
					{
						// A failed upload sets the label to "Paused": the pass stops there, and
						// the files left are loaded by the next Start.
						if (this.lblStatus.Text.Equals("Paused")) break;
						// Advanced for every queued entry, including files deleted since they were
						// listed, so a full loop reaches the Maximum of alLoadFiles.Count.
						this.progressBar1.Value += 1;
						if (File.Exists((string)this.alLoadFiles[i])) 
						{
							// Only process if the file exists.
							FileInfo fi = new FileInfo((string)this.alLoadFiles[i]);
							this.txtCurDir.Text = fi.DirectoryName;
							this.txtCurFile.Text = fi.Name;
							this.txtCurFileSize.Text = fi.Length.ToString() + " bytes";
							this.Refresh();
							// Each file adds a 500 ms pause after the repaint; 40 files add 20
							// seconds to a pass.
							System.Threading.Thread.Sleep(500);
							Application.DoEvents();
							this.LoadFile(pColId, fi.DirectoryName, fi.Name, this.bVersionDocs);
							fi = null;
							iFileCount++;
						}
					}
					// logout
					this.ds_Logoff(ref this.dsserver);

					// Reached after the loop also when it broke on Paused, so the session is
					// closed in that case too.
					this.txtStatus.AppendText(sDir + " (" + this.alLoadFiles.Count + " files)\r\n");
					return iFileCount;
				}
				else 
				{
					this.statusBarPanel1.Text = "Failed to connect to docushare server";
					return iFileCount;
				}
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return 0;
		}


		/// <summary>
		/// Configures the shared server object and logs on. The proxy is only assigned when
		/// non-empty, so otherwise the object keeps whatever proxy it already had. Returns true
		/// only for a zero result.
		/// </summary>
		private bool ds_Logon(ref ServerClass dsserver, string sitename, string url, string proxy, string domain, string user, string pwd, int options) 
		{
			dsserver.Name = sitename;
			dsserver.DocuShareAddress = url;
			if (proxy.Length > 0) dsserver.ProxyAddress = proxy;
			dsserver.UserName = user;
			dsserver.Password = pwd;
			dsserver.Domain = domain;
			dsserver.Options = options;
			long iResult = dsserver.Logon();
			if (iResult == 0) return true;
			else return false;
		}

		/// <summary>
		/// True only when Logoff returns zero; the callers here ignore the result.
		/// </summary>
		private bool ds_Logoff(ref ServerClass dsserver) 
		{
			int iResult = (int)dsserver.Logoff();
			if (iResult == 0) return true;
			else return false;
		}

		/// <summary>
		/// Uploads one file: resolves or builds the collection path under pColId; if a child with
		/// the same title exists and bVersionDoc is set, it uploads onto that File as a new
		/// version, otherwise it creates a new File. After upload it sets expiration and custom
		/// properties, then moves or deletes the local file. Returns the new handle number, or 0 on
		/// any failure.
		/// </summary>
		private int LoadFile(int pColId, string path, string fn, bool bVersionDoc)
		{
			try
			{
				int iColId                  = -1;
				int iDocId                  = -1;
				int iNewHandle              = 0;
				object fileDate             = "";
				// Today plus iExpirationYears, written as a two-digit month, a two-digit day and a
				// four-digit year separated by slashes.
				fileDate =  DateTime.Today.AddYears(iExpirationYears).ToString("MM/dd/yyyy");

				string file                 = Path.Combine(path, fn);
				this.statusBarPanel1.Text = "processing: " + file;

				this.CheckNagCounter();

				iColId = CreateHierarchy(pColId, path);

				// READ_ONLY stops this file with a message; -1 means a collection level couldn't
				// be found or created.
				if(iColId == READ_ONLY)
				{
					MessageBox.Show(this, "Collection-" + pColId.ToString() + " is read only. Cannot continue.", "DAVLoader Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return 0;
				}
				else if (iColId == -1) 
				{
					MessageBox.Show(this, "Could not load: " + file);
					return 0;
				}

				// Title match ignores case and outer spaces and covers any child kind, so
				// "Report.PDF" matches an existing "report.pdf ".
				iDocId = getCollectionHasDocument("Collection-" + iColId.ToString(), fn);

				if(iDocId == READ_ONLY)
				{
					MessageBox.Show(this, "Collection-" + pColId.ToString() + " is read only. Cannot continue.", "DAVLoader Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return 0;
				}
				// With bVersionDoc false, an existing match falls through below and a second File
				// with the same title is created.
				if (iDocId != -1)
				{
					if (bVersionDoc) 
					{
						IItemObj _file = (IItemObj)this.dsserver.CreateObject("File-" + iDocId.ToString());
						_file.ParentHandle = "Collection-" + iColId.ToString();
						_file.Title = fn;
						_file.Name = file;
						int iDocLoad = _file.DSUpload();
						if (iDocLoad >= 0) 
						{
							if(iExpirationYears > 0)
							{
								_file.set_Prop("expiration_date",fileDate);
							}

							if (this.customProperties != null)
							{
								for (int j = 0; j < this.customProperties.Length; j++)
								{
									string propName = this.customProperties[j][0];
									object propValue = this.customProperties[j][1];

									_file.set_Prop(propName, propValue);
								}
							}

							// Properties are saved once after all are set; with no expiration and
							// no custom properties nothing is saved.
							if(iExpirationYears > 0 || this.customProperties != null)
							{
								_file.DSSaveProps();
							}

							// Move first, then delete: if moving already removed the file the
							// delete check finds nothing, while with moving off or failed,
							// bDelFileOnLoad still removes the source.
							if (this.bMoveFile) 
							{
								try 
								{
									if (Directory.Exists(this.txtCopyDir.Text)) 
									{
										File.Copy(file,Path.Combine(this.txtCopyDir.Text,fn), true);
										File.Delete(file);
									}
								}
								catch (Exception ex) 
								{
									MessageBox.Show(this, "Error on copy file: " + ex.Message);
								}
							}
							if (this.bDelFileOnLoad && File.Exists(file)) 
								File.Delete(file);

							iNewHandle = _file.HandleNum;
							_file = null;
							return iNewHandle;
						}
						else {
							//output message
							_file = null;
							reportErrorMessage(iDocLoad);
							// Returning 0 after reportErrorMessage leaves the run in the Paused
							// state that the method sets, which ends the pass.
							return 0; // so program pauses for user error review
						}
					}
				}
				IItemObj doc = (IItemObj)this.dsserver.CreateObject("File");
				doc.ParentHandle = "Collection-" + iColId.ToString();
				doc.Title = fn;
				doc.Name = file;
				int iLoad = doc.DSUpload();
				if (iLoad >= 0) 
				{
					if(iExpirationYears > 0)
					{
						doc.set_Prop("expiration_date",fileDate);
					}

					if (this.customProperties != null)
					{
						for (int j = 0; j < this.customProperties.Length; j++)
						{
							string propName = this.customProperties[j][0];
							object propValue = this.customProperties[j][1];

							doc.set_Prop(propName, propValue);
						}
					}

					if(iExpirationYears > 0 || this.customProperties != null)
					{
						doc.DSSaveProps();
					}

					if (this.bMoveFile) 
					{
						try 
						{
							if (Directory.Exists(this.txtCopyDir.Text)) 
							{
								File.Copy(file, Path.Combine(this.txtCopyDir.Text,fn), true);
								File.Delete(file);
							}
						}
						catch (Exception exc) 
						{
							StringBuilder sb = new StringBuilder(100);
							sb.AppendLine(exc.Message);
							sb.AppendLine("Stacktrace: ");
							sb.Append(exc.StackTrace);
							MessageBox.Show(sb.ToString(), "Run-time Exception");
						}
					}
					if (this.bDelFileOnLoad && File.Exists(file)) 
						File.Delete(file);

					iNewHandle = doc.HandleNum;
					doc = null;
					return iNewHandle;
				}
				else 
				{
					//output message
					doc = null;
					reportErrorMessage(iLoad);
					return 0; // so program pauses for user error review
				}
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return 0;
		}

		/// <summary>
		/// Maps a negative upload result to a message, puts the run in the Paused state and shows
		/// the message. Codes not listed show their number, for example -7 as "Unexpected error:
		/// -7", so the text is never empty.
		/// </summary>
		private void reportErrorMessage(int errorCode) 
		{
			try 
			{
				string error                     = "";
				switch (errorCode)
				{
					case -1: 
						error = "Cancelled"; 
						break;
					case -2: 
						error = "Application Select"; 
						break;
					case -3: 
						error = "Skip"; 
						break;
					case -10: 
						error = "Local Lock"; 
						break;
					case -100: 
						error = "Server Locked"; 
						break;
					case -101: 
						error = "Server Read Only"; 
						break;
					case -102: 
						error = "Server down"; 
						break;
					case -103: 
						error = "Login Refused"; 
						break;
					case -104: 
						error = "Login error"; 
						break;
					case -200: 
						error = "Busy"; 
						break;
					case -201: 
						error = "Fail"; 
						break;
					case -202: 
						error = "System Res"; 
						break;
					case -203: 
						error = "Mod not found"; 
						break;
					case -204: 
						error = "Props not found"; 
						break;
					case -205: 
						error = "Update Links"; 
						break;
					case -210: 
						error = "Open file"; 
						break;
					case -211: 
						error = "Create file"; 
						break;
					case -212: 
						error = "Read data"; 
						break;
					case -213: 
						error = "Write Data"; 
						break;
					case -220: 
						error = "Bad directory"; 
						break;
					case -221: 
						error = "Bad selection"; 
						break;
					case -222: 
						error = "Bad parameter"; 
						break;
					case -223: 
						error = "Bad command"; 
						break;
					case -224: 
						error = "Bad command"; 
						break;
					case -230: 
						error = "Parse data"; 
						break;
					case -300: 
						error = "Winsock"; 
						break;
					case -400: 
						error = "HTTP error (or collection not write enabled)"; 
						break;
					case -500: 
						error = "Bad link"; 
						break;
					case -501: 
						error = "Unknown"; 
						break;
					case -502: 
						error = "Not implemented"; 
						break;
					case -503: 
						error = "Max elements"; 
						break;
					default: 
						error = "Unexpected error: " + errorCode.ToString(); 
						break;
				}
				if (error != "") 
					error = "Error encountered: " + error + ". \r\nProcessing will be paused for user evaluation.";
				// Setting the label to "Paused" also ends the pass in ProcessFileList and
				// Process, because they check this label's text.
				this.lblStatus.Text = "Paused";
				this.bProcessing = false;
				// The timer is stopped so no new pass begins until the user restarts with Start.
				this.timer1.Stop();
				// Start becomes usable again so the user can resume after reviewing the error.
				this.cmdStart.Enabled = true;
				this.txtStatus.AppendText(error + "\r\n");
				MessageBox.Show(this, error, "DAVLoader Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception exc)
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
		}

		/// <summary>
		/// Variant of LoadFile that files documents under date-based subcollections of the file's
		/// relative folder; the local file path is unchanged, only the collection path gains the
		/// date parts. Unlike LoadFile, a failed upload returns 0 without entering the Paused
		/// state, no expiration or custom properties are set, and READ_ONLY results are not singled
		/// out.
		/// </summary>
		private int LoadFileYYYYMMDD(int pColId, string path, string fn, bool bVersionDoc)
		{
			try
			{
				this.statusBarPanel1.Text = "LoadFile():";
				int iColId                  = -1;
				int iDocId                  = -1;
				string newpath              = "";
				int iNewHandle              = 0;
				// Date-based subfolders are appended to the local path before the collection tree
				// is built, so documents land one level deeper per date part: 2026, 202612, 20261213.
				newpath = path + System.DateTime.Now.ToString(@"\\yyyy\\yyyyMM\\yyyyMMdd").Replace('\\', Path.DirectorySeparatorChar);
				string file                 = Path.Combine(path, fn);
				this.statusBarPanel1.Text = "processing: " + file;

				this.CheckNagCounter();

				iColId = CreateHierarchy(pColId, newpath);
				if (iColId == -1) {
					MessageBox.Show(this, "Could not load: " + file);
					return 0;
				}
				iDocId = getCollectionHasDocument("Collection-" + iColId.ToString(), fn);
				if (iDocId != -1) 
				{
					if (bVersionDoc) 
					{
						this.statusBarPanel1.Text = "LoadFile(): version";
						IItemObj _file = (IItemObj)this.dsserver.CreateObject("File-" + iDocId.ToString());
						this.txtStatus.AppendText("  Loading: " + fn + " to Collection-" + iColId.ToString() + "\r\n");
						_file.ParentHandle = "Collection-" + iColId.ToString();
						Console.WriteLine("Writing to: Collection-" + iColId.ToString());
						_file.Title = fn;
						_file.Name = file;
						int iDocLoad = _file.DSUpload();
						if (iDocLoad >= 0) 
						{
							if (this.bMoveFile) 
							{
								try 
								{
									if (Directory.Exists(this.txtCopyDir.Text)) 
									{
										File.Copy(file,Path.Combine(this.txtCopyDir.Text,fn), true);
										File.Delete(file);
									}
								}
								catch (Exception exc) 
								{
									StringBuilder sb = new StringBuilder(100);
									sb.AppendLine(exc.Message);
									sb.AppendLine("Stacktrace: ");
									sb.Append(exc.StackTrace);
									MessageBox.Show(sb.ToString(), "Run-time Exception");
								}
							}
							if (this.bDelFileOnLoad && File.Exists(file)) 
								File.Delete(file);
							iNewHandle = _file.HandleNum;
							_file = null;
							return iNewHandle;
						}
						else 
						{
							_file = null;
							return 0;
						}
					}
				}
				this.statusBarPanel1.Text = "LoadFile(): new document";
				IItemObj doc = (IItemObj)this.dsserver.CreateObject("File");
				doc.ParentHandle = "Collection-" + iColId.ToString();
				Console.WriteLine("Writing to: Collection-" + iColId.ToString());
				this.txtStatus.AppendText("  Loading: " + fn + " to Collection-" + iColId.ToString() + "\r\n");
				doc.Title = fn;
				doc.Name = file;
				int iLoad = doc.DSUpload();
				if (iLoad >= 0) 
				{
					if (this.bMoveFile) 
					{
						try 
						{
							if (Directory.Exists(this.txtCopyDir.Text)) 
							{
								File.Copy(file, Path.Combine(this.txtCopyDir.Text,fn), true);
								File.Delete(file);
							}
						}
						catch (Exception exc) 
						{
							StringBuilder sb = new StringBuilder(100);
							sb.AppendLine(exc.Message);
							sb.AppendLine("Stacktrace: ");
							sb.Append(exc.StackTrace);
							MessageBox.Show(sb.ToString(), "Run-time Exception");
						}
					}
					if (this.bDelFileOnLoad && File.Exists(file)) 
						File.Delete(file);
					iNewHandle = doc.HandleNum;
					doc = null;
					return iNewHandle;
				}
				else 
				{
					doc = null;
					return 0;
				}
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return 0;
		}
		/// <summary>
		/// Creates a collection titled collName under a parent handle string such as
		/// "Collection-12". Returns the DSCreate result, or 0 after an exception; CreateHierarchy
		/// ignores the result and looks the new collection up by title.
		/// </summary>
		private long CreateCollection(string collParent, string collName) 
		{
			try 
			{
				this.statusBarPanel1.Text = "CreateCollection():";
				IItemObj newCOLLECTION      = (IItemObj)this.dsserver.CreateObject("Collection");
				newCOLLECTION.ParentHandle  = collParent;
				newCOLLECTION.Title         = collName;
				long iResult                = newCOLLECTION.DSCreate();
				this.statusBarPanel1.Text = "Create Result: " + iResult;
				this.CheckNagCounter();
				newCOLLECTION               = null;
				return iResult;
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return 0;
		}

		/// <summary>
		/// Returns the lc field itself, which the next call replaces. A cancelled load returns it
		/// empty and an exception returns null.
		/// </summary>
		private ArrayList GetCollectionChildren(string colID)
		{
			try 
			{
				this.statusBarPanel1.Text = "GetCollectionChildren():";
				if(this.lc != null) this.lc = null;
				this.lc = new ArrayList();
				IItemObj colItem = (IItemObj)this.dsserver.CreateObject(colID);
				int iResult = colItem.DSLoadChildren();
				if (iResult == (int)DAVLoader.ResultCodes.Cancelled) 
				{
					MessageBox.Show(this, "User pressed Cancel", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else 
				{
					// Each entry is "title<TAB>handle".
					ItemEnum childItem = (ItemEnum)colItem.EnumObjects(DSCONTF_FOLDERS);
					childItem.reset();
					while (childItem.NextPos != 0)
					{
						ItemObj nextItem = (ItemObj)childItem.nextItem;
						this.lc.Add(nextItem.Title + "\t" + nextItem.HandleNum);
					}
				}
				
				return this.lc; // send back the list of results
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return null;
		}

		/// <summary>
		/// Returns the handle of the subcollection of parentColID whose title matches
		/// childColTitle, ignoring case and outer spaces. Returns READ_ONLY when the parent is read
		/// only or its children can't be enumerated, and -1 when nothing matches, the load is
		/// cancelled, or an exception occurs before a match. With two matches, the last one
		/// enumerated wins because the loop never stops early.
		/// </summary>
		private int getCollectionHasChildCollection(string parentColID, string childColTitle) 
		{
			int iHandle = -1;
			
			try 
			{
				this.statusBarPanel1.Text = "getCollectionHasChildCollection():";
				IItemObj colItem = (IItemObj)this.dsserver.CreateObject(parentColID);
				if(colItem.IsReadOnly == true)
					return READ_ONLY;
				int iResult = colItem.DSLoadChildren();
				if (iResult == (int)DAVLoader.ResultCodes.Cancelled) 
				{
					MessageBox.Show(this, "User pressed Cancel", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return -1; // user cancelled
				}
				else 
				{
					// Only subcollections are compared.
					ItemEnum childItem = (ItemEnum)colItem.EnumObjects(DSCONTF_FOLDERS);
					if (childItem == null) 
					{
						//user does not have rights to get the children for this collection
						colItem = null;
						return READ_ONLY;
					}
					childItem.reset();
					while (childItem.NextPos != 0)
					{
						ItemObj nextItem = (ItemObj)childItem.nextItem;
						if (nextItem.Title.Trim().ToLower().Equals(childColTitle.Trim().ToLower())) 
						{
							iHandle = nextItem.HandleNum;
						}
					}
				}
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return iHandle;
		}

		/// <summary>
		/// Same title lookup as getCollectionHasChildCollection but over all child kinds, and
		/// without its own exception handler, so server errors reach LoadFile's catch and that file
		/// returns 0.
		/// </summary>
		private int getCollectionHasDocument(string parentColID, string docTitle) 
		{
			this.statusBarPanel1.Text = "getCollectionHasDocument():";
			int iDocId = -1;

			IItemObj colItem = (IItemObj)this.dsserver.CreateObject(parentColID);
			if(colItem.IsReadOnly == true)
				return READ_ONLY;
			int iResult = colItem.DSLoadChildren();
			if (iResult == (int)DAVLoader.ResultCodes.Cancelled) 
			{
				MessageBox.Show(this, "User pressed Cancel", "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return -1; // user cancelled
			}
			else 
			{
				
				// Folders, documents and non-documents are all compared by title.
				ItemEnum childItem = (ItemEnum)colItem.EnumObjects(DSCONTF_CHILDREN);
				childItem.reset();
				while (childItem.NextPos != 0)
				{
					ItemObj nextItem = (ItemObj)childItem.nextItem;
					System.Console.WriteLine("getCollectionHasDocument(): " + nextItem.Title + " = " + docTitle);
					if (nextItem.Title.Trim().ToLower().Equals(docTitle.Trim().ToLower())) 
					{
						iDocId = nextItem.HandleNum;
					}
				}
			}
			// The status panel is only cleared on the normal path, not on the read-only or cancel
			// returns.
			this.statusBarPanel1.Text = "";
			return iDocId;
		}

		/// <summary>
		/// Maps a local folder path to a collection path under pColId, one collection level per
		/// folder below the watched directory, creating missing levels. Example: watched dir C:\In
		/// splits into 2 pieces and path C:\In\A\B into 4, so pieces 2 and 3, "A" then "B", are
		/// looked up or created in turn, each under the previous one, and B's handle is returned. A
		/// path no deeper than the watched directory returns pColId unchanged.
		/// </summary>
		private int CreateHierarchy(int pColId, string path) 
		{
			try
			{
				this.statusBarPanel1.Text    = "CreateHierarchy():";
				int iColId                   = pColId;
				
				int iLevelColId              = -1;
				string sCumulPath            = "";
				// compare watched dir with load path
				string[] sWD                 = this.txtWatchedDir.Text.Trim().Split(new Char[] {Path.DirectorySeparatorChar});
				string[] sLD                 = path.Split(new Char[] {Path.DirectorySeparatorChar});
				if (sLD.Length >= 1 && sLD.Length > sWD.Length) 
				{
					//then start at 1 after sWD.length
					for (int i = sWD.Length; i < sLD.Length; i++)
					{
						if (sCumulPath.Equals("")) 
							sCumulPath = sLD[i];
						else 
							sCumulPath = Path.Combine(sCumulPath, sLD[i]);

						if (this.colNameList.Items.IndexOf(path) > -1) 
						{
							return Convert.ToInt32(this.colNameIDList.Items[this.colNameList.Items.IndexOf(sCumulPath)].ToString());
						}
						iLevelColId = getCollectionHasChildCollection("Collection-" + iColId.ToString(), sLD[i]);
						if(iLevelColId == READ_ONLY)
						{
							iLevelColId = READ_ONLY;
						}
						else if(iLevelColId == -1)
						{
							// After creating, the handle is fetched by a second title lookup under
							// the same parent, and descent continues from it.
							CreateCollection("Collection-" + iColId.ToString(), sLD[i]);
							iLevelColId = getCollectionHasChildCollection("Collection-" + iColId.ToString(), sLD[i]);
							iColId = iLevelColId;
							// Each resolved level is cached under its cumulative relative path,
							// for example "A" and then "A\B".
							this.colNameList.Items.Add(sCumulPath);
							this.colNameIDList.Items.Add(iLevelColId.ToString());
						}
						else
						{
							iColId = iLevelColId;
							this.colNameList.Items.Add(sCumulPath);
							this.colNameIDList.Items.Add(iLevelColId.ToString());
						}
					}
				}
				else 
				{
					return iColId;
				}
				sLD = null;
				sWD = null;
				
				// Handle of the deepest level resolved.
				return iLevelColId;
			}
			catch (Exception exc) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			return 0;
		}

#endregion

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is refused mid-pass; the DoEvents calls during processing are what let this
			// event fire then.
			if (this.bProcessing) 
			{
				MessageBox.Show(this, "Process is currently running.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
				return;
			}
			Application.Exit();
		}

		private void frmMain_Closed(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void menuHelpIndex_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.execDocument(Path.Combine(Application.StartupPath,"DAVLoader.pdf"));
			}
			catch(Exception exc)
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(exc.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(exc.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
		}

		private void execDocument( String file )
		{
			System.Diagnostics.Process p;
			
			try{
				// Checked first so a missing help file gets a plain message rather than an
				// exception from Start.
				if ( !File.Exists(file) )
				{
					MessageBox.Show(file + " does not exist!");
					return;
				}
				
				p = new System.Diagnostics.Process();
				
				p.StartInfo.FileName = file;
				p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				
				p.Start();
			}
			catch ( Exception ex ) 
			{
				StringBuilder sb = new StringBuilder(100);
				sb.AppendLine(ex.Message);
				sb.AppendLine("Stacktrace: ");
				sb.Append(ex.StackTrace);
				MessageBox.Show(sb.ToString(), "Run-time Exception");
			}
			p = null;
		}

		/// <summary>
		/// Returns true with no other effect; LoadFile and CreateCollection call it before server
		/// work and ignore the result.
		/// </summary>
		private bool CheckNagCounter()
		{
			return true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container holds timer1 and mainMenu, so disposing it releases them with
			// the form.
			if( disposing )
			{
				if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
