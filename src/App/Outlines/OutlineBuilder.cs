using App.Items;

namespace App.Outlines
{
    /// <summary>
    /// The primitives that an aperture macro or a holed aperture is made of, kept as a named group.
    /// </summary>
    public class OutlineBuilder
    {
        public ItemState Group = new ItemState();

        public string GroupName;
    }
}
