/*
 * Base class for persisted entities. It supplies id, version, creation and soft-deletion fields
 * with change notifications, serializes itself to JSON, and edits public list properties by name.
 * Each by-name helper finds the property by reflection with a case-insensitive match and does
 * nothing, or returns false, when the property is absent or its value is not an IList. push and
 * alreadyExists first try to convert a value to the list's item type through a TypeDescriptor
 * converter. popObject, hasMatches and replaceFirstAndRemoveRemaining pick items through
 * Match.Object.findObjectMatches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using Logging;
using Logging.Interfaces;
using Models.Enums;
using Models.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Utilities;

namespace Models.Entities
{
	/*
	 * An abstract class to be extended by any model. So that operations can be handled in a generic way for all models/entities.
	 */

	public abstract class Model : ReflectedModel, INotifyPropertyChanged
	{
		private ILogger logger = new Logger(typeof(Model));
		private string _id;
		private long _version = 1;
		/// <summary>
		/// Only subclasses can write this store, since it is protected; previous reads from it.
		/// </summary>
		protected Dictionary<string, object> _previous = new Dictionary<string, object>();
		private string _createdBy;
		private DateTime? _createdAt = null;
		private bool _deleted;
		private DateTime? _deletedAt;
		private string _deletedBy;

		public abstract string getType();

		/// <summary>
		/// PrimaryKey marks Id as the SQLite key, and JSON writes it as _id.
		/// </summary>
		[JsonProperty(PropertyName = "_id")][PrimaryKey]
		public string Id
		{
			get { return _id; }
			set { _id = value; OnPropertyChanged("Id"); }
		}

		[JsonProperty(PropertyName = "version")]
		public long Version
		{
			get { return _version; }
			set { _version = value; OnPropertyChanged("Version"); }
		}

		/// <summary>
		/// Returns null for an unknown identifier, so a missing entry and a stored null look the
		/// same to the caller.
		/// </summary>
		public object previous(string identifier)
		{
			if (_previous.ContainsKey(identifier))
				return _previous[identifier];
			else return null;
		}

		[JsonProperty(PropertyName = "createdAt")]
		public DateTime? CreatedAt
		{
			get { return _createdAt; }
			set { _createdAt = value; OnPropertyChanged("CreatedAt"); }
		}

		[JsonProperty(PropertyName = "createdBy")]
		public string CreatedBy
		{
			get { return _createdBy; }
			set { _createdBy = value; OnPropertyChanged("CreatedBy"); }
		}

		[JsonProperty(PropertyName = "deleted")]
		public bool Deleted
		{
			get { return _deleted; }
			set { _deleted = value; OnPropertyChanged("Deleted"); }
		}

		[JsonProperty(PropertyName = "deletedAt")]
		public DateTime? DeletedAt
		{
			get { return _deletedAt; }
			set { _deletedAt = value; OnPropertyChanged("DeletedAt"); }
		}

		[JsonProperty(PropertyName = "deletedBy")]
		public string DeletedBy
		{
			get { return _deletedBy; }
			set { _deletedBy = value; OnPropertyChanged("DeletedBy"); }
		}

		public Model(object attributes) : base(attributes)
		{
		}

		public Model()
		{
		}

		/// <summary>
		/// Returns a string with the attributes serialized with JSON
		/// </summary>
		public string getAttributes()
		{
			// Uses the JsonProperty names, so Id appears as _id; properties marked JsonIgnore are
			// left out.
			return JsonConvert.SerializeObject(this);
		}

		public JObject getAttributesJObject()
		{
			return JObject.Parse(getAttributes());
		}

		/// <summary>
		/// Pushes a new value to a property that is of type IList (must be public)
		/// </summary>
		/// <param name="attributeName">Property name, matched case-insensitively</param>
		public void push(string attributeName, object newValue)
		{
			// SingleOrDefault throws if two public properties differ only in case. A missing
			// property, a null value or a non-list value makes push do nothing.
			var propertyInfo = GetType().GetProperties().SingleOrDefault(p => p.Name.ToLower() == attributeName.ToLower());

			if (propertyInfo != null)
			{
				if (propertyInfo.GetValue(this, null) is IList)
				{
					var propertyValue = propertyInfo.GetValue(this, null);
					var safeValue = getSafeValue (propertyValue, newValue);

					// A null from getSafeValue means no conversion was needed or none succeeded,
					// so the original value is added unchanged.
					if (safeValue == null)
						((IList)propertyValue).Add(newValue);
					else((IList)propertyValue).Add(safeValue);
				}
			}
		}

		private object getSafeValue(object propertyValue, object newValue)
		{
			// Reads the type of the list's Item indexer, which for a List<T> is T.
			var enumerablePropertyItemType = propertyValue.GetType ().GetProperty ("Item").PropertyType;

			// Converts only when the value is non-null and not already exactly the item type; for
			// a List<int> given the string "5", Int32Converter yields the int 5. Only
			// NotSupportedException is caught and logged; other converter exceptions reach the
			// caller.
			if (newValue != null && enumerablePropertyItemType != newValue.GetType ()) {
				try{
					object safeValue = null;
					if (newValue != null) {
						var converter = TypeDescriptor.GetConverter (enumerablePropertyItemType);
						safeValue = converter.ConvertFrom (newValue);
					}
					if (safeValue != null) {
						return safeValue;
					}
				}catch(NotSupportedException e){
					logger.Error ("Error converting value.", new {propertyValue, newValue});
					logger.Error (e);
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Removes a value in a property that is of type IList and public. All values that match, will be removed.
		/// </summary>
		/// <param name="attributeName">Property name, matched case-insensitively</param>
		/// <param name="valueToRemove">The exact object to remove from the list</param>
		public void popValue(string attributeName, object valueToRemove)
		{
			var propertyInfo = GetType().GetProperties().SingleOrDefault(p => p.Name.ToLower() == attributeName.ToLower());

			if (propertyInfo != null)
			{
				if (propertyInfo.GetValue(this, null) is IList)
				{
					var propertyValue = propertyInfo.GetValue(this, null);
					IList propertyValueList = (IList)propertyValue;
					// Matches are counted first, and Remove is then called matchesCount times
					// outside the foreach, because changing a list while enumerating it breaks the
					// enumeration. Each Remove drops the first item equal to the value.
					int matchesCount = 1; // we must do trickery here because we can't remove in a enumeration
					foreach (var item in propertyValueList)
						if (Equals(item, valueToRemove)) matchesCount++;
					for (int i = 0; i < matchesCount; i++)
						propertyValueList.Remove(valueToRemove); // remove all matches
				}
			}
		}

		/// <summary>
		/// Removes objects that match the criteria in the collection
		/// </summary>
		public void popObject(string attributeName, dynamic criteria)
		{
			var propertyList = getPropertyList(attributeName);
			if (propertyList != null)
			{
				var matchingItems = Match.Object.findObjectMatches(criteria, propertyList);
				foreach (var item in matchingItems)
					propertyList.Remove(item);
			}
		}

		/// <summary>
		/// Returns the named property's value as an IList, or null when the property is missing,
		/// its value is null or it is not a list.
		/// </summary>
		private IList getPropertyList(string attributeName)
		{
			var property = GetType().GetProperties().SingleOrDefault(p => p.Name.ToLower() == attributeName.ToLower());
			if (property != null)
			{
				object propertyValue = property.GetValue(this, null);
				if (propertyValue is IList)
				{
					return (IList)propertyValue;
				}
			}
			return null;
		}

		internal bool hasMatches(string attributeName, object matchObject)
		{
			var propertyList = getPropertyList(attributeName);
			if (propertyList != null)
			{
				var matches = Match.Object.findObjectMatches(matchObject, propertyList);
				// True when at least one item matches; false also covers a missing or non-list
				// property.
				return matches.Count > 0;
			}
			return false;
		}

		internal bool alreadyExists(string attributeName, dynamic newValue)
		{
			var propertyInfo = GetType().GetProperties().SingleOrDefault(p => p.Name.ToLower() == attributeName.ToLower());

			if (propertyInfo != null)
			{
				if (propertyInfo.GetValue(this, null) is IList)
				{
					var propertyValue = propertyInfo.GetValue(this, null);
					var enumerablePropertyItemType = propertyValue.GetType().GetProperty("Item").PropertyType;

					// Uses the same conversion as getSafeValue, so a string "5" is found in a
					// List<int> that holds 5. If conversion yields null, Contains tests the
					// unconverted value instead.
					if (newValue != null && newValue.GetType() != enumerablePropertyItemType)
					{
						try
						{
							object safeValue = null;
							if (newValue != null)
							{
								var converter = TypeDescriptor.GetConverter(enumerablePropertyItemType);
								safeValue = converter.ConvertFrom(newValue);
							}
							if (safeValue != null)
							{
								return ((IList)propertyValue).Contains(safeValue);
							}
						}
						catch (NotSupportedException e)
						{
							logger.Error("Error converting value", new { attributeName, newValue });
							logger.Error(e);
							return false;
						}
					}
					return ((IList)propertyValue).Contains(newValue);
				}
			}
			return false;
		}

		internal void replaceFirstAndRemoveRemaining(string attributeName, object newValue, object matchObject)
		{
			var propertyList = getPropertyList(attributeName);
			if (propertyList != null)
			{
				var matchingItems = Match.Object.findObjectMatches(matchObject, propertyList);
				// When the first match is a ReflectedModel, its property named attributeName is
				// set to newValue through the indexer. Every later match is removed from the list
				// either way.
				if (matchingItems[0] is ReflectedModel)
				{
					ReflectedModel firstMatch = (ReflectedModel)matchingItems[0];
					firstMatch[attributeName] = newValue;
				}
				if (matchingItems.Count > 1)
				{

					for (int i = 1; i < matchingItems.Count; i++)
					{
						propertyList.Remove(matchingItems[i]);
					}
				}
			}
		}
	}
}
