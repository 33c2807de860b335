using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ThreeGPP_AISGStack;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPPEngine.Tasks;
using Xunit;

// The stand-in hub on a pty pair (stubs/start-hub.sh) with the engine joined to the other end as
// ASHConfigTool_AISGComm.InitializeAISGTasks joins it. Every notification is recorded.
// The test process opens the pty with Mono's SerialPort, so it runs under stubs/ptyshim.so (.ci/run).
sealed class HubRig : IDisposable
{
    const int Instance = 0;
    public readonly string Port, Log;
    public readonly Task DevMgr;
    readonly int[] pids;
    readonly List<NotificationMessage.NotificationBase> seen = new List<NotificationMessage.NotificationBase>();

    public HubRig(params string[] hubArgs)
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "stubs", "start-hub.sh")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(root, "stubs", "start-hub.sh") + "\" " + string.Join(" ", hubArgs))
        { RedirectStandardOutput = true, UseShellExecute = false };
        using (var p = Process.Start(psi))
        {
            Port = p.StandardOutput.ReadLine();
            string ids = p.StandardOutput.ReadLine();
            Log = p.StandardOutput.ReadLine();
            p.WaitForExit();
            Assert.True(ids != null, "stubs/start-hub.sh failed");
            pids = ids.Split(' ').Select(int.Parse).ToArray();
        }

        foreach (NotificationMessage.NOTIFICATION_ID id in Enum.GetValues(typeof(NotificationMessage.NOTIFICATION_ID)))
            EventLoop.Notification.SubscribeNotificationEvent(id, Record);
        if (EventLoop.GetInstance(Instance) == null)
            new EventLoop(Instance, true);
        Config.COM_Enabled[Instance] = true;
        Config.COM_PORT[Instance] = Port;
        TaskFactory.CreateTask(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, Instance);
        DevMgr = TaskFactory.CreateTask(TaskFactory.TASK_ID.THREEGPP_DEVICE_MANAGER, Instance);
    }

    void Record(object sender, NotificationMessage.NotificationBase msg)
    {
        lock (seen) { seen.Add(msg); Monitor.PulseAll(seen); }
    }

    // The first recorded notification of type T that matches, waiting up to ms for it.
    public T Wait<T>(Func<T, bool> match = null, int ms = 5000) where T : NotificationMessage.NotificationBase
    {
        var end = DateTime.UtcNow.AddMilliseconds(ms);
        lock (seen)
        {
            while (true)
            {
                var hit = seen.OfType<T>().FirstOrDefault(n => match == null || match(n));
                if (hit != null || DateTime.UtcNow >= end) return hit;
                Monitor.Wait(seen, end - DateTime.UtcNow);
            }
        }
    }

    public List<T> All<T>() { lock (seen) return seen.OfType<T>().ToList(); }

    public void Post(ProtocolMessage.ProtocolBase msg)
    {
        DevMgr.TaskQPost(new TaskMessage.Protocol(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, Instance, null, msg));
    }

    // Connect as FindASHGhostDeviceByAddressAssign does; the hub once its production date is read.
    public ThreeGPPASH Connect()
    {
        Post(new ProtocolMessage.AssignAddressWType());
        var done = Wait<NotificationMessage.AssignAddressWType_Complete>();
        Assert.NotNull(done);
        var hub = Assert.IsType<ThreeGPPASH>(done.DeviceObject);
        Assert.NotNull(Wait<NotificationMessage.DeviceGet_ProductionDate>());
        return hub;
    }

    // Sends an ASH message built with the completion callback given to it, as the app's calls
    // do, and waits for that callback; its arguments are returned.
    public ProtocolMessage.InvokeEventArgs Send<M>(Func<ProtocolMessage.InvokeEventDelegate, M> build, out M msg, int ms = 5000)
        where M : ProtocolMessage.ProtocolBase
    {
        var done = new ManualResetEventSlim();
        ProtocolMessage.InvokeEventArgs result = null;
        msg = build((s, a) => { result = a; done.Set(); });
        Post(msg);
        Assert.True(done.Wait(ms), typeof(M).Name + " got no answer");
        return result;
    }

    public void KillHub() { Kill(pids[1]); }

    static void Kill(int pid)
    {
        try { using (var p = Process.GetProcessById(pid)) { p.Kill(); p.WaitForExit(2000); } }
        catch (ArgumentException) { }       // already gone
        catch (InvalidOperationException) { }
    }

    public void Dispose()
    {
        TaskFactory.DisposeTask();
        foreach (NotificationMessage.NOTIFICATION_ID id in Enum.GetValues(typeof(NotificationMessage.NOTIFICATION_ID)))
            EventLoop.Notification.UnsubscribeNotificationEvent(id, Record);
        Kill(pids[1]);
        Kill(pids[0]);
        Directory.Delete(Path.GetDirectoryName(Log), true);
    }
}
