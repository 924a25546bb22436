namespace CADClasses
{
    /// <summary>The aperture shapes; all stands for an unknown one.</summary>
    public enum Symbol_Type
    {
        r,
        s,
        rect,
        oval,
        ths,
        special,
        all
    }

    /// <summary>The kinds of board primitive.</summary>
    public enum Graphic_Type
    {
        Line,
        Pad,
        Arc,
        Surface
    }

    public enum DrawModeEnum
    {
        Filled,
        Outline,
        Both
    }
}
