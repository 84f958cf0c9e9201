/*
 * Checks that an orientation set on the sensor reads back unchanged and that UNKNOWN is refused.
 */
using GamingAssistantLib;
using Xunit;

namespace GamingAssistant.Tests
{
    /// <summary>
    /// Runs the library's sensor calls on the NTrig stand-in (stubs/NTrigSensorRotation.c).
    /// </summary>
    public class SensorTests
    {
        [Fact]
        public void GetRotateGivesBackTheOrientationSetLast()
        {
            Assert.True(WinApi.NTrigDriverDLL.SetRotate(WinApi.NTrigDriverOrientation.LANDSCAPE_FLIP));

            // Starting from UNKNOWN means a call that returned true without writing the
            // orientation would still fail the equality check.
            var orientation = WinApi.NTrigDriverOrientation.UNKNOWN;
            Assert.True(WinApi.NTrigDriverDLL.GetRotate(ref orientation));
            Assert.Equal(WinApi.NTrigDriverOrientation.LANDSCAPE_FLIP, orientation);
        }

        [Fact]
        public void SetRotateRefusesAnUnknownOrientation()
        {
            Assert.False(WinApi.NTrigDriverDLL.SetRotate(WinApi.NTrigDriverOrientation.UNKNOWN));
        }
    }
}
