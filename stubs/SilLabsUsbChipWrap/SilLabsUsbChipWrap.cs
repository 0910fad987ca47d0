// Stand-in for the wrapper over the USB serial chip maker's manufacturing library, which cannot be
// had here. It reports one ED3 dongle for each COM number in the ED3_DONGLES setting (for example
// "7" or "7,9") and, as the chip's driver would, writes each dongle's PortName under
// HKLM\System\CurrentControlSet\Enum\USB\<vid_pid>\<serial>\Device Parameters, where the project's
// own lookup reads it (Mono keeps that registry under MONO_REGISTRY_PATH). The constant values are
// this stand-in's own.
using System;
using System.Text;
using Microsoft.Win32;

namespace IxdaVo.ED3_SiliconLabsUsb
{
	public class SilLabsUsbChipWrap
	{
		public const int CP210x_SUCCESS = 1;
		public const int CP210x_DEVICE_NOT_FOUND = 2;
		public const int CP210x_MAX_DEVICE_STRLEN = 300;
		public const int CP210x_MAX_SERIAL_STRLEN = 100;
		public const int CP210x_RETURN_FULL_PATH = 3;

		private const string strVidPid = "vid_0ed3&pid_0d01";

		private static string[] GetDongles()
		{
			string strList = Environment.GetEnvironmentVariable("ED3_DONGLES");
			if ((strList == null) || (strList.Trim().Length == 0))
			{
				return new string[0];
			}
			return strList.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static string SerialOf(uint nDevice)
		{
			return "ED3D" + nDevice.ToString("D4");
		}

		public static int getNumDevices(ref uint numDevices)
		{
			string[] strDongles = GetDongles();
			// Written through the same key path as the project's lookup reads it: Mono's registry keeps
			// each spelling of a path as a key of its own until it is saved.
			RegistryKey rkUsb = Registry.LocalMachine.CreateSubKey("System").CreateSubKey("CurrentControlSet\\Enum\\USB\\");
			for (uint i = 0; i < strDongles.Length; i++)
			{
				RegistryKey rk = rkUsb.CreateSubKey(strVidPid + "\\\\" + SerialOf(i) + "\\\\Device Parameters\\\\");
				rk.SetValue("PortName", "COM" + strDongles[i].Trim());
			}
			numDevices = (uint)strDongles.Length;
			return CP210x_SUCCESS;
		}

		public static int getProductString(uint deviceNum, StringBuilder productString, uint options)
		{
			if (deviceNum >= GetDongles().Length)
			{
				return CP210x_DEVICE_NOT_FOUND;
			}
			productString.Length = 0;
			if (options == CP210x_RETURN_FULL_PATH)
			{
				productString.Append("\\\\?\\usb#" + strVidPid + "#" + SerialOf(deviceNum) + "#{0ed30000-0000-0000-0000-000000000001}");
			}
			else
			{
				productString.Append(SerialOf(deviceNum));
			}
			return CP210x_SUCCESS;
		}

		public static int open(uint deviceNum, ref IntPtr handle)
		{
			if (deviceNum >= GetDongles().Length)
			{
				return CP210x_DEVICE_NOT_FOUND;
			}
			handle = new IntPtr(deviceNum + 1);
			return CP210x_SUCCESS;
		}

		public static int close(IntPtr handle)
		{
			return CP210x_SUCCESS;
		}

		public static int getDeviceProductString(IntPtr handle, StringBuilder product, ref byte length, bool convertToAscii)
		{
			if (handle == IntPtr.Zero)
			{
				return CP210x_DEVICE_NOT_FOUND;
			}
			product.Length = 0;
			product.Append("ED3 Bluetooth Dongle");
			length = (byte)product.Length;
			return CP210x_SUCCESS;
		}
	}
}
