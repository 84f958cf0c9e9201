namespace GamingAssistantLib
{
    /// <summary>
    /// Native locally unique identifier of a display adapter: a low and a high half.
    /// </summary>
    public struct LUID
    {
        private uint LowPart;
        private int HighPart;
    }
}
