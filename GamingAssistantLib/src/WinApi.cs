/*
 * Declares the native Windows display interfaces the library calls: the DEVMODE and DISPLAY_DEVICE
 * layouts with their flag and result enums, user32 imports for enumerating and changing display
 * modes, and a topology query that maps the current projection mode to EDisplayState. It also
 * wraps an external sensor rotation DLL, whose calls are bracketed by that DLL's init and deinit
 * exports. ComputerInfo walks modes through EnumDisplaySettings into a DEVMODE. The structs passed
 * to Marshal.SizeOf set the sizes of the buffers QueryDisplayConfig fills.
 */
using System;
using System.Runtime.InteropServices;

namespace GamingAssistantLib
{
    public class WinApi
    {

        /// <summary>
        /// Bits for DEVMODE.dmFields that mark which members hold valid data; combine them with
        /// bitwise OR.
        /// </summary>
        public enum DEVMODE_Flags
        {
            DM_POSITION=0x00000020,             // 32
            DM_PELSWIDTH=0x00080000,            // 524288
            DM_PELSHEIGHT=0x0100000,            // 1048576
            DM_BITSPERPEL=0x00040000,           // 262144
            DM_DISPLAYFREQUENCY=0x00400000,     // 4194304
            DM_DISPLAYFLAGS=0x00200000          // 2097152
        }

        /// <summary>
        /// Flag values for the dwFlags argument of the ChangeDisplaySettings imports.
        /// </summary>
        public enum DeviceFlags
        {
            CDS_UPDATEREGISTRY=0x00000001,
            CDS_TEST=0x00000002,
            CDS_FULLSCREEN=0x00000004,
            CDS_GLOBAL=0x00000008,
            CDS_SET_PRIMARY=0x00000010,
            CDS_VIDEOPARAMETERS=0x00000020,
            CDS_RESET=0x40000000,
            CDS_NORESET=0x10000000
        }

        /// <summary>
        /// Return codes of the display-change calls. DisplaySetting_Results below repeats them
        /// without BadDualView (-6).
        /// </summary>
        private enum DISP_CHANGE
        {
            Successful=0,
            Restart=1,
            Failed=-1,
            BadMode=-2,
            NotUpdated=-3,
            BadFlags=-4,
            BadParam=-5,
            BadDualView=-6
        }

        public enum DisplaySetting_Results
        {
            DISP_CHANGE_SUCCESSFUL=0,
            DISP_CHANGE_RESTART=1,
            DISP_CHANGE_FAILED=-1,
            DISP_CHANGE_BADMODE=-2,
            DISP_CHANGE_NOTUPDATED=-3,
            DISP_CHANGE_BADFLAGS=-4,
            DISP_CHANGE_BADPARAM=-5
        }

        /// <summary>
        /// Special mode numbers for EnumDisplaySettings: -1 reads the current mode and -2 reads the
        /// mode stored in the registry.
        /// </summary>
        public enum DEVMODE_SETTINGS
        {
            ENUM_CURRENT_SETTINGS=-1,
            ENUM_REGISTRY_SETTINGS=-2
        }

        /// <summary>
        /// Bits of DISPLAY_DEVICE.StateFlags; several can be set at once, so test each one with
        /// bitwise AND.
        /// </summary>
        public enum Display_Device_Stateflags
        {
            DISPLAY_DEVICE_ATTACHED_TO_DESKTOP=0x00000001,
            DISPLAY_DEVICE_MULTI_DRIVER=0x00000002,
            DISPLAY_DEVICE_PRIMARY_DEVICE=0x00000004,
            DISPLAY_DEVICE_VGA_COMPATIBLE=0x00000010,

             DISPLAY_DEVICE_MIRRORING_DRIVER=0x00000008,
            DISPLAY_DEVICE_MODESPRUNED=0x08000000
        }

