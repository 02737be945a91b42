/*
 * Loads one watched-folder list row into the dialog's fields, lets the user change them, and
 * writes them back after a validated Save. The row given to the constructor is the state every
 * handler shares: the constructor reads its keyed sub-items, cmdSave_Click overwrites them, and
 * cmdRemove_Click deletes the row from its ListView. Up to three extra properties are stored as
 * one sub-item string of name=value pairs separated by a semicolon and a tab. That string is
 * parsed in the constructor and rebuilt in cmdSave_Click. The move-to checkbox enables or disables
 * the move directory box and its browse button.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace IxvaTor
{
    /// <summary>
    /// Edits one row of a watched-folder list in place. Save writes the fields back to the row's
    /// keyed sub-items, and Remove deletes the row. Both then mark the owning raltetecWatched form
    /// dirty.
    /// </summary>
    public class raltetecEditWatchedDir : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtWatchedDir;
        private System.Windows.Forms.Button cmdExploreWatchedDir;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkMoveFiles;
        private System.Windows.Forms.TextBox txtMoveDir;
        private System.Windows.Forms.Button cmdExploreMoveDir;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtPropertyValue3;
        private System.Windows.Forms.TextBox txtPropertyValue2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtPropertyValue1;
        private System.Windows.Forms.TextBox txtPropertyName2;
        private System.Windows.Forms.TextBox txtPropertyName1;
        private System.Windows.Forms.TextBox txtPropertyName3;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.FolderBrowserDialog folderDialog;
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdRemove;
		private System.Windows.Forms.TextBox txtCollectionID;
		private System.Windows.Forms.Label label9;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The row being edited, set only by the row constructor. Save and Remove dereference it,
        /// so they need a form built with that constructor.
        /// </summary>
        private ListViewItem theRow;

        public raltetecEditWatchedDir()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

        }

        public raltetecEditWatchedDir(ListViewItem rowToEdit)
        {
            InitializeComponent();
            theRow = rowToEdit;

            // The row must carry sub-items keyed path, filter, destcol, copydir and properties,
            // since each key's index is used directly to read the text.
            int ix = theRow.SubItems.IndexOfKey("path");
            this.txtWatchedDir.Text = theRow.SubItems[ix].Text;

            ix = theRow.SubItems.IndexOfKey("filter");
            this.txtFilter.Text = theRow.SubItems[ix].Text;

			ix = theRow.SubItems.IndexOfKey("destcol");
			this.txtCollectionID.Text = theRow.SubItems[ix].Text;

			ix = theRow.SubItems.IndexOfKey("copydir");
            string copydir = theRow.SubItems[ix].Text;
            // An empty copydir means files are not moved after upload, so the checkbox starts
            // unchecked.
            if (copydir.Length > 0)
            {
                this.chkMoveFiles.Checked = true;
                this.txtMoveDir.Text = copydir;
            }
            else
            {
                // Setting Checked to false on a box that is already unchecked raises no
                // CheckedChanged, so the move controls are disabled here directly rather than by
                // chkMoveFiles_CheckedChanged.
                this.chkMoveFiles.Checked = false;
                this.txtMoveDir.Text = "";
                this.txtMoveDir.Enabled = false;
                this.cmdExploreMoveDir.Enabled = false;
            }

            ix = theRow.SubItems.IndexOfKey("properties");
            string properties = theRow.SubItems[ix].Text;
            if (properties.Length > 0)
            {
                // For "Author=Smith;\tTitle=a=b" this gives two pairs. Empty entries, such as one
                // after a trailing separator, are dropped, and any pairs past the third are
                // ignored.
                String[] pairs = properties.Split(new string[] { ";\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (pairs.Length > 0)
                {
                    // The limit of 2 splits only at the first '=', so "Title=a=b" gives name
                    // "Title" and value "a=b". A pair with no '=' becomes a name with an empty
                    // value.
                    string[] splitpair = pairs[0].Split(new char[] { '=' }, 2);
                    txtPropertyName1.Text = splitpair[0];
                    if (splitpair.Length == 2)
                        txtPropertyValue1.Text = splitpair[1];
                    else
                        txtPropertyValue1.Text = "";
                }
                if (pairs.Length > 1)
                {
                    string[] splitpair = pairs[1].Split(new char[] { '=' }, 2);
                    txtPropertyName2.Text = splitpair[0];
                    if (splitpair.Length == 2)
                        txtPropertyValue2.Text = splitpair[1];
                    else
                        txtPropertyValue2.Text = "";
                }
                if (pairs.Length > 2)
                {
                    string[] splitpair = pairs[2].Split(new char[] { '=' }, 2);
                    txtPropertyName3.Text = splitpair[0];
                    if (splitpair.Length == 2)
                        txtPropertyValue3.Text = splitpair[1];
                    else
                        txtPropertyValue3.Text = "";
                }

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
			this.label1 = new System.Windows.Forms.Label();
			this.txtWatchedDir = new System.Windows.Forms.TextBox();
			this.cmdExploreWatchedDir = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.chkMoveFiles = new System.Windows.Forms.CheckBox();
			this.txtMoveDir = new System.Windows.Forms.TextBox();
			this.cmdExploreMoveDir = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtPropertyValue3 = new System.Windows.Forms.TextBox();
			this.txtPropertyValue2 = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtPropertyValue1 = new System.Windows.Forms.TextBox();
			this.txtPropertyName2 = new System.Windows.Forms.TextBox();
			this.txtPropertyName1 = new System.Windows.Forms.TextBox();
			this.txtPropertyName3 = new System.Windows.Forms.TextBox();
			this.txtFilter = new System.Windows.Forms.TextBox();
			this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.cmdSave = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdRemove = new System.Windows.Forms.Button();
			this.txtCollectionID = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(99, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Watched Directory:";
			// 
			// txtWatchedDir
			// 
			this.txtWatchedDir.Location = new System.Drawing.Point(12, 25);
			this.txtWatchedDir.Name = "txtWatchedDir";
			this.txtWatchedDir.Size = new System.Drawing.Size(510, 20);
			this.txtWatchedDir.TabIndex = 1;
			// 
			// cmdExploreWatchedDir
			// 
			this.cmdExploreWatchedDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmdExploreWatchedDir.Location = new System.Drawing.Point(528, 25);
			this.cmdExploreWatchedDir.Name = "cmdExploreWatchedDir";
			this.cmdExploreWatchedDir.Size = new System.Drawing.Size(28, 20);
			this.cmdExploreWatchedDir.TabIndex = 2;
			this.cmdExploreWatchedDir.Text = "...";
			this.cmdExploreWatchedDir.UseVisualStyleBackColor = true;
			this.cmdExploreWatchedDir.Click += new System.EventHandler(this.cmdExploreWatchedDir_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 93);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(126, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Destination Collection ID:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 60);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(51, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "File Filter:";
			// 
			// chkMoveFiles
			// 
			this.chkMoveFiles.AutoSize = true;
			this.chkMoveFiles.Location = new System.Drawing.Point(15, 127);
			this.chkMoveFiles.Name = "chkMoveFiles";
			this.chkMoveFiles.Size = new System.Drawing.Size(159, 17);
			this.chkMoveFiles.TabIndex = 5;
			this.chkMoveFiles.Text = "Move Files After Uploading?";
			this.chkMoveFiles.UseVisualStyleBackColor = true;
			this.chkMoveFiles.CheckedChanged += new System.EventHandler(this.chkMoveFiles_CheckedChanged);
			// 
			// txtMoveDir
			// 
			this.txtMoveDir.Location = new System.Drawing.Point(38, 150);
			this.txtMoveDir.Name = "txtMoveDir";
			this.txtMoveDir.Size = new System.Drawing.Size(484, 20);
			this.txtMoveDir.TabIndex = 6;
			// 
			// cmdExploreMoveDir
			// 
			this.cmdExploreMoveDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmdExploreMoveDir.Location = new System.Drawing.Point(528, 150);
			this.cmdExploreMoveDir.Name = "cmdExploreMoveDir";
			this.cmdExploreMoveDir.Size = new System.Drawing.Size(28, 20);
			this.cmdExploreMoveDir.TabIndex = 7;
			this.cmdExploreMoveDir.Text = "...";
			this.cmdExploreMoveDir.UseVisualStyleBackColor = true;
			this.cmdExploreMoveDir.Click += new System.EventHandler(this.cmdExploreMoveDir_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txtPropertyValue3);
			this.groupBox1.Controls.Add(this.txtPropertyValue2);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.txtPropertyValue1);
			this.groupBox1.Controls.Add(this.txtPropertyName2);
			this.groupBox1.Controls.Add(this.txtPropertyName1);
			this.groupBox1.Controls.Add(this.txtPropertyName3);
			this.groupBox1.Location = new System.Drawing.Point(21, 188);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(535, 129);
			this.groupBox1.TabIndex = 11;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Additional DocuShare Properties";
			// 
			// txtPropertyValue3
			// 
			this.txtPropertyValue3.Location = new System.Drawing.Point(208, 97);
			this.txtPropertyValue3.Name = "txtPropertyValue3";
			this.txtPropertyValue3.Size = new System.Drawing.Size(318, 20);
			this.txtPropertyValue3.TabIndex = 13;
			// 
			// txtPropertyValue2
			// 
			this.txtPropertyValue2.Location = new System.Drawing.Point(208, 71);
			this.txtPropertyValue2.Name = "txtPropertyValue2";
			this.txtPropertyValue2.Size = new System.Drawing.Size(318, 20);
			this.txtPropertyValue2.TabIndex = 11;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(189, 100);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(13, 13);
			this.label8.TabIndex = 8;
			this.label8.Text = "=";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(189, 74);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(13, 13);
			this.label7.TabIndex = 7;
			this.label7.Text = "=";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(205, 26);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(79, 13);
			this.label6.TabIndex = 6;
			this.label6.Text = "Property Value:";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(15, 26);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(80, 13);
			this.label5.TabIndex = 5;
			this.label5.Text = "Property Name:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(189, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(13, 13);
			this.label4.TabIndex = 4;
			this.label4.Text = "=";
			// 
			// txtPropertyValue1
			// 
			this.txtPropertyValue1.Location = new System.Drawing.Point(208, 45);
			this.txtPropertyValue1.Name = "txtPropertyValue1";
			this.txtPropertyValue1.Size = new System.Drawing.Size(318, 20);
			this.txtPropertyValue1.TabIndex = 9;
			// 
			// txtPropertyName2
			// 
			this.txtPropertyName2.Location = new System.Drawing.Point(18, 71);
			this.txtPropertyName2.Name = "txtPropertyName2";
			this.txtPropertyName2.Size = new System.Drawing.Size(165, 20);
			this.txtPropertyName2.TabIndex = 10;
			this.txtPropertyName2.Leave += new System.EventHandler(this.txtPropertyName2_Leave);
			// 
			// txtPropertyName1
			// 
			this.txtPropertyName1.Location = new System.Drawing.Point(18, 45);
			this.txtPropertyName1.Name = "txtPropertyName1";
			this.txtPropertyName1.Size = new System.Drawing.Size(165, 20);
			this.txtPropertyName1.TabIndex = 8;
			this.txtPropertyName1.Leave += new System.EventHandler(this.txtPropertyName1_Leave);
			// 
			// txtPropertyName3
			// 
			this.txtPropertyName3.Location = new System.Drawing.Point(18, 97);
			this.txtPropertyName3.Name = "txtPropertyName3";
			this.txtPropertyName3.Size = new System.Drawing.Size(165, 20);
			this.txtPropertyName3.TabIndex = 12;
			this.txtPropertyName3.Leave += new System.EventHandler(this.txtPropertyName3_Leave);
			// 
			// txtFilter
			// 
			this.txtFilter.Location = new System.Drawing.Point(69, 57);
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.Size = new System.Drawing.Size(129, 20);
			this.txtFilter.TabIndex = 4;
			this.txtFilter.Text = "*.*";
			// 
			// cmdSave
			// 
			this.cmdSave.Location = new System.Drawing.Point(142, 334);
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.Size = new System.Drawing.Size(57, 21);
			this.cmdSave.TabIndex = 20;
			this.cmdSave.Text = "Save";
			this.cmdSave.UseVisualStyleBackColor = true;
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(365, 334);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(57, 21);
			this.cmdCancel.TabIndex = 22;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.UseVisualStyleBackColor = true;
			// 
			// cmdRemove
			// 
			this.cmdRemove.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdRemove.Location = new System.Drawing.Point(222, 334);
			this.cmdRemove.Name = "cmdRemove";
			this.cmdRemove.Size = new System.Drawing.Size(120, 21);
			this.cmdRemove.TabIndex = 23;
			this.cmdRemove.Text = "Remove This Entry";
			this.cmdRemove.UseVisualStyleBackColor = true;
			this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
			// 
			// txtCollectionID
			// 
			this.txtCollectionID.Location = new System.Drawing.Point(144, 90);
			this.txtCollectionID.MaxLength = 7;
			this.txtCollectionID.Name = "txtCollectionID";
			this.txtCollectionID.Size = new System.Drawing.Size(65, 20);
			this.txtCollectionID.TabIndex = 24;
			this.txtCollectionID.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCollectionID_KeyPress);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label9.Location = new System.Drawing.Point(215, 93);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(193, 13);
			this.label9.TabIndex = 25;
			this.label9.Text = "(Not used during Content Intake mode.)";
			// 
			// raltetecEditWatchedDir
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(567, 367);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.txtCollectionID);
			this.Controls.Add(this.cmdRemove);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdSave);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cmdExploreMoveDir);
			this.Controls.Add(this.txtMoveDir);
			this.Controls.Add(this.chkMoveFiles);
			this.Controls.Add(this.txtFilter);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cmdExploreWatchedDir);
			this.Controls.Add(this.txtWatchedDir);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "raltetecEditWatchedDir";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Edit Watched Directory";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Unchecking throws away the typed path, so checking the box again starts from an empty
        /// box that validate rejects until it is filled.
        /// </summary>
        private void chkMoveFiles_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((CheckBox)sender).Checked)
            {
                this.txtMoveDir.Enabled = true;
                this.cmdExploreMoveDir.Enabled = true;
            }
            else
            {
                this.txtMoveDir.Text = "";
                this.txtMoveDir.Enabled = false;
                this.cmdExploreMoveDir.Enabled = false;
            }
        }

        private void cmdExploreMoveDir_Click(object sender, System.EventArgs e)
        {
            // Explore for the appropriate folder to move to and drop in the textbox
            if (this.txtMoveDir.Text.Length > 0)
                this.folderDialog.SelectedPath = this.txtMoveDir.Text;
            else
                this.folderDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);

            // The two browse buttons share one FolderBrowserDialog, so each sets its own
            // description and new-folder option before showing it.
            this.folderDialog.Description = "Select folder to move to";
            this.folderDialog.ShowNewFolderButton = true;
            DialogResult result = folderDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.txtMoveDir.Text = this.folderDialog.SelectedPath;
            }
        }

        private void cmdExploreWatchedDir_Click(object sender, System.EventArgs e)
        {
            // Explore for the appropriate folder to watch and drop in the textbox
            if (this.txtWatchedDir.Text.Length > 0)
                this.folderDialog.SelectedPath = this.txtWatchedDir.Text;
            else
                this.folderDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
        
            this.folderDialog.Description = "Select folder to watch";
            this.folderDialog.ShowNewFolderButton = false;
            DialogResult result = folderDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.txtWatchedDir.Text = this.folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Returns every problem found, one per line. An empty string means the fields may be
        /// saved.
        /// </summary>
        private string validate()
        {
            string errors = "";
            if (this.txtWatchedDir.Text.Length == 0)
                errors += "Watched directory not specified.\n";
            else if (!Directory.Exists(this.txtWatchedDir.Text))
                errors += "Watched directory does not exist.\n";

            if (this.txtFilter.Text.Length == 0)
                errors += "Filter not specified.\n";

            if (this.chkMoveFiles.Checked)
            {
                if (this.txtMoveDir.Text.Length == 0)
                    errors += "Move-to directory not specified.\n";
                else if (!Directory.Exists(this.txtMoveDir.Text))
                    errors += "Move-to directory does not exist.\n";
            }
            return errors;
        }

        private void cmdSave_Click(object sender, System.EventArgs e)
        {
            // Validate
            string msg = this.validate();
            if (msg.Length > 0)
            {
                MessageBox.Show(msg, "Validation failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The dialog stays open so the user can correct the fields listed in the message;
                // only a valid Save closes it with OK.
                this.DialogResult = DialogResult.None;
                return;
            }
        
            // The sub-items are looked up by the same keys the constructor read, so the list row
            // shows the edited values as soon as Save succeeds.
            theRow.SubItems[theRow.SubItems.IndexOfKey("path")].Text = this.txtWatchedDir.Text;
            theRow.SubItems[theRow.SubItems.IndexOfKey("filter")].Text = this.txtFilter.Text;
			theRow.SubItems[theRow.SubItems.IndexOfKey("destcol")].Text = this.txtCollectionID.Text;

			// After validation, a checked box always has a path here, so the else branch writes an
			// empty copydir only when moving is turned off.
			if (this.chkMoveFiles.Checked && this.txtMoveDir.Text.Length > 0) 
            {
                 theRow.SubItems[theRow.SubItems.IndexOfKey("copydir")].Text = this.txtMoveDir.Text;
            }
            else
            {
                theRow.SubItems[theRow.SubItems.IndexOfKey("copydir")].Text = "";
            }

            // Property Name/Values
            string props = "";
            // Slots with an empty name are skipped, and a separator goes in only between pairs. If
            // only slot 2 is filled, props becomes "Name2=Val2", and reopening the row shows it in
            // slot 1.
            if (this.txtPropertyName1.Text.Length > 0)
                props = this.txtPropertyName1.Text + '=' + this.txtPropertyValue1.Text;
            if (this.txtPropertyName2.Text.Length > 0)
            {
                if (props.Length > 0)
                    props += ";\t";
                props += this.txtPropertyName2.Text + '=' + this.txtPropertyValue2.Text;
            }
            if (this.txtPropertyName3.Text.Length > 0)
            {
                if (props.Length > 0)
                    props += ";\t";
                props += this.txtPropertyName3.Text + '=' + this.txtPropertyValue3.Text;
            }
            theRow.SubItems[theRow.SubItems.IndexOfKey("properties")].Text = props;

            ((raltetecWatched)theRow.ListView.Parent).makeDirty();
            // The Save button has no designer DialogResult, so setting it here is what closes the
            // modal dialog, and only after the row has been written.
            this.DialogResult = DialogResult.OK;
        }

        private void cmdRemove_Click(object sender, System.EventArgs e)
        {
            // The parent form is taken before the row is removed, because a removed item no longer
            // belongs to a ListView. Its ListView's parent must be a raltetecWatched form.
            raltetecWatched watchedDirs = (raltetecWatched)theRow.ListView.Parent;
            theRow.ListView.Items.Remove(theRow);
            watchedDirs.makeDirty();
        }

        /// <summary>
        /// Save leaves out any value whose name is empty, so clearing the value here keeps the form
        /// matching what gets stored.
        /// </summary>
        private void txtPropertyName1_Leave(object sender, System.EventArgs e)
        {
            //If the first property name is cleared, clear its value, too.
            if (this.txtPropertyName1.Text.Length == 0)
                this.txtPropertyValue1.Clear();
        }

        private void txtPropertyName2_Leave(object sender, System.EventArgs e)
        {
            //If the second property name is cleared, clear its value, too.
            if (this.txtPropertyName2.Text.Length == 0)
                this.txtPropertyValue2.Clear();
        }

        private void txtPropertyName3_Leave(object sender, System.EventArgs e)
        {
            //If the third property name is cleared, clear its value, too.
            if (this.txtPropertyName3.Text.Length == 0)
                this.txtPropertyValue3.Clear();
        }

        /// <summary>
        /// Only digits and control keys such as Backspace reach the box. Together with the
        /// MaxLength of 7, typing can enter at most seven digits.
        /// </summary>
        private void txtCollectionID_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            char ch = e.KeyChar;
            if (!char.IsDigit(ch) && !char.IsControl(ch))
                e.Handled = true;
        }
    }
}
