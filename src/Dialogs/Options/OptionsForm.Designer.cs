using System.Drawing;
using System.Windows.Forms;
using Resources2;

namespace Dialogs.Options
{
	partial class OptionsForm
	{
		private System.ComponentModel.IContainer components = null;
		private CheckBox firstOptionCheckBox;
		private CheckBox secondOptionCheckBox;
		private CheckBox thirdOptionCheckBox;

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
			firstOptionCheckBox = new CheckBox();
			secondOptionCheckBox = new CheckBox();
			thirdOptionCheckBox = new CheckBox();
			this.SuspendLayout();
			firstOptionCheckBox.AutoSize = true;
			firstOptionCheckBox.Location = new Point(3, 3);
			firstOptionCheckBox.Name = StringTable.Get(41906);
			firstOptionCheckBox.Size = new Size(50, 17);
			firstOptionCheckBox.TabIndex = 0;
			firstOptionCheckBox.Text = StringTable.Get(41952);
			firstOptionCheckBox.UseVisualStyleBackColor = true;
			secondOptionCheckBox.AutoSize = true;
			secondOptionCheckBox.Location = new Point(59, 3);
			secondOptionCheckBox.Name = StringTable.Get(41964);
			secondOptionCheckBox.Size = new Size(51, 17);
			secondOptionCheckBox.TabIndex = 0;
			secondOptionCheckBox.Text = StringTable.Get(42012);
			secondOptionCheckBox.UseVisualStyleBackColor = true;
			thirdOptionCheckBox.AutoSize = true;
			thirdOptionCheckBox.Location = new Point(116, 3);
			thirdOptionCheckBox.Name = StringTable.Get(42026);
			thirdOptionCheckBox.Size = new Size(68, 17);
			thirdOptionCheckBox.TabIndex = 0;
			thirdOptionCheckBox.Text = StringTable.Get(42080);
			thirdOptionCheckBox.UseVisualStyleBackColor = true;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(183, 24);
			this.Controls.Add(thirdOptionCheckBox);
			this.Controls.Add(secondOptionCheckBox);
			this.Controls.Add(firstOptionCheckBox);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = StringTable.Get(42100);
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = StringTable.Get(42144);
			this.Load += new System.EventHandler(OptionsForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
