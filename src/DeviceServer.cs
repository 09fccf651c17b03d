/*
 * Holds one native device connection that any number of instances share. The first instance
 * constructed connects and starts a KeyServer, and later instances only raise a shared counter.
 * The last instance disposed clears every static handler list, stops the KeyServer and
 * disconnects. Key press and release handlers live in static per-key lists, so a handler
 * registered through any instance is reached when the static KeyEvent dispatches a key and mode.
 * Most jog, joystick, increment, speed, align, go-to-position and fixed-value jogging members make
 * a native AdaptDevice call and report failure the same way: managed exceptions go to
 * ExceptionHelp, and a negative return code is cast to ReturnCodeRobAPI and reported with the
 * native error text.
 */
using System;

namespace DRAVEVIO.Robotics.Dcl.Internal
{
	#region DeviceServer class
	/// <summary>
	/// Connection lifetime is reference counted across instances through static fields, so every
	/// constructed instance must be disposed to let the count return to zero. The class can also be
	/// disposed through the explicit IDisposable implementation at its end.
	/// </summary>
	internal class DeviceServer : DclBase, IDisposable
	{
		#region Fields
		/// <summary>
		/// Source name given to ExceptionHelp by the static KeyEvent and by the Jog members that
		/// report by file rather than by instance.
		/// </summary>
		private const string FileName = "DeviceServer.cs";
		/// <summary>
		/// One and only AdaptDCL connection is used
		///   by all instances of DclDevice.
		/// </summary>
		private static int _client = -1;
		/// <summary>
		/// Number of DclDevice instances.
		/// </summary>
		private static int _noOfInstances = 0;
		/// <summary>
		/// Connection has been established.
		/// </summary>
		private bool _bConnected = false;
		/// <summary>
		/// Created and started only when the first instance connects, and stopped and set to null
		/// when the instance count returns to zero.
		/// </summary>
		private static KeyServer _keyServer = null;		// Private Events Thread
		/// <summary>
		/// Shared subscriber list for IncrementalModeTypeChanged. It is created on the first
		/// subscription through any instance and set to null when the last instance is disposed.
		/// </summary>
		private static StaticDelegate<EventHandler> _incrementalModeTypeChangeHandler = null;
		/// <summary>
		/// Guards _noOfInstances and the connect, disconnect, KeyServer start and KeyServer stop
		/// steps. It is created in the static constructor, so it exists before any instance
		/// constructor locks on it.
		/// </summary>
		private static object _lockObj;
		/// <summary>
		/// There is one static list per key and per press or release. Each list is created lazily
		/// by its event's add accessor, read by KeyEvent and set to null when the last instance is
		/// disposed, so subscriptions made through one instance are shared by all.
		/// </summary>
		private static StaticDelegate<DeviceKeyEventHandler> _evtStart;
		private static StaticDelegate<DeviceKeyEventHandler> _evtStartUp;
		private static StaticDelegate<DeviceKeyEventHandler> _evtStop;
		private static StaticDelegate<DeviceKeyEventHandler> _evtStopUp;
		private static StaticDelegate<DeviceKeyEventHandler> _evtForward;
		private static StaticDelegate<DeviceKeyEventHandler> _evtForwardUp;
		private static StaticDelegate<DeviceKeyEventHandler> _evtBackward;
		private static StaticDelegate<DeviceKeyEventHandler> _evtBackwardUp;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser1;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser1Up;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser2;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser2Up;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser3;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser3Up;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser4;
		private static StaticDelegate<DeviceKeyEventHandler> _evtUser4Up;
		private static StaticDelegate<DeviceKeyEventHandler> _evtHoldToRun1;
		private static StaticDelegate<DeviceKeyEventHandler> _evtHoldToRun1Up;
		private static StaticDelegate<DeviceKeyEventHandler> _evtHoldToRun2;
		private static StaticDelegate<DeviceKeyEventHandler> _evtHoldToRun2Up;
		private static StaticDelegate<DeviceKeyEventHandler> _evtMechs;
		private static StaticDelegate<DeviceKeyEventHandler> _evtMechsUp;
		private static StaticDelegate<DeviceKeyEventHandler> _evtMotionModeLR;
		private static StaticDelegate<DeviceKeyEventHandler> _evtMotionModeLRUp;
		private static StaticDelegate<DeviceKeyEventHandler> _evtMotionModeA12;
		private static StaticDelegate<DeviceKeyEventHandler> _evtMotionModeA12Up;
		private static StaticDelegate<DeviceKeyEventHandler> _evtIncrement;
		private static StaticDelegate<DeviceKeyEventHandler> _evtIncrementUp;
		/// <summary>
		/// Written only by the JogMode setter, and only after the native call succeeds. The JogMode
		/// getter asks the device and does not read this field.
		/// </summary>
		private JogModeType _jogMode = JogModeType.Axis1To3;
		#endregion

