/*
 * Static helpers shared across the viewer. They hold process-wide fields (main window, cursors,
 * colours, sentinel points, the modification flag) and path utilities that normalise
 * backslash-separated folder strings and create, copy or delete directories. They also cover token
 * splitting for text lines, keyboard modifier queries, HSV colour conversion and an assembly
 * public key token check. Everything is static, so the fields act as global state that any caller
 * can read or replace. The directory methods catch every exception and report failure as false or
 * an empty string. Several helpers first trim leading, trailing and doubled backslashes, so
 * "\a\\b\" is handled as "a\b".
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using GerberLanlerix;
using IniFiles;
using Geometry2;
using GerberViewerSettings;
using FloatingLib;

namespace Utilities
{
    public class AppHelper
    {
        #region Public_variables

        public static bool IsActivated;

        /// <summary>
        /// Starts as Demo until something assigns another value.
        /// </summary>
        internal static ProgramTypeEnum ProgramType = ProgramTypeEnum.Demo;

        public static System.Threading.Mutex SingleInstanceMutex = new System.Threading.Mutex();

        /// <summary>
        /// Public number format to be used as needed by program
        /// </summary>
        public static NumberFormatInfo NumberFormat;

        #endregion

        #region Private_variables

        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public static Viewer.MainForm MainWindow;

        /// <summary>
        /// Contains the windows path to the temp folder.
        /// </summary>
        private static string strTempPath = "";

        /// <summary>
        /// All three cursors start null and must be assigned before they are used.
        /// </summary>
        public static Cursor DefaultCursor = null;
        public static Cursor PanCursor = null;
        public static Cursor ZoomCursor = null;

        public static Color TextColor = Color.Black;

        public static Color BackColor = Color.FromArgb(240, 240, 240);

        public static float ScaleStep = 0.2f;

        public static bool IsModified = false;

        /// <summary>
        /// Sentinel for "no point": both coordinates are positive infinity, so it can be told apart
        /// from any finite position.
        /// </summary>
        public static PointF NoPoint = new PointF(float.PositiveInfinity, float.PositiveInfinity);


        /// <summary>
        /// The same infinite sentinel for MilPoint values.
        /// </summary>
        public static MilPoint NoMilPoint = new MilPoint(double.PositiveInfinity, double.PositiveInfinity);

        public static UserSettings Selection = null;
        #endregion

        #region API_functions

        /// <summary>
        /// Win32 Beep from kernel32: plays a tone of dwFreq hertz for dwMilliseconds and returns
        /// only when the tone ends.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int Beep(int dwFreq, int dwMilliseconds);


        #endregion //API_functions

        #region Methods_may_be_dlls

        /// <summary>
        /// Returns the temp folder, ending with a directory separator.
        /// </summary>
        public static string TempPath()
        {
            // The result is computed once and cached in strTempPath; an empty cache means it has
            // not been computed yet.
            if (strTempPath.Length == 0)
            {
                // Forward slashes are changed to the system's separator so the trailing check below holds.
                strTempPath = System.IO.Path.GetTempPath().Replace('/', Path.DirectorySeparatorChar);

                if (strTempPath.Length > 0)
                {
                    if (strTempPath[strTempPath.Length - 1] != Path.DirectorySeparatorChar)
                    {
                        strTempPath += Path.DirectorySeparatorChar;
                    }
                }
            }
            return strTempPath;
        }

        public static void PlayBeep()
        {
            // A 3000 Hz tone for 300 ms.
            Beep(3000, 300);
        }

        /// <summary>
        /// Tries to create a directory with all parent directories
        /// true, if directory already exists or was successfully created
        /// </summary>
        public static bool EnsureDirectory(string strFolder)
        {
            try
            {
                // Empty input returns false before the last character is indexed.
                if (strFolder.Length == 0)
                {
                    return false;
                }

                // The path is normalised to backslashes with one trailing backslash, so the loop
                // below finds a separator after every segment, including the last. For example,
                // "C:/a/b" becomes "C:\a\b\".
                strFolder = strFolder.Replace('/', '\\');
                if (strFolder[strFolder.Length - 1] != '\\')
                {
                    strFolder += "\\";
                }

                if (Directory.Exists(strFolder))
                {
                    return true;
                }

                int iIndex1 = 0;
                int iIndex2 = 0;
                // Creates each prefix that ends before a backslash, parents first. For "C:\a\b\"
                // the prefixes are "C:", "C:\a" and "C:\a\b", and those that already exist are
                // skipped.
                while ((iIndex1 = strFolder.IndexOf('\\', iIndex2)) > 0)
                {
                    string strFolder1 = strFolder.Substring(0, iIndex1);
                    if (!Directory.Exists(strFolder1))
                    {
                        Directory.CreateDirectory(strFolder1);
                    }
                    // The search resumes just after the separator that was handled.
                    iIndex2 = iIndex1 + 1;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies one directory to another (with subdirectories too)
        /// </summary>
        public static bool CopyDirectory(string strFolderSource, string strFolderTarget)
        {
            try
            {
                // Both paths use backslashes, but only the target gets a trailing one, because
                // entry names are appended to it directly.
                strFolderTarget = strFolderTarget.Replace('/', '\\');
                strFolderSource = strFolderSource.Replace('/', '\\');

                bool blAllOk = true;

                if (strFolderTarget[strFolderTarget.Length - 1] != '\\')
                {
                    strFolderTarget += "\\";
                }

                if (!Directory.Exists(strFolderTarget))
                {
                    AppHelper.EnsureDirectory(strFolderTarget);
                }

                // Files and subfolders are listed together and told apart with Directory.Exists.
                string[] strFileEntries = Directory.GetFileSystemEntries(strFolderSource);
                foreach (string strEntry in strFileEntries)
                {
                    if (Directory.Exists(strEntry))
                    {
                        // The recursive call is on the left of &&, so every subfolder is still
                        // copied after an earlier one fails; once any fails, blAllOk stays false.
                        blAllOk = AppHelper.CopyDirectory(strEntry, strFolderTarget + Path.GetFileName(strEntry)) && blAllOk;
                    }
                    else
                    {
                        // Existing target files are overwritten. An exception here jumps to the
                        // catch, which returns false and skips the remaining entries at this
                        // level.
                        File.Copy(strEntry, strFolderTarget + Path.GetFileName(strEntry), true);
                    }
                }
                return blAllOk;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a folder (with subfolders)
        /// </summary>
        public static bool DeleteDirectory(string strFolder)
        {
            try
            {
                // A folder that does not exist counts as success; passing true makes
                // Directory.Delete remove all contents.
                if (Directory.Exists(strFolder))
                {
                    Directory.Delete(strFolder, true);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Gets the parent directory from a given directory
        /// </summary>
        /// <param name="strFolder"></param>
        /// <param name="blCheckExistance">true, if ending folder is checked.</param>
        /// <returns>Parent directory.</returns>
        public static string GetParentDirectory(string strFolder, bool blCheckExistance)
        {
            // An empty path has no parent and gives an empty string before the last character is
            // indexed.
            if (strFolder == "")
            {
                return "";
            }
            if (strFolder[strFolder.Length - 1] == '\\')
            {
                strFolder = strFolder.Substring(0, strFolder.Length - 1);
            }

            if (strFolder.IndexOf("\\") < 0) { return ""; }

            // The result keeps everything through the last backslash. For example, "C:\a\b\" loses
            // its trailing backslash and gives "C:\a\"; a path with no backslash has already
            // returned "".
            string strFolderParent = strFolder.Substring(0, strFolder.LastIndexOf('\\') + 1);

            // With the check on, a parent that does not exist also gives "".
            if (blCheckExistance)
            {
                if (Directory.Exists(strFolderParent))
                {
                    return strFolderParent;
                }
                else
                {
                    return "";
                }
            }

            return strFolderParent;
        }

        /// <summary>
        /// Gets the last directory
        /// </summary>
        public static string GetLastDirectory(string strFolder)
        {
            // Leading, trailing and doubled backslashes are removed first, so "\a\\b\" becomes
            // "a\b" and the result is "b".
            while (strFolder.Length > 0 && strFolder[0] == '\\')
            {
                strFolder = strFolder.Substring(1);
            }

            while (strFolder.Length > 0 && strFolder[strFolder.Length - 1] == '\\')
            {
                strFolder = strFolder.Substring(0, strFolder.Length - 1);
            }

            // Replace is repeated because a single pass turns three backslashes into two.
            while (strFolder.IndexOf("\\\\") >= 0)
            {
                strFolder = strFolder.Replace("\\\\", "\\");
            }

            if (strFolder.Length == 0)
            {
                return "";
            }

            if (strFolder.IndexOf("\\") < 0) { return strFolder; }

            return strFolder.Substring(strFolder.LastIndexOf('\\') + 1);
        }


        /// <summary>
        /// Gets the first directory and the rest of the path
        /// </summary>
        public static string SplitFirstSegment(string strFolder, ref string strFolderFull)
        {
            // strFolderFull is cleared first, so an empty or one-segment path leaves it empty.
            strFolderFull = "";

            while (strFolder.Length > 0 && strFolder[0] == '\\')
            {
                strFolder = strFolder.Substring(1);
            }

            while (strFolder.Length > 0 && strFolder[strFolder.Length - 1] == '\\')
            {
                strFolder = strFolder.Substring(0, strFolder.Length - 1);
            }

            while (strFolder.IndexOf("\\\\") >= 0)
            {
                strFolder = strFolder.Replace("\\\\", "\\");
            }

            if (strFolder.Length == 0)
            {
                return "";
            }

            if (strFolder.IndexOf("\\") < 0) { return strFolder; }

            // For example, "\a\b\c\" is trimmed to "a\b\c"; the method returns "a" and sets
            // strFolderFull to "b\c".
            strFolderFull = strFolder.Substring(strFolder.IndexOf('\\') + 1);   
            return strFolder.Substring(0, strFolder.IndexOf('\\'));
        }

        /// <summary>
        /// Replaces the leading strCurrentDirectory part of strGlobalDirectory with
        /// strLanlerixPortDirectory after normalising all three paths.
        /// </summary>
        public static string RebaseDirectory(string strGlobalDirectory, string strCurrentDirectory, string strLanlerixPortDirectory)
        {
            // All three paths get the same normalisation: doubled backslashes are collapsed, then
            // one leading and one trailing backslash are removed.
            while (strGlobalDirectory.IndexOf("\\\\") >= 0)
            {
                strGlobalDirectory = strGlobalDirectory.Replace("\\\\", "\\");
            }
            while (strCurrentDirectory.IndexOf("\\\\") >= 0)
            {
                strCurrentDirectory = strCurrentDirectory.Replace("\\\\", "\\");
            }
            while (strLanlerixPortDirectory.IndexOf("\\\\") >= 0)
            {
                strLanlerixPortDirectory = strLanlerixPortDirectory.Replace("\\\\", "\\");
            }

            //Strip leadings
            if (strGlobalDirectory.Length > 0 && strGlobalDirectory[0] == '\\')
            {
                strGlobalDirectory = strGlobalDirectory.Substring(1);
            }
            if (strCurrentDirectory.Length > 0 && strCurrentDirectory[0] == '\\')
            {
                strCurrentDirectory = strCurrentDirectory.Substring(1);
            }
            if (strLanlerixPortDirectory.Length > 0 && strLanlerixPortDirectory[0] == '\\')
            {
                strLanlerixPortDirectory = strLanlerixPortDirectory.Substring(1);
            }

            //Strip trailings
            if (strGlobalDirectory.Length > 0 && strGlobalDirectory[strGlobalDirectory.Length - 1] == '\\')
            {
                strGlobalDirectory = strGlobalDirectory.Substring(0, strGlobalDirectory.Length - 1);
            }
            if (strCurrentDirectory.Length > 0 && strCurrentDirectory[strCurrentDirectory.Length - 1] == '\\')
            {
                strCurrentDirectory = strCurrentDirectory.Substring(0, strCurrentDirectory.Length - 1);
            }
            if (strLanlerixPortDirectory.Length > 0 && strLanlerixPortDirectory[strLanlerixPortDirectory.Length - 1] == '\\')
            {
                strLanlerixPortDirectory = strLanlerixPortDirectory.Substring(0, strLanlerixPortDirectory.Length - 1);
            }

            if (strGlobalDirectory.Length == 0)
            {
                return "";
            }

            // The prefix test ignores case. For example, global "C:\Proj\Sub", current "C:\Proj"
            // and port "D:\Port" give "D:\Port" + "\Sub" = "D:\Port\Sub". If the prefix does not
            // match, the normalised global path is returned rather than the argument as passed.
            if (!strGlobalDirectory.ToLower().StartsWith(strCurrentDirectory.ToLower()))
            {
                return strGlobalDirectory;
            }
            else
            {
                strGlobalDirectory = strLanlerixPortDirectory + strGlobalDirectory.Substring(strCurrentDirectory.Length);
                return strGlobalDirectory;
            }
        }

        /// <summary>
        /// Each key maps to an ArrayList of all values added under it, and the first value creates
        /// the list. If the key already holds something that is not an ArrayList, the cast throws
        /// InvalidCastException.
        /// </summary>
        public static void AddToMultiMap(Hashtable hashtable, object Key, object objValue)
        {

            if (!hashtable.ContainsKey(Key))
            {
                ArrayList al = new ArrayList();
                al.Add(objValue);
                hashtable.Add(Key, al);
            }
            else
            {
                ((ArrayList)hashtable[Key]).Add(objValue);
            }
        }

        /// <summary>
        /// Returns the text before the first character found in strChars and leaves the rest,
        /// starting with that delimiter, in strLine. With no delimiter, the whole line is returned
        /// and strLine becomes empty.
        /// </summary>
        public static string NextToken(ref string strLine, string strChars)
        {
            string td;
            char[] c = new char[0];
            // TrimStart with an empty array removes leading white space. For example, with " " as
            // delimiter, "G01 X10" gives "G01" and leaves " X10", whose space is trimmed on the
            // next call.
            strLine = strLine.TrimStart(c);     //no leading spaces
            int nPos = strLine.IndexOfAny(strChars.ToCharArray());
            if (nPos == -1)
            {
                td = strLine;
                strLine = "";
            }
            else
            {
                td = strLine.Substring(0, nPos);
                strLine = strLine.Substring(nPos);
            }

            return td;
        }

        public static string NextWord(ref string strLine) //only space
        {
            return NextToken(ref strLine, " ");
        }

        public static bool IsShiftDown
        {
            get { return ((Control.ModifierKeys & Keys.Shift) == Keys.Shift); }
        }

        public static bool IsAltDown
        {
            get { return ((Control.ModifierKeys & Keys.Alt) == Keys.Alt); }
        }

        public static bool IsCtrlDown
        {
            get
            {
                // The result is true if either the Control modifier flag or the ControlKey bits
                // are set in Control.ModifierKeys.
                bool blControl = (Control.ModifierKeys & Keys.Control) == Keys.Control;
                if (!blControl)
                {
                    blControl = (Control.ModifierKeys & Keys.ControlKey) == Keys.ControlKey;
                }
                return blControl;
            }
        }

        /// <summary>
        /// Returns the name of a mouse button mask
        /// </summary>
        public static string GetMaskName(int iMouseButtonIndex)
        {
            // Any unlisted value, including a combined mask such as 3, gives an empty string.
            string strDebug = "";

            if (iMouseButtonIndex == 1) { strDebug = "LEFT"; }
            if (iMouseButtonIndex == 2) { strDebug = "RIGHT"; }
            if (iMouseButtonIndex == 4) { strDebug = "MIDDLE"; }
            if (iMouseButtonIndex == 8) { strDebug = "XBUTTON1"; }
            if (iMouseButtonIndex == 16) { strDebug = "XBUTTON2"; }

            return strDebug;
        }

        /// <summary>
        /// Returns hue in degrees from 0 up to 360, and saturation and value each from 0 to 1; the
        /// value, returned as l, is the largest channel.
        /// </summary>
        public static void ColorToHsv(Color clColor, out double h, out double s, out double l)
        {
            double fR = (double)clColor.R / 255;
            double fG = (double)clColor.G / 255;
            double fB = (double)clColor.B / 255;


            double cmax = (double)Math.Max(
                System.Convert.ToDouble(fR),
                Math.Max(System.Convert.ToDouble(fG),
                System.Convert.ToDouble(fB)));


            double cmin = (double)Math.Min(
                System.Convert.ToDouble(fR),
                Math.Min(System.Convert.ToDouble(fG),
                System.Convert.ToDouble(fB)));

            h = 0;
            // In a grey all channels are equal, so cmax == fR and fG >= fB both hold, and the
            // zero-range test gives hue 0 without dividing by zero. For pure green (0,255,0), cmax
            // == fG and the hue is 60 * (0 - 0) / 1 + 120 = 120.
            if (cmax == fR && fG >= fB)
            {
                if (cmax - cmin == 0)
                {
                    h = 0;
                }
                else
                {
                    h = (double)(60 * (fG - fB) / (cmax - cmin));
                }
            }
            else if (cmax == fR && fG < fB)
            {
                // Red is largest but blue exceeds green, so the negative hue is lifted by 360. For
                // example, (255,0,128) gives 60 * -0.502 + 360, about 330.
                h = (double)(60 * (fG - fB) / (cmax - cmin) + 360);
            }
            else if (cmax == fG)
            {
                h = (double)(60 * (fB - fR) / (cmax - cmin) + 120);
            }
            else if (cmax == fB)
            {
                h = (double)(60 * (fR - fG) / (cmax - cmin) + 240);
            }

            // Saturation is 1 - min/max, and it is 0 for black so nothing is divided by zero.
            s = (double)((cmax == 0) ? 0 : 1d - ((double)cmin / (double)cmax));
            l = (double)cmax;
        }

        public static Color HsvToColor(double h, double s, double l)
        {
            double r = 0d;
            double g = 0d;
            double b = 0d;

            // Zero saturation means grey, so all three channels equal the value.
            if (s == 0)
            {
                double cOne = l;
                b = cOne;
                g = cOne;
                r = cOne;
            }
            else
            {
                // The hue is split into a 60-degree sector i and the fraction f within it; p, q
                // and t are the channel levels that sit low, fall and rise across the sector. For
                // example, h=120, s=1, l=1 gives i=2, f=0, p=0 and t=0, so r=0, g=1 and b=0.
                double h1 = h / 60;
                int i = (int)Math.Floor(h1);
                double f = h1 - i;
                double p = l * (1 - s);
                double q = l * (1 - s * f);
                double t = l * (1 - s * (1 - f));

                switch (i)
                {
                    case 0:
                        r = l;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = l;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = l;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = l;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = l;
                        break;
                    case 5:
                        r = l;
                        g = p;
                        b = q;
                        break;
                }
            }
            // Channels are scaled to 0–255 and truncated by the int cast, and alpha is always
            // fully opaque.
            return Color.FromArgb(255, (int)(r * 255), (int)(g * 255), (int)(b * 255));
        }


        public static string GetAppDataFolder()
        {
            try
            {
                // Builds a path of two fixed subfolders under the local application data folder,
                // creates it if it is missing and returns it, or "" if any step throws.
                string strAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                strAppData = Path.Combine(strAppData, "Contoso Software");
                strAppData = Path.Combine(strAppData, "GerberLanlerix");
                if (!Directory.Exists(strAppData))
                {
                    Directory.CreateDirectory(strAppData);
                }

                return strAppData;
            }
            catch (Exception)
            {
                return "";
            }
        }

        internal static bool HasMatchingPublicKey(System.Reflection.Assembly objAssembly)
        {
            try
            {
                // The reference token comes from the assembly that contains Viewer.MainForm.
                byte[] bufPublicTokenControl = System.Reflection.Assembly.GetAssembly(typeof(Viewer.MainForm)).GetName().GetPublicKeyToken();
                byte[] bufPublicToken = objAssembly.GetName().GetPublicKeyToken();

                // A length mismatch or an empty reference token gives false before any
                // byte-by-byte comparison.
                if ((bufPublicTokenControl.Length != bufPublicToken.Length) || (bufPublicTokenControl.Length == 0)) { return false; }

                for (int ii = 0; ii < bufPublicToken.Length; ii++)
                {
                    if (bufPublicToken[ii] != bufPublicTokenControl[ii]) { return false; }
                }
                return true;

            }
            catch { }

            // Any exception, such as one from a null assembly, ends here and gives false.
            return false;
        }

        #endregion
    }
}
