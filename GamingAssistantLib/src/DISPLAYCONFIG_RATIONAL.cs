namespace GamingAssistantLib
{
    /// <summary>
    /// Native fraction, such as a refresh rate; field order must not change.
    /// </summary>
    public struct DISPLAYCONFIG_RATIONAL
    {
        private uint Numerator;
        private uint Denominator;
    }
}
