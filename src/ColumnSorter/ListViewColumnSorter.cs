namespace ColumnSorter
{
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// Sorts the rows of a list view by the text of one column, ascending or descending.
    /// </summary>
    internal class ListViewColumnSorter : IComparer
    {
        /// <summary>
        /// Compares the texts without regard to case.
        /// </summary>
        private readonly CaseInsensitiveComparer m_Comparer = new CaseInsensitiveComparer();

        /// <summary>
        /// The index of the column to sort by.
        /// </summary>
        private int m_SortColumn;

        /// <summary>
        /// The sort order; None leaves the rows as they are.
        /// </summary>
        private SortOrder m_Order = SortOrder.None;

        /// <summary>
        /// Gets or sets the index of the column to sort by.
        /// </summary>
        public int SortColumn
        {
            get
            {
                return this.m_SortColumn;
            }

            set
            {
                this.m_SortColumn = value;
            }
        }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        public SortOrder Order
        {
            get
            {
                return this.m_Order;
            }

            set
            {
                this.m_Order = value;
            }
        }

        /// <summary>
        /// Compares two list view items by the text of the sort column.
        /// </summary>
        /// <param name="x">The first item.</param>
        /// <param name="y">The second item.</param>
        /// <returns>Less than zero, zero or greater than zero, as x comes before, with or after y.</returns>
        public int Compare(object x, object y)
        {
            // While Order is None every pair compares equal, so a sort applies no column order at
            // all.
            if (this.m_Order == SortOrder.None)
            {
                return 0;
            }

            // A null item, a non-ListViewItem or a missing column all compare as empty text, which
            // sorts before any non-empty text when ascending.
            int result = this.m_Comparer.Compare(ColumnText(x as ListViewItem, this.m_SortColumn), ColumnText(y as ListViewItem, this.m_SortColumn));
            // Descending negates the ascending result instead of swapping the arguments.
            return this.m_Order == SortOrder.Ascending ? result : -result;
        }

        /// <summary>
        /// Gets the text of a column of an item; empty when the item has no such column.
        /// </summary>
        /// <param name="item">The list view item.</param>
        /// <param name="column">The index of the column.</param>
        /// <returns>The text of the column.</returns>
        private static string ColumnText(ListViewItem item, int column)
        {
            // Guards both ends of the column range: a negative index or one at or past
            // SubItems.Count yields empty text rather than an exception.
            return item != null && column >= 0 && column < item.SubItems.Count ? item.SubItems[column].Text : string.Empty;
        }
    }
}
