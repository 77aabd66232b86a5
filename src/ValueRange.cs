/*
 * Holds a numeric range and gives it an ordering, a text form and membership tests that treat the
 * range as half-open, from MinValue inclusive to MaxValue exclusive. Overlaps is built on
 * Contains.
 */
using System;
using System.Linq;
using LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
    /// <summary>
    /// A corresponding class to doube type for a value range
    /// </summary>
    public class ValueRange : IValueRange
    {
        public double MinValue
        {
            get;
            set;
        }

        public double MaxValue
        {
            get;
            set;
        }

        /// <summary>
        /// Sorts by MinValue first, then by MaxValue when the minimums tie. Any argument that is
        /// not a ValueRange, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            ValueRange other = obj as ValueRange;
            if (other != null)
            {
                if (MinValue == other.MinValue)
                {
                    return MaxValue.CompareTo(other.MaxValue);
                }
                return MinValue.CompareTo(other.MinValue);
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Checks whether either range holds the other's start. For example, 0-10 and 10-20 do not
        /// overlap, because neither contains the other's minimum.
        /// </summary>
        public bool Overlaps(IValueRange otherRange)
        {
            return Contains(otherRange.MinValue) || otherRange.Contains(MinValue);
        }

        /// <summary>
        /// A zero-width range such as 5-5 holds only 5. Otherwise 0-10 holds 0 and 9.9 but not 10.
        /// </summary>
        public bool Contains(double value)
        {
            if (MinValue == MaxValue)
            {
                return value == MinValue;
            }
            return value >= MinValue && value < MaxValue;
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", MinValue, MaxValue);
        }
    }
}
