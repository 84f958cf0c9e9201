using System.Runtime.InteropServices;
using GamingAssistantLib;
using Xunit;

namespace GamingAssistant.Tests
{
    public class DisplayConfigTests
    {
        [Fact]
        public void QueryDisplayConfigElementsHaveTheirNativeSizes()
        {
            Assert.Equal(72, Marshal.SizeOf(typeof(DISPLAYCONFIG_PATH_INFO)));
            Assert.Equal(64, Marshal.SizeOf(typeof(DISPLAYCONFIG_MODE_INFO)));
        }
    }
}
