using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace Viewer
{
    /// <summary>
    /// The main window's output: the exported picture, the printed board, the screenshot and the
    /// legend window.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>File→Export picture: the size and the area from ImageSizeDialog, then the file.</summary>
        private void ExportPicture()
        {
            using (ImageSizeDialogs.ImageSizeDialog dialog = new ImageSizeDialogs.ImageSizeDialog(this))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SavePicture(dialog.SavePath, dialog.Width, dialog.Height, dialog.IsFirstOptionSelected() ? Document.GetViewRectangle() : Document.Layers.GetExtents());
            }
        }

        /// <summary>
        /// Renders the area at the given size, with the edition label and scale bar that
        /// RenderPreviewImage adds, and saves it in the format of the path's extension.
        /// </summary>
        internal void SavePicture(string path, int width, int height, Geometry.RectangleD area)
        {
            string extension = Path.GetExtension(path).ToLowerInvariant();
            ImageFormat format = extension == ".jpg" || extension == ".jpeg" ? ImageFormat.Jpeg : extension == ".bmp" ? ImageFormat.Bmp : ImageFormat.Png;
            using (Canvas.PixelCanvas picture = Document.RenderPreviewImage(width, height, area, true))
                picture.SaveAs(path, format);
        }

        /// <summary>File→Print: the scale from OptionsDialog, then a preview of the page.</summary>
        private void PrintBoard()
        {
            using (Ui.Dialogs.OptionsDialog options = new Ui.Dialogs.OptionsDialog())
            {
                if (options.ShowDialog(this) != DialogResult.OK)
                    return;
                using (PrintDocument page = BoardPage(options.Ratio, options.IsAlternateChosen, options.CheckboxResult))
                using (PrintPreviewDialog preview = new PrintPreviewDialog { Document = page })
                    preview.ShowDialog(this);
            }
        }

        /// <summary>
        /// One page with the board at its real size times the ratio (1:1 when there is none), or
        /// fitted to the margins; with labels, the info labels over it.
        /// </summary>
        internal PrintDocument BoardPage(double ratio, bool fit, bool labels)
        {
            PrintDocument page = new PrintDocument();
            page.PrintPage += (s, e) =>
            {
                Geometry.RectangleD board = Document.Layers.GetExtents();
                if (board.Width <= 0 || board.Height <= 0)
                    return;
                // Page units are hundredths of an inch, board units thousandths.
                double scale = fit ? Math.Min(e.MarginBounds.Width / board.Width, e.MarginBounds.Height / board.Height) : (ratio > 0 ? ratio : 1) / 10;
                float width = (float)(board.Width * scale), height = (float)(board.Height * scale);
                // Three pixels per page unit: 300 dpi.
                using (Canvas.PixelCanvas picture = Document.RenderPreviewImage(Math.Max(1, (int)(width * 3)), Math.Max(1, (int)(height * 3)), board, false))
                    e.Graphics.DrawImage(picture.GetBitmap(), e.MarginBounds.Left, e.MarginBounds.Top, width, height);
                if (labels)
                {
                    GraphicsState state = e.Graphics.Save();
                    e.Graphics.TranslateTransform((float)(e.MarginBounds.Left - board.Left * scale), (float)(e.MarginBounds.Top + board.Bottom * scale));
                    e.Graphics.ScaleTransform((float)scale, (float)-scale);
                    Document.PCBAnalysis.PrintItems(e.Graphics, board, Document.PreviewView);
                    e.Graphics.Restore(state);
                }
            };
            return page;
        }

        /// <summary>
        /// Tools→Screenshot: a region of the screen dragged out in CropForm goes to the clipboard,
        /// as a copy, since the form disposes its image and Mono's clipboard reads it only when asked.
        /// </summary>
        private void TakeScreenshot()
        {
            using (Bitmap screen = ScreenCapture.ScreenGrabber.CaptureScreen())
            using (Screenshot.CropForm crop = new Screenshot.CropForm(screen))
                Clipboard.SetImage(new Bitmap(crop.CapturedImage()));
        }
    }
}
