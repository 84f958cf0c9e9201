namespace GamingAssistantLib
{
    /// <summary>
    /// Native video signal of a target mode. The 64-bit pixel rate aligns the mode entry to 8 bytes,
    /// so field order must not change.
    /// </summary>
    public struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
    {
        private ulong pixelRate;
        private DISPLAYCONFIG_RATIONAL hSyncFreq;
        private DISPLAYCONFIG_RATIONAL vSyncFreq;
        private DISPLAYCONFIG_2DREGION activeSize;
        private DISPLAYCONFIG_2DREGION totalSize;
        private uint videoStandard;
        private uint scanLineOrdering;
    }
}
