/*
 * Checks that LicenceManager finds no licence on a fresh settings file, and that it reports a code
 * it doesn't accept as invalid in either of its two stored slots. Also checks that the licence
 * form's StoreCode refuses a wrong or an empty code and leaves both slots as they were.
 */
using Licensing;
using Xunit;

namespace Viewer.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void CheckLicenceOnAFreshSettingsFileFindsNoLicenceAndRefusesForeignCodes()
        {
            using (new TestSettings())
            {
                Assert.Equal(LicenceManager.LicenceState.NotLicenced, LicenceManager.CheckLicence());

                LicenceManager.WriteStoredCode("AbCdEfGhIjKlMnOpQrSt", false);
                Assert.Equal(LicenceManager.LicenceState.InvalidLicence, LicenceManager.CheckLicence());

                // The false slot is emptied first, so the invalid result must come from the code
                // written with true alone.
                LicenceManager.WriteStoredCode("", false);
                LicenceManager.WriteStoredCode("0000AbCdEfGhIjKlMnOpQrSt", true);
                Assert.Equal(LicenceManager.LicenceState.InvalidLicence, LicenceManager.CheckLicence());
            }
        }

        [Fact]
        public void LicenceDialogRefusesAWrongCodeAndStoresNothing()
        {
            using (new TestSettings())
            {
                LicenceManager.WriteStoredCode("kept", false);
                using (var dialog = new LicenceDialog.LicenceForm(LicenseDialogs.LicenseForm.UseType.Test))
                {
                    Assert.False(LicenceDialog.LicenceForm.StoreCode("0000AbCdEfGhIjKlMnOpQrSt"));
                    Assert.False(LicenceDialog.LicenceForm.StoreCode(""));
                }
                Assert.Equal("", LicenceManager.ReadStoredCode(true));
                Assert.Equal("kept", LicenceManager.ReadStoredCode(false));
            }
        }
    }
}
