using System;

namespace DRAVEVIO.Robotics.Dcl
{
	#region DclBase

	/// <summary>
	/// Base of the device layer's classes. ControllerUrl and ClientID are the settings that the
	/// first DeviceServer connects with, so the caller sets them before creating one.
	/// </summary>
	internal abstract class DclBase
	{
		public static string ControllerUrl { get; set; }

		public static uint ClientID { get; set; }

		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Overrides release their own resources, then call this base, which marks the instance
		/// disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			IsDisposed = true;
		}
	}

	#endregion // DclBase

	#region FPBase

	/// <summary>
	/// Base of the device layer's worker classes, such as KeyServer.
	/// </summary>
	internal abstract class FPBase
	{
	}

	#endregion // FPBase
}
