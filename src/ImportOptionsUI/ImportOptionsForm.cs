/*
 * Lets the user edit the CamFormats.FormatSettings object passed to the constructor. On load the
 * combo boxes are filled with the choices, and LoadSettings copies the settings into the controls
 * and shows only the fields that apply to the current format. Picking another format saves the
 * controls into the settings and reloads them, so the visible fields follow the new format. Every
 * way of closing (OK, Escape or the window frame) runs SaveSettings, so the caller's object always
 * receives the current control values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ImportOptionsUI
{
	public class ImportOptionsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label formatLabel;
		private System.Windows.Forms.ComboBox formatComboBox;
		private System.Windows.Forms.ComboBox unitComboBox;
		private System.Windows.Forms.Label unitLabel;
		private System.Windows.Forms.Label coordinateLabel;
		private System.Windows.Forms.ComboBox coordinateComboBox;
		private System.Windows.Forms.Label omitZerosLabel;
		private System.Windows.Forms.Label digitsLabel;
		private System.Windows.Forms.NumericUpDown integerDigitsUpDown;
		private System.Windows.Forms.NumericUpDown decimalDigitsUpDown;
		private System.Windows.Forms.ComboBox omitZerosComboBox;
		/// <summary>
		/// The caller's own object, edited in place; after the dialog closes the caller reads the
		/// chosen values from it.
		/// </summary>
		public CamFormats.FormatSettings settings;
		/// <summary>
		/// True only while Load fills the lists and runs LoadSettings, so the SelectedIndexChanged
		/// events raised then do not trigger another save and reload.
		/// </summary>
		private bool loading;
		private System.Windows.Forms.ComboBox multiquadrantComboBox;
		private System.Windows.Forms.Label multiquadrantLabel;
		private System.Windows.Forms.Label digitsSeparatorLabel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.CheckBox headerOnlyCheckBox;
		private System.ComponentModel.Container components;
		public ImportOptionsForm(CamFormats.FormatSettings settings)
		:base()
		{
			Bootstrap.Bootstrap.EnsureInitialized ();
			InitializeComponent();
			// Assigned after InitializeComponent; nothing reads it until the Load event.
			this.settings = settings;
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose (disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(ImportOptionsForm));
			this.formatLabel=new System.Windows.Forms.Label();
			this.formatComboBox=new System.Windows.Forms.ComboBox();
			this.unitComboBox=new System.Windows.Forms.ComboBox();
			this.unitLabel=new System.Windows.Forms.Label();
			this.coordinateLabel=new System.Windows.Forms.Label();
			this.coordinateComboBox=new System.Windows.Forms.ComboBox();
			this.omitZerosLabel=new System.Windows.Forms.Label();
			this.omitZerosComboBox=new System.Windows.Forms.ComboBox();
			this.digitsLabel=new System.Windows.Forms.Label();
			this.integerDigitsUpDown=new System.Windows.Forms.NumericUpDown();
			this.decimalDigitsUpDown=new System.Windows.Forms.NumericUpDown();
			this.multiquadrantLabel=new System.Windows.Forms.Label();
			this.multiquadrantComboBox=new System.Windows.Forms.ComboBox();
			this.digitsSeparatorLabel=new System.Windows.Forms.Label();
			this.okButton=new System.Windows.Forms.Button();
			this.headerOnlyCheckBox=new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.integerDigitsUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.decimalDigitsUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// formatLabel
			// 
			this.formatLabel.Location=new System.Drawing.Point(12, 9);
			this.formatLabel.Name=Resources2.StringTable.Get(40014);
			this.formatLabel.Size=new System.Drawing.Size(112, 16);
			this.formatLabel.TabIndex=0;
			this.formatLabel.Text=Resources2.StringTable.Get(40040);
			this.formatLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// formatComboBox
			// 
			this.formatComboBox.Location=new System.Drawing.Point(140, 8);
			this.formatComboBox.Name=Resources2.StringTable.Get(40056);
			this.formatComboBox.Size=new System.Drawing.Size(112, 21);
			this.formatComboBox.TabIndex=1;
			this.formatComboBox.SelectedIndexChanged+=new System.EventHandler(this.formatComboBox_SelectedIndexChanged);
			// 
			// unitComboBox
			// 
			this.unitComboBox.Location=new System.Drawing.Point(140, 79);
			this.unitComboBox.Name=Resources2.StringTable.Get(40088);
			this.unitComboBox.Size=new System.Drawing.Size(112, 21);
			this.unitComboBox.TabIndex=2;
			this.unitComboBox.Text=Resources2.StringTable.Get(16726);
			// 
			// unitLabel
			// 
			this.unitLabel.Location=new System.Drawing.Point(12, 80);
			this.unitLabel.Name=Resources2.StringTable.Get(40118);
			this.unitLabel.Size=new System.Drawing.Size(112, 16);
			this.unitLabel.TabIndex=3;
			this.unitLabel.Text=Resources2.StringTable.Get(40142);
			this.unitLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// coordinateLabel
			// 
			this.coordinateLabel.Location=new System.Drawing.Point(12, 116);
			this.coordinateLabel.Name=Resources2.StringTable.Get(40156);
			this.coordinateLabel.Size=new System.Drawing.Size(112, 16);
			this.coordinateLabel.TabIndex=5;
			this.coordinateLabel.Text=Resources2.StringTable.Get(40192);
			this.coordinateLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// coordinateComboBox
			// 
			this.coordinateComboBox.Location=new System.Drawing.Point(140, 115);
			this.coordinateComboBox.Name=Resources2.StringTable.Get(40218);
			this.coordinateComboBox.Size=new System.Drawing.Size(112, 21);
			this.coordinateComboBox.TabIndex=4;
			this.coordinateComboBox.Text=Resources2.StringTable.Get(40260);
			// 
			// omitZerosLabel
			// 
			this.omitZerosLabel.Location=new System.Drawing.Point(12, 152);
			this.omitZerosLabel.Name=Resources2.StringTable.Get(40280);
			this.omitZerosLabel.Size=new System.Drawing.Size(112, 16);
			this.omitZerosLabel.TabIndex=7;
			this.omitZerosLabel.Text=Resources2.StringTable.Get(40316);
			this.omitZerosLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// omitZerosComboBox
			// 
			this.omitZerosComboBox.Location=new System.Drawing.Point(140, 151);
			this.omitZerosComboBox.Name=Resources2.StringTable.Get(40348);
			this.omitZerosComboBox.Size=new System.Drawing.Size(112, 21);
			this.omitZerosComboBox.TabIndex=6;
			this.omitZerosComboBox.Text=Resources2.StringTable.Get(40394);
			// 
			// digitsLabel
			// 
			this.digitsLabel.Location=new System.Drawing.Point(12, 224);
			this.digitsLabel.Name=Resources2.StringTable.Get(40412);
			this.digitsLabel.Size=new System.Drawing.Size(112, 16);
			this.digitsLabel.TabIndex=8;
			this.digitsLabel.Text=Resources2.StringTable.Get(40450);
			this.digitsLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// integerDigitsUpDown
			// 
			this.integerDigitsUpDown.Location=new System.Drawing.Point(140, 224);
			this.integerDigitsUpDown.Maximum=new decimal(new int[] {
			9,
			0,
			0,
			0});
			this.integerDigitsUpDown.Minimum=new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.integerDigitsUpDown.Name=Resources2.StringTable.Get(40480);
			this.integerDigitsUpDown.Size=new System.Drawing.Size(40, 20);
			this.integerDigitsUpDown.TabIndex=9;
			this.integerDigitsUpDown.Value=new decimal(new int[] {
			3,
			0,
			0,
			0});
			// 
			// decimalDigitsUpDown
			// 
			this.decimalDigitsUpDown.Location=new System.Drawing.Point(196, 224);
			this.decimalDigitsUpDown.Name=Resources2.StringTable.Get(40540);
			this.decimalDigitsUpDown.Size=new System.Drawing.Size(40, 20);
			this.decimalDigitsUpDown.TabIndex=10;
			this.decimalDigitsUpDown.Value=new decimal(new int[] {
			5,
			0,
			0,
			0});
			// 
			// multiquadrantLabel
			// 
			this.multiquadrantLabel.Location=new System.Drawing.Point(12, 188);
			this.multiquadrantLabel.Name=Resources2.StringTable.Get(40600);
			this.multiquadrantLabel.Size=new System.Drawing.Size(112, 16);
			this.multiquadrantLabel.TabIndex=14;
			this.multiquadrantLabel.Text=Resources2.StringTable.Get(40640);
			this.multiquadrantLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// multiquadrantComboBox
			// 
			this.multiquadrantComboBox.Location=new System.Drawing.Point(140, 187);
			this.multiquadrantComboBox.Name=Resources2.StringTable.Get(40670);
			this.multiquadrantComboBox.Size=new System.Drawing.Size(112, 21);
			this.multiquadrantComboBox.TabIndex=13;
			this.multiquadrantComboBox.Text=Resources2.StringTable.Get(17686);
			// 
			// digitsSeparatorLabel
			// 
			this.digitsSeparatorLabel.Location=new System.Drawing.Point(182, 228);
			this.digitsSeparatorLabel.Name=Resources2.StringTable.Get(9902);
			this.digitsSeparatorLabel.Size=new System.Drawing.Size(11, 16);
			this.digitsSeparatorLabel.TabIndex=11;
			this.digitsSeparatorLabel.Text=Resources2.StringTable.Get(13600);
			this.digitsSeparatorLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// okButton
			// 
			this.okButton.Location=new System.Drawing.Point(97, 257);
			this.okButton.Name=Resources2.StringTable.Get(40716);
			this.okButton.Size=new System.Drawing.Size(75, 23);
			this.okButton.TabIndex=15;
			this.okButton.Text=Resources2.StringTable.Get(11348);
			this.okButton.UseVisualStyleBackColor=true;
			this.okButton.Click+=new System.EventHandler(this.okButton_Click);
			// 
			// headerOnlyCheckBox
			// 
			this.headerOnlyCheckBox.AutoSize=true;
			this.headerOnlyCheckBox.Location=new System.Drawing.Point(140, 45);
			this.headerOnlyCheckBox.Name=Resources2.StringTable.Get(40736);
			this.headerOnlyCheckBox.Size=new System.Drawing.Size(108, 17);
			this.headerOnlyCheckBox.TabIndex=16;
			this.headerOnlyCheckBox.Text=Resources2.StringTable.Get(40764);
			this.headerOnlyCheckBox.UseVisualStyleBackColor=true;
			this.headerOnlyCheckBox.CheckedChanged+=new System.EventHandler(this.headerOnlyCheckBox_CheckedChanged);
			// 
			// AutoScaleBaseSize
			// 
			this.AutoScaleBaseSize=new System.Drawing.Size(5, 13);
			this.ClientSize=new System.Drawing.Size(269, 294);
			this.Controls.Add(this.headerOnlyCheckBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.multiquadrantLabel);
			this.Controls.Add(this.multiquadrantComboBox);
			this.Controls.Add(this.digitsSeparatorLabel);
			this.Controls.Add(this.decimalDigitsUpDown);
			this.Controls.Add(this.integerDigitsUpDown);
			this.Controls.Add(this.digitsLabel);
			this.Controls.Add(this.omitZerosLabel);
			this.Controls.Add(this.omitZerosComboBox);
			this.Controls.Add(this.coordinateLabel);
			this.Controls.Add(this.coordinateComboBox);
			this.Controls.Add(this.unitLabel);
			this.Controls.Add(this.unitComboBox);
			this.Controls.Add(this.formatComboBox);
			this.Controls.Add(this.formatLabel);
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon=(System.Drawing.Icon)(resources.GetObject(Resources2.StringTable.Get(30478)));
			this.KeyPreview=true;
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.Name=Resources2.StringTable.Get(40800);
			this.Text=Resources2.StringTable.Get(40830);
			this.Closing+=new System.ComponentModel.CancelEventHandler(this.ImportOptionsForm_Closing);
			this.Load+=new System.EventHandler(this.ImportOptionsForm_Load);
			this.KeyPress+=new System.Windows.Forms.KeyPressEventHandler(this.ImportOptionsForm_KeyPress);
			((System.ComponentModel.ISupportInitialize)(this.integerDigitsUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.decimalDigitsUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private void ImportOptionsForm_Load( object sender, System.EventArgs e)
		{
			loading=true;
			// Only these three formats can be picked, but LoadSettings still writes any other
			// stored format into the combo box's text.
			formatComboBox.Items.Add(InputFilter.FormatTypes.Gerber274x);
			formatComboBox.Items.Add(InputFilter.FormatTypes.Excellon1);
			formatComboBox.Items.Add(InputFilter.FormatTypes.Excellon2);
			foreach(string name in Enum.GetNames(typeof(InputFilter.unit_t)))
			{
				unitComboBox.Items.Add (name);     
			}
			foreach(string name in Enum.GetNames(typeof(InputFilter.coordinate_t)))   
			{ 
				coordinateComboBox.Items.Add(name);     
			}
			foreach(string name in Enum.GetNames(typeof(InputFilter.omit_zeros_t)))  
			{ 
				omitZerosComboBox.Items.Add(name);     
			}
			foreach(string name in Enum.GetNames(typeof(InputFilter.multiquadrant_t)))
			{
				multiquadrantComboBox.Items.Add (name);    
			}
			// Runs after the lists are filled so each Text assignment can match an item already in
			// its list.
			LoadSettings ();
			loading=false;
		}
		/// <summary>
		/// Each flag shows or hides one input together with its label; showDigits covers both
		/// up-downs and the digits label.
		/// </summary>
		private void SetFieldVisibility(bool showUnit, bool showOmitZeros, bool showCoordinate, bool showDigits, bool showMultiquadrant)
		{
			unitComboBox.Visible   = showUnit;
			unitLabel.Visible   = showUnit;
			
			omitZerosComboBox.Visible   = showOmitZeros;
			omitZerosLabel.Visible   = showOmitZeros;

			coordinateComboBox.Visible   = showCoordinate;
			coordinateLabel.Visible   = showCoordinate;

			multiquadrantComboBox.Visible   = showMultiquadrant;
			multiquadrantLabel.Visible   = showMultiquadrant;

			integerDigitsUpDown.Visible       = showDigits;
			digitsLabel.Visible        = showDigits;
			decimalDigitsUpDown.Visible   = showDigits;
		}
		private void LoadSettings()
		{
			formatComboBox.Text  = settings.Format.ToString    ();
			unitComboBox.Text    = settings.Unit.ToString      ();
			omitZerosComboBox.Text   = settings.OmitZeros.ToString  ();
			coordinateComboBox.Text   = settings.CoordinateMode.ToString     ();
			multiquadrantComboBox.Text   = settings.Multiquadrant.ToString     ();
			integerDigitsUpDown.Value   = settings.Digits.IntegerDigits;
			decimalDigitsUpDown.Value   = settings.Digits.FractionDigits;
			// Hidden and unchecked by default. Only Excellon1, Excellon2 and Milling show the box
			// and restore HeaderOnly, so for every other format the next SaveSettings writes
			// HeaderOnly as false. Setting Checked also raises CheckedChanged, which updates which
			// fields are enabled.
			headerOnlyCheckBox.Visible = false;
			headerOnlyCheckBox.Checked = false;
			// HPGL1, HPGL2 and ASCII hide every field, ExcellonHP3070 shows only the unit, and any
			// format not listed shows every field.
			switch(settings.Format)
			{
				case InputFilter.FormatTypes.HPGL1:
					SetFieldVisibility (false, false, false, false, false);
					break;
				case InputFilter.FormatTypes.HPGL2:
					SetFieldVisibility (false, false, false, false, false);
					break;
				case InputFilter.FormatTypes.Excellon1:
					headerOnlyCheckBox.Visible = true;
					headerOnlyCheckBox.Checked = settings.HeaderOnly;
					SetFieldVisibility (true, true, true, true, false);
					break;
				case InputFilter.FormatTypes.Excellon2:
					headerOnlyCheckBox.Visible = true;
					headerOnlyCheckBox.Checked = settings.HeaderOnly;
					SetFieldVisibility (true, true, true, true, false);
					break;
				case InputFilter.FormatTypes.ExcellonHP3070:
					SetFieldVisibility (true, false, false, false, false);
					break;
				case InputFilter.FormatTypes.Gerber274d:
					SetFieldVisibility (true, true, true, true, true);
					break;
				case InputFilter.FormatTypes.Gerber274x:
					SetFieldVisibility (true, true, true, true, true);
					break;
				case InputFilter.FormatTypes.ASCII:
					SetFieldVisibility (false, false, false, false, false);
					break;
				case InputFilter.FormatTypes.Milling:
					headerOnlyCheckBox.Visible = true;
					headerOnlyCheckBox.Checked = settings.HeaderOnly;
					SetFieldVisibility (true, true, true, true, false);
					break;
				default:
					SetFieldVisibility (true, true, true, true, true);
					break;
			}
		}
		private void SaveSettings()
		{
			// Each combo box's text is parsed back through the FormatSettings parsers. Hidden
			// fields are saved as well, from whatever text they still hold. The integer digit
			// count is limited to 1 to 9, and the decimal digit count to the NumericUpDown default
			// of 0 to 100.
			settings.Format = CamFormats.FormatSettings.ParseFormatType (formatComboBox.Text);
			settings.Digits.IntegerDigits = (int)integerDigitsUpDown.Value;
			settings.Digits.FractionDigits   = (int)decimalDigitsUpDown.Value;
			settings.Unit    = CamFormats.FormatSettings.ParseUnit (unitComboBox.Text);
			settings.OmitZeros  = CamFormats.FormatSettings.ParseOmitZeros (omitZerosComboBox.Text);
			settings.CoordinateMode     = CamFormats.FormatSettings.ParseCoordinateMode (coordinateComboBox.Text);
			settings.Multiquadrant     = CamFormats.FormatSettings.ParseMultiquadrant (multiquadrantComboBox.Text);
			settings.HeaderOnly = headerOnlyCheckBox.Checked;
		}
		private void ImportOptionsForm_Closing( object sender, System.ComponentModel.CancelEventArgs e)
		{
			// There is no cancel path: Escape and the window frame also save the values.
			SaveSettings ();
		}
		private void formatComboBox_SelectedIndexChanged( object sender, System.EventArgs e)
		{
			if(!loading)
			{
				// Saving first stores the new format in settings.Format, so the reload picks the
				// field layout for that format while the other values pass through unchanged.
				SaveSettings ();
				LoadSettings ();
			}
		}
		private void ImportOptionsForm_KeyPress( object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Character 27 is Escape. KeyPreview makes the form receive the key even when a child
			// control has focus.
			if(e.KeyChar==27)
			{
				Close ();
			}
		}
		private void okButton_Click( object sender, System.EventArgs e)
		{
			Close ();
		}
		private void headerOnlyCheckBox_CheckedChanged( object sender, System.EventArgs e)
		{
			System.Windows.Forms.NumericUpDown   integerDigits = integerDigitsUpDown ;
			System.Windows.Forms.NumericUpDown   decimalDigits = decimalDigitsUpDown ;
			System.Windows.Forms.ComboBox          coordinate = coordinateComboBox ;
			System.Windows.Forms.ComboBox          multiquadrant = multiquadrantComboBox ;
			
			// Checking "header only" disables the six format fields but leaves them visible;
			// unchecking it enables them again.
			multiquadrant.Enabled = 
			coordinate.Enabled = 
			decimalDigits.Enabled = 
			integerDigits.Enabled = 
			unitComboBox.Enabled = omitZerosComboBox.Enabled = !headerOnlyCheckBox.Checked;
		}
	}
}
