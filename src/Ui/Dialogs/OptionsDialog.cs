/*
 * A small fixed-size, always-on-top dialog collects a mode choice from three radio buttons, an
 * optional numerator/denominator pair and a checkbox. It reports them through public fields that
 * callers read after it closes. The constructor sets the field defaults, and those defaults stand
 * unless OK is clicked. Clicking OK copies the control state into the fields and sets the OK
 * result.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Ui.Dialogs
{
    public class OptionsDialog : Form
    {
        private Button buttonOk;

        public bool CheckboxResult;
        public bool IsAlternateChosen;

        public double Ratio;

        public bool IsEnabled;

        private NumericUpDown numericNumerator;

        private NumericUpDown numericDenominator;

        private Label labelSeparator;

        private CheckBox checkBoxOption;

        private RadioButton radioNormal;

        private RadioButton radioRatio;

        private RadioButton radioAlternate;

        private ToolTip toolTip;
        private GroupBox groupBoxMode;
        private IContainer components;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionsDialog()
        {
            // These values stay as the reported result if the dialog closes without OK.
            this.CheckboxResult = true;
            this.IsAlternateChosen = true;
            // A Ratio of -1 means ratio mode was not chosen. buttonOk_Click sets -1 again in that
            // case.
            this.Ratio = -1;
            this.InitializeComponent();
            this.DialogResult = DialogResult.Cancel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components owns the ToolTip, so disposing it releases the tooltip too.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsDialog));
            this.buttonOk = new Button();
            this.numericNumerator = new NumericUpDown();
            this.numericDenominator = new NumericUpDown();
            this.labelSeparator = new Label();
            this.checkBoxOption = new CheckBox();
            this.radioNormal = new RadioButton();
            this.radioRatio = new RadioButton();
            this.radioAlternate = new RadioButton();
            this.toolTip = new ToolTip(this.components);
            this.groupBoxMode = new GroupBox();
            ((ISupportInitialize)(this.numericNumerator)).BeginInit();
            ((ISupportInitialize)(this.numericDenominator)).BeginInit();
            this.groupBoxMode.SuspendLayout();
            this.SuspendLayout();
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(8, 113);
            this.buttonOk.Name = Resources2.StringTable.Get(45914);
            this.buttonOk.Size = new Size(175, 32);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = Resources2.StringTable.Get(11348);
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            this.numericNumerator.Location = new Point(89, 33);
            this.numericNumerator.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericNumerator.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericNumerator.Name = Resources2.StringTable.Get(45934);
            this.numericNumerator.Size = new Size(32, 20);
            this.numericNumerator.TabIndex = 3;
            this.numericNumerator.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericNumerator.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
            this.numericDenominator.Location = new Point(137, 33);
            this.numericDenominator.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericDenominator.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericDenominator.Name = Resources2.StringTable.Get(45976);
            this.numericDenominator.Size = new Size(32, 20);
            this.numericDenominator.TabIndex = 4;
            this.numericDenominator.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericDenominator.ValueChanged += new System.EventHandler(this.numeric_ValueChanged);
            this.labelSeparator.Font = new Font(Resources2.StringTable.Get(18996), 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelSeparator.Location = new Point(121, 29);
            this.labelSeparator.Name = Resources2.StringTable.Get(9902);
            this.labelSeparator.Size = new Size(16, 24);
            this.labelSeparator.TabIndex = 5;
            this.labelSeparator.Text = Resources2.StringTable.Get(15514);
            this.labelSeparator.TextAlign = ContentAlignment.MiddleLeft;
            this.checkBoxOption.Checked = true;
            this.checkBoxOption.CheckState = CheckState.Checked;
            this.checkBoxOption.Location = new Point(8, 84);
            this.checkBoxOption.Name = Resources2.StringTable.Get(46018);
            this.checkBoxOption.Size = new Size(168, 24);
            this.checkBoxOption.TabIndex = 2;
            this.checkBoxOption.Text = Resources2.StringTable.Get(46050);
            this.toolTip.SetToolTip(this.checkBoxOption, Resources2.StringTable.Get(46090));
            this.radioNormal.AutoSize = true;
            this.radioNormal.Checked = true;
            this.radioNormal.Location = new Point(6, 10);
            this.radioNormal.Name = Resources2.StringTable.Get(46184);
            this.radioNormal.Size = new Size(85, 17);
            this.radioNormal.TabIndex = 7;
            this.radioNormal.TabStop = true;
            this.radioNormal.Text = Resources2.StringTable.Get(46232);
            this.toolTip.SetToolTip(this.radioNormal, Resources2.StringTable.Get(46260));
            this.radioNormal.UseVisualStyleBackColor = true;
            this.radioRatio.AutoSize = true;
            this.radioRatio.Location = new Point(6, 33);
            this.radioRatio.Name = Resources2.StringTable.Get(46354);
            this.radioRatio.Size = new Size(78, 17);
            this.radioRatio.TabIndex = 7;
            this.radioRatio.Text = Resources2.StringTable.Get(46398);
            this.toolTip.SetToolTip(this.radioRatio, Resources2.StringTable.Get(46422));
            this.radioRatio.UseVisualStyleBackColor = true;
            this.radioAlternate.AutoSize = true;
            this.radioAlternate.Location = new Point(6, 56);
            this.radioAlternate.Name = Resources2.StringTable.Get(46530);
            this.radioAlternate.Size = new Size(120, 17);
            this.radioAlternate.TabIndex = 7;
            this.radioAlternate.Text = Resources2.StringTable.Get(46586);
            this.toolTip.SetToolTip(this.radioAlternate, Resources2.StringTable.Get(46626));
            this.radioAlternate.UseVisualStyleBackColor = true;
            this.groupBoxMode.Controls.Add(this.radioNormal);
            this.groupBoxMode.Controls.Add(this.radioAlternate);
            this.groupBoxMode.Controls.Add(this.numericNumerator);
            this.groupBoxMode.Controls.Add(this.radioRatio);
            this.groupBoxMode.Controls.Add(this.numericDenominator);
            this.groupBoxMode.Controls.Add(this.labelSeparator);
            this.groupBoxMode.Location = new Point(8, 1);
            this.groupBoxMode.Name = Resources2.StringTable.Get(9852);
            this.groupBoxMode.Size = new Size(175, 78);
            this.groupBoxMode.TabIndex = 8;
            this.groupBoxMode.TabStop = false;
            this.AcceptButton = this.buttonOk;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(191, 150);
            this.Controls.Add(this.groupBoxMode);
            this.Controls.Add(this.checkBoxOption);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject(Resources2.StringTable.Get(30478))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Resources2.StringTable.Get(46702);
            this.Text = Resources2.StringTable.Get(46732);
            this.TopMost = true;
            ((ISupportInitialize)(this.numericNumerator)).EndInit();
            ((ISupportInitialize)(this.numericDenominator)).EndInit();
            this.groupBoxMode.ResumeLayout(false);
            this.groupBoxMode.PerformLayout();
            this.ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            this.CheckboxResult = this.checkBoxOption.Checked;

            if (this.radioRatio.Checked)
            {
                // Both spinners are limited to 1..10, so the denominator is never zero. For
                // example, 3 and 4 give 0.75, and the results range from 0.1 to 10.
                double numerator = (double)this.numericNumerator.Value;
                double denominator = (double)this.numericDenominator.Value;
                this.Ratio = numerator / denominator;
            }
            else
            {
                this.Ratio = -1.0;
            }

            if (this.radioAlternate.Checked)
            {
                this.IsAlternateChosen = true;
            }
            else
            {
                this.IsAlternateChosen = false;
            }

            this.DialogResult = DialogResult.OK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void numeric_ValueChanged(object sender, System.EventArgs e)
        {
            // Editing either spinner selects ratio mode. The handler is attached after the initial
            // Value is set, so setup does not trigger it.
            this.radioRatio.Checked = true;
        }
    }
}
