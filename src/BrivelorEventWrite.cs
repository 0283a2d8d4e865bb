/*
 * Writes status lines to the Windows Application event log and removes an installed service by
 * name. IsServiceExisted scans the local services through ServiceController, logs each step under
 * the NorvaVo source, and for a service that is running, start-pending or pause-pending calls
 * UnInstallService. UnInstallService goes to the Service Control Manager through the advapi32
 * imports: it opens the manager, opens the service with delete access, asks for deletion, and
 * closes both handles. Every log entry passes through WriteToWindowsEvent, which registers the
 * source on first use.
 */
using System;
using System.Diagnostics;   // EventLog is in this namespace
using System.Diagnostics.Eventing; 
using System.ServiceProcess;
using System.Runtime.InteropServices;

public class BrivelorEventWrite
{
    /// <summary>
    /// Returns a manager handle, or IntPtr.Zero when access is refused; each handle obtained must
    /// go back through CloseServiceHandle.
    /// </summary>
    [DllImport("advapi32.dll")]
    public static extern IntPtr OpenSCManager(String lpMachineName, String lpSCDB, int scParameter);

    [DllImport("advapi32.dll")]
    public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
                                              int dwDesiredAccess, int dwServiceType, int dwStartType,
                                              int dwErrorControl, string lpPathName, string lpLoadOrderGroup,
                                              int lpdwTagId, string lpDependencies, string lpServiceStartName,
                                              string lpPassword);

    [DllImport("advapi32.dll")]
    public static extern void CloseServiceHandle(IntPtr SCHANDLE);

    [DllImport("advapi32.dll")]
    public static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);

    /// <summary>
    /// UnInstallService passes an access mask as the third argument here; a zero return means the
    /// service was not opened.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true)]
    public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);

    /// <summary>
    /// Nonzero means the service was marked for deletion; Windows removes it once every handle to
    /// it is closed and it is no longer running.
    /// </summary>
    [DllImport("advapi32.dll")]
    public static extern int DeleteService(IntPtr SVHANDLE);

    [DllImport("kernel32.dll")]
    public static extern int GetLastError();
    /// <summary>
    /// Registering a new source needs administrative rights; once the source exists, later calls go
    /// straight to writing. A fresh EventLog is opened and closed on every call, so no handle is
    /// kept between entries.
    /// </summary>
    static public void WriteToWindowsEvent(string aSource, string aMessage, EventLogEntryType EventType)
    {
        String cLog = "Application";

        if (!EventLog.SourceExists(aSource))
        {
            EventLog.CreateEventSource(aSource, cLog);
        }

        EventLog ELog = new EventLog(cLog);
        ELog.Source = aSource;
        ELog.WriteEntry(aMessage, EventType);
        ELog.Close();
        Console.WriteLine("EventLogEntryType {0} ...", EventType);
    }
    /// <summary>
    /// Returns true as soon as a service whose name matches exactly, case included, is found, and
    /// false when none does; the result says nothing about whether removal was tried or worked. For
    /// example a BrivelorIapService in Running logs its name and state, is deleted, then logs
    /// UnInstallService; the same service in Stopped only has its state logged.
    /// </summary>
    public static bool IsServiceExisted(string serviceName)
    {
        ServiceController[] services = ServiceController.GetServices();
        foreach (ServiceController scTemp in services)
        {
            if (scTemp.ServiceName == serviceName)
            {
                Console.WriteLine("serviceName: {0}", serviceName);
                WriteToWindowsEvent("NorvaVo", String.Format("serviceName : {0}", serviceName), EventLogEntryType.Warning);
                if ((scTemp.Status == ServiceControllerStatus.Running) ||
                    (scTemp.Status == ServiceControllerStatus.PausePending) ||
                    (scTemp.Status == ServiceControllerStatus.StartPending))
                {
                    if (scTemp.Status == ServiceControllerStatus.Running)
                    {
                        WriteToWindowsEvent("NorvaVo", "ServiceControllerStatus.Running", EventLogEntryType.Warning);
                    }
                    if (scTemp.Status == ServiceControllerStatus.PausePending)
                    {
                        WriteToWindowsEvent("NorvaVo", "ServiceControllerStatus.PausePendin", EventLogEntryType.Warning);
                    }
                    if (scTemp.Status == ServiceControllerStatus.StartPending)
                    {
                        WriteToWindowsEvent("NorvaVo", "ServiceControllerStatus.StartPending", EventLogEntryType.Warning);
                    }
                    // uninstall service
                    if (UnInstallService(scTemp.ServiceName))
                    {
                        Console.WriteLine("UnInstallService");
                        WriteToWindowsEvent("NorvaVo", "UnInstallService", EventLogEntryType.Warning);
                    }
                }
                else
                {
                    // Stopped and stop-pending services are only logged, never removed.
                    if ((scTemp.Status == ServiceControllerStatus.Stopped) ||
                        (scTemp.Status == ServiceControllerStatus.StopPending))
                    {
                        if (scTemp.Status == ServiceControllerStatus.Stopped)
                        {
                            WriteToWindowsEvent("NorvaVo", "ServiceControllerStatus.Stopped", EventLogEntryType.Warning);
                        }
                        if (scTemp.Status == ServiceControllerStatus.StopPending)
                        {
                            WriteToWindowsEvent("NorvaVo", "ServiceControllerStatus.StopPending", EventLogEntryType.Warning);
                        }
                    }
                    else
                    {
                        // Paused and continue-pending services end up here; neither leads to
                        // removal.
                        if (scTemp.Status == ServiceControllerStatus.Paused)
                        {
                            WriteToWindowsEvent("NorvaVo", "ServiceControllerStatus.Paused", EventLogEntryType.Warning);
                        }
                        if (scTemp.Status == ServiceControllerStatus.Stopped)
                        {
                            WriteToWindowsEvent("NorvaVo", "ServiceControllerStatus.Stopped", EventLogEntryType.Warning);
                        }
                    }
                }

                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Returns true only when DeleteService succeeds, and false when the manager or the service
    /// cannot be opened or deletion fails; every path closes the handles it opened.
    /// </summary>
    static public bool UnInstallService(string svcName)
    {
        // Standard Win32 access right values: GENERIC_WRITE on the manager here, DELETE on the
        // service below.
        int GENERIC_WRITE = 0x40000000;
        IntPtr sc_handle = OpenSCManager(null, null, GENERIC_WRITE);

        if (sc_handle != IntPtr.Zero)
        {
            int DELETE = 0x10000;
            IntPtr svc_handle = OpenService(sc_handle, svcName, DELETE);

            if (svc_handle != IntPtr.Zero)
            {
                int deleted = DeleteService(svc_handle);
                if (deleted != 0)
                {
                    // Logs the nonzero result in hex, so a return of 1 reads "i  : 1 ->
                    // (succeed)".
                    WriteToWindowsEvent("NorvaVo", String.Format("i  : {0:X} -> (succeed)", deleted), EventLogEntryType.Warning);

                    CloseServiceHandle(sc_handle);
                    CloseServiceHandle(svc_handle);
                    return true;
                }
                else
                {
                    WriteToWindowsEvent("NorvaVo", "DeleteService is NULL", EventLogEntryType.Warning);
                    CloseServiceHandle(sc_handle);
                    CloseServiceHandle(svc_handle);
                    return false;
                }
            }
            else
            {
                CloseServiceHandle(sc_handle);
                return false;
            }
        }
        else
            return false;
    }

}
