/*
 * Fills in the licence line from the program type when constructed, then on load adds the assembly
 * version to the version label and shows the stored auto-update flag. Ticking the checkbox writes
 * the flag back to AppHelper.Selection, and the link and the logo each pass a string from the
 * table to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using GerberLanlerix;
using Licensing;
using Resources2;
using Utilities;

namespace Dialogs.About
{
	public partial class AboutForm : Form
	{
		public AboutForm()
		{
			InitializeComponent();
			// Program types other than these three leave the licence label blank, because the
			// designer gives it no text.
			if (AppHelper.ProgramType == ProgramTypeEnum.Demo)
			{
				licenceLabel.Text = string.Concat(StringTable.Get(41208), LicenceManager.GetLicenceDate().ToString(StringTable.Get(41272)), StringTable.Get(1502));
			}
			else if (AppHelper.ProgramType == ProgramTypeEnum.Standard)
			{
				licenceLabel.Text = StringTable.Get(41296);
			}
			else if (AppHelper.ProgramType == ProgramTypeEnum.Professional)
			{
				licenceLabel.Text = StringTable.Get(41376);
			}
		}

		private void websiteLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start(StringTable.Get(41420) + StringTable.Get(41472));
		}

		private void logoPictureBox_Click(object sender, EventArgs e)
		{
			Process.Start(StringTable.Get(33652));
		}

		private void AboutForm_Load(object sender, EventArgs e)
		{
			Version version = this.GetType().Assembly.GetName().Version;
			versionLabel.Text = string.Concat(new object[] { versionLabel.Text, StringTable.Get(19852), version.Major, StringTable.Get(13600), version.Minor, StringTable.Get(13600), version.Build });
			// Setting Checked here raises CheckedChanged only when the value changes, and that
			// handler just writes the same value back.
			autoUpdateCheckBox.Checked = AppHelper.Selection.AutoUpdate;
		}

		private void autoUpdateCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			AppHelper.Selection.AutoUpdate = autoUpdateCheckBox.Checked;
		}
	}
}
