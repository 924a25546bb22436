/*
 * Shows a modal dialog that collects a server host and port and combines them into one address
 * string in ServerAddress. The constructor fills both fields from
 * Utilities.AppHelper.Selection.FloatingServerAddress when it holds a host and port.
 * OkButton_Click looks up the host through DNS. If that fails, it checks the text as a dotted IPv4
 * literal, then appends the port and closes with DialogResult.OK. A blank host can instead be
 * confirmed as an empty address, and Cancel closes with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ServerPicker
{
    internal class ServerAddressForm : Form
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServerAddressForm()
        {
            Bootstrap.Bootstrap.EnsureInitialized();
            this.ServerAddress = "";
            this.InitializeComponent();
            // Prefills only when the stored address is non-blank and contains string-table entry
            // 15514. The host is everything before the first ':' and the port everything after it,
            // so "srv01:8080" gives host "srv01" and port 8080; InitializeComponent must already
            // have created both controls.
            if (!string.IsNullOrWhiteSpace(Utilities.AppHelper.Selection.FloatingServerAddress) && Utilities.AppHelper.Selection.FloatingServerAddress.Contains(Resources2.StringTable.Get(15514)))
            {
                this.hostTextBox.Text = Utilities.AppHelper.Selection.FloatingServerAddress.Substring(0, Utilities.AppHelper.Selection.FloatingServerAddress.IndexOf(':'));
                int num = 5555;
                // A port that fails to parse or lies outside the control's 1–65535 range falls
                // back to 5555, so "srv01:70000" shows 5555; assigning an out-of-range Value to a
                // NumericUpDown would throw.
                if (!int.TryParse(Utilities.AppHelper.Selection.FloatingServerAddress.Substring(Utilities.AppHelper.Selection.FloatingServerAddress.IndexOf(':') + 1), out num) || num < this.portNumericUpDown.Minimum || num > this.portNumericUpDown.Maximum)
                {
                    num = 5555;
                }
                this.portNumericUpDown.Value = num;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OkButton_Click(object sender, EventArgs e)
        {
            // For a blank host, Yes stores "" and closes without setting DialogResult to OK, and
            // No leaves the dialog open for editing.
            if (this.hostTextBox.Text.Length == 0)
            {
                if (MessageBox.Show(Resources2.StringTable.Get(49816), Resources2.StringTable.Get(49942), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    this.ServerAddress = "";
                    this.Close();
                }
                return;
            }
            IPHostEntry iPHostEntry = null;
            // Any lookup failure is swallowed and treated as no result, which routes the text to
            // the IPv4 literal check below; the wait cursor is reset after either outcome.
            try
            {
                this.Cursor = Cursors.WaitCursor;
                iPHostEntry = Dns.GetHostEntry(this.hostTextBox.Text);
            }
            catch
            {
                iPHostEntry = null;
            }
            this.Cursor = Cursors.Default;
            string text = "";
            if (iPHostEntry != null && iPHostEntry.AddressList.Length != 0)
            {
                bool flag = false;
                // The first address that is not IPv6 is used, so a host that resolves to both
                // kinds yields its IPv4 form.
                foreach (IPAddress iPAddress in iPHostEntry.AddressList)
                {
                    if (iPAddress.AddressFamily != AddressFamily.InterNetworkV6)
                    {
                        text = iPAddress.ToString();
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    // When every resolved address is IPv6, the first one is wrapped between
                    // string-table entries 13892 and 13852 before the port is added.
                    if (iPHostEntry.AddressList[0].AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        text = Resources2.StringTable.Get(13892) + iPHostEntry.AddressList[0].ToString() + Resources2.StringTable.Get(13852);
                    }
                    else
                    {
                        text = iPHostEntry.AddressList[0].ToString();
                    }
                }
            }
            else
            {
                string[] array = this.hostTextBox.Text.Split(new char[]
				{
					'.'
				});
                if (array.Length == 4)
                {
                    string[] array2 = array;
                    for (int i = 0; i < array2.Length; i++)
                    {
                        string text2 = array2[i];
                        for (int j = 0; j < text2.Length; j++)
                        {
                            char c = text2[j];
                            if (!char.IsNumber(c))
                            {
                                MessageBox.Show(Resources2.StringTable.Get(49970), Resources2.StringTable.Get(50126), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return;
                            }
                        }
                        int num = -1;
                        if (int.TryParse(text2, out num) && num > 255)
                        {
                            MessageBox.Show(Resources2.StringTable.Get(50144), Resources2.StringTable.Get(50126), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return;
                        }
                    }
                    text = this.hostTextBox.Text;
                }
                else
                {
                    MessageBox.Show(Resources2.StringTable.Get(50144), Resources2.StringTable.Get(50126), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            // The result is the address, then string-table entry 15514, then the port number from
            // the control.
            if (this.portNumericUpDown.Value > 0m)
            {
                text = text + Resources2.StringTable.Get(15514) + this.portNumericUpDown.Value.ToString();
            }
            else
            {
                text += Resources2.StringTable.Get(50352);
            }
            this.ServerAddress = text;
            // DialogResult is set to OK before Close so the caller can tell an accepted address
            // from a cancel.
            base.DialogResult = DialogResult.OK;
            this.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, so disposing it releases the tooltip together with the
            // form.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The port control is limited to 1–65535 and starts at 5555. okButton
        /// is the AcceptButton, so Enter runs OkButton_Click, and cancelButton is the CancelButton,
        /// so Escape cancels.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ServerAddressForm));
            this.hostTextBox = new TextBox();
            this.hostLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.portLabel = new Label();
            this.toolTip = new ToolTip(this.components);
            this.portNumericUpDown = new NumericUpDown();
            ((ISupportInitialize)this.portNumericUpDown).BeginInit();
            base.SuspendLayout();
            this.hostTextBox.Location = new Point(12, 25);
            this.hostTextBox.Name = Resources2.StringTable.Get(50366);
            this.hostTextBox.Size = new Size(217, 20);
            this.hostTextBox.TabIndex = 0;
            this.hostLabel.AutoSize = true;
            this.hostLabel.Location = new Point(12, 9);
            this.hostLabel.Name = Resources2.StringTable.Get(9902);
            this.hostLabel.Size = new Size(129, 13);
            this.hostLabel.TabIndex = 1;
            this.hostLabel.Text = Resources2.StringTable.Get(50388);
            this.toolTip.SetToolTip(this.hostLabel, Resources2.StringTable.Get(50444));
            this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.okButton.Location = new Point(12, 90);
            this.okButton.Name = Resources2.StringTable.Get(40716);
            this.okButton.Size = new Size(100, 40);
            this.okButton.TabIndex = 2;
            this.okButton.Text = Resources2.StringTable.Get(11348);
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.OkButton_Click);
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.cancelButton.Location = new Point(129, 90);
            this.cancelButton.Name = Resources2.StringTable.Get(34164);
            this.cancelButton.Size = new Size(100, 40);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = Resources2.StringTable.Get(34192);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new Point(12, 48);
            this.portLabel.Name = Resources2.StringTable.Get(10032);
            this.portLabel.Size = new Size(26, 13);
            this.portLabel.TabIndex = 5;
            this.portLabel.Text = Resources2.StringTable.Get(50522);
            this.toolTip.SetToolTip(this.portLabel, Resources2.StringTable.Get(50534));
            this.portNumericUpDown.Location = new Point(12, 64);
            this.portNumericUpDown.Maximum = new decimal(new int[]
			{
				65535,
				0,
				0,
				0
			});
            this.portNumericUpDown.Minimum = new decimal(new int[]
			{
				1,
				0,
				0,
				0
			});
            this.portNumericUpDown.Name = Resources2.StringTable.Get(50606);
            this.portNumericUpDown.Size = new Size(217, 20);
            this.portNumericUpDown.TabIndex = 6;
            this.portNumericUpDown.Value = new decimal(new int[]
			{
				5555,
				0,
				0,
				0
			});
            base.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cancelButton;
            base.ClientSize = new Size(239, 139);
            base.Controls.Add(this.portNumericUpDown);
            base.Controls.Add(this.portLabel);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.okButton);
            base.Controls.Add(this.hostLabel);
            base.Controls.Add(this.hostTextBox);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon)componentResourceManager.GetObject(Resources2.StringTable.Get(30478));
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.Name = Resources2.StringTable.Get(50644);
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Resources2.StringTable.Get(50686);
            ((ISupportInitialize)this.portNumericUpDown).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Read by the caller after the dialog closes. It is "" after construction and after a
        /// confirmed blank host; otherwise it holds the address built by OkButton_Click.
        /// </summary>
        internal string ServerAddress;

        private IContainer components;

        private TextBox hostTextBox;

        private Label hostLabel;

        private Button okButton;

        private Button cancelButton;

        private Label portLabel;

        private ToolTip toolTip;

        private NumericUpDown portNumericUpDown;
    }
}
