using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace LANNOLOR.Solutions.GISManager.Common
{
    /// <summary>
    /// Type converter that shows integer keys as their names in a property grid dropdown. The
    /// key-to-name table is static, so every property using this converter shares one list, and
    /// FillCollection must be called before the grid asks for values.
    /// </summary>
    public class UnitEumConverter : StringConverter
    {
        /// <summary>
        /// Stays null until FillCollection runs, so GetStandardValues returns null before then.
        /// </summary>
        private static StandardValuesCollection _eumCollection = null;
        private static IDictionary<int, string> _itemdictionary = new Dictionary<int, string>();

        /// <summary>
        /// For filling Eum Items as drop down
        /// </summary>
        /// <param name="colection"></param>
        public static void FillCollection(IDictionary<int, string> colection)
        {
            // Keys are copied before the dictionary is cleared, so passing the shared dictionary
            // itself would still yield the right dropdown list, though the copy loop would then
            // add nothing.
            List<int> list = new List<int>(colection.Keys);
            _itemdictionary.Clear();
            foreach (KeyValuePair<int, string> item in colection)
            {
                // Add throws on a duplicate key, which cannot happen here because the source is
                // itself a dictionary with unique keys.
                _itemdictionary.Add(item);
            }
            // The dropdown holds the integer keys, not the names; ConvertTo turns each key into
            // its name for display.
            _eumCollection = new StandardValuesCollection(list);
        }
        /// <summary>
        /// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether the list of standard values returned from GetStandardValues is an exclusive list.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Non-exclusive, so the user may also type a value that is not in the list;
            // ConvertFrom maps unknown text to 0.
            return false;
        }

        /// <summary>
        /// Returns a collection of standard values for the data type this type converter is designed for when provided with a format context. 
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return _eumCollection;
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Text that matches no name, and any non-string value, falls through to the final
            // return and yields 0, so 0 doubles as the "not found" key.
            if (value is string && _itemdictionary != null)
            {
                if (value != null)
                {
                    if (value.GetType() == typeof(string))
                    {
                        // Linear search by name; when two keys share a name, the first in
                        // dictionary enumeration order wins.
                        foreach (KeyValuePair<int, string> pair in _itemdictionary)
                        {
                            string s = Convert.ToString(value);
                            if (pair.Value == s)
                            {
                                return pair.Key;
                            }
                        }
                    }
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
            {
                int key = 0;
                // An empty string becomes key 0 instead of reaching Convert.ToInt32, which would
                // throw. Text that is not a number still throws.
                if (value.ToString().Length > 0)
                {
                    key = Convert.ToInt32(value);
                }
                string result = string.Empty;
                if (_itemdictionary.TryGetValue(key, out result))
                {
                    return result;
                }
                // Falls back to the first key in enumeration order, so an unknown key such as 99
                // still shows the first item's name rather than a number.
                IEnumerator<int> keys = _itemdictionary.Keys.GetEnumerator();
                if (keys.MoveNext())
                {
                    key = keys.Current;
                }
                if (_itemdictionary.TryGetValue(key, out result))
                {
                    return result;
                }
                // Reached only when the table is empty; TryGetValue then leaves result null, so
                // null is returned, not string.Empty.
                return result;
            }
            // A null value shows as an empty string.
            return string.Empty;
        }
    }
}
