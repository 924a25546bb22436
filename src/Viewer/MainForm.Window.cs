using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Utilities;

namespace Viewer
{
    /// <summary>
    /// The main window.
    /// </summary>
    public partial class MainForm
    {
        private MenuStrip mainMenu;

        public MainForm(string[] args)
        {
            AppHelper.MainWindow = this;
            AppHelper.NumberFormat = CultureInfo.InvariantCulture.NumberFormat;

            Text = "Viewer";
            ClientSize = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterScreen;

            mainMenu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("E&xit", null, (s, e) => Close());
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
            helpMenu.DropDownItems.Add("&About", null, (s, e) => ShowDialogOf(new Dialogs.About.AboutForm()));
            helpMenu.DropDownItems.Add("&Licence agreement", null, (s, e) => ShowDialogOf(new LicenseDialogs.LicenseForm(true)));
            mainMenu.Items.AddRange(new ToolStripItem[] { fileMenu, helpMenu });
            MainMenuStrip = mainMenu;
            Controls.Add(mainMenu);
        }

        private void ShowDialogOf(Form dialog)
        {
            using (dialog)
            {
                dialog.ShowDialog(this);
            }
        }
    }
}
