namespace GamingAssistantLib
{
    /// <summary>
    /// The app's view of the display topology; NONE means it could not be read.
    /// </summary>
    public enum EDisplayState
    {
        PC_SCREEN_ONLY,
        EXTEND,
        SECOND_SCREEN_ONLY,
        DUPLICATE,
        NONE,
    }
}
