// Stand-in for Unity's UnityEngine.Profiling.Profiler: memory figures taken from the .NET garbage collector.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        // Bytes in use by managed objects.
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);

        // Bytes the runtime has committed for its heap (at least what is in use).
        public static long GetTotalReservedMemoryLong() => Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GC.GetTotalMemory(false));
    }
}
