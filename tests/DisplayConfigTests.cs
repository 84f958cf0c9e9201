/*
 * Checks that the interop structs marshal to their native sizes and that the library turns the
 * topology and mode lists, set as environment variables, into the expected display results.
 */
using System;
using System.Runtime.InteropServices;
using GamingAssistantLib;
using Xunit;

namespace GamingAssistant.Tests
{
    /// <summary>
    /// Runs the library's display code on the user32 stand-in (stubs/user32.c), whose settings are
    /// environment variables read at each call.
    /// </summary>
    public class DisplayConfigTests
    {
        [Fact]
        public void QueryDisplayConfigElementsHaveTheirNativeSizes()
        {
            // Marshal.SizeOf is the stride of each entry in the native arrays, so a size off by
            // one padding word would misplace every later entry; the target half alone adds up to
            // 48 bytes from its shown fields.
            Assert.Equal(72, Marshal.SizeOf(typeof(DISPLAYCONFIG_PATH_INFO)));
            Assert.Equal(64, Marshal.SizeOf(typeof(DISPLAYCONFIG_MODE_INFO)));
        }

        [Theory]
        [InlineData("1", EDisplayState.PC_SCREEN_ONLY)]
        [InlineData("2", EDisplayState.DUPLICATE)]
        [InlineData("4", EDisplayState.EXTEND)]
        [InlineData("8", EDisplayState.SECOND_SCREEN_ONLY)]
        [InlineData(null, EDisplayState.NONE)]
        public void GetStatesMapsTheTopology(string topology, EDisplayState expected)
        {
            // The strings are numeric topology ids: 1 internal gives PC_SCREEN_ONLY, 2 clone
            // DUPLICATE, 4 extend EXTEND, 8 external SECOND_SCREEN_ONLY; null removes the
            // variable.
            Environment.SetEnvironmentVariable("USER32_DISPLAY_TOPOLOGY", topology);

            Assert.Equal(expected, WinApi.User_32.GetStates());
        }

        [Theory]
        [InlineData("1920x1080@60,3840x2160@30,3840x2160@60", 3840u, 2160u, 60u)]
        [InlineData("3840x2160@60,3840x2400@30,2560x1440@144", 3840u, 2160u, 60u)]
        [InlineData("", 0u, 0u, 0u)]
        public void GetMaxResolutionWithRefreshRateKeepsTheWidestMode(string modes, uint width, uint height, uint refreshRate)
        {
            // At equal width the higher refresh rate wins, even over a taller mode (3840x2160@60
            // beats 3840x2400@30), while 2560x1440@144 loses on width; an empty list leaves all
            // three outputs at 0.
            Environment.SetEnvironmentVariable("USER32_DISPLAY_MODES", modes);

            new ComputerInfo().GetMaxResolutionWithRefreshRate(out uint dispWidth, out uint dispHeight, out uint dispRefreshRate);

            Assert.Equal(new[] { width, height, refreshRate }, new[] { dispWidth, dispHeight, dispRefreshRate });
        }
    }
}
