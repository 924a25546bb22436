using Xunit;

namespace Viewer.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void MainWindowBuiltBehindTheCheckBecomesTheProgramsWindow()
        {
            using (new TestSettings())
            using (var window = new MainForm(new string[0]))
            {
                Assert.Same(window, Utilities.AppHelper.MainWindow);
                Assert.Equal(".", Utilities.AppHelper.NumberFormat.NumberDecimalSeparator);
            }
        }
    }
}
