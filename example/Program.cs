/*
 * Connects to the device with the static settings, then injects a press and a release of the Start
 * key through the native library and waits up to five seconds for the release handler, which runs
 * on the key thread. Next it sets and prints the jog mode, increment and speed ratio, lists each
 * unit's jog data and the three step sets, and runs a fixed-value jog, a go-to-position and an
 * align, each started and stopped before the next. It ends by querying the task panel setting; the
 * using blocks dispose the server and the event before the final line prints.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Internal;

/// <summary>
/// Plays the pendant application's part on the device stand-in from stubs/, whose
/// PressDeviceKey stands in for a finger on the button.
/// </summary>
internal static class Program
{
	/// <summary>
	/// Native entry point that injects a key event; the key and mode enums are passed as their int
	/// values.
	/// </summary>
	[DllImport("AdaptDevice.dll")]
	private static extern int PressDeviceKey(int key, int mode);

	private static void Main()
	{
		DclBase.ControllerUrl = "pendant://localhost";
		DclBase.ClientID = 1;
		using (var server = new DeviceServer())
		using (var released = new ManualResetEventSlim())
		{
			server.KeyStart += () => Console.WriteLine("Start key pressed");
			// The release handler signals the event so the main thread knows the key thread has
			// delivered both events.
			server.KeyStartRelease += () => { Console.WriteLine("Start key released"); released.Set(); };
			PressDeviceKey((int)DeviceKey.Start, (int)DeviceKeyMode.Down);
			PressDeviceKey((int)DeviceKey.Start, (int)DeviceKeyMode.Up);
			// The result of the wait is not checked, so the program goes on after five seconds
			// even without a release.
			released.Wait(TimeSpan.FromSeconds(5));

			server.JogMode = JogModeType.Axis1To3;
			Console.WriteLine("Jog mode: {0}", server.JogMode);
			// Subscribed before Increment is set, so that change is printed.
			server.IncrementalModeTypeChanged += (sender, e) => Console.WriteLine("Increment changed");
			server.Increment = IncrementalModeType.Small;
			Console.WriteLine("Increment: {0}", server.Increment);
			server.SpeedRatio = 50;
			Console.WriteLine("Speed ratio: {0}", server.SpeedRatio);

			// The change count is discarded here; the tests pair it with JogDataChangeCount.
			foreach (JogData unit in server.GetAllJogData(out _))
				Console.WriteLine("Unit {0}: {1}, {2}, {3}, {4}", unit.mechUnitName, unit.motionMode, unit.coordSystem, unit.workObjectName, unit.toolName);
			var sizes = new RobIncrementalStepSizesFP();
			server.GetIncrementStepData(ref sizes);
			// Pairs each step set with its label so a single line format prints all three.
			foreach (var (name, steps) in new[] { ("Small", sizes.SmallSteps), ("Medium", sizes.MediumSteps), ("Large", sizes.LargeSteps) })
				Console.WriteLine("{0} steps: linear {1}, reorient {2}, axis {3}", name, steps.LinearStep, steps.ReorientStep, steps.AxisStep);

			int kx = 0, ky = 0, kz = 0, status = 0;
			bool enabled = false;
			server.StartJoggingWithFixedValues(5, 0, -5);
			// Passing false asks for the non-raw reading, which the tests show negated when
			// SwitchJoystickDirections is set.
			server.ReadJoystick(false, ref kx, ref ky, ref kz);
			Console.WriteLine("Joystick while jogging with fixed values: {0}, {1}, {2}", kx, ky, kz);
			server.StopJogging();

			// Unset fields keep their defaults, so this prints as
			// [[600,0,800],[1,0,0,0],[0,0,0,0],[9E+09,...]].
			var target = new RobTarget { X = 600, Z = 800 };
			server.StartGoToPosition(target);
			// The tests read status 2 while going to a position, 1 while aligning, 3 while jogging
			// with fixed values and 0 when idle.
			server.GetJogStatus(ref status, ref enabled);
			Console.WriteLine("Going to {0}: status {1}, enabled {2}", target, status, enabled);
			server.StopGoToPosition();
			server.StartAlign();
			server.GetJogStatus(ref status, ref enabled);
			Console.WriteLine("Aligning: status {0}", status);
			server.StopAlign();

			// The tests get 1 for AllTasks, 0 for OnlyNormalTasks and -1 for an unknown name.
			Console.WriteLine("Task panel setting AllTasks: {0}", server.SetTPSetting("AllTasks"));
		}
		Console.WriteLine("Disposed");
	}
}
