/*
 * Holds identity data for USB serial devices: Ed3DeviceInfo fills its address and product text by
 * parsing a bracketed device string, and SilLabsUsbInfo carries VID/PID, serial, product,
 * interface status and COM port number. SilLabsUsbInfo starts with a not-found status and port -1
 * until its setters are called.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;


namespace IxdaVo.ED3_SiliconLabsUsb {
   // Define utility classes for supporting Ed3

   public class Ed3DeviceInfo {
      private string strAddress;
      private string strProductString;

      public string Address {
         set { strAddress = value; }
         get { return strAddress; }
      }
      public string ProductString {
         set { strProductString = value; }
         get { return strProductString; }
      }

      public override string ToString() {
         return strProductString + " '" + strAddress + "' ";
      }

      public Ed3DeviceInfo() {
         strAddress = "";
         strProductString = "";
      }


      // Address/ProductString returned from Device String Data
      internal void DecodeDeviceString(String strCmd) {

         String[] sarrCmdData = null;
         char[] delimiterChars = new char[] { ']','[' };

         // Splitting on both brackets leaves empty tokens between them, so
         // "[AB][123456789012][Name]" gives "", "AB", "", "123456789012", "", "Name", "", and
         // index 5 holds "Name".
         sarrCmdData = strCmd.Split(delimiterChars);
         foreach (String token in sarrCmdData) {
            // The first 12-character token becomes the address, and the product is always read
            // from index 5 whatever position the address had; with no such token both properties
            // keep their earlier values.
            if (token.Length == 12) {
               Address = token;
               ProductString = sarrCmdData[5];
               return;
            }
         }
      }

   }

   public class SilLabsUsbInfo {

      private string strVid_Pid;
      private string strProductString;
      private string strSerialNoString;
      private int nInterfaceStatus;
      private int nPortNum;

      // VID = Vendor ID, PID = Product ID, String3 = SerialNo, String4 = ProductName
      public string Vid_Pid {
         set { strVid_Pid = value; }
         get { return strVid_Pid; }
      }
      public string ProductString {
         set { strProductString = value; }
         get { return strProductString; }
      }
      public string SerialNoString {
         set { strSerialNoString = value; }
         get { return strSerialNoString; }
      }
      public int InterfaceStatus {
         set { nInterfaceStatus = value; }
         get { return nInterfaceStatus; }
      }
      public int PortNum {
         set { nPortNum = value; }
         get { return nPortNum; }
      }

      public override string ToString() {
         // With the default port of -1 this prints "COM-1".
         return strVid_Pid + " '" + strSerialNoString + "' " + "COM" + nPortNum;
      }

      public SilLabsUsbInfo() {
         strVid_Pid = "";
         strProductString = "";
         strSerialNoString = "";
         nInterfaceStatus = SilLabsUsbChipWrap.CP210x_DEVICE_NOT_FOUND;
         nPortNum = -1;
      }
   }
}
