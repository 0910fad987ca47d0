namespace IxdaVo.Ed2_ViewControls
{
	using System.Windows.Forms;


	/// <summary>
	/// A data grid that allows editing of the details
	/// </summary>
	public class EditDataGrid : System.Windows.Forms.DataGrid
	{
		/// <summary>
		/// Initializes the edit data grid
		/// </summary>
		public EditDataGrid()
		{
		}

		/// <summary>
		/// Gets the vertical scroll bar position for this grid
		/// </summary>
		public int ScrollBarPosition
		{
			get
			{
				return VertScrollBar.Value;
			}
		}

		/// <summary>
		/// A custom function that allows the view to scroll to a certain row
		/// </summary>
		/// <param name="theRow">The row to go to</param>
		public void ScrollToRow(int theRow)
		{
			// With no data source bound there are no rows to reach, so nothing happens; otherwise
			// the grid's own scroll handler gets a scroll event whose new value is theRow.
			bool bRowsInGrid = (null != DataSource);
		
			// see if we can find any rows
			if (true == bRowsInGrid)
			{
				// simulate a scroll event on the vertical scroll bar
				GridVScrolled(this, new ScrollEventArgs(ScrollEventType.LargeIncrement,theRow));
			}
		}
	}
}