        /// <summary>
        /// Sequential layout of the display form of the Win32 DEVMODE. CharSet.Auto marshals the
        /// strings as UTF-16 for the wide user32 functions. dmPosition, dmDisplayOrientation and
        /// dmDisplayFixedOutput take the place of the printer members of the native union.
        /// NewDevMode fills dmSize with the marshalled size of this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        public struct DEVMODE
        {
            /// <summary>
            /// A fixed inline buffer of CCHDEVICENAME characters; a longer string is cut short when
            /// marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=CCHDEVICENAME)]
            public string dmDeviceName;
            [MarshalAs(UnmanagedType.U2)]
            public ushort dmSpecVersion;
            [MarshalAs(UnmanagedType.U2)]
            public ushort dmDriverVersion;
            [MarshalAs(UnmanagedType.U2)]
            public ushort dmSize;
            [MarshalAs(UnmanagedType.U2)]
            public ushort dmDriverExtra;
            [MarshalAs(UnmanagedType.U4)]
            public DEVMODE_Flags dmFields;
            public POINTL dmPosition;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmDisplayOrientation;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmDisplayFixedOutput;
            [MarshalAs(UnmanagedType.I2)]
            public short dmColor;
            [MarshalAs(UnmanagedType.I2)]
            public short dmDuplex;
            [MarshalAs(UnmanagedType.I2)]
            public short dmYResolution;
            [MarshalAs(UnmanagedType.I2)]
            public short dmTTOption;
            [MarshalAs(UnmanagedType.I2)]
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=CCHFORMNAME)]
            public string dmFormName;
            [MarshalAs(UnmanagedType.U2)]
            public ushort dmLogPixels;
            [MarshalAs(UnmanagedType.U4)]
            public uint dmBitsPerPel;
            /// <summary>
            /// dmPelsWidth, dmPelsHeight and dmDisplayFrequency are the values
            /// GetMaxResolutionWithRefreshRate compares across modes.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmPelsWidth;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmPelsHeight;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmDisplayFlags;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmDisplayFrequency;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmICMMethod;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmICMIntent;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmMediaType;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmDitherType;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmReserved1;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmReserved2;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmPanningWidth;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dmPanningHeight;
        }

        /// <summary>
        /// Layout for EnumDisplayDevices, with fixed-size inline strings; the native call reads cb
        /// as the structure size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
        public struct DISPLAY_DEVICE
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
            public string DeviceString;
            [MarshalAs(UnmanagedType.U4)]
            public Display_Device_Stateflags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
            public string DeviceKey;
        }

        /// <summary>
        /// A signed 32-bit point; in DEVMODE it gives the monitor's position on the virtual
        /// desktop.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINTL
        {
            [MarshalAs(UnmanagedType.I4)]
            public int x;
            [MarshalAs(UnmanagedType.I4)]
            public int y;
        }

        /// <summary>
        /// Values for dmDisplayOrientation: rotation in 90-degree steps from the default.
        /// </summary>
        public const uint DMDO_DEFAULT=0;
        public const uint DMDO_90=1;
        public const uint DMDO_180=2;
        public const uint DMDO_270=3;

      

        public const int CCHDEVICENAME=32;
        public const int CCHFORMNAME=32;

        /// <summary>
        /// Returns a DEVMODE whose two name strings are pre-filled with 31 NUL characters and whose
        /// dmSize comes from Marshal.SizeOf. That size counts the 32-character inline buffers, not
        /// the current string lengths.
        /// </summary>
        public static DEVMODE NewDevMode()
        {
            DEVMODE dm=new DEVMODE();
            dm.dmDeviceName=new String(new char[31]);
            dm.dmFormName=new String(new char[31]);
            dm.dmSize=(ushort)Marshal.SizeOf(dm);
            return dm;
        }

        /// <summary>
        /// Holds the user32 imports and the topology query. The two static struct fields are used
        /// only to get their marshalled sizes.
        /// </summary>
        public class User_32
        {
            private static DISPLAYCONFIG_PATH_INFO displayConfig_PATH_INFO;
            private static DISPLAYCONFIG_MODE_INFO displayConfig_MODE_INFO;

            [DllImport("user32.dll", EntryPoint="ChangeDisplaySettings", CharSet=CharSet.Auto)]
            public static extern int ChangeDisplaySettings(ref DEVMODE devMode,
                int flags);

            [DllImport("user32.dll", EntryPoint="ChangeDisplaySettingsEx", CharSet=CharSet.Auto)]
            public static extern int ChangeDisplaySettingsEx(
                string                  lpszDeviceName,
                [In] ref DEVMODE    lpDevMode,
                IntPtr                  hwnd,
                int                 dwFlags,
                IntPtr                  lParam);

            [DllImport("user32.dll", EntryPoint="EnumDisplayDevices", CharSet=CharSet.Auto)]
            public static extern bool EnumDisplayDevices(string lpDevice,
                int iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, int dwFlags);

            [DllImport("user32.dll", EntryPoint="EnumDisplaySettings", CharSet=CharSet.Auto)]
            public static extern int EnumDisplaySettings(string deviceName,
                int modeNum, ref DEVMODE devMode);

            /// <summary>
            /// Maps the topology ID from Get_Display_State to EDisplayState. FORCE_UINT32, which
            /// Get_Display_State returns on failure or for an unrecognized topology, becomes NONE;
            /// any other unlisted value falls back to PC_SCREEN_ONLY.
            /// </summary>
            public static EDisplayState GetStates()
            {
                DISPLAYCONFIG_TOPOLOGY_ID topo = Get_Display_State();
                switch (topo)
                {
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_INTERNAL:
                        return EDisplayState.PC_SCREEN_ONLY;
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_EXTEND:
                        return EDisplayState.EXTEND;
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_EXTERNAL:
                        return EDisplayState.SECOND_SCREEN_ONLY;
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_CLONE:
                        return EDisplayState.DUPLICATE;
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_FORCE_UINT32:
                        return EDisplayState.NONE;
                    default:
                        return EDisplayState.PC_SCREEN_ONLY;
                }

            }

            [DllImport("user32.dll", CharSet=CharSet.Ansi)]
            private static extern int GetDisplayConfigBufferSizes(
                [In] uint flags,
                out uint numPathArrayElements,
                out uint numModeArrayElements);

            [DllImport("user32.dll", CharSet=CharSet.Ansi)]
            private static extern int QueryDisplayConfig(
                [In] uint flags,
                ref uint numPathArrayElements,
                IntPtr pathArray,
                ref uint numModeArrayElements,
                IntPtr modeArray,
                ref int currentTopologyId);

            [DllImport("user32.dll")]
            public static extern bool GetAutoRotationState(ref tagAR_STATE input);

            /// <summary>
            /// Asks GetDisplayConfigBufferSizes how many path and mode entries are needed and
            /// allocates unmanaged arrays of that many entries. With 2 paths and 4 modes, for
            /// example, that is 2*pathInfoSize and 4*modeInfoSize bytes. QueryDisplayConfig then
            /// reports the current topology ID, which is the only part of its output kept. A
            /// nonzero result from either call returns the FORCE_UINT32 value.
            /// </summary>
            public static DISPLAYCONFIG_TOPOLOGY_ID Get_Display_State()
            {
                DISPLAYCONFIG_TOPOLOGY_ID id=DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_FORCE_UINT32;
                uint numPathArrayElements=0;
                uint numModeArrayElements=0;
                int result=-1;
                const uint QDC_ALL_PATHS=0x00000001;
                const uint QDC_DATABASE_CURRENT=0x00000004;

                result=WinApi.User_32.GetDisplayConfigBufferSizes(QDC_ALL_PATHS,
                                                                             out numPathArrayElements,
                                                                             out numModeArrayElements);

                if(result!=0)
                {
                    return id;
                }

                uint pathInfoSize=(uint)Marshal.SizeOf(displayConfig_PATH_INFO);
                uint modeInfoSize=(uint)Marshal.SizeOf(displayConfig_MODE_INFO);
                IntPtr pathArray=Marshal.AllocHGlobal((int)(numPathArrayElements*pathInfoSize));
                IntPtr modeArray=Marshal.AllocHGlobal((int)(numModeArrayElements*modeInfoSize));

                int CurrentTopologyId=0;

                result=WinApi.User_32.QueryDisplayConfig(QDC_DATABASE_CURRENT,
                                                        ref numPathArrayElements,
                                                        pathArray,
                                                        ref numModeArrayElements,
                                                        modeArray,
                                                        ref CurrentTopologyId);

                // The arrays are freed before the result is checked, so they are released on both
                // success and failure.
                Marshal.FreeHGlobal(pathArray);
                Marshal.FreeHGlobal(modeArray);

                if(result!=0)
                {
                    return id;
                }

                // The cast is not range-checked; only the four listed topologies are copied into
                // id, and any other value keeps the FORCE_UINT32 default.
                switch((DISPLAYCONFIG_TOPOLOGY_ID)CurrentTopologyId)
                {
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_INTERNAL:
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_CLONE:
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_EXTEND:
                    case DISPLAYCONFIG_TOPOLOGY_ID.DISPLAYCONFIG_TOPOLOGY_EXTERNAL:
                        id=(DISPLAYCONFIG_TOPOLOGY_ID)CurrentTopologyId;
                        break;
                }

                return id;
            }
        }

        /// <summary>
        /// Orientation codes passed to and returned by the rotation DLL; by implicit numbering
        /// PORTRAIT is 1, PORTRAIT_FLIP is 3 and UNKNOWN is 4.
        /// </summary>
        public enum NTrigDriverOrientation
        {
            LANDSCAPE = 0,
            PORTRAIT,
            LANDSCAPE_FLIP,
            PORTRAIT_FLIP,
            UNKNOWN
        }

        /// <summary>
        /// Wraps the sensor rotation DLL; each public method calls the init export before the real
        /// call and the deinit export after it.
        /// </summary>
        public class NTrigDriverDLL
        {
            [DllImport("NTrigSensorRotation.dll", EntryPoint="fnNTrigSensorRotationInit")]
            static extern bool fnNTrigSensorRotationInit();

            [DllImport("NTrigSensorRotation.dll", EntryPoint="fnNTrigSensorRotationDeinit")]
            static extern bool fnNTrigSensorRotationDeinit();

            /// <summary>
            /// Only this import declares Cdecl; the others use the platform default calling
            /// convention.
            /// </summary>
            [DllImport("NTrigSensorRotation.dll", EntryPoint="fnNTrigSensorRotationRotate", CallingConvention=CallingConvention.Cdecl)]
            static extern bool fnNTrigSensorRotationRotate(NTrigDriverOrientation rotate);

            [DllImport("NTrigSensorRotation.dll", EntryPoint="fnNTrigSensorGetOrientation")]
            static extern int fnNTrigSensorGetOrientation();

            /// <summary>
            /// Runs init, rotate and deinit in that order and ANDs their results, so false means at
            /// least one step failed. The non-short-circuiting &amp;= lets rotate and deinit run
            /// even after init fails.
            /// </summary>
            public static bool SetRotate(NTrigDriverOrientation rotate)
            {
                bool flag=fnNTrigSensorRotationInit();
                flag&=fnNTrigSensorRotationRotate(rotate);
                flag&=fnNTrigSensorRotationDeinit();
                return flag;
            }

            /// <summary>
            /// Reads the orientation between init and deinit. An exception from the read is
            /// swallowed and leaves nTrigRotate unchanged, and a value outside the enum, such as 7,
            /// is cast through as is. The returned flag reflects only init and deinit, not the
            /// read.
            /// </summary>
            public static bool GetRotate(ref NTrigDriverOrientation nTrigRotate)
            {
                bool flag=fnNTrigSensorRotationInit();

                try
                {
                    nTrigRotate=(NTrigDriverOrientation)fnNTrigSensorGetOrientation();
                }
                catch(Exception ex)
                {

                }

                flag&=fnNTrigSensorRotationDeinit();
                return flag;
            }
        }

    }
}
