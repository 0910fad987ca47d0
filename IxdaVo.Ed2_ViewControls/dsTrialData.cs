using System;
using System.Collections;
using System.Data;

namespace IxdaVo.Ed2_ViewControls
{
	/// <summary>
	/// Typed data set of one trial's records: table "TrialData", filled through TrialDataSet's
	/// table mappings, with the counts per second, dose rate and dose columns that RetrieveData
	/// works out. "Enable" stands at ordinal 6, where the coloured grid columns read it.
	/// </summary>
	public class dsTrialData : DataSet
	{
		private TrialDataDataTable tableTrialData;

		public dsTrialData()
		{
			DataSetName = "dsTrialData";
			tableTrialData = new TrialDataDataTable();
			Tables.Add(tableTrialData);
		}

		public TrialDataDataTable TrialData
		{
			get { return tableTrialData; }
		}

		/// <summary>
		/// IEnumerable lets foreach run over the table itself, yielding TrialDataRow items.
		/// </summary>
		public class TrialDataDataTable : DataTable, IEnumerable
		{
			public TrialDataDataTable() : base("TrialData")
			{
				// The order of these columns fixes their ordinals: Record No 0 through P2 CPS 5,
				// then Enable 6. Adding a column before Enable moves it away from where the grid
				// reads it.
				Columns.Add("Record No", typeof(int));
				Columns.Add("Record Date", typeof(DateTime));
				Columns.Add("P1 Count", typeof(int));
				Columns.Add("P2 Count", typeof(int));
				// The worked-out columns read 0 until RetrieveData fills them.
				Columns.Add("P1 CPS", typeof(double)).DefaultValue = 0.0;
				Columns.Add("P2 CPS", typeof(double)).DefaultValue = 0.0;
				// Enable and Status have no default, so they hold DBNull until the fill or caller
				// sets them.
				Columns.Add("Enable", typeof(bool));
				Columns.Add("Status", typeof(string));
				foreach (string strName in new string[] {"P1 Doserate", "P2 Doserate", "P1 Dose", "P2 Dose", "P1 TotalDose", "P2 TotalDose"})
				{
					Columns.Add(strName, typeof(double)).DefaultValue = 0.0;
				}
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public IEnumerator GetEnumerator()
			{
				return Rows.GetEnumerator();
			}

			/// <summary>
			/// Together with NewRowFromBuilder, this makes NewRow and the fill build TrialDataRow
			/// items, which the typed casts in foreach need.
			/// </summary>
			protected override Type GetRowType()
			{
				return typeof(TrialDataRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new TrialDataRow(builder);
			}
		}

		public class TrialDataRow : DataRow
		{
			internal TrialDataRow(DataRowBuilder builder) : base(builder)
			{
			}

			public int Record_No
			{
				// The getters cast directly, so reading a field still holding DBNull throws
				// InvalidCastException.
				get { return (int)this["Record No"]; }
				set { this["Record No"] = value; }
			}

			public DateTime Record_Date
			{
				get { return (DateTime)this["Record Date"]; }
				set { this["Record Date"] = value; }
			}

			public int P1_Count
			{
				get { return (int)this["P1 Count"]; }
				set { this["P1 Count"] = value; }
			}

			public int P2_Count
			{
				get { return (int)this["P2 Count"]; }
				set { this["P2 Count"] = value; }
			}

			public bool Enable
			{
				get { return (bool)this["Enable"]; }
				set { this["Enable"] = value; }
			}

			public double P1_CPS
			{
				get { return (double)this["P1 CPS"]; }
				set { this["P1 CPS"] = value; }
			}

			public double P2_CPS
			{
				get { return (double)this["P2 CPS"]; }
				set { this["P2 CPS"] = value; }
			}

			public double P1_Doserate
			{
				get { return (double)this["P1 Doserate"]; }
				set { this["P1 Doserate"] = value; }
			}

			public double P2_Doserate
			{
				get { return (double)this["P2 Doserate"]; }
				set { this["P2 Doserate"] = value; }
			}

			public double P1_Dose
			{
				get { return (double)this["P1 Dose"]; }
				set { this["P1 Dose"] = value; }
			}

			public double P2_Dose
			{
				get { return (double)this["P2 Dose"]; }
				set { this["P2 Dose"] = value; }
			}

			public double P1_TotalDose
			{
				get { return (double)this["P1 TotalDose"]; }
				set { this["P1 TotalDose"] = value; }
			}

			public double P2_TotalDose
			{
				get { return (double)this["P2 TotalDose"]; }
				set { this["P2 TotalDose"] = value; }
			}
		}
	}
}
