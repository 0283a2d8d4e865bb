using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

public class ThreadWorkTests
{
    /// <summary>
    /// OlderUsb has REV_0000, below the package's FWRev 0001; SameUsb matches it; Hid carries a PID
    /// other than the package's.
    /// </summary>
    const string OlderUsb = @"USB\VID_4656&PID_243C&REV_0000";
    const string SameUsb = @"USB\VID_4656&PID_243C&REV_0001";
    const string Hid = @"HID\VID_4656&PID_0910";

    [Fact]
    public void PackageNameAndIniGiveTheValuesTheCodeReads()
    {
        using (StandInWindows windows = new StandInWindows(1))
        {
            ThreadWork.Get_s2f_Info();
            // rPID and rVID are the second and third fields of Package, read as hex.
            Assert.Equal(new ushort[] { 0x243C, 0x4656, 0x0001 }, new[] { ThreadWork.rPID, ThreadWork.rVID, ThreadWork.rFWRev });

            string iap = Path.Combine(windows.Folder, "Firmware", "Brirarel", "Iap");
            Directory.CreateDirectory(iap);
            File.WriteAllLines(Path.Combine(iap, "BrivelorIapService.ini"), new[] { "[Device]", "VID=0x04F3", "PID=0x0C1A" });
            ThreadWork.Get_ini_Info();
            // The ini's VID and PID then replace rVID and rPID, with the 0x prefix read as hex.
            Assert.Equal(new ushort[] { 0x04F3, 0x0C1A }, new[] { ThreadWork.rVID, ThreadWork.rPID });
        }
    }

    [Theory]
    [InlineData(1, 1, new[] { OlderUsb })]
    [InlineData(1, 0, new[] { SameUsb })]
    [InlineData(0, 2, new[] { Hid })]
    [InlineData(2, 1, new[] { Hid, OlderUsb })]
    public void IsBrivelorFPExistAnswersBySelectionAndDevice(int selection, int expected, string[] devices)
    {
        using (new StandInWindows(selection, devices))
        {
            // Sets the static values IsBrivelorFPExist compares against; without this call they
            // would keep whatever an earlier test left.
            ThreadWork.Get_s2f_Info();
            Assert.Equal(expected, ThreadWork.IsBrivelorFPExist());
        }
    }

    [Fact]
    public void BadPackageNamesAndAMissingSelectionFindNothingWithoutThrowing()
    {
        using (StandInWindows windows = new StandInWindows(1, OlderUsb))
        {
            // Names that do not split into the expected fields must be skipped, leaving the values
            // parsed from Package.
            File.WriteAllText(Path.Combine(windows.IapToolFolder, "IapTool.s2f"), "");
            File.WriteAllText(Path.Combine(windows.IapToolFolder, "Package_for_the_sensor_X.s2f"), "");
            ThreadWork.Get_s2f_Info();
            Assert.Equal(new ushort[] { 0x243C, 0x4656, 0x0001 }, new[] { ThreadWork.rPID, ThreadWork.rVID, ThreadWork.rFWRev });

            string keyName = @"System\CurrentControlSet\Control\BrivelorFP\FwIapSelection";
            // A string in place of the DWord value, and then no key at all, must both give 0
            // rather than throw.
            Registry.LocalMachine.CreateSubKey(keyName).SetValue("FWIAPSelection", "1");
            Assert.Equal(0, ThreadWork.IsBrivelorFPExist());
            Registry.LocalMachine.DeleteSubKey(keyName);
            Assert.Equal(0, ThreadWork.IsBrivelorFPExist());

            // With the IapTool folder gone, Get_s2f_Info must still return; reaching the end of
            // the test is the check.
            Directory.Delete(windows.IapToolFolder, true);
            ThreadWork.Get_s2f_Info();
        }
    }

    [Theory]
    [InlineData(OlderUsb, true)]
    [InlineData(SameUsb, false)]
    public void DoWorkLaunchesIapToolOnlyForAnOutdatedDevice(string device, bool launched)
    {
        using (StandInWindows windows = new StandInWindows(1, device))
        {
            File.Copy("IapTool.exe", Path.Combine(windows.IapToolFolder, "IapTool.exe"));
            string log = Path.Combine(windows.IapToolFolder, "IapTool.log");

            ThreadWork.DoWork();

            // The outdated case waits up to 30 seconds for the log; the up-to-date case checks
            // once, with a zero timeout.
            Assert.Equal(launched, SpinWait.SpinUntil(() => File.Exists(log), launched ? 30000 : 0));
        }
    }
}
