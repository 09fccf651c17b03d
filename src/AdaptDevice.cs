/*
 * Declares the native device library's exports for connecting, setting jog parameters, starting
 * and stopping align, go-to-position and jogging, and reading error text, and turns the native
 * jog-data array into managed JogData values. GetAllJogData calls the native export, walks the
 * returned buffer one element at a time using the element size the native side reports, and copies
 * each JogDataObject's three string pointers into strings. It then hands the buffer back to
 * FreeJogDataArray. Marshalling errors and negative return codes both go to
 * ExceptionHelp.GenerateException, and GetLastErrorGeneral supplies the native error text for the
 * latter.
 */
using System;
using System.Runtime.InteropServices;

namespace DRAVEVIO.Robotics.Dcl.Internal
{
    #region AdaptDevice

    /// <summary>
    /// Abstract and holding only static members, so it is used through those members and never
    /// constructed directly.
    /// </summary>
    abstract class AdaptDevice
    {
        /// <summary>
        /// Passed to ExceptionHelp as the source location of every exception raised from this
        /// class.
        /// </summary>
        const string FileName = "AdaptDevice.cs";

        #region DLL imports AdaptDevice.dll

        // Connect and Disconnect
        [DllImport("AdaptDevice.dll", CharSet=CharSet.Unicode)]
        internal static extern int Connect(string Url, uint clientID, ref int client);

        [DllImport("AdaptDevice.dll")]
        internal static extern void Disconnect(int client);

        // Get/Set parameters
        [DllImport("AdaptDevice.dll")]
        internal static extern int SetJogMode(int mode);

        [DllImport("AdaptDevice.dll")]
        internal static extern int GetJogMode(out int mode);

        [DllImport("AdaptDevice.dll")]
        internal static extern int SetSwitchJoystickDirections(bool value);

        [DllImport("AdaptDevice.dll")]
        internal static extern int SetIncrement(int mode);

        [DllImport("AdaptDevice.dll")]
        internal static extern int GetIncrement(out int mode);

        [DllImport("AdaptDevice.dll")]
        internal static extern int SetSpeedRatio(int value);

        /// <summary>
        /// Unlike GetJogMode and GetIncrement, the ratio comes back as the return value rather than
        /// through an out parameter.
        /// </summary>
        [DllImport("AdaptDevice.dll")]
        internal static extern int GetSpeedRatio();

        // GetAllJogData
        [DllImport("AdaptDevice.dll")]
        internal static extern int GetAllJogData(out IntPtr pData, ref int count, ref int size, ref int changeCount);

        // SetJogDataChangeCount
        [DllImport("AdaptDevice.dll")]
        internal static extern int SetJogDataChangeCount(int jogDataChangeCount);

        [DllImport("AdaptDevice.dll")]
        internal static extern int CheckJogDataChangeCount(ref int jogDataChangeCountOK);

        // Start/Stop align, go to position, jogging
        [DllImport("AdaptDevice.dll")]
        internal static extern int StartAlign();

        [DllImport("AdaptDevice.dll")]
        internal static extern int StopAlign();

        [DllImport("AdaptDevice.dll")]
        internal static extern int StartGoToPosition();

        [DllImport("AdaptDevice.dll")]
        internal static extern int StopGoToPosition();

        [DllImport("AdaptDevice.dll")]
        internal static extern int StartJoggingWithFixedValues(int value1, int value2, int value3);

        [DllImport("AdaptDevice.dll")]
        internal static extern int StopJogging();

        [DllImport("AdaptDevice.dll", CharSet=CharSet.Unicode)]
        internal static extern int SetTarget(string target);

        // Memory management
        [DllImport("AdaptDevice.dll")]
        internal static extern void FreeJogDataArray(IntPtr pJogData, int count);

        /// <summary>
        /// Releases text the native side allocated; GetLastErrorGeneral calls it only after copying
        /// the text into a managed string.
        /// </summary>
        [DllImport("AdaptDevice.dll")]
        internal static extern void FreeString(IntPtr str);

        // Error info
        [DllImport("AdaptDevice.dll")]
        internal static extern int GetLastErrorInfoGeneral(ref IntPtr refName);

        // Increments
        [DllImport("AdaptDevice.dll")]
        internal static extern int GetIncrementalStepSizes(ref RobIncrementalStepSizesFP IncrStepData);

        // Monitor jog status
        [DllImport("AdaptDevice.dll")]
        internal static extern int GetJogStatus(ref int status, ref int enabled);

        // Joystick reading
        [DllImport("AdaptDevice.dll")]
        internal static extern int ReadJoystick(int raw, ref int kx, ref int ky, ref int kz);

        // Current TP setting
        [DllImport("AdaptDevice.dll", CharSet=CharSet.Unicode)]
        internal static extern int SetTPSetting(string taskName);

        // Handle warm start
        [DllImport("AdaptDevice.dll")]
        public static extern int WaitForWarmStart();

        /// <summary>
        /// Declared public, but the enclosing class has no access modifier and is therefore
        /// internal, so these are reachable only inside the assembly.
        /// </summary>
        [DllImport("AdaptDevice.dll")]
        public static extern int CheckFinalShutdown();

        #endregion // DLL imports AdaptDevice.dll

        #region Public helper methods

