namespace GerberLanlerix.Dialogs
{
    /// <summary>What the measure window measures: the methods of its radio buttons.</summary>
    public enum MeasureType
    {
        Points,
        Object,
        ObjectCenter,
        AnnularRing,
        AutoMouse,
        AutoSelObject
    }

    /// <summary>How the board's filter treats the items it does not highlight.</summary>
    public enum MirrorType
    {
        None,
        Invert
    }
}
