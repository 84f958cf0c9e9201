/*
 * Reads graphics hardware details: adapter names from the WMI Win32_VideoController class and,
 * through EnumDisplaySettings, the largest display mode the driver lists. The two queries are
 * independent, and the WMI objects held in fields are disposed and set to null before the name
 * query returns.
 */
using System;
using System.Management;

namespace GamingAssistantLib
{
    internal class ComputerInfo
    {
        private static ComputerInfo _instance;
        private ManagementClass mc;
        private ManagementObjectCollection moc;

        /// <summary>
        /// Creates the shared instance on the first call; every later call returns that same
        /// object.
        /// </summary>
        public static ComputerInfo Instance()
        {
            if(_instance==null)
            {
                _instance=new ComputerInfo();
            }
            return _instance;
        }

        /// <summary>
        /// Appends the Name property of each video controller with no separator, so two adapters
        /// give both names run together; the result is empty when no controller is found.
        /// </summary>
        public string GetVideoCardInfo()
        {
            mc=new ManagementClass("Win32_VideoController");
            moc=mc.GetInstances();
            string info=string.Empty;
            foreach(ManagementObject mo in moc)
            {
                foreach(PropertyData data in mo.Properties)
                {
                    if(data.Name.Equals("Name"))
                    {
                        info+=data.Value;
                    }
                }
                mo.Dispose();
            }
            moc.Dispose();
            mc.Dispose();
            moc=null;
            mc=null;
            return info;
        }

        /// <summary>
        /// Tries mode numbers from 0 upward until the call returns 0, keeping the widest mode seen.
        /// At equal width, a mode replaces the kept one only if its height and its rate are both no
        /// lower. For example, a kept 3840x2160 at 60 is replaced by 3840x2160 at 120 but not by
        /// 3840x2160 at 30.
        /// </summary>
        public void GetMaxResolutionWithRefreshRate(string deviceName,out uint dispWidth,out uint dispHeight,
                            out uint refreshRate)
        {
            refreshRate=0;
            dispWidth=dispHeight=0;
            WinApi.DEVMODE dispCfg=new WinApi.DEVMODE();
            for(int modeNum=0;WinApi.User_32.EnumDisplaySettings(deviceName,modeNum,ref dispCfg)!=0;
                modeNum++)
            {
                if(dispCfg.dmPelsWidth>dispWidth||
                  (dispCfg.dmPelsWidth==dispWidth&&dispCfg.dmPelsHeight>=dispHeight&&dispCfg.dmDisplayFrequency>=refreshRate))
                {
                    dispWidth=dispCfg.dmPelsWidth;
                    dispHeight=dispCfg.dmPelsHeight;
                    refreshRate=dispCfg.dmDisplayFrequency;
                }
            }
        }

        public void GetMaxResolutionWithRefreshRate(out uint dispWidth,out uint dispHeight,
                            out uint refreshRate)
        {
            GetMaxResolutionWithRefreshRate(null,out dispWidth,out dispHeight,out refreshRate);
        }
    }
}
