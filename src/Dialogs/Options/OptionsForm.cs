/*
 * Shows three viewer display flags in a small tool window laid over the owner's render panel. A
 * change to any box writes all three flags to AppHelper.Selection and redraws the owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Utilities;
using Viewer;

namespace Dialogs.Options
{
	public partial class OptionsForm : Form
	{
		public OptionsForm()
		{
			InitializeComponent();
		}

		private void OptionsForm_Load(object sender, EventArgs e)
		{
			// Owner must be a MainForm; the panel's origin in screen coordinates puts this
			// manually positioned window at its top-left corner.
			this.Location = ((MainForm)Owner).RenderPanel.PointToScreen(Point.Empty);
			secondOptionCheckBox.Checked = AppHelper.Selection.ShowPadInfo;
			firstOptionCheckBox.Checked = AppHelper.Selection.ShowLineInfo;
			thirdOptionCheckBox.Checked = AppHelper.Selection.ShowSurfaceInfo;
			// The handlers are attached only after the initial states are set, so loading the form
			// neither writes the flags nor triggers a refresh.
			firstOptionCheckBox.CheckedChanged += new EventHandler(optionCheckBox_CheckedChanged);
			secondOptionCheckBox.CheckedChanged += new EventHandler(optionCheckBox_CheckedChanged);
			thirdOptionCheckBox.CheckedChanged += new EventHandler(optionCheckBox_CheckedChanged);
		}

		private void optionCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The box order does not match the flag order: the second box holds pad info and the
			// first holds line info.
			AppHelper.Selection.ShowPadInfo = secondOptionCheckBox.Checked;
			AppHelper.Selection.ShowLineInfo = firstOptionCheckBox.Checked;
			AppHelper.Selection.ShowSurfaceInfo = thirdOptionCheckBox.Checked;
			((MainForm)Owner).RefreshView(true, false);
		}
	}
}
