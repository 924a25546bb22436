/*
 * Runs a licence activation dialog: it shows the current licence state and this machine's hardware
 * id, and lets the user enter an activation code with contact details. The constructor reads the
 * licence state to fill the status fields, and disables every input group when the product is
 * already fully licensed. Each edit to the six input boxes re-runs IsInputValid to enable or
 * disable the Activate button. Activate first checks the code locally, then falls back to an
 * online service call. Either success stores codes, sets DialogResult to OK and closes the form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ServiceModel;
using quaterex;
using PlaceholderTextBoxes;
using GerberLanlerix;

namespace Activation
{
	public class ActivationForm : Form
	{
		/// <summary>
		/// Owns the tooltip created in InitializeComponent and is disposed in Dispose.
		/// </summary>
		private IContainer components;

		private Label labelActivationCode;

		private PlaceholderTextBox textBoxActivationCode;

		private Button buttonActivate;

		private Button buttonVisitWebsite;

		private Label labelContact;

		private LinkLabel linkLabelRequest;

		private Label labelStatusCaption;

		private Label labelStatus;

		private ToolTip toolTip;

		private Label labelPcIdCaption;

		private TextBox textBoxPcId;

		private GroupBox groupBoxActivation;

		private GroupBox groupBoxPurchase;

		private GroupBox groupBoxNotes;

		private Label labelNote2;

		private Label labelNote1;

		private Label labelHeading;

		private Label labelText1;

		private Label labelText2;

		private Label labelText3;

		private PictureBox pictureBoxLogo;

		private Label labelLicenceCaption;

		private TextBox textBoxLicence;

		private Label labelPhone;

		private Label labelEmail;

		private PlaceholderTextBox textBoxPhone;

		private PlaceholderTextBox textBoxEmail;

		private Label labelLastName;

		private Label labelFirstName;

		private PlaceholderTextBox textBoxLastName;

		private PlaceholderTextBox textBoxFirstName;

		private Label labelCompany;

		private PlaceholderTextBox textBoxCompany;

		public ActivationForm()
		{
			InitializeComponent();
			// Abort is the default result, so closing the dialog any way other than a successful
			// activation reports Abort to the caller.
			base.DialogResult = DialogResult.Abort;
			if (Licensing.LicenceManager.IsFullLicenced())
			{
				labelStatus.Text = Resources2.StringTable.Get(50734);
				labelStatus.ForeColor = Color.Green;
				textBoxLicence.Text = Resources2.StringTable.Get(50800);
				GroupBox groupBox = groupBoxActivation;
				bool enabled;
				// The chained assignment disables the purchase and notes groups, and the next two
				// lines do the same for the activation group, so no input is possible.
				groupBoxPurchase.Enabled = (enabled = false);
				groupBoxNotes.Enabled = enabled;
				groupBox.Enabled = false;
			}
			else if (Licensing.LicenceManager.CheckLicence() == Licensing.LicenceManager.LicenceState.LicenceFull)
			{
				labelStatus.Text = Resources2.StringTable.Get(50816);
				labelStatus.ForeColor = Color.Green;
				// In this state the status label is green and the licence box shows the code read
				// back from the slot selected by false.
				textBoxLicence.Text = Licensing.LicenceManager.ReadStoredCode(false);
			}
			else
			{
				labelStatus.Text = Resources2.StringTable.Get(50890);
				labelStatus.ForeColor = Color.Red;
				textBoxLicence.Text = Resources2.StringTable.Get(6532);
			}
			string text = Licensing.LicenceManager.GetHardwareId();
			if (text.Length >= 0)
			{
				textBoxPcId.Text = text;
				toolTip.SetToolTip(buttonVisitWebsite, Resources2.StringTable.Get(50948) + text);
			}
		}

		private void OnInputChanged(object sender, EventArgs e)
		{
			buttonActivate.Enabled = IsInputValid();
		}

		private void OnActivateClick(object sender, EventArgs e)
		{
			textBoxActivationCode.Text = textBoxActivationCode.Text.Trim();
			// A code that passes local validation is stored in the false slot, and the true slot
			// is cleared, without contacting the server.
			if (Licensing.LicenceManager.ValidateLicenceCode(textBoxActivationCode.Text, false))
			{
				Licensing.LicenceManager.WriteStoredCode(textBoxActivationCode.Text, false);
				Licensing.LicenceManager.WriteStoredCode("", true);
				base.DialogResult = DialogResult.OK;
				Close();
				return;
			}
			// A 16-character code without the separator is regrouped into four 4-character blocks
			// joined by the separator. For example, ABCD1234EFGH5678 becomes ABCD, 1234, EFGH,
			// 5678 with a separator between each. ActivateOnline reads this reformatted text.
			if (textBoxActivationCode.Text.Length == 16 && !textBoxActivationCode.Text.Contains(Resources2.StringTable.Get(14234)))
			{
				textBoxActivationCode.Text = textBoxActivationCode.Text.Substring(0, 4) + Resources2.StringTable.Get(14234) + textBoxActivationCode.Text.Substring(4, 4) + Resources2.StringTable.Get(14234) + textBoxActivationCode.Text.Substring(8, 4) + Resources2.StringTable.Get(14234) + textBoxActivationCode.Text.Substring(12, 4);
			}
			if (ActivateOnline())
			{
				// After online success, the stored value is a freshly generated licence code
				// rather than the text the user typed.
				Licensing.LicenceManager.WriteStoredCode(Licensing.LicenceManager.GenerateLicenceCode(), false);
				Licensing.LicenceManager.WriteStoredCode("", true);
				base.DialogResult = DialogResult.OK;
				Close();
				MessageBox.Show(Resources2.StringTable.Get(50986), Resources2.StringTable.Get(24722), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				// Blocks the UI thread for one second before the user can try again.
				Thread.Sleep(1000);
			}
		}

		private void OnVisitWebsiteClick(object sender, EventArgs e)
		{
			Process.Start(Resources2.StringTable.Get(31820));
		}

		private void OnFormLoad(object sender, EventArgs e)
		{
			textBoxActivationCode.Text = "";
			textBoxCompany.Text = "";
			textBoxEmail.Text = "";
			textBoxFirstName.Text = "";
			textBoxLastName.Text = "";
			textBoxPhone.Text = "";
		}

		/// <summary>
		/// Builds the request address from three string parts with the hardware id in the middle.
		/// Any exception, including one from Process.Start, is shown in full in an error box.
		/// </summary>
		private void OnRequestLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				string text = Licensing.LicenceManager.GetHardwareId();
				Process.Start(Resources2.StringTable.Get(41420) + Resources2.StringTable.Get(51070) + text + Resources2.StringTable.Get(1502));
			}
			catch (Exception ex)
			{
				MessageBox.Show(Resources2.StringTable.Get(51170) + ex, Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Every field must be non-empty after trimming. The email must also be longer than 6
		/// trimmed characters and contain a required substring, so a 6-character address fails even
		/// if that substring is present.
		/// </summary>
		private bool IsInputValid()
		{
			if (textBoxActivationCode.Text.Trim().Length <= 0)
			{
				return false;
			}
			if (textBoxPhone.Text.Trim().Length <= 0)
			{
				return false;
			}
			if (textBoxLastName.Text.Trim().Length <= 0)
			{
				return false;
			}
			if (textBoxFirstName.Text.Trim().Length <= 0)
			{
				return false;
			}
			if (textBoxCompany.Text.Trim().Length <= 0)
			{
				return false;
			}
			if (textBoxEmail.Text.Trim().Length <= 6 || !textBoxEmail.Text.Contains(Resources2.StringTable.Get(51206)))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the trimmed form fields and the hardware id to the activation service over a
		/// BasicHttpBinding with transport security and no client credentials. It returns true only
		/// for ActivateCodeEnum.OK. AlreadyInUse gets its own message, and any other code shows the
		/// server's error message. Exceptions are caught here and reported, so the caller sees only
		/// false.
		/// </summary>
		private bool ActivateOnline()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
				basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
				basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
				EndpointAddress remoteAddress = new EndpointAddress(Utilities.AppHelper.Selection.GetActivationAddress(Resources2.StringTable.Get(51212)));
				ChannelFactory<IActivationService> channelFactory;
				IActivationService activationService = (channelFactory = new ChannelFactory<IActivationService>(basicHttpBinding, remoteAddress)).CreateChannel();
				ActivateData activateData = new ActivateData();
				activateData.ActivationCode = textBoxActivationCode.Text.Trim();
				activateData.Company = textBoxCompany.Text.Trim();
				activateData.EmailAddress = textBoxEmail.Text.Trim();
				activateData.FirstName = textBoxFirstName.Text.Trim();
				activateData.LastName = textBoxLastName.Text.Trim();
				activateData.PCID = Licensing.LicenceManager.GetHardwareId();
				activateData.Phone = textBoxPhone.Text.Trim();
				ActivateData data = activateData;
				ActivateResponse activateResponse = activationService.Activate(data);
				Cursor = Cursors.Default;
				if (activateResponse.Code == ActivateCodeEnum.OK)
				{
					return true;
				}
				if (activateResponse.Code == ActivateCodeEnum.AlreadyInUse)
				{
					MessageBox.Show(Resources2.StringTable.Get(51340), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					string errorMessage = activateResponse.ErrorMessage;
					MessageBox.Show(Resources2.StringTable.Get(51398) + errorMessage, Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return false;
			}
			catch (Exception ex)
			{
				// The cursor must be reset here because an exception skips the reset in the try
				// block.
				Cursor = Cursors.Default;
				MessageBox.Show(Resources2.StringTable.Get(51398) + ex.Message, Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			return false;
		}

		/// <summary>
		/// Disposes the component container, and with it the tooltip, before the base form cleans
		/// up its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the dialog and wires the handlers. Activate starts disabled, and all six input
		/// boxes raise OnInputChanged on every text change. OnFormLoad later empties these boxes,
		/// which runs the validation again.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ActivationForm));
			labelActivationCode = new Label();
			buttonActivate = new Button();
			buttonVisitWebsite = new Button();
			labelContact = new Label();
			linkLabelRequest = new LinkLabel();
			labelStatusCaption = new Label();
			labelStatus = new Label();
			toolTip = new ToolTip(components);
			labelPcIdCaption = new Label();
			textBoxPcId = new TextBox();
			groupBoxActivation = new GroupBox();
			labelLastName = new Label();
			labelCompany = new Label();
			labelPhone = new Label();
			labelFirstName = new Label();
			labelEmail = new Label();
			textBoxLastName = new PlaceholderTextBox();
			textBoxCompany = new PlaceholderTextBox();
			textBoxPhone = new PlaceholderTextBox();
			textBoxFirstName = new PlaceholderTextBox();
			textBoxEmail = new PlaceholderTextBox();
			textBoxActivationCode = new PlaceholderTextBox();
			groupBoxPurchase = new GroupBox();
			groupBoxNotes = new GroupBox();
			labelNote2 = new Label();
			labelNote1 = new Label();
			labelHeading = new Label();
			labelText1 = new Label();
			labelText2 = new Label();
			labelText3 = new Label();
			pictureBoxLogo = new PictureBox();
			labelLicenceCaption = new Label();
			textBoxLicence = new TextBox();
			groupBoxActivation.SuspendLayout();
			groupBoxPurchase.SuspendLayout();
			groupBoxNotes.SuspendLayout();
			((ISupportInitialize)pictureBoxLogo).BeginInit();
			SuspendLayout();
			labelActivationCode.AutoSize = true;
			labelActivationCode.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelActivationCode.Location = new Point(17, 28);
			labelActivationCode.Name = Resources2.StringTable.Get(51474);
			labelActivationCode.Size = new Size(85, 13);
			labelActivationCode.TabIndex = 0;
			labelActivationCode.Text = Resources2.StringTable.Get(51506);
			buttonActivate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonActivate.Enabled = false;
			buttonActivate.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			buttonActivate.Location = new Point(232, 189);
			buttonActivate.Name = Resources2.StringTable.Get(51542);
			buttonActivate.Size = new Size(93, 23);
			buttonActivate.TabIndex = 6;
			buttonActivate.Text = Resources2.StringTable.Get(51582);
			buttonActivate.UseVisualStyleBackColor = true;
			buttonActivate.Click += OnActivateClick;
			buttonVisitWebsite.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			buttonVisitWebsite.Location = new Point(20, 24);
			buttonVisitWebsite.Name = Resources2.StringTable.Get(51598);
			buttonVisitWebsite.Size = new Size(292, 33);
			buttonVisitWebsite.TabIndex = 0;
			buttonVisitWebsite.Text = Resources2.StringTable.Get(51640);
			buttonVisitWebsite.UseVisualStyleBackColor = true;
			buttonVisitWebsite.Click += OnVisitWebsiteClick;
			labelContact.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			labelContact.AutoSize = true;
			labelContact.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Italic, GraphicsUnit.Point, 0);
			labelContact.Location = new Point(376, 582);
			labelContact.Name = Resources2.StringTable.Get(10032);
			labelContact.Size = new Size(201, 13);
			labelContact.TabIndex = 4;
			labelContact.Text = Resources2.StringTable.Get(51742);
			linkLabelRequest.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			linkLabelRequest.AutoSize = true;
			linkLabelRequest.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Italic, GraphicsUnit.Point, 0);
			linkLabelRequest.Location = new Point(579, 582);
			linkLabelRequest.Name = Resources2.StringTable.Get(43002);
			linkLabelRequest.Size = new Size(124, 13);
			linkLabelRequest.TabIndex = 5;
			linkLabelRequest.TabStop = true;
			linkLabelRequest.Text = Resources2.StringTable.Get(51826);
			toolTip.SetToolTip(linkLabelRequest, Resources2.StringTable.Get(41724));
			linkLabelRequest.LinkClicked += OnRequestLinkClicked;
			labelStatusCaption.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			labelStatusCaption.AutoSize = true;
			labelStatusCaption.Location = new Point(13, 584);
			labelStatusCaption.Name = Resources2.StringTable.Get(10254);
			labelStatusCaption.Size = new Size(40, 13);
			labelStatusCaption.TabIndex = 0;
			labelStatusCaption.Text = Resources2.StringTable.Get(51880);
			labelStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			labelStatus.AutoSize = true;
			labelStatus.ForeColor = Color.Red;
			labelStatus.Location = new Point(65, 584);
			labelStatus.Name = Resources2.StringTable.Get(51898);
			labelStatus.Size = new Size(119, 13);
			labelStatus.TabIndex = 6;
			labelStatus.Text = Resources2.StringTable.Get(51924);
			labelPcIdCaption.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			labelPcIdCaption.AutoSize = true;
			labelPcIdCaption.Location = new Point(13, 544);
			labelPcIdCaption.Name = Resources2.StringTable.Get(10380);
			labelPcIdCaption.Size = new Size(46, 13);
			labelPcIdCaption.TabIndex = 0;
			labelPcIdCaption.Text = Resources2.StringTable.Get(51974);
			textBoxPcId.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			textBoxPcId.BorderStyle = BorderStyle.None;
			textBoxPcId.Location = new Point(66, 544);
			textBoxPcId.Name = Resources2.StringTable.Get(51994);
			textBoxPcId.ReadOnly = true;
			textBoxPcId.Size = new Size(289, 13);
			textBoxPcId.TabIndex = 7;
			groupBoxActivation.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			groupBoxActivation.Controls.Add(labelLastName);
			groupBoxActivation.Controls.Add(labelCompany);
			groupBoxActivation.Controls.Add(labelPhone);
			groupBoxActivation.Controls.Add(labelFirstName);
			groupBoxActivation.Controls.Add(labelEmail);
			groupBoxActivation.Controls.Add(labelActivationCode);
			groupBoxActivation.Controls.Add(textBoxLastName);
			groupBoxActivation.Controls.Add(textBoxCompany);
			groupBoxActivation.Controls.Add(textBoxPhone);
			groupBoxActivation.Controls.Add(textBoxFirstName);
			groupBoxActivation.Controls.Add(textBoxEmail);
			groupBoxActivation.Controls.Add(textBoxActivationCode);
			groupBoxActivation.Controls.Add(buttonActivate);
			groupBoxActivation.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			groupBoxActivation.Location = new Point(374, 339);
			groupBoxActivation.Name = Resources2.StringTable.Get(9852);
			groupBoxActivation.Size = new Size(332, 218);
			groupBoxActivation.TabIndex = 8;
			groupBoxActivation.TabStop = false;
			groupBoxActivation.Text = Resources2.StringTable.Get(52016);
			labelLastName.AutoSize = true;
			labelLastName.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelLastName.Location = new Point(17, 89);
			labelLastName.Name = Resources2.StringTable.Get(52094);
			labelLastName.Size = new Size(38, 13);
			labelLastName.TabIndex = 0;
			labelLastName.Text = Resources2.StringTable.Get(52112);
			labelCompany.AutoSize = true;
			labelCompany.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelCompany.Location = new Point(17, 165);
			labelCompany.Name = Resources2.StringTable.Get(11452);
			labelCompany.Size = new Size(85, 13);
			labelCompany.TabIndex = 0;
			labelCompany.Text = Resources2.StringTable.Get(52126);
			labelPhone.AutoSize = true;
			labelPhone.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelPhone.Location = new Point(17, 139);
			labelPhone.Name = Resources2.StringTable.Get(52156);
			labelPhone.Size = new Size(41, 13);
			labelPhone.TabIndex = 0;
			labelPhone.Text = Resources2.StringTable.Get(52174);
			labelFirstName.AutoSize = true;
			labelFirstName.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelFirstName.Location = new Point(17, 64);
			labelFirstName.Name = Resources2.StringTable.Get(52190);
			labelFirstName.Size = new Size(57, 13);
			labelFirstName.TabIndex = 0;
			labelFirstName.Text = Resources2.StringTable.Get(52208);
			labelEmail.AutoSize = true;
			labelEmail.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelEmail.Location = new Point(17, 114);
			labelEmail.Name = Resources2.StringTable.Get(11660);
			labelEmail.Size = new Size(39, 13);
			labelEmail.TabIndex = 0;
			labelEmail.Text = Resources2.StringTable.Get(52230);
			textBoxLastName.AllowDrop = true;
			textBoxLastName.SetPlaceholderText(Resources2.StringTable.Get(52248));
			textBoxLastName.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBoxLastName.Location = new Point(108, 86);
			textBoxLastName.Name = Resources2.StringTable.Get(52296);
			textBoxLastName.Size = new Size(217, 20);
			textBoxLastName.TabIndex = 2;
			textBoxLastName.Text = Resources2.StringTable.Get(52322);
			textBoxLastName.TextChanged += OnInputChanged;
			textBoxCompany.AllowDrop = true;
			textBoxCompany.SetPlaceholderText(Resources2.StringTable.Get(52334));
			textBoxCompany.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBoxCompany.Location = new Point(108, 162);
			textBoxCompany.Name = Resources2.StringTable.Get(52398);
			textBoxCompany.Size = new Size(217, 20);
			textBoxCompany.TabIndex = 5;
			textBoxCompany.Text = Resources2.StringTable.Get(52322);
			textBoxCompany.TextChanged += OnInputChanged;
			textBoxPhone.AllowDrop = true;
			textBoxPhone.SetPlaceholderText(Resources2.StringTable.Get(52430));
			textBoxPhone.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBoxPhone.Location = new Point(108, 136);
			textBoxPhone.Name = Resources2.StringTable.Get(52494);
			textBoxPhone.Size = new Size(217, 20);
			textBoxPhone.TabIndex = 4;
			textBoxPhone.Text = Resources2.StringTable.Get(52322);
			textBoxPhone.TextChanged += OnInputChanged;
			textBoxFirstName.AllowDrop = true;
			textBoxFirstName.SetPlaceholderText(Resources2.StringTable.Get(52522));
			textBoxFirstName.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBoxFirstName.Location = new Point(108, 61);
			textBoxFirstName.Name = Resources2.StringTable.Get(52578);
			textBoxFirstName.Size = new Size(217, 20);
			textBoxFirstName.TabIndex = 1;
			textBoxFirstName.Text = Resources2.StringTable.Get(52322);
			textBoxFirstName.TextChanged += OnInputChanged;
			textBoxEmail.AllowDrop = true;
			textBoxEmail.SetPlaceholderText(Resources2.StringTable.Get(52612));
			textBoxEmail.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBoxEmail.Location = new Point(108, 111);
			textBoxEmail.Name = Resources2.StringTable.Get(52676);
			textBoxEmail.Size = new Size(217, 20);
			textBoxEmail.TabIndex = 3;
			textBoxEmail.Text = Resources2.StringTable.Get(52322);
			textBoxEmail.TextChanged += OnInputChanged;
			textBoxActivationCode.AllowDrop = true;
			textBoxActivationCode.SetPlaceholderText(Resources2.StringTable.Get(52704));
			textBoxActivationCode.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			textBoxActivationCode.Location = new Point(108, 25);
			textBoxActivationCode.Name = Resources2.StringTable.Get(52746);
			textBoxActivationCode.Size = new Size(217, 20);
			textBoxActivationCode.TabIndex = 0;
			textBoxActivationCode.Text = Resources2.StringTable.Get(52322);
			textBoxActivationCode.TextChanged += OnInputChanged;
			groupBoxPurchase.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			groupBoxPurchase.Controls.Add(buttonVisitWebsite);
			groupBoxPurchase.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			groupBoxPurchase.Location = new Point(374, 166);
			groupBoxPurchase.Name = Resources2.StringTable.Get(11214);
			groupBoxPurchase.Size = new Size(332, 72);
			groupBoxPurchase.TabIndex = 9;
			groupBoxPurchase.TabStop = false;
			groupBoxPurchase.Text = Resources2.StringTable.Get(52792);
			groupBoxNotes.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			groupBoxNotes.Controls.Add(labelNote2);
			groupBoxNotes.Controls.Add(labelNote1);
			groupBoxNotes.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			groupBoxNotes.Location = new Point(374, 247);
			groupBoxNotes.Name = Resources2.StringTable.Get(11400);
			groupBoxNotes.Size = new Size(331, 83);
			groupBoxNotes.TabIndex = 10;
			groupBoxNotes.TabStop = false;
			groupBoxNotes.Text = Resources2.StringTable.Get(52898);
			labelNote2.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelNote2.Location = new Point(17, 43);
			labelNote2.Name = Resources2.StringTable.Get(11332);
			labelNote2.Size = new Size(307, 32);
			labelNote2.TabIndex = 0;
			labelNote2.Text = Resources2.StringTable.Get(53002);
			labelNote1.Font = new Font(Resources2.StringTable.Get(9808), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelNote1.Location = new Point(17, 24);
			labelNote1.Name = Resources2.StringTable.Get(9902);
			labelNote1.Size = new Size(296, 19);
			labelNote1.TabIndex = 0;
			labelNote1.Text = Resources2.StringTable.Get(53180);
			labelHeading.Font = new Font(Resources2.StringTable.Get(9808), 12f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point, 0);
			labelHeading.Location = new Point(10, 166);
			labelHeading.Name = Resources2.StringTable.Get(11356);
			labelHeading.Size = new Size(190, 24);
			labelHeading.TabIndex = 0;
			labelHeading.Text = Resources2.StringTable.Get(53256);
			labelText1.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelText1.Location = new Point(13, 196);
			labelText1.Name = Resources2.StringTable.Get(53288);
			labelText1.Size = new Size(342, 62);
			labelText1.TabIndex = 0;
			labelText1.Text = Resources2.StringTable.Get(53312);
			labelText2.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelText2.Location = new Point(13, 261);
			labelText2.Name = Resources2.StringTable.Get(11612);
			labelText2.Size = new Size(342, 69);
			labelText2.TabIndex = 0;
			labelText2.Text = Resources2.StringTable.Get(53564);
			labelText3.Font = new Font(Resources2.StringTable.Get(9808), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			labelText3.Location = new Point(13, 336);
			labelText3.Name = Resources2.StringTable.Get(53848);
			labelText3.Size = new Size(301, 44);
			labelText3.TabIndex = 0;
			labelText3.Text = Resources2.StringTable.Get(53864);
			pictureBoxLogo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			pictureBoxLogo.Image = GerberLanlerix.Properties.Resources.Logo_QuateRex;
			pictureBoxLogo.Location = new Point(12, 12);
			pictureBoxLogo.Name = Resources2.StringTable.Get(9978);
			pictureBoxLogo.Size = new Size(693, 143);
			pictureBoxLogo.SizeMode = PictureBoxSizeMode.StretchImage;
			pictureBoxLogo.TabIndex = 11;
			pictureBoxLogo.TabStop = false;
			labelLicenceCaption.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			labelLicenceCaption.AutoSize = true;
			labelLicenceCaption.Location = new Point(13, 564);
			labelLicenceCaption.Name = Resources2.StringTable.Get(11504);
			labelLicenceCaption.Size = new Size(48, 13);
			labelLicenceCaption.TabIndex = 0;
			labelLicenceCaption.Text = Resources2.StringTable.Get(53936);
			textBoxLicence.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			textBoxLicence.BorderStyle = BorderStyle.None;
			textBoxLicence.Location = new Point(66, 564);
			textBoxLicence.Name = Resources2.StringTable.Get(53956);
			textBoxLicence.ReadOnly = true;
			textBoxLicence.Size = new Size(289, 13);
			textBoxLicence.TabIndex = 7;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(718, 606);
			base.Controls.Add(pictureBoxLogo);
			base.Controls.Add(groupBoxNotes);
			base.Controls.Add(labelText3);
			base.Controls.Add(labelText2);
			base.Controls.Add(labelText1);
			base.Controls.Add(labelHeading);
			base.Controls.Add(groupBoxPurchase);
			base.Controls.Add(groupBoxActivation);
			base.Controls.Add(textBoxLicence);
			base.Controls.Add(textBoxPcId);
			base.Controls.Add(labelStatus);
			base.Controls.Add(linkLabelRequest);
			base.Controls.Add(labelLicenceCaption);
			base.Controls.Add(labelContact);
			base.Controls.Add(labelPcIdCaption);
			base.Controls.Add(labelStatusCaption);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)componentResourceManager.GetObject(Resources2.StringTable.Get(30478));
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = Resources2.StringTable.Get(53988);
			Text = Resources2.StringTable.Get(54030);
			base.Load += OnFormLoad;
			groupBoxActivation.ResumeLayout(false);
			groupBoxActivation.PerformLayout();
			groupBoxPurchase.ResumeLayout(false);
			groupBoxNotes.ResumeLayout(false);
			((ISupportInitialize)pictureBoxLogo).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
