/*
 * Edits and stores the watched directories and the polling interval kept in an XML configuration
 * file. Each ListView row holds five subitems in a fixed order: path, destination collection,
 * filter, copy directory and extra properties. The load, save and getter code all address them by
 * index 0 to 4. The file is read into the list on the form's Load or, lazily, by the first
 * property getter; the array getters then return one column of all rows as parallel arrays.
 * Changes set bDirty, which Save writes out and which closing or cancelling offers to save.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;


namespace IxvaTor
{
	/// <summary>
	/// Summary description for raltetecWatched.
	/// </summary>
	public class raltetecWatched : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdAdd;
		private System.Windows.Forms.ColumnHeader colPath;
		private System.Windows.Forms.ColumnHeader colDestCol;
		private System.Windows.Forms.ColumnHeader colFilter;
		private System.Windows.Forms.ColumnHeader colMoveTo;
		private ColumnHeader colProperties;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListView listFiles;
		private System.Windows.Forms.TextBox txtSeconds;


		private string sWatchedFile;													// Name of file we use to store anc retrieve watched dir info
		private bool bDirty;		// True iff data has changed since last save
		/// <summary>
		/// Set only after the file has parsed and been walked. The Load handler and every property
		/// getter reload while it is false, and setConfiguration clears it so the next access reads
		/// the new file.
		/// </summary>
		private bool fileIsLoaded;

		/// <summary>
		/// Lets code outside the form mark changes, so that Save writes them and closing asks
		/// whether to save.
		/// </summary>
		public void makeDirty() {
			bDirty = true;
		}

		public raltetecWatched(string cfgFile)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Both names are checked here because LoadWatchedDirs builds the default configuration
			// folder from them, and the Load handler puts ProductName in the title.
			if (Application.CompanyName == null ||
				Application.CompanyName.Length == 0)
				throw new ApplicationException("Build error: CompanyName is empty");
			if (Application.ProductName == null ||
				Application.ProductName.Length == 0)
				throw new ApplicationException("Build error: ProductName is empty");

			sWatchedFile = cfgFile;
			fileIsLoaded = false;

			bDirty = false;
		}

		public raltetecWatched()
		{

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			if (Application.CompanyName == null ||
				Application.CompanyName.Length == 0)
				throw new ApplicationException("Build error: CompanyName is empty");
			if (Application.ProductName == null ||
				Application.ProductName.Length == 0)
				throw new ApplicationException("Build error: ProductName is empty");

			// A null file name makes LoadWatchedDirs use the default location under the user's
			// application data folder.
			sWatchedFile = null;
			fileIsLoaded = false;

			bDirty = false;
		}

		/// <summary>
		/// Only points at a new file. Rows already in the list stay until the next load clears
		/// them, and bDirty is left unchanged.
		/// </summary>
		public void setConfiguration(string cfgFile) {
			sWatchedFile = cfgFile;
			fileIsLoaded = false;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.txtSeconds = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.listFiles = new System.Windows.Forms.ListView();
			this.colPath = new System.Windows.Forms.ColumnHeader();
			this.colDestCol = new System.Windows.Forms.ColumnHeader();
			this.colFilter = new System.Windows.Forms.ColumnHeader();
			this.colMoveTo = new System.Windows.Forms.ColumnHeader();
			this.colProperties = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(144, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "Watched Directories:";
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cmdOK.Location = new System.Drawing.Point(303, 205);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(73, 24);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "Save";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(390, 205);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(73, 24);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdAdd
			// 
			this.cmdAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cmdAdd.Location = new System.Drawing.Point(212, 205);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new System.Drawing.Size(73, 24);
			this.cmdAdd.TabIndex = 4;
			this.cmdAdd.Text = "Add New";
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.Location = new System.Drawing.Point(225, 176);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(60, 16);
			this.label3.TabIndex = 9;
			this.label3.Text = "seconds";
			// 
			// txtSeconds
			// 
			this.txtSeconds.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.txtSeconds.Location = new System.Drawing.Point(177, 172);
			this.txtSeconds.Name = "txtSeconds";
			this.txtSeconds.Size = new System.Drawing.Size(40, 20);
			this.txtSeconds.TabIndex = 8;
			this.txtSeconds.Text = "60";
			this.txtSeconds.TextChanged += new System.EventHandler(this.txtSeconds_TextChanged);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label2.Location = new System.Drawing.Point(18, 176);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(169, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "Checked watched folders every:";
			// 
			// listFiles
			// 
			this.listFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.listFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colPath,
            this.colDestCol,
            this.colFilter,
            this.colMoveTo,
            this.colProperties});
			this.listFiles.FullRowSelect = true;
			this.listFiles.GridLines = true;
			this.listFiles.Location = new System.Drawing.Point(20, 28);
			this.listFiles.MultiSelect = false;
			this.listFiles.Name = "listFiles";
			this.listFiles.Size = new System.Drawing.Size(655, 140);
			this.listFiles.TabIndex = 10;
			this.listFiles.TabStop = false;
			this.listFiles.UseCompatibleStateImageBehavior = false;
			this.listFiles.View = System.Windows.Forms.View.Details;
			this.listFiles.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listFiles_MouseDown);
			// 
			// colPath
			// 
			this.colPath.Tag = "path";
			this.colPath.Text = "Watched Directory";
			this.colPath.Width = 200;
			// 
			// colDestCol
			// 
			this.colDestCol.Tag = "destcol";
			this.colDestCol.Text = "Collection";
			// 
			// colFilter
			// 
			this.colFilter.Tag = "filter";
			this.colFilter.Text = "Filter";
			this.colFilter.Width = 50;
			// 
			// colMoveTo
			// 
			this.colMoveTo.Tag = "copyto";
			this.colMoveTo.Text = "Move To";
			this.colMoveTo.Width = 200;
			// 
			// colProperties
			// 
			this.colProperties.Tag = "properties";
			this.colProperties.Text = "Additional Properties";
			this.colProperties.Width = 140;
			// 
			// raltetecWatched
			// 
			this.AcceptButton = this.cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(687, 237);
			this.Controls.Add(this.listFiles);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtSeconds);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cmdAdd);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.label1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(600, 233);
			this.Name = "raltetecWatched";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Watched Folders";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmWatched_Closing);
			this.Load += new System.EventHandler(this.frmWatched_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Adds a blank row with the five subitems in the order every other method indexes, with
		/// the filter defaulting to *.*, and opens the editor on it. OK keeps the row and marks a
		/// change; any other result removes the row.
		/// </summary>
		private void cmdAdd_Click(object sender, System.EventArgs e)
		{
			ListViewItem lvi;
			ListViewItem.ListViewSubItem lvsi;
			DialogResult dr;

			lvi = this.listFiles.Items.Add("");
			lvsi = lvi.SubItems[0];
			lvsi.Name = "path";
			lvi.SubItems.Add("").Name = "destcol";
			lvi.SubItems.Add("*.*").Name = "filter";
			lvi.SubItems.Add("").Name = "copydir";
			lvi.SubItems.Add("").Name = "properties";

			// Lets pending messages run so the new row is drawn before the modal editor opens.
			Application.DoEvents();
			raltetecEditWatchedDir editDlg = new raltetecEditWatchedDir(lvi);
			dr = editDlg.ShowDialog();
			if (dr == DialogResult.OK) {
				this.bDirty = true;
			}
			else {
				lvi.Remove();
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Saves only when something changed. Close then raises Closing, and after a successful
		/// save bDirty is false, so SaveIfDirty does not ask again.
		/// </summary>
		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			if (bDirty) {
				SaveWatchedDirs(sWatchedFile);
			}
			Close();
		}

		/// <summary>
		/// A getter may already have loaded the file, and in that case the existing rows are kept.
		/// </summary>
		private void frmWatched_Load(object sender, System.EventArgs e)
		{
			((Form)sender).Text = Application.ProductName + " - Watched Folders";

			// Set default file name. Use Application Data folder if they don't have a config file
			if (!fileIsLoaded)
				LoadWatchedDirs(sWatchedFile);
		}

		/// <summary>
		/// Walks the XML depth first and fills the list. The row being filled is always the last
		/// one in the list. A dir element adds a row titled new, path sets the row's first column,
		/// and destcol, filter, copydir and properties append subitems in the order they appear.
		/// Each subitem is named after its element, and those names let the fill-in step below find
		/// the missing ones.
		/// </summary>
		private void treeWalkXML(XmlNode n, TreeNode parentNode) {

			// Read again on each call, so child elements write into the row that the most recent
			// dir element created.
			ListViewItem lvi = this.listFiles.Items.Count > 0 ? this.listFiles.Items[this.listFiles.Items.Count - 1] : null;																											  
			ListViewItem.ListViewSubItem lvSub = null;

			if (n.NodeType == XmlNodeType.Element)
			{
				switch(n.Name) {
					case "timeout":
						this.txtSeconds.Text = n.InnerText.Trim();
						break;
					case "dir": 
					{
						// lvi now refers to the new row, so the fill-in step after this dir's
						// children runs on it.
						lvi = this.listFiles.Items.Add("new");
						break;
					}

					case "path":
					{
						string strPath = n.InnerText.Trim();
						Console.WriteLine("strPath=" + strPath);
						// path adds no subitem: the row text is subitem 0, which is renamed path
						// below.
						lvi.Text = strPath;
						lvSub = lvi.SubItems[0];
						break;
					}
					case "destcol":
					{
						string strColId=n.InnerText.Trim();
						Console.WriteLine("strColId=" + strColId);
						// Subitems are appended, so their index follows document order. Each one
						// lands at the index the getters and SaveWatchedDirs read only when the
						// elements come as path, destcol, filter, copydir, properties.
						lvSub = lvi.SubItems.Add(strColId);
						break;

					}
					case "filter":
					{

						string strFilter=n.InnerText.Trim();
						Console.WriteLine("strFilter=" + strFilter);
						lvSub =  lvi.SubItems.Add(strFilter);
						break;
					}

					case "copydir":
					{

						string strDir = n.InnerText.Trim();
						Console.WriteLine("copydir=" + strDir);
						lvSub =  lvi.SubItems.Add(strDir);
						break;
					}
					case "properties":
					{

						string strProperties = n.InnerText.Trim();
						Console.WriteLine("properties=" + strProperties);
						lvSub =  lvi.SubItems.Add(strProperties);
						break;
					}
					
					case "watcheddir":
						break;
					default:
						Console.WriteLine(n.Name + "=" + n.InnerText);
						break;
				}			// end switch

				if (lvSub != null) {
					lvSub.Name = n.Name;
				}
			}																															// endif (n.NodeType == XmlNodeType.Element)
			
			if (n.HasChildNodes) {
				foreach(XmlNode child in n)
					this.treeWalkXML(child, parentNode);

				// Check each LVI. If we didn't find some of these, we want to add them.
				if (n.Name.Equals("dir")) {

					// Inserts an empty subitem at its own index for each missing element, so every
					// row ends with five subitems in the fixed order and index 4 is always valid.
					if (lvi.SubItems.IndexOfKey("destcol") == -1) {
						lvi.SubItems.Insert(1, lvSub = new ListViewItem.ListViewSubItem(lvi, ""));
						lvSub.Name = "destcol";
					}
					// If filter is missing but copydir and properties are present, the row is
					// path, destcol, copydir, properties, and inserting at index 2 restores all
					// five in order.
					if (lvi.SubItems.IndexOfKey("filter") == -1) {
						lvi.SubItems.Insert(2, lvSub = new ListViewItem.ListViewSubItem(lvi, ""));
						lvSub.Name = "filter";
					}
					if (lvi.SubItems.IndexOfKey("copydir") == -1) {
						lvi.SubItems.Insert(3, lvSub = new ListViewItem.ListViewSubItem(lvi, ""));
						lvSub.Name = "copydir";
					}
					if (lvi.SubItems.IndexOfKey("properties") == -1) {
						lvi.SubItems.Insert(4, lvSub = new ListViewItem.ListViewSubItem(lvi, ""));
						lvSub.Name = "properties";
					}
					

				}
			}		// endif (n.HasChildNodes()) 
		}			// end treeWalkXML() 

		/// <summary>
		/// Writes the file by hand and overwrites any existing one. Subitems 0 to 4 of each row go
		/// into CDATA sections, so characters such as &lt; and &amp; in paths need no escaping; the
		/// timeout text is written as it is. The layout matches what treeWalkXML reads back.
		/// </summary>
		private void SaveWatchedDirs(string fn) {
			// fn must not be null. An empty or blank name only shows a message and leaves bDirty
			// set.
			if (fn.Trim().Equals("")) {
				MessageBox.Show(this, "Filename must be specified");
				return;
			}

			FileStream fs = new FileStream(fn, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			StreamWriter sw = new StreamWriter(fs);
			sw.WriteLine("<?xml version='1.0'?>");

			sw.WriteLine("<watcheddir>");
			sw.WriteLine("  <timeout>" + this.txtSeconds.Text + "</timeout>");

			foreach (ListViewItem lvi in this.listFiles.Items) {
				sw.WriteLine("  <dir>");
				sw.WriteLine("    <path><![CDATA[" + lvi.SubItems[0].Text + "]]></path>");
				sw.WriteLine("    <destcol><![CDATA[" + lvi.SubItems[1].Text + "]]></destcol>");
				sw.WriteLine("    <filter><![CDATA[" + lvi.SubItems[2].Text + "]]></filter>");
				sw.WriteLine("    <copydir><![CDATA[" + lvi.SubItems[3].Text + "]]></copydir>");
				sw.WriteLine("    <properties><![CDATA[" + lvi.SubItems[4].Text + "]]></properties>");
				sw.WriteLine("  </dir>");
			}

			sw.WriteLine("</watcheddir>");
			sw.Close();
			fs.Close();
			this.bDirty = false;
		}

		/// <summary>
		/// Works out which file to read, then loads it. With no name it uses Watched.xml in the
		/// application data folder under CompanyName and ProductName, creating that folder if
		/// needed. If the file is not there but a Watched.xml sits next to the executable, that
		/// copy is put there first. The chosen name is kept in sWatchedFile, so later saves go to
		/// the same file.
		/// </summary>
		private void LoadWatchedDirs(string fn) {

			if (fn == null) {
				// Default to Application Settings folder
				string defDir = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
					Application.CompanyName, Application.ProductName);

				if (!Directory.Exists(defDir)) {
					Directory.CreateDirectory(defDir);
				}

				// First, check if Watched.xml exists in the defDir folder. If not, check for Watched.xml in the startup folder
				// of the application
				sWatchedFile = Path.Combine(defDir, "Watched.xml");
				if (!File.Exists(sWatchedFile)) {
					// See if it is in the current application folder
					string sConfigFile = Path.Combine(Application.StartupPath, "Watched.xml");
					if (File.Exists(sConfigFile)){
						File.Copy(sConfigFile, sWatchedFile);
					}
				}
			}
			else {		// endif fn == null
				sWatchedFile = fn;
			}

			// Reached only when an empty string was passed in; the null case always sets a path
			// above.
			if (sWatchedFile==null || sWatchedFile.Length==0) {
				MessageBox.Show("Watched Directories Configuration file not specified.");
				return;
			}

	
			// For the default location this happens when neither copy exists. fileIsLoaded stays
			// false, so a getter that started the load then throws.
			if (!File.Exists(sWatchedFile)) {
				MessageBox.Show("Watched Directories Configuration file does not exist: " + sWatchedFile);
				return;
			}


			// Cleared first because treeWalkXML appends rows and treats the last row as the
			// current one.
			this.listFiles.Items.Clear();
			// Now let's load the files
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try {
					XmlDocument settings = new XmlDocument();
					settings.Load(this.sWatchedFile);
					this.treeWalkXML(settings.DocumentElement, null);
					// Cleared after the walk, not before, because loading the timeout into
					// txtSeconds fires TextChanged, which sets bDirty.
					this.bDirty = false;
				fileIsLoaded = true;
			}
				catch (Exception x) {
				// Any load or parse error only shows its message, and fileIsLoaded stays false.
				MessageBox.Show(this, x.Message);
			}
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Runs on every close, including after Save and Cancel, and never cancels the close.
		/// </summary>
		private void frmWatched_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SaveIfDirty();
		}

		/// <summary>
		/// Answering No leaves bDirty set and the edited rows in the list, and the file is not
		/// written.
		/// </summary>
		private void SaveIfDirty() {
			if (this.bDirty) {
				DialogResult dr = MessageBox.Show(this, "Unsaved changes detected. Save changes?", "Save changes", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (dr == DialogResult.Yes) {
					SaveWatchedDirs(this.sWatchedFile);
				}
			}
		}

		private void txtSeconds_TextChanged(object sender, EventArgs e) {
			this.bDirty = true;
		}

		/// <summary>
		/// bDirty is cleared after the prompt so the Closing handler does not ask a second time.
		/// </summary>
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			SaveIfDirty();
			this.bDirty = false;
			Close();
		}

		/// <summary>
		/// Loads on first use and throws if loading still fails, for example for a missing file or
		/// a parse error. Convert.ToInt32 throws FormatException when the seconds text is empty or
		/// not a whole number.
		/// </summary>
		public int pWatchInterval {
			get {
				if (!this.fileIsLoaded)
					this.LoadWatchedDirs(this.sWatchedFile);

				// Try again if still not loaded
				if (!this.fileIsLoaded) {
					throw new ApplicationException("Watched Directories Configuration not loaded");
				}

				return Convert.ToInt32(this.txtSeconds.Text);
			}

		}

		/// <summary>
		/// Returns column col of every row in list order, so the same index in two slices refers to
		/// the same watched directory. It also clears the list's selection. For two rows whose
		/// filters are *.pdf and *.*, getSlice(2) gives *.pdf, *.*.
		/// </summary>
		private string[] getSlice(int col)
		{
			int t = 0;
			string[] watchedDirs = new string[this.listFiles.Items.Count];
			this.listFiles.SelectedItems.Clear();
			foreach(ListViewItem lvi in this.listFiles.Items) {
				watchedDirs[t++] = lvi.SubItems[col].Text;
			}
			
			return watchedDirs;
		}

		/// <summary>
		/// Column 0, the watched paths. The other array properties below return columns 1 to 4 with
		/// the same load-then-throw check.
		/// </summary>
		public string[] pWatchedDirs {
			get {
				if (!this.fileIsLoaded)
					this.LoadWatchedDirs(this.sWatchedFile);

				// Try again if still not loaded
				if (!this.fileIsLoaded) {
					throw new ApplicationException("Watched Directories Configuration not loaded");
				}

				return getSlice(0);
			}
		}

		/// <summary>
		/// Column 1, the destination collection of each row.
		/// </summary>
		public string[] pLoadCollection {
			get {
				if (!this.fileIsLoaded)
					this.LoadWatchedDirs(this.sWatchedFile);

				// Try again if still not loaded
				if (!this.fileIsLoaded) {
					throw new ApplicationException("Watched Directories Configuration not loaded");
				}

				return getSlice(1);
			}
		}

		/// <summary>
		/// Column 2, the file filters such as *.*.
		/// </summary>
		public string[] pFileFilters {
			get {
				if (!fileIsLoaded)
					this.LoadWatchedDirs(this.sWatchedFile);

				// Try again if still not loaded
				if (!this.fileIsLoaded) {
					throw new ApplicationException("Watched Directories Configuration not loaded");
				}

				return getSlice(2);
			}
		}

		/// <summary>
		/// Column 3, the copydir value of each row.
		/// </summary>
		public string[] pCopyDir {
			get {
				if (!fileIsLoaded)
					this.LoadWatchedDirs(this.sWatchedFile);

				// Try again if still not loaded
				if (!this.fileIsLoaded) {
					throw new ApplicationException("Watched Directories Configuration not loaded");
				}

				return getSlice(3);
			}
		}

		/// <summary>
		/// Column 4, the additional properties text of each row.
		/// </summary>
		public string[] pProperties {
			get {
				if (!fileIsLoaded)
					this.LoadWatchedDirs(this.sWatchedFile);

				// Try again if still not loaded
				if (!this.fileIsLoaded) {
					throw new ApplicationException("Watched Directories Configuration not loaded");
				}

				return getSlice(4);
			}
		}

		/// <summary>
		/// Pressing any mouse button over a row opens the editor on that row, handing the row over
		/// as cmdAdd_Click does. Presses on empty space, or on an empty list, do nothing.
		/// </summary>
		private void listFiles_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			if (this.listFiles.Items.Count == 0) {						// Don't even try if no items in listview
				return;
			}
			System.Windows.Forms.ListViewItem item = this.listFiles.GetItemAt(e.X, e.Y);
			if (item == null) {
				return;
			}
			raltetecEditWatchedDir editDlg = new raltetecEditWatchedDir(item);
			editDlg.ShowDialog(this);
		}

	}
}
