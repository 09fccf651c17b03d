/*
 * Holds incremental jog step sizes: RobIncrementalStepSizesFP keeps small, medium and large values
 * for the axis, linear, reorient, ExtAxRev and ExtAxPris steps. Each of its three level properties
 * builds a new RobIncrementalStepSize from one level's five fields, and neither struct exposes
 * setters.
 */
using System;

namespace DRAVEVIO.Robotics.Dcl.Internal
{
	/// <summary>
	/// Read-only once built: its fields are set only in the constructor, so a value handed out by a
	/// level property cannot be changed through its getters.
	/// </summary>
	public struct RobIncrementalStepSize
	{
		private Single _axis_step;
		private Single _linear_step;
		private Single _reorient_step;
		private float _stepAxisRev;
		private float _stepAxisPris;

		public Single AxisStep
		{
			get 
			{ 
				return _axis_step; 
			}
		}

		public Single LinearStep
		{
			get 
			{ 
				return _linear_step; 
			}
		}

		public Single ReorientStep
		{
			get 
			{ 
				return _reorient_step; 
			}
		}

		public float AxisRevStep { get { return _stepAxisRev; } }
		public float AxisPrisStep { get { return _stepAxisPris; } }

		/// <summary>
		/// Arguments go axis, linear, reorient, then the two axis variants; the level properties
		/// pass their fields in this order, not in field declaration order.
		/// </summary>
		public RobIncrementalStepSize(float axisStep, float linearStep, float reorientStep, float stepAxisRev, float stepAxisPris)
		{
			_axis_step = axisStep;
			_linear_step = linearStep;
			_reorient_step = reorientStep;
			_stepAxisRev = stepAxisRev;
			_stepAxisPris = stepAxisPris;
		}
	}

	/// <summary>
	/// Without a constructor, a default instance has every step at zero, so each level property
	/// then returns all-zero sizes.
	/// </summary>
	internal struct RobIncrementalStepSizesFP
	{
		private Single _small_linear_step;
		private Single _medium_linear_step;
		private Single _large_linear_step;

		private Single _small_reorient_step;
		private Single _medium_reorient_step;
		private Single _large_reorient_step;

		private Single _small_axis_step;
		private Single _medium_axis_step;
		private Single _large_axis_step;

		private float _small_stepExtAxRev;
		private float _medium_stepExtAxRev;
		private float _large_stepExtAxRev;

		private float _small_stepExtAxPris;
		private float _medium_stepExtAxPris;
		private float _large_stepExtAxPris;

		public RobIncrementalStepSize SmallSteps
		{
			get
			{
				return new RobIncrementalStepSize(_small_axis_step, _small_linear_step, _small_reorient_step,
					_small_stepExtAxRev, _small_stepExtAxPris);
			}
		}

		public RobIncrementalStepSize MediumSteps
		{
			get
			{
				return new RobIncrementalStepSize(_medium_axis_step, _medium_linear_step, _medium_reorient_step,
					_medium_stepExtAxRev, _medium_stepExtAxPris);
			}
		}
		
		public RobIncrementalStepSize LargeSteps
		{
			get
			{
				return new RobIncrementalStepSize(_large_axis_step, _large_linear_step, _large_reorient_step,
					_large_stepExtAxRev, _large_stepExtAxPris);
			}
		}
	}
}
