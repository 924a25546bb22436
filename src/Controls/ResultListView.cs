namespace Controls
{
    /// <summary>
    /// The selection list's rows: a FilterSettings list, whose filters and sorting work on the
    /// rows it holds in Items. It therefore stays out of the list view's virtual mode, where
    /// Items can hold no rows.
    /// </summary>
    public class ResultListView : FilteredListView.FilterSettings
    {
        public new bool VirtualMode
        {
            get { return false; }
            set { }
        }
    }
}
