/*
 * Shows a dialog that loads input files into a viewer. The user picks files in a multi-select file
 * dialog, or the program scans a folder. Each file becomes an InputFileControl, stacked vertically
 * in a scrolling panel, with drill and milling files placed after the others. Every control's
 * changed event calls RefreshButtons, so OK stays enabled while any control has its option
 * checked. Pressing OK parses each checked file into the viewer, shows the result on that control,
 * then zooms and redraws the viewer once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Utilities;
using CamFileFormats;
using FileInputControls;
using Resources2;

namespace FileImport {
    public class MainForm : Form {
        /// <summary>
        /// Viewer that receives parsed files; it is used only when OK is pressed.
        /// </summary>
        Viewer.MainForm Drawing;
        /// <summary>
        /// Message buffer passed by ref to TryParseGerberFile; it is replaced before each file so
        /// each status shows only that file's messages.
        /// </summary>
        StringBuilder BuiltFilesList;
        private System.ComponentModel.IContainer components;
        private Panel listBox;
        private Button buttonBrowse;
        private Button buttonOK;
        private Label labelFileName;
        private Label labelFormat;
        private Label labelStatus;
        
        public MainForm(Viewer.MainForm drawing) {
            BuiltFilesList = new StringBuilder();
            InitializeComponent();
            Drawing = drawing;
        }

        private void buttonBrowse_Click(object sender, EventArgs e) {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title                   = "Open Gerber file or a folder containing Gerber files";
            ofd.CheckFileExists         = true;
            ofd.CheckPathExists         = true;
            // Three filter entries; the first combines the Gerber and drill extensions of the
            // other two.
            ofd.Filter                  = "Gerber and Drill|*.gbr;*.gtl;*.gbl;*.gts;*.gbs;*.gto;*.gbo;*.gtp;*.gbp;*.gm1;*.gm2;*.gm3;*.art;*.pho;*.cmp;*.sol;*.smt;*.smb;*.spt;*.smp;*.ly1;*.ly2;*.ly3;*.ly4;*.ly5;*.ly6;*.ly7;*.ly8;*.ly9;*.ly10;*.ly11;*.ly12;*.ly13;*.ly14;*.ly15;*.ly16;*.lyr;*.GX2;*.GX3;*.reaminer;*.txt;*.drl;*.drd;*.exd;*.xln;*.txt|Gerber Files|*.gbr;*.gtl;*.gbl;*.gts;*.gbs;*.gto;*.gbo;*.gtp;*.gbp;*.gm1;*.gm2;*.gm3;*.art;*.pho;*.cmp;*.sol;*.smt;*.smb;*.spt;*.smp;*.ly1;*.ly2;*.ly3;*.ly4;*.ly5;*.ly6;*.ly7;*.ly8;*.ly9;*.ly10;*.ly11;*.ly12;*.ly13;*.ly14;*.ly15;*.ly16;*.lyr;*.GBX;|Drill Files|*.reaminer;*.txt;*.drl;*.drd;*.exd;*.xln;*.txt";
            ofd.FilterIndex             = 0;
            ofd.Multiselect             = true;
            ofd.InitialDirectory = AppHelper.Selection.LastGerberDirectory;

            if (ofd.ShowDialog(this) == DialogResult.OK) {
                // Remembers the folder of the first selected file as the starting folder for the
                // next browse.
                AppHelper.Selection.LastGerberDirectory = Path.GetDirectoryName(ofd.FileName);
                // Clearing the panel means a new selection replaces the previous list instead of
                // adding to it.
                listBox.Controls.Clear ();
                // Running top offset, with each control placed 3 pixels below the last: heights of
                // 30 and 30 give tops of 0 and 33.
                int loc = 0;

                List<InputFileControl> DelayedAddition = new List<InputFileControl>();
                foreach (string filename in ofd.FileNames) {
                    InputFileControl gfp = new InputFileControl (filename);
                    // The format is detected when the InputFileControl is built. Excellon and
                    // milling files are held back so they are laid out after all other files.
                    if (
                        gfp.Document.Settings.Format == InputFilter.FormatTypes.Excellon1 || 
                        gfp.Document.Settings.Format == InputFilter.FormatTypes.Excellon2 ||
                        gfp.Document.Settings.Format == InputFilter.FormatTypes.Milling) {
                            DelayedAddition.Add(gfp);
                    }
                    else {
                        gfp.Location = new System.Drawing.Point(0, loc);
                        loc = loc + gfp.Height + 3;
                        listBox.Controls.Add(gfp);
                        gfp.AddChanged(new InputFileControl.ChangedHandler(RefreshButtons));
                        // This only ever enables OK; RefreshButtons is what disables it again.
                        if (gfp.IsOptionChecked()) {
                            buttonOK.Enabled = true;
                        }
                    }
                }
                foreach (InputFileControl gfp in DelayedAddition) {
                    gfp.Location = new System.Drawing.Point(0, loc);
                    loc = loc + gfp.Height + 3;
                    listBox.Controls.Add(gfp);
                    gfp.AddChanged(new InputFileControl.ChangedHandler(RefreshButtons));
                    if (gfp.IsOptionChecked()) {
                        buttonOK.Enabled = true;
                    }
                }
                DelayedAddition.Clear();
            }
        }

        /// <summary>
        /// Lays out scan results with the same stacking as a browse, Gerber files first and then
        /// drill files, starting at offset 0 without clearing the panel.
        /// </summary>
        public void LoadFolder(string path, bool recursive) {
            int loc = 0;
            List<InputFileControl> ListGerberFiles = new List<InputFileControl>();
            List<InputFileControl> ListDrillFiles = new List<InputFileControl>();
            ScanDirectory (path, recursive, ref ListGerberFiles, ref ListDrillFiles);
            ListGerberFiles.AddRange (ListDrillFiles);
            foreach (InputFileControl gfp in ListGerberFiles) {
                gfp.Location = new System.Drawing.Point (0, loc);
                loc = loc + gfp.Height + 3;
                listBox.Controls.Add (gfp);
                gfp.AddChanged(new InputFileControl.ChangedHandler(RefreshButtons));
                if (gfp.IsOptionChecked()) {
                    buttonOK.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Fills the two ref lists recursively. A file that throws during detection is skipped, and
        /// a folder that fails to list ends the scan of that folder only. Its sibling folders are
        /// still scanned.
        /// </summary>
        public void ScanDirectory(string path, bool recursive, ref List<InputFileControl> ListGerberFiles, ref List<InputFileControl> ListDrillFiles) {
            try {
                string[] files = Directory.GetFiles(path);
                foreach (string file in files) {
                    try {
                        InputFileControl gfp = new InputFileControl(file);
                        // Here only ASCII or Undefined files count as Gerber. Any format outside
                        // these and the drill group is dropped, unlike a browse, which keeps every
                        // file.
                        if (gfp.Document.Settings.Format == InputFilter.FormatTypes.ASCII || gfp.Document.Settings.Format == InputFilter.FormatTypes.Undefined ) {
                            ListGerberFiles.Add(gfp);
                        } else if (
                            gfp.Document.Settings.Format == InputFilter.FormatTypes.Excellon1 ||
                            gfp.Document.Settings.Format == InputFilter.FormatTypes.Excellon2 ||
                            gfp.Document.Settings.Format == InputFilter.FormatTypes.Milling) {
                                ListDrillFiles.Add(gfp);
                        }
                    } catch { };
                }
                if (recursive) {
                    string[] folders = Directory.GetDirectories(path);
                    foreach (string folder in folders) {
                        try {
                            ScanDirectory (folder, recursive, ref ListGerberFiles, ref ListDrillFiles);
                        } catch { };
                    }
                }
            } catch { };
        }

        /// <summary>
        /// Recomputes from scratch: disables OK, then re-enables it at the first checked control
        /// found.
        /// </summary>
        private void RefreshButtons() {
            buttonOK.Enabled = false;
            foreach (Control c in listBox.Controls) {
                if (c is InputFileControl && ((InputFileControl)(c)).IsOptionChecked()) {
                    buttonOK.Enabled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Checked controls are parsed in panel order, so drill files load after the Gerber files.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e) {
            foreach (Control c in listBox.Controls) {
                if (c is InputFileControl && ((InputFileControl)(c)).IsOptionChecked() ) {
                    this.BuiltFilesList = new StringBuilder();
                    CamFileLoader rs = ((InputFileControl)(c)).Document;
                    // A non-null result counts as success; the collected messages are shown either
                    // way.
                    if (Drawing.TryParseGerberFile(rs, ref this.BuiltFilesList, true) != null) {
                        ((InputFileControl)(c)).ShowStatus (true, this.BuiltFilesList.ToString());
                    } else {
                        ((InputFileControl)(c)).ShowStatus (false, this.BuiltFilesList.ToString());
                    }
                    // Repaints the control immediately, so its status appears while later files
                    // are still parsing.
                    c.Update();
                }
            }
            // Zooms and redraws only once, after every checked file has been handed over.
            Drawing.Document.ZoomBoardOut(false);
            Drawing.RefreshView(true, true);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The panel is anchored on all four sides and auto-scrolls so stacked
        /// controls stay reachable, while the buttons stay bottom-left. The form has a fixed border
        /// with no minimize or maximize box, and its names and texts come from StringTable.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.listBox = new Panel();
            this.labelFileName = new Label();
            this.labelFormat = new Label();
            this.labelStatus = new Label();
            this.buttonOK = new Button();
            this.buttonBrowse = new Button();
            this.SuspendLayout();

            this.listBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBox.AutoScroll = true;
            this.listBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.listBox.BorderStyle = BorderStyle.Fixed3D;
            this.listBox.Location = new System.Drawing.Point(3, 24);
            this.listBox.Name = StringTable.Get(40926);
            this.listBox.Size = new System.Drawing.Size(709, 280);
            this.listBox.TabIndex = 0;

            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new System.Drawing.Point(28, 8);
            this.labelFileName.Name = StringTable.Get(9902);
            this.labelFileName.Size = new System.Drawing.Size(26, 13);
            this.labelFileName.TabIndex = 3;
            this.labelFileName.Text = StringTable.Get(40950);

            this.labelFormat.AutoSize = true;
            this.labelFormat.Location = new System.Drawing.Point(253, 8);
            this.labelFormat.Name = StringTable.Get(10032);
            this.labelFormat.Size = new System.Drawing.Size(42, 13);
            this.labelFormat.TabIndex = 3;
            this.labelFormat.Text = StringTable.Get(40964);

            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(505, 8);
            this.labelStatus.Name = StringTable.Get(10254);
            this.labelStatus.Size = new System.Drawing.Size(65, 13);
            this.labelStatus.TabIndex = 3;
            this.labelStatus.Text = StringTable.Get(40982);

            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonOK.Enabled = false;
            this.buttonOK.Image = GerberLanlerix.Properties.Resources.Gear;
            this.buttonOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonOK.Location = new System.Drawing.Point(262, 310);
            this.buttonOK.Name = StringTable.Get(41008);
            this.buttonOK.Size = new System.Drawing.Size(192, 43);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = StringTable.Get(41042);
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(buttonOK_Click);

            this.buttonBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonBrowse.Image = GerberLanlerix.Properties.Resources.folderopen;
            this.buttonBrowse.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonBrowse.Location = new System.Drawing.Point(3, 310);
            this.buttonBrowse.Name = StringTable.Get(41076);
            this.buttonBrowse.Size = new System.Drawing.Size(102, 43);
            this.buttonBrowse.TabIndex = 1;
            this.buttonBrowse.Text = StringTable.Get(41108);
            this.buttonBrowse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new EventHandler(buttonBrowse_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(716, 358);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelFormat);
            this.Controls.Add(this.labelFileName);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.listBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (System.Drawing.Icon)resources.GetObject(StringTable.Get(30478));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.Get(41130);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = StringTable.Get(41162);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