		#region Constructor
		/// <summary>
		/// Puts the shared state into its idle values: a connection handle of -1, no instances, no
		/// KeyServer and no increment handlers.
		/// </summary>
		static DeviceServer()
		{
			#region Static field initialization
			_client = -1;
			_noOfInstances = 0;
			_keyServer = null;
			_incrementalModeTypeChangeHandler = null;
			#endregion
			// Created here, before any instance exists, because every constructor and Dispose call
			// locks on it.
			_lockObj = new Object();		// class-owned lock
		}
		/// <summary>
		/// Only the first instance connects. Later instances leave rc at 0, so they count as
		/// connected and just raise the shared count. For example, with two live instances a third
		/// finds _noOfInstances == 2, skips Connect, and the count becomes 3.
		/// </summary>
		public DeviceServer() {
			int rc = 0;
			try {
				lock (_lockObj) {
					if (_noOfInstances==0) {
						// Connect fills the shared _client handle. A non-negative result means
						// success, and only then is the KeyServer created and started to deliver
						// key events.
						if ((rc=Internal.AdaptDevice.Connect( ControllerUrl, ClientID, ref _client )) >= 0) {
							_keyServer = new KeyServer();
							_keyServer.Start();
						}
						else {
							_bConnected = false;
						}
					}
					// Reached both after a fresh connection and when an existing one is reused. A
					// failed Connect leaves the count at zero, so the next instance tries to
					// connect again.
					if (rc >= 0) {
						_bConnected = true;
						_noOfInstances++;
					}
				}
			}
			catch (Exception ex) {
				// If Connect throws, rc stays 0, so the error is reported only here and not again
				// by the return code check below.
				ExceptionHelp.GenerateException(this, "DeviceServer", ex );
			}
			// The return code is checked outside the lock, so the lock is released before the
			// error is traced in hex and raised with its native text.
			if( rc < 0 ) {
				NetTrace.Write("[Dcl.DeviceServer] AdtConnect FAILED (error code: {0:X})\n", rc );
				ExceptionHelp.GenerateException( this, "DeviceServer",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
			} // else: ok
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Only instances that counted themselves as connected decrement the shared count, so an
		/// instance whose connect failed leaves the shared connection alone. IsDisposed keeps a
		/// second call on the same instance from decrementing again.
		/// </summary>
		protected override void Dispose(Boolean disposing) {
			try {
				if (!IsDisposed) {
					try {
						int rc = 0;
						if (_bConnected) {
							lock (_lockObj) {
								// rc keeps the count after the decrement, so a value below zero
								// can still be traced once the lock is released.
								_noOfInstances--;
								rc = _noOfInstances;
								// The last instance out tears down the shared state: every key and
								// increment handler list is dropped, the KeyServer is stopped and
								// the native handle is disconnected. An instance created
								// afterwards connects again, and its handlers must be subscribed
								// again.
								if (_noOfInstances <= 0) {
									// Clamped back to zero because the constructor connects only
									// when the count is exactly 0. A negative count would make the
									// next instance skip Connect.
									_noOfInstances = 0;
									_bConnected = false;
									_incrementalModeTypeChangeHandler = null;
									_evtStart = null;
									_evtStartUp = null;
									_evtStop = null;
									_evtStopUp = null;
									_evtForward = null;
									_evtForwardUp = null;
									_evtBackward = null;
									_evtBackwardUp = null;
									_evtUser1 = null;
									_evtUser1Up = null;
									_evtUser2 = null;
									_evtUser2Up = null;
									_evtUser3 = null;
									_evtUser3Up = null;
									_evtUser4 = null;
									_evtUser4Up = null;
									_evtHoldToRun1 = null;
									_evtHoldToRun1Up = null;
									_evtHoldToRun2 = null;
									_evtHoldToRun2Up = null;
									_evtMechs = null;
									_evtMechsUp = null;
									_evtMotionModeLR = null;
									_evtMotionModeLRUp = null;
									_evtMotionModeA12 = null;
									_evtMotionModeA12Up = null;
									_evtIncrement = null;
									_evtIncrementUp = null;

									// The null check lets teardown continue when no KeyServer was
									// ever created.
									if (_keyServer!=null) {
										_keyServer.Stop();
										_keyServer = null;
									}
									// Runs after the KeyServer is stopped and still under the
									// lock, so a constructor on another thread cannot connect in
									// between.
									Internal.AdaptDevice.Disconnect( _client );
								}
							}
							// A negative rc means the shared count was decremented below zero. It
							// is only traced, because the count has already been clamped to zero.
							if (rc < 0) {
								NetTrace.Write("[Dcl.DeviceServer] Too many Dispose...¨\n");
							}
						}
					} finally {
						// In a finally block, so the base class disposal runs even when teardown
						// throws.
						base.Dispose(disposing);
					}
				}
			} catch (Exception ex) {
				// Errors during disposal go to HandleException, not GenerateException as in the
				// rest of the class.
				ExceptionHelp.HandleException( this, "Dispose", ex );
			}
		}
		#endregion

		// ---------------------------------------------------------------------
		#region Events
		#region Keys
		#region Events
		public event DeviceKeyEventHandler KeyStart
		{
			// The shared list is created on the first subscription, and this instance is passed to
			// the StaticDelegate together with the handler. Exceptions are routed to ExceptionHelp
			// with the accessor's name.
			add
			{
				try
				{
					if (_evtStart == null) 
						_evtStart = new StaticDelegate<DeviceKeyEventHandler>();
					_evtStart.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyStart", ex);
				}
			}
			// Removing a handler before any list exists does nothing.
			remove
			{
				try
				{
					if (_evtStart != null) 
						_evtStart.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyStart", ex);
				}
			}
		}

		/// <summary>
		/// This event and each one after it repeats the KeyStart pattern over its own static list.
		/// The Released and Release variants are the lists KeyEvent picks for DeviceKeyMode.Up.
		/// </summary>
		public event DeviceKeyEventHandler KeyStartRelease
		{
			add
			{
				try
				{
					if (_evtStartUp == null) 
						_evtStartUp = new StaticDelegate<DeviceKeyEventHandler>();
					_evtStartUp.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyStartRelease", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtStartUp != null) 
						_evtStartUp.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyStartRelease", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyStop
		{
			add
			{
				try
				{
					if (_evtStop == null) 
						_evtStop = new StaticDelegate<DeviceKeyEventHandler>();
					_evtStop.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyStop", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtStop != null) 
						_evtStop.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyStop", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyStopReleased
		{
			add
			{
				try
				{
					if (_evtStopUp == null) 
						_evtStopUp = new StaticDelegate<DeviceKeyEventHandler>();
					_evtStopUp.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyStopReleased", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtStopUp != null) 
						_evtStopUp.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyStopReleased", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyForward
		{
			add
			{
				try
				{
					if (_evtForward == null) 
						_evtForward = new StaticDelegate<DeviceKeyEventHandler>();
					_evtForward.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyForward", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtForward != null) 
						_evtForward.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyForward", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyForwardReleased
		{
			add
			{
				try
				{
					if (_evtForwardUp == null) 
						_evtForwardUp = new StaticDelegate<DeviceKeyEventHandler>();
					_evtForwardUp.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyForwardReleased", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtForwardUp != null) 
						_evtForwardUp.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyForwardReleased", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyBackward
		{
			add
			{
				try
				{
					if (_evtBackward == null) 
						_evtBackward = new StaticDelegate<DeviceKeyEventHandler>();
					_evtBackward.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyBackward", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtBackward != null) 
						_evtBackward.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyBackward", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyBackwardReleased
		{
			add
			{
				try
				{
					if (_evtBackwardUp == null) 
						_evtBackwardUp = new StaticDelegate<DeviceKeyEventHandler>();
					_evtBackwardUp.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyBackwardReleased", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtBackwardUp != null) 
						_evtBackwardUp.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyBackwardReleased", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser1
		{
			add
			{
				try
				{
					if (_evtUser1 == null) 
						_evtUser1 = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser1.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser1", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser1 != null) 
						_evtUser1.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser1", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser1Released
		{
			add
			{
				try
				{
					if (_evtUser1Up == null) 
						_evtUser1Up = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser1Up.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser1Released", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser1Up != null) 
						_evtUser1Up.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser1Released", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser2
		{
			add
			{
				try
				{
					if (_evtUser2 == null) 
						_evtUser2 = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser2.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser2", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser2 != null) 
						_evtUser2.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser2", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser2Released
		{
			add
			{
				try
				{
					if (_evtUser2Up == null) 
						_evtUser2Up = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser2Up.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser2Released", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser2Up != null) 
						_evtUser2Up.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser2Released", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser3
		{
			add
			{
				try
				{
					if (_evtUser3 == null) 
						_evtUser3 = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser3.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser3", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser3 != null) 
						_evtUser3.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser3", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser3Released
		{
			add
			{
				try
				{
					if (_evtUser3Up == null) 
						_evtUser3Up = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser3Up.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser3Released", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser3Up != null) 
						_evtUser3Up.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser3Released", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser4
		{
			add
			{
				try
				{
					if (_evtUser4 == null) 
						_evtUser4 = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser4.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser4", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser4 != null) 
						_evtUser4.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser4", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyUser4Released
		{
			add
			{
				try
				{
					if (_evtUser4Up == null) 
						_evtUser4Up = new StaticDelegate<DeviceKeyEventHandler>();
					_evtUser4Up.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyUser4Released", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtUser4Up != null) 
						_evtUser4Up.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyUser4Released", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyHoldToRun1
		{
			add
			{
				try
				{
					if (_evtHoldToRun1 == null) 
						_evtHoldToRun1 = new StaticDelegate<DeviceKeyEventHandler>();
					_evtHoldToRun1.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyHoldToRun1", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtHoldToRun1 != null) 
						_evtHoldToRun1.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyHoldToRun1", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyHoldToRun1Released
		{
			add
			{
				try
				{
					if (_evtHoldToRun1Up == null) 
						_evtHoldToRun1Up = new StaticDelegate<DeviceKeyEventHandler>();
					_evtHoldToRun1Up.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyHoldToRun1Released", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtHoldToRun1Up != null) 
						_evtHoldToRun1Up.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyHoldToRun1Released", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyHoldToRun2
		{
			add
			{
				try
				{
					if (_evtHoldToRun2 == null) 
						_evtHoldToRun2 = new StaticDelegate<DeviceKeyEventHandler>();
					_evtHoldToRun2.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyHoldToRun2", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtHoldToRun2 != null) 
						_evtHoldToRun2.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyHoldToRun2", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyHoldToRun2Released
		{
			add
			{
				try
				{
					if (_evtHoldToRun2Up == null) 
						_evtHoldToRun2Up = new StaticDelegate<DeviceKeyEventHandler>();
					_evtHoldToRun2Up.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyHoldToRun2Released", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtHoldToRun2Up != null) 
						_evtHoldToRun2Up.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyHoldToRun2Released", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyMechs
		{
			add
			{
				try
				{
					if (_evtMechs == null) 
						_evtMechs = new StaticDelegate<DeviceKeyEventHandler>();
					_evtMechs.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyMechs", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtMechs != null) 
						_evtMechs.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyMechs", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyMechsRelease
		{
			add
			{
				try
				{
					if (_evtMechsUp == null) 
						_evtMechsUp = new StaticDelegate<DeviceKeyEventHandler>();
					_evtMechsUp.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyMechsRelease", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtMechsUp != null) 
						_evtMechsUp.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyMechsRelease", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyMotionModeLR
		{
			add
			{
				try
				{
					if (_evtMotionModeLR == null) 
						_evtMotionModeLR = new StaticDelegate<DeviceKeyEventHandler>();
					_evtMotionModeLR.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyMotionModeLR", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtMotionModeLR != null) 
						_evtMotionModeLR.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyMotionModeLR", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyMotionModeLRRelease
		{
			add
			{
				try
				{
					if (_evtMotionModeLRUp == null) 
						_evtMotionModeLRUp = new StaticDelegate<DeviceKeyEventHandler>();
					_evtMotionModeLRUp.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyMotionModeLRRelease", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtMotionModeLRUp != null) 
						_evtMotionModeLRUp.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyMotionModeLRRelease", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyMotionModeA12
		{
			add
			{
				try
				{
					if (_evtMotionModeA12 == null) 
						_evtMotionModeA12 = new StaticDelegate<DeviceKeyEventHandler>();
					_evtMotionModeA12.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyMotionModeA12", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtMotionModeA12 != null) 
						_evtMotionModeA12.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyMotionModeA12", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyMotionModeA12Release
		{
			add
			{
				try
				{
					if (_evtMotionModeA12Up == null) 
						_evtMotionModeA12Up = new StaticDelegate<DeviceKeyEventHandler>();
					_evtMotionModeA12Up.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyMotionModeA12Release", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtMotionModeA12Up != null) 
						_evtMotionModeA12Up.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyMotionModeA12Release", ex);
				}
			}
		}

		/// <summary>
		/// Dispatched from KeyEvent like the other keys. It is separate from
		/// IncrementalModeTypeChanged, which fires from the Increment setter instead.
		/// </summary>
		public event DeviceKeyEventHandler KeyIncrement
		{
			add
			{
				try
				{
					if (_evtIncrement == null) 
						_evtIncrement = new StaticDelegate<DeviceKeyEventHandler>();
					_evtIncrement.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyIncrement", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtIncrement != null) 
						_evtIncrement.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyIncrement", ex);
				}
			}
		}

		public event DeviceKeyEventHandler KeyIncrementRelease
		{
			add
			{
				try
				{
					if (_evtIncrementUp == null) 
						_evtIncrementUp = new StaticDelegate<DeviceKeyEventHandler>();
					_evtIncrementUp.Add(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "add KeyIncrementRelease", ex);
				}
			}
			remove
			{
				try
				{
					if (_evtIncrementUp != null) 
						_evtIncrementUp.Remove(this, value);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(this, "remove KeyIncrementRelease", ex);
				}
			}
		}

		#endregion

		/// <summary>
		/// Takes a key and a mode and calls every handler in the matching static list; for example,
		/// DeviceKey.Stop with DeviceKeyMode.Up selects _evtStopUp. Nothing is called if the key is
		/// not listed in the switch or the mode is neither Down nor Up. Nothing is called either if
		/// the chosen list was never created or was cleared by the last Dispose.
		/// </summary>
		internal static void KeyEvent( DeviceKey key, DeviceKeyMode mode, uint time ) {
			#region Select event/delegate to fire
			StaticDelegateBase evt = null;
			try {
				switch( key ) {
				case DeviceKey.Start:
					if( mode==DeviceKeyMode.Down )  evt = _evtStart;
					else if( mode==DeviceKeyMode.Up )  evt = _evtStartUp;
					break;
				case DeviceKey.Stop:
					if( mode==DeviceKeyMode.Down )  evt = _evtStop;
					else if( mode==DeviceKeyMode.Up )  evt = _evtStopUp;
					break;
				case DeviceKey.Forward:
					if( mode==DeviceKeyMode.Down )  evt = _evtForward;
					else if( mode==DeviceKeyMode.Up )  evt = _evtForwardUp;
					break;
				case DeviceKey.Backward:
					if( mode==DeviceKeyMode.Down )  evt = _evtBackward;
					else if( mode==DeviceKeyMode.Up )  evt = _evtBackwardUp;
					break;
				case DeviceKey.User1:
					if( mode==DeviceKeyMode.Down )  evt = _evtUser1;
					else if( mode==DeviceKeyMode.Up )  evt = _evtUser1Up;
					break;
				case DeviceKey.User2:
					if( mode==DeviceKeyMode.Down )  evt = _evtUser2;
					else if( mode==DeviceKeyMode.Up )  evt = _evtUser2Up;
					break;
				case DeviceKey.User3:
					if( mode==DeviceKeyMode.Down )  evt = _evtUser3;
					else if( mode==DeviceKeyMode.Up )  evt = _evtUser3Up;
					break;
				case DeviceKey.User4:
					if( mode==DeviceKeyMode.Down )  evt = _evtUser4;
					else if( mode==DeviceKeyMode.Up )  evt = _evtUser4Up;
					break;
				case DeviceKey.HoldToRun1:
					if( mode==DeviceKeyMode.Down )  evt = _evtHoldToRun1;
					else if( mode==DeviceKeyMode.Up )  evt = _evtHoldToRun1Up;
					break;
				case DeviceKey.HoldToRun2:
					if( mode==DeviceKeyMode.Down )  evt = _evtHoldToRun2;
					else if( mode==DeviceKeyMode.Up )  evt = _evtHoldToRun2Up;
					break;
				case DeviceKey.Mechs:
					if( mode==DeviceKeyMode.Down )  evt = _evtMechs;
					else if( mode==DeviceKeyMode.Up )  evt = _evtMechsUp;
					break;
				case DeviceKey.MotionModeLR:
					if( mode==DeviceKeyMode.Down )  evt = _evtMotionModeLR;
					else if( mode==DeviceKeyMode.Up )  evt = _evtMotionModeLRUp;
					break;
				case DeviceKey.MotionModeA12:
					if( mode==DeviceKeyMode.Down )  evt = _evtMotionModeA12;
					else if( mode==DeviceKeyMode.Up )  evt = _evtMotionModeA12Up;
					break;
				case DeviceKey.Increment:
					if( mode==DeviceKeyMode.Down )  evt = _evtIncrement;
					else if( mode==DeviceKeyMode.Up )  evt = _evtIncrementUp;
					break;
				}
			} catch (Exception ex) {
				// The method is static and has no instance to report against, so errors are
				// reported under FileName.
				ExceptionHelp.GenerateException( FileName, "KeyEvent", ex );
			}
			#endregion
			if( evt !=null ) {
				try {
					// Each handler is called separately with no arguments. An exception from one
					// handler is passed to HandleException, and the remaining handlers still run.
					Delegate[] delegates = evt.GetInvocationList();
					if (delegates!=null) {
						for (int i=0; i<delegates.Length; ++i) {
							Delegate handler = delegates[i];
							try {
								((DeviceKeyEventHandler)handler)();
							} catch (Exception ex) {
								ExceptionHelp.HandleException( FileName, "KeyEvent EventHandler()", ex );
							}
						}
					}
				} catch (Exception ex){
					// Reached only if getting or walking the invocation list fails. The message is
					// traced before the exception is generated.
					NetTrace.Write("[Dcl.DeviceServer] EventHandler() Exception: {0}", ex.Message);
					ExceptionHelp.GenerateException( FileName, "KeyEvent EventHandler()", ex );
				}
			}
		}

		#endregion Events
		#endregion Events

		// ---------------------------------------------------------------------
		#region Jog
		public void GetJogStatus( ref int status, ref bool enabled )
		{
			// temp receives the native enabled flag as an int, while status is written straight
			// into the caller's variable.
			int rc = 0;
			int temp = 0;
			try {
				// The device reports the enabled flag as an int: nonzero is true, zero is false.
				rc = Internal.AdaptDevice.GetJogStatus(ref status, ref temp);
				enabled = (temp != 0);
			} catch( Exception ex ) {
				ExceptionHelp.GenerateException( FileName, "get JogStatus",	ex );
			}
			// A negative return code is cast to ReturnCodeRobAPI and reported with
			// GetLastErrorGeneral's text. Each later member that checks rc follows this same
			// pattern.
			if( rc < 0 )
				ExceptionHelp.GenerateException( FileName, "get JogStatus",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
	
		}

		public void ReadJoystick( bool raw, ref int kx, ref int ky, ref int kz )
		{
			int rc = 0;
			try {
				// raw is passed as 1 or 0, and the three axis values come back through the ref
				// parameters.
				rc = Internal.AdaptDevice.ReadJoystick( (raw?1:0), ref kx, ref ky, ref kz );
			} catch( Exception ex ) {
				ExceptionHelp.GenerateException( FileName, "ReadJoystick", ex );
			}
			if( rc < 0 )
				ExceptionHelp.GenerateException( FileName, "ReadJoystick",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
		}

		/// <summary>
		/// The getter always reads the mode from the device and traces a failed read to DclConsole
		/// before reporting it. mode starts at 0, so a failed read that does not throw yields
		/// (JogModeType)0.
		/// </summary>
		public JogModeType JogMode {
			get {
				int mode = 0;
				int rc = 0;
				try {
					rc = Internal.AdaptDevice.GetJogMode( out mode );
					if( rc < 0 )
						DclConsole.WriteLine( "[Dcl.DeviceServer] GetJogMode FAILED (error Jcode: {0:X})", rc );
				} catch( Exception ex ) {
					ExceptionHelp.GenerateException( this, "get JogMode", ex );
				}
				if( rc < 0 )
					ExceptionHelp.GenerateException( this, "get JogMode",
						(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
				return (JogModeType)mode;
			}
			set {
				int rc = 0;
				try {
					// The cached _jogMode changes only when SetJogMode returns a non-negative
					// code. Otherwise the failure is traced here and reported by the check below.
					if( (rc=Internal.AdaptDevice.SetJogMode( (int)value ))>=0 )
						_jogMode = value;
					else DclConsole.WriteLine( "[Dcl.DeviceServer] SetJogMode FAILED (error code: {0:X})", rc );
				} catch( Exception ex ) {
					ExceptionHelp.GenerateException( this, "set JogMode", ex );
				}
				if( rc < 0 )
					ExceptionHelp.GenerateException( this, "set JogMode",
						(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
			}
		}

		/// <summary>
		/// changeCount is zeroed first, so it has a defined value if the native call throws. A
		/// GeneralException is passed on through ReThrowException, other exceptions are wrapped,
		/// and jogData stays null when the call throws.
		/// </summary>
		public JogData[] GetAllJogData( out int changeCount ) {
			JogData[] jogData = null;
			changeCount = 0;
			try {
				jogData = Internal.AdaptDevice.GetAllJogData( ref changeCount );
			} catch( GeneralException ex ) {
				ExceptionHelp.ReThrowException( this, "GetAllJogData", ex );
			} catch( Exception ex ) {
				ExceptionHelp.GenerateException( this, "GetAllJogData", ex );
			}
			return jogData;
		}
		/// <summary>
		/// Write-only. It pushes the caller's value to the native change counter, tracing and then
		/// reporting a negative return code.
		/// </summary>
		public int JogDataChangeCount {
			set {
				int rc = 0;
				try {
					if( (rc=Internal.AdaptDevice.SetJogDataChangeCount( value ))<0 )
						DclConsole.WriteLine( "[Dcl.DeviceServer] SetJogDataChangeCount FAILED (error code: {0:X})", rc );
				} catch( Exception ex ) {
					ExceptionHelp.GenerateException( this, "set JogDataChangeCount", ex );
				}
				if( rc < 0 )
					ExceptionHelp.GenerateException( this, "set JogDataChangeCount",
						(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
			}
		}
		/// <summary>
		/// Returns true only when the native call succeeds and reports a positive count. For
		/// example, current 3 gives true and current 0 gives false. A negative rc is reported and
		/// bRes stays false.
		/// </summary>
		public bool CheckJogDataChangeCount() {
			int rc = 0;
			int current = 0;
			bool bRes = false;
			try {
				rc = Internal.AdaptDevice.CheckJogDataChangeCount(ref current);
				if (rc >= 0 && current > 0) {
					bRes = true;
				}
			} catch (Exception ex) {
				ExceptionHelp.GenerateException( this, "CheckJogDataChangeCount", ex );
			}

			if (rc < 0) {
				ExceptionHelp.GenerateException( this, "CheckJogDataChangeCount", 
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc));
			}

			return bRes;
		}

		/// <summary>
		/// Write-only flag passed directly to the native layer.
		/// </summary>
		public bool SwitchJoystickDirections {
			set {
				int rc = 0;
				try {
					rc = Internal.AdaptDevice.SetSwitchJoystickDirections(value);
				} catch( Exception ex ) {
					ExceptionHelp.GenerateException( this, "set SwitchJoystickDirections", ex );
				}
				if( rc < 0 )
					ExceptionHelp.GenerateException( this, "set SwitchJoystickDirections", 
						(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
			}
		}

		/// <summary>
		/// The native call fills the caller's step-size structure in place through the ref
		/// parameter.
		/// </summary>
		public void GetIncrementStepData( ref Internal.RobIncrementalStepSizesFP _increments )
		{
			int rc = 0;
			
			try
			{
				rc = Internal.AdaptDevice.GetIncrementalStepSizes( ref _increments );
			}
			catch( Exception ex )
			{
				ExceptionHelp.GenerateException( this, "GetIncrementStepData", ex );
			}

			if( rc < 0 )
				ExceptionHelp.GenerateException( this, "GetIncrementStepData",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
		}


		/// <summary>
		/// The getter converts the native int to IncrementalModeType only on success. Otherwise it
		/// leaves the enum's default value and reports the error.
		/// </summary>
		public DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType Increment
		{
			get {
				DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType iOutValue
					= default(DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType);
				int rc = 0;
				try
				{
					int iValue = 0;
					rc = Internal.AdaptDevice.GetIncrement( out iValue );
					if( rc >= 0 )
					{
						iOutValue = (DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType)iValue;
					}
				}
				catch( Exception ex )
				{
					ExceptionHelp.GenerateException( this, "get Increment", ex );
				}

				if( rc < 0 )
					ExceptionHelp.GenerateException( this, "get Increment",
						(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
				return iOutValue;
			}
			set {
				int rc = 0;
				try {
					// Subscribers are notified right after SetIncrement and before rc is checked,
					// with this as the sender and null event arguments. Each handler's exception
					// is handled separately, so the other handlers still run.
					rc = Internal.AdaptDevice.SetIncrement( (int)value );
					if( _incrementalModeTypeChangeHandler != null )
                    {
						// different thread!
			            Delegate[] delegates = _incrementalModeTypeChangeHandler.GetInvocationList();
			            if (delegates!=null) {
				            for( int i=0; i<delegates.Length; ++i ) {
					            Delegate handler = delegates[i];
					            try {
						            ((EventHandler)handler)( this, null);
					            } catch( Exception ex ) {
						            ExceptionHelp.HandleException( this, "set Increment EventHandler", ex );
					            }
				            }
			            }
                    }
				} catch( Exception ex ) {
					ExceptionHelp.GenerateException( this, "set Increment", ex );
				}
				if( rc < 0 )
					ExceptionHelp.GenerateException( this, "set Increment", 
						(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
			}
		}

		/// <summary>
		/// Unlike the key events, these accessors have no exception wrapping. The list is shared by
		/// all instances and cleared by the last Dispose.
		/// </summary>
		public event EventHandler IncrementalModeTypeChanged
		{
			add
			{
				if (_incrementalModeTypeChangeHandler==null)
					_incrementalModeTypeChangeHandler = new StaticDelegate<EventHandler>();
				_incrementalModeTypeChangeHandler.Add(this,value);
			}
			remove
			{
				if (_incrementalModeTypeChangeHandler!=null)
					_incrementalModeTypeChangeHandler.Remove(this,value);
			}
		}
		/// <summary>
		/// The getter hands the native return value to the caller as the ratio itself, without the
		/// negative check the setter applies.
		/// </summary>
		public int SpeedRatio {
			get {
				int rc = 0;
				try {
					rc = Internal.AdaptDevice.GetSpeedRatio();
				} catch( Exception ex ) {
					ExceptionHelp.GenerateException( this, "get SpeedRatio", ex );
				}
				return rc;
			}
			set {
				int rc = 0;
				try {
					rc = Internal.AdaptDevice.SetSpeedRatio( value );
				} catch( Exception ex ) {
					ExceptionHelp.GenerateException( this, "set SpeedRatio", ex );
				}
				if( rc < 0 )
					ExceptionHelp.GenerateException( this, "set SpeedRatio", 
						(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
			}
		}

		#endregion

		// ---------------------------------------------------------------------
		#region Align
		public void StartAlign()
		{
			// StartAlign and StopAlign each make one native call and use the standard return code
			// reporting.
			int rc = 0;
			try {
				rc = Internal.AdaptDevice.StartAlign();
			} catch( Exception ex ) {
				ExceptionHelp.GenerateException( this, "StartAlign", ex );
			}
			if( rc < 0 )
				ExceptionHelp.GenerateException( this, "StartAlign", 
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
		}
		/// <summary>
		/// Maps the setting name to its enum number: "OnlyNormalTasks" gives 0, "AllTasks" gives 1,
		/// and any other string gives -1. The string is passed to the native SetTPSetting whichever
		/// case matched, and that call's return code is not checked here.
		/// </summary>
		public int SetTPSetting(string taskId)
		{
			int nRem = 0;
			if (taskId == (TaskPanelSetting.OnlyNormalTasks).ToString()){
				nRem=(int)TaskPanelSetting.OnlyNormalTasks;
			}else if (taskId == (TaskPanelSetting.AllTasks).ToString()){
				nRem=(int)TaskPanelSetting.AllTasks;
			}else
				nRem=-1;

            Internal.AdaptDevice.SetTPSetting(taskId);
            return nRem;
		}
		/// <summary>
		/// The values are the numbers SetTPSetting returns, and the names, through ToString, are
		/// the strings it compares against.
		/// </summary>
		public enum TaskPanelSetting
		{
			// Summary: Flag to onlu show the normal tasks 
			OnlyNormalTasks = 0,
			// Summary: Flag to show all the tasks including the background ones 
			AllTasks = 1,
		};
		public void StopAlign()
		{
			int rc = 0;
			try {
				rc = Internal.AdaptDevice.StopAlign();
			} catch( Exception ex ) {
				ExceptionHelp.GenerateException( this, "StopAlign", ex );
			}
			if( rc < 0 )
				ExceptionHelp.GenerateException( this, "StopAlign", 
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc) );
		}
		#endregion

		// ---------------------------------------------------------------------
		#region GoToPosition
		public void StartGoToPosition( DRAVEVIO.Robotics.Controllers.RapidDomain.RobTarget target)
		{
			try
			{
				// Converts the target to its string form and lets the string overload do the work.
				// A GeneralException from that overload is passed on through ReThrowException
				// rather than being wrapped again.
				StartGoToPosition(target.ToString());
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "StartGoToPosition", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "StartGoToPosition", ex);
			}
		}
		public void StartGoToPosition(string target)
		{
			int rc = 0;
			try
			{
				// The target is handed to the native layer before the start call. If SetTarget
				// throws, the native StartGoToPosition is not reached.
				SetTarget(target);
				rc = Internal.AdaptDevice.StartGoToPosition();
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "StartGoToPosition", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "StartGoToPosition", ex);
			}
			// rc here holds only the StartGoToPosition code, because SetTarget reports its own
			// failures.
			if (rc < 0)
				ExceptionHelp.GenerateException(this, "StartGoToPosition",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc));
		}

		public void StopGoToPosition()
		{
			int rc = 0;
			try
			{
				rc = Internal.AdaptDevice.StopGoToPosition();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "StopGoToPosition", ex);
			}
			if (rc < 0)
				ExceptionHelp.GenerateException(this, "StopGoToPosition",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc));
		}
		#endregion

		// ---------------------------------------------------------------------
		#region JogWithFixedValues
		public void StartJoggingWithFixedValues(int value1, int value2, int value3)
		{
			int rc = 0;
			try
			{
				// The three values are forwarded unchanged to the native call.
				rc = Internal.AdaptDevice.StartJoggingWithFixedValues(value1, value2, value3);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "StartJoggingWithFixedValues", ex);
			}
			if (rc < 0)
				ExceptionHelp.GenerateException(this, "StartJoggingWithFixedValues",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc));
		}

		public void StopJogging()
		{
			int rc = 0;
			try
			{
				rc = Internal.AdaptDevice.StopJogging();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "StopJogging", ex);
			}
			if (rc < 0)
				ExceptionHelp.GenerateException(this, "StopJogging",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc));
		}
		#endregion

		//==================================================
		#region Private methods
		private void SetTarget(DRAVEVIO.Robotics.Controllers.RapidDomain.RobTarget target)
		{
			int rc = 0;
			try
			{
				// Same as the string overload, except that the RobTarget is first converted with
				// ToString.
				rc = Internal.AdaptDevice.SetTarget(target.ToString());
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "SetTarget", ex);
			}
			if (rc < 0)
				ExceptionHelp.GenerateException(this, "SetTarget",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc));
		}
		private void SetTarget(string target)
		{
			int rc = 0;
			try
			{
				// Passes the target string to the native layer. StartGoToPosition(string) calls
				// this before starting.
				rc = Internal.AdaptDevice.SetTarget(target);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "SetTarget", ex);
			}
			if (rc < 0)
				ExceptionHelp.GenerateException(this, "SetTarget",
					(ReturnCodeRobAPI)rc, null, Internal.AdaptDevice.GetLastErrorGeneral(rc));
		}


#endregion

		#region IDisposable Members

		/// <summary>
		/// Explicit interface entry point. It calls the base class's parameterless Dispose, not the
		/// Dispose(Boolean) override above.
		/// </summary>
		void IDisposable.Dispose() 
		{
			base.Dispose();
		}
		#endregion

	}
	
	#endregion

}
