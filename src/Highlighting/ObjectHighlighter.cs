namespace Highlighting
{
    /// <summary>Keeps the name of the layer that the last selected item belongs to.</summary>
    public static class ObjectHighlighter
    {
        public static string CurrentLayer = "";

        public static void SetCurrentLayer(string layerName, bool highlight)
        {
            CurrentLayer = highlight ? layerName : "";
        }
    }
}
