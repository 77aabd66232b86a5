using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;

namespace LANNOLOR.Solutions.GISManager.Common
{
    /// <summary>
    /// Two- or three-coordinate point that raises Changing before and Changed after each coordinate
    /// update. Z is NaN when absent.
    /// </summary>
    public class Point : LANNOLOR.Solutions.GISManager.Interfaces.IPoint, INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Private members

        /// <summary>
        /// Event constructs
        /// </summary>
        private PropertyChangingEventHandler propertyChanging;
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Backing stores for properties
        /// </summary>
        private double _x;
        private double _y;
        /// <summary>
        /// NaN marks "no Z"; ToString, ByteLength and ToBinary decide 2D versus 3D from this value.
        /// </summary>
        private double _z = Double.NaN;

        #endregion

        #region Public events

        /// <summary>
        /// Property "Changing" event raised before a property is changed.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            // Lock-free subscription: retry the combine until no other thread has replaced the
            // delegate in between, so concurrent adds are not lost.
            add
            {
                PropertyChangingEventHandler handler = this.propertyChanging;
                PropertyChangingEventHandler comparand;

                do
                {
                    comparand = handler;
                    PropertyChangingEventHandler newValue = (PropertyChangingEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<PropertyChangingEventHandler>(
                        ref this.propertyChanging, newValue, comparand);
                } while (handler != comparand);
            }

            remove
            {
                PropertyChangingEventHandler handler = this.propertyChanging;
                PropertyChangingEventHandler comparand;

                do
                {
                    comparand = handler;
                    PropertyChangingEventHandler newValue = (PropertyChangingEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<PropertyChangingEventHandler>(
                        ref this.propertyChanging, newValue, comparand);
                } while (handler != comparand);
            }
        }

        /// <summary>
        /// Property "Changed" event fired after a property is successfully changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler comparand;

                do
                {
                    comparand = handler;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(
                        ref this.propertyChanged, newValue, comparand);
                } while (handler != comparand);
            }

            remove
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler comparand;

                do
                {
                    comparand = handler;
                    PropertyChangedEventHandler newValue = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(
                        ref this.propertyChanged, newValue, comparand);
                } while (handler != comparand);
            }
        }

        #endregion

        #region Public properties

        public double X
        {
            get { return _x; }
            set
            {
                // Equals is used rather than == so that setting NaN over NaN counts as no change
                // and raises no events.
                if (!(_x.Equals(value)))
                {
                    OnPropertyChanging("X");
                    _x = value;
                    OnPropertyChanged("X");
                }
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                if (!(_y.Equals(value)))
                {
                    OnPropertyChanging("Y");
                    _y = value;
                    OnPropertyChanged("Y");
                }
            }
        }

        public double Z
        {
            get { return _z; }
            set
            {
                if (!(_z.Equals(value)))
                {
                    OnPropertyChanging("Z");
                    _z = value;
                    OnPropertyChanged("Z");
                }
            }
        }
        #endregion

        #region Constructors

        public Point()
        {
        }

        public Point(Double x, Double y)
            : this()
        {
            _x = x;
            _y = y;
        }

        public Point(Double x, Double y, Double z)
            : this(x, y)
        {
            _z = z;
        }

        #endregion

        #region Public members

        /// <summary>
        /// Determines whether two Point instances are equal.
        /// </summary>
        /// <param name="obj">The Point to compare with the current Point.</param>
        /// <returns><b>true</b> if the specified object is equal to the current object; otherwise, <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            LANNOLOR.Solutions.GISManager.Interfaces.IPoint pnt = obj as LANNOLOR.Solutions.GISManager.Interfaces.IPoint;
            if (pnt == null) return false;

            // Z is compared with Equals so two 2D points (both NaN) compare equal; X and Y use ==,
            // so NaN X or Y never matches.
            return ((_x == pnt.X) && (_y == pnt.Y) && (_z.Equals(pnt.Z)));
        }

        /// <summary>
        /// Returns the WKT string representation of a point.
        /// </summary>
        /// <returns>The WKT string representation of the <see cref="Point"/></returns>
        public string ToWKT()
        {
            // Only X and Y are written, even when Z is set. InvariantCulture keeps the decimal
            // point a dot in every locale.
            return string.Format(
                CultureInfo.InvariantCulture,
                "POINT({0} {1})",
                _x, _y);
        }

        #endregion

        #region IPoint Members

        /// <summary>
        /// Determines whether two points are equal.
        /// </summary>
        /// <param name="other">The other point to compare with.</param>
        /// <returns><b>true</b> if the specified object is equal to the current object; otherwise, <b>false</b>.</returns>
        public bool Equals(LANNOLOR.Solutions.GISManager.Interfaces.IPoint other)
        {
            if (other == null) return false;

            return ((_x == other.X) && (_y == other.Y) && (_z.Equals(other.Z)));
        }
        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes X alone; equal points always share X, so this stays consistent with Equals.
            return _x.GetHashCode();
        }

        /// <summary>
        /// Converts the numeric X and Y to the WKT text representation.
        /// </summary>
        /// <returns>The WKT text representation of the current instance.</returns>
        public override string ToString()
        {
            if (Double.IsNaN(_z))
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} {1}",
                    _x, _y);
            }
            else
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} {1} {2}",
                    _x, _y, _z);
            }

        }

        #endregion
        #region Internal members

        internal int ByteLength
        {
            get
            {
                // Equals is used because NaN == NaN is false; a 2D point is 16 bytes (two
                // doubles), a 3D one 24.
                return _z.Equals(double.NaN) ? 16 : 24;
            }
        }

        internal byte[] ToBinary()
        {
            List<byte> buffer = new List<byte>(ByteLength);
            buffer.AddRange(BitConverter.GetBytes(_x));
            buffer.AddRange(BitConverter.GetBytes(_y));

            // If Z is not NaN then we should add it to the buffer.
            if (!_z.Equals(double.NaN))
            {
                buffer.AddRange(BitConverter.GetBytes(_z));
            }

            return buffer.ToArray();
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Triggers the PropertyChanging event
        /// </summary>
        /// <param name="propertyName">The name of the property that is changing</param>
        protected virtual void OnPropertyChanging(String propertyName)
        {
            if (propertyChanging != null)
            {
                propertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Triggers the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed</param>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
