/*
 * Holds the application's settings (a COM port number, a baud string and a save directory) in a
 * Settings object and stores that object as XML in a file in the working directory. That directory
 * comes from Ed2_Utilities.ApplicationSettings. The constructor fills in defaults. LoadSettings
 * swaps in the object read from the file only when reading succeeds, so on any failure the
 * previous values stay. SaveSettings overwrites the file with the current object.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace IxdaVo.Ed2_RealTimeDataController
{
	public class RealTimeDataControllerSettings
	{
		//****************************************************************************
		//* Private Constants
		//****************************************************************************
		private const string SETTINGSFILENAME = @"\Ed2RealTimeDataControllerSettings.xml";

		//****************************************************************************
		//* Private Member Variables
		//****************************************************************************
		private Settings settings;

		public RealTimeDataControllerSettings ()
		{
			this.settings=new Settings();
		}

		public Settings AppSettings
		{
			get
			{
				return this.settings;
			}
			set
			{
				this.settings=value;
			}
		}

		//****************************************************************************
		//* Load Settings From Xml File
		//****************************************************************************
		public bool LoadSettings ()
		{
			bool bSuccess=false;
			FileStream fs=null;

			try
			{
				// The serializer is built from the runtime type of the held object, so if
				// AppSettings was set to null, GetType throws inside the try and the method
				// returns false.
				XmlSerializer s=new XmlSerializer(this.settings.GetType());
				fs=new FileStream (GetWorkingDirectory() + SETTINGSFILENAME,
					FileMode.Open,
					FileAccess.Read,
					FileShare.Read);
				// The field is replaced only after deserialization finishes; a missing or
				// malformed file throws before this line and leaves the earlier settings in place.
				this.settings=(Settings)s.Deserialize(fs);
				bSuccess=true;
			}
			catch
			{
				bSuccess=false;
			}
			finally
			{
				// The stream is still null when the FileStream constructor itself threw, so there
				// is nothing to close.
				if (fs != null)
				{
					fs.Close();
				}
			}
			return bSuccess;
		}

		//****************************************************************************
		//* Save Settings to Xml File
		//****************************************************************************
		public bool SaveSettings ()
		{
			bool bSuccess=false;
			FileStream fs=null;

			try
			{
				XmlSerializer s=new XmlSerializer(this.settings.GetType());
				// FileMode.Create truncates an existing file. FileShare.None keeps other handles
				// out while the file is written.
				fs=new FileStream (GetWorkingDirectory() + SETTINGSFILENAME,
					FileMode.Create,
					FileAccess.Write,
					FileShare.None);
				s.Serialize(fs,this.settings);
				bSuccess=true;
			}
			catch
			{
				bSuccess=false;
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
			return bSuccess;
		}
		
		//****************************************************************************
		//* Get Working Directory
		//****************************************************************************
		public static string GetWorkingDirectory ()
		{
			string strWorkingDirectory=Ed2_Utilities.ApplicationSettings.GetWorkingDirectory();
			return strWorkingDirectory;
		}
	}

	public class Settings
	{
		/// <summary>
		/// XmlSerializer creates the object through this parameterless constructor, so any element
		/// missing from the XML keeps the default set here.
		/// </summary>
		public Settings()
		{
			this.nComPort=1;
			// The baud value is stored as a single comma-separated string and is not parsed or
			// checked in this class.
			this.strBaud="115200,n,8,1";
			this.strSaveDirectory="c:";
		}

		private Int16 nComPort;
		public Int16 ComPort
		{
			get
			{
				return nComPort;
			}
			set
			{
				nComPort = value;
			}
		}
		
		private string strBaud;
		public string BaudString
		{
			get
			{
				return this.strBaud;
			}
			set
			{
				this.strBaud=value;
			}
		}

		private string strSaveDirectory;
		public string SaveDirectory
		{
			get
			{
				return this.strSaveDirectory;
			}
			set
			{
				this.strSaveDirectory = value;
			}
		}
	}
}
