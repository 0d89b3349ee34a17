/*
 * Groups a named pair of data-sent and data-received performance counters with a bandwidth value,
 * defaulting to 1, and a utilization figure.
 */
using System.Diagnostics;

namespace Cylerio.ASE.ServerCode
{
    public class NetworkPerformanceObject
    {
        public float Bandwidth = 1;
        public PerformanceCounter DataSentCounter;
        public PerformanceCounter DataReceivedCounter;
        public string Name;
        public double Utilization;
    }
}
