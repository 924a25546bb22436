/*
 * Starts the desktop viewer. It loads user settings from the first location that has them, may
 * start an update check, decides the program type, and only then opens the main window. The
 * program type starts as Demo. It is raised either by a command-line switch, which counts only
 * when a marker file sits beside the executable, or by the licence manager, whose state drives a
 * chain of dialogs that can end the process before any window opens. Settings and program type are
 * held in static properties of Utilities.AppHelper, so both are set before the main form is
 * created. A separate helper reports whether the current Windows user may write to a path by
 * reading its access rules.
 */
using System;
using System.Windows.Forms;

namespace Launcher {
   /// <summary>
   /// Holds the process entry point and a write-permission helper; every member is static.
   /// </summary>
   internal static class Program
    { //*  
            /// <summary>
            /// Entry point, marked STA because Windows Forms dialogs need a single-threaded
            /// apartment; NoInlining stops the JIT from inlining the method. Every branch that
            /// rejects the licence returns before Application.Run, so the process ends without
            /// showing the main window.
            /// </summary>
            [
             System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining) ,
             STAThreadAttribute
            ] 

         private static void Main(string[] args)
            { //*
                    // Both calls must run before the first form or message box is created, because
                    // SetCompatibleTextRenderingDefault throws once any window exists.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    // A settings file beside the executable takes precedence over the per-user
                    // folder. The string-table value is appended by plain concatenation, and
                    // GetDirectoryName returns no trailing separator, so that value has to begin
                    // with a separator itself.
                    if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + Resources2.StringTable.Get(30658)))
                    {
                        Utilities.AppHelper.Selection = new GerberViewerSettings.UserSettings(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + Resources2.StringTable.Get(30658));
                    }
                    else
                    {
                        // The first fallback is the application data folder, used only when its
                        // path is non-empty and the folder exists on disk.
                        String strKey = Utilities.AppHelper.GetAppDataFolder();
                        if (strKey.Length > 0 && System.IO.Directory.Exists(strKey))
                        {
                            Utilities.AppHelper.Selection = new GerberViewerSettings.UserSettings(strKey + Resources2.StringTable.Get(30658));
                        }
                        else
                        {
                            // The last resort is a file under the temp path. A missing file there
                            // is reported, yet settings are still built from that path, so each of
                            // the three branches leaves Selection assigned.
                            strKey = System.IO.Path.Combine(Utilities.AppHelper.TempPath(), Resources2.StringTable.Get(30684));
                            if (!System.IO.File.Exists(strKey))
                            {
                                MessageBox.Show(Resources2.StringTable.Get(30708) + strKey, Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                            Utilities.AppHelper.Selection = new GerberViewerSettings.UserSettings(strKey);
                        }
                    }

                    // Constructing the form is all that happens here; this method neither shows it
                    // nor keeps a reference to it.
                    if (Utilities.AppHelper.Selection.AutoUpdate)
                    {
                        new UpdateChecker.UpdateCheckerForm();
                    }

                    // Demo is the default; only the switch below or a successful licence check
                    // raises it.
                    Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Demo;
                    bool blnUsers = false;
                    try
                    {
                        // The switch counts only when this marker file exists beside the
                        // executable. The first argument that starts with the configured prefix
                        // sets Professional and blnUsers, which skips the whole licence section.
                        if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + Resources2.StringTable.Get(30886)))
                        {
                            foreach (string str in args)
                            {
                                if (str.StartsWith(Resources2.StringTable.Get(20446)))
                                {
                                    Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Professional;
                                    blnUsers = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any exception during the switch check falls back to Demo with licensing
                        // enforced.
                        blnUsers = false;
                        Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Demo;
                    }

                    if (blnUsers == false)
                    {
                        // Licences are initialised before the first check, and the returned state
                        // selects exactly one branch below.
                        Licensing.LicenceManager.InitialiseLicences();
                        Licensing.LicenceManager.LicenceState ls = Licensing.LicenceManager.CheckLicence();
                        // The unlicensed, invalid and floating-without-seat states all lead to the
                        // interactive licence search. For the last two, the user is asked first,
                        // and the method returns if they decline.
                        if (ls == Licensing.LicenceManager.LicenceState.NotLicenced || ls == Licensing.LicenceManager.LicenceState.InvalidLicence || ls == Licensing.LicenceManager.LicenceState.NotLicencedFloating)
                        {
                            if (ls == Licensing.LicenceManager.LicenceState.InvalidLicence)
                            {
                                if (MessageBox.Show(Resources2.StringTable.Get(30906), Resources2.StringTable.Get(31072), MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question) != DialogResult.Yes) return;
                            }
                            else if (ls == Licensing.LicenceManager.LicenceState.NotLicencedFloating)
                            {
                                if (MessageBox.Show(Resources2.StringTable.Get(31094), Resources2.StringTable.Get(31072), MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question) != DialogResult.Yes) return;
                            }

                            // Поиск лицензии
                            LicenseDialogs.LicenseForm fmNonForm = new LicenseDialogs.LicenseForm(false);


                            // Cancelling the licence-type choice ends the program.
                            if (fmNonForm.ShowDialog() != DialogResult.OK) return;

                            // Non-commercial and test use go to the licence key form, floating
                            // setups go to the server picker, and everything else goes to
                            // activation. The same choice is rebuilt at the end of every failed
                            // attempt.
                            Form frmSearchKey = null;
                            if (fmNonForm.SelectedLicense == LicenseDialogs.LicenseForm.UseType.NonCommercial ||
                                fmNonForm.SelectedLicense == LicenseDialogs.LicenseForm.UseType.Test)
                                frmSearchKey = new LicenceDialog.LicenceForm(fmNonForm.SelectedLicense);
                            else if (Licensing.LicenceManager.IsFloatingLicenced())
                                frmSearchKey = new ServerPicker.ServerAddressForm();
                            else frmSearchKey = new Activation.ActivationForm();

                            // blnLicence stays false unless a check succeeds. Closing the form
                            // with anything but OK, or hitting an expired demo, therefore ends the
                            // program at the test after the loop.
                            bool blnLicence = false;
                            while (frmSearchKey.ShowDialog() == DialogResult.OK)
                            {

                                // The entered server address is stored in the settings before the
                                // licence is checked again.
                                if (frmSearchKey is ServerPicker.ServerAddressForm)
                                    Utilities.AppHelper.Selection.FloatingServerAddress =
                                        ((ServerPicker.ServerAddressForm)frmSearchKey).ServerAddress;

                                Licensing.LicenceManager.LicenceState lstState = Licensing.LicenceManager.CheckLicence();

                                if (lstState == Licensing.LicenceManager.LicenceState.LicenceFull)
                                {
                                    blnLicence = true;
                                    Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Professional;
                                    // A full licence reached through the server picker does not
                                    // mark the program as activated; the other routes do.
                                    if (!(frmSearchKey is ServerPicker.ServerAddressForm))
                                    {
                                        Utilities.AppHelper.IsActivated = true;
                                    }
                                    break;
                                }
                                else if (lstState == Licensing.LicenceManager.LicenceState.LicenceDemo)
                                {
                                    // A demo is valid only while the current time is strictly
                                    // before the licence date. For example, a date equal to now
                                    // counts as expired: the message is shown and the loop exits
                                    // with no licence.
                                    if (DateTime.Now.Ticks < Licensing.LicenceManager.GetLicenceDate().Ticks)
                                    {
                                        blnLicence = true;
                                        Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Demo;
                                        Utilities.AppHelper.IsActivated = true;
                                        break;
                                    }
                                    else
                                    {
                                        MessageBox.Show(Resources2.StringTable.Get(31214), Resources2.StringTable.Get(11936), MessageBoxButtons.OK,
                                                    MessageBoxIcon.Hand);
                                        break;
                                    }
                                }
                                else if (lstState == Licensing.LicenceManager.LicenceState.LicencePrivate)
                                {
                                    blnLicence = true;
                                    Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Private;
                                    Utilities.AppHelper.IsActivated = true;
                                    break;
                                }
                                else if (lstState != Licensing.LicenceManager.LicenceState.NotLicencedFloating)
                                    MessageBox.Show(Resources2.StringTable.Get(21362), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);

                                // Any other result shows an error unless the state is
                                // floating-without-seat, then waits two seconds on the UI thread
                                // before a fresh form of the same kind is shown.
                                System.Threading.Thread.Sleep(2000);
                                if (fmNonForm.SelectedLicense == LicenseDialogs.LicenseForm.UseType.NonCommercial ||
                                fmNonForm.SelectedLicense == LicenseDialogs.LicenseForm.UseType.Test)
                                    frmSearchKey = new LicenceDialog.LicenceForm(fmNonForm.SelectedLicense);
                                else if (Licensing.LicenceManager.IsFloatingLicenced())
                                    frmSearchKey = new ServerPicker.ServerAddressForm();
                                else frmSearchKey = new Activation.ActivationForm();
                            }
                            if (!blnLicence) return;
                        }
                        else if (ls == Licensing.LicenceManager.LicenceState.Error)
                        {
                            // A licence manager error is fatal.
                            MessageBox.Show(Resources2.StringTable.Get(31290), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                        else if (ls == Licensing.LicenceManager.LicenceState.Blacklist)
                        {
                            // A blacklisted licence offers to start a target taken from the string
                            // table, and the program exits whatever the answer.
                            if (MessageBox.Show(Resources2.StringTable.Get(31478), Resources2.StringTable.Get(31772), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                            {
                                System.Diagnostics.Process.Start(Resources2.StringTable.Get(31820));
                            }
                            return;
                        }
                        else if (ls == Licensing.LicenceManager.LicenceState.LicenceFull)
                        {
                            Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Professional;
                        }
                        else if (ls == Licensing.LicenceManager.LicenceState.LicenceDemo)
                        {
                            // Here an expired demo only prompts; unlike the search loop, the
                            // program still starts as Demo.
                            if (DateTime.Now.Ticks >= Licensing.LicenceManager.GetLicenceDate().Ticks)
                            {
                                if (MessageBox.Show(Resources2.StringTable.Get(31906), Resources2.StringTable.Get(31772), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                                {
                                    System.Diagnostics.Process.Start(Resources2.StringTable.Get(31820));
                                }
                            }
                            Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Demo;
                        }
                        else if (ls == Licensing.LicenceManager.LicenceState.LicencePrivate)
                        {
                            Utilities.AppHelper.ProgramType = GerberLanlerix.ProgramTypeEnum.Private;
                        }
                        else
                        {
                            // Any state not handled above is treated as fatal.
                            MessageBox.Show(Resources2.StringTable.Get(32226), Resources2.StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                    }
                    // Blocks until the main form closes; licences are released afterwards on this
                    // normal exit path.
                    Application.Run(new Viewer.MainForm(args)); // MainForm(args)
                    Licensing.LicenceManager.ReleaseLicences();
            } // void Main

     /// <summary>
     /// Returns true only when some applicable Allow rule carries a write bit and no applicable
     /// Deny rule does. Any exception yields false, for example an unreadable ACL or a bare file
     /// name with no directory part.
     /// </summary>
     [
      System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining) 
     ] 

        internal static bool HasWriteAccess(string sPath) // - IsWritable
        { //*
                  bool blnResult = false;
                            try { 
      System.Security.AccessControl.FileSystemSecurity fssecurity; 
            // For a path that does not exist yet, the parent directory's rules decide whether the
            // file could be created.
            if (System.IO.File.Exists(sPath)) 
                    { 
                            fssecurity = System.IO.File.GetAccessControl(sPath); 
                    } 
                    else 
                    { 
                            fssecurity = System.IO.Directory.GetAccessControl(System.IO.Path.GetDirectoryName(sPath)); 
                    } 
                       // Both explicit and inherited rules are read, with identities translated to
                       // account names.
                       System.Security.AccessControl.AuthorizationRuleCollection auRules = fssecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount)); 
                       System.Security.Principal.WindowsPrincipal currentUser = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()); 

                            foreach (System.Security.AccessControl.FileSystemAccessRule fsAccess in auRules) 
                            { 
                                    // FileSystemRights.Write combines several write bits, so a
                                    // rule granting any one of them, such as append only, passes
                                    // this test.
                                    if ((fsAccess.FileSystemRights & System.Security.AccessControl.FileSystemRights.Write) != 0) 
                                    { 
                                            // Identities beginning with the string-table prefix
                                            // are resolved as security identifiers, and the rest
                                            // are checked by account name. Either way, rules for
                                            // accounts or groups the current user is not in are
                                            // skipped.
                                            if (fsAccess.IdentityReference.Value.StartsWith(Resources2.StringTable.Get(32404))) 
                                            { 
                                                System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(fsAccess.IdentityReference.Value); 
                                                    if (!currentUser.IsInRole(sid)) continue; 
                                            } 
                                            else 
                                            { 
                                                if (!currentUser.IsInRole(fsAccess.IdentityReference.Value)) continue; 
                                            } 

                                            // A matching Deny returns at once, so it wins over any
                                            // Allow seen before or after it.
                                            if (fsAccess.AccessControlType == System.Security.AccessControl.AccessControlType.Deny) 
                                            { 
                                                return false; 
                                            } 

                                            // An Allow only records the result; the scan continues
                                            // so that a later Deny can still override it.
                                            if (fsAccess.AccessControlType == System.Security.AccessControl.AccessControlType.Allow) 
                                            { 
                                                    blnResult = true; 
                                            } 
                                    } 
                            } 
                return blnResult; 
      } 
            catch { return false; } 
        } // IsWritable

    } // class Program
} // namespace
