/*
 * Its marshalled size sets each mode entry that Get_Display_State allocates.
 */
namespace GamingAssistantLib
{
    public struct DISPLAYCONFIG_MODE_INFO
    {
        private DISPLAYCONFIG_MODE_INFO_TYPE infoType;
        private uint id;
        private LUID adapterId;
        private DISPLAYCONFIG_TARGET_SOURCE_MODE_UNION union;
    }
}
