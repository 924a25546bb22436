/*
 * Opens the about box on a fresh settings file and checks that its one checkbox starts ticked,
 * that a label ends with the expected version text, and that unticking the box writes AutoUpdate
 * as false to the file.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Viewer.Tests
{
    public class AboutTests
    {
        [Fact]
        public void AboutBoxShowsTheVersionAndSavesTheAutoUpdateChoice()
        {
            using (var file = new TestSettings())
            using (var about = new Dialogs.About.AboutForm())
            {
                about.Show();
                CheckBox autoUpdate = about.Controls.OfType<CheckBox>().Single();
                Assert.True(autoUpdate.Checked);
                Assert.Contains(about.Controls.OfType<Label>(), label => label.Text.EndsWith("1#136000#136000"));

                autoUpdate.Checked = false;
                Assert.False(new GerberViewerSettings.UserSettings(file.Path).AutoUpdate);
                about.Close();
            }
        }
    }
}
