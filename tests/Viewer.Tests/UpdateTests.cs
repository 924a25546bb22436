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
        [Fact]
        public void ThePackageUnpacksANestedFolderIntoTheTemporaryFolderAndSkipsAClimbingEntry()
        {
            string temp = Path.Combine(Path.GetTempPath(), "viewer-test-update"), target = Path.Combine(temp, "program");
            Directory.CreateDirectory(target);
            var package = new MemoryStream();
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
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "escaped.txt")));
            Directory.Delete(temp, true);
        }

        [Fact]
        public void TheFloatingAndDongleCheckersWithTheirStandInsFindNoLicence()
        {
            using (new TestSettings())
            {
                string message;
                Assert.Equal(LicenceManager.LicenceState.NotLicencedFloating, new Licensing3.FloatingLicenceChecker().CheckLicence(out message));
                Assert.Equal(LicenceManager.LicenceState.NotLicenced, new DongleLicensing.TrialDongleChecker().CheckLicence());
            }
        }
    }
}
