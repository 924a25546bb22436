/*
 * Keeps the viewer's user preferences in an INI file through the inherited Read and Write helpers,
 * each setting addressed by a section and a key. The grid, ruler, theme and legend flags, the
 * contrast and the colour mode are cached in fields whose -1 value means not yet read. The first
 * getter call reads the file with a default and stores the result, and each setter of a cached
 * value writes the file before updating its field. The other settings go to the file on every
 * access. The three folder getters fall back to a parent folder when the stored one no longer
 * exists.
 */
namespace GerberViewerSettings
{
    using IniFiles;
    using System;
    using System.Runtime.CompilerServices;
    using ColorMode = Palettes.ColorPalette2.ColorMode;

    /// <summary>
    /// Extends IniFile with typed settings; the base receives the file name, and the constructor
    /// then sets the in-memory defaults.
    /// </summary>
    public class UserSettings : IniFile
    {
        /// <summary>
        /// These three public flags are plain fields that start true; this class never reads them
        /// from or writes them to the file.
        /// </summary>
        public bool ConfirmOnExit;
        public bool ShowToolbar;
        public bool ShowStatusBar;
        /// <summary>
        /// Tri-state caches: -1 means unread, 0 means false and 1 means true. The contrast field
        /// holds the number read, and the colour mode holds a cast -1 until first read.
        /// </summary>
        private int showGrid;
        private int showRuler;
        private int useDarkTheme;
        private int showLegend;
        private int contrast;
        private ColorMode colorMode;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UserSettings(string fileName) : base(fileName)
        {
            // Called before any field default is assigned.
            Bootstrap.Bootstrap.EnsureInitialized();
            this.ConfirmOnExit = true;
            this.ShowToolbar = true;
            this.ShowStatusBar = true;
            this.showGrid = -1;
            this.showRuler = -1;
            this.useDarkTheme = -1;
            this.showLegend = -1;
            this.contrast = -1;
            // A cast of -1 serves as the unread marker for the colour mode, matching the int
            // caches.
            this.colorMode = (ColorMode)(-1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool GetShowGrid()
        {
            // Any value other than -1 came from an earlier read or set, so the file is not read
            // again.
            if (this.showGrid != -1)
            {
                return ((this.showGrid != 0) ? true : false);
            }
            // The first read defaults to true, so a missing key shows the grid. The bool is stored
            // as 1 or 0 to fit the tri-state field.
            this.showGrid = this.ReadBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x4d68), true) ? 1 : 0;
            return ((this.showGrid != 0) ? true : false);
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void SetShowGrid(bool value)
        {
            // The file is written first, so the cache only ever holds a value that has already
            // been passed to WriteBool.
            this.WriteBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x4d68), value);
            this.showGrid = value ? 1 : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool GetShowRuler()
        {
            if (this.showRuler != -1)
            {
                return ((this.showRuler != 0) ? true : false);
            }
            // Same pattern as the grid, under its own key in that section, also defaulting to
            // true.
            this.showRuler = this.ReadBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7eb2), true) ? 1 : 0;
            return ((this.showRuler != 0) ? true : false);
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void SetShowRuler(bool value)
        {
            this.WriteBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7eb2), value);
            this.showRuler = value ? 1 : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public bool GetUseDarkTheme()
        {
            if (this.useDarkTheme != -1)
            {
                return ((this.useDarkTheme != 0) ? true : false);
            }
            // Unlike the other cached flags, this one defaults to false when the key is missing.
            this.useDarkTheme = this.ReadBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7ed6), false) ? 1 : 0;
            return ((this.useDarkTheme != 0) ? true : false);
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void SetUseDarkTheme(bool value)
        {
            this.WriteBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7ed6), value);
            this.useDarkTheme = value ? 1 : 0;
        }

        [SpecialName, MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetShowLegend()
        {
            if (this.showLegend != -1)
            {
                return ((this.showLegend != 0) ? true : false);
            }
            // Defaults to true, like the grid and ruler.
            this.showLegend = this.ReadBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7efc), true) ? 1 : 0;
            return ((this.showLegend != 0) ? true : false);
        }

        [SpecialName, MethodImpl(MethodImplOptions.NoInlining)]
        public void SetShowLegend(bool value)
        {
            this.WriteBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7efc), value);
            this.showLegend = value ? 1 : 0;
        }

        /// <summary>
        /// Not cached: every get reads the file, defaulting to true, and every set writes it
        /// directly.
        /// </summary>
        public bool AutoUpdate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ReadBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7f12), true);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.WriteBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7f12), value);
            }
        }

        /// <summary>
        /// Not cached either; a missing key gives false.
        /// </summary>
        public bool StartMaximized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ReadBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7f2a), false);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.WriteBool(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7f2a), value);
            }
        }

        public int Contrast
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only -1 triggers a read, so a stored -1 is read again on every get. A missing
                // key gives 50.
                if (this.contrast == -1)
                {
                    this.contrast = this.ReadInt(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7f4a), 50);
                }
                return this.contrast;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.WriteInt(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7f4a), value);
                // The cache takes the value as given, with no range check.
                this.contrast = value;
            }
        }

        public string LastGerberDirectory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Directory.Exists returns false for a null, empty or missing path, so any of
                // these is passed to GetParentDirectory with true. Whatever that call returns is
                // handed back as is.
                string str = this.ReadString(Resources2.StringTable.Get(0x7f5e), Resources2.StringTable.Get(0x7f68));
                if (!System.IO.Directory.Exists(str))
                {
                    str = Utilities.AppHelper.GetParentDirectory(str, true);
                }
                return str;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The value is written as given; the existence check happens only on read.
                this.WriteString(Resources2.StringTable.Get(0x7f5e), Resources2.StringTable.Get(0x7f68), value);
            }
        }

        public string LastZipDirectory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same fallback as LastGerberDirectory, under another key in the same section.
                string str = this.ReadString(Resources2.StringTable.Get(0x7f5e), Resources2.StringTable.Get(0x7f92));
                if (!System.IO.Directory.Exists(str))
                {
                    str = Utilities.AppHelper.GetParentDirectory(str, true);
                }
                return str;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.WriteString(Resources2.StringTable.Get(0x7f5e), Resources2.StringTable.Get(0x7f92), value);
            }
        }

        public string LastPictureSaveDir
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same fallback again, for the folder where pictures were last saved.
                string str = this.ReadString(Resources2.StringTable.Get(0x7f5e), Resources2.StringTable.Get(0x7fb6));
                if (!System.IO.Directory.Exists(str))
                {
                    str = Utilities.AppHelper.GetParentDirectory(str, true);
                }
                return str;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.WriteString(Resources2.StringTable.Get(0x7f5e), Resources2.StringTable.Get(0x7fb6), value);
            }
        }

        [SpecialName, MethodImpl(MethodImplOptions.NoInlining)]
        public ColorMode GetColorMode()
        {
            ColorMode result;
            try
            {
                // After construction the field holds -1, which is neither Layer nor the enum's
                // zero value, so the first call reads the file. A field holding Layer or the zero
                // value is returned without a read.
                if ((this.colorMode != ColorMode.Layer) && (this.colorMode != default(ColorMode)))
                {
                    // Enum.Parse takes the stored name, with the name of ColorMode.Default as the
                    // fallback string. The parsed value replaces the cache.
                    this.colorMode = (ColorMode) Enum.Parse(typeof(ColorMode), this.ReadString(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7fde), ColorMode.Default.ToString()));
                    result = this.colorMode;
                }
                else
                {
                    result = this.colorMode;
                }
            }
            catch (Exception)
            {
                // An unknown name, or any other exception, gives ColorMode.Default and leaves the
                // field unchanged, so the next call tries the file again.
                result = ColorMode.Default;
            }
            return result;
        }

        [SpecialName, MethodImpl(MethodImplOptions.NoInlining)]
        public void SetColorMode(ColorMode value)
        {
            // Stored as the enum name from ToString, the form that Enum.Parse in GetColorMode
            // reads back.
            this.WriteString(Resources2.StringTable.Get(0x7ea0), Resources2.StringTable.Get(0x7fde), value.ToString());
            this.colorMode = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public string GetLastFile()
        {
            // Uses a different section from the view flags; a missing key gives an empty string.
            return this.ReadString(Resources2.StringTable.Get(0x7ff4), Resources2.StringTable.Get(0x8006), "");
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public void SetLastFile(string value)
        {
            this.WriteString(Resources2.StringTable.Get(0x7ff4), Resources2.StringTable.Get(0x8006), value);
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public string GetRecentFile()
        {
            // Another key in the same section as the last file, also empty by default.
            return this.ReadString(Resources2.StringTable.Get(0x7ff4), Resources2.StringTable.Get(0x8016), "");
        }

        [SpecialName, MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRecentFile(string value)
        {
            this.WriteString(Resources2.StringTable.Get(0x7ff4), Resources2.StringTable.Get(0x8016), value);
        }

        public string FloatingServerAddress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same section as the file entries; empty when nothing is stored, and read from
                // the file on every access.
                return this.ReadString(Resources2.StringTable.Get(0x7ff4), Resources2.StringTable.Get(0x802e), "");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.WriteString(Resources2.StringTable.Get(0x7ff4), Resources2.StringTable.Get(0x802e), value);
            }
        }

        /// <summary>Sizes and positions are shown in millimetres rather than inches.</summary>
        public bool UseMillimeters()
        {
            // Plain string section and key, not cached, so each call reads the file.
            return this.ReadBool("View", "Millimeters", false);
        }

        public void SetUseMillimeters(bool value)
        {
            this.WriteBool("View", "Millimeters", value);
        }

        /// <summary>Info labels on tracks, pads and regions, as the overlay draws them.</summary>
        public bool ShowLineInfo
        {
            // Each of these three info flags reads and writes the file on every access and
            // defaults to false.
            get { return this.ReadBool("View", "LineInfo", false); }
            set { this.WriteBool("View", "LineInfo", value); }
        }

        public bool ShowPadInfo
        {
            get { return this.ReadBool("View", "PadInfo", false); }
            set { this.WriteBool("View", "PadInfo", value); }
        }

        public bool ShowSurfaceInfo
        {
            get { return this.ReadBool("View", "SurfaceInfo", false); }
            set { this.WriteBool("View", "SurfaceInfo", value); }
        }

        /// <summary>Selected items are drawn in full detail rather than as a plain fill.</summary>
        public bool ShowSelectionDetail()
        {
            // Defaults to true; there is no matching setter here, so the value comes only from the
            // file.
            return this.ReadBool("View", "SelectionDetail", true);
        }

        /// <summary>
        /// Where the update check asks for the newest version, its release notes and its package;
        /// by default the addresses that the update checker holds.
        /// </summary>
        public string GetUpdateAddress(string name, string codeAddress)
        {
            // The caller picks the key by name, so one method serves several addresses, and
            // codeAddress is returned when the key is absent.
            return this.ReadString("Update", name, codeAddress);
        }

        /// <summary>The activation service's address; by default the one that the activation form holds.</summary>
        public string GetActivationAddress(string codeAddress)
        {
            // One fixed key in its own section; the passed address is the fallback.
            return this.ReadString("Activation", "Address", codeAddress);
        }

        /// <summary>The colour dialog's choice between a clean and a draft background.</summary>
        public bool GetCleanBackground()
        {
            // Defaults to true and is not cached.
            return this.ReadBool("View", "CleanBackground", true);
        }

        public void SetCleanBackground(bool value)
        {
            this.WriteBool("View", "CleanBackground", value);
        }

        /// <summary>
        /// The licence codes: the full code that activation stores, and the dated code of a test or
        /// non-commercial licence. Empty when none is stored.
        /// </summary>
        public string GetFullLicenceCode()
        {
            // Not cached: every call reads the file, so a value written through the setter is seen
            // at once.
            return this.ReadString("Licence", "FullCode", "");
        }

        public void SetFullLicenceCode(string value)
        {
            this.WriteString("Licence", "FullCode", value);
        }

        public string GetDatedLicenceCode()
        {
            // Kept under a separate key from the full code in the same section, so each can be
            // stored or cleared on its own.
            return this.ReadString("Licence", "DatedCode", "");
        }

        public void SetDatedLicenceCode(string value)
        {
            this.WriteString("Licence", "DatedCode", value);
        }
    }
}
