// Stand-in for the outside chart control (not this project's code, and not to be had here): the
// types, enums and members that the view controls (IxdaVo.Ed2_ViewControls) touch, nothing more. Settings that the
// views set and never need drawn are plain properties. The drawing is in Chart.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace SoftwareFX.ChartFX
{
	public enum Gallery { Lines }
	public enum MarkerShape { None, None2 }
	[Flags] public enum LabelAlign { S = 1, Top = 2, Left = 4 }
	public enum ToolAlignment { Near, Far }
	public enum Docked { Top, Bottom }
	[Flags] public enum ToolBorder { Flat = 1, Thin = 2, Mono = 4 }
	[Flags] public enum ClearDataFlag { Series0 = 1, Series1 = 2, Series2 = 4, AllData = 7 }
	public enum DataType { String, Number, Numeric }
	public enum CommandStyle { CheckBoxStyle }
	public enum CommandID { ToolBarProperties = 1 }
	public enum CommandBaseID { ToolBarProperties = 1 }
	public enum AxisItem { X }

	public delegate void CommandUIEventHandler(object sender, CommandUIEventArgs e);

	public class CommandUIEventArgs : EventArgs
	{
		private int nID;

		public CommandUIEventArgs(int nCommandID)
		{
			nID = nCommandID;
		}

		public int ID
		{
			get { return nID; }
		}
	}

	/// <summary>
	/// A value store under int keys (legend names, data types, sub-command IDs).
	/// </summary>
	public class Indexer<T>
	{
		private Dictionary<int, T> dictValues = new Dictionary<int, T>();

		public T this[int nIndex]
		{
			get
			{
				T value;
				dictValues.TryGetValue(nIndex, out value);
				return value;
			}
			set { dictValues[nIndex] = value; }
		}
	}

	public class HighlightSettings
	{
		public Base.HighlightSpeed Speed { get; set; }
	}

	public class TitleDockable
	{
		public Font Font { get; set; }
		public string Text { get; set; }
	}

	public class Axis
	{
		private TitleDockable titleAxis = new TitleDockable();

		public Axis()
		{
			AutoScale = true;
		}

		public short LabelAngle { get; set; }
		public bool Gridlines { get; set; }
		public bool AutoScale { get; set; }
		public double Min { get; set; }
		public double Max { get; set; }

		public TitleDockable Title
		{
			get { return titleAxis; }
		}
	}

	public class SeriesAttributes
	{
		public Color Color { get; set; }
		public Color AlternateColor { get; set; }
	}

	public class SeriesAttributesCollection : List<SeriesAttributes> { }

	public class TitleCollection : List<TitleDockable> { }

	public class ConstantLine
	{
		public double Value { get; set; }
		public Color Color { get; set; }
		public int Width { get; set; }
		public StringAlignment LineAlignment { get; set; }
		public AxisItem Axis { get; set; }
	}

	public class ConstantLineCollection : List<ConstantLine> { }

	public class LegendBox
	{
		public ToolAlignment Alignment { get; set; }
		public bool AutoSize { get; set; }
		public Color BackColor { get; set; }
		public Docked Docked { get; set; }
		public int Height { get; set; }
		public ToolBorder ToolBorder { get; set; }
		public int Width { get; set; }
	}

	/// <summary>
	/// The stand-in has no toolbar, so there is nothing to remove.
	/// </summary>
	public class ToolBarCollection
	{
		public void RemoveAt(int nIndex)
		{
		}
	}

	public class Command
	{
		private Indexer<int> subCommandIDs = new Indexer<int>();

		public CommandStyle Style { get; set; }
		public string Text { get; set; }

		public Indexer<int> SubCommandID
		{
			get { return subCommandIDs; }
		}

		public void RemoveAllSubCommands()
		{
			subCommandIDs = new Indexer<int>();
		}

		public void InsertSubCommands(int nIndex, int nCount)
		{
		}
	}

	/// <summary>
	/// Commands added with AddCommand are the user commands offered on the chart's right-click menu.
	/// </summary>
	public class CommandCollection
	{
		private Dictionary<int, Command> dictCommands = new Dictionary<int, Command>();
		internal List<int> alUserCommands = new List<int>();

		public void AddCommand(int nID)
		{
			alUserCommands.Add(nID);
			dictCommands[nID] = new Command();
		}

		public Command this[int nID]
		{
			get
			{
				if (!dictCommands.ContainsKey(nID))
				{
					dictCommands[nID] = new Command();
				}
				return dictCommands[nID];
			}
		}

		public Command this[CommandBaseID nID]
		{
			get { return this[(int)nID]; }
		}
	}

	public class DataSourceSettings
	{
		private Chart chartOwner;
		private object objDataSource;
		private Indexer<DataType> dataTypes = new Indexer<DataType>();

		internal DataSourceSettings(Chart chart)
		{
			chartOwner = chart;
		}

		/// <summary>
		/// Hints only: column 0 holds the labels and the others the values.
		/// </summary>
		public Indexer<DataType> DataType
		{
			get { return dataTypes; }
		}

		public object DataSource
		{
			get { return objDataSource; }
			set
			{
				objDataSource = value;
				chartOwner.DataChanged();
			}
		}
	}
}

namespace SoftwareFX.ChartFX.Base
{
	public enum HighlightSpeed { Slowest, FiveTimesFaster }

	public delegate void HighlightEventHandler(object sender, HighlightEventArgs e);

	public class HighlightEventArgs : EventArgs
	{
		private int nPoint;

		public HighlightEventArgs(int nPointIn)
		{
			nPoint = nPointIn;
		}

		/// <summary>
		/// The point's position, counted from 1 (as the constant lines count on the X axis).
		/// </summary>
		public int Point
		{
			get { return nPoint; }
		}
	}
}

namespace SoftwareFX.ChartFX.Borders
{
	public enum ImageBorderType { None, None1 }

	public class GradientBackground
	{
		public float Angle { get; set; }
		public Color ColorFrom { get; set; }
		public Color ColorTo { get; set; }
	}

	public class ImageBorder
	{
		public ImageBorder(ImageBorderType type)
		{
			Type = type;
		}

		public ImageBorderType Type { get; set; }
	}
}

namespace SoftwareFX.ChartFX.Data
{
	/// <summary>
	/// Data given as a list of columns: the labels first, then one column of values per series.
	/// </summary>
	public class ListProvider
	{
		private IList alColumns;

		public ListProvider(IList list)
		{
			alColumns = list;
		}

		public IList List
		{
			get { return alColumns; }
		}
	}
}