        // Internal exception help functions
        internal static string GetLastErrorGeneral(int hRes)
        {
            // Fallback text carrying the raw code: hRes of -5 yields "RobAPI return code: -5",
            // returned when the native lookup fails or throws.
            string info = string.Format("RobAPI return code: {0}", hRes.ToString());
            try
            {
                IntPtr refName = IntPtr.Zero;
                // A non-negative result counts as success, the same convention GetAllJogData
                // applies to hRes.
                if (GetLastErrorInfoGeneral(ref refName) >= 0)
                {
                    // Copy before freeing; once FreeString runs the pointer no longer refers to
                    // valid text.
                    info = Marshal.PtrToStringUni(refName);
                    FreeString(refName);
                }
            }
            catch (System.Exception)
            {
            }
            // Any exception during the lookup is swallowed, so building an error message cannot
            // itself throw.
            return info;
        }

        // Help methods for jog data
        internal static JogData[] GetAllJogData(ref int changeCount)
        {
            // Stays 0 if the native call throws, so only the catch block reports that case and the
            // negative-code check below does not fire.
            int hRes = 0;
            // Remains null when the call reports no elements, fails, or returns a zero pointer.
            JogData[] jogData = null;
            try
            {
                int count = 0;
                int size = 0;
                IntPtr pCurrJogData;
                // changeCount is passed by reference, so the caller's value is sent in and may be
                // updated by the native call.
                hRes = AdaptDevice.GetAllJogData(out pCurrJogData, ref count, ref size, ref changeCount);
                // Note that count=0 is a valid return when hRes succeeds; a failing call is raised below
                if (count == 0 && hRes >= 0)
                    return null;
                // Kept because pCurrJogData advances through the loop, while FreeJogDataArray
                // needs the start of the buffer.
                IntPtr pFirstJogData = pCurrJogData;  // Is not modified

                // A positive count with a zero pointer skips the copy and the free, leaving
                // jogData null.
                if (hRes >= 0 && count > 0 && pCurrJogData != IntPtr.Zero)
                {
                    jogData = new JogData[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Retrieve info
                        JogDataObject objJog = (JogDataObject)Marshal.PtrToStructure(pCurrJogData, typeof(JogDataObject));
                        // Reads the fixed-size element at the current position; the three names
                        // are separate pointers decoded below.
                        string mechUnitName = Marshal.PtrToStringUni(objJog.mechUnitName);
                        string wobjName = Marshal.PtrToStringUni(objJog.wobjName);
                        string toolName = Marshal.PtrToStringUni(objJog.toolName);
                        // Populate class
                        JogData result = new JogData(mechUnitName, objJog.jogMode, objJog.coordSystem, wobjName, toolName);
                        // Assign
                        jogData[i] = result;
                        // Find next element
                        long lngPtr = pCurrJogData.ToInt64();
                        // Steps by the size the native side reported rather than a managed size;
                        // at address 0x1000 with size 40 the second element is read at 0x1028.
                        // ToInt64 keeps the arithmetic valid in both 32- and 64-bit processes.
                        lngPtr += size;
                        pCurrJogData = new IntPtr(lngPtr);
                    }
                    // Free
                    AdaptDevice.FreeJogDataArray(pFirstJogData, count);
                }
            }
            catch (System.Exception exc)
            {
                // Covers marshalling failures inside the loop.
                ExceptionHelp.GenerateException(AdaptDevice.FileName, "GetAllJogData", exc);
            }
            // A negative code becomes an exception carrying the native error text.
            if (hRes < 0)
                ExceptionHelp.GenerateException(AdaptDevice.FileName, "GetAllJogData", (ReturnCodeRobAPI) hRes, null, GetLastErrorGeneral(hRes));
            return jogData;
        }

        #endregion // Public helper methods
    }

    #endregion // AdaptDevice

    #region JogDataObject

    /// <summary>
    /// Sequential layout makes the fields follow the native element order; names stay raw pointers
    /// because the native side owns that memory until FreeJogDataArray.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), Serializable]
    internal struct JogDataObject
    {
        public IntPtr mechUnitName;
        public JogModeBase jogMode;
        public CoordSystem coordSystem;
        public IntPtr wobjName;
        public IntPtr toolName;

        /// <summary>
        /// The int argument is unused; the constructor only sets the pointers to zero and the enums
        /// to Cartesian and World.
        /// </summary>
        public JogDataObject(int dummy)
        {
            mechUnitName = System.IntPtr.Zero;

            jogMode = JogModeBase.Cartesian;
            coordSystem = CoordSystem.World;

            wobjName = System.IntPtr.Zero;
            toolName = System.IntPtr.Zero;
        }

    }

    #endregion // JogDataObject

    #region JogData

    /// <summary>
    /// Holds managed copies, so values stay valid after the native buffer has been freed.
    /// </summary>
    internal struct JogData
    {
        public string mechUnitName;
        /// <summary>
        /// Filled from JogDataObject.jogMode.
        /// </summary>
        public JogModeBase motionMode;
        public CoordSystem coordSystem;
        /// <summary>
        /// Filled from JogDataObject.wobjName.
        /// </summary>
        public string workObjectName;
        public string toolName;

        public JogData(string mechUnitName, JogModeBase motionMode, CoordSystem coordSystem, string workObjectName, string toolName)
        {
            this.mechUnitName = mechUnitName;
            this.motionMode = motionMode;
            this.coordSystem = coordSystem;
            this.workObjectName = workObjectName;
            this.toolName = toolName;
        }
    }

    #endregion // JogData
}
