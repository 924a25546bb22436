/// <summary>
/// The kinds of column data and filter tests of the filtered list view, and the Win32 list view
/// and header flags that its native declarations name.
/// </summary>
public static class ListViewFilter
{
    public enum LVFDataType
    {
        Auto,
        String,
        Number,
        Date
    }

    public enum LVFFilterType
    {
        Includes,
        Equal,
        NotEqual,
        Greater,
        GreaterEqual,
        Less,
        LessEqual
    }

    /// <summary>Custom-draw return values.</summary>
    public enum W32_CDRF
    {
        CDRF_DODEFAULT = 0,
        CDRF_NOTIFYITEMDRAW = 0x20
    }

    public enum W32_LVM
    {
    }

    public enum W32_LVIF
    {
    }

    public enum W32_HDI
    {
    }

    public enum W32_HDF
    {
    }
}
