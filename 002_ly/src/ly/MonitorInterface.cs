/*
 * Binds two functions from the native library "monitor". KillMonitorThread aborts the stored
 * thread, calls CloseMonitor and clears the field; while the field is null it does nothing.
 * MonitorProcess calls monitor and logs its result through Debug.LogError.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Threading;

namespace ly
{
    public class MonitorInterface
    {
        private static Thread SMonitorThread = null;
        [DllImport("monitor")]
        private static extern bool monitor();

        [DllImport("monitor", EntryPoint = "CloseMonitor")]
        private static extern void CloseMonitor();

        public static void InitMonitorThread()
        {
        }

        public static void KillMonitorThread()
        {
            if(SMonitorThread != null)
            {
                SMonitorThread.Abort();
                CloseMonitor();
                SMonitorThread = null;
                Debug.Log("monitor destroy");
            }
        }

        public static void MonitorProcess()
        {
            bool ret = monitor();
            Debug.LogError("MonitorProcess return : " + ret);
        }
    }
}
