using System.IO;
using System.Threading;
using NorvaVo;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void ConstructorRemovesTheOldServiceOnlyWhileItRuns()
    {
        using (StandInWindows windows = new StandInWindows(1))
        {
            Assert.False(BrivelorEventWrite.IsServiceExisted("BrivelorIapService"));

            string old = windows.ServiceFile("BrivelorIapService");
            Directory.CreateDirectory(Path.GetDirectoryName(old));
            // A record needs only a Status line for the stub's ServiceController to read its
            // status; a Stopped one must survive the constructor.
            File.WriteAllText(old, "Status=Stopped\n");
            new Service1();
            Assert.True(File.Exists(old));

            File.WriteAllText(old, "Status=Running\n");
            new Service1();
            Assert.False(File.Exists(old));
        }
    }

    [Fact]
    public void StartAndStopWriteToTheEventLog()
    {
        using (new StandInWindows(1))
        {
            // The constructor writes first, so the event log exists for the counts below.
            Service1 service = new Service1();
            int started = StandInWindows.EventCount("Service Start!");
            int stopped = StandInWindows.EventCount("Service Stop!");
            int checkedDevices = StandInWindows.EventCount("ret: 0");

            service.Start(null);
            Assert.Equal(started + 1, StandInWindows.EventCount("Service Start!"));
            // Start runs DoWork on its own thread: wait for its device check to end.
            Assert.True(SpinWait.SpinUntil(() => StandInWindows.EventCount("ret: 0") > checkedDevices, 30000));

            service.Stop();
            Assert.Equal(stopped + 1, StandInWindows.EventCount("Service Stop!"));
        }
    }
}
