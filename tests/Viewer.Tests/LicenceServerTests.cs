using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Viewer.Tests
{
    public class LicenceServerTests
    {
        /// <summary>Runs the action and closes the message box that it shows; its text, or null when none showed.</summary>
        private static string MessageShownBy(Action action)
        {
            string shown = null;
            // This timer ticks on the UI thread's message loop, so it fires while a modal box
            // inside action pumps messages. Closing the box lets action return.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    // The box text is read from the private field msgbox_text of the form type
                    // that the filter above matches by name.
                    shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.Close();
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return shown;
        }

        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void TheServerFormTakesAHostNameWithItsPortAndRefusesAnAddressPartOver255()
        {
            using (new TestSettings())
            using (var form = new ServerPicker.ServerAddressForm())
            {
                form.Show();
                var ok = Field<Button>(form, "okButton");
                Field<TextBox>(form, "hostTextBox").Text = "300.1.1.1";
                Assert.NotNull(MessageShownBy(ok.PerformClick));
                Assert.Equal("", form.ServerAddress);

                Field<TextBox>(form, "hostTextBox").Text = "localhost";
                Field<NumericUpDown>(form, "portNumericUpDown").Value = 5555;
                ok.PerformClick();
                Assert.StartsWith("127.0.0.1", form.ServerAddress);
                Assert.EndsWith("5555", form.ServerAddress);
            }
        }

        [Fact]
        public void AForeignActivationCodeIsRefusedAndTheStandInServicesClientFailureIsShownWithNothingStored()
        {
            const string address = "http://127.0.0.1:18766/activation";
            using (var settings = new TestSettings())
            using (var host = Stubs.ActivationService.Host(address))
            {
                // The settings file is overwritten with only an Activation section, then loaded
                // again so that the form reads this address.
                File.WriteAllText(settings.Path, "[Activation]\nAddress=" + address + "\n");
                Utilities.AppHelper.Selection = new GerberViewerSettings.UserSettings(settings.Path);
                using (var form = new Activation.ActivationForm())
                {
                    Field<TextBox>(form, "textBoxActivationCode").Text = "0000AbCdEfGhIjKl";
                    // OnActivateClick is invoked directly with a null sender, so the click runs
                    // without the form being shown.
                    string shown = MessageShownBy(() => typeof(Activation.ActivationForm).GetMethod("OnActivateClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty }));

                    Assert.NotEqual(DialogResult.OK, form.DialogResult);
                    Assert.Contains("http", shown);
                    Assert.Equal("", Licensing.LicenceManager.ReadStoredCode(false));
                }
            }
        }
    }
}
