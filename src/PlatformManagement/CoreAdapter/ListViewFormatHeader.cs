namespace torneTec.PlatformManagement.CoreAdapter
{
    using System.Windows.Forms;
    using ColumnSorter;

    /// <summary>
    /// Marks the column a list view is sorted by with an arrow in its header text.
    /// </summary>
    internal class ListViewFormatHeader
    {
        /// <summary>
        /// Mark of an ascending sort.
        /// </summary>
        private const string AscendingMark = " \u25B2";

        /// <summary>
        /// Mark of a descending sort.
        /// </summary>
        private const string DescendingMark = " \u25BC";

        /// <summary>
        /// Marks the sorted column with the arrow of the sort order and removes the arrow from all other columns.
        /// The order is taken from the list view's <see cref="ListViewColumnSorter"/>, else from its Sorting.
        /// </summary>
        /// <param name="column">The index of the sorted column.</param>
        /// <param name="listView">The list view.</param>
        public void FormatHeader(int column, ListView listView)
        {
            ListViewColumnSorter sorter = listView.ListViewItemSorter as ListViewColumnSorter;
            // Any other sorter falls back to the list view's Sorting.
            SortOrder order = sorter != null ? sorter.Order : listView.Sorting;

            foreach (ColumnHeader header in listView.Columns)
            {
                string text = header.Text;
                // Strip any old mark first, so that clicking the same column again never stacks
                // two arrows.
                if (text.EndsWith(AscendingMark) || text.EndsWith(DescendingMark))
                {
                    // Both marks are a space plus one arrow, so the same length removes either.
                    text = text.Substring(0, text.Length - AscendingMark.Length);
                }

                // An order of None puts no mark on any column, which clears all arrows.
                if (header.Index == column && order != SortOrder.None)
                {
                    text += order == SortOrder.Ascending ? AscendingMark : DescendingMark;
                }

                header.Text = text;
            }
        }
    }
}
