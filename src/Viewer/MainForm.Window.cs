/*
 * Builds the main window: it registers itself with AppHelper, sets the invariant number format,
 * lays out the board area, a menu bar with File before and Help after the board's menus, and a
 * status bar, then loads the files and options from the command line. Modal dialogs from the menus
 * go through ShowDialogOf, which disposes each one once closed.
 */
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

        private StatusStrip statusBar;

        public ToolStripProgressBar progressBar;

        public ToolStripStatusLabel StatusLabel;

        /// <summary>The number of selected items.</summary>
        public ToolStripStatusLabel SelectedCountBox;

        /// <summary>The short text of the one selected item, with the item in its Tag.</summary>
        public ToolStripStatusLabel SelectionInfoBox;

        /// <summary>The list of selected items while it is open.</summary>
        public ResultsBrowser.MainForm SelectionListForm;

        /// <summary>True when the licence check found no activated licence.</summary>
        public bool IsUnregistered
        {
            get { return !AppHelper.IsActivated; }
        }

        public MainForm(string[] args)
        {
            // Set before any control is built, so code reaching AppHelper.MainWindow during
            // construction finds this form.
            AppHelper.MainWindow = this;
            // AppHelper's number format uses the dot as decimal separator whatever the system
            // locale.
            AppHelper.NumberFormat = CultureInfo.InvariantCulture.NumberFormat;

            Text = "Viewer";
            ClientSize = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterScreen;

            // Built first so RenderPanel comes earlier in Controls than the menu and status bar,
            // docks last and fills the space they leave.
            BuildBoardView();

            mainMenu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&Open...", null, OpenClicked);
            fileMenu.DropDownItems.Add("&Import drill files...", null, (s, e) => ShowDialogOf(new FileImport.MainForm(this)));
            fileMenu.DropDownItems.Add("Export &picture...", null, (s, e) => ExportPicture());
            fileMenu.DropDownItems.Add("&Print...", null, (s, e) => PrintBoard());
            fileMenu.DropDownItems.Add("E&xit", null, (s, e) => Close());
            ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
            helpMenu.DropDownItems.Add("L&egend", null, (s, e) => new MenuApp.MainForm().Show(this));
            helpMenu.DropDownItems.Add("&About", null, (s, e) => ShowDialogOf(new Dialogs.About.AboutForm()));
            helpMenu.DropDownItems.Add("&Licence agreement", null, (s, e) => ShowDialogOf(new LicenseDialogs.LicenseForm(true)));
            mainMenu.Items.Add(fileMenu);
            mainMenu.Items.AddRange(BoardMenus());
            mainMenu.Items.Add(helpMenu);
            MainMenuStrip = mainMenu;
            Controls.Add(mainMenu);

            statusBar = new StatusStrip();
            progressBar = new ToolStripProgressBar { Visible = false };
            // Spring lets the text label take the free width, pushing the count and item labels to
            // the right.
            StatusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            SelectedCountBox = new ToolStripStatusLabel();
            SelectionInfoBox = new ToolStripStatusLabel();
            statusBar.Items.AddRange(new ToolStripItem[] { StatusLabel, progressBar, SelectedCountBox, SelectionInfoBox });
            Controls.Add(statusBar);

            // Runs last, once Document, the layer list and the status bar exist, since opening a
            // file adds to the list and may show messages.
            LoadStartFiles(args);
        }

        private void ShowDialogOf(Form dialog)
        {
            // The dialog is disposed when the modal call returns, so each caller passes a new
            // form.
            using (dialog)
            {
                dialog.ShowDialog(this);
            }
        }
    }
}
