/*
 * Its marshalled size sets each path entry that Get_Display_State allocates.
 */
namespace GamingAssistantLib
{
    public struct DISPLAYCONFIG_PATH_INFO
    {
        private DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
        private DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
        private uint flags;
    }
}
