/*
 * Shows a small, always-on-top busy window that follows a data file being built elsewhere. Each
 * constructor subscribes handlers to the given file object's created, progress and copying events.
 * Each handler moves onto the UI thread with Invoke when needed and then updates the two labels.
 * Progress from a DataFile arrives as an int byte count and is shown in megabytes, while a
 * DataRecordsFile sends a double record count. On completion the form shows the result, pauses,
 * unsubscribes and closes itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace IxdaVo.Ed2_ManufacturersTools
{
	using IxdaVo.Ed2_Tools;

	/// <summary>
	/// Summary description for FormCreatingDataFile.
	/// </summary>
	public class FormCreatingDataFile : Form
	{
		private Label lblBytesWritten;
		private Label lblMsg;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Only one of dFile and drFile is set, depending on which constructor ran; the null one
		/// tells DataFileCreationComplete which subscriptions to remove.
		/// </summary>
		DataFile dFile;
		DataRecordsFile drFile;

		public delegate void UpdateUiProgressDelegate (double nMBytesComplete);
		public delegate void UpdateUiCompleteDelegate(bool bSuccess);

		public FormCreatingDataFile(DataFile dataFile)
		{
			InitializeComponent();

			dFile = dataFile;
			dataFile.eventFileCreated += new DataFileEventHandler(dataFile_eventFileCreated);
			dataFile.eventFileProgress += new DataFileEventHandler(dataFile_eventFileProgress);
			dataFile.eventFileCopying += new DataFileEventHandler(dataFile_eventFileCopying);
		}

		public FormCreatingDataFile(DataRecordsFile dataFile)
		{
			InitializeComponent();

			drFile = dataFile;
			dataFile.eventFileCreated += new DataFileEventHandler(dataFile_eventFileCreated);
			dataFile.eventFileProgress += new DataFileEventHandler(dataFile_eventRecordFileProgress);
			dataFile.eventFileCopying += new DataFileEventHandler(dataFile_eventFileCopying);
		}
	
		private void dataFile_eventFileCreated(object obj, System.EventArgs e)
		{
			// The created event carries the success flag boxed in obj; any other payload makes
			// this unboxing throw InvalidCastException.
			bool bSuccess = (bool)obj;

			if (this.InvokeRequired)
			{
				UpdateUiCompleteDelegate updateDelegate = new UpdateUiCompleteDelegate(DataFileCreationComplete);

				// Invoke blocks the raising thread until the UI work returns, so the two-second
				// sleep in DataFileCreationComplete also holds that thread.
				this.Invoke(updateDelegate, new object[] {bSuccess});
			}
			else
			{
				DataFileCreationComplete(bSuccess);
			}
		}

		private void DataFileCreationComplete(bool bSuccess)
		{
			lblMsg.Text = "Data file generation complete...";

			if (bSuccess)
				lblMsg.Text += "SUCCESS\r\n";
			else
				lblMsg.Text += "FAILED\r\n";

			// DoEvents lets the result text paint before Thread.Sleep freezes the UI thread;
			// without it the label could close unseen.
			Application.DoEvents();

			Thread.Sleep(2000);

			if(dFile != null)
			{
				// Removing with a new delegate works because delegates compare equal on target and
				// method, matching the ones added in the constructor.
				dFile.eventFileCreated -= new DataFileEventHandler(dataFile_eventFileCreated);
				dFile.eventFileProgress -= new DataFileEventHandler(dataFile_eventFileProgress);
				dFile.eventFileCopying -= new DataFileEventHandler(dataFile_eventFileCopying);
			}
			if(drFile != null)
			{
				drFile.eventFileCreated -= new DataFileEventHandler(dataFile_eventFileCreated);
				drFile.eventFileProgress -= new DataFileEventHandler(dataFile_eventRecordFileProgress);
				drFile.eventFileCopying -= new DataFileEventHandler(dataFile_eventFileCopying);
			}
			Close();
		}

		private void dataFile_eventFileCopying(object obj, System.EventArgs e)
		{
			if (this.InvokeRequired)
			{
				MethodInvoker updateDelegate = new MethodInvoker(DataFileCopying);

				this.Invoke(updateDelegate);
			}
			else
			{
				DataFileCopying();
			}
		}

		private void DataFileCopying()
		{
			lblBytesWritten.Visible = false;
			lblMsg.Text = "Copying File To Destination....";
		}

		private void dataFile_eventFileProgress(object obj, System.EventArgs e)
		{
			// The byte payload must be a boxed int; a long or double here throws on unboxing.
			int nBytes = (int)obj;

			// For example, 5242880 bytes divided by 1048576 gives 5.0, which DataFileProgress
			// shows as "5.0".
			double dMBytes = nBytes / 1048576.0;

			if (this.InvokeRequired)
			{
				UpdateUiProgressDelegate updateDelegate = new UpdateUiProgressDelegate(DataFileProgress);

				this.Invoke(updateDelegate, new object[] {dMBytes});
			}
			else
			{
				DataFileProgress(dMBytes);
			}
		}

		private void DataFileProgress(double nMBytesComplete)
		{
			lblMsg.Text = "Creating Data File....";
			lblBytesWritten.Visible = true;
			lblBytesWritten.Text = "MBytes Written = " + nMBytesComplete.ToString("F1");
		}

		private void dataFile_eventRecordFileProgress(object obj, System.EventArgs e)
		{
			// Record progress must arrive as a boxed double, since unboxing needs the exact type.
			double dNumRecords = (double)obj;

			if (this.InvokeRequired)
			{
				UpdateUiProgressDelegate updateDelegate = new UpdateUiProgressDelegate(DataRecordFileProgress);

				this.Invoke(updateDelegate, new object[] {dNumRecords});
			}
			else
			{
				DataRecordFileProgress(dNumRecords);
			}
		}

		private void DataRecordFileProgress(double dRecordsWritten)
		{
			lblMsg.Text = "Creating Data File....";
			lblBytesWritten.Visible = true;
			// Without a format string the count shows as the plain double, so 1500 records display
			// as "1500".
			lblBytesWritten.Text = "Records Written = " + dRecordsWritten.ToString();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is only created when the designer adds non-visual components;
				// otherwise only the base disposal runs.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMsg = new System.Windows.Forms.Label();
			this.lblBytesWritten = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblMsg
			// 
			this.lblMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)); 
			this.lblMsg.Location = new System.Drawing.Point(8, 21);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(256, 23);
			this.lblMsg.TabIndex = 0;
			this.lblMsg.Text = "Creating Data File....";
			this.lblMsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblBytesWritten
			// 
			this.lblBytesWritten.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblBytesWritten.Location = new System.Drawing.Point(8, 40);
			this.lblBytesWritten.Name = "lblBytesWritten";
			this.lblBytesWritten.Size = new System.Drawing.Size(256, 23);
			this.lblBytesWritten.TabIndex = 1;
			this.lblBytesWritten.Text = "Bytes Written = ";
			this.lblBytesWritten.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblBytesWritten.Visible = false;
			// 
			// FormCreatingDataFile
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(266, 72);
			this.ControlBox = false;
			this.Controls.Add(this.lblBytesWritten);
			this.Controls.Add(this.lblMsg);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FormCreatingDataFile";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Busy";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
