/*
 * Runs the update check form against a local HTTP server that serves a version text and RTF notes.
 * It checks that a newer version is reported with its notes and that an equal one isn't. It then
 * unpacks a zip holding a nested entry and an entry that climbs out of its folder. Last, the
 * floating and dongle licence checkers must report no licence.
 */
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Licensing;
using Xunit;

namespace Viewer.Tests
{
    public class UpdateTests
    {
        /// <summary>The update check against the stand-in server serving the version text given; the form's title and notes after it.</summary>
        private static bool CheckAgainst(string version, out string notes)
        {
            string folder = Path.Combine(Path.GetTempPath(), "viewer-test-server");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "version.txt"), version);
            File.WriteAllText(Path.Combine(folder, "notes.rtf"), @"{\rtf1 Faster import\par}");
            using (var settings = new TestSettings())
            using (var server = new Stubs.UpdateServer(folder, 18765))
            {
                // The Update section points both addresses at the server, which answers a GET with
                // the file of that name in the folder. The settings are loaded again so that the
                // form reads them.
                File.WriteAllText(settings.Path, "[Update]\nVersionAddress=" + server.Address + "version.txt\nNotesAddress=" + server.Address + "notes.rtf\n");
                Utilities.AppHelper.Selection = new GerberViewerSettings.UserSettings(settings.Path);
                using (var form = new UpdateChecker.UpdateCheckerForm())
                {
                    var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                    // Waits up to 100 times 50 ms, five seconds in all, for checkRunning to clear.
                    // Then the poll timer is disposed so that it can't fire again, and the Load
                    // handler is called directly before the notes box and updateAvailable are
                    // read.
                    for (int wait = 0; wait < 100 && (bool)typeof(UpdateChecker.UpdateCheckerForm).GetField("checkRunning", flags).GetValue(form); wait++)
                        System.Threading.Thread.Sleep(50);
                    ((System.Windows.Forms.Timer)typeof(UpdateChecker.UpdateCheckerForm).GetField("pollTimer", flags).GetValue(form)).Dispose();
                    typeof(UpdateChecker.UpdateCheckerForm).GetMethod("UpdateCheckerForm_Load", flags).Invoke(form, new object[] { null, null });
                    notes = ((System.Windows.Forms.RichTextBox)typeof(UpdateChecker.UpdateCheckerForm).GetField("releaseNotesTextBox", flags).GetValue(form)).Text;
                    return (bool)typeof(UpdateChecker.UpdateCheckerForm).GetField("updateAvailable", flags).GetValue(form);
                }
            }
        }

        [Fact]
        public void TheUpdateCheckFindsANewerVersionOnTheStandInServerWithItsNotesAndNoneForAnEqualOne()
        {
            // StringTable.Get returns '#' plus the id, so the served versions read "2#1360000" and
            // "1#1360000". The second must count as not newer.
            string separator = Resources2.StringTable.Get(13600), notes;
            Assert.True(CheckAgainst("2" + separator + "00", out notes));
            Assert.Contains("Faster import", notes);
            Assert.False(CheckAgainst("1" + separator + "00", out notes));
        }

        [Fact]
        public void ThePackageUnpacksANestedFolderIntoTheTemporaryFolderAndSkipsAClimbingEntry()
        {
            string temp = Path.Combine(Path.GetTempPath(), "viewer-test-update"), target = Path.Combine(temp, "program");
            Directory.CreateDirectory(target);
            var package = new MemoryStream();
            // Setting IsStreamOwner to false keeps the memory stream open after the zip writer is
            // disposed, so the stream can be rewound and read.
            using (var zip = new ZipOutputStream(package) { IsStreamOwner = false })
            {
                foreach (var name in new[] { "docs/readme.txt", "../escaped.txt" })
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    byte[] text = Encoding.ASCII.GetBytes("release " + name);
                    zip.Write(text, 0, text.Length);
                }
            }
            package.Position = 0;
            object[] args = { package, temp, target, null };

            bool unpacked = (bool)typeof(UpdateChecker.UpdateCheckerForm).GetMethod("ExtractPackage", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

            Assert.True(unpacked);
            Assert.Equal("release docs/readme.txt", File.ReadAllText(Path.Combine(temp, "docs", "readme.txt")));
            // Taken relative to temp, ../escaped.txt resolves into the system temp folder, so the
            // file must not appear there.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "escaped.txt")));
            Directory.Delete(temp, true);
        }

        [Fact]
        public void TheFloatingAndDongleCheckersWithTheirStandInsFindNoLicence()
        {
            using (new TestSettings())
            {
                string message;
                // Both checkers run on a fresh settings file. The floating checker must report its
                // own not-licensed state, and the dongle checker the plain one.
                Assert.Equal(LicenceManager.LicenceState.NotLicencedFloating, new Licensing3.FloatingLicenceChecker().CheckLicence(out message));
                Assert.Equal(LicenceManager.LicenceState.NotLicenced, new DongleLicensing.TrialDongleChecker().CheckLicence());
            }
        }
    }
}
