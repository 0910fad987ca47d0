// Stand-in for the ED3 dosimeter and, with --dongle, the USB/Bluetooth dongle in front of it. It
// speaks the ED3 serial protocol on its standard input and output (CR-ended ASCII lines with
// checksums) from its own state, and is meant to run behind socat, which links a pseudo-terminal
// as COM<n> (see the README):
//   socat pty,raw,echo=0,link=COM7 EXEC:"mono bin/Ed3Simulator.exe --hold COM7 [options]"
// Options:
//   --hold <path>      keep the pty's slave end open so that the port can be closed and reopened
//   --serial <nnnn>    serial number (1234)          --sample <s>   sample time in seconds (1)
//   --detectors <n>    0, 1 or 2 probes (2; 0 gives the "no probes" calibration)
//   --dongle           a dongle in command mode, not paired, in front of the ED3
//   --paired           a dongle already paired with the ED3 and in bypass mode
//                      (with --dongle: paired, but in command mode until AT Reset)
//   --address <12>     the ED3's Bluetooth address (00ED30001234)
//   --silent           the ED3 never answers (a dongle in front of it still does)
//   --bad-checksum     ED3 replies carry a wrong checksum
//   --stall-after <n>  stop the data frames after n frames, still answering commands
//   --drop-after <n>   after n frames send "-> ConnectionDown" and stop
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Ed3Simulator
{
	class Program
	{
		static Stream sOut;
		static readonly object oLock = new object();
		static string strSerial = "1234", strAddress = "00ED30001234";
		static int nDetectors = 2, nStallAfter = -1, nDropAfter = -1;
		static bool bSilent, bBadChecksum, bDongle, bBypass = true, bConnected = true, bVerbose;
		static string strAutoConnect = "";
		static string strCal, strSetup;
		static TimeSpan tsClockOffset = TimeSpan.Zero;
		static Timer timerFrames;
		static int nFrames;
		static readonly Random rnd = new Random();

		static void Main(string[] args)
		{
			int nSample = 1;
			FileStream fsHold = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--hold": fsHold = Hold(args[++i]); break;
					case "--serial": strSerial = args[++i]; break;
					case "--sample": nSample = int.Parse(args[++i]); break;
					case "--detectors": nDetectors = int.Parse(args[++i]); break;
					case "--address": strAddress = args[++i]; break;
					case "--dongle": bDongle = true; bBypass = false; break;
					case "--paired": bDongle = true; strAutoConnect = strAddress; break;
					case "--silent": bSilent = true; break;
					case "--bad-checksum": bBadChecksum = true; break;
					case "--stall-after": nStallAfter = int.Parse(args[++i]); break;
					case "--drop-after": nDropAfter = int.Parse(args[++i]); break;
					default: Console.Error.WriteLine("Ed3Simulator: unknown option " + args[i]); return;
				}
			}
			if (strAutoConnect != "")
			{
				strAutoConnect = strAddress;
			}
			bConnected = bBypass;
			string strTypes = (nDetectors > 0 ? "01" : "00") + "0300" + (nDetectors > 1 ? "02" : "00") + "0128";
			strCal = Block(strSerial.PadLeft(4, '0') + "VER.1.1" + "ED3-A" + "0000" + " $Sv/h     $Sv  " + nDetectors.ToString("D3") + "0000"
				+ strTypes + "003200003200003200003200" + "20260101" + "20270101");
			strSetup = Block("ED3 simulator".PadRight(64) + nSample.ToString("D4") + "0100000" + "0001000" + "9999999" + "0999999"
				+ "60" + "30" + "00" + "05" + "05" + "7" + "1111000111101");

			sOut = Console.OpenStandardOutput();
			Stream sIn = Console.OpenStandardInput();
			byte[] buf = new byte[512];
			StringBuilder sbLine = new StringBuilder();
			int n;
			while ((n = sIn.Read(buf, 0, buf.Length)) > 0)
			{
				foreach (char c in Encoding.ASCII.GetString(buf, 0, n))
				{
					if (c == '\r')
					{
						if (sbLine.Length > 0)
						{
							Receive(sbLine.ToString());
						}
						sbLine.Length = 0;
					}
					else if (c != '\n' && c != '\0')
					{
						sbLine.Append(c);
					}
				}
			}
			GC.KeepAlive(fsHold);
		}

		static FileStream Hold(string strPath)
		{
			for (int i = 0; i < 50 && !File.Exists(strPath); i++)
			{
				Thread.Sleep(100);
			}
			return new FileStream(strPath, FileMode.Open, FileAccess.Read);
		}

		// Sum of the character codes, mod 65536, in 4 upper-case hex digits.
		static string CheckSum(string strText)
		{
			int nSum = 0;
			foreach (char c in strText)
			{
				nSum += c;
			}
			return (nSum & 0xFFFF).ToString("X4");
		}

		static string Block(string strBody)
		{
			return strBody.Length.ToString("D3") + CheckSum(strBody) + strBody;
		}

		static bool ValidBlock(string strBlock, int nBody)
		{
			return strBlock.Length == nBody + 7 && strBlock.Substring(0, 3) == nBody.ToString("D3")
				&& strBlock.Substring(3, 4) == CheckSum(strBlock.Substring(7));
		}

		static void Send(string strLine)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(strLine + "\r");
			lock (oLock)
			{
				sOut.Write(bytes, 0, bytes.Length);
				sOut.Flush();
			}
		}

		// An ED3 reply: text ending in ':' plus its checksum.
		static void Reply(string strText)
		{
			if (!bBypass || bSilent)
			{
				return;
			}
			string strCs = CheckSum(strText);
			if (bBadChecksum)
			{
				strCs = ((Convert.ToInt32(strCs, 16) + 1) & 0xFFFF).ToString("X4");
			}
			Send(strText + strCs);
		}

		static void Later(int nMs, params string[] strLines)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				Thread.Sleep(nMs);
				foreach (string s in strLines)
				{
					Send(s);
				}
			});
		}

		static void Receive(string strLine)
		{
			if (!bDongle || bBypass)
			{
				if (bDongle && strLine == "~~~~~1")
				{
					StopFrames();
					bBypass = false;
					Send("-> [CommandMode]");
				}
				else
				{
					Ed3(strLine);
				}
			}
			else
			{
				Dongle(strLine);
			}
		}

		static void Ed3(string strLine)
		{
			int nColon = strLine.LastIndexOf(':');
			if (nColon < 3 || strLine.Length < nColon + 5
				|| strLine.Substring(nColon + 1, 4).ToUpper() != CheckSum(strLine.Substring(0, nColon + 1)))
			{
				return;
			}
			string strData = strLine.Length > 4 && strLine[3] == ',' ? strLine.Substring(4, nColon - 4) : "";
			switch (strLine.Substring(0, 3))
			{
				case "#03": Reply("*03," + strCal + ":"); break;
				case "#04": Reply("*04," + strSetup + ":"); break;
				case "#05":
					if (ValidBlock(strData, 95))
					{
						strCal = strData;
						Reply("*05:");
					}
					break;
				case "#06":
					if (ValidBlock(strData, 120))
					{
						strSetup = strData;
						Reply("*06," + strSetup + ":");
					}
					break;
				case "#07": Reply("*07," + Clock() + ":"); break;
				case "#08":
					DateTime dt;
					if (DateTime.TryParseExact(strData, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out dt))
					{
						tsClockOffset = dt - DateTime.Now;
						Reply("*08," + strData + ":");
					}
					break;
				case "#12": SetDiskLogging("88"); Reply("*12:"); break;
				case "#01": SetDiskLogging("00"); Reply("*01:"); break;
				case "#10":
					Reply("*10:");
					StopFrames();
					nFrames = 0;
					int nMs = int.Parse(strSetup.Substring(71, 4)) * 1000;
					timerFrames = new Timer(SendFrame, null, nMs, nMs);
					break;
				case "#11": StopFrames(); Reply("*11:"); break;
			}
		}

		static string Clock()
		{
			return (DateTime.Now + tsClockOffset).ToString("yyyyMMddHHmmss");
		}

		static void SetDiskLogging(string strOn)
		{
			string strBody = strSetup.Substring(7);
			strSetup = Block(strBody.Substring(0, 100) + strOn + strBody.Substring(102));
		}

		static void StopFrames()
		{
			if (timerFrames != null)
			{
				timerFrames.Dispose();
				timerFrames = null;
			}
		}

		static void SendFrame(object o)
		{
			nFrames++;
			if (nDropAfter >= 0 && nFrames > nDropAfter)
			{
				StopFrames();
				Send("-> ConnectionDown");
				bBypass = !bDongle;
				bConnected = false;
				return;
			}
			if (nStallAfter >= 0 && nFrames > nStallAfter)
			{
				return;
			}
			int nD1 = nDetectors > 0 ? 40 + rnd.Next(20) : 0;
			int nD2 = nDetectors > 1 ? 5 + rnd.Next(10) : 0;
			string strData = strSetup.Substring(71, 4) + Clock() + new string('0', 16) + nD1.ToString("D7") + nD2.ToString("D7");
			Reply("*10," + Block(strData) + ":");
		}

		// The dongle in command mode: AT commands, discovery and pairing.
		static void Dongle(string strLine)
		{
			if (!strLine.StartsWith("AT"))
			{
				Send("-> ErrNoAtPrefix");
				return;
			}
			string strCmd = strLine.Substring(2).Trim();
			if (strCmd == "")
			{
				Send("-> Ok");
			}
			else if (strCmd == "Reset")
			{
				Send("-> [Reset]");
				if (strAutoConnect == "")
				{
					Later(1000, "-> [CommandMode]");
				}
				else if (strAutoConnect == strAddress)
				{
					bConnected = true;
					ThreadPool.QueueUserWorkItem(delegate
					{
						Thread.Sleep(1000);
						bBypass = true;
						Send("-> [BypassMode]");
					});
				}
				else
				{
					Later(1000, "-> ConnectFail", "-> ConnectFail", "-> [EndAutoConnect]");
				}
			}
			else if (strCmd == "ShowSettings")
			{
				Send("-> [Settings]");
				Later(100, "-> AutoConnect " + (strAutoConnect == "" ? "d" : "e " + strAutoConnect + " 1000 5"),
					"-> Verbose " + (bVerbose ? "e" : "d"), "-> [EndSettings]");
			}
			else if (strCmd == "Bypass")
			{
				if (bConnected)
				{
					bBypass = true;
					Send("-> [BypassMode]");
				}
				else
				{
					Send("-> ErrNotConnected");
				}
			}
			else if (strCmd == "AutoConnect d")
			{
				strAutoConnect = "";
				bConnected = false;
				Send("-> AutoConnect Disabled");
			}
			else if (strCmd.StartsWith("AutoConnect e ") && strCmd.Split(' ').Length == 5 && strCmd.Split(' ')[2].Length == 12)
			{
				strAutoConnect = strCmd.Split(' ')[2];
				Send("-> AutoConnect Enabled " + strAutoConnect);
			}
			else if (strCmd == "Verbose e" || strCmd == "Verbose d")
			{
				bVerbose = strCmd.EndsWith("e");
				Send("-> Verbose " + (bVerbose ? "Enabled" : "Disabled"));
			}
			else if (strCmd == "Discovery")
			{
				Send("-> [Discovery]");
				Later(500, "-> Found 1 Device, Reading Info", "-> Device 1 [" + strAddress + "] [RSSI -50dBm] [ED3 S/N " + strSerial + "]",
					"-> [EndDiscovery]");
			}
			else
			{
				Send("-> ErrUnknownCmd");
			}
		}
	}
}
