namespace GerberLanlerix
{
    /// <summary>
    /// Edition the program runs as; set by the licence check at start.
    /// </summary>
    public enum ProgramTypeEnum
    {
        Demo,
        Standard,
        Professional,
        Private
    }
}
