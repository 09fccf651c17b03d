using System;
using System.Runtime.InteropServices;
using System.Threading;

using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Dcl.Internal
{
	internal class KeyServer : FPBase
	{
		private Boolean _continue = false;
		private Thread _thread = null;

		public KeyServer() : base()
		{
		}

		[DllImport("AdaptDevice.dll", EntryPoint = "WaitForDeviceEvents")]
		private static extern Int32 WaitForDeviceEvents(Int32 timeout, ref DeviceKey refKey, ref DeviceKeyMode refMode, ref UInt32 refTime);

		[DllImport("AdaptDevice.dll", EntryPoint = "EndWait")]
		private static extern void EndWait();

		/// <summary>
		/// Runs on the KeyEvents thread until Stop clears _continue, Start replaces the thread, or
		/// the native wait returns a negative code.
		/// </summary>
		private void GetKeyEvents()
		{
			try
			{
				NetTrace.DebugWrite("[Dcl.KeyServer] GetKeyEvents() Started\n");

				Int32 rc = 0;
				while (_continue && _thread == Thread.CurrentThread)
				{
					try
					{
						DeviceKey deviceKeyPhys = DeviceKey.Unknown;
						DeviceKeyMode keyMode = DeviceKeyMode.Unknown;
						UInt32 time = 0;

						// Use a timeout of 10 seconds in order to be able to stop the thread
						// when the WaitForDeviceEvents()-function is responding too slow.
                        rc = WaitForDeviceEvents(10000, ref deviceKeyPhys, ref keyMode, ref time);
                        if (rc == 0) {
                            // Inform all classes that something has happened...
                            DeviceServer.KeyEvent(deviceKeyPhys, keyMode, time);
                        } else if (rc < 0) {
							// A negative code ends the thread; Start must be called again to
							// resume listening.
							_continue = false;
							break;
						}
					}
					catch (Exception e)
					{
						// Handle and log exception...
						ExceptionHelp.HandleException(this, "GetKeyEvents", e);
						ExceptionHelp.TraceHandledSystemExceptions(this, "GetKeyEvents", e);

						NetTrace.Write("[Dcl.KeyServer] GetKeyEvents() Exception: {0}\n", e.Message);
						DclConsole.WriteLine("[Dcl.KeyServer] GetKeyEvents() Exception: {0}", e.Message);
						// Pause before the next wait, so a call that keeps failing does not spin.
						Thread.Sleep(1000);
					}
				}

				NetTrace.DebugWrite("[Dcl.KeyServer] GetKeyEvents() Done: 0x{0:x}\n", rc);
			}
			catch (Exception e)
			{
				// This is a overall exception handler to make sure that DCL will not 
				// crash and take down the whole process!
				ExceptionHelp.GenerateException(this, "GetKeyEvents", e);
			}
		}

		public void Start()
		{
			try
			{
				DclConsole.WriteLine("[Dcl.KeyServer] Start()");

				// Guards against starting a second listener thread while one is running.
				if (!_continue)
				{
					ThreadStart threadStart = new ThreadStart(GetKeyEvents);
					Thread thread = new Thread(threadStart);
					thread.Name = "KeyEvents";
					// Set before the thread starts so the loop condition is already true on its
					// first check. An older thread still in a handler sees it is replaced and ends.
					_continue = true;
					_thread = thread;
					thread.Start();
				}
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "Start", e);
			}
		}

		public void Stop()
		{
			try
			{
				DclConsole.WriteLine("[Dcl.KeyServer] Stop()");

				// Clear the flag first, then release the blocked native wait, so the loop sees
				// false when it wakes.
				_continue = false;

				EndWait();
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "Stop", e);
			}
		}
	}
}
