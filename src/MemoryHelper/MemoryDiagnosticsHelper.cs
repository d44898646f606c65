/*
 * Logs the app's current and peak memory use to the debug output every five seconds.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Phone.Info;

namespace syvinor.MemoryHelper
{
    /// <summary>
    /// 调试时定时输出内存使用情况
    /// </summary>
    public static class MemoryDiagnosticsHelper
    {
        private static DispatcherTimer timer;

        public static void Start(bool forceGc)
        {
            // Only the first call starts a timer; later calls return here, so their forceGc value
            // is ignored.
            if (timer != null)
            {
                return;
            }
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timer.Tick += (s, e) =>
            {
                if (forceGc)
                {
                    // Collecting before each reading makes the current figure reflect live
                    // objects.
                    GC.Collect();
                }
                Debug.WriteLine("Memory: " + DeviceStatus.ApplicationCurrentMemoryUsage + " / " + DeviceStatus.ApplicationPeakMemoryUsage);
            };
            timer.Start();
        }
    }
}
