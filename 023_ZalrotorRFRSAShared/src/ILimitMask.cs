/*
 * Declares a limit mask that keeps upper and lower segments apart, with x and y units, absolute
 * flags and axis domain information, plus setters, file load and store, and segment unit
 * conversion. A second interface exposes a limit value as a plain object.
 */
using System;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// ILimitMask.
	/// </summary>
	public interface ILimitMask
	{
		/// <summary>
		/// ValueChanged.
		/// </summary>
		event EventHandler ValueChanged;
	
		/// <summary>
		/// UpperSegments.
		/// </summary>
		LimitMaskSegment[] UpperSegments { get; }

		/// <summary>
		/// LowerSegments.
		/// </summary>
		LimitMaskSegment[] LowerSegments { get; }

		/// <summary>
		/// UpperSegmentsCount.
		/// </summary>
		int UpperSegmentsCount { get; }

		/// <summary>
		/// LowerSegmentsCount.
		/// </summary>
		int LowerSegmentsCount { get; }

		/// <summary>
		/// XUnits.
		/// </summary>	  
		UnitsType XUnits { get; }

		/// <summary>
		/// YUnits.
		/// </summary>
		UnitsType YUnits { get; }

		bool AbsoluteX { get; }

		bool AbsoluteY { get; }

		ArrayResultDomain XDomainInformation { get; }

		ArrayResultDomain YDomainInformation { get; }

		/// <summary>
		/// Unlike the UpperSegments property, this takes a flag that picks which form of the
		/// segments is returned.
		/// </summary>
		LimitMaskSegment[] GetUpperSegments(bool absoluteSegments);
		
		LimitMaskSegment[] GetLowerSegments(bool absoluteSegments);

		/// <summary>
		/// Takes a single segment array for upper and lower segments alike, along with the absolute
		/// flags and both units.
		/// </summary>
		void SetSegments(bool absoluteX, bool absoluteY, UnitsType xUnits, UnitsType yUnits, LimitMaskSegment[] segments);

		void SetAxisInformation(ArrayResultDomain xAxis, ArrayResultDomain yAxis);

		void SetXUnits(UnitsType units);

		void SetYUnits(UnitsType units);

		void SetYReference(float y);

		void SetXReference(double x);		
	
		void Load(string fileName);
		
		void Store(string fileName);

		ISegment ConvertSegment(ISegment segment, UnitsType xUnits, UnitsType yUnits);
	}
	
	/// <summary>
	/// ILimitObject
	/// </summary>
	public interface ILimitObject
	{
		/// <summary>
		/// Typed as object, so callers must cast it to the type they expect.
		/// </summary>
		object LimitValue { get; }
	}
}
