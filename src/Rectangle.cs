/*
 * Models an axis-aligned rectangle as four corner points that are kept consistent by listening to
 * each corner's change events. Setting one coordinate of a corner copies it to the corner sharing
 * that edge and, if the rectangle would invert, drags the opposite edge along. The cascade stops
 * because Point only raises events when a value changes under Equals, which treats NaN as equal to
 * NaN. Corner events are re-raised as the rectangle's own LowerLeftPoint, LowerRightPoint,
 * UpperLeftPoint and UpperRightPoint notifications, and Dispose detaches the corner listeners,
 * after which corner edits no longer propagate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
    public class Rectangle : LANNOLOR.Solutions.GISManager.Interfaces.IRectangle, ICloneable, IDisposable, INotifyPropertyChanging, INotifyPropertyChanged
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
        private IPoint _ll = new Point();
        /// <summary>
        /// All four corners start at the origin, so a parameterless Rectangle is a zero-size
        /// rectangle at (0,0), not an empty one. IsEmpty needs NaN coordinates, which SetEmpty
        /// supplies.
        /// </summary>
        private IPoint _lr = new Point();
        private IPoint _ul = new Point();
        private IPoint _ur = new Point();   
        #endregion

        #region Constructors

        /// <summary>
        /// Subscribes to each corner's events; the casts succeed because the corners are Point
        /// instances, which implement both notification interfaces.
        /// </summary>
        public Rectangle()
        {
            // Register a few event listeners
            ((INotifyPropertyChanging)_ll).PropertyChanging += _Ll_PropertyChanging;
            ((INotifyPropertyChanging)_lr).PropertyChanging += _Lr_PropertyChanging;
            ((INotifyPropertyChanging)_ul).PropertyChanging += _Ul_PropertyChanging;
            ((INotifyPropertyChanging)_ur).PropertyChanging += _Ur_PropertyChanging;
            ((INotifyPropertyChanged)_ll).PropertyChanged += _Ll_PropertyChanged;
            ((INotifyPropertyChanged)_lr).PropertyChanged += _Lr_PropertyChanged;
            ((INotifyPropertyChanged)_ul).PropertyChanged += _Ul_PropertyChanged;
            ((INotifyPropertyChanged)_ur).PropertyChanged += _Ur_PropertyChanged;
        }

        /// <summary>
        /// Only lower-left and upper-right are set, and the change handlers fill in the other two
        /// corners. For (1, 5, 4, 2), setting left to 1 drags every X to 1 because the origin
        /// corners would lie left of it. Bottom 2 then lifts every Y to 2, and right 5 and top 4
        /// move those edges, ending at (1,2),(5,2),(1,4),(5,4).
        /// </summary>
        public Rectangle(double left, double right, double top, double bottom) : this()
        {
            _ll.X = left;
            _ll.Y = bottom;
            _ur.X = right;
            _ur.Y = top;
        }

        #endregion

        #region Public events

        /// <summary>
        /// Property "Changing" event raised before a property is changed.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler = this.propertyChanging;
                PropertyChangingEventHandler comparand;

                // Lock-free subscribe: combines with the current delegate and retries the
                // compare-exchange until no other thread changed the field in between, so
                // concurrent adds are not lost.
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

                // Removal uses the same retry; removing a handler that is not subscribed leaves
                // the delegate unchanged.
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
        public IPoint LowerLeftPoint
        {
            get { return _ll; }
        }

        public IPoint LowerRightPoint
        {
            get { return _lr; }
        }

        public IPoint UpperLeftPoint
        {
            get { return _ul; }
        }

        public IPoint UpperRightPoint
        {
            get { return _ur; }
        }
        #endregion

        #region Public members

        /// <summary>
        /// Determines whether a specified IPoint object is with within the current Rectangle object.
        /// </summary>
        /// <param name="point">A IPoint object to test.</param>
        /// <returns>true if <i>point</i> is within the current Rectangle; otherwise, false.</returns>
        public bool Contains(IPoint point)
        {
            // Boundaries are inclusive. A NaN coordinate on either side makes every comparison
            // false, so an empty rectangle contains nothing.
            return (point.X >= _ll.X && point.X <= _lr.X && point.Y >= _ll.Y && point.Y <= _ul.Y);
        }

        /// <summary>
        /// Indicates whether this instance is empty (undefined).
        /// </summary>
        /// <returns><b>true</b> if the rectangle is empty; otherwise, <b>false</b>.</returns>
        public bool IsEmpty()
        {
            // Empty means at least one of the eight coordinates is NaN; a zero-width or
            // zero-height rectangle is not empty.
            return (Double.IsNaN(_ul.X) || Double.IsNaN(_ul.Y) ||
                    Double.IsNaN(_ur.X) || Double.IsNaN(_ur.Y) ||
                    Double.IsNaN(_ll.X) || Double.IsNaN(_ll.Y) ||
                    Double.IsNaN(_lr.X) || Double.IsNaN(_lr.Y));
        }
        
        /// <summary>
        /// Setting these four to NaN cascades through the change handlers to the other two corners,
        /// so all eight coordinates end up NaN.
        /// </summary>
        public void SetEmpty()
        {
            _ll.X = Double.NaN;
            _ll.Y = Double.NaN;
            _ur.X = Double.NaN;
            _ur.Y = Double.NaN;
        }

        public object Clone()
        {
            // Rebuilds from left, right, top and bottom, so the copy gets its own corner points
            // and listeners but none of this rectangle's PropertyChanged subscribers.
            return new Rectangle(_ll.X, _lr.X, _ul.Y, _ll.Y);
        }

        /// <summary>
        /// Scales the rectangle in place by the specified fraction.
        /// </summary>
        /// <param name="fraction">Fraction of incresae or decrease.</param>
        /// <exception cref="ArgumentException">When a negative fraction is specified.</exception>
        public void Scale(double fraction)
        {
            // A fraction of 0 is allowed and collapses the rectangle to its centre.
            if (fraction < 0)
            {
                throw new ArgumentException(GISManager_Common.Error_Rectangle_Scale_NegativeValue);
            }

            if (!IsEmpty())
            {
                double dx = _lr.X - _ll.X;
                // Half the change in width goes to each side: width 4 with fraction 2 gives xInc =
                // (8 - 4) / 2 = 2, so left and right each move out by 2. A fraction below 1 gives
                // a negative increment that shrinks the rectangle.
                double xInc = ((dx * fraction) - dx) / 2.0F;
                double dy = _ul.Y - _ll.Y;
                double yInc = ((dy * fraction) - dy) / 2.0F;

                // Only lower-left and upper-right are moved; the handlers carry the new values to
                // the other two corners.
                _ll.X -= xInc;
                _ll.Y -= yInc;
                _ur.X += xInc;
                _ur.Y += yInc;
            }
        }

        public void Shift(double dx, double dy)
        {
            if (!IsEmpty())
            {
                // The leading edge moves first so the left edge never passes the right edge
                // mid-shift; otherwise the handlers would clamp the other edge and change the
                // width. With left 0, right 4 and dx = -10, moving the right edge first would drag
                // the left edge to -6 and then on to -16.
                if (dx > 0.0f)
                {
                    _ur.X += dx;
                    _ul.X += dx;
                }
                else
                {
                    _ul.X += dx;
                    _ur.X += dx;
                }

                // Y uses the same ordering: a positive dy raises the top (upper-right) before the
                // bottom (lower-right), and a negative dy lowers the bottom first.
                if (dy > 0.0f)
                {
                    _ur.Y += dy;
                    _lr.Y += dy;
                }
                else
                {
                    _lr.Y += dy;
                    _ur.Y += dy;
                }
            }
        }

        /// <summary>
        /// Expands Rectangle to include another Rectangle.
        /// </summary>
        /// <param name="rectangle">a Rectangle</param>
        public void ExpandToInclude(IRectangle rectangle)
        {
            // An empty argument is ignored, and an empty target simply takes the argument's
            // extent.
            if (!rectangle.IsEmpty())
            {
                if (this.IsEmpty())
                {
                    _ll.X = rectangle.LowerLeftPoint.X;
                    _ll.Y = rectangle.LowerLeftPoint.Y;
                    _ur.X = rectangle.UpperRightPoint.X;
                    _ur.Y = rectangle.UpperRightPoint.Y;
                }
                else
                {
                    // Each edge is widened independently: (0,0)-(4,4) expanded by (2,-1)-(6,3)
                    // becomes (0,-1)-(6,4).
                    if (rectangle.LowerLeftPoint.X < _ll.X)
                    {
                        _ll.X = rectangle.LowerLeftPoint.X;
                    }
                    if (rectangle.LowerRightPoint.X > _lr.X)
                    {
                        _lr.X = rectangle.LowerRightPoint.X;
                    }
                    if (rectangle.UpperLeftPoint.Y > _ul.Y)
                    {
                        _ul.Y = rectangle.UpperLeftPoint.Y;
                    }
                    if (rectangle.LowerLeftPoint.Y < _ll.Y)
                    {
                        _ll.Y = rectangle.LowerLeftPoint.Y;
                    }
                }
            }
        }

        /// <summary>
        /// Expands Rectangle to include a Point.
        /// </summary>
        /// <param name="point">An IPoint object</param>
        public void ExpandToInclude(IPoint point)
        {
            ExpandToInclude(point.X, point.Y);
        }

        /// <summary>
        /// Expands Rectangle to include a point specified by coordinates
        /// </summary>
        /// <param name="x">The X coordinate in the coordinate system of the Rectangle</param>
        /// <param name="y">The Y coordinate in the coordinate system of the Rectangle</param>
        public void ExpandToInclude(double x, double y)
        {
            // An empty rectangle becomes a zero-size rectangle at the point, so it is no longer
            // empty.
            if (this.IsEmpty())
            {
                _ll.X = x;
                _ll.Y = y;
                _ur.X = x;
                _ur.Y = y;
            }
            else
            {
                // At most one edge per axis moves. With (0,0)-(4,4), point (6,-1) moves the right
                // edge to 6 and the bottom to -1, and a point inside changes nothing.
                if (x < _ll.X)
                {
                    _ll.X = x;
                }
                else if (x > _lr.X)
                {
                    _lr.X = x;
                }

                if (y > _ul.Y)
                {
                    _ul.Y = y;
                }
                else if (y < _ll.Y)
                {
                    _ll.Y = y;
                }
            }
        }

        #region IGeometry Members
        /// <summary>
        /// Returns the WKT (Well-Known Text) string representation of a rectangle.
        /// </summary>
        /// <returns>
        /// The WKT string representation of the <see cref="Rectangle"/>
        /// </returns>
        public string ToWKT()
        {
            // Builds a closed ring of five vertices that starts and ends at lower-left and goes
            // up, across and down. (1,2)-(5,4) gives POLYGON((1 2,1 4,5 4,5 2,1 2)), with
            // invariant-culture numbers so the decimal separator is always a dot.
            return string.Format(
                CultureInfo.InvariantCulture,
                "POLYGON(({0} {1},{0} {2},{3} {2},{3} {1},{0} {1}))",
                _ll.X, _ll.Y, _ur.Y, _ur.X);
        }
        #endregion

        /// <summary>
        /// Returns the lower left and upper right points as text.
        /// </summary>
        /// <returns>The text representation of the current instance.</returns>
        public override string ToString()
        {
            // Uses Point.ToString, so a 2D rectangle prints as "1 2 - 5 4", with Z appended to a
            // corner when it is set.
            return string.Format("{0} - {1}", _ll, _ur);
        }

        /// <summary>
        /// Determines whether two Rectangle instances are equal.
        /// </summary>
        /// <param name="obj">The Rectangle to compare with the current Rectangle.</param>
        /// <returns><b>true</b> if the specified object is equal to the current object; otherwise, <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            IRectangle rect = obj as IRectangle;
            if (rect == null) return false;

            // Point.Equals compares Z as well, so corners that differ only in Z make the
            // rectangles unequal.
            return (_ll.Equals(rect.LowerLeftPoint) && _lr.Equals(rect.LowerRightPoint) &&
                _ur.Equals(rect.UpperRightPoint) && _ul.Equals(rect.UpperLeftPoint));
        }

        /// <summary>
        /// Determines whether two Rectangle instances are equal.
        /// </summary>
        /// <param name="other">The Rectangle to compare with the current Rectangle.</param>
        /// <returns><b>true</b> if the specified object is equal to the current object; otherwise, <b>false</b>.</returns>
        public bool Equals(IRectangle other)
        {
            if (other == null) return false;

            return (_ll.Equals(other.LowerLeftPoint) && _lr.Equals(other.LowerRightPoint) &&
                _ur.Equals(other.UpperRightPoint) && _ul.Equals(other.UpperLeftPoint));
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Uses only the lower-left hash, which Point derives from X alone, so rectangles
            // sharing a left edge collide; equal rectangles still hash alike.
            return _ll.GetHashCode();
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

        #region Event handlers

        void _Ll_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Each corner's Changing event is forwarded under the corner's property name, so one
            // coordinate edit that cascades raises several rectangle notifications.
            OnPropertyChanging("LowerLeftPoint");
        }

        void _Lr_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            OnPropertyChanging("LowerRightPoint");
        }

        void _Ul_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            OnPropertyChanging("UpperLeftPoint");
        }

        void _Ur_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            OnPropertyChanging("UpperRightPoint");
        }

        void _Ll_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lower-left X is the left edge: copy it to upper-left, and push lower-right along if
            // left would pass right or right is still NaN.
            if (e.PropertyName == "X")
            {
                _ul.X = _ll.X;
                if (_ll.X > _lr.X || Double.IsNaN(_lr.X))
                {
                    _lr.X = _ll.X;
                }
            }

            // Lower-left Y is the bottom edge: copy it to lower-right, and lift upper-left if
            // bottom would pass top or top is NaN.
            if (e.PropertyName == "Y")
            {
                _lr.Y = _ll.Y;
                if (_ll.Y > _ul.Y || Double.IsNaN(_ul.Y))
                {
                    _ul.Y = _ll.Y;
                }
            }

            // Raised after the cascade, so listeners see the sibling corners already updated.
            OnPropertyChanged("LowerLeftPoint");
        }

        void _Lr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lower-right X is the right edge, shared with upper-right; the left edge follows if
            // right moves past it.
            if (e.PropertyName == "X")
            {
                _ur.X = _lr.X;
                if (_lr.X < _ll.X || Double.IsNaN(_ll.X))
                {
                    _ll.X = _lr.X;
                }
            }

            if (e.PropertyName == "Y")
            {
                // Lower-right Y is the bottom edge, shared with lower-left; upper-right is raised
                // if the bottom passes it.
                _ll.Y = _lr.Y;
                if (_lr.Y > _ur.Y || Double.IsNaN(_ur.Y))
                {
                    _ur.Y = _lr.Y;
                }
            }

            OnPropertyChanged("LowerRightPoint");
        }

        void _Ul_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Upper-left X is the left edge, mirroring lower-left.
            if (e.PropertyName == "X")
            {
                _ll.X = _ul.X;
                if (_ul.X > _ur.X || Double.IsNaN(_ur.X))
                {
                    _ur.X = _ul.X;
                }
            }

            // Upper-left Y is the top edge, shared with upper-right; lower-left is lowered if the
            // top drops below it.
            if (e.PropertyName == "Y")
            {
                _ur.Y = _ul.Y;
                if (_ul.Y < _ll.Y || Double.IsNaN(_ll.Y))
                {
                    _ll.Y = _ul.Y;
                }
            }

            OnPropertyChanged("UpperLeftPoint");
        }

        void _Ur_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "X")
            {
                // Upper-right X is the right edge: copied to lower-right, and upper-left follows
                // if right moves left of it.
                _lr.X = _ur.X;
                if (_ur.X < _ul.X || Double.IsNaN(_ul.X))
                {
                    _ul.X = _ur.X;
                }
            }

            if (e.PropertyName == "Y")
            {
                // Upper-right Y is the top edge, copied to upper-left before the bottom is
                // checked.
                _ul.Y = _ur.Y;
                if (_ur.Y < _lr.Y || Double.IsNaN(_ur.Y))
                {
                    _lr.Y = _ur.Y;
                }
            }

            OnPropertyChanged("UpperRightPoint");
        }
        #endregion
        /// <summary>
        /// Detach event listeners
        /// </summary>
        public void Dispose()
        {
            ((INotifyPropertyChanging)_ll).PropertyChanging -= _Ll_PropertyChanging;
            ((INotifyPropertyChanging)_lr).PropertyChanging -= _Lr_PropertyChanging;
            ((INotifyPropertyChanging)_ul).PropertyChanging -= _Ul_PropertyChanging;
            ((INotifyPropertyChanging)_ur).PropertyChanging -= _Ur_PropertyChanging;
            ((INotifyPropertyChanged)_ll).PropertyChanged -= _Ll_PropertyChanged;
            ((INotifyPropertyChanged)_lr).PropertyChanged -= _Lr_PropertyChanged;
            ((INotifyPropertyChanged)_ul).PropertyChanged -= _Ul_PropertyChanged;
            ((INotifyPropertyChanged)_ur).PropertyChanged -= _Ur_PropertyChanged;
        }
    }
}
