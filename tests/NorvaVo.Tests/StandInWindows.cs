/*
 * Each test gets its own WINDIR folder and registry state, which the stubs read, so an instance
 * must be built before the code under test runs. Dispose deletes only the folder: registry values
 * stay until the next instance rewrites them. The assembly attribute runs tests one at a time,
 * since WINDIR and the registry belong to the whole process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A stand-in Windows folder (WINDIR) in a temporary folder, with the firmware package of the
/// comment's example (rPID 243C, rVID 4656, FWRev 0001), and a registry with FWIAPSelection and
/// the given plug-and-play devices.
/// </summary>
public class StandInWindows : IDisposable
{
    public const string Package = "04F3_243C_4656_E6080501_00010106_00000000.s2f";
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "norvavo-" + Guid.NewGuid().ToString("N"));

    public StandInWindows(int selection, params string[] hardwareIds)
    {
        Directory.CreateDirectory(IapToolFolder);
        File.WriteAllText(Path.Combine(IapToolFolder, Package), "");
        Environment.SetEnvironmentVariable("WINDIR", Folder);

        Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\Control\BrivelorFP\FwIapSelection")
            .SetValue("FWIAPSelection", selection, RegistryValueKind.DWord);
        // Dropping the Enum tree first removes devices left by an earlier test; false makes a
        // missing tree no error.
        Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum", false);
        for (int i = 0; i < hardwareIds.Length; i++)
        {
            // Each device goes under its text before the first & plus its index:
            // USB\VID_4656&PID_243C&REV_0001 at index 0 becomes Enum\USB\VID_4656\0, which the
            // Management stub's walk reads as enumerator USB, device VID_4656 and instance 0.
            Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareIds[i].Split('&')[0] + @"\" + i)
                .SetValue("HardwareID", new[] { hardwareIds[i] }, RegistryValueKind.MultiString);
        }
    }

    public string IapToolFolder
    {
        get { return Path.Combine(Folder, "Firmware", "Brirarel", "IapTool"); }
    }

    public string ServiceFile(string name)
    {
        return Path.Combine(Folder, "services", name);
    }

    public static int EventCount(string message)
    {
        // Counts over the whole Application log, so entries from earlier tests are included.
        return new EventLog("Application").Entries.Cast<EventLogEntry>()
            .Count(e => e.Source == "NorvaVo" && e.Message == message);
    }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
    }
}
