/*
 * A modal dialog collects a pixel width and height plus a file path for saving a picture. Three
 * preset buttons fill both boxes with a size whose area is about a fixed pixel count. That size
 * keeps the aspect ratio of either the main form's render panel or the document's layer extents,
 * depending on which radio button is checked. The last preset is kept in selectedPreset, so
 * switching the radio buttons recomputes the sizes. Save checks the entries, asks for a path,
 * stores Width, Height and SavePath, and closes with OK, after which callers read those public
 * fields.
 */
namespace ImageSizeDialogs
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using NumericTextBoxes;
    using Utilities;
    using Viewer;

    public class ImageSizeDialog : Form
    {
        /// <summary>
        /// Holds 1, 2 or 3 for the small, medium or large preset, so a radio-button change can
        /// rerun the same preset.
        /// </summary>
        private int selectedPreset;
        public string SavePath;
        /// <summary>
        /// Hides Control.Width; this field holds the chosen output width, not the form's size, and
        /// is filled only by SaveButton_Click.
        /// </summary>
        public new int Width;
        public new int Height;
        private MainForm mainForm;
        private IContainer components;
        private Label widthLabel;
        private Label heightLabel;
        private RadioButton firstOptionRadioButton;
        private RadioButton secondOptionRadioButton;
        private NumericTextBox widthTextBox;
        private NumericTextBox heightTextBox;
        private Button smallButton;
        private Button mediumButton;
        private Button largeButton;
        private Button saveButton;

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public bool IsFirstOptionSelected()
        {
            // When true, the presets take their aspect ratio from the render panel rather than the
            // layer extents.
            return this.firstOptionRadioButton.Checked;
        }

        /// <summary>
        /// Needs a MainForm because every preset reads its render panel or document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageSizeDialog(MainForm a)
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.selectedPreset = 1;
            this.InitializeComponent();
            this.mainForm = a;
            // Must run after mainForm is assigned, since the preset reads mainForm to size the
            // boxes.
            this.SmallButton_Click(null, null);
            // Closing without a successful save therefore reports Cancel.
            base.DialogResult = DialogResult.Cancel;
            this.heightTextBox.AllowDecimal = this.heightTextBox.AllowNegative = this.widthTextBox.AllowDecimal = this.widthTextBox.AllowNegative = false;
        }

        /// <summary>
        /// Spreads about 1,300,000 pixels over the aspect ratio: height is sqrt(area/aspect) and
        /// width is sqrt(area*aspect), each truncated and then padded by 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SmallButton_Click(object sender, EventArgs e)
        {
            this.selectedPreset = 1;
            if (!this.secondOptionRadioButton.Checked)
            {
                // Example: a 1000x500 panel gives aspect 2.0, so height = (int)sqrt(650000) + 2 =
                // 806 + 2 = 808 and width = (int)sqrt(2600000) + 2 = 1612 + 2 = 1614.
                double aspect = ((double) this.mainForm.RenderPanel.Width) / ((double) this.mainForm.RenderPanel.Height);
                this.heightTextBox.Text = (((int) Math.Sqrt(1300000.0 / aspect)) + 2).ToString();
                this.widthTextBox.Text = (((int) Math.Sqrt(1300000.0 * aspect)) + 2).ToString();
            }
            else
            {
                double aspect = this.mainForm.Document.Layers.GetExtents().Width / this.mainForm.Document.Layers.GetExtents().Height;
                this.heightTextBox.Text = (((int) Math.Sqrt(1300000.0 / aspect)) + 2).ToString();
                this.widthTextBox.Text = (((int) Math.Sqrt(1300000.0 * aspect)) + 2).ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MediumButton_Click(object sender, EventArgs e)
        {
            // Same formula as the small preset with an area of 5,300,000 pixels.
            this.selectedPreset = 2;
            if (!this.secondOptionRadioButton.Checked)
            {
                double aspect = ((double) this.mainForm.RenderPanel.Width) / ((double) this.mainForm.RenderPanel.Height);
                this.heightTextBox.Text = (((int) Math.Sqrt(5300000.0 / aspect)) + 2).ToString();
                this.widthTextBox.Text = (((int) Math.Sqrt(5300000.0 * aspect)) + 2).ToString();
            }
            else
            {
                double aspect = this.mainForm.Document.Layers.GetExtents().Width / this.mainForm.Document.Layers.GetExtents().Height;
                this.heightTextBox.Text = (((int) Math.Sqrt(5300000.0 / aspect)) + 2).ToString();
                this.widthTextBox.Text = (((int) Math.Sqrt(5300000.0 * aspect)) + 2).ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LargeButton_Click(object sender, EventArgs e)
        {
            // Same formula with an area of 21,000,000 pixels.
            this.selectedPreset = 3;
            if (!this.secondOptionRadioButton.Checked)
            {
                double aspect = ((double) this.mainForm.RenderPanel.Width) / ((double) this.mainForm.RenderPanel.Height);
                this.heightTextBox.Text = (((int) Math.Sqrt(21000000.0 / aspect)) + 2).ToString();
                this.widthTextBox.Text = (((int) Math.Sqrt(21000000.0 * aspect)) + 2).ToString();
            }
            else
            {
                double aspect = this.mainForm.Document.Layers.GetExtents().Width / this.mainForm.Document.Layers.GetExtents().Height;
                this.heightTextBox.Text = (((int) Math.Sqrt(21000000.0 / aspect)) + 2).ToString();
                this.widthTextBox.Text = (((int) Math.Sqrt(21000000.0 * aspect)) + 2).ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only the first radio button is wired here, but both share one container, so checking
            // either one changes the first one's state and this handler runs.
            if (this.selectedPreset == 1)
            {
                this.SmallButton_Click(null, null);
            }
            if (this.selectedPreset == 2)
            {
                this.MediumButton_Click(null, null);
            }
            if (this.selectedPreset == 3)
            {
                this.LargeButton_Click(null, null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Empty boxes get the same warning as unparsable text, and the dialog stays open.
            if ((this.widthTextBox.Text.Length == 0) || (this.heightTextBox.Text.Length == 0))
            {
                MessageBox.Show(Resources2.StringTable.Get(0x9938), Resources2.StringTable.Get(0x2ea0), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // int.Parse throws on non-digit text or values beyond int range; the catch shows
                // the warning and returns without closing.
                try
                {
                    this.Width = int.Parse(this.widthTextBox.Text);
                    this.Height = int.Parse(this.heightTextBox.Text);
                }
                catch
                {
                    MessageBox.Show(Resources2.StringTable.Get(0x9938), Resources2.StringTable.Get(0x2ea0), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // Sizes above 0xc350 (50000) on either side get a separate warning and no file
                // prompt.
                if ((this.Width > 0xc350) || (this.Height > 0xc350))
                {
                    MessageBox.Show(Resources2.StringTable.Get(0x9988), Resources2.StringTable.Get(0x2ea0), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    // Opens in the folder last used for a picture save, which step 159 updates for
                    // next time.
                    SaveFileDialog dialog = new SaveFileDialog {
                        FileName = Resources2.StringTable.Get(0x99f4),
                        Filter = Resources2.StringTable.Get(0x9a06),
                        AddExtension = true,
                        CheckPathExists = true,
                        FilterIndex = 0,
                        Title = Resources2.StringTable.Get(0x9a84),
                        InitialDirectory = AppHelper.Selection.LastPictureSaveDir
                    };
                    // If the file dialog is cancelled, this form stays open so the user can change
                    // the size or try again.
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        this.SavePath = dialog.FileName;
                        AppHelper.Selection.LastPictureSaveDir = Path.GetDirectoryName(this.SavePath);
                        // Setting DialogResult before Close is what lets the caller see OK.
                        base.DialogResult = DialogResult.OK;
                        base.Close();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components can be null when no designer components were created, hence the check.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and positions the controls and wires the click handlers; the radio-button handler
        /// is attached to the first button only, which covers both cases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(ImageSizeDialog));
            this.widthLabel = new Label();
            this.heightLabel = new Label();
            this.firstOptionRadioButton = new RadioButton();
            this.secondOptionRadioButton = new RadioButton();
            this.smallButton = new Button();
            this.mediumButton = new Button();
            this.largeButton = new Button();
            this.saveButton = new Button();
            this.heightTextBox = new NumericTextBox();
            this.widthTextBox = new NumericTextBox();
            base.SuspendLayout();
            this.widthLabel.AutoSize = true;
            this.widthLabel.Location = new Point(7, 50);
            this.widthLabel.Name = Resources2.StringTable.Get(0x26ae);
            this.widthLabel.Size = new Size(0x26, 13);
            this.widthLabel.TabIndex = 0;
            this.widthLabel.Text = Resources2.StringTable.Get(0x9aac);
            this.heightLabel.AutoSize = true;
            this.heightLabel.Location = new Point(7, 0x5b);
            this.heightLabel.Name = Resources2.StringTable.Get(0x2730);
            this.heightLabel.Size = new Size(0x26, 13);
            this.heightLabel.TabIndex = 0;
            this.heightLabel.Text = Resources2.StringTable.Get(0x9abc);
            this.firstOptionRadioButton.AutoSize = true;
            this.firstOptionRadioButton.Checked = true;
            this.firstOptionRadioButton.Location = new Point(20, 12);
            this.firstOptionRadioButton.Name = Resources2.StringTable.Get(0x9acc);
            this.firstOptionRadioButton.Size = new Size(0x4f, 0x11);
            this.firstOptionRadioButton.TabIndex = 1;
            this.firstOptionRadioButton.TabStop = true;
            this.firstOptionRadioButton.Text = Resources2.StringTable.Get(0x9afc);
            this.firstOptionRadioButton.UseVisualStyleBackColor = true;
            this.firstOptionRadioButton.CheckedChanged += new EventHandler(this.OptionRadioButton_CheckedChanged);
            this.secondOptionRadioButton.AutoSize = true;
            this.secondOptionRadioButton.Location = new Point(0x69, 12);
            this.secondOptionRadioButton.Name = Resources2.StringTable.Get(0x9b18);
            this.secondOptionRadioButton.Size = new Size(0x45, 0x11);
            this.secondOptionRadioButton.TabIndex = 1;
            this.secondOptionRadioButton.Text = Resources2.StringTable.Get(0x9b38);
            this.secondOptionRadioButton.UseVisualStyleBackColor = true;
            this.smallButton.Location = new Point(130, 40);
            this.smallButton.Name = Resources2.StringTable.Get(0x9b4c);
            this.smallButton.Size = new Size(0x35, 0x17);
            this.smallButton.TabIndex = 3;
            this.smallButton.Text = Resources2.StringTable.Get(0x9b62);
            this.smallButton.UseVisualStyleBackColor = true;
            this.smallButton.Click += new EventHandler(this.SmallButton_Click);
            this.mediumButton.Location = new Point(130, 0x40);
            this.mediumButton.Name = Resources2.StringTable.Get(0x9b70);
            this.mediumButton.Size = new Size(0x35, 0x17);
            this.mediumButton.TabIndex = 4;
            this.mediumButton.Text = Resources2.StringTable.Get(0x9b8c);
            this.mediumButton.UseVisualStyleBackColor = true;
            this.mediumButton.Click += new EventHandler(this.MediumButton_Click);
            this.largeButton.Location = new Point(130, 0x58);
            this.largeButton.Name = Resources2.StringTable.Get(0x9b9c);
            this.largeButton.Size = new Size(0x35, 0x17);
            this.largeButton.TabIndex = 5;
            this.largeButton.Text = Resources2.StringTable.Get(0x9bb4);
            this.largeButton.UseVisualStyleBackColor = true;
            this.largeButton.Click += new EventHandler(this.LargeButton_Click);
            this.saveButton.Location = new Point(0x37, 0x7b);
            this.saveButton.Name = Resources2.StringTable.Get(0x9bc0);
            this.saveButton.Size = new Size(0x54, 0x19);
            this.saveButton.TabIndex = 2;
            this.saveButton.Text = Resources2.StringTable.Get(0x9bd8);
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new EventHandler(this.SaveButton_Click);
            this.heightTextBox.Location = new Point(0x33, 0x58);
            this.heightTextBox.Name = Resources2.StringTable.Get(0x9bf0);
            this.heightTextBox.Size = new Size(0x49, 0x14);
            this.heightTextBox.TabIndex = 1;
            this.widthTextBox.Location = new Point(0x33, 0x2f);
            this.widthTextBox.Name = Resources2.StringTable.Get(0x9c0e);
            this.widthTextBox.Size = new Size(0x49, 0x14);
            this.widthTextBox.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0xc3, 0x9e);
            base.Controls.Add(this.saveButton);
            base.Controls.Add(this.largeButton);
            base.Controls.Add(this.mediumButton);
            base.Controls.Add(this.smallButton);
            base.Controls.Add(this.heightTextBox);
            base.Controls.Add(this.widthTextBox);
            base.Controls.Add(this.secondOptionRadioButton);
            base.Controls.Add(this.firstOptionRadioButton);
            base.Controls.Add(this.heightLabel);
            base.Controls.Add(this.widthLabel);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject(Resources2.StringTable.Get(0x770e));
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = Resources2.StringTable.Get(0x9c2a);
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = Resources2.StringTable.Get(0x761e);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
