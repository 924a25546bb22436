using System.Windows.Forms;
using System.Drawing;
using Resources2;

namespace Dialogs.About
{
	partial class AboutForm
	{
		private System.ComponentModel.IContainer components = null;
		private PictureBox logoPictureBox;
		private Label headingLabel;
		private Label infoLabel1;
		private Label infoLabel2;
		private Label infoLabel3;
		private LinkLabel websiteLinkLabel;
		private Label versionLabel;
		private Label licenceLabel;
		private CheckBox autoUpdateCheckBox;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			logoPictureBox = new PictureBox();
			headingLabel = new Label();
			infoLabel1 = new Label();
			infoLabel2 = new Label();
			infoLabel3 = new Label();
			websiteLinkLabel = new LinkLabel();
			versionLabel = new Label();
			licenceLabel = new Label();
			autoUpdateCheckBox = new CheckBox();
			((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
			this.SuspendLayout();
			logoPictureBox.Image = GerberLanlerix.Properties.Resources.Logo_QuateRex;
			logoPictureBox.InitialImage = null;
			logoPictureBox.Location = new Point(9, 12);
			logoPictureBox.Name = StringTable.Get(41516);
			logoPictureBox.Size = new Size(284, 66);
			logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			logoPictureBox.TabIndex = 0;
			logoPictureBox.TabStop = false;
			logoPictureBox.Click += new System.EventHandler(logoPictureBox_Click);
			headingLabel.AutoSize = true;
			headingLabel.Font = new Font(StringTable.Get(9808), 8.25f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			headingLabel.Location = new Point(23, 145);
			headingLabel.Name = StringTable.Get(9902);
			headingLabel.Size = new Size(144, 13);
			headingLabel.TabIndex = 1;
			headingLabel.Text = StringTable.Get(41548);
			infoLabel1.AutoSize = true;
			infoLabel1.Location = new Point(23, 166);
			infoLabel1.Name = StringTable.Get(10032);
			infoLabel1.Size = new Size(108, 13);
			infoLabel1.TabIndex = 1;
			infoLabel1.Text = StringTable.Get(41600);
			infoLabel2.AutoSize = true;
			infoLabel2.Location = new Point(23, 182);
			infoLabel2.Name = StringTable.Get(10254);
			infoLabel2.Size = new Size(98, 13);
			infoLabel2.TabIndex = 1;
			infoLabel2.Text = StringTable.Get(41640);
			infoLabel3.AutoSize = true;
			infoLabel3.Location = new Point(23, 197);
			infoLabel3.Name = StringTable.Get(10380);
			infoLabel3.Size = new Size(49, 13);
			infoLabel3.TabIndex = 1;
			infoLabel3.Text = StringTable.Get(41676);
			websiteLinkLabel.AutoSize = true;
			websiteLinkLabel.Location = new Point(23, 220);
			websiteLinkLabel.Name = StringTable.Get(41694);
			websiteLinkLabel.Size = new Size(93, 13);
			websiteLinkLabel.TabIndex = 2;
			websiteLinkLabel.TabStop = true;
			websiteLinkLabel.Text = StringTable.Get(41724);
			websiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(websiteLinkLabel_LinkClicked);
			versionLabel.Font = new Font(StringTable.Get(9808), 12f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			versionLabel.Location = new Point(9, 92);
			versionLabel.Name = StringTable.Get(41762);
			versionLabel.Size = new Size(284, 20);
			versionLabel.TabIndex = 1;
			versionLabel.Text = StringTable.Get(30522);
			versionLabel.TextAlign = ContentAlignment.MiddleCenter;
			licenceLabel.Location = new Point(12, 112);
			licenceLabel.Name = StringTable.Get(41790);
			licenceLabel.Size = new Size(281, 13);
			licenceLabel.TabIndex = 1;
			licenceLabel.TextAlign = ContentAlignment.MiddleCenter;
			autoUpdateCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			autoUpdateCheckBox.AutoSize = true;
			autoUpdateCheckBox.Location = new Point(183, 220);
			autoUpdateCheckBox.Name = StringTable.Get(41812);
			autoUpdateCheckBox.Size = new Size(110, 17);
			autoUpdateCheckBox.TabIndex = 3;
			autoUpdateCheckBox.Text = StringTable.Get(41852);
			autoUpdateCheckBox.UseVisualStyleBackColor = true;
			autoUpdateCheckBox.CheckedChanged += new System.EventHandler(autoUpdateCheckBox_CheckedChanged);
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.ClientSize = new Size(303, 246);
			this.Controls.Add(autoUpdateCheckBox);
			this.Controls.Add(websiteLinkLabel);
			this.Controls.Add(infoLabel3);
			this.Controls.Add(infoLabel2);
			this.Controls.Add(licenceLabel);
			this.Controls.Add(infoLabel1);
			this.Controls.Add(versionLabel);
			this.Controls.Add(headingLabel);
			this.Controls.Add(logoPictureBox);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = StringTable.Get(41888);
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = StringTable.Get(24722);
			this.Load += new System.EventHandler(AboutForm_Load);
			((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
