/*
 * Checks a remote version string against the running assembly's version and, when the remote one
 * is higher, shows this form as a modal dialog that offers to install an update. The constructor
 * starts a background check thread and a 500 ms UI timer. Both share the updateAvailable and
 * checkRunning flags, and the timer re-arms until the thread either flags an update or clears
 * checkRunning. The update button runs RunUpdate, which downloads a zip package and extracts it to
 * a temp folder. It then writes a batch script from the copy commands gathered during extraction
 * and launches it, elevated when the program folder can't be written.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace UpdateChecker
{
	public class UpdateCheckerForm : Form
	{
		/// <summary>
		/// Replaces the three addresses set by the static constructor with values looked up by key,
		/// passing the same string-table values as defaults. checkRunning is set before the thread
		/// starts, so the first timer tick already re-arms.
		/// </summary>
		public UpdateCheckerForm()
		{
			UpdateCheckerForm.versionUrl = Utilities.AppHelper.Selection.GetUpdateAddress("VersionAddress", Resources2.StringTable.Get(34486));
			UpdateCheckerForm.releaseNotesUrl = Utilities.AppHelper.Selection.GetUpdateAddress("NotesAddress", Resources2.StringTable.Get(34590));
			UpdateCheckerForm.packageUrl = Utilities.AppHelper.Selection.GetUpdateAddress("PackageAddress", Resources2.StringTable.Get(34698));
			this.checkRunning = true;
			this.InitializeComponent();
			try
			{
				this.Text = this.Text + Resources2.StringTable.Get(6544) + base.GetType().Assembly.GetName().Name;
				// The check runs off the UI thread because GetLatestVersion blocks on a web
				// request; the timer below is how its result reaches the UI thread.
				new Thread(new ThreadStart(this.Check4Update))
				{
					Name = Resources2.StringTable.Get(32860)
				}.Start();
				this.pollTimer = new System.Windows.Forms.Timer();
				this.pollTimer.Interval = 500;
				this.pollTimer.Tick += this.pollTimer_Tick;
				this.pollTimer.Start();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Stopping the timer first keeps ticks from firing again while ShowDialog runs its modal
		/// loop. Once an update is flagged the dialog is shown from this tick, and once
		/// checkRunning is false with no update the timer stays stopped.
		/// </summary>
		private void pollTimer_Tick(object sender, EventArgs e)
		{
			this.pollTimer.Stop();
			if (this.updateAvailable)
			{
				base.ShowDialog();
				return;
			}
			if (this.checkRunning)
			{
				this.pollTimer.Start();
			}
		}

		private void Check4Update()
		{
			try
			{
				// Builds a decimal-style number from Major, a separator, then Minor and Build
				// written next to each other. For example, version 2.5.13 gives "2", the
				// separator, then "513", which parses below as 2.513.
				string currentVersion = this.GetType().Assembly.GetName().Version.Major.ToString() + Resources2.StringTable.Get(13600) + this.GetType().Assembly.GetName().Version.Minor.ToString() + this.GetType().Assembly.GetName().Version.Build.ToString();
				string latestVersion = this.GetLatestVersion();
				// An empty string means the request failed or returned nothing, so no comparison
				// is made.
				if (latestVersion.Length == 0)
				{
					return;
				}
				// Both strings are parsed with the same separator as their decimal point, so the
				// result does not depend on the user's culture settings.
				NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
				numberFormatInfo.NumberDecimalSeparator = Resources2.StringTable.Get(13600);
				double current = double.Parse(currentVersion, numberFormatInfo);
				// Only a strictly greater remote number sets updateAvailable; a string that fails
				// to parse lands in the empty catch and leaves it false.
				if (double.Parse(latestVersion, numberFormatInfo) > current)
				{
					this.updateAvailable = true;
					this.Text = this.Text + Resources2.StringTable.Get(32888) + currentVersion + Resources2.StringTable.Get(32896) + latestVersion + Resources2.StringTable.Get(1502);
				}
			}
			catch (Exception)
			{
			}
			this.checkRunning = false;
		}

		private void updateButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The form stays disabled while RunUpdate blocks on the download, and the second
				// try re-enables it after RunUpdate returns or throws.
				base.Enabled = false;
				base.Cursor = Cursors.WaitCursor;
				UpdateCheckerForm.RunUpdate();
			}
			catch (Exception ex)
			{
				MessageBox.Show(Resources2.StringTable.Get(32908) + ex.ToString());
			}
			try
			{
				base.Cursor = Cursors.Default;
				base.Enabled = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Runs on the caller's thread and reports every outcome through message boxes instead of a
		/// return value.
		/// </summary>
		internal static void RunUpdate()
		{
			string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
			bool needsElevation = false;
			// Write access is probed on a file in the executable's folder. Without it, the script
			// is started with the elevation verb and gets no restart line.
			if (!Launcher.Program.HasWriteAccess(Path.Combine(directoryName, Resources2.StringTable.Get(32956))))
			{
				needsElevation = true;
			}
			try
			{
				string tempDir = Path.Combine(Path.GetTempPath(), Resources2.StringTable.Get(32984));
				if (!Directory.Exists(tempDir))
				{
					try
					{
						Directory.CreateDirectory(tempDir);
					}
					catch (Exception ex)
					{
						MessageBox.Show(Resources2.StringTable.Get(33026) + tempDir + Resources2.StringTable.Get(33098) + ex.ToString(), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					Thread.Sleep(500);
				}
				// Rechecked because a failed creation above only shows a message and carries on.
				if (Directory.Exists(tempDir))
				{
					string batchPath = Path.Combine(tempDir, Resources2.StringTable.Get(33106));
					string commands = "";
					// commands receives the per-file script lines built by ExtractPackage; false
					// means the download or extraction failed.
					if (UpdateCheckerForm.DownloadPackage(tempDir, directoryName, UpdateCheckerForm.packageUrl, out commands))
					{
						try
						{
							// Copies an embedded resource into the temp folder in 1000-byte
							// chunks; if the resource is missing or the copy fails, the script is
							// still written.
							Stream manifestResourceStream = typeof(UpdateCheckerForm).Assembly.GetManifestResourceStream(Resources2.StringTable.Get(33130));
							if (manifestResourceStream != null)
							{
								FileStream fileStream = new FileStream(Path.Combine(tempDir, Resources2.StringTable.Get(33188)), FileMode.Create, FileAccess.Write);
								byte[] buffer = new byte[1000];
								int count;
								while ((count = manifestResourceStream.Read(buffer, 0, buffer.Length)) > 0)
								{
									fileStream.Write(buffer, 0, count);
								}
								fileStream.Close();
								manifestResourceStream.Close();
							}
						}
						catch
						{
						}
						// The script holds a header line, then a line naming the helper file and
						// the executable path, then the extraction commands. A restart line for
						// this process follows only when no elevation is needed. Two closing lines
						// use the prefix ExtractPackage gives existing target files, aimed at the
						// helper file and at the script itself.
						StreamWriter streamWriter = new StreamWriter(batchPath, false, Encoding.Default);
						streamWriter.WriteLine(Resources2.StringTable.Get(33222));
						streamWriter.WriteLine(Resources2.StringTable.Get(19476) + Path.Combine(tempDir, Resources2.StringTable.Get(33188)) + Resources2.StringTable.Get(33244) + Application.ExecutablePath + Resources2.StringTable.Get(19476));
						streamWriter.Write(commands);
						if (!needsElevation)
						{
							streamWriter.WriteLine(Resources2.StringTable.Get(33264) + Process.GetCurrentProcess().ProcessName + Resources2.StringTable.Get(33282) + Application.ExecutablePath + Resources2.StringTable.Get(19476));
						}
						streamWriter.WriteLine(Resources2.StringTable.Get(33292) + Path.Combine(tempDir, Resources2.StringTable.Get(33188)) + Resources2.StringTable.Get(19476));
						streamWriter.WriteLine(Resources2.StringTable.Get(33292) + batchPath + Resources2.StringTable.Get(19476));
						streamWriter.Flush();
						streamWriter.Close();
						Thread.Sleep(500);
						if (!needsElevation)
						{
							MessageBox.Show(Process.GetCurrentProcess().ProcessName + Resources2.StringTable.Get(33306), Resources2.StringTable.Get(33356) + Process.GetCurrentProcess().ProcessName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						else
						{
							MessageBox.Show(Resources2.StringTable.Get(33376) + Process.GetCurrentProcess().ProcessName + Resources2.StringTable.Get(33462), Resources2.StringTable.Get(33356) + Process.GetCurrentProcess().ProcessName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						// The script runs hidden, the verb is set only in the elevation case, and
						// the method returns without waiting for the script.
						ProcessStartInfo processStartInfo = new ProcessStartInfo(batchPath);
						processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						if (needsElevation)
						{
							processStartInfo.Verb = Resources2.StringTable.Get(33502);
						}
						Process.Start(processStartInfo);
						return;
					}
					MessageBox.Show(Resources2.StringTable.Get(33516), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					MessageBox.Show(Resources2.StringTable.Get(33026) + tempDir, Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			catch
			{
				MessageBox.Show(Resources2.StringTable.Get(33576), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void downloadButton_Click(object sender, EventArgs e)
		{
			Process.Start(Resources2.StringTable.Get(33652));
		}

		/// <summary>
		/// Assigns the downloaded text as RTF. If the request fails or the Rtf setter rejects the
		/// text, the catch falls through to the plain-text message below.
		/// </summary>
		private void UpdateCheckerForm_Load(object sender, EventArgs e)
		{
			try
			{
				WebRequest webRequest = WebRequest.Create(UpdateCheckerForm.releaseNotesUrl);
				if (webRequest != null)
				{
					WebResponse response = webRequest.GetResponse();
					if (response != null)
					{
						Stream responseStream = response.GetResponseStream();
						if (responseStream != null)
						{
							// Reads in 256-character chunks using the system's default ANSI
							// encoding.
							Encoding @default = Encoding.Default;
							StreamReader streamReader = new StreamReader(responseStream, @default);
							StringBuilder stringBuilder = new StringBuilder();
							char[] buffer = new char[256];
							int charCount;
							while ((charCount = streamReader.Read(buffer, 0, 256)) > 0)
							{
								stringBuilder.Append(new string(buffer, 0, charCount));
							}
							streamReader.Close();
							responseStream.Close();
							this.releaseNotesTextBox.Rtf = stringBuilder.ToString();
							return;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			this.releaseNotesTextBox.Text = Resources2.StringTable.Get(33702);
		}

		/// <summary>
		/// Returns the trimmed response body, or an empty string on any exception or null along the
		/// way.
		/// </summary>
		private string GetLatestVersion()
		{
			try
			{
				WebRequest webRequest = WebRequest.Create(UpdateCheckerForm.versionUrl);
				if (webRequest != null)
				{
					WebResponse response = webRequest.GetResponse();
					if (response != null)
					{
						Stream responseStream = response.GetResponseStream();
						if (responseStream != null)
						{
							Encoding @default = Encoding.Default;
							StreamReader streamReader = new StreamReader(responseStream, @default);
							StringBuilder stringBuilder = new StringBuilder();
							char[] buffer = new char[256];
							int charCount;
							while ((charCount = streamReader.Read(buffer, 0, 256)) > 0)
							{
								stringBuilder.Append(new string(buffer, 0, charCount));
							}
							streamReader.Close();
							responseStream.Close();
							return stringBuilder.ToString().Trim();
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// Fetches the package from url and hands it to ExtractPackage; any failure before
		/// extraction returns false with commands left empty.
		/// </summary>
		private static bool DownloadPackage(string tempDir, string targetDir, string url, out string commands)
		{
			commands = "";
			try
			{
				WebRequest webRequest = WebRequest.Create(url);
				if (webRequest != null)
				{
					WebResponse response = webRequest.GetResponse();
					if (response != null)
					{
						Stream responseStream = response.GetResponseStream();
						if (responseStream != null)
						{
							// The whole package is buffered in memory first.
							MemoryStream memoryStream = new MemoryStream();
							byte[] buffer = new byte[256];
							int count;
							while ((count = responseStream.Read(buffer, 0, 256)) > 0)
							{
								memoryStream.Write(buffer, 0, count);
							}
							responseStream.Close();
							// Rewinding is required because the writes leave the position at the
							// end; without it the zip reader would find no entries.
							memoryStream.Seek(0L, SeekOrigin.Begin);
							return UpdateCheckerForm.ExtractPackage(memoryStream, tempDir, targetDir, out commands);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Writes each file entry into tempDir and appends script lines that copy it into
		/// targetDir. Returns true once all entries are read, even if none were usable, in which
		/// case commands stays empty.
		/// </summary>
		private static bool ExtractPackage(Stream packageStream, string tempDir, string targetDir, out string commands)
		{
			commands = "";
			try
			{
				if (!Directory.Exists(tempDir))
				{
					packageStream.Close();
					return false;
				}
				string text = tempDir;
				if (text[text.Length - 1] != '\\')
				{
					text += Resources2.StringTable.Get(98);
				}
				ICSharpCode.SharpZipLib.Zip.ZipInputStream zipReader = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(packageStream);
				ICSharpCode.SharpZipLib.Zip.ZipEntry entry;
				int count = 0;
				byte[] buffer = new byte[2048];
				while ((entry = zipReader.GetNextEntry()) != null)
				{
					if (!entry.IsDirectory)
					{
						// Entries containing "..", a double quote or a percent sign, or having a
						// rooted name, are skipped and produce no script line.
						if (entry.Name.Contains("..") || entry.Name.IndexOfAny(new char[] { '"', '%' }) >= 0 || Path.IsPathRooted(entry.Name))
						{
							continue;
						}
						// An entry named "bin/a.dll" becomes tempDir\bin\a.dll here and
						// targetDir\bin\a.dll below.
						string tempPath = Path.Combine(tempDir, entry.Name.Replace('/', Path.DirectorySeparatorChar));
						if (!Directory.Exists(Path.GetDirectoryName(tempPath)))
						{
							Directory.CreateDirectory(Path.GetDirectoryName(tempPath));
							Thread.Sleep(500);
						}
						FileStream fileStream = new FileStream(tempPath, FileMode.Create);
						while ((count = zipReader.Read(buffer, 0, buffer.Length)) > 0)
						{
							fileStream.Write(buffer, 0, count);
						}
						fileStream.Flush();
						fileStream.Close();
						// For each file the script gets a directory-creation line if the target
						// folder is missing, a line with the existing-file prefix if the target
						// exists, and always a line pairing the temp and target paths.
						string targetPath = Path.Combine(targetDir, entry.Name.Replace('/', Path.DirectorySeparatorChar));
						if (!Directory.Exists(Path.GetDirectoryName(targetPath)))
						{
							commands = commands + Resources2.StringTable.Get(33750) + Path.GetDirectoryName(targetPath) + Resources2.StringTable.Get(33762);
						}
						if (File.Exists(targetPath))
						{
							commands = commands + Resources2.StringTable.Get(33292) + targetPath + Resources2.StringTable.Get(33762);
						}
						commands = commands + Resources2.StringTable.Get(33772) + tempPath + Resources2.StringTable.Get(33282) + targetPath + Resources2.StringTable.Get(33762);
					}
				}
				zipReader.Close();
				packageStream.Close();
				return true;
			}
			catch (Exception)
			{
			}
			// Reached only through the catch; the stream is closed on both the success and failure
			// paths.
			packageStream.Close();
			return false;
		}

		private void licenseLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start(Resources2.StringTable.Get(33788));
		}

		/// <summary>
		/// Keeps the update button usable only while the box is checked.
		/// </summary>
		private void acceptCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.updateButton.Enabled = this.acceptCheckBox.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The update button starts disabled, and cancelButton's Cancel result, together with
		/// CancelButton, lets Esc close the dialog.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(UpdateCheckerForm));
			this.releaseNotesTextBox = new RichTextBox();
			this.headerLabel = new Label();
			this.updateButton = new Button();
			this.downloadButton = new Button();
			this.cancelButton = new Button();
			this.noteLabel = new Label();
			this.acceptCheckBox = new CheckBox();
			this.licenseLinkLabel = new LinkLabel();
			base.SuspendLayout();
			this.releaseNotesTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.releaseNotesTextBox.Location = new Point(12, 34);
			this.releaseNotesTextBox.Name = Resources2.StringTable.Get(33958);
			this.releaseNotesTextBox.ReadOnly = true;
			this.releaseNotesTextBox.Size = new Size(432, 273);
			this.releaseNotesTextBox.TabIndex = 0;
			this.releaseNotesTextBox.Text = "";
			this.headerLabel.AutoSize = true;
			this.headerLabel.Location = new Point(9, 14);
			this.headerLabel.Name = Resources2.StringTable.Get(9902);
			this.headerLabel.Size = new Size(132, 13);
			this.headerLabel.TabIndex = 1;
			this.headerLabel.Text = Resources2.StringTable.Get(33990);
			this.updateButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.updateButton.Enabled = false;
			this.updateButton.Location = new Point(12, 345);
			this.updateButton.Name = Resources2.StringTable.Get(34046);
			this.updateButton.Size = new Size(94, 27);
			this.updateButton.TabIndex = 2;
			this.updateButton.Text = Resources2.StringTable.Get(34074);
			this.updateButton.UseVisualStyleBackColor = true;
			this.updateButton.Click += this.updateButton_Click;
			this.downloadButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.downloadButton.Location = new Point(169, 345);
			this.downloadButton.Name = Resources2.StringTable.Get(34104);
			this.downloadButton.Size = new Size(118, 27);
			this.downloadButton.TabIndex = 2;
			this.downloadButton.Text = Resources2.StringTable.Get(34136);
			this.downloadButton.UseVisualStyleBackColor = true;
			this.downloadButton.Click += this.downloadButton_Click;
			this.cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(350, 345);
			this.cancelButton.Name = Resources2.StringTable.Get(34164);
			this.cancelButton.Size = new Size(94, 27);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = Resources2.StringTable.Get(34192);
			this.cancelButton.UseVisualStyleBackColor = true;
			this.noteLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.noteLabel.AutoSize = true;
			this.noteLabel.Font = new Font(Resources2.StringTable.Get(9808), 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.noteLabel.Location = new Point(12, 377);
			this.noteLabel.Name = Resources2.StringTable.Get(10032);
			this.noteLabel.Size = new Size(164, 12);
			this.noteLabel.TabIndex = 3;
			this.noteLabel.Text = Resources2.StringTable.Get(34208);
			this.acceptCheckBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.acceptCheckBox.AutoSize = true;
			this.acceptCheckBox.Location = new Point(12, 317);
			this.acceptCheckBox.Name = Resources2.StringTable.Get(34292);
			this.acceptCheckBox.Size = new Size(83, 17);
			this.acceptCheckBox.TabIndex = 4;
			this.acceptCheckBox.Text = Resources2.StringTable.Get(34334);
			this.acceptCheckBox.UseVisualStyleBackColor = true;
			this.acceptCheckBox.CheckedChanged += this.acceptCheckBox_CheckedChanged;
			this.licenseLinkLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.licenseLinkLabel.AutoSize = true;
			this.licenseLinkLabel.Location = new Point(88, 318);
			this.licenseLinkLabel.Name = Resources2.StringTable.Get(34362);
			this.licenseLinkLabel.Size = new Size(89, 13);
			this.licenseLinkLabel.TabIndex = 5;
			this.licenseLinkLabel.TabStop = true;
			this.licenseLinkLabel.Text = Resources2.StringTable.Get(34412);
			this.licenseLinkLabel.LinkClicked += this.licenseLinkLabel_LinkClicked;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.cancelButton;
			base.ClientSize = new Size(456, 394);
			base.Controls.Add(this.licenseLinkLabel);
			base.Controls.Add(this.acceptCheckBox);
			base.Controls.Add(this.noteLabel);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.downloadButton);
			base.Controls.Add(this.updateButton);
			base.Controls.Add(this.headerLabel);
			base.Controls.Add(this.releaseNotesTextBox);
			base.Icon = (Icon)componentResourceManager.GetObject(Resources2.StringTable.Get(30478));
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = Resources2.StringTable.Get(34448);
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = Resources2.StringTable.Get(34470);
			base.Load += this.UpdateCheckerForm_Load;
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Sets default addresses, which the instance constructor then replaces by lookup.
		/// </summary>
		static UpdateCheckerForm()
		{
			UpdateCheckerForm.versionUrl = Resources2.StringTable.Get(34486);
			UpdateCheckerForm.releaseNotesUrl = Resources2.StringTable.Get(34590);
			UpdateCheckerForm.packageUrl = Resources2.StringTable.Get(34698);
		}

		/// <summary>
		/// Address of the version text read by GetLatestVersion.
		/// </summary>
		private static string versionUrl;

		/// <summary>
		/// Address of the RTF release notes loaded when the form loads.
		/// </summary>
		private static string releaseNotesUrl;

		/// <summary>
		/// Address of the zip package used by RunUpdate.
		/// </summary>
		private static string packageUrl;

		/// <summary>
		/// Written by the check thread and read by timer ticks on the UI thread.
		/// </summary>
		private bool updateAvailable;

		/// <summary>
		/// True from construction until Check4Update finishes; while set, the timer keeps
		/// re-arming.
		/// </summary>
		private bool checkRunning;

		/// <summary>
		/// A Windows Forms timer, so its Tick runs on the UI thread where ShowDialog can be called.
		/// </summary>
		private System.Windows.Forms.Timer pollTimer;

		private IContainer components;

		private RichTextBox releaseNotesTextBox;

		private Label headerLabel;

		private Button updateButton;

		private Button downloadButton;

		private Button cancelButton;

		private Label noteLabel;

		private CheckBox acceptCheckBox;

		private LinkLabel licenseLinkLabel;
	}
}
