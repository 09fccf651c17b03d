/*
 * Drives DeviceServer against the native device library. Key events are injected with
 * PressDeviceKey, and the handlers set ManualResetEventSlim objects that the tests wait on,
 * because the handlers run on the key thread. Other tests start a jog, align or go-to-position and
 * read the status through GetJogStatus. A few tests call AdaptDevice directly to see whether the
 * shared connection is still open.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Internal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRAVEVIO.Robotics.Dcl.Tests
{
	/// <summary>
	/// Each test plays the pendant application on the device stand-in. The connection is static
	/// and shared, so the tests run one at a time and dispose every instance.
	/// </summary>
	public class DeviceServerTests
	{
		[DllImport("AdaptDevice.dll")]
		private static extern int PressDeviceKey(int key, int mode);

		/// <summary>
		/// Bounds every wait, so a lost event fails the test instead of hanging it.
		/// </summary>
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

		/// <summary>
		/// xUnit builds a new instance for each test, so this restores the url that the
		/// refused-connect test blanks.
		/// </summary>
		public DeviceServerTests()
		{
			DclBase.ControllerUrl = "pendant://localhost";
			DclBase.ClientID = 7;
		}

		/// <summary>
		/// The native call returns 0 on success, so any other value fails the test at the point of
		/// injection.
		/// </summary>
		private static void Press(DeviceKey key, DeviceKeyMode mode)
		{
			Assert.Equal(0, PressDeviceKey((int)key, (int)mode));
		}

		/// <summary>
		/// Status starts at -1 so a call that leaves it unchanged cannot pass as the idle value 0.
		/// </summary>
		private static int GetJogStatus(DeviceServer server)
		{
			int status = -1;
			bool enabled = false;
			server.GetJogStatus(ref status, ref enabled);
			Assert.True(enabled);
			return status;
		}

		#region Connection

		[Fact]
		public void InstancesShareTheConnectionAndTheLastDisposeClearsAndDisconnects()
		{
			var first = new DeviceServer();
			var second = new DeviceServer();
			bool oldHandlerCalled = false;
			first.KeyUser1 += () => oldHandlerCalled = true;
			first.Dispose();
			// The second instance is still alive, so the device still answers; the test takes a
			// negative ratio as disconnected.
			Assert.True(AdaptDevice.GetSpeedRatio() >= 0);
			second.Dispose();
			Assert.True(AdaptDevice.GetSpeedRatio() < 0);

			using (var server = new DeviceServer())
			using (var reached = new ManualResetEventSlim())
			{
				server.KeyUser1 += () => reached.Set();
				Press(DeviceKey.User1, DeviceKeyMode.Down);
				Assert.True(reached.Wait(Timeout));
				// The first handler must not run once both owners have been disposed, even though
				// the shared list outlives them.
				Assert.False(oldHandlerCalled);
			}
		}

		[Fact]
		public void RefusedConnectRaisesTheDeviceTextAndALaterConnectWorks()
		{
			DclBase.ControllerUrl = "";
			// With a blank url the constructor must raise the device's own error text.
			var ex = Assert.Throws<GeneralException>(() => new DeviceServer());
			Assert.Contains("no controller url", ex.Message);

			DclBase.ControllerUrl = "pendant://localhost";
			// A status read after the refusal shows that a failed connect does not block a later
			// one.
			using (var server = new DeviceServer())
				Assert.Equal(0, GetJogStatus(server));
		}

		#endregion

		#region Keys

		[Fact]
		public void KeyPressAndReleaseReachTheirEvents()
		{
			using (var server = new DeviceServer())
			using (var pressed = new ManualResetEventSlim())
			using (var released = new ManualResetEventSlim())
			{
				server.KeyStart += () => pressed.Set();
				server.KeyStartRelease += () => released.Set();
				Press(DeviceKey.Start, DeviceKeyMode.Down);
				Assert.True(pressed.Wait(Timeout));
				// A press alone must not raise the release event.
				Assert.False(released.IsSet);
				Press(DeviceKey.Start, DeviceKeyMode.Up);
				Assert.True(released.Wait(Timeout));
			}
		}

		[Fact]
		public void AThrowingHandlerDoesNotStopTheOthersAndARemovedOneIsNotCalled()
		{
			using (var server = new DeviceServer())
			using (var reached = new ManualResetEventSlim())
			{
				int removedCalls = 0;
				// Held in a variable so that -= passes the same delegate; Remove matches on both
				// owner and handler.
				DeviceKeyEventHandler removed = () => removedCalls++;
				// Added first, so reached being set shows that dispatch went on past the
				// exception.
				server.KeyIncrement += () => throw new InvalidOperationException("handler fault");
				server.KeyIncrement += removed;
				server.KeyIncrement += () => reached.Set();
				server.KeyIncrement -= removed;
				Press(DeviceKey.Increment, DeviceKeyMode.Down);
				Assert.True(reached.Wait(Timeout));
				Assert.Equal(0, removedCalls);
			}
		}

		[Fact]
		public void AKeyThreadStoppedInAHandlerEndsWhenItsServerStartsAgain()
		{
			using (var server = new DeviceServer())
			using (var entered = new ManualResetEventSlim())
			using (var gate = new ManualResetEventSlim())
			{
				Thread oldThread = null;
				// The handler blocks the key thread on the gate while the key server is restarted.
				server.KeyMechs += () => { oldThread = Thread.CurrentThread; entered.Set(); gate.Wait(Timeout); };
				Press(DeviceKey.Mechs, DeviceKeyMode.Down);
				Assert.True(entered.Wait(Timeout));
				// The field is private and static, so reflection reads it with a null instance.
				var keyServer = (KeyServer)typeof(DeviceServer).GetField("_keyServer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				keyServer.Stop();
				keyServer.Start();
				gate.Set();
				// After the gate opens, the old key thread must end rather than go on serving keys
				// alongside the new one.
				Assert.True(oldThread.Join(Timeout));
			}
		}

		#endregion

		#region Jog

		[Fact]
		public void JogModeIsKeptAndARefusedOneRaisesTheDeviceText()
		{
			using (var server = new DeviceServer())
			{
				server.JogMode = JogModeType.Reorientation;
				Assert.Equal(JogModeType.Reorientation, server.JogMode);

				// The refused mode raises the device's text and leaves the previous mode in place.
				var ex = Assert.Throws<GeneralException>(() => server.JogMode = (JogModeType)42);
				Assert.Contains("42 is not a jog mode", ex.Message);
				Assert.Equal(JogModeType.Reorientation, server.JogMode);
			}
		}

		[Fact]
		public void JogDataGivesEveryUnitAndTheChangeCountTellsUnseenChanges()
		{
			using (var server = new DeviceServer())
			{
				server.JogMode = JogModeType.Linear;
				JogData[] units = server.GetAllJogData(out int changeCount);
				Assert.Equal(new[] { "ROB_1", "STN_1" }, Array.ConvertAll(units, unit => unit.mechUnitName));
				Assert.Equal(new[] { CoordSystem.World, CoordSystem.Base }, Array.ConvertAll(units, unit => unit.coordSystem));
				Assert.All(units, unit =>
				{
					Assert.Equal(JogModeBase.Cartesian, unit.motionMode);
					Assert.Equal("wobj0", unit.workObjectName);
					Assert.Equal("tool0", unit.toolName);
				});

				// Storing the current count makes the check false until the jog data changes
				// again.
				server.JogDataChangeCount = changeCount;
				Assert.False(server.CheckJogDataChangeCount());
				server.JogMode = JogModeType.Axis4To6;
				Assert.True(server.CheckJogDataChangeCount());
				Assert.All(server.GetAllJogData(out _), unit => Assert.Equal(JogModeBase.AxisGroup2, unit.motionMode));
			}

			// Created outside the using block, so it is the only instance and its dispose
			// disconnects the device.
			var disconnected = new DeviceServer();
			disconnected.Dispose();
			var ex = Assert.Throws<GeneralException>(() => disconnected.GetAllJogData(out _));
			Assert.Contains("not connected", ex.Message);
		}

		[Fact]
		public void JoystickDirectionsAreSwitchedOnlyInTheNonRawReading()
		{
			using (var server = new DeviceServer())
			{
				int kx = 0, ky = 0, kz = 0;
				server.SwitchJoystickDirections = true;
				server.StartJoggingWithFixedValues(10, -20, 30);
				server.ReadJoystick(true, ref kx, ref ky, ref kz);
				// The raw reading returns the values as they were set; the non-raw one negates
				// each axis, so 10, -20, 30 reads as -10, 20, -30.
				Assert.Equal((10, -20, 30), (kx, ky, kz));
				server.ReadJoystick(false, ref kx, ref ky, ref kz);
				Assert.Equal((-10, 20, -30), (kx, ky, kz));
				server.StopJogging();
				server.SwitchJoystickDirections = false;
			}
		}

		[Fact]
		public void JoggingWithFixedValuesIsReportedUntilStopped()
		{
			using (var server = new DeviceServer())
			{
				int kx = 0, ky = 0, kz = 0;
				server.StartJoggingWithFixedValues(1, 2, 3);
				Assert.Equal(3, GetJogStatus(server));
				server.StopJogging();
				Assert.Equal(0, GetJogStatus(server));
				server.ReadJoystick(true, ref kx, ref ky, ref kz);
				// Once jogging stops, the joystick reads zero on every axis.
				Assert.Equal((0, 0, 0), (kx, ky, kz));
			}
		}

		[Fact]
		public void IncrementFiresItsEventAndTheStepSetsTakeTheirFields()
		{
			using (var server = new DeviceServer())
			{
				int changes = 0;
				server.IncrementalModeTypeChanged += (sender, e) => changes++;
				server.Increment = IncrementalModeType.Medium;
				Assert.Equal(IncrementalModeType.Medium, server.Increment);
				// Setting the increment raises the change event exactly once.
				Assert.Equal(1, changes);

				var sizes = new RobIncrementalStepSizesFP();
				server.GetIncrementStepData(ref sizes);
				AssertSteps(sizes.SmallSteps, 0.0001f, 0.05f, 0.0005f, 0.0002f, 0.1f);
				AssertSteps(sizes.MediumSteps, 0.0008f, 1.0f, 0.004f, 0.001f, 1.5f);
				AssertSteps(sizes.LargeSteps, 0.002f, 5.0f, 0.009f, 0.005f, 4.0f);
			}
		}

		private static void AssertSteps(RobIncrementalStepSize steps, float axis, float linear, float reorient, float axisRev, float axisPris)
		{
			// The five fields are compared as a tuple with exact float equality, in the order
			// axis, linear, reorient, revolute axis, prismatic axis.
			Assert.Equal((axis, linear, reorient, axisRev, axisPris),
				(steps.AxisStep, steps.LinearStep, steps.ReorientStep, steps.AxisRevStep, steps.AxisPrisStep));
		}

		[Fact]
		public void SpeedRatioIsKept()
		{
			using (var server = new DeviceServer())
			{
				server.SpeedRatio = 40;
				Assert.Equal(40, server.SpeedRatio);
				server.SpeedRatio = 100;
			}
		}

		#endregion

		#region Align and go to position

		[Fact]
		public void AlignIsReportedUntilStopped()
		{
			using (var server = new DeviceServer())
			{
				server.StartAlign();
				Assert.Equal(1, GetJogStatus(server));
				server.StopAlign();
				Assert.Equal(0, GetJogStatus(server));
			}
		}

		[Fact]
		public void GoToPositionStartsOnAnAcceptedTargetOnly()
		{
			using (var server = new DeviceServer())
			{
				// A fractional coordinate and a negative configuration value must both pass as
				// part of an accepted target literal.
				server.StartGoToPosition(new RobTarget { X = 600.5f, Z = 800, Cf6 = -1 });
				Assert.Equal(2, GetJogStatus(server));
				server.StopGoToPosition();
				Assert.Equal(0, GetJogStatus(server));

				// A literal that gives only the position is refused, and the status stays 0, so no
				// motion starts.
				var ex = Assert.Throws<GeneralException>(() => server.StartGoToPosition("[[600,0,800]]"));
				Assert.Contains("not a target literal", ex.Message);
				Assert.Equal(0, GetJogStatus(server));
			}
		}

		#endregion

		#region Task panel setting, warm start and final shutdown

		[Fact]
		public void TaskPanelSettingGivesItsValue()
		{
			using (var server = new DeviceServer())
			{
				Assert.Equal(0, server.SetTPSetting("OnlyNormalTasks"));
				Assert.Equal(1, server.SetTPSetting("AllTasks"));
				Assert.Equal(-1, server.SetTPSetting("SomeTasks"));
			}
		}

		[Fact]
		public void WarmStartAndFinalShutdownAnswer()
		{
			// Both are static calls made without any DeviceServer, and each is expected to return
			// 0.
			Assert.Equal(0, AdaptDevice.WaitForWarmStart());
			Assert.Equal(0, AdaptDevice.CheckFinalShutdown());
		}

		#endregion
	}
}
