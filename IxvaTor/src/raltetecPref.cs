/*
 * Presents a preferences dialog that reads a small XML file of loading options into its checkboxes
 * and number boxes, lets the user edit them, and writes them back. The controls are the only store
 * of the settings: treeWalkXML copies each known element into a control, SavePreferenceInfo writes
 * the controls out under the same element names, and the p-prefixed read-only properties return
 * control values so callers can read settings without showing the form. Every change handler sets
 * bDirty, which decides whether Save writes and whether closing asks to save. The file is read by
 * the parameterless constructor, setConfiguration, the Load event or the first property read, and
 * fileIsLoaded stops a second automatic read once one has succeeded.
 */
using System;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace IxvaTor
{
    /// <summary>
    /// Summary description for raltetecPref.
    /// </summary>
    /// 

    public class raltetecPref : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.CheckBox chkAutostart;
        private System.Windows.Forms.CheckBox chkContentIntake;
        private System.Windows.Forms.CheckBox chkCreateLog;
        private System.Windows.Forms.CheckBox chkDelDir;
        private System.Windows.Forms.CheckBox chkDelFile;
        private System.Windows.Forms.CheckBox chkLoadSubDir;
        private System.Windows.Forms.CheckBox chkVerDoc;
        private System.Windows.Forms.CheckBox chkWatchedFolders;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.GroupBox groupBoxSettings;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown numVersions;
        private System.Windows.Forms.NumericUpDown numYears;
        private System.Windows.Forms.StatusBar statusBar1;

        /// <summary>
        /// Path used for both load and save; set by the cfgFile constructor or setConfiguration, or
        /// resolved to the per-user application data file when LoadPreferenceInfo gets a null name.
        /// </summary>
        private string sPreferenceFile;
        /// <summary>
        /// True after any control change since the last successful load or save, or when the Load
        /// event finds no file; drives cmdOK_Click and the close prompt.
        /// </summary>
        private bool bDirty;
        /// <summary>
        /// Set at the end of frmPref_Load; until then the content intake handler skips its warning,
        /// so values applied by an early load raise no message.
        /// </summary>
        private bool bInit;
        /// <summary>
        /// Becomes true only after a whole parse succeeds; the Load event and the properties retry
        /// loading while it is false.
        /// </summary>
        private bool fileIsLoaded;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Stores the path without reading it; the file is read when the form loads or when a
        /// property is first read.
        /// </summary>
        public raltetecPref(string cfgFile)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Both names must be non-empty because LoadPreferenceInfo builds the default folder
            // from them and the Load event puts ProductName in the title.
            if ( Application.CompanyName == null || Application.CompanyName.Length == 0 )
            {
                throw new System.ApplicationException("Build error: CompanyName is empty");
            }
            if ( Application.ProductName == null || Application.ProductName.Length == 0 )
            {
                throw new System.ApplicationException("Build error: ProductName is empty");
            }

            sPreferenceFile = cfgFile;
            fileIsLoaded = false;
        }
        /// <summary>
        /// Resolves the default per-user file at once, seeding it from the copy beside the
        /// executable when needed, and loads it with no message for a missing file.
        /// </summary>
        public raltetecPref()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            if ( Application.CompanyName == null || Application.CompanyName.Length == 0 )
            {
                throw new System.ApplicationException("Build error: CompanyName is empty");
            }
            if ( Application.ProductName == null || Application.ProductName.Length == 0 )
            {
                throw new System.ApplicationException("Build error: ProductName is empty");
            }

            fileIsLoaded = false;
            LoadPreferenceInfo(null, false);
        }

        /// <summary>
        /// Switches to another file and reloads with messages; a failed load leaves fileIsLoaded
        /// unchanged and the controls holding whatever was applied before the failure.
        /// </summary>
        public void setConfiguration(string cfgFile)
        {
            sPreferenceFile = cfgFile;
            LoadPreferenceInfo(sPreferenceFile, true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The designer container is released only on managed disposal; the base call runs in
            // both cases.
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
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.chkAutostart = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.numYears = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.chkDelDir = new System.Windows.Forms.CheckBox();
            this.numVersions = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.chkVerDoc = new System.Windows.Forms.CheckBox();
            this.chkLoadSubDir = new System.Windows.Forms.CheckBox();
            this.chkDelFile = new System.Windows.Forms.CheckBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkCreateLog = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkWatchedFolders = new System.Windows.Forms.CheckBox();
            this.chkContentIntake = new System.Windows.Forms.CheckBox();
            this.groupBoxSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numYears)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numVersions)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Controls.Add(this.chkAutostart);
            this.groupBoxSettings.Controls.Add(this.label5);
            this.groupBoxSettings.Controls.Add(this.numYears);
            this.groupBoxSettings.Controls.Add(this.label4);
            this.groupBoxSettings.Controls.Add(this.chkDelDir);
            this.groupBoxSettings.Controls.Add(this.numVersions);
            this.groupBoxSettings.Controls.Add(this.label3);
            this.groupBoxSettings.Controls.Add(this.chkVerDoc);
            this.groupBoxSettings.Controls.Add(this.chkLoadSubDir);
            this.groupBoxSettings.Controls.Add(this.chkDelFile);
            this.groupBoxSettings.Location = new System.Drawing.Point(16, 12);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(332, 184);
            this.groupBoxSettings.TabIndex = 8;
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = "Settings";
            // 
            // chkAutostart
            // 
            this.chkAutostart.Location = new System.Drawing.Point(16, 104);
            this.chkAutostart.Name = "chkAutostart";
            this.chkAutostart.Size = new System.Drawing.Size(204, 16);
            this.chkAutostart.TabIndex = 12;
            this.chkAutostart.Text = "Autostart Loading";
            this.chkAutostart.CheckedChanged += new System.EventHandler(this.chkAutostart_CheckedChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(176, 156);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(116, 16);
            this.label5.TabIndex = 11;
            this.label5.Text = "0 = no expiration";
            // 
            // numYears
            // 
            this.numYears.Location = new System.Drawing.Point(120, 156);
            this.numYears.Minimum = new decimal(new int[] {
                                                              0,
                                                              0,
                                                              0,
                                                              0});
            this.numYears.Name = "numYears";
            this.numYears.Size = new System.Drawing.Size(52, 20);
            this.numYears.TabIndex = 10;
            this.numYears.Value = new decimal(new int[] {
                                                            7,
                                                            0,
                                                            0,
                                                            0});
            this.numYears.ValueChanged += new System.EventHandler(this.numYears_ValueChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 156);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 16);
            this.label4.TabIndex = 9;
            this.label4.Text = "Expiration years:";
            // 
            // chkDelDir
            // 
            this.chkDelDir.Location = new System.Drawing.Point(16, 44);
            this.chkDelDir.Name = "chkDelDir";
            this.chkDelDir.Size = new System.Drawing.Size(204, 16);
            this.chkDelDir.TabIndex = 8;
            this.chkDelDir.Text = "Delete directory on successful load";
            this.chkDelDir.CheckedChanged += new System.EventHandler(this.chkDelDir_CheckedChanged);
            this.chkDelDir.MouseHover += new System.EventHandler(this.chkDelDir_MouseHover);
            // 
            // numVersions
            // 
            this.numVersions.Location = new System.Drawing.Point(120, 132);
            this.numVersions.Maximum = new decimal(new int[] {
                                                                 10,
                                                                 0,
                                                                 0,
                                                                 0});
            this.numVersions.Minimum = new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0});
            this.numVersions.Name = "numVersions";
            this.numVersions.Size = new System.Drawing.Size(52, 20);
            this.numVersions.TabIndex = 7;
            this.numVersions.Value = new decimal(new int[] {
                                                               4,
                                                               0,
                                                               0,
                                                               0});
            this.numVersions.ValueChanged += new System.EventHandler(this.numVersions_ValueChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 132);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 20);
            this.label3.TabIndex = 6;
            this.label3.Text = "Max versions:";
            // 
            // chkVerDoc
            // 
            this.chkVerDoc.Location = new System.Drawing.Point(16, 84);
            this.chkVerDoc.Name = "chkVerDoc";
            this.chkVerDoc.Size = new System.Drawing.Size(204, 16);
            this.chkVerDoc.TabIndex = 5;
            this.chkVerDoc.Text = "Version documents";
            this.chkVerDoc.CheckedChanged += new System.EventHandler(this.chkVerDoc_CheckedChanged);
            this.chkVerDoc.MouseHover += new System.EventHandler(this.chkVerDoc_MouseHover);
            // 
            // chkLoadSubDir
            // 
            this.chkLoadSubDir.Location = new System.Drawing.Point(16, 24);
            this.chkLoadSubDir.Name = "chkLoadSubDir";
            this.chkLoadSubDir.Size = new System.Drawing.Size(208, 16);
            this.chkLoadSubDir.TabIndex = 4;
            this.chkLoadSubDir.Text = "Load subdirectories";
            this.chkLoadSubDir.CheckedChanged += new System.EventHandler(this.chkLoadSubDir_CheckedChanged);
            this.chkLoadSubDir.MouseHover += new System.EventHandler(this.chkLoadSubDir_MouseHover);
            // 
            // chkDelFile
            // 
            this.chkDelFile.Location = new System.Drawing.Point(16, 64);
            this.chkDelFile.Name = "chkDelFile";
            this.chkDelFile.Size = new System.Drawing.Size(208, 16);
            this.chkDelFile.TabIndex = 3;
            this.chkDelFile.Text = "Delete file on successful load";
            this.chkDelFile.CheckedChanged += new System.EventHandler(this.chkDelFile_CheckedChanged);
            this.chkDelFile.MouseHover += new System.EventHandler(this.chkDelFile_MouseHover);
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(360, 24);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(52, 24);
            this.cmdOK.TabIndex = 9;
            this.cmdOK.Text = "Save";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(360, 60);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(52, 24);
            this.cmdCancel.TabIndex = 10;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 349);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(432, 22);
            this.statusBar1.TabIndex = 12;
            this.statusBar1.Text = "statusBar1";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkCreateLog);
            this.groupBox1.Location = new System.Drawing.Point(16, 208);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(332, 48);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Reporting";
            // 
            // chkCreateLog
            // 
            this.chkCreateLog.Location = new System.Drawing.Point(12, 20);
            this.chkCreateLog.Name = "chkCreateLog";
            this.chkCreateLog.Size = new System.Drawing.Size(208, 16);
            this.chkCreateLog.TabIndex = 9;
            this.chkCreateLog.Text = "Create log file";
            this.chkCreateLog.CheckedChanged += new System.EventHandler(this.chkCreateLog_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chkWatchedFolders);
            this.groupBox3.Controls.Add(this.chkContentIntake);
            this.groupBox3.Location = new System.Drawing.Point(16, 268);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(328, 72);
            this.groupBox3.TabIndex = 14;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Loading Engine Preference";
            // 
            // chkWatchedFolders
            // 
            this.chkWatchedFolders.Location = new System.Drawing.Point(12, 48);
            this.chkWatchedFolders.Name = "chkWatchedFolders";
            this.chkWatchedFolders.Size = new System.Drawing.Size(304, 16);
            this.chkWatchedFolders.TabIndex = 12;
            this.chkWatchedFolders.Text = "Use Watched Folders?";
            this.chkWatchedFolders.CheckedChanged += new System.EventHandler(this.chkWatchedFolders_CheckedChanged);
            // 
            // chkContentIntake
            // 
            this.chkContentIntake.Location = new System.Drawing.Point(12, 24);
            this.chkContentIntake.Name = "chkContentIntake";
            this.chkContentIntake.Size = new System.Drawing.Size(304, 16);
            this.chkContentIntake.TabIndex = 11;
            this.chkContentIntake.Text = "Use Docushare Content Intake?";
            this.chkContentIntake.CheckedChanged += new System.EventHandler(this.chkContentIntake_CheckedChanged);
            // 
            // raltetecPref
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(432, 371);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.groupBoxSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "raltetecPref";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preferences";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmPref_Closing);
            this.Load += new System.EventHandler(this.frmPref_Load);
            this.groupBoxSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numYears)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numVersions)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        void frmPref_Load(object sender, System.EventArgs e)
        {
            ((Form)sender).Text = Application.ProductName + " - Preferences";
            // A form built with cfgFile has not read its file yet, so the first display loads it
            // and reports problems.
            if ( ! fileIsLoaded )
            {
                LoadPreferenceInfo(sPreferenceFile, true);
            }

            // With nothing loaded, marking dirty makes Save write a new file from the current
            // values (numVersions 4, numYears 7, boxes unchecked) and makes closing offer to save.
            if ( ! fileIsLoaded )
            {
                bDirty = true;
            }

            // Set last so checkbox changes caused by the load above do not show the content intake
            // warning.
            bInit = true;
        }

        public bool isFileLoaded
        {
            get { return fileIsLoaded; }
        }
        /// <summary>
        /// Walks the element tree depth-first and applies each recognised element's trimmed inner
        /// text to its control; the parentNode argument is handed back unchanged. Boolean text must
        /// be True or False in any letter case and numbers must be integers in the control's range,
        /// otherwise Convert or the control throws and LoadPreferenceInfo reports it.
        /// </summary>
        private System.Windows.Forms.TreeNode treeWalkXML(System.Xml.XmlNode n, System.Windows.Forms.TreeNode parentNode)
        {
            System.Windows.Forms.TreeNode retNode = parentNode;
            if( n.NodeType == XmlNodeType.Element ) 
            {
                switch ( n.Name )
                {
                    // The root holds no value of its own but still reaches the child walk below.
                    case "preferences":
                        break;
                    case "loaddirs":
                        chkLoadSubDir.Checked     = Convert.ToBoolean(n.InnerText.Trim());
                        break;
                    case "deldir":
                        chkDelDir.Checked         = Convert.ToBoolean(n.InnerText.Trim());
                        break;
                    case "delfile":
                        chkDelFile.Checked        = Convert.ToBoolean(n.InnerText.Trim());
                        break;
                    case "versiondoc":
                        chkVerDoc.Checked         = Convert.ToBoolean(n.InnerText.Trim());
                        break;
                    case "autostart":
                        chkAutostart.Checked      = Convert.ToBoolean(n.InnerText.Trim());
                        break;
                    case "maxversion":
                        // numVersions accepts 1 to 10, so a stored 0 or 11 throws
                        // ArgumentOutOfRangeException and the rest of the walk is abandoned.
                        numVersions.Value          = Convert.ToInt32(n.InnerText.Trim());
                        break;
                    case "expiration":
                        // numYears takes 0 (no expiration) to the default maximum of 100; a stored
                        // value outside that range throws here.
                        numYears.Value            = Convert.ToInt32(n.InnerText.Trim());
                        break;
                    case "logstatus":
                        chkCreateLog.Checked      = Convert.ToBoolean(n.InnerText.Trim());
                        break;
                    case "useContentIntake":
                        chkContentIntake.Checked  = Convert.ToBoolean(n.InnerText.Trim());
                        break;
                    case "useWatchedFolders":
                        chkWatchedFolders.Checked = Convert.ToBoolean(n.InnerText.Trim());
                        break;

                   // Unknown elements are only echoed to the console, so extra elements in the
                   // file do not stop loading.
                   default:
                        Console.WriteLine(n.Name + "=" + n.InnerText.Trim());
                        break;
                }
            }

            // Children are walked after the switch, including text and CDATA nodes, which change
            // nothing because only elements are examined.
            if( n.HasChildNodes ) 
            {
                foreach ( XmlNode node in n )
                {
                    retNode = treeWalkXML(node, parentNode);
                }
            }
            return retNode;
        }
        private bool SavePreferenceInfo(string fn)
        {
            // A blank name shows a message and returns false, which keeps the dialog open in
            // cmdOK_Click.
            if ( fn.Trim().Equals("") )
            {
                MessageBox.Show(this, "Filename must be specified");
                return false;
            }

            // FileMode.Create replaces any existing file, and FileShare.Read lets other readers
            // open it while it is written.
            FileStream fs              = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.Read); 
            StreamWriter w             = new StreamWriter(fs);
            w.WriteLine("<?xml version='1.0'?>");
            w.WriteLine("<preferences>");
            // Each value is wrapped in CDATA under the element name treeWalkXML reads;
            // bool.ToString gives True or False, which Convert.ToBoolean accepts, so save followed
            // by load round-trips.
            w.WriteLine("  <loaddirs><![CDATA["  + chkLoadSubDir.Checked.ToString()    +  "]]></loaddirs>");
            w.WriteLine("  <deldir><![CDATA["    + chkDelDir.Checked.ToString()        +  "]]></deldir>");
            w.WriteLine("  <delfile><![CDATA["   + chkDelFile.Checked.ToString()       +  "]]></delfile>");
            w.WriteLine("  <versiondoc><![CDATA[" + chkVerDoc.Checked.ToString()        +  "]]></versiondoc>");
            w.WriteLine("  <autostart><![CDATA[" + chkAutostart.Checked.ToString()      +  "]]></autostart>");
            // Values set from whole numbers print without a fraction, for example 4, which
            // Convert.ToInt32 reads back.
            w.WriteLine("  <maxversion><![CDATA[" + numVersions.Value.ToString()         +  "]]></maxversion>");
            w.WriteLine("  <expiration><![CDATA[" + numYears.Value.ToString()            +  "]]></expiration>");
            w.WriteLine("  <logstatus><![CDATA[" + chkCreateLog.Checked.ToString()      +  "]]></logstatus>");
            w.WriteLine("  <useContentIntake><![CDATA[" + chkContentIntake.Checked.ToString()  +  "]]></useContentIntake>");
            w.WriteLine("  <useWatchedFolders><![CDATA[" + chkWatchedFolders.Checked.ToString()  +  "]]></useWatchedFolders>");
            w.WriteLine("</preferences>");

            w.Close();
            fs.Close();
            // Only a completed write clears the dirty flag.
            bDirty = false;
            return true;
        }

        /// <summary>
        /// Resolves the file name, checks that the file exists, then parses it into the controls.
        /// chatty governs only the not-specified and not-found messages; parse errors are always
        /// shown.
        /// </summary>
        private void LoadPreferenceInfo(string fn, bool chatty)
        {
            // A null name selects preference.xml in a CompanyName\ProductName folder under
            // ApplicationData, creating the folder when it is absent.
            if ( fn == null )
            {
                // vars used to create/copy the preferences file to ApplicationData directory
                string dirName = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Application.CompanyName, Application.ProductName);

                if ( ! Directory.Exists(dirName) )
                {
                    Directory.CreateDirectory(dirName);
                }

                sPreferenceFile = Path.Combine(dirName, "preference.xml");

                // On first use the preference.xml in the executable's folder is copied as a
                // starting file; without one the user file stays missing and the existence check
                // below returns.
                if ( ! File.Exists(sPreferenceFile) )
                {
                    string src = Path.Combine(Application.StartupPath, "preference.xml");
                    if ( File.Exists(src) )
                          { File.Copy(src, sPreferenceFile); }
                }
            }
            else
            {
                sPreferenceFile = fn;
            }

            // Only an empty fn can reach this, because a null fn was replaced with the default
            // path above.
            if ( sPreferenceFile == null || sPreferenceFile.Length == 0 )
            {
                if ( chatty )
                {
                    MessageBox.Show("Preferences file not specified.");
                }
                return;
            }

            if ( ! File.Exists(sPreferenceFile) )
            {
                if ( chatty )
                {
                    MessageBox.Show("Preferences file does not exist: " + sPreferenceFile);
                }
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            try 
            {
                System.Xml.XmlDocument currDoc  = new System.Xml.XmlDocument();
                // With no resolver the document loads without fetching external DTDs or entities.
                currDoc.XmlResolver = null;
                currDoc.Load(sPreferenceFile);
                // Applying values fires each changed control's handler and sets bDirty, so the
                // flag is cleared only after the walk, and fileIsLoaded turns true only when the
                // whole walk succeeded.
                treeWalkXML(currDoc.DocumentElement, null);
                bDirty = false;
                fileIsLoaded = true;
            }
            catch (System.Exception ex)
            {
                // A read or parse failure is shown even when chatty is false; fileIsLoaded keeps
                // its earlier value.
                MessageBox.Show(this, ex.Message);
            }

            // Placed after the catch, so the cursor resets whether the load succeeded or failed.
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Saves only when something changed and stays open if the save refuses an empty name; a
        /// successful save clears bDirty, so the Closing prompt stays silent.
        /// </summary>
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            if ( bDirty )
            {
                if ( ! SavePreferenceInfo(sPreferenceFile) )
                {
                    return;
                }
            }
            Close();
        }

        /// <summary>
        /// Runs on every close path, including the title-bar button; it never cancels the close, so
        /// answering No leaves the edits unwritten.
        /// </summary>
        private void frmPref_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SaveIfDirty();
        }
        private void SaveIfDirty()
        {
            if ( bDirty )
            {
                DialogResult dr = MessageBox.Show(this, "Unsaved changes detected. Save changes?",
                    "Save changes",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);
                if ( dr == DialogResult.Yes )
                {
                    SavePreferenceInfo(sPreferenceFile);
                }
            }
        }

        private void chkLoadSubDir_CheckedChanged(object sender, System.EventArgs e)
        {
            bDirty = true;
        }

        /// <summary>
        /// Keeps the rule that deleting directories implies deleting files, with the reverse half
        /// in chkDelFile_CheckedChanged; neither loops, since each sets the other box to a state
        /// that triggers no further change. Example: a file with deldir True then delfile False
        /// loads deldir checked, which checks delfile, then delfile is cleared, which clears
        /// deldir, leaving both false.
        /// </summary>
        private void chkDelDir_CheckedChanged(object sender, System.EventArgs e)
        {
            bDirty = true;
            if ( chkDelDir.Checked )
            {
                chkDelFile.Checked = true;
            }
        }

        private void chkDelFile_CheckedChanged(object sender, System.EventArgs e)
        {
            bDirty = true;
            if ( ! chkDelFile.Checked )
            {
                chkDelDir.Checked = false;
            }
        }

        private void chkVerDoc_CheckedChanged(object sender, System.EventArgs e)
        {
            bDirty = true;
        }

        /// <summary>
        /// Each p property reads its control, first loading silently if needed and throwing
        /// ApplicationException when no file could be loaded; the result also reflects unsaved
        /// edits made in the open dialog.
        /// </summary>
        public bool pAutostart
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkAutostart.Checked;
            }
        }
        public bool pLoadSubDir
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkLoadSubDir.Checked;
            }
        }

        public bool pDelDirOnLoad
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkDelDir.Checked;
            }
        }
        public bool pDelFileOnLoad
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkDelFile.Checked;
            }
        }
        public bool pVersionDocs
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkVerDoc.Checked;
            }
        }
        public int pMaxVersions
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                // The decimal passes through its text, so a value of 4 becomes "4" and then 4.
                return Convert.ToInt32(numVersions.Value.ToString());
            }
        }
        public int pExpirationYears
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                // The value is at least 0 (no expiration) because of the control minimum.
                return Convert.ToInt32(numYears.Value.ToString());
            }
        }

        public bool pCreateLogFile
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkCreateLog.Checked;
            }
        }

        public bool pUseContentIntake
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkContentIntake.Checked;
            }
        }

        public bool pUseWatchedFolders
        {
            get 
            {
                if ( ! fileIsLoaded )
                {
                    LoadPreferenceInfo(sPreferenceFile, false);
                }

                if ( ! fileIsLoaded )
                {
                    throw new ApplicationException("Preferences file not loaded");
                }

                return chkWatchedFolders.Checked;
            }
        }

        /// <summary>
        /// Spinner changes count as edits just like checkbox changes.
        /// </summary>
        private void numVersions_ValueChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

        private void numYears_ValueChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

        /// <summary>
        /// Cancel still offers to save pending changes; clearing bDirty afterwards stops the
        /// Closing handler from asking a second time.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            SaveIfDirty();
            bDirty = false;
            Close();    		
        }

        /// <summary>
        /// Each hover handler puts a one-line description of its box in the status bar.
        /// </summary>
        private void chkLoadSubDir_MouseHover(object sender, EventArgs e)
        {
            statusBar1.Text = "Load subdirectories to Docushare, if checked.";
        }

        private void chkDelDir_MouseHover(object sender, EventArgs e)
        {
            statusBar1.Text = "Delete subdirectories from local disk after upload to Docushare, if checked.";
        }

        private void chkDelFile_MouseHover(object sender, EventArgs e)
        {
            statusBar1.Text = "Delete files from local disk after upload to Docushare, if checked.";
        }

        private void chkVerDoc_MouseHover(object sender, EventArgs e)
        {
            statusBar1.Text = "Version documents on Docushare (if file already exists), if checked.";
        }

        private void chkReportErrors_CheckedChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

        private void chkShowStatus_CheckedChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

        private void chkCreateLog_CheckedChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

        private void chkAutostart_CheckedChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

        private void txtDSN_TextChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

        /// <summary>
        /// The warning shows only when the box becomes checked after the Load event has finished;
        /// values applied by an earlier load set bDirty but stay silent.
        /// </summary>
        private void chkContentIntake_CheckedChanged(object sender, EventArgs e)
        {
            bDirty = true;

            if ( chkContentIntake.Checked && bInit )
            {
                // tell the user that they might want to verify the content intake space configuration
                MessageBox.Show(this, "Verify content intake configuration is properly configured.\nSettings->Content Intake...", "Content Intake",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
            }
        }

        private void chkWatchedFolders_CheckedChanged(object sender, EventArgs e)
        {
            bDirty = true;
        }

    }
}
