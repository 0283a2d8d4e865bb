/*
 * Decides whether an attached device needs new firmware and, if so, launches the update tool.
 * DoWork, run once per service start, first calls Get_s2f_Info to take vendor ID, product ID and
 * firmware revision from an .s2f file name under the Windows directory. IsBrivelorFPExist then
 * compares those values with the hardware IDs that WMI reports for every Plug and Play device,
 * filtered by a registry selection of USB, HID or both. A nonzero result makes DoWork start
 * IapTool.exe elevated. Get_ini_Info fills the same VID and PID fields from an ini file instead.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Management;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;

/// <summary>
/// The static rVID, rPID and rFWRev are shared state: they must be filled by Get_s2f_Info before
/// IsBrivelorFPExist compares against them.
/// </summary>
public class ThreadWork
{
    /// <summary>
    /// Fills the buffer with the Windows directory path, for example C:\Windows; count is the
    /// 128-character buffer size.
    /// </summary>
    [DllImport("kernel32")] 
    public static extern void GetWindowsDirectory(StringBuilder WinDir,int count);
    /// <summary>
    /// Written by Get_s2f_Info or Get_ini_Info and read by IsBrivelorFPExist; they are static
    /// fields with no locking.
    /// </summary>
    public static UInt16 rVID;
    public static UInt16 rPID;
    public static UInt16 rFWRev;
    //04F3_243C_4656_E6080501_00010106_00000000.s2f
    public static void Get_s2f_Info()
    {
        StringBuilder iWinDir = new StringBuilder(128);
        GetWindowsDirectory(iWinDir, 128);

        string ExeDirectory = "";
        ExeDirectory = iWinDir + "\\Firmware\\Brirarel\\IapTool";
        Console.WriteLine("ExeDirectory : {0}", ExeDirectory);
        DirectoryInfo WorkFolder = new DirectoryInfo(ExeDirectory);
        // Each matching file overwrites the fields, so with several .s2f files the last one
        // enumerated wins; with none, or no folder, they keep their prior values, 0 on a first run.
        if (!WorkFolder.Exists) return;
        // The pattern matches files in this folder only, not in subfolders.
        foreach (var file in WorkFolder.GetFiles("*.s2f"))
        {
            // Fixed offsets into the name shown above: 5..8 "243C" goes to rPID, 10..13 "4656" to
            // rVID, 24..27 "0001" to rFWRev. A shorter name, or non-hex characters there, skip the file.
            UInt16 PID, VID, FWRev;
            // The length test comes first so the Substring calls never run past the end; with the
            // example name, rVID logs as 4656 and rPID as 243C, hex without a prefix.
            if ((file.Name.Length < 28) ||
                !UInt16.TryParse(file.Name.Substring(5, 4), System.Globalization.NumberStyles.HexNumber, null, out PID) ||
                !UInt16.TryParse(file.Name.Substring(10, 4), System.Globalization.NumberStyles.HexNumber, null, out VID) ||
                !UInt16.TryParse(file.Name.Substring(24, 4), System.Globalization.NumberStyles.HexNumber, null, out FWRev))
            {
                continue;
            }
            rPID = PID;
            rVID = VID;
            rFWRev = FWRev;
            Console.WriteLine("=========start======");
            Console.WriteLine("rVID  : {0:X}", rVID);
            Console.WriteLine("rPID  : {0:X}", rPID);
            Console.WriteLine("FWRev : {0:X}", rFWRev);
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", String.Format("rVID  : {0:X}", rVID), EventLogEntryType.Information);
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", String.Format("rPID  : {0:X}", rPID), EventLogEntryType.Information);
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", String.Format("FWRev : {0:X}", rFWRev), EventLogEntryType.Information);
        }
    }
    /// <summary>
    /// Reads the ini file twice, once for VID=0x and once for PID=0x found anywhere on a line, and
    /// parses the four characters after the prefix as hex, so VID=0x04F3 gives 0x04F3. The last
    /// matching line wins; a field with no matching line keeps its value.
    /// </summary>
    public static void Get_ini_Info()
    {
        StringBuilder iWinDir = new StringBuilder(128);
        GetWindowsDirectory(iWinDir, 128);

        string IniPath = "";
        IniPath = iWinDir + "\\Firmware\\Brirarel\\Iap\\BrivelorIapService.ini";
        // Throws FileNotFoundException when the ini file is absent.
        StreamReader sr = File.OpenText(IniPath);
        string s;
        int i = 0;
        while ((s = sr.ReadLine()) != null)
        {
            i = s.IndexOf("VID=0x");
            if (0 <= i)
            {
                i = i + 6;
                // Substring throws when fewer than four characters follow the prefix, and Parse
                // throws on non-hex ones.
                rVID = UInt16.Parse(s.Substring(i, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
        }
        sr.Close();
        i = 0;
        sr = File.OpenText(IniPath);
        while ((s = sr.ReadLine()) != null)
        {
            i = s.IndexOf("PID=0x");
            if (0 <= i)
            {
                i = i + 6;
                rPID = UInt16.Parse(s.Substring(i, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
        }
        sr.Close();
    }


    /// <summary>
    /// Returns 0 if nothing matches, 1 for a USB device with the package VID/PID and an older REV,
    /// and 2 for a HID device with rVID and PID 0x0910. Without the registry value as a DWORD no
    /// bus is selected, and 0 is returned.
    /// </summary>
    public static int IsBrivelorFPExist()
    {
        // HID matches use this fixed product ID together with rVID, not rPID from the package.
        ushort HID_PID = 0x0910;
        UInt16 Hardware_VID = 0;
        UInt16 Hardware_PID = 0;
        UInt16 Hardware_REV = 0;
        int ret = 0;

        string keyName = @"System\CurrentControlSet\Control\BrivelorFP\FwIapSelection";
        RegistryKey rk = Registry.LocalMachine.OpenSubKey(keyName);
        // A missing key leaves value null; the key handle is closed before the value is used.
        object value = (rk == null) ? null : rk.GetValue("FWIAPSelection");
        if (rk != null) rk.Close();

        int selection = 0;
        // Only a REG_DWORD value arrives as int; for example a DWORD 2 runs both the USB and the
        // HID test on every hardware ID, while a string value gives -1 and neither.
        selection = (value is int) ? (int)value : -1;   //1 is USB, 0 is HID , 2 is USB&HID, -1 none
        Console.WriteLine("FwIapSelection : {0:X}", selection);

        // Queries every Plug and Play entity; each HardwareID holds a string array, or null for
        // devices without one.
        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity");
        ManagementObjectCollection devices = searcher.Get();

        ret = 0;
        foreach (ManagementObject device in devices)
        {
            // The breaks below leave only the inner loop, so this check ends the device scan once
            // a match is set.
            if (ret > 0)
            {
                break;
            }
            string[] hardwareIds = (string[])device.GetPropertyValue("HardwareID");
            if (hardwareIds != null)
            {
                foreach (string s in hardwareIds)
                {
                    if ((selection == 1) || (selection == 2))
                    {
                        if (s.StartsWith("USB"))
                        {
                            // Walks a USB ID left to right: for USB\VID_4656&PID_243C&REV_0001 it
                            // reads VID 0x4656, then searches for PID_ after the VID digits and
                            // REV_ after the PID digits. A missing token moves on to the next ID;
                            // fewer than four hex digits after a token make Substring or Parse
                            // throw.
                            int p1 = s.IndexOf("VID_");
                            if (0 > p1) continue;
                            p1 = p1 + 4;
                            Hardware_VID = UInt16.Parse(s.Substring(p1, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                            p1 = p1 + 4;
                            p1 = s.IndexOf("PID_", p1);
                            if (0 > p1) continue;
                            p1 = p1 + 4;
                            Hardware_PID = UInt16.Parse(s.Substring(p1, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                            p1 = p1 + 4;
                            p1 = s.IndexOf("REV_", p1);
                            if (0 > p1) continue;
                            p1 = p1 + 4;
                            Hardware_REV = UInt16.Parse(s.Substring(p1, 4), System.Globalization.NumberStyles.AllowHexSpecifier);

                            if ((Hardware_VID == rVID) && (Hardware_PID == rPID))
                            {
                                // An update is due only when the package revision is strictly
                                // newer: package 0x0002 over device REV 0x0001 gives 1, while an
                                // equal or older package logs and scanning continues.
                                if (rFWRev > Hardware_REV)
                                {
                                    ret = 1;
                                    break;
                                }
                                else
                                {
                                    Console.WriteLine("version GG");
                                }
                            }
                        }
                    }

                    if ((selection == 0) || (selection == 2))
                    {
                        if (ret == 0)
                        {
                            // HID IDs are checked without a revision, so a VID and PID match alone
                            // gives 2; for example HID\VID_4656&PID_0910 matches when rVID is
                            // 0x4656.
                            if (s.StartsWith("HID"))
                            {
                                int p1 = s.IndexOf("VID_");
                                if (0 <= p1)
                                {
                                    p1 = p1 + 4;
                                    Hardware_VID = UInt16.Parse(s.Substring(p1, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                    p1 = p1 + 4;
                                    p1 = s.IndexOf("PID_", p1);
                                    if (0 <= p1)
                                    {
                                        p1 = p1 + 4;
                                        Hardware_PID = UInt16.Parse(s.Substring(p1, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
                                        if ((Hardware_VID == rVID) && (Hardware_PID == HID_PID))
                                        {
                                            ret = 2;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        Console.WriteLine("ret: {0:X}", ret);
        BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", String.Format("ret: {0:X}", ret), EventLogEntryType.Information);
        return ret;

    }

    /// <summary>
    /// Runs once per service start and ends after at most one launch, with no loop or retry.
    /// Results 1 and 2 both launch the same tool, and Process.Start returns without waiting for it
    /// to exit.
    /// </summary>
    public static void DoWork()
    {
        Console.WriteLine("IAP Working thread...");
        BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "IAP Working thread...", EventLogEntryType.Information);

        Console.WriteLine("Brivelor IAP Writing to event log.");
        BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "Brivelor IAP Writing to event log.", EventLogEntryType.Information);

        Get_s2f_Info();

        if(IsBrivelorFPExist()>0)
        {
            StringBuilder iWinDir = new StringBuilder(128);
            GetWindowsDirectory(iWinDir, 128);

            ProcessStartInfo IapToolInfo = new ProcessStartInfo();
            IapToolInfo.FileName = iWinDir + @"\\Firmware\\Brirarel\\IapTool\\IapTool.exe";
            Console.WriteLine("IapToolInfo.FileName : {0}", IapToolInfo.FileName);
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", String.Format("IapToolInfo.FileName : {0}", IapToolInfo.FileName), EventLogEntryType.Information);
            // The working directory is the tool's own folder, taken from the same path.
            IapToolInfo.WorkingDirectory = Path.GetDirectoryName(iWinDir + @"\\Firmware\\Brirarel\\IapTool\\IapTool.exe");
            IapToolInfo.CreateNoWindow = true;
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", String.Format("@@@@@@@@@@@@@@@{0}", IapToolInfo.WorkingDirectory), EventLogEntryType.Information);
            IapToolInfo.CreateNoWindow = true;
            IapToolInfo.UseShellExecute = true;
            // With UseShellExecute set, the runas verb asks Windows to start the tool elevated;
            // Process.Start throws if the file cannot be launched.
            IapToolInfo.Verb = "runas";
            Process.Start(IapToolInfo);
            Console.WriteLine("Brivelor IAP Service start End ! ");
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "Brivelor IAP Service start End !", EventLogEntryType.Information);
        }

    }
}
