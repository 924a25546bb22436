/*
 * Pairs a display string with an image index for one list label.
 */
namespace ListItems
{
    public struct LabelEntry
    {
        public string Text;
        public int ImageIndex;
    }
}
