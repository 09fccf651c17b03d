using System;
using System.Diagnostics;

namespace DRAVEVIO.Robotics.Dcl
{
	#region NetTrace

	/// <summary>
	/// Trace output of the device layer, through the .NET trace listeners.
	/// </summary>
	internal static class NetTrace
	{
		public static void Write(string format, params object[] args)
		{
			Trace.Write(string.Format(format, args));
		}

		public static void DebugWrite(string format, params object[] args)
		{
			Debug.Write(string.Format(format, args));
		}
	}

	#endregion // NetTrace

	#region DclConsole

	/// <summary>
	/// Console output of the device layer.
	/// </summary>
	internal static class DclConsole
	{
		public static void WriteLine(string format, params object[] args)
		{
			Console.WriteLine(format, args);
		}
	}

	#endregion // DclConsole
}
