namespace IxdaVo.Ed2_ViewControls
{
	using System.Data;
	using System.Windows.Forms;
	using System.Drawing;


	/// <summary>
	/// The base class for colored data grid columns
	/// </summary>
	public class DataGridColoredBoolColumn : DataGridBoolColumn
	{
		/// <summary>
		/// Inits this colored data grid bool column
		/// </summary>
		public DataGridColoredBoolColumn() : base()
		{
		}

		/// <summary>
		/// Override to any code.  strives to make the selected row blue, grey out the not enabled rows, and use the existing bool column for the specific value
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			// Any failure in the shading, such as no current row or a non-bool cell, is swallowed.
			// The finally still paints the cell with whatever brushes were set by then.
			try
			{
				try
				{
					DataRowView dr = (DataRowView)source.Current;

					// Reads column 6 of the grid's row in the view as the row's enable flag, so
					// that column must hold a bool. rowNum indexes the view, so a sorted grid
					// shades the rows it shows.
					bool bChecked = (bool)dr.DataView[rowNum][6];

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
						// Enabled rows that are not selected keep the brushes the grid passed in.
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
				base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
			}
		}
	}
}
