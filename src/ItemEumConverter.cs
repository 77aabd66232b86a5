/*
 * Maps integer keys to display strings for a drop-down property editor, using one static
 * dictionary shared by all instances. FillCollection must be called first to store the dictionary
 * and build the list of offered keys; GetStandardValues then supplies that list, ConvertTo turns a
 * key into its text and ConvertFrom turns typed or picked text back into a key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
    public class ItemEumConverter : StringConverter
    {
        /// <summary>
        /// Only the first call takes effect; the key list is copied, but the dictionary is kept by
        /// reference.
        /// </summary>
        public static void FillCollection(IDictionary<int, string> colection)
        {
            if (_eumCollection == null)
            {
                ICollection idList = new List<int>(colection.Keys);
                _itemdictionary = colection;
                _eumCollection = new StandardValuesCollection(idList);
            }            
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true; // display a drop-down combo
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Free text is allowed, and ConvertFrom maps unlisted text to 0.
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return _eumCollection;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Linear reverse lookup: with {1:"Red",2:"Blue"}, "Blue" gives 2. Unmatched text,
        /// non-string input or no dictionary gives 0, and duplicate texts resolve to the first key
        /// enumerated.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if ((value is string) && (_itemdictionary != null))
                if(value == null)
                    return 0 ;
                else if (value.GetType() == typeof(string))
            {
                foreach (KeyValuePair<int, string> item in _itemdictionary)
                {
                    var val = Convert.ToString(value);
                    if (item.Value == val)
                    {
                        return item.Key;
                    }
                }                
            }
            return 0;
        }

        /// <summary>
        /// Key 2 gives "Blue". Empty text means key 0, an unknown key falls back to the first key
        /// enumerated, and null gives an empty string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
            {
                int key = 0;
                if(value.ToString().Length > 0)
                 key = Convert.ToInt32(value);
                string val = string.Empty;
                if (_itemdictionary.TryGetValue(key, out val))
                {
                    return val; 
                }
                // take first entry
                IEnumerator<int> keys = _itemdictionary.Keys.GetEnumerator();
                if (keys.MoveNext())
                    key = keys.Current;
                if (_itemdictionary.TryGetValue(key, out val))
                {
                    return val; 
                }

                return val;
            }
            return string.Empty ;
        }

        private static StandardValuesCollection _eumCollection = null;
        private static IDictionary<int, string> _itemdictionary = null;
    }
}
