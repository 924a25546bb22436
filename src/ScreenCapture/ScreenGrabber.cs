using System.Drawing;
using System.Runtime.InteropServices;

namespace ScreenCapture {
    /// <summary>
    /// Grabs the whole virtual desktop, spanning every monitor, into a single bitmap.
    /// </summary>
    public sealed class ScreenGrabber {
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        public static extern int GetSystemMetrics(int nIndex);

        public static Bitmap CaptureScreen() {
            int virtualWidth = GetSystemMetrics(78);
            int virtualHeight = GetSystemMetrics(79);
            // The desktop origin can be negative, for example when a monitor sits to the left of
            // the primary one. The copy therefore starts there and lands at bitmap 0,0, so bitmap
            // pixels line up with the form placed at the same origin.
            int virtualLeft = GetSystemMetrics(76);
            int virtualTop = GetSystemMetrics(77);
            Bitmap screenShot = new Bitmap(virtualWidth, virtualHeight);
            Graphics.FromImage((Image)screenShot).CopyFromScreen(new Point(virtualLeft, virtualTop), new Point(0, 0), new Size(virtualWidth, virtualHeight));
            return screenShot;
        }
    }
}
