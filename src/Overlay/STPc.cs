/*
 * Provides a translucent tooltip panel that sizes and places itself around its caption inside a
 * host control, and two licence checkers: one uses a floating licence client, the other a hardware
 * dongle. Each checker first confirms that its library file sits beside the main assembly, carries
 * a matching public key and answers a random challenge with the string computed locally. Only then
 * does it create its client object. CheckLicence grants the full state and starts a two-minute
 * timer that re-checks; a failed tick warns, and a second failure in a row closes the main window.
 * Shutdown stops the timer and disposes the client.
 */
using System.Runtime.CompilerServices;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Licensing;
using Utilities;
using Viewer;
using FloatingLib;
namespace Overlay
{
	/// <summary>
	/// Panel that adds itself to its host on construction and shows CaptionLabel across its whole
	/// area; UpdateSize has to run after the caption text changes for the panel to fit it.
	/// </summary>
	public class InfoTooltip : Panel
	{
		public Label CaptionLabel;

		private Control hostControl;

		/// <summary>
		/// Caption text that the current size and region were computed for; because it starts
		/// empty, an empty caption never triggers a resize.
		/// </summary>
		private string lastText;

		/// <summary>
		/// The host must be non-null because the panel adds itself to host.Controls. The label is
		/// sized to the initial 170x80 panel and is resized again by UpdateSize.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public InfoTooltip(Control host)
		{
			lastText = "";

			this.Location = new Point(0, 0);
			this.Size = new Size(170, 80);
			this.BackColor = Color.FromArgb(100, Color.Black);
			CaptionLabel = new Label();
			CaptionLabel.AutoSize = false;
			CaptionLabel.Location = new Point(0, 0);
			CaptionLabel.Size = new Size(this.Size.Width, this.Size.Height);
			CaptionLabel.ForeColor = Color.White;
			CaptionLabel.BackColor = Color.FromArgb(10, Color.SkyBlue);
			CaptionLabel.Padding = new Padding(3);
			this.Controls.Add(CaptionLabel);
			host.Controls.Add(this);

			hostControl = host;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PositionNear(Point location)
		{
			// Example: with a host 800 wide, a panel 170 wide and a point at X 700, 700+12+170=882
			// exceeds 800, so Left becomes 700-12-170=518 and the panel sits left of the point; at
			// X 100 it sits at 112. The vertical test works the same way with heights.
			int offset = 12;
			if (location.X + offset + this.Width > hostControl.Width)
			{
				this.Left = location.X - offset - this.Width;
			}
			else
			{
				this.Left = location.X + offset;
			}
			if (location.Y + offset + this.Height > hostControl.Height)
			{
				this.Top = location.Y - offset - this.Height;
			}
			else
			{
				this.Top = location.Y + offset;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateSize()
		{
			// Measures only when the text differs from the last measured text, so repeated calls
			// with the same caption create no new Graphics or region.
			if (!lastText.Equals(CaptionLabel.Text))
			{
				SizeF textSize = this.CreateGraphics().MeasureString(CaptionLabel.Text, CaptionLabel.Font);
				// Adds the label's 3-pixel padding on each side, then 5 and 4 extra pixels; text
				// measuring 100x15 becomes 106x21, so the panel and label become 111x25.
				textSize.Width = textSize.Width + (float)(CaptionLabel.Padding.Left + CaptionLabel.Padding.Right);
				textSize.Height = textSize.Height + (float)(CaptionLabel.Padding.Top + CaptionLabel.Padding.Bottom);
				this.Size = new Size((int)textSize.Width + 5, (int)textSize.Height + 4);
				CaptionLabel.Size = new Size((int)textSize.Width + 5, (int)textSize.Height + 4);
				lastText = CaptionLabel.Text;
				try
				{
					int radius = 4;
					// Builds a rounded-rectangle outline with 4-pixel corners. The straight edges
					// are joined by 90-degree arcs in 8x8 boxes, running down the left side, along
					// the bottom, up the right and back along the top.
					GraphicsPath path = new GraphicsPath();
					path.AddLine(new Point(0, radius), new Point(0, this.Height - radius));
					path.AddArc(0, this.Height - radius * 2, radius * 2, radius * 2, 180f, -90f);
					path.AddLine(new Point(radius, this.Height), new Point(this.Width - radius, this.Height));
					path.AddArc(this.Width - radius * 2, this.Height - radius * 2, radius * 2, radius * 2, 90f, -90f);
					path.AddLine(new Point(this.Width, this.Height - radius), new Point(this.Width, radius));
					path.AddArc(this.Width - radius * 2, 0, radius * 2, radius * 2, 0f, -90f);
					path.AddLine(new Point(this.Width - radius, 0), new Point(radius, 0));
					path.AddArc(0, 0, radius * 2, radius * 2, 270f, -90f);
					// The region clips the panel to the outline. If any step throws, the exception
					// is swallowed and the earlier region stays.
					Region region = new Region(path);
					this.Region = region;
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
namespace Licensing3
{
	/// <summary>
	/// Holds a floating client only when the library passed validation, and tracks in
	/// awaitingLicence whether the most recent check failed.
	/// </summary>
	internal class FloatingLicenceChecker
	{
		private Timer licenceTimer;

		/// <summary>
		/// True until a check succeeds, and true again after a failed timer tick; a failed tick
		/// while it is already true closes the main window.
		/// </summary>
		private bool awaitingLicence;

		private FloatingClient floatingClient;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal bool IsAwaitingLicence()
		{
			return awaitingLicence;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal FloatingLicenceChecker()
		{
			awaitingLicence = true;
			try
			{
				// Validation catches its own exceptions, so anything caught here comes from the
				// client constructor; floatingClient then stays null and RequestLicence reports a
				// start error.
				if (IsFloatingLibraryValid())
				{
					floatingClient = new FloatingClient();
				}
			}
			catch (Exception ex)
			{
				floatingClient = null;
				// Shows a string-table message followed by the exception text; the checker still
				// exists, but without a client.
				MessageBox.Show(Resources2.StringTable.Get(48940) + ex.Message, "Licence Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~FloatingLicenceChecker()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Shutdown()
		{
			// Nulling both fields after disposal makes a second Shutdown call skip them.
			if (licenceTimer != null)
			{
				licenceTimer.Stop();
				licenceTimer.Dispose();
			}
			licenceTimer = null;
			if (floatingClient != null)
			{
				floatingClient.Dispose();
			}
			floatingClient = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal LicenceManager.LicenceState CheckLicence(out string message)
		{
			message = "";
			// Only the first successful call creates the timer, so repeated checks never stack
			// timers; 120000 ms gives a re-check about every two minutes.
			if (RequestLicence(out message))
			{
				awaitingLicence = false;
				if (licenceTimer == null)
				{
					licenceTimer = new Timer();
					licenceTimer.Interval = 120000;
					licenceTimer.Tick += OnLicenceTimerTick;
					licenceTimer.Start();
				}
				return LicenceManager.LicenceState.LicenceFull;
			}
			// A failure leaves awaitingLicence and any running timer unchanged.
			return LicenceManager.LicenceState.NotLicencedFloating;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsClientConnected()
		{
			return floatingClient != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool RequestLicence(out string message)
		{
			message = "";
			// The checks run in order, so the message names the first missing prerequisite: no
			// client, then a blank or whitespace-only server address.
			if (floatingClient == null)
			{
				message = "Error Starting Floating License Manager\n";
				return false;
			}
			if (string.IsNullOrWhiteSpace(AppHelper.Selection.FloatingServerAddress))
			{
				message = "No Server Address Entered\nPlease Update User Settings\n";
				return false;
			}
			// The client may replace message with its own reason through the ref parameter.
			return floatingClient.CheckOutLicence(LicenceManager.GetHardwareId(), AppHelper.Selection.FloatingServerAddress, ref message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnLicenceTimerTick(object sender, EventArgs e)
		{
			string message = "";
			// There are three outcomes: success clears the flag; a failure while the flag is still
			// set closes the main window; a first failure sets the flag and warns, leaving one
			// interval of about two minutes before closure.
			if (RequestLicence(out message))
			{
				awaitingLicence = false;
			}
			else if (awaitingLicence)
			{
				if (AppHelper.MainWindow != null)
				{
					AppHelper.MainWindow.Close();
				}
			}
			else
			{
				awaitingLicence = true;
				MessageBox.Show(message + "This application will close these days...\nPlease Ask for a new licence", "Licence Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string CreateRandomString(int length)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Random random = new Random((int)DateTime.Now.Ticks);
			for (int i = 0; i < length; i++)
			{
				// Maps a double in [0,1) to 65..90, the letters A to Z; for example 0.5 gives
				// 26*0.5+65 = 78, which is 'N'.
				char value = Convert.ToChar(Convert.ToInt32(Math.Floor(26.0 * random.NextDouble() + 65.0)));
				stringBuilder.Append(value);
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string EncryptChallenge(string challenge)
		{
			try
			{
				RijndaelManaged rijndael = new RijndaelManaged();
				// Each character is narrowed to its low byte, which leaves the letters A to Z
				// unchanged.
				byte[] plainBytes = new byte[challenge.Length];
				int index = 0;
				foreach (char c in challenge)
				{
					plainBytes[index++] = (byte)c;
				}
				// Key and IV come from a fixed formula, so the same challenge always produces the
				// same output, which has to equal the library's response.
				byte[] key = new byte[32];
				byte[] iv = new byte[16];
				for (int j = 0; j < 32; j++)
				{
					key[j] = (byte)(j * 3.165341f + 67.48774 / j + ((j % 2 == 0) ? (7.56f * j) : (156f / j)));
					if (j < 16)
					{
						iv[j] = (byte)(j * 12.18989f + 245.48956 / j + ((j % 2 == 0) ? (89.3345f / j) : (2.3389f * j)));
					}
				}
				MemoryStream memoryStream = new MemoryStream();
				// RijndaelManaged defaults to a 128-bit block with CBC and PKCS7 padding, so a
				// 255-byte challenge pads to 256 bytes of ciphertext.
				CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(key, iv), CryptoStreamMode.Write);
				cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				cryptoStream.FlushFinalBlock();
				// The stream is read after FlushFinalBlock so the padded last block is included.
				byte[] cipherBytes = memoryStream.ToArray();
				cryptoStream.Close();
				memoryStream.Close();
				string hex = "";
				// Each byte becomes two uppercase hex digits, so 256 bytes give a 512-character
				// string.
				foreach (byte b in cipherBytes)
				{
					hex += ((int)b).ToString("X2");
				}
				return hex;
			}
			catch (Exception)
			{
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsFloatingLibraryValid()
		{
			try
			{
				// Three gates must all pass: a specific file exists in the main assembly's folder,
				// the client's assembly has a matching public key, and the library's answer to a
				// fresh 255-letter challenge equals the local encryption. Any exception counts as
				// failure.
				Assembly assembly = Assembly.GetAssembly(typeof(MainForm));
				if (assembly == null)
				{
					return false;
				}
				if (!File.Exists(Path.Combine(Path.GetDirectoryName(assembly.Location), "NbHO1LfpNeA4vI274X.dll")))
				{
					return false;
				}
				if (!AppHelper.HasMatchingPublicKey(Assembly.GetAssembly(typeof(FloatingClient))))
				{
					return false;
				}
				string challenge = CreateRandomString(255);
				string response = FloatingClient.Validate(challenge);
				if (EncryptChallenge(challenge) == response)
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
namespace DongleLicensing
{
	/// <summary>
	/// Follows the same flow as the floating checker but uses a dongle object. It also keeps
	/// expiryDate from the last check so the warning can name a reason.
	/// </summary>
	internal class TrialDongleChecker
	{
		private Timer licenceTimer;

		/// <summary>
		/// Reset to MinValue before every check and possibly filled by CheckProduct through ref;
		/// the tick handler reads it as the failure reason.
		/// </summary>
		private DateTime expiryDate;

		private bool awaitingLicence;

		private EnkyDongle.EnkyDongle dongle;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public DateTime GetExpiryDate()
		{
			return expiryDate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public void SetExpiryDate(DateTime value)
		{
			expiryDate = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal bool IsAwaitingLicence()
		{
			return awaitingLicence;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal TrialDongleChecker()
		{
			expiryDate = DateTime.MinValue;
			awaitingLicence = true;
			try
			{
				// As in the floating checker, only the dongle constructor can throw here; on
				// failure dongle stays null, so every check fails.
				if (IsDongleLibraryValid())
				{
					dongle = new EnkyDongle.EnkyDongle();
				}
			}
			catch (Exception ex)
			{
				dongle = null;
				MessageBox.Show(Resources2.StringTable.Get(49368) + ex.Message, "Licence Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~TrialDongleChecker()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Shutdown()
		{
			if (licenceTimer != null)
			{
				licenceTimer.Stop();
				licenceTimer.Dispose();
			}
			licenceTimer = null;
			if (dongle != null)
			{
				dongle.Dispose();
			}
			dongle = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal LicenceManager.LicenceState CheckLicence()
		{
			if (CheckDongle())
			{
				awaitingLicence = false;
				if (licenceTimer == null)
				{
					licenceTimer = new Timer();
					licenceTimer.Interval = 120000;
					licenceTimer.Tick += OnLicenceTimerTick;
					licenceTimer.Start();
				}
				return LicenceManager.LicenceState.LicenceFull;
			}
			// Failure returns NotLicenced, unlike the floating checker's NotLicencedFloating.
			return LicenceManager.LicenceState.NotLicenced;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CheckDongle()
		{
			// Resetting first means a missing object or absent dongle leaves MinValue behind.
			expiryDate = DateTime.MinValue;
			if (dongle == null)
			{
				return false;
			}
			if (!dongle.IsDongleFound)
			{
				return false;
			}
			return dongle.CheckProduct((EnkyDongle.Product)3, ref expiryDate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnLicenceTimerTick(object sender, EventArgs e)
		{
			if (CheckDongle())
			{
				awaitingLicence = false;
			}
			else if (awaitingLicence)
			{
				if (AppHelper.MainWindow != null)
				{
					AppHelper.MainWindow.Close();
				}
			}
			else
			{
				awaitingLicence = true;
				string text = "";
				// MinValue means no dongle or no date set, MaxValue a wrong licence, and any other
				// value an expiry shown as a short date.
				if (expiryDate == DateTime.MinValue)
				{
					text = "Dongle Hardware Id Is Not Valid\n";
				}
				else if (expiryDate == DateTime.MaxValue)
				{
					text = "You don't have the correct licence to use this application\n";
				}
				else
				{
					text = "Trial Licence Expired, " + expiryDate.ToShortDateString() + "\n";
				}
				MessageBox.Show(text + "This application will close these days...\nPlease Ask for a new licence", "Licence Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string CreateRandomString(int length)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Same letter generator as the floating checker: each character is drawn from 65..90.
			Random random = new Random((int)DateTime.Now.Ticks);
			for (int i = 0; i < length; i++)
			{
				char value = Convert.ToChar(Convert.ToInt32(Math.Floor(26.0 * random.NextDouble() + 65.0)));
				stringBuilder.Append(value);
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string EncryptChallenge(string challenge)
		{
			try
			{
				RijndaelManaged rijndael = new RijndaelManaged();
				byte[] plainBytes = new byte[challenge.Length];
				int index = 0;
				foreach (char c in challenge)
				{
					plainBytes[index++] = (byte)c;
				}
				byte[] key = new byte[32];
				byte[] iv = new byte[16];
				for (int j = 0; j < 32; j++)
				{
					// Same fixed key and IV formula as the floating checker; the output must match
					// the dongle library's ValidateDLL response.
					key[j] = (byte)(j * 3.165341f + 67.48774 / j + ((j % 2 == 0) ? (7.56f * j) : (156f / j)));
					if (j < 16)
					{
						iv[j] = (byte)(j * 12.18989f + 245.48956 / j + ((j % 2 == 0) ? (89.3345f / j) : (2.3389f * j)));
					}
				}
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(key, iv), CryptoStreamMode.Write);
				cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				cryptoStream.FlushFinalBlock();
				byte[] cipherBytes = memoryStream.ToArray();
				cryptoStream.Close();
				memoryStream.Close();
				string hex = "";
				foreach (byte b in cipherBytes)
				{
					hex += ((int)b).ToString("X2");
				}
				return hex;
			}
			catch (Exception)
			{
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDongleLibraryValid()
		{
			try
			{
				// Same three gates as the floating checker, but checking the dongle library file,
				// its public key and its ValidateDLL answer.
				Assembly assembly = Assembly.GetAssembly(typeof(MainForm));
				if (assembly == null)
				{
					return false;
				}
				if (!File.Exists(Path.Combine(Path.GetDirectoryName(assembly.Location), "EnkyDongle.dll")))
				{
					return false;
				}
				if (!AppHelper.HasMatchingPublicKey(Assembly.GetAssembly(typeof(EnkyDongle.EnkyDongle))))
				{
					return false;
				}
				string challenge = CreateRandomString(255);
				string response = EnkyDongle.EnkyDongle.ValidateDLL(challenge);
				if (EncryptChallenge(challenge) == response)
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
