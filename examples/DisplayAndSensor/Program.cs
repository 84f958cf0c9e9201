using System;
using GamingAssistantLib;

namespace DisplayAndSensor
{
    /// <summary>
    /// Prints the display state, rotates the touch sensor to the orientation given (PORTRAIT when
    /// none is) and reads it back.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Display state: {0}", WinApi.User_32.GetStates());

            var rotate = (WinApi.NTrigDriverOrientation)Enum.Parse(typeof(WinApi.NTrigDriverOrientation),
                args.Length > 0 ? args[0] : "PORTRAIT");
            Console.WriteLine("SetRotate({0}): {1}", rotate, WinApi.NTrigDriverDLL.SetRotate(rotate));

            var orientation = WinApi.NTrigDriverOrientation.UNKNOWN;
            WinApi.NTrigDriverDLL.GetRotate(ref orientation);
            Console.WriteLine("Sensor orientation: {0}", orientation);
        }
    }
}
