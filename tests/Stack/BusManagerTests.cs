/*
 * Checks that the bus manager answers each posted request with exactly one timeout response
 * carrying the request back, even when its serial port cannot be opened. Also checks that the
 * one-shot timer fires once, can be re-armed, and stays silent after Stop.
 */
using System.Threading;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPPEngine;
using ThreeGPPEngine.Managers;
using ThreeGPPEngine.Tasks;
using Xunit;

public class BusManagerTests
{
    /// <summary>
    /// A task that is never started, used only as the queue the bus manager replies into.
    /// </summary>
    class Inbox : Task
    {
        public override void Main() { }
    }

    [Fact]
    public void PortThatCannotOpenStillAnswersEveryRequestWithTimeout()
    {
        var bus = new ThreeGPPBusManager(7) { CommPortName = "/dev/no-such-aisg-port" };
        bus.Start();
        var inbox = new Inbox();
        try
        {
            // A second round shows the manager keeps serving after the first failed attempt.
            for (int i = 0; i < 2; i++)
            {
                var req = new TaskMessage.ThreeGPP(1, 0, inbox, new HDLCBuf()) { timeout_msec = 190 };
                bus.TaskQPost(req);

                var resp = Assert.IsType<TaskMessage.MessageResponse>(inbox.TaskQPend(5000));
                Assert.Equal(TaskMessage.RESPONSE_CODE.RCS_TimeOut, resp.ResponseCode);
                Assert.Same(req, resp.Message);
            }
            // Nothing further may arrive, so each request gets only one reply.
            Assert.Null(inbox.TaskQPend(300));
        }
        finally
        {
            bus.Dispose();      // returns only once Main has left on APP_EXIT
        }
    }

    [Fact]
    public void OneShotTimerExpiresOnceAndStopCancels()
    {
        using (var timer = new OS_Timer(OS_Timer.Mode.ONE_SHOT))
        using (var elapsed = new ManualResetEventSlim())
        {
            int fired = 0;
            timer.Elapsed += (s, e) => { Interlocked.Increment(ref fired); elapsed.Set(); };

            timer.SetExpiry(50);
            Assert.False(timer.HasExpired());
            Assert.True(elapsed.Wait(5000));
            Assert.True(timer.HasExpired());

            timer.SetExpiry(200);   // re-armed, as the keep-alive is after every reply
            Assert.False(timer.HasExpired());
            timer.Stop();
            // Sleeps well past the 200 ms expiry, so a firing that Stop failed to cancel would
            // show here.
            Thread.Sleep(400);
            Assert.False(timer.HasExpired());
            Assert.Equal(1, fired);
        }
    }
}
