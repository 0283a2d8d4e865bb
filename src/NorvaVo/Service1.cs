/*
 * Hosts the worker as a Windows service. Construction first removes the old BrivelorIapService
 * through IsServiceExisted and logs the outcome; OnStart then launches ThreadWork.DoWork on a new
 * thread and returns, while OnStop only logs. Start and Stop expose the protected handlers so the
 * console mode in Program can call them.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
 
namespace NorvaVo
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// The old BrivelorIapService is removed here, before ServiceBase.Run, in both console and
        /// service mode.
        /// </summary>
        public Service1()
        {
            // 刪除舊的服務
            if (BrivelorEventWrite.IsServiceExisted("BrivelorIapService"))
            {
                Console.WriteLine("BrivelorIapService IsServiceExisted");
                BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "BrivelorIapService IsServiceExisted", EventLogEntryType.Information);
            }
            else
            {
                Console.WriteLine("BrivelorIapService Is Not ServiceExisted");
                BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "BrivelorIapService Is Not ServiceExisted", EventLogEntryType.Information);
            }

            System.Threading.Thread.Sleep(1000);
            Console.WriteLine("Service Constructor...");
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "Service Constructor...", EventLogEntryType.Information);
            InitializeComponent();
        }

        public void Start(string[] args)
        {
            this.OnStart(args);
        }
        public void Stop()
        {
            this.OnStop();
        }
        protected override void OnStart(string[] args)
        {
            Console.WriteLine("Service Start!");
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "Service Start!", EventLogEntryType.Information);

            // A plain Thread is a foreground thread, so it keeps the process alive until DoWork
            // returns; OnStart itself returns right away, as the Service Control Manager expects.
            System.Threading.Thread thr = new System.Threading.Thread(ThreadWork.DoWork);
            thr.Start();

        }

        /// <summary>
        /// Nothing here signals or waits for the worker thread.
        /// </summary>
        protected override void OnStop()
        {
            Console.WriteLine("Service Stop!");
            BrivelorEventWrite.WriteToWindowsEvent("NorvaVo", "Service Stop!", EventLogEntryType.Information);
        }
    }
}
