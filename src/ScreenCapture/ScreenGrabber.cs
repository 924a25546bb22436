/*
 * Copies everything shown on all monitors into one new bitmap the size of the virtual screen.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace ScreenCapture {
    public sealed class ScreenGrabber {

        public static Bitmap CaptureScreen() {
            int virtualWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width;
            int virtualHeight = System.Windows.Forms.SystemInformation.VirtualScreen.Height;
            int virtualLeft = System.Windows.Forms.SystemInformation.VirtualScreen.Left;
            int virtualTop = System.Windows.Forms.SystemInformation.VirtualScreen.Top;
            Bitmap screenShot = new Bitmap(virtualWidth, virtualHeight);
            // The virtual screen can start at negative coordinates when a monitor sits left of or
            // above the primary one, so its top-left is copied to pixel (0, 0) of the bitmap.
            Graphics.FromImage((Image)screenShot).CopyFromScreen(new Point(virtualLeft, virtualTop), new Point(0, 0), new Size(virtualWidth, virtualHeight));
            return screenShot;
        }
    }
}
