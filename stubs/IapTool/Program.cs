// Stand-in for the firmware updater IapTool.exe that DoWork launches: it only says that it started
// and where, and appends a line to IapTool.log in its working folder.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        string line = String.Format("IapTool stand-in started at {0:s} in {1}", DateTime.Now, Environment.CurrentDirectory);
        Console.WriteLine(line);
        File.AppendAllText("IapTool.log", line + Environment.NewLine);
    }
}
