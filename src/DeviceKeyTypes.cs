/*
 * Defines the enums for coordinate systems, device keys, key press modes and jog modes, plus a
 * parameterless key event delegate. DeviceKey and DeviceKeyMode values are passed by reference to
 * the native event wait and come back filled in, so their numbers must match what that wait
 * returns.
 */
using System;

namespace DRAVEVIO.Robotics.Dcl.Internal
{
    internal enum CoordSystem
    {
        World = 1,
        Base = 2,
        Tool = 3,
        WorkObject = 4
    }

    internal enum DeviceKey
    {
        /// <summary>
        /// Starting value a key holds before the native wait writes the pressed key into it.
        /// </summary>
        Unknown = 0,
        Start = 1,
        Stop = 2,
        Forward = 3,
        Backward = 4,
        User1 = 5,
        User2 = 6,
        User3 = 7,
        User4 = 8,
        HoldToRun1 = 9,
        HoldToRun2 = 10,
        // Mechs - LeftRight toggle
        Mechs = 11,
        MotionModeLR = 12,
        MotionModeA12 = 13,
        Increment = 14
    }

    internal delegate void DeviceKeyEventHandler();

    internal enum DeviceKeyMode
    {
        Unknown = 0,
        Down = 1,
        Up = 2
    }

    internal enum JogModeBase
    {
        Cartesian       = 1,
        AxisGroup1      = 2,
        AxisGroup2      = 3,
        AlignTool       = 4,
        GoToPos         = 5,
        Configuration   = 6
    }

    internal enum JogModeType
    {
        Linear = 0,
        Reorientation = 1,
        Align = 2,
        GoToPosition = 3,
        Axis1To3 = 4,
        Axis4To6 = 5,
        Axis7To9 = 6,
        Arm = 7 //Arm depends of Robot Type, SCARA for example.
    }
}
