/*
 * Picks the run mode: under the Service Control Manager it hands Service1 to ServiceBase.Run;
 * started from a console it drives the same service by hand, starting it, waiting for Enter, then
 * stopping it.
 */
using System;
using System.ServiceProcess;
using System.Management;

namespace NorvaVo
{
    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        static void Main()
        {
            //Main控制台模式或&&Service服務模式啟動
            //如果是以控制台程式模式啟動的，就模擬服務的OnStart方法
            if (Environment.UserInteractive == true)
            {
                var service = new Service1();
                service.Start(null);
                Console.WriteLine("服務已啟動，請按下 Enter 鍵關閉服務...");
                Console.ReadLine();
                service.Stop();
                Console.WriteLine("服務已關閉");
            }
            else
            {
                ServiceBase.Run(new ServiceBase[]
                {
                    new Service1()
                });
            }


        }
    }
}
