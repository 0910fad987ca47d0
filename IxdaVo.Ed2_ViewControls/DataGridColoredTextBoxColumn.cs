namespace IxdaVo.Ed2_ViewControls
{
	using System.Data;
	using System.Windows.Forms;
	using System.Drawing;


	/// <summary>
	/// The base class for colored data grid columns
	/// </summary>
	public class DataGridColoredTextBoxColumn : DataGridTextBoxColumn
	{
		/// <summary>
		/// Inits the data grid colored text column
		/// </summary>
		public DataGridColoredTextBoxColumn() : base()
		{
		}

		/// <summary>
		/// Override to any code.  strives to make the selected row blue, and the not enabled rows grey
		/// </summary>
		/// <param name="g">Graphics reference to paint onto</param>
		/// <param name="bounds">Rectangle of the item</param>
		/// <param name="source">The currency manager</param>
		/// <param name="rowNum">The row we are looking at</param>
		/// <param name="backBrush">The brush to use for painting the background</param>
		/// <param name="foreBrush">The brush to use for painting text</param>
		/// <param name="alignToRight">boolean value that defines 'justify'</param>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			// A failed lookup leaves the brushes unchanged. The finally block still paints the
			// cell.
			try
			{
				try
				{
					DataRowView dr = (DataRowView)source.Current;

					// Column 6 of the grid's row in the view is the enable flag and must hold a
					// bool. rowNum indexes the view, as the grid does.
					bool bChecked = (bool)dr.DataView[rowNum][6];

					//
					// if row the row is selected, highlight the colour to RoyalBlue
					//
					if (rowNum == source.Position)
					{
						backBrush = Brushes.RoyalBlue;

						if (false == bChecked)
						{
							foreBrush = Brushes.Gray;
						}
						else
						{
							foreBrush = Brushes.White;
						}
					}
					else
					{
						// Disabled rows get a grey background and text. Enabled rows keep the
						// grid's default brushes.
						if (false == bChecked)
						{
							backBrush = Brushes.Gainsboro;
							foreBrush = Brushes.Gray;
						}
					}
				}
				catch
				{
				}
			}
			finally
			{
				// alignToRight is always passed as true, whatever the caller supplied, so these
				// columns always draw their text right-aligned.
				base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, true);
			}
		}
	}
}
