// Stand-in for UnityEngine's QualitySettings: six quality levels (0 lowest), starting at the highest; LOD bias held.
namespace UnityEngine
{
    public static class QualitySettings
    {
        const int kLevels = 6;
        static int sLevel = kLevels - 1;

        public static int GetQualityLevel() { return sLevel; }

        public static void IncreaseLevel() { if (sLevel < kLevels - 1) sLevel++; }

        public static void DecreaseLevel() { if (sLevel > 0) sLevel--; }

        public static float lodBias { get; set; } = 1f;
    }
}
