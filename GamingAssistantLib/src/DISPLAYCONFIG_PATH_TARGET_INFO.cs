namespace GamingAssistantLib
{
    /// <summary>
    /// Target half of a display path. Its layout must match native code, because it counts toward
    /// the size of the path entry.
    /// </summary>
    public struct DISPLAYCONFIG_PATH_TARGET_INFO
    {
        private LUID adapterId;
        private uint id;
        private uint modeInfoIdx;
        private uint outputTechnology;
        private uint rotation;
        private uint scaling;
        private DISPLAYCONFIG_RATIONAL refreshRate;
        private uint scanLineOrdering;
        private int targetAvailable;
        private uint statusFlags;
    }
}
