namespace GamingAssistantLib
{
    /// <summary>
    /// Native union of a target mode and a source mode. Only its size counts, which is that of its
    /// largest member, the target mode's video signal.
    /// </summary>
    public struct DISPLAYCONFIG_TARGET_SOURCE_MODE_UNION
    {
        private DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetVideoSignalInfo;
    }
}
