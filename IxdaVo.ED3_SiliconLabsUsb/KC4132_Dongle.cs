/*
 * Finds attached CP210x USB devices whose device product string starts with "ED3" and returns one
 * COM port number for them. FindEd3Dongle calls GetDeviceData, which enumerates devices through
 * SilLabsUsbChipWrap, opens each one to read its product string, and asks GetEd3DongleComPort to
 * read the port from the registry. With no match the user is told and 0 is returned. With several
 * matches a FormConnections dialog lets the user pick. With exactly one, its port is used
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;
namespace IxdaVo.ED3_SiliconLabsUsb
{
    /// <summary>
    /// Silicon Labs Usb hardware
    /// Finds the ED3 Dongle among the attached CP210x devices and returns its COM port
    /// </summary>
    public class KC4132_Dongle
    {
        /// <summary>
        /// Last port chosen by FindEd3Dongle; it is kept between calls, so a cancelled selection
        /// dialog returns the previous value.
        /// </summary>
        int nComPort;
        List<SilLabsUsbInfo> Ed3Interfaces = new List<SilLabsUsbInfo>();
        public KC4132_Dongle()
        {

        }

        /// <summary>
        /// Should not return 0 unless no dongle attached or drivers not loaded
        /// </summary>
        /// <returns></returns>
        public int FindEd3Dongle()
        {

            Ed3Interfaces = GetDeviceData();
            if (Ed3Interfaces.Count == 0)
            {
                nComPort = 0;
                MessageBox.Show("No ED3 Dongle Found", "ED3 " + "Bluetooth Dongle", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            else if (Ed3Interfaces.Count > 1)
            {
                FormConnections frm = new FormConnections();
                frm.InterfaceList = Ed3Interfaces;
                // If the dialog is not confirmed, nComPort is left unchanged.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    nComPort = frm.ComPort();
                }
                frm.Dispose();

            }
            else
            {
                nComPort = Ed3Interfaces[0].PortNum;
            }

            return nComPort;
        }


        private List<SilLabsUsbInfo> GetDeviceData()
        {
            int status = SilLabsUsbChipWrap.CP210x_DEVICE_NOT_FOUND;
            IntPtr deviceHandle = System.IntPtr.Zero;
            UInt32 numDevices = 0;
            List<SilLabsUsbInfo> TempList = new List<SilLabsUsbInfo>();
            // These buffers are reused for every device in the loop below, sized by the wrapper's
            // length constants.
            System.Text.StringBuilder productString = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_DEVICE_STRLEN);
            System.Text.StringBuilder deviceString = new StringBuilder(SilLabsUsbChipWrap.CP210x_MAX_SERIAL_STRLEN);
            byte returnLength = 0;
            try
            {
                status = SilLabsUsbChipWrap.getNumDevices(ref numDevices);
                if (status == SilLabsUsbChipWrap.CP210x_SUCCESS && numDevices > 0)
                {
                    // Each device index from 0 to numDevices-1 is probed separately; a device that
                    // fails any step is just left out of the result.
                    for (int i = 0; i < (int)numDevices; i++)  // Device interface PER LOOP
                    {
                        SilLabsUsbInfo usbInfo = new SilLabsUsbInfo();

                        status = SilLabsUsbChipWrap.getProductString((uint)i, productString, SilLabsUsbChipWrap.CP210x_RETURN_FULL_PATH);
                        if (status == SilLabsUsbChipWrap.CP210x_SUCCESS)
                        {

                            char[] SplitChar = { '#' };
                            string[] split = null;
                            // The full path is split on '#', with field 1 taken as VID/PID and
                            // field 2 as serial. For example, "x#VID_PID#SER#y" gives Vid_Pid
                            // "VID_PID" and serial "SER".
                            split = productString.ToString().Split(SplitChar);
                            usbInfo.SerialNoString = split[2];
                            usbInfo.Vid_Pid = split[1];
                            try
                            {
                                // The finally block closes the handle after each device is tried,
                                // whether the open or the read succeeded or threw.
                                status = SilLabsUsbChipWrap.open((uint)i, ref deviceHandle);
                                if (status == SilLabsUsbChipWrap.CP210x_SUCCESS)
                                {
                                    status = SilLabsUsbChipWrap.getDeviceProductString(deviceHandle, deviceString, ref returnLength, true);
                                    // Only devices whose product string begins with "ED3" are
                                    // looked up in the registry.
                                    if (status == SilLabsUsbChipWrap.CP210x_SUCCESS && deviceString.ToString().StartsWith("ED3"))
                                    {

                                        int nComPort = -1;
                                        nComPort = GetEd3DongleComPort(usbInfo.Vid_Pid,usbInfo.SerialNoString);
                                        // -1 means no usable port number was parsed, so the device
                                        // is not added. An exception from the lookup is swallowed
                                        // by the inner catch, which also skips the device.
                                        if (nComPort != -1)
                                        {
                                            usbInfo.ProductString = productString.ToString();
                                            usbInfo.InterfaceStatus= status; 
                                            usbInfo.PortNum = nComPort;
                                            TempList.Add(usbInfo);
                                        }
                                    }

                                }
                            }
                            catch
                            { }
                            finally
                            { SilLabsUsbChipWrap.close(deviceHandle); }
                        }
                    }
                }
            }
            catch
            {
            }

            return TempList;
        }

       
        //registry entries
        //device parameters
        //HKEY_LOCAL_MACHINE\System\CurrentControlSet\Enum\USB\<VID_PID>\<serial>\Device Parameters

        private int GetEd3DongleComPort(string vid_pid, string serial)
        {
            int nComPort = -1;
            RegistryKey rk = Registry.LocalMachine;
            RegistryKey rk1 = rk.OpenSubKey("System");
            RegistryKey rk2 = rk1.OpenSubKey("CurrentControlSet\\Enum\\USB\\");
            // The key path is built from the VID/PID and serial fields taken from the device path.
            string strPath = vid_pid+"\\\\" +serial+ "\\\\Device Parameters\\\\"; ;
            RegistryKey rk3 = rk2.OpenSubKey(strPath);
            string PortName = (string)rk3.GetValue("PortName");
            rk3.Close();
            rk2.Close();
            rk1.Close();
            // A PortName such as "COM7" becomes "7" and parses to 7. A value that does not parse
            // after "COM" is removed yields -1.
            PortName = PortName.Replace("COM", "");
            try
            {
                nComPort=int.Parse(PortName);
            }catch
            {
                nComPort = -1;
            }

           return nComPort;
        }
    }
}
