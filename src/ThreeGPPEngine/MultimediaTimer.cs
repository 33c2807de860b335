/*
 * Declares P/Invoke bindings to the Windows multimedia timer in winmm.dll, together with the
 * callback delegate signature that the timer calls.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace ThreeGPPEngine
{
    internal delegate void MultimediaTimerCallback(uint id, uint msg, ref uint userCtx, uint rsv1, uint rsv2);

    internal static class NativeMethods
    {
        /// <summary>
        /// The ID returned here, zero on failure, is what TimeKillEvent takes; the callback
        /// delegate must stay referenced while the timer runs.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "timeSetEvent", SetLastError = true)]
        internal static extern uint TimeSetEvent(uint msDelay, uint msResolution, MultimediaTimerCallback callback, ref uint userCtx, uint eventType);

        [DllImport("winmm.dll", EntryPoint = "timeKillEvent", SetLastError = true)]
        internal static extern void TimeKillEvent(uint uTimerId);

    }
}
