/*
 * Static constants only, with no state or methods: four integer stream heights, and priority and
 * quality values that are each the same-named WinRTCSDK enum member, so either form compares
 * equal.
 */
using WinRTCSDK;

namespace FenmeVex.Utilities
{
    /// <summary>
    /// Values of the custom video layout requests (CustomLayoutMgr): stream heights, priorities
    /// and qualities.
    /// </summary>
    public static class CustomLayoutAttrVal
    {
        public const int VIDEO_DIMENSION_180 = 180;
        public const int VIDEO_DIMENSION_360 = 360;
        public const int VIDEO_DIMENSION_720 = 720;
        public const int VIDEO_DIMENSION_1080 = 1080;

        /// <summary>
        /// Being const, these values are copied into calling code at build time, so changing one
        /// needs its callers rebuilt.
        /// </summary>
        public const LayoutPriorityManaged LAYOUT_PRIORITY_NORMAL = LayoutPriorityManaged.LAYOUT_PRIORITY_NORMAL;
        public const LayoutPriorityManaged LAYOUT_PRIORITY_HIGH = LayoutPriorityManaged.LAYOUT_PRIORITY_HIGH;

        public const VideoQualityManaged VQ_NORMAL = VideoQualityManaged.VQ_NORMAL;
        public const VideoQualityManaged VQ_BEST = VideoQualityManaged.VQ_BEST;
        public const VideoQualityManaged VQ_PR_LOW = VideoQualityManaged.VQ_PR_LOW;
    }
}
