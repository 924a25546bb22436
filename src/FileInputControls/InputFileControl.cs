/*
 * A one-row user control that shows an input file, its detected format and an editable output
 * name, and lets the user change the format through an options dialog. The constructor loads the
 * file into a CamFileLoader. The check box is enabled only for the Excellon and Milling formats
 * and disabled for ASCII; any other format also disables the text boxes and the button. Editing
 * the output name writes it straight into the loader, toggling the check box raises the changed
 * callbacks, and ShowStatus colours the fields and shows an icon whose click displays the stored
 * message.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using System.IO;
using System.Threading;

namespace FileInputControls
{
	public class InputFileControl : System.Windows.Forms.UserControl {
		/////////////////////////////////////////////////////////////////////////////
		//
		// EVENT DELEGATES
		//
		//
		public delegate void ChangedHandler();
		public string FilePath;
		public string FileName;
		private string statusMessage = "";
		public CamFileFormats.CamFileLoader Document;
		private ChangedHandler changed;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.TextBox formatTextBox;
		private System.Windows.Forms.Button formatButton;
		private System.Windows.Forms.TextBox outputNameTextBox;
		private System.Windows.Forms.CheckBox optionCheckBox;
		private System.Windows.Forms.PictureBox statusPictureBox;

		/// <summary>
		/// Adds a handler without a lock: it combines the handler with the current list and
		/// publishes the result only if no other thread changed the field meanwhile, otherwise it
		/// retries with the newer list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddChanged(ChangedHandler handler)
		{
			ChangedHandler current, previous;
			current = changed;
			do
			{
				previous = current;
				ChangedHandler combined = (ChangedHandler)Delegate.Combine(previous, handler);
				current = System.Threading.Interlocked.CompareExchange(ref changed, combined, previous);
			} while ((object) current != (object) previous);
		}

		/// <summary>
		/// Same retry loop as AddChanged; removing a handler that is not in the list leaves the
		/// list as it is, and removing the last one sets the field to null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveChanged(ChangedHandler handler)
		{
			ChangedHandler current, previous;
			current = changed;
			do
			{
				previous = current;
				ChangedHandler combined = (ChangedHandler)Delegate.Remove(previous, handler);
				current = System.Threading.Interlocked.CompareExchange(ref changed, combined, previous);
			} while ((object) current != (object) previous);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public InputFileControl(string filePath) {
			InitializeComponent();
			FilePath = filePath;
			// Created before the format checks below, which read its Settings.
			Document = new CamFileFormats.CamFileLoader(FilePath);
			FileName = System.IO.Path.GetFileName(FilePath);
			fileNameTextBox.Text = FileName;
			// The output name starts as the input file name and can be edited afterwards.
			outputNameTextBox.Text = FileName;
			if(Document.Settings.Format == InputFilter.FormatTypes.Excellon1 ||
			   Document.Settings.Format == InputFilter.FormatTypes.Excellon2 ||
			   Document.Settings.Format == InputFilter.FormatTypes.Excellon ||
			   Document.Settings.Format == InputFilter.FormatTypes.Milling) {
				optionCheckBox.Checked = true;
				formatTextBox.Text = Document.Settings.ToString();
			}
			else if(Document.Settings.Format == InputFilter.FormatTypes.ASCII) {
				optionCheckBox.Checked = false;
				optionCheckBox.Enabled = false;
				formatTextBox.Text = Document.Settings.ToString();
			}
			else {
				optionCheckBox.Checked = false;
				optionCheckBox.Enabled = false;
				fileNameTextBox.Enabled = formatTextBox.Enabled = formatButton.Enabled = outputNameTextBox.Enabled = false;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FormatButton_Click(object sender, EventArgs e) {
			ImportOptionsUI.ImportOptionsForm optionsForm = new ImportOptionsUI.ImportOptionsForm(Document.Settings);
			// The dialog is modal; the format text and check box are then rebuilt from
			// Document.Settings as it stands after the dialog closes.
			optionsForm.ShowDialog(this);
			formatTextBox.Text = Document.Settings.ToString();
			if(Document.Settings.Format == InputFilter.FormatTypes.Excellon1 ||
			   Document.Settings.Format == InputFilter.FormatTypes.Excellon2 ||
			   Document.Settings.Format == InputFilter.FormatTypes.Excellon ||
			   Document.Settings.Format == InputFilter.FormatTypes.Milling) {
				// Unlike the constructor, this also re-enables the box; when Checked actually
				// changes here, CheckedChanged fires and so do the changed callbacks.
				optionCheckBox.Enabled = true;
				optionCheckBox.Checked = true;
			}
			else {
				optionCheckBox.Checked = false;
				optionCheckBox.Enabled = false;
			}
		}
		
		////////////////////////////////////////////////////////////////////////////
		//
		// PUBLIC METHODS
		//
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsOptionChecked() {
			return optionCheckBox.Checked;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OptionCheckBox_CheckedChanged(object sender, EventArgs e) {
			if(changed != null)
				changed();
		}
    
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OutputNameTextBox_TextChanged(object sender, EventArgs e) {
			// Runs on every keystroke, so the loader's FileName tracks the box as the user types.
			Document.FileName = outputNameTextBox.Text;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowStatus(bool success, string message) {
			// Kept for StatusPictureBox_Click, which shows it only when it is non-empty.
			statusMessage = message;
			if(success) {
				fileNameTextBox.BackColor = System.Drawing.Color.LightGreen;
				formatTextBox.BackColor = System.Drawing.Color.LightGreen;
				outputNameTextBox.BackColor = System.Drawing.Color.LightGreen;
				statusPictureBox.Visible = true;
				statusPictureBox.Image = GerberLanlerix.Properties.Resources.info;
			}
			else {
				fileNameTextBox.BackColor = System.Drawing.Color.OrangeRed;
				formatTextBox.BackColor = System.Drawing.Color.OrangeRed;
				outputNameTextBox.BackColor = System.Drawing.Color.OrangeRed;
				statusPictureBox.Visible = true;
				statusPictureBox.Image = GerberLanlerix.Properties.Resources.error;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StatusPictureBox_Click(object sender, EventArgs e) {
			if(statusMessage.Length > 0) {
				MessageBox.Show(statusMessage, Resources2.StringTable.Get(48652),
				                MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing){
			if(disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		/// <summary>
		/// Lays the controls out in one 676 by 27 row; the status icon stays hidden until
		/// ShowStatus is first called.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent() {
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.formatTextBox = new System.Windows.Forms.TextBox();
			this.formatButton = new System.Windows.Forms.Button();
			this.outputNameTextBox = new System.Windows.Forms.TextBox();
			this.optionCheckBox = new System.Windows.Forms.CheckBox();
			this.statusPictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Location = new System.Drawing.Point(27, 3);
			this.fileNameTextBox.Name = Resources2.StringTable.Get(48668);
			this.fileNameTextBox.ReadOnly = true;
			this.fileNameTextBox.Size = new System.Drawing.Size(204, 20);
			this.fileNameTextBox.TabIndex = 0;
			// 
			// formatTextBox
			// 
			this.formatTextBox.Location = new System.Drawing.Point(250, 3);
			this.formatTextBox.Name = Resources2.StringTable.Get(48702);
			this.formatTextBox.ReadOnly = true;
			this.formatTextBox.Size = new System.Drawing.Size(180, 20);
			this.formatTextBox.TabIndex = 0;
			// 
			// formatButton
			// 
			this.formatButton.Font = new System.Drawing.Font(Resources2.StringTable.Get(9808), 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.formatButton.Location = new System.Drawing.Point(436, 3);
			this.formatButton.Name = Resources2.StringTable.Get(48740);
			this.formatButton.Size = new System.Drawing.Size(45, 20);
			this.formatButton.TabIndex = 1;
			this.formatButton.Text = Resources2.StringTable.Get(48780);
			this.formatButton.UseVisualStyleBackColor = true;
			this.formatButton.Click += this.FormatButton_Click;
			// 
			// outputNameTextBox
			// 
			this.outputNameTextBox.Location = new System.Drawing.Point(503, 3);
			this.outputNameTextBox.Name = Resources2.StringTable.Get(48796);
			this.outputNameTextBox.Size = new System.Drawing.Size(143, 20);
			this.outputNameTextBox.TabIndex = 2;
			this.outputNameTextBox.TextChanged += this.OutputNameTextBox_TextChanged;
			// 
			// optionCheckBox
			// 
			this.optionCheckBox.AutoSize = true;
			this.optionCheckBox.Location = new System.Drawing.Point(3, 6);
			this.optionCheckBox.Name = Resources2.StringTable.Get(48832);
			this.optionCheckBox.Size = new System.Drawing.Size(15, 14);
			this.optionCheckBox.TabIndex = 3;
			this.optionCheckBox.UseVisualStyleBackColor = true;
			this.optionCheckBox.CheckedChanged += this.OptionCheckBox_CheckedChanged;
			// 
			// statusPictureBox
			// 
			this.statusPictureBox.Location = new System.Drawing.Point(658, 5);
			this.statusPictureBox.Name = Resources2.StringTable.Get(48870);
			this.statusPictureBox.Size = new System.Drawing.Size(16, 16);
			this.statusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.statusPictureBox.TabIndex = 4;
			this.statusPictureBox.TabStop = false;
			this.statusPictureBox.Visible = false;
			this.statusPictureBox.Click += this.StatusPictureBox_Click;
			// 
			// InputFileControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.statusPictureBox);
			this.Controls.Add(this.optionCheckBox);
			this.Controls.Add(this.outputNameTextBox);
			this.Controls.Add(this.formatButton);
			this.Controls.Add(this.formatTextBox);
			this.Controls.Add(this.fileNameTextBox);
			this.Name = Resources2.StringTable.Get(48904);
			this.Size = new System.Drawing.Size(676, 27);
			((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
