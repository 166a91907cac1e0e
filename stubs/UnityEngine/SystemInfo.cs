// Stand-in for UnityEngine's SystemInfo: the memory and core count of the machine the host runs on.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>Memory in MB.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }
}
