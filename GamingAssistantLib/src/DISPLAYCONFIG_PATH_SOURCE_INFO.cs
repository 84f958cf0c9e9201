/*
 * Source half of a path entry: adapter, id, mode index, status.
 */
namespace GamingAssistantLib
{
    public struct DISPLAYCONFIG_PATH_SOURCE_INFO
    {
        private LUID adapterId;
        private uint id;
        private uint modeInfoIdx;
        private uint statusFlags;
    }
}
