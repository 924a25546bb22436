/*
 * Shows a license text in a read-only rich text box and, unless the form is opened view-only,
 * makes the user accept it and pick a use type before closing with OK. The text comes from an
 * embedded resource chosen by the language radio buttons and is reloaded whenever that choice
 * changes. The accept check box and the three use-type radio buttons apply one shared rule for
 * enabling OK. Clicking OK records the chosen type in SelectedLicense and sets the dialog result
 * to OK, while any other way of closing leaves the result at Cancel.
 */
namespace LicenseDialogs
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    public class LicenseForm : Form
    {
        /// <summary>
        /// Holds Commercial, the enum's zero value, until OK is clicked with a use type checked.
        /// </summary>
        internal LicenseForm.UseType SelectedLicense;
        private bool viewOnly;
        private IContainer components;
        private GroupBox licenseGroupBox;
        private PictureBox germanFlagPictureBox;
        private PictureBox englishFlagPictureBox;
        private RadioButton englishRadioButton;
        private RadioButton germanRadioButton;
        private CheckBox acceptCheckBox;
        private RadioButton commercialRadioButton;
        private RadioButton testRadioButton;
        private RadioButton nonCommercialRadioButton;
        private Button okButton;
        private PictureBox helpPictureBox;
        private RichTextBox licenseTextBox;

        public LicenseForm(bool viewOnly = false)
        {
            this.viewOnly = viewOnly;
            this.InitializeComponent();
            // Controls exist only after InitializeComponent, so the text is loaded here; German is
            // checked by default there.
            this.LoadLicenseText(germanRadioButton.Checked);
            // Set after setup so that closing the window any way other than OK reports Cancel.
            base.DialogResult = DialogResult.Cancel;
            if (viewOnly)
            {
                // The text box is stretched down to the group box's bottom edge so it fills the
                // space left by the hidden controls.
                licenseTextBox.Height = licenseGroupBox.Bottom - licenseTextBox.Top;
                licenseGroupBox.Visible = licenseGroupBox.Enabled = false;
                acceptCheckBox.Visible = acceptCheckBox.Enabled = false;
            }
        }

        /// <summary>
        /// OK is enabled only while this box is checked and one use type is selected;
        /// UseTypeRadioButton_CheckedChanged applies the same rule from the radio-button side.
        /// </summary>
        private void AcceptCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (viewOnly)
            {
                return;
            }
            if (acceptCheckBox.Checked)
            {
                if (commercialRadioButton.Checked || nonCommercialRadioButton.Checked || testRadioButton.Checked)
                {
                    okButton.Enabled = true;
                    return;
                }
            }
            okButton.Enabled = false;
        }

        /// <summary>
        /// The box is cleared first, so if the named resource is missing the stream is null and the
        /// box stays empty rather than keeping the other language's text.
        /// </summary>
        private void LoadLicenseText(bool german)
        {
            licenseTextBox.Text = "";
            Assembly executingAssembly = this.GetType().Assembly;
            string text = Resources2.StringTable.Get(54100);
            if (!german)
            {
                text = Resources2.StringTable.Get(54236);
            }
            using (Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(text))
            {
                if (manifestResourceStream != null)
                {
                    StreamReader streamReader = new StreamReader(manifestResourceStream);
                    licenseTextBox.Rtf = streamReader.ReadToEnd();
                    licenseTextBox.ZoomFactor = 0.9f;
                    streamReader.Close();
                    manifestResourceStream.Close();
                }
            }
        }

        /// <summary>
        /// Only the German button is wired, but CheckedChanged also fires when it is unchecked, so
        /// picking English, which shares its container and is mutually exclusive with it, reloads
        /// the text too.
        /// </summary>
        private void GermanRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.LoadLicenseText(germanRadioButton.Checked);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (viewOnly)
            {
                return;
            }
            // OK is enabled only with a type checked, so one branch normally matches; if none
            // matched, the earlier value would stay.
            if (testRadioButton.Checked)
            {
                SelectedLicense = UseType.Test;
            }
            else if (commercialRadioButton.Checked)
            {
                SelectedLicense = UseType.Commercial;
            }
            else if (nonCommercialRadioButton.Checked)
            {
                SelectedLicense = UseType.NonCommercial;
            }
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void HelpPictureBox_Click(object sender, EventArgs e)
        {
            if (viewOnly)
            {
                return;
            }
            MessageBox.Show(Resources2.StringTable.Get(54380) + Resources2.StringTable.Get(54412) + Resources2.StringTable.Get(54732) + Resources2.StringTable.Get(55154), Resources2.StringTable.Get(24722), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Runs for both the button being unchecked and the one being checked; the second call sees
        /// the final state, so OK ends up correct.
        /// </summary>
        private void UseTypeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (viewOnly)
            {
                return;
            }
            if (acceptCheckBox.Checked)
            {
                if (commercialRadioButton.Checked || nonCommercialRadioButton.Checked || testRadioButton.Checked)
                {
                    okButton.Enabled = true;
                    return;
                }
            }
            okButton.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places every control and wires the handlers; layout is suspended during setup
        /// so it is computed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(LicenseForm));
            licenseTextBox = new RichTextBox();
            acceptCheckBox = new CheckBox();
            germanRadioButton = new RadioButton();
            englishRadioButton = new RadioButton();
            licenseGroupBox = new GroupBox();
            helpPictureBox = new PictureBox();
            commercialRadioButton = new RadioButton();
            testRadioButton = new RadioButton();
            nonCommercialRadioButton = new RadioButton();
            okButton = new Button();
            englishFlagPictureBox = new PictureBox();
            germanFlagPictureBox = new PictureBox();
            licenseGroupBox.SuspendLayout();
            ((ISupportInitialize)helpPictureBox).BeginInit();
            ((ISupportInitialize)englishFlagPictureBox).BeginInit();
            ((ISupportInitialize)germanFlagPictureBox).BeginInit();
            SuspendLayout();
            licenseTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            licenseTextBox.BackColor = SystemColors.Info;
            licenseTextBox.Location = new Point(12, 33);
            licenseTextBox.Name = Resources2.StringTable.Get(55486);
            licenseTextBox.ReadOnly = true;
            licenseTextBox.Size = new Size(538, 287);
            licenseTextBox.TabIndex = 0;
            licenseTextBox.Text = "";
            acceptCheckBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            acceptCheckBox.AutoSize = true;
            acceptCheckBox.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            acceptCheckBox.Location = new Point(12, 327);
            acceptCheckBox.Name = Resources2.StringTable.Get(55526);
            acceptCheckBox.Size = new Size(175, 20);
            acceptCheckBox.TabIndex = 2;
            acceptCheckBox.Text = Resources2.StringTable.Get(55572);
            acceptCheckBox.UseVisualStyleBackColor = true;
            acceptCheckBox.CheckedChanged += new EventHandler(AcceptCheckBox_CheckedChanged);
            germanRadioButton.Anchor = AnchorStyles.Top;
            germanRadioButton.AutoSize = true;
            germanRadioButton.Checked = true;
            germanRadioButton.Location = new Point(211, 10);
            germanRadioButton.Name = Resources2.StringTable.Get(55622);
            germanRadioButton.Size = new Size(14, 13);
            germanRadioButton.TabIndex = 3;
            germanRadioButton.TabStop = true;
            germanRadioButton.UseVisualStyleBackColor = true;
            germanRadioButton.CheckedChanged += new EventHandler(GermanRadioButton_CheckedChanged);
            englishRadioButton.Anchor = AnchorStyles.Top;
            englishRadioButton.AutoSize = true;
            englishRadioButton.Location = new Point(302, 10);
            englishRadioButton.Name = Resources2.StringTable.Get(55660);
            englishRadioButton.Size = new Size(14, 13);
            englishRadioButton.TabIndex = 3;
            englishRadioButton.UseVisualStyleBackColor = true;
            licenseGroupBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            licenseGroupBox.Controls.Add(helpPictureBox);
            licenseGroupBox.Controls.Add(commercialRadioButton);
            licenseGroupBox.Controls.Add(testRadioButton);
            licenseGroupBox.Controls.Add(nonCommercialRadioButton);
            licenseGroupBox.Controls.Add(okButton);
            licenseGroupBox.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            licenseGroupBox.Location = new Point(12, 369);
            licenseGroupBox.Name = Resources2.StringTable.Get(55700);
            licenseGroupBox.Size = new Size(538, 105);
            licenseGroupBox.TabIndex = 5;
            licenseGroupBox.TabStop = false;
            licenseGroupBox.Text = Resources2.StringTable.Get(55730);
            helpPictureBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            helpPictureBox.Image = GerberLanlerix.Properties.Resources._109_AllAnnotations_Help_16x16_72;
            helpPictureBox.Location = new Point(516, 12);
            helpPictureBox.Name = Resources2.StringTable.Get(55790);
            helpPictureBox.Size = new Size(16, 16);
            helpPictureBox.TabIndex = 2;
            helpPictureBox.TabStop = false;
            helpPictureBox.Click += new EventHandler(HelpPictureBox_Click);
            commercialRadioButton.AutoSize = true;
            commercialRadioButton.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            commercialRadioButton.Location = new Point(34, 25);
            commercialRadioButton.Name = Resources2.StringTable.Get(55822);
            commercialRadioButton.Size = new Size(118, 20);
            commercialRadioButton.TabIndex = 0;
            commercialRadioButton.TabStop = true;
            commercialRadioButton.Text = Resources2.StringTable.Get(55854);
            commercialRadioButton.UseVisualStyleBackColor = true;
            commercialRadioButton.CheckedChanged += new EventHandler(UseTypeRadioButton_CheckedChanged);
            testRadioButton.AutoSize = true;
            testRadioButton.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            testRadioButton.Location = new Point(34, 48);
            testRadioButton.Name = Resources2.StringTable.Get(55890);
            testRadioButton.Size = new Size(354, 20);
            testRadioButton.TabIndex = 0;
            testRadioButton.TabStop = true;
            testRadioButton.Text = Resources2.StringTable.Get(55924);
            testRadioButton.UseVisualStyleBackColor = true;
            testRadioButton.CheckedChanged += new EventHandler(UseTypeRadioButton_CheckedChanged);
            nonCommercialRadioButton.AutoSize = true;
            nonCommercialRadioButton.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            nonCommercialRadioButton.Location = new Point(34, 71);
            nonCommercialRadioButton.Name = Resources2.StringTable.Get(56048);
            nonCommercialRadioButton.Size = new Size(268, 20);
            nonCommercialRadioButton.TabIndex = 0;
            nonCommercialRadioButton.TabStop = true;
            nonCommercialRadioButton.Text = Resources2.StringTable.Get(56088);
            nonCommercialRadioButton.UseVisualStyleBackColor = true;
            nonCommercialRadioButton.CheckedChanged += new EventHandler(UseTypeRadioButton_CheckedChanged);
            okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            okButton.Enabled = false;
            okButton.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            okButton.Location = new Point(420, 67);
            okButton.Name = Resources2.StringTable.Get(56176);
            okButton.Size = new Size(112, 32);
            okButton.TabIndex = 1;
            okButton.Text = Resources2.StringTable.Get(56200);
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(OkButton_Click);
            englishFlagPictureBox.Anchor = AnchorStyles.Top;
            englishFlagPictureBox.Image = GerberLanlerix.Properties.Resources.english;
            englishFlagPictureBox.Location = new Point(322, 7);
            englishFlagPictureBox.Name = Resources2.StringTable.Get(56212);
            englishFlagPictureBox.Size = new Size(30, 17);
            englishFlagPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            englishFlagPictureBox.TabIndex = 4;
            englishFlagPictureBox.TabStop = false;
            germanFlagPictureBox.Anchor = AnchorStyles.Top;
            germanFlagPictureBox.Image = GerberLanlerix.Properties.Resources.german;
            germanFlagPictureBox.Location = new Point(233, 7);
            germanFlagPictureBox.Name = Resources2.StringTable.Get(56250);
            germanFlagPictureBox.Size = new Size(30, 17);
            germanFlagPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            germanFlagPictureBox.TabIndex = 4;
            germanFlagPictureBox.TabStop = false;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(562, 485);
            Controls.Add(licenseTextBox);
            Controls.Add(licenseGroupBox);
            Controls.Add(englishFlagPictureBox);
            Controls.Add(germanFlagPictureBox);
            Controls.Add(englishRadioButton);
            Controls.Add(germanRadioButton);
            Controls.Add(acceptCheckBox);
            Icon = (Icon)componentResourceManager.GetObject(Resources2.StringTable.Get(30478));
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(400, 400);
            Name = Resources2.StringTable.Get(56286);
            SizeGripStyle = SizeGripStyle.Show;
            Text = Resources2.StringTable.Get(34412);
            licenseGroupBox.ResumeLayout(false);
            licenseGroupBox.PerformLayout();
            ((ISupportInitialize)helpPictureBox).EndInit();
            ((ISupportInitialize)englishFlagPictureBox).EndInit();
            ((ISupportInitialize)germanFlagPictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        public enum UseType
        {
            Commercial,
            Test,
            NonCommercial
        }
    }
}
