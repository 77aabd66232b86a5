/*
 * Holds one feature: an optional id, a geometry fixed to one GeometryType, and a fixed set of
 * attribute values addressed by name or position. The constructor fixes the attribute names and
 * sizes the value array to match, so names and values stay aligned by index. The name indexer only
 * turns a name into its position and hands off to the integer indexer, where the range check and
 * the storage happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
	public class BaseFeature : IBaseFeature
	{
		object _id;
		IGeometry _geometry;
		private GeometryType _geometryType;

		private string[] _attributeNames;
		private object[] _attributeValues;

		public BaseFeature(GeometryType geometryType, string[] attributeNames)
		{
			// Uniqueness is checked ignoring case, so {"Name", "NAME"} gives one distinct name for
			// two inputs and throws.
			var distinctNames = attributeNames.Distinct(new AttributeNameComparer()).ToList();

			if (distinctNames.Count != attributeNames.Length)
			{
				throw new ArgumentException(GISManager_Common.Error_BaseFeature_AttributeNamesNotUnique);
			}

			_geometryType = geometryType;
			_attributeNames = attributeNames;
			_attributeValues = new object[attributeNames.Length];

		}

		#region Implementation of IBaseFeature
		public object Id
		{
			get
			{
				return _id;
			}
			set
			{
				if (!Object.Equals(_id, value))
				{
					_id = value;
				}
			}
		}

		public object[] AttributeValues
		{
			// Returns a copy, so changing the returned array leaves the feature unchanged; write
			// values through the indexers.
			get { return _attributeValues.ToArray(); }
		}

		public IGeometry Geometry
		{
			get
			{
				if(_geometry == null)
				{
					// Created lazily on first read, so a feature never hands out a null geometry,
					// even after Geometry was set to null.
					_geometry = new Geometry(_geometryType);
				}
				return _geometry;
			}
			set
			{
				if (value != _geometry)
				{
					// Null passes this type check; the next read then builds a fresh geometry of
					// the fixed type.
					if (value != null && value.Type != _geometryType)
					{
						throw new ArgumentException(String.Format(GISManager_Common.Error_BaseFeature_GeometryWrongType, _geometryType, value.Type));
					}

					_geometry = value;
					
				}
			}
		}

		public object this[string attributeName]
		{
			get
			{
				// Contains and IndexOf compare with exact case, unlike the constructor's check, so
				// a name must be given as it was declared.
				if (!_attributeNames.Contains(attributeName))
				{
					throw new KeyNotFoundException(String.Format(GISManager_Common.Error_BaseFeature_Get_AttributeNameNotFound, attributeName));
				}

				return this[Array.IndexOf(_attributeNames, attributeName)];
			}
			set
			{
				if (!_attributeNames.Contains(attributeName))
				{
					throw new KeyNotFoundException(String.Format(GISManager_Common.Error_BaseFeature_Set_AttributeNameNotFound, attributeName));
				}

				this[Array.IndexOf(_attributeNames, attributeName)] = value;
			}
		}

		public object this[int index]
		{
			get
			{
				if (index < 0 || index >= _attributeValues.Length)
				{
					throw new IndexOutOfRangeException(GISManager_Common.Error_BaseFeature_Get_AttributeIndexOutOfRange);
				}

				return _attributeValues[index];
			}
			set
			{
				if (index < 0 || index >= _attributeValues.Length)
				{
					throw new IndexOutOfRangeException(GISManager_Common.Error_BaseFeature_Set_AttributeIndexOutOfRange);
				}

				_attributeValues[index] = value;
			}
		}
		#endregion

		private class AttributeNameComparer : IEqualityComparer<string>
		{
			#region Implementation of IEqualityComparer<in string>

			public bool Equals(string x, string y)
			{
				return string.Equals(x, y, StringComparison.InvariantCultureIgnoreCase);
			}

			public int GetHashCode(string obj)
			{
				// Lowercasing keeps the hash consistent with the case-insensitive Equals for names
				// that differ only in case.
				return obj.ToLowerInvariant().GetHashCode();
			}

			#endregion
		}
	}
}
