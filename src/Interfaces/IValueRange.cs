/*
 * A comparable range of doubles that tests single values and overlap with other ranges.
 */
using System;

namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	public interface IValueRange : IComparable
	{
		double MinValue { get; }
		double MaxValue { get; }
		bool Contains(double value);
		bool Overlaps(IValueRange otherRange);
	}
}
