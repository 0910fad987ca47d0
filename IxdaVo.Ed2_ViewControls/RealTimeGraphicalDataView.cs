/*
 * Plots two probe series from the enabled rows of a trial data set against their sample times on a
 * ChartFX line chart. Buttons switch the plot between counts, counts per second, instantaneous
 * doserate and a user doserate, which is CPS divided by a factor typed into one of two text boxes.
 * EnableView stores the summary and data set and calls DrawGraph. DrawGraph sets the axis titles,
 * builds the label and value lists, updates the buttons and binds the lists to the chart. TickDt
 * moves an orange vertical constant line to the chart position of a given time, and ResetView
 * clears the chart and disables it and the button panel.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaVo.Ed2_Tools;

namespace IxdaVo.Ed2_ViewControls
{
	// Enumeration for graph type
	public enum GraphType
	{
		Counts = 0,
		Cps,		
		Doserate,
		Dose
	}
	/// <summary>
	/// Chooses which columns DrawGraph plots. UserDose plots the CPS columns divided by dUserCf1
	/// and dUserCf2 rather than a stored dose column.
	/// </summary>
	public enum RtGraphType
	{
		Counts = 0,
		Cps,		
		Doserate,
		UserDose
	}
	public enum LabelPosition
	{
		Exit = 0,
		Top,
		Middle,
		Bottom
	}
	public delegate void BusyMsgEventHandler(object sender, BusyMsgEventArgs eTM);

	public class RealTimeGraphicalDataView : System.Windows.Forms.UserControl
	{
		private SoftwareFX.ChartFX.Chart chartData;
		private System.ComponentModel.IContainer components;
		private TrialDataSummary currentTmData;
		private RtGraphType currentGraphType;
		private System.Windows.Forms.Button btnDose;
		private System.Windows.Forms.Button btnDoserate;
		private System.Windows.Forms.Button btnCPS;
		private System.Windows.Forms.Button btnCounts;
		private System.Windows.Forms.Panel panelButtons;
		private TrialDataSet currentTrialDataSet;

		/// <summary>
		/// Set from the chart's Highlighted event and reset to 0 on every DrawGraph.
		/// </summary>
		int nLastHighlightedGraphPoint;
		private System.Windows.Forms.Button btnResetZoom;
	private SoftwareFX.ChartFX.ConstantLine constantLine2;
		/// <summary>
		/// One-based X position computed by TickDt and copied into constantLine2.Value.
		/// </summary>
		int nRecordPosition;
		/// <summary>
		/// Divisor for probe 1 CPS in UserDose mode. It changes only when the user doserate button
		/// is clicked.
		/// </summary>
		double dUserCf1;
		private System.Windows.Forms.TextBox tbUserCf1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbUserCf2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panelUserCf;
		double dUserCf2;

	public RealTimeGraphicalDataView()
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			currentTmData = null;
			currentTrialDataSet = null;
			nLastHighlightedGraphPoint = 0;
			chartData.Highlight.Speed = SoftwareFX.ChartFX.Base.HighlightSpeed.FiveTimesFaster;
			// Make chart start up not visible
			chartData.Visible = false;

			// Start off with CPS
			currentGraphType = RtGraphType.Cps;

			// Allow zooming
			chartData.Zoom = true;

			// initialise record position
			nRecordPosition = 1;
			// Both factors start at 1, matching the "1.000" shown in the text boxes, so user
			// doserate equals CPS until the user edits them.
			dUserCf1 = 1d;
			dUserCf2 = 1d;
			// add lines
			AddCustomCommands();
			// The marker line sits on the X axis at value 0 until TickDt first moves it.
			constantLine2 = new SoftwareFX.ChartFX.ConstantLine();
			constantLine2.Value = 0.0f;
			constantLine2.Color = Color.Orange; 
			constantLine2.Width = 2;
			constantLine2.LineAlignment= StringAlignment.Center;
			constantLine2.Axis = SoftwareFX.ChartFX.AxisItem.X;
			chartData.ConstantLines.AddRange(new SoftwareFX.ChartFX.ConstantLine[] {constantLine2 });
				
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			SoftwareFX.ChartFX.Borders.ImageBorder imageBorder1 = new SoftwareFX.ChartFX.Borders.ImageBorder(SoftwareFX.ChartFX.Borders.ImageBorderType.None);
			SoftwareFX.ChartFX.SeriesAttributes seriesAttributes1 = new SoftwareFX.ChartFX.SeriesAttributes();
			SoftwareFX.ChartFX.SeriesAttributes seriesAttributes2 = new SoftwareFX.ChartFX.SeriesAttributes();
			SoftwareFX.ChartFX.SeriesAttributes seriesAttributes3 = new SoftwareFX.ChartFX.SeriesAttributes();
			SoftwareFX.ChartFX.TitleDockable titleDockable1 = new SoftwareFX.ChartFX.TitleDockable();
			this.chartData = new SoftwareFX.ChartFX.Chart();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.panelUserCf = new System.Windows.Forms.Panel();
			this.tbUserCf1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tbUserCf2 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnDose = new System.Windows.Forms.Button();
			this.btnDoserate = new System.Windows.Forms.Button();
			this.btnCPS = new System.Windows.Forms.Button();
			this.btnCounts = new System.Windows.Forms.Button();
			this.btnResetZoom = new System.Windows.Forms.Button();
			this.panelButtons.SuspendLayout();
			this.panelUserCf.SuspendLayout();
			this.SuspendLayout();
			// 
			// chartData
			// 
			this.chartData.AxisX.LabelAngle = ((short)(90));
			this.chartData.AxisX.Title.Text = "Sample Time";
			this.chartData.AxisY.Gridlines = true;
			this.chartData.AxisY.Title.Text = "Y Axis";
			this.chartData.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
			gradientBackground1.Angle = 0F;
			gradientBackground1.ColorFrom = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
			gradientBackground1.ColorTo = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
			this.chartData.BackObject = gradientBackground1;
			imageBorder1.Type = SoftwareFX.ChartFX.Borders.ImageBorderType.None;
			this.chartData.BorderObject = imageBorder1;
			this.chartData.DesignTimeData = "C:\\Program Files\\ChartFX for .NET 6.2\\Wizard\\NoData.txt";
			this.chartData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chartData.Gallery = SoftwareFX.ChartFX.Gallery.Lines;
			this.chartData.InsideColor = System.Drawing.Color.Transparent;
			this.chartData.LineWidth = 2;
			this.chartData.Location = new System.Drawing.Point(0, 0);
			this.chartData.MarkerShape = SoftwareFX.ChartFX.MarkerShape.None;
			this.chartData.MarkerSize = ((short)(4));
			this.chartData.Name = "chartData";
			this.chartData.NValues = 11;
			this.chartData.Palette = "Default.ModernBusiness";
			this.chartData.PointLabelAlign = (SoftwareFX.ChartFX.LabelAlign)((SoftwareFX.ChartFX.LabelAlign.Top | SoftwareFX.ChartFX.LabelAlign.Left));
			seriesAttributes1.AlternateColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			seriesAttributes1.Color = System.Drawing.Color.Red;
			seriesAttributes2.AlternateColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(128)));
			seriesAttributes2.Color = System.Drawing.Color.Yellow;
			this.chartData.Series.AddRange(new SoftwareFX.ChartFX.SeriesAttributes[] {
																						 seriesAttributes1,
																						 seriesAttributes2,
																						 seriesAttributes3});
			this.chartData.SerLegBox = true;
			this.chartData.SerLegBoxObj.Alignment = SoftwareFX.ChartFX.ToolAlignment.Near;
			this.chartData.SerLegBoxObj.AutoSize = false;
			this.chartData.SerLegBoxObj.BackColor = System.Drawing.Color.Transparent;
			this.chartData.SerLegBoxObj.Docked = SoftwareFX.ChartFX.Docked.Top;
			this.chartData.SerLegBoxObj.Height = 34;
			this.chartData.SerLegBoxObj.ToolBorder = (SoftwareFX.ChartFX.ToolBorder)(SoftwareFX.ChartFX.ToolBorder.Thin | SoftwareFX.ChartFX.ToolBorder.Mono);
			this.chartData.SerLegBoxObj.Width = 740;
			this.chartData.Size = new System.Drawing.Size(752, 304);
			this.chartData.TabIndex = 69;
			titleDockable1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			titleDockable1.Text = "Graph Title";
			this.chartData.Titles.AddRange(new SoftwareFX.ChartFX.TitleDockable[] {
																					  titleDockable1});
			this.chartData.UserCommand += new SoftwareFX.ChartFX.CommandUIEventHandler(this.chartData_UserCommand);
			this.chartData.Highlighted += new SoftwareFX.ChartFX.Base.HighlightEventHandler(this.chartData_Highlighted);
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.panelUserCf);
			this.panelButtons.Controls.Add(this.btnDose);
			this.panelButtons.Controls.Add(this.btnDoserate);
			this.panelButtons.Controls.Add(this.btnCPS);
			this.panelButtons.Controls.Add(this.btnCounts);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.Location = new System.Drawing.Point(0, 304);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(752, 32);
			this.panelButtons.TabIndex = 70;
			// 
			// panelUserCf
			// 
			this.panelUserCf.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.panelUserCf.Controls.Add(this.tbUserCf1);
			this.panelUserCf.Controls.Add(this.label1);
			this.panelUserCf.Controls.Add(this.tbUserCf2);
			this.panelUserCf.Controls.Add(this.label2);
			this.panelUserCf.Enabled = false;
			this.panelUserCf.Location = new System.Drawing.Point(552, 0);
			this.panelUserCf.Name = "panelUserCf";
			this.panelUserCf.Size = new System.Drawing.Size(200, 32);
			this.panelUserCf.TabIndex = 80;
			// 
			// tbUserCf1
			// 
			this.tbUserCf1.Location = new System.Drawing.Point(51, 7);
			this.tbUserCf1.Name = "tbUserCf1";
			this.tbUserCf1.Size = new System.Drawing.Size(40, 20);
			this.tbUserCf1.TabIndex = 76;
			this.tbUserCf1.Text = "1.000";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 77;
			this.label1.Text = "User CF1";
			// 
			// tbUserCf2
			// 
			this.tbUserCf2.Location = new System.Drawing.Point(148, 7);
			this.tbUserCf2.Name = "tbUserCf2";
			this.tbUserCf2.Size = new System.Drawing.Size(40, 20);
			this.tbUserCf2.TabIndex = 78;
			this.tbUserCf2.Text = "1.000";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(96, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 79;
			this.label2.Text = "User CF2";
			// 
			// btnDose
			// 
			this.btnDose.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnDose.Enabled = false;
			this.btnDose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDose.Location = new System.Drawing.Point(416, 7);
			this.btnDose.Name = "btnDose";
			this.btnDose.Size = new System.Drawing.Size(128, 23);
			this.btnDose.TabIndex = 75;
			this.btnDose.Text = "User Doserate";
			this.btnDose.Click += new System.EventHandler(this.btnDose_Click);
			// 
			// btnDoserate
			// 
			this.btnDoserate.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnDoserate.Enabled = false;
			this.btnDoserate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDoserate.Location = new System.Drawing.Point(280, 7);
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
			this.btnCPS.Location = new System.Drawing.Point(144, 7);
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
			this.btnCounts.Location = new System.Drawing.Point(8, 7);
			this.btnCounts.Name = "btnCounts";
			this.btnCounts.Size = new System.Drawing.Size(128, 23);
			this.btnCounts.TabIndex = 72;
			this.btnCounts.Text = "Counts";
			this.btnCounts.Click += new System.EventHandler(this.btnCounts_Click);
			// 
			// btnResetZoom
			// 
			this.btnResetZoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnResetZoom.Location = new System.Drawing.Point(643, 15);
			this.btnResetZoom.Name = "btnResetZoom";
			this.btnResetZoom.Size = new System.Drawing.Size(75, 23);
			this.btnResetZoom.TabIndex = 71;
			this.btnResetZoom.Text = "Reset Zoom";
			this.btnResetZoom.Click += new System.EventHandler(this.btnResetZoom_Click);
			// 
			// RealTimeGraphicalDataView
			// 
			this.Controls.Add(this.btnResetZoom);
			this.Controls.Add(this.chartData);
			this.Controls.Add(this.panelButtons);
			this.Name = "RealTimeGraphicalDataView";
			this.Size = new System.Drawing.Size(752, 336);
			this.panelButtons.ResumeLayout(false);
			this.panelUserCf.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//Property to set field values
		public RtGraphType SetGraphType
		{
			set
			{
				// Assigning the current type does nothing, so no redraw happens. In UserDose mode
				// the user doserate button and the factor panel are disabled, so new factors can
				// only be read when switching in from another type.
				if (currentGraphType != value)
				{
					currentGraphType = value;
					EnableGraphButtons(currentGraphType);
					DrawGraph();
				}
			}
		}

		/// <summary>
		/// Redraws only on the first load or when DataFileRef differs from the loaded one. A new
		/// data set passed with the same file reference is ignored.
		/// </summary>
		public	void	EnableView(TrialDataSummary tmDataIn, TrialDataSet	trialDataSet)
		{
			if(currentTmData == null)
			{
				currentTmData = tmDataIn;
				currentTrialDataSet = trialDataSet;
				DrawGraph();
			}
			else
			{
				if( currentTmData.DataFileRef != tmDataIn.DataFileRef)
				{
					currentTmData = tmDataIn;
					currentTrialDataSet = trialDataSet;
					DrawGraph();
				}
			}
		}
		/// <summary>
		/// Clearing currentTmData makes the next EnableView redraw whatever it is given.
		/// currentTrialDataSet is kept until it is replaced.
		/// </summary>
		public	void	ResetView()
		{
			currentTmData = null;
			chartData.ClearData(SoftwareFX.ChartFX.ClearDataFlag.AllData);
			chartData.Enabled = false;
			this.panelButtons.Enabled = false;
		}
		/// <summary>
		/// The two doserate branches read currentTmData.ModelType, so they need a summary to be
		/// loaded. Model types not listed fall back to uSv/h.
		/// </summary>
		void	SetAxisLabels()
		{

			switch(currentGraphType)
			{
				case RtGraphType.Counts:
					chartData.AxisY.Title.Text = "Counts";
					break;
				case RtGraphType.Cps:
					chartData.AxisY.Title.Text = "CPS";
					break;
				case RtGraphType.Doserate:

					switch (currentTmData.ModelType)
					{
						case "ED3-A":
							chartData.AxisY.Title.Text = "Doserate (uSv/h)";
							break;
						case "ED3-B":
							chartData.AxisY.Title.Text = "Doserate (uGy/h)";
							break;
						case "ED3-C":
							chartData.AxisY.Title.Text = "Doserate (uGy/h)";
							break;
						case "ED3-D":
							chartData.AxisY.Title.Text = "Doserate (uSv/h)";
							break;
						default:
							chartData.AxisY.Title.Text = "Doserate (uSv/h)";
							break;
					}
					break;
				case RtGraphType.UserDose:

					switch (currentTmData.ModelType)
					{
						case "ED3-A":
							chartData.AxisY.Title.Text = "Doserate (uSv/h)";
							break;
						case "ED3-B":
							chartData.AxisY.Title.Text = "Doserate (uGy)";
							break;
						case "ED3-C":
							chartData.AxisY.Title.Text = "Doserate (uGy)";
							break;
						case "ED3-D":
							chartData.AxisY.Title.Text = "Doserate (uSv/h)";
							break;
						default:
							chartData.AxisY.Title.Text = "Doserate (uSv/h)";
							break;
					}
					break;
			}
			chartData.SerLegBox = false;
			chartData.SerLegBox = true;
			chartData.SerLeg[0] = "Probe 1";
			chartData.SerLeg[1] = "Probe 2";

		}
		void	DrawGraph()
		{
			try
			{
				nLastHighlightedGraphPoint = 0;
				chartData.Visible = true;
				chartData.Enabled = true;
				this.panelButtons.Enabled = true;
				
				// Add correct units to axis label
				SetAxisLabels();
				
				ArrayList	labels = new ArrayList();
				ArrayList	line1data = new ArrayList();
				ArrayList	line2data= new ArrayList();
				ArrayList	graphData= new ArrayList();
				// Stays true unless some point is large enough: above 0 for counts, above 0.99 for
				// the other types. For example, if every CPS value is 0.5, the Y axis is fixed at
				// 0 to 1 instead of autoscaling.
				bool	bNoValues = true;

				if(currentTrialDataSet != null)
				{

					foreach(dsTrialData.TrialDataRow	dataTrial in currentTrialDataSet.TrialRunData.TrialData )
					{
						if( dataTrial.Enable == true)
						{
							// Labels keep only hours, minutes and seconds, so two samples in the
							// same second get identical labels.
							labels.Add(dataTrial.Record_Date.ToString("HH:mm:ss"));
							switch(currentGraphType)
							{
								case RtGraphType.Counts:
									line1data.Add( dataTrial.P1_Count);
									line2data.Add( dataTrial.P2_Count);
									if (dataTrial.P1_Count > 0 || dataTrial.P2_Count> 0)
										bNoValues = false;
									break;
								case RtGraphType.Cps:
									line1data.Add( dataTrial.P1_CPS);
									line2data.Add( dataTrial.P2_CPS);
									if(dataTrial.P1_CPS > 0.99 || dataTrial.P2_CPS > 0.99 )
										bNoValues = false;
									break;
								case RtGraphType.Doserate:
									line1data.Add( dataTrial.P1_Doserate);
									line2data.Add( dataTrial.P2_Doserate);
									if(dataTrial.P1_Doserate > 0.99 || dataTrial.P2_Doserate > 0.99 )
										bNoValues = false;
									break;
								case RtGraphType.UserDose:
									// With a factor of 2, a CPS of 10 plots as 5. A factor of 0
									// parses without error, and the double division then gives
									// infinite or NaN values.
									line1data.Add( dataTrial.P1_CPS/dUserCf1);
									line2data.Add( dataTrial.P2_CPS/dUserCf2);
									if(dataTrial.P1_CPS/dUserCf1 > 0.99 || dataTrial.P2_CPS/dUserCf2 > 0.99 )
										bNoValues = false;
									break;
							}

						}

					}
					
					// Set Button Status
					EnableGraphButtons(currentGraphType);
				}

				// Fix Y axes
				if(bNoValues)
				{
					chartData.AxisY.AutoScale = false;
					chartData.AxisY.Min = 0;
					chartData.AxisY.Max = 1d;  
				}
				else
				{
					chartData.AxisY.AutoScale = true;
				}

				// When no enabled rows exist, a single placeholder point is added, with the
				// current time as its label and 0 on the first line only. The message uses the
				// title that EnableGraphButtons last set.
				if(labels.Count < 1)
				{
					labels.Add( DateTime.Now.ToString());
					line1data.Add(0d);
					MessageBox.Show("No values to display for graph " + chartData.Titles[0].Text, "ED3 Graph Generator");
				}

				// The column order is fixed: labels at 0 as strings, then probe 1 and probe 2 as
				// numbers. Each DataType index must match its list's position in graphData.
				graphData.Add(labels);
				graphData.Add(line1data);

				chartData.DataSourceSettings.DataType[0] = SoftwareFX.ChartFX.DataType.String;
				chartData.DataSourceSettings.DataType[1] = SoftwareFX.ChartFX.DataType.Number;

				graphData.Add(line2data);
				chartData.DataSourceSettings.DataType[2] = SoftwareFX.ChartFX.DataType.Number;

				// Bind the data to the chart
				SoftwareFX.ChartFX.Data.ListProvider listProvider = new SoftwareFX.ChartFX.Data.ListProvider(graphData);
				this.chartData.DataSourceSettings.DataSource = listProvider;

			}
			catch(Exception exc)
			{
				// Any failure while building or binding the graph is reported in a message box and
				// is not passed to the caller.
				MessageBox.Show("An exception occurred generating the graph: \n\nReason:" + exc.Message, "Graph Generation Exception");
			}
		}
		private void btnCounts_Click(object sender, System.EventArgs e)
		{
			SetGraphType = RtGraphType.Counts;
		}

		private void btnCPS_Click(object sender, System.EventArgs e)
		{
			SetGraphType = RtGraphType.Cps;
		}

		private void btnDoserate_Click(object sender, System.EventArgs e)
		{
			SetGraphType = RtGraphType.Doserate;
		}

		/// <summary>
		/// double.Parse uses the current culture. Text that fails to parse resets both that box and
		/// its factor to 1, and each factor is handled on its own.
		/// </summary>
		private void btnDose_Click(object sender, System.EventArgs e)
		{
			// set user factor
			try
			{
				// If parsing fails, the text box and the factor are reset to 1.
				dUserCf1 = double.Parse(tbUserCf1.Text);
			}
			catch
			{
				tbUserCf1.Text = "1.000";
				dUserCf1 = 1d;
			}
			try
			{
				dUserCf2 = double.Parse(tbUserCf2.Text);
			}
			catch
			{
				tbUserCf2.Text = "1.000";
				dUserCf2 = 1d;
			}
			SetGraphType = RtGraphType.UserDose;
		}
		/// <summary>
		/// Disables the button for the active type, enables the others and sets the chart title.
		/// The factor panel can be edited in every mode except UserDose.
		/// </summary>
		void	EnableGraphButtons(RtGraphType eGraphType)
		{

			switch(eGraphType)
			{
				case RtGraphType.Counts:
					btnCounts.Enabled = false;
					btnCPS.Enabled = true;
					btnDoserate.Enabled = true;
					btnDose.Enabled = true;
					panelUserCf.Enabled = true;
					chartData.Titles[0].Text = "Counts";
					break;
				case RtGraphType.Cps:
					btnCPS.Enabled = false;
					btnCounts.Enabled = true;
					btnDoserate.Enabled = true;
					btnDose.Enabled = true;
					panelUserCf.Enabled = true;
					chartData.Titles[0].Text = "Counts Per Second";
					break;
				case RtGraphType.Doserate:
					btnDoserate.Enabled = false;
					btnCounts.Enabled = true;
					btnCPS.Enabled = true;
					btnDose.Enabled = true;
					panelUserCf.Enabled = true;
					chartData.Titles[0].Text = "Instantaneous Doserate";
					break;
				case RtGraphType.UserDose:
					btnDoserate.Enabled = true;
					btnCounts.Enabled = true;
					btnCPS.Enabled = true;
					btnDose.Enabled = false;
					panelUserCf.Enabled = false;
					chartData.Titles[0].Text = "User Doserate";
					break;
			}

		}

		private void chartData_Highlighted(object sender, SoftwareFX.ChartFX.Base.HighlightEventArgs e)
		{
			nLastHighlightedGraphPoint = e.Point;
		}

		
		void	AddCustomCommands()
		{

			// Each RemoveAt shifts the later items down, so the indexes 5 and 10 refer to the
			// toolbar as it stands after the earlier removals.
			chartData.ToolBarObj.RemoveAt(0);
			chartData.ToolBarObj.RemoveAt(5);
			chartData.ToolBarObj.RemoveAt(10);

		}
		private void chartData_UserCommand(object sender, SoftwareFX.ChartFX.CommandUIEventArgs e)
		{
		}
		// move the constant lines to position of the record date
		public	void	TickDt(DateTime dt)
		{
			nRecordPosition = 1;

			if(currentTrialDataSet != null )
			{
				foreach(dsTrialData.TrialDataRow	dataTrial in currentTrialDataSet.TrialRunData.TrialData )
				{
					if( dataTrial.Enable == true)
					{
						if (nRecordPosition >= currentTrialDataSet.TrialRunData.TrialData.Rows.Count)
						{
							break;
						}
						// Integer division truncates both times to whole seconds, so differences
						// smaller than a second are ignored.
						long dtSecs = dt.Ticks/ TimeSpan.TicksPerSecond;
						long dtrecsecs = dataTrial.Record_Date.Ticks/TimeSpan.TicksPerSecond;
						if(dtrecsecs < dtSecs)
						{
							nRecordPosition ++;
						}
						else
							break;
					}
				}
			}
			constantLine2.Value = nRecordPosition;
		}

		private void btnResetZoom_Click(object sender, System.EventArgs e)
		{
			// Zoom is turned off and back on, which leaves zooming enabled as the constructor set
			// it.
			chartData.Zoom = false;
			chartData.Zoom = true;
		}
	}
}
