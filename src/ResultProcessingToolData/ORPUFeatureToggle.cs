/*
 * Holds one process-wide flag, which is false until code sets it.
 */
namespace ResultProcessingToolData
{
    public static class ORPUFeatureToggle
    {
        public static bool ShowWarningForFeatureToggle { get; set; }
    }
}
