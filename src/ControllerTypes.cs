using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
	/// <summary>
	/// Jog increment: none, or one of the device's three step sets. Passed to the device as 0 to 3.
	/// </summary>
	internal enum IncrementalModeType
	{
		None = 0,
		Small = 1,
		Medium = 2,
		Large = 3
	}
}

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// A robot target: position, orientation quaternion, axis configuration and six external axes,
	/// where 9E+09 marks an unused axis.
	/// </summary>
	internal class RobTarget
	{
		private const float Unused = 9E+09f;

		public float X, Y, Z;
		public float Q1 = 1, Q2, Q3, Q4;
		public int Cf1, Cf4, Cf6, Cfx;
		public float EaxA = Unused, EaxB = Unused, EaxC = Unused, EaxD = Unused, EaxE = Unused, EaxF = Unused;

		/// <summary>
		/// The controller's target literal, in the invariant culture, such as
		/// [[600,0,800],[1,0,0,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]].
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "[[{0},{1},{2}],[{3},{4},{5},{6}],[{7},{8},{9},{10}],[{11},{12},{13},{14},{15},{16}]]",
				X, Y, Z, Q1, Q2, Q3, Q4, Cf1, Cf4, Cf6, Cfx, EaxA, EaxB, EaxC, EaxD, EaxE, EaxF);
		}
	}
}
