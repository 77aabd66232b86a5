/*
 * Lets a string-typed property pick a coordinate system from a drop-down list or by typed name.
 * SetCoordSysConverter must run first: it stores the list in static fields shared by every
 * instance, sorted by name ignoring case. Until then GetStandardValues returns null and
 * ConvertFrom defers to the base StringConverter. ConvertFrom maps typed text to a coordinate
 * system object, and ConvertTo maps the object back to its name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LANNOLOR.Solutions.GISManager.Common;
using LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
	public class CoordinateSystemConverter : StringConverter
	{
		private static TypeConverter.StandardValuesCollection _coordSysCollection;
		private static ICoordinateSystemList _coordinateSystemList;

		public static int CompareCoordSys(ICoordinateSystem cs1,ICoordinateSystem cs2)
		{
			// The comparison ignores case, so "utm" and "UTM" sort together in the drop-down list.
			return String.Compare(cs1.Name, cs2.Name, true);
		}

		public static void SetCoordSysConverter(ICoordinateSystemList coordSysList)
		{
			_coordinateSystemList = coordSysList;

			//Known types
			List<ICoordinateSystem> list = new List<ICoordinateSystem>();

			for (int i=0;i<coordSysList.Count;i++)
			{
				list.Add(coordSysList[i]);
			}

			Comparison<ICoordinateSystem> c = new Comparison<ICoordinateSystem>(CompareCoordSys);
			list.Sort(c);

			_coordSysCollection = new TypeConverter.StandardValuesCollection(list);

		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// We still want the users to be able to enter other coordinate systems.
			return false;
		}
        
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return _coordSysCollection;
		}
        
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			} 
			else 
			{
				return base.CanConvertFrom(context, sourceType);
			}
		}
        
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// An exact, case-sensitive name match wins. Otherwise the first name in sorted order
			// that starts with the text, ignoring case, is returned. For example, with "Alpha" and
			// "Alpha Two" listed, "alpha" returns "Alpha". An empty string matches the first
			// entry, and text that matches nothing gives null.
			if (value is string && _coordSysCollection!=null) 
			{
				// Looks for exact match
				for(int i=0; i<_coordSysCollection.Count; i++)
				{
					ICoordinateSystem cs = (ICoordinateSystem) _coordSysCollection[i];
					if (cs.Name == (string) value) 
					{
						return cs;
					}
				}
				// Looks for partial match
				for(int i=0; i<_coordSysCollection.Count; i++)
				{
					if (((ICoordinateSystem) _coordSysCollection[i]).Name.ToUpper().StartsWith (((string) value).ToUpper()))
					{
						return (_coordSysCollection[i] as ICoordinateSystem);
					}
				} 
				return null;
			}
			else 
			{
				return base.ConvertFrom(context, culture, value);
			}
		}
        
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// A null value becomes an empty string; a non-null value that is not a coordinate
				// system falls through to the base conversion.
				if (value!= null) 
				{
					if (value is ICoordinateSystem)
					{
						return ((ICoordinateSystem) value).Name;	
					}
				}
				else
				{
					return string.Empty;
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
