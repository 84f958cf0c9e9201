/*
 * Stand-in for the NTrig touch-sensor driver NTrigSensorRotation.dll. No sensor is driven: it keeps
 * the orientation that the sensor was last rotated to, LANDSCAPE at first, and reports it.
 */
enum { LANDSCAPE, PORTRAIT, LANDSCAPE_FLIP, PORTRAIT_FLIP, UNKNOWN };

static int initialised;
static int orientation = LANDSCAPE;

int fnNTrigSensorRotationInit(void)
{
    initialised = 1;
    return 1;
}

int fnNTrigSensorRotationDeinit(void)
{
    if (!initialised)
        return 0;
    initialised = 0;
    return 1;
}

/* Refuses an orientation outside LANDSCAPE..PORTRAIT_FLIP, or while the sensor is not initialised. */
int fnNTrigSensorRotationRotate(int rotate)
{
    if (!initialised || rotate < LANDSCAPE || rotate > PORTRAIT_FLIP)
        return 0;
    orientation = rotate;
    return 1;
}

int fnNTrigSensorGetOrientation(void)
{
    return initialised ? orientation : UNKNOWN;
}
