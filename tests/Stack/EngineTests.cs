/*
 * Exercises the task engine end to end: disposing a task that never ran, dispatching notifications
 * when one handler throws and another thread subscribes mid-dispatch, tracing a device manager's
 * exit, and re-addressing a connected hub. Subscriptions to the shared notification hub are
 * removed in finally blocks so later tests see a clean handler list.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPP_AISGStack.Protocol.ASHMessage;
using ThreeGPPEngine.Tasks;
using Xunit;
using N = ThreeGPPEngine.Tasks.NotificationMessage;

// The task engine: its notification loop, task disposal, the log task and the device table.
// The notification loop and the task table are process-wide, so these run apart from other tests.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

[Collection("engine")]
public class EngineTests
{
    class Idle : Task
    {
        public override void Main() { }
    }

    /// <summary>
    /// Keeps only messages written with the Output category; plain Write and WriteLine calls are
    /// dropped.
    /// </summary>
    class OutputListener : TraceListener
    {
        public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
        public override void Write(string message) { }
        public override void WriteLine(string message) { }
        public override void Write(string message, string category) { if (category == "Output") Lines.Add(message); }
    }

    [Fact]
    public void TaskNeverStartedDisposes()
    {
        // Dispose must return without Start ever having been called.
        new Idle().Dispose();
    }

    [Fact]
    public void HandlerMaySubscribeFromAnotherThreadAndThrowWithoutStoppingTheLoop()
    {
        // Loop 0 is created only when no earlier test has made it, since the instance is
        // process-wide.
        if (EventLoop.GetInstance(0) == null)
            new EventLoop(0, true);
        var printed = new BlockingCollection<string>();
        bool subscribedMeanwhile = false;
        EventLoop.NotificationEventDelegate record = (s, m) => printed.Add(((N.REPLOnPrint)m).OutStream);
        EventLoop.NotificationEventDelegate fails = (s, m) =>
        {
            // as the UI thread subscribes while a handler waits on it
            var ui = new Thread(() => EventLoop.Notification.SubscribeNotificationEvent(N.NOTIFICATION_ID.MUTEX_RELEASED, record));
            ui.Start();
            // Join returning true within two seconds shows that subscribing did not block behind
            // the handler still running on the loop.
            subscribedMeanwhile = ui.Join(2000);
            throw new InvalidOperationException("handler fault");
        };
        // fails is subscribed ahead of record, so record receiving each message shows the
        // exception did not stop delivery to later handlers.
        EventLoop.Notification.SubscribeNotificationEvent(N.NOTIFICATION_ID.REPL_ON_PRINT, fails);
        EventLoop.Notification.SubscribeNotificationEvent(N.NOTIFICATION_ID.REPL_ON_PRINT, record);
        try
        {
            EventLoop.Notification.Fire(new N.REPLOnPrint { OutStream = "one" });
            EventLoop.Notification.Fire(new N.REPLOnPrint { OutStream = "two" });
            string first = null, second = null;
            Assert.True(printed.TryTake(out first, 5000) && printed.TryTake(out second, 5000));
            // Both messages arrive in firing order even though the first handler threw on each.
            Assert.Equal("one two", first + " " + second);
            Assert.True(subscribedMeanwhile);
        }
        finally
        {
            EventLoop.Notification.UnsubscribeNotificationEvent(N.NOTIFICATION_ID.REPL_ON_PRINT, fails);
            EventLoop.Notification.UnsubscribeNotificationEvent(N.NOTIFICATION_ID.REPL_ON_PRINT, record);
            EventLoop.Notification.UnsubscribeNotificationEvent(N.NOTIFICATION_ID.MUTEX_RELEASED, record);
        }
    }

    [Fact]
    public void DeviceManagerExitReachesTheOutputTrace()
    {
        var listener = new OutputListener();
        Trace.Listeners.Add(listener);
        try
        {
            var mgr = new ThreeGPPDeviceManager(9);
            mgr.Start();
            // Read before Dispose and formatted as lowercase hex, the form the exit line is
            // checked to contain.
            string thread = "Thread id=" + mgr.ManagedThreadId.ToString("x");
            mgr.Dispose();
            string line;
            // Waits up to five seconds for the Output line produced by the manager's exit.
            Assert.True(listener.Lines.TryTake(out line, 5000));
            Assert.Contains(thread, line);
        }
        finally
        {
            Trace.Listeners.Remove(listener);
        }
    }

    [Fact]
    public void ConnectingAgainToTheSameHubMovesItsEntryToTheNewAddress()
    {
        using (var rig = new HubRig())
        {
            var first = rig.Connect();
            rig.Post(new ProtocolMessage.AssignAddressWType());
            // Waits for the completion whose device object differs from the first connection,
            // meaning the hub's entry was re-created.
            var again = rig.Wait<N.AssignAddressWType_Complete>(n => n.DeviceObject != first);
            Assert.Equal(first.hdlcLink.DeviceID, again.DeviceID);
            // The ID survives while the address changes to 2.
            Assert.Equal(2, ((ThreeGPPASH)again.DeviceObject).hdlcLink.Address);

            GetASHSystemConfigData get;     // routed by its ID to the hub's new address
            rig.Send(cb => new GetASHSystemConfigData(again.DeviceID, cb)
                { GetDataPICode = ASH_SYSTEM_CONFIG_DATA_PI.CURRENT_AISG_PROTOCOL_MODES, ASHSystemData = new object() }, out get);
            Assert.Null(get.GetThreeGPPData());
        }
    }
}
