namespace GerberLanlerix.CustomControls
{
    /// <summary>How VisualSplitContainer paints its splitter.</summary>
    public enum VisualStyles
    {
        Flat,
        Raised
    }
}
