using System;
using System.Runtime.ExceptionServices;

using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics
{
	#region ReturnCodeRobAPI

	/// <summary>
	/// A return code of the device. Negative values are failures; the device defines them, and
	/// its error text tells what each one means.
	/// </summary>
	internal enum ReturnCodeRobAPI
	{
	}

	#endregion // ReturnCodeRobAPI

	#region GeneralException

	/// <summary>
	/// Raised by the device layer, either for a failing device call, carrying its return code and
	/// the device's error text, or wrapping another exception.
	/// </summary>
	internal class GeneralException : Exception
	{
		public ReturnCodeRobAPI ReturnCode { get; }

		public GeneralException(string message, ReturnCodeRobAPI returnCode, Exception innerException)
			: base(message, innerException)
		{
			ReturnCode = returnCode;
		}
	}

	#endregion // GeneralException

	#region ExceptionHelp

	/// <summary>
	/// Raises and traces the device layer's errors. The source is the raising object, or the
	/// name of the file for static code.
	/// </summary>
	internal static class ExceptionHelp
	{
		internal static void GenerateException(object source, string method, Exception ex)
		{
			throw new GeneralException(string.Format("[{0}] {1}: {2}", SourceName(source), method, ex.Message), default(ReturnCodeRobAPI), ex);
		}

		internal static void GenerateException(object source, string method, ReturnCodeRobAPI code, Exception inner, string info)
		{
			throw new GeneralException(string.Format("[{0}] {1} failed ({2}): {3}", SourceName(source), method, (int)code, info), code, inner);
		}

		internal static void ReThrowException(object source, string method, GeneralException ex)
		{
			ExceptionDispatchInfo.Throw(ex);
		}

		internal static void HandleException(object source, string method, Exception ex)
		{
			NetTrace.Write("[{0}] {1} handled: {2}\n", SourceName(source), method, ex.Message);
		}

		internal static void TraceHandledSystemExceptions(object source, string method, Exception ex)
		{
			NetTrace.DebugWrite("[{0}] {1} handled: {2}\n", SourceName(source), method, ex);
		}

		private static string SourceName(object source)
		{
			return source as string ?? source?.GetType().Name;
		}
	}

	#endregion // ExceptionHelp
}
