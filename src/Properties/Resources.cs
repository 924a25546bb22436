using System.Drawing;

namespace GerberLanlerix.Properties
{
    /// <summary>
    /// The program's images. The art is not part of the source, so each one is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Logo_QuateRex { get { return new Bitmap(64, 64); } }
        internal static Bitmap info { get { return new Bitmap(16, 16); } }
        internal static Bitmap error { get { return new Bitmap(16, 16); } }
        internal static Bitmap Gear { get { return new Bitmap(16, 16); } }
        internal static Bitmap folderopen { get { return new Bitmap(16, 16); } }
        internal static Bitmap _109_AllAnnotations_Help_16x16_72 { get { return new Bitmap(16, 16); } }
        internal static Bitmap english { get { return new Bitmap(30, 17); } }
        internal static Bitmap german { get { return new Bitmap(30, 17); } }
    }
}
