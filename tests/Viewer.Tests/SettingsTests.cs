/*
 * Checks UserSettings against a fresh INI file: defaults for absent keys, and values written by
 * one instance read back by another. It also checks that sections and keys match without regard to
 * case, that quoted values are unwrapped and that other sections are left alone. Finally, the temp
 * path helper must return an existing folder that ends in a separator.
 */
using System.IO;
using GerberViewerSettings;
using Xunit;

namespace Viewer.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ValuesWrittenToANewIniAreReadBackAndMissingKeysGiveTheirDefaults()
        {
            using (var file = new TestSettings())
            {
                var settings = new UserSettings(file.Path);
                Assert.Equal(50, settings.Contrast);
                Assert.True(settings.AutoUpdate);
                Assert.Equal("", settings.FloatingServerAddress);

                settings.AutoUpdate = false;
                settings.Contrast = 70;
                settings.FloatingServerAddress = "127.0.0.1:5555";
                settings.SetFullLicenceCode("full");

                var reread = new UserSettings(file.Path);
                Assert.False(reread.AutoUpdate);
                Assert.Equal(70, reread.Contrast);
                Assert.Equal("127.0.0.1:5555", reread.FloatingServerAddress);
                Assert.Equal("full", reread.GetFullLicenceCode());
                // StartMaximized was never written, so it reads its default of false.
                Assert.False(reread.StartMaximized);
            }
        }

        [Fact]
        public void IniReadMatchesSectionAndKeyWithoutCaseAndSkipsOtherSections()
        {
            using (var file = new TestSettings())
            {
                // The first section and key use the '#'-plus-id form that StringTable.Get returns,
                // and Contrast reads 12 from them. The lowercase licence section still matches,
                // and the quotes are stripped. DatedCode under Other must be neither read nor lost
                // when the dated code is written.
                File.WriteAllLines(file.Path, new[] { "[#32416]", "; a comment", "#32586 = 12", "[licence]", "fullcode=\"quoted\"", "[Other]", "DatedCode=elsewhere" });
                var settings = new UserSettings(file.Path);
                Assert.Equal(12, settings.Contrast);
                Assert.Equal("quoted", settings.GetFullLicenceCode());
                Assert.Equal("", settings.GetDatedLicenceCode());

                settings.SetDatedLicenceCode("dated");
                Assert.Equal("dated", new UserSettings(file.Path).GetDatedLicenceCode());
                Assert.Contains("DatedCode=elsewhere", File.ReadAllText(file.Path));
            }
        }

        [Fact]
        public void TempPathIsAnExistingFolderEndingInASeparator()
        {
            string path = Utilities.AppHelper.TempPath();
            Assert.Equal(Path.DirectorySeparatorChar, path[path.Length - 1]);
            Assert.True(Directory.Exists(path));
        }
    }
}
