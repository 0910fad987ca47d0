/*
 * Plots per-probe trial readings from a TrialDataSet as a line chart against sample time, with
 * four buttons that switch between counts, counts per second, doserate and accumulated dose.
 * EnableView stores the summary and data set and redraws. SetGraphType redraws only when the type
 * changes. DrawGraph sets the axis and legend text, collects enabled rows into a time list and two
 * probe lists, and binds them to the chart through a ListProvider; a probe column is added only
 * when its detector type is not "00". The chart's Highlighted event records the last highlighted
 * point, and a custom toolbar command reports it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SoftwareFX.ChartFX;
using SoftwareFX.ChartFX.Base;
using SoftwareFX.ChartFX.Data;
using SoftwareFX.ChartFX.Borders;

namespace IxdaVo.Ed2_ViewControls
{
	public class GraphicalDataView : System.Windows.Forms.UserControl
	{
		private SoftwareFX.ChartFX.Chart chartData;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Null until EnableView and again after ResetView; its DataFileRef decides whether
		/// EnableView redraws, and its CalFileInfo detector types pick the legend entries and
		/// plotted columns.
		/// </summary>
		private IxdaVo.Ed2_Tools.TrialDataSummary currentTmData = null;
		private GraphType currentGraphType;
		private System.Windows.Forms.Button btnDose;
		private System.Windows.Forms.Button btnDoserate;
		private System.Windows.Forms.Button btnCPS;
		private System.Windows.Forms.Button btnCounts;
		private System.Windows.Forms.Panel panelButtons;
		/// <summary>
		/// Inserted into the Y-axis titles; the dose title strips "/h", so "uSv/h" becomes "uSv".
		/// </summary>
		private string strDoserateUnits = "uSv/h";
		private TrialDataSet currentTrialDataSet = null;
		private bool bUkFormat = true;
		/// <summary>
		/// Set by the chart's Highlighted event and reset to 0 on every redraw; the user command
		/// treats 0 as nothing selected.
		/// </summary>
		private int nLastHighlightedGraphPoint = 0;

		
		public GraphicalDataView()
		{
			InitializeComponent();
			currentTmData = null;
			currentTrialDataSet = null;
			nLastHighlightedGraphPoint = 0;
			chartData.Highlight.Speed = HighlightSpeed.Slowest;

			// The chart stays hidden until the first DrawGraph makes it visible.
			chartData.Visible = false;
			// Dose is the starting type, so setting SetGraphType to Dose before any other type
			// causes no redraw.
			currentGraphType = GraphType.Dose;
			// Must follow InitializeComponent, because the toolbar and command collection belong
			// to the chart created there.
			AddCustomCommands();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			SoftwareFX.ChartFX.Borders.GradientBackground gradientBackground1 = new SoftwareFX.ChartFX.Borders.GradientBackground();
			SoftwareFX.ChartFX.Borders.ImageBorder imageBorder1 = new SoftwareFX.ChartFX.Borders.ImageBorder(SoftwareFX.ChartFX.Borders.ImageBorderType.None1);
			SoftwareFX.ChartFX.SeriesAttributes seriesAttributes1 = new SoftwareFX.ChartFX.SeriesAttributes();
			SoftwareFX.ChartFX.SeriesAttributes seriesAttributes2 = new SoftwareFX.ChartFX.SeriesAttributes();
			SoftwareFX.ChartFX.SeriesAttributes seriesAttributes3 = new SoftwareFX.ChartFX.SeriesAttributes();
			SoftwareFX.ChartFX.TitleDockable titleDockable1 = new SoftwareFX.ChartFX.TitleDockable();
			this.chartData = new SoftwareFX.ChartFX.Chart();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.btnDose = new System.Windows.Forms.Button();
			this.btnDoserate = new System.Windows.Forms.Button();
			this.btnCPS = new System.Windows.Forms.Button();
			this.btnCounts = new System.Windows.Forms.Button();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// chartData
			// 
			this.chartData.AxisX.LabelAngle = ((System.Int16)(90));
			this.chartData.AxisX.Title.Text = "Sample Time";
			this.chartData.AxisY.Gridlines = true;
			this.chartData.AxisY.Title.Text = "Y Axis";
			this.chartData.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
			gradientBackground1.Angle = 0F;
			gradientBackground1.ColorFrom = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
			gradientBackground1.ColorTo = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
			this.chartData.BackObject = gradientBackground1;
			imageBorder1.Type = SoftwareFX.ChartFX.Borders.ImageBorderType.None1;
			this.chartData.BorderObject = imageBorder1;
			this.chartData.DesignTimeData = "C:\\Program Files\\ChartFX for .NET 6.2\\Wizard\\NoData.txt";
			this.chartData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chartData.Gallery = SoftwareFX.ChartFX.Gallery.Lines;
			this.chartData.InsideColor = System.Drawing.Color.Transparent;
			this.chartData.LineWidth = 2;
			this.chartData.Location = new System.Drawing.Point(0, 0);
			this.chartData.MarkerShape = SoftwareFX.ChartFX.MarkerShape.None2;
			this.chartData.MarkerSize = ((System.Int16)(4));
			this.chartData.Name = "chartData";
			this.chartData.NValues = 11;
			this.chartData.Palette = "Default.ModernBusiness";
			this.chartData.PointLabelAlign = SoftwareFX.ChartFX.LabelAlign.S;
			seriesAttributes1.AlternateColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			seriesAttributes1.Color = System.Drawing.Color.Red;
			seriesAttributes2.AlternateColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(128)));
			seriesAttributes2.Color = System.Drawing.Color.Yellow;
			this.chartData.Series.AddRange(new SoftwareFX.ChartFX.SeriesAttributes[] {
																						 seriesAttributes1,
																						 seriesAttributes2,
																						 seriesAttributes3});
			this.chartData.SerLegBoxObj.Alignment = SoftwareFX.ChartFX.ToolAlignment.Far;
			this.chartData.SerLegBoxObj.BackColor = System.Drawing.Color.Transparent;
			this.chartData.SerLegBoxObj.Docked = SoftwareFX.ChartFX.Docked.Bottom;
			this.chartData.SerLegBoxObj.ToolBorder = SoftwareFX.ChartFX.ToolBorder.Flat;
			this.chartData.Size = new System.Drawing.Size(680, 640);
			this.chartData.TabIndex = 69;
			titleDockable1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			titleDockable1.Text = "Graph Title";
			this.chartData.Titles.AddRange(new SoftwareFX.ChartFX.TitleDockable[] {
																					   titleDockable1});
			this.chartData.ToolBar = true;
			this.chartData.UserCommand += new SoftwareFX.ChartFX.CommandUIEventHandler(this.chartData_UserCommand);
			this.chartData.Highlighted += new SoftwareFX.ChartFX.Base.HighlightEventHandler(this.chartData_Highlighted);
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.btnDose);
			this.panelButtons.Controls.Add(this.btnDoserate);
			this.panelButtons.Controls.Add(this.btnCPS);
			this.panelButtons.Controls.Add(this.btnCounts);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.Location = new System.Drawing.Point(0, 640);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(680, 32);
			this.panelButtons.TabIndex = 70;
			// 
			// btnDose
			// 
			this.btnDose.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnDose.Enabled = false;
			this.btnDose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDose.Location = new System.Drawing.Point(477, 7);
			this.btnDose.Name = "btnDose";
			this.btnDose.Size = new System.Drawing.Size(128, 23);
			this.btnDose.TabIndex = 75;
			this.btnDose.Text = "Accumulated Dose";
			this.btnDose.Click += new System.EventHandler(this.btnDose_Click);
			// 
			// btnDoserate
			// 
			this.btnDoserate.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnDoserate.Enabled = false;
			this.btnDoserate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDoserate.Location = new System.Drawing.Point(342, 7);
			this.btnDoserate.Name = "btnDoserate";
			this.btnDoserate.Size = new System.Drawing.Size(128, 23);
			this.btnDoserate.TabIndex = 74;
			this.btnDoserate.Text = "Instantaneous Doserate";
			this.btnDoserate.Click += new System.EventHandler(this.btnDoserate_Click);
			// 
			// btnCPS
			// 
			this.btnCPS.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnCPS.Enabled = false;
			this.btnCPS.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCPS.Location = new System.Drawing.Point(207, 7);
			this.btnCPS.Name = "btnCPS";
			this.btnCPS.Size = new System.Drawing.Size(128, 23);
			this.btnCPS.TabIndex = 73;
			this.btnCPS.Text = "Counts Per Second";
			this.btnCPS.Click += new System.EventHandler(this.btnCPS_Click);
			// 
			// btnCounts
			// 
			this.btnCounts.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnCounts.Enabled = false;
			this.btnCounts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCounts.Location = new System.Drawing.Point(72, 7);
			this.btnCounts.Name = "btnCounts";
			this.btnCounts.Size = new System.Drawing.Size(128, 23);
			this.btnCounts.TabIndex = 72;
			this.btnCounts.Text = "Counts";
			this.btnCounts.Click += new System.EventHandler(this.btnCounts_Click);
			// 
			// GraphicalDataView
			// 
			this.Controls.Add(this.chartData);
			this.Controls.Add(this.panelButtons);
			this.Name = "GraphicalDataView";
			this.Size = new System.Drawing.Size(680, 672);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Write-only; assigning the current type does nothing. Otherwise it updates the buttons
		/// and title, then redraws; DrawGraph reads currentTmData, so EnableView should have
		/// supplied a summary first.
		/// </summary>
		public GraphType SetGraphType
		{
			set
			{
				if (currentGraphType != value)
				{
					currentGraphType = value;
					EnableGraphButtons(currentGraphType);
					DrawGraph();
				}
			}
		}

		public void UkFormat(bool bUk)
		{
			bUkFormat = bUk;
		}

		public void DoserateUnits(string strType)
		{
			strDoserateUnits = strType;
		}

		#region Public Methods
		/// <summary>
		/// Redraws when no summary is held or when the new summary's DataFileRef differs. Passing
		/// the same file again keeps the existing chart and graph type.
		/// </summary>
		public void EnableView(IxdaVo.Ed2_Tools.TrialDataSummary tmDataIn,TrialDataSet trialDataSet)
		{

			if (currentTmData == null)
			{
				currentTmData = tmDataIn;
				currentTrialDataSet = trialDataSet;
				DrawGraph();
			}
			else if (currentTmData.DataFileRef != tmDataIn.DataFileRef)
			{
				currentTmData = tmDataIn;
				currentTrialDataSet = trialDataSet;
				DrawGraph();
			}
		}

		/// <summary>
		/// Clears the three series and disables the chart and buttons. Because currentTmData
		/// becomes null, the next EnableView always redraws.
		/// </summary>
		public void ResetView()
		{
			currentTmData = null;
			chartData.ClearData(ClearDataFlag.Series0 | ClearDataFlag.Series1 | ClearDataFlag.Series2);
			chartData.Enabled = false;
			panelButtons.Enabled = false;
		}
		#endregion
	

		#region Private Methods
		private void SetAxisLabels()
		{
			switch (currentGraphType)
			{
				case GraphType.Counts:
					chartData.AxisY.Title.Text = "Counts";
					break;
				
				case GraphType.Cps:
					chartData.AxisY.Title.Text = "CPS";
					break;

				case GraphType.Doserate:
					chartData.AxisY.Title.Text = "Doserate ("+strDoserateUnits+")";
					break;

				case GraphType.Dose:
					chartData.AxisY.Title.Text = "Dose ("+strDoserateUnits.Replace("/h","")+")";
					break;
			}

			// The legend is shown only when at least one detector type is not "00". When only
			// probe 2 is present it takes legend slot 0, matching DrawGraph, which then adds probe
			// 2 as the first numeric column.
			chartData.SerLegBox = false;
			if (currentTmData.CalFileInfo.Detector1Type != "00")
			{
				chartData.SerLegBox = true;
				chartData.SerLeg[0] = "Probe 1";
				if (currentTmData.CalFileInfo.Detector2Type != "00")
				{
					chartData.SerLegBox = true;
					chartData.SerLeg[1] = "Probe 2";
				}
			}
			else if (currentTmData.CalFileInfo.Detector2Type != "00")
			{
				chartData.SerLegBox = true;
				chartData.SerLeg[0] = "Probe 2";
				chartData.SerLeg[1] = "";

			}
		}

		private void DrawGraph()
		{
			try
			{
				nLastHighlightedGraphPoint = 0;
				this.chartData.Visible = true;
				this.chartData.Enabled = true;
				panelButtons.Enabled = true;
				

				SetAxisLabels();

				ArrayList alTime = new ArrayList();
				ArrayList alProbe1 = new ArrayList();
				ArrayList alProbe2 = new ArrayList();
				ArrayList alResults = new ArrayList();
				bool bGraphIsZero = true;

				// check for successful load of data
				if (currentTrialDataSet != null)
				{
					// Only rows with Enable set are plotted. Each adds one time label and one
					// value per probe, so the three lists stay the same length.
					foreach(dsTrialData.TrialDataRow tdRow in currentTrialDataSet.TrialRunData.TrialData.Rows)
					{
						if (tdRow.Enable)
						{
							alTime.Add(tdRow.Record_Date.ToString());
						
							switch (currentGraphType)
							{
								case GraphType.Counts:
									alProbe1.Add(tdRow.P1_Count);
									alProbe2.Add(tdRow.P2_Count);
									// For counts, any positive value marks the graph as nonzero.
									// The other types need a value above 0.99, so a CPS of 0.5 on
									// both probes still leaves the Y axis fixed at 0 to 1.
									if (tdRow.P1_Count > 0 || tdRow.P2_Count > 0)
										bGraphIsZero = false;
									break;

								case GraphType.Cps:
									alProbe1.Add(tdRow.P1_CPS);
									alProbe2.Add(tdRow.P2_CPS);
									if ((tdRow.P1_CPS > 0.99) || (tdRow.P2_CPS > 0.99))
										bGraphIsZero = false;
									break;
										
								case GraphType.Doserate:
									alProbe1.Add(tdRow.P1_Doserate);
									alProbe2.Add(tdRow.P2_Doserate);
									if ((tdRow.P1_Doserate > 0.99) || (tdRow.P2_Doserate > 0.99))
										bGraphIsZero = false;
									break;
									
								case GraphType.Dose:
									alProbe1.Add(tdRow.P1_TotalDose);
									alProbe2.Add(tdRow.P2_TotalDose);
									if ((tdRow.P1_TotalDose > 0.99) || (tdRow.P2_TotalDose > 0.99))
										bGraphIsZero = false;
									break;
							}
						}
					}
				
					// Buttons and title are refreshed only when a data set exists.
					EnableGraphButtons(currentGraphType);
				}

				if (bGraphIsZero)
				{
					chartData.AxisY.AutoScale = false;
					chartData.AxisY.Min = 0;
					chartData.AxisY.Max = 1;
				}
				else
				{
					chartData.AxisY.AutoScale = true;
				}

				// A single placeholder point at the current time with zero values gives the chart
				// something to bind. The message uses the title set by EnableGraphButtons.
				if (alTime.Count < 1)
				{
					alTime.Add(DateTime.Now.ToString());
					alProbe1.Add(0d);
					alProbe2.Add(0d);
					MessageBox.Show("No values to display for graph "+chartData.Titles[0].Text,"ED3 Graph Generator");
				}
				
				// Column 0 holds the time strings; the probe columns follow in probe order, but
				// only for detectors present.
				alResults.Add(alTime);
				chartData.DataSourceSettings.DataType[0] = DataType.String;
			
				if (currentTmData.CalFileInfo.Detector1Type != "00")
				{
					alResults.Add(alProbe1);
					chartData.DataSourceSettings.DataType[1] = DataType.Numeric;
				}
				if (currentTmData.CalFileInfo.Detector2Type != "00")
				{
					alResults.Add(alProbe2);
					chartData.DataSourceSettings.DataType[2] = DataType.Numeric;
				}
				// The list of columns is the data source, with one inner ArrayList per column.
				ListProvider dataSource = new ListProvider(alResults);
				chartData.DataSourceSettings.DataSource = dataSource;
			}
			catch (Exception ex)
			{
				MessageBox.Show("An exception occurred generating the graph: \n\nReason:"+ex.Message,"Graph Generation Exception");
			}
		}

		private void btnCounts_Click(object sender, System.EventArgs e)
		{
			SetGraphType = GraphType.Counts;
		}

		private void btnCPS_Click(object sender, System.EventArgs e)
		{
			SetGraphType = GraphType.Cps;
		}

		private void btnDoserate_Click(object sender, System.EventArgs e)
		{
			SetGraphType = GraphType.Doserate;
		}

		private void btnDose_Click(object sender, System.EventArgs e)
		{
			SetGraphType = GraphType.Dose;
		}

		/// <summary>
		/// Disables the button for the active type so it cannot be chosen again, enables the other
		/// three, and sets the chart title that DrawGraph's empty-data message also shows.
		/// </summary>
		private void EnableGraphButtons(GraphType eGraphType)
		{
			switch(eGraphType)
			{
				case GraphType.Counts:
					this.btnCounts.Enabled = false;
					this.btnCPS.Enabled = true;
					this.btnDoserate.Enabled = true;
					this.btnDose.Enabled = true;
					chartData.Titles[0].Text = "Counts";
					break;

				case GraphType.Cps:
					btnCPS.Enabled = false;
					btnCounts.Enabled = true;
					btnDoserate.Enabled = true;
					btnDose.Enabled = true;
					chartData.Titles[0].Text = "Counts Per Second";
					break;

				case GraphType.Doserate :
					btnDoserate.Enabled = false;
					btnCounts.Enabled = true;
					btnCPS.Enabled = true;
					btnDose.Enabled = true;
					chartData.Titles[0].Text = "Instantaneous Doserate";
					break;

				case GraphType.Dose:
					btnDoserate.Enabled = true;
					btnCounts.Enabled = true;
					btnCPS.Enabled = true;
					btnDose.Enabled = false;
					chartData.Titles[0].Text = "Accumulated Dose";
					break;
			}	
		}
		#endregion

		private void chartData_Highlighted(object sender, SoftwareFX.ChartFX.Base.HighlightEventArgs e)
		{
			nLastHighlightedGraphPoint = e.Point;
		}

		#region "User Command code for TrackBar"
		/// <summary>
		/// Each RemoveAt shifts the later toolbar items, so each index counts from the list left by
		/// the previous removal. Command 4 is then added as a checkbox and made the only subcommand
		/// of the toolbar-properties menu.
		/// </summary>
		private void AddCustomCommands()
		{
			// Customize toolbar icons
			this.chartData.ToolBarObj.RemoveAt(0);
			this.chartData.ToolBarObj.RemoveAt(5);	
			this.chartData.ToolBarObj.RemoveAt(10);	
			this.chartData.Commands.AddCommand(4);  
			this.chartData.Commands[4].Style = CommandStyle.CheckBoxStyle;
			this.chartData.Commands[4].Text = "Display textual view row position";
			this.chartData.Commands[(CommandBaseID)CommandID.ToolBarProperties].RemoveAllSubCommands();   
			this.chartData.Commands[(CommandBaseID)CommandID.ToolBarProperties].InsertSubCommands(1,0);  
			this.chartData.Commands[(CommandBaseID)CommandID.ToolBarProperties].SubCommandID[0] = 4;
		}


		private void chartData_UserCommand(object sender, SoftwareFX.ChartFX.CommandUIEventArgs e)
		{
			// Define user commands
			switch ((int)e.ID)
			{
				case 4:   // Show the textual view row of the highlighted point
					// A 0 here means no point has been highlighted since the last redraw.
					if (nLastHighlightedGraphPoint == 0)
					{
						MessageBox.Show(this,"No point has been selected, please click on a point on the graph first.");
					}
					else
					{
						MessageBox.Show(this,"Graph point row position in Textual view: "+nLastHighlightedGraphPoint.ToString());
					}
					break;
			}
		}
		#endregion
	}
}
