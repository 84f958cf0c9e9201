/*
 * Stand-in for Windows' user32.dll, with only the display calls that GamingAssistantLib makes. No
 * display is driven: the display modes and the topology come from environment variables, read at
 * each call.
 *   USER32_DISPLAY_MODES     modes as WIDTHxHEIGHT@HZ, comma-separated, e.g. 1920x1080@60,3840x2160@60
 *   USER32_DISPLAY_TOPOLOGY  topology id: 1 internal, 2 clone, 4 extend, 8 external; unset fails
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_NOT_SUPPORTED 50
#define PATH_INFO_SIZE 72
#define MODE_INFO_SIZE 64

/* DEVMODE as Mono marshals it (1-byte chars), up to the fields written here. */
typedef struct {
    unsigned char head[108];
    unsigned int dmPelsWidth;
    unsigned int dmPelsHeight;
    unsigned int dmDisplayFlags;
    unsigned int dmDisplayFrequency;
} DEVMODE;

/* Fills the mode numbered modeNum from USER32_DISPLAY_MODES; 0 past the last mode. */
int EnumDisplaySettings(const char *deviceName, int modeNum, DEVMODE *devMode)
{
    const char *mode = getenv("USER32_DISPLAY_MODES");
    unsigned int width, height, frequency;

    (void)deviceName;
    if (mode == NULL || modeNum < 0)
        return 0;
    for (; modeNum > 0 && mode != NULL; modeNum--) {
        mode = strchr(mode, ',');
        if (mode != NULL)
            mode++;
    }
    if (mode == NULL || sscanf(mode, "%ux%u@%u", &width, &height, &frequency) != 3)
        return 0;
    devMode->dmPelsWidth = width;
    devMode->dmPelsHeight = height;
    devMode->dmDisplayFrequency = frequency;
    return 1;
}

/* One path with its source and target modes, while a topology is set. */
int GetDisplayConfigBufferSizes(unsigned int flags, unsigned int *numPathArrayElements,
                                unsigned int *numModeArrayElements)
{
    (void)flags;
    if (getenv("USER32_DISPLAY_TOPOLOGY") == NULL)
        return ERROR_NOT_SUPPORTED;
    *numPathArrayElements = 1;
    *numModeArrayElements = 2;
    return 0;
}

/* Clears the path and mode entries and reports the topology of USER32_DISPLAY_TOPOLOGY. */
int QueryDisplayConfig(unsigned int flags, unsigned int *numPathArrayElements, void *pathArray,
                       unsigned int *numModeArrayElements, void *modeArray, int *currentTopologyId)
{
    const char *topology = getenv("USER32_DISPLAY_TOPOLOGY");

    (void)flags;
    if (topology == NULL)
        return ERROR_NOT_SUPPORTED;
    memset(pathArray, 0, *numPathArrayElements * PATH_INFO_SIZE);
    memset(modeArray, 0, *numModeArrayElements * MODE_INFO_SIZE);
    *currentTopologyId = (int)strtoul(topology, NULL, 0);
    return 0;
}
