/*
 * Base class for models whose properties are read and written by name at runtime, using the C#
 * property name (ignoring case) or, failing that, the exact JsonProperty name. The dynamic
 * constructor walks a string-keyed dictionary and sends each entry through set, which resolves the
 * property and passes the value to the indexer setter. The setter converts the value to the
 * property's type: enums by parsing, JObjects by deserializing, arrays into
 * ObservableCollection<object>, and everything else through TypeDescriptor converters, with
 * Convert.ChangeType as a fallback. Unknown names are ignored on write and give null on read.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Logging.Interfaces;
using Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace Models.Entities
{

    public class ReflectedModel : INotifyPropertyChanged
    {
        private event PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Each instance creates its own logger, which only the conversion fallback in the indexer
        /// uses.
        /// </summary>
        private ILogger logger = new Logger(typeof(ReflectedModel));

        public ReflectedModel() { }

        public ReflectedModel(dynamic attributes) {
            // The argument must cast to IDictionary<String, object>, as an ExpandoObject does;
            // keys that match no property are skipped, but a value that fails conversion throws
            // out of the constructor.
            if (attributes != null)
            {
                IDictionary<String, object> objs = (IDictionary<String, object>)attributes;
                foreach (String key in objs.Keys)
                {
                    this.set(key, objs[key]);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Public, so derived setters and outside code can raise a notification by name; nothing
        /// happens when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(String value)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(value));
            }
        }

        /// <summary>
        /// The SQLite Ignore attribute keeps this indexer from being mapped as a stored column.
        /// </summary>
        [SQLite.Ignore]
        public Object this[String propertyName]
        {
            get
            {
                // The C# name is tried first, ignoring case, so "userid" finds UserId; a JSON key
                // such as "_id" is then matched exactly against the JsonProperty names.
                var property = GetType().GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                if (property == null) return getValueForProperty(propertyName);
                return property.GetValue(this);
            }
            set
            {
                // Uses the same two-step lookup as the getter; an unknown name returns without
                // assigning anything or raising an error.
                PropertyInfo property = getPropertyByName(propertyName);
                if (property == null) return;

                // A Nullable<T> property is converted as its T, so a long? property takes a long.
                Type underlyingType = Nullable.GetUnderlyingType(property.PropertyType) ??
                                      property.PropertyType;

                if (underlyingType.IsEnum)
                {
                    // A null value is assigned as it is, so a nullable enum becomes null.
                    if (value == null || value.GetType() == underlyingType)
                    {
                        property.SetValue(this, value);
                    }
                    else
                    {
                        // Other values are parsed from their text, so a name or a number works.
                        object enumVal = Enum.Parse(underlyingType, value.ToString());
                        // Enum.Parse accepts a member name or a number, so the text "2" or the
                        // long 2 both give the member whose value is 2; any other text throws
                        // ArgumentException, which is not caught here.
                        property.SetValue(this, Convert.ChangeType(enumVal, underlyingType));
                    }
                }
                else
                {
                    if (value != null)
                    {
                        if (value.GetType() == typeof(JObject))
                        {
                            // Json.NET deserializes the whole object into the target type, for
                            // example a JSON object assigned to a CoverImage property.
                            object set = ((JObject)value).ToObject(underlyingType);
                            property.SetValue(this, set);
                            return;
                        }
                        else if (underlyingType == typeof(ObservableCollection<object>) && value is Array)
                        {
                            // This applies only to properties declared exactly as
                            // ObservableCollection<object>; an array aimed at any other collection
                            // type falls through to the converter path below.
                            var collection = new ObservableCollection<object>(((Array)value).Cast<object>().ToList());
                            property.SetValue(this, collection);
                            return;
                        }
                        else if (value.GetType() == underlyingType)
                        {
                            property.SetValue(this, value);
                            return;
                        }
                    }
                    // Reached for null, or for a value whose type is not exactly the target type;
                    // a value of a derived type also lands here, because the test is type
                    // equality.
                    if (value == null || value.GetType() != underlyingType)
                    {
                        try
                        {
                            object val = null;
                            // Null skips conversion; reflection then stores null, or the default
                            // value, such as 0, for a non-nullable value-type property.
                            if (value != null)
                            {
                                // TypeDescriptor returns the converter for the target type,
                                // including one named by a TypeConverter attribute; for example,
                                // the string "42" assigned to a long property becomes 42.
                                System.ComponentModel.TypeConverter converter = TypeDescriptor.GetConverter(underlyingType);
                                val = converter.ConvertFrom(value);
                            }

                            property.SetValue(this, val);
                        }
                        catch(NotSupportedException nse)
                        {
                            // Reached when the converter cannot handle the source type: a long 5
                            // assigned to an int property fails in Int32Converter, and
                            // Convert.ChangeType then gives 5. Exceptions from ChangeType are not
                            // caught, and the error is logged even when this fallback succeeds.
                            object val = Convert.ChangeType(value, underlyingType);
                            property.SetValue(this, val);
                            logger.Error("Error converting value", new { type = underlyingType, value = value});
                            logger.Error(nse);
                        }
                    }
                }
            }
        }

        private object getValueForProperty(String propertyName)
        {
            // Matches JsonProperty names exactly, with case; the first match in reflection order
            // wins, and when nothing matches the result is null.
            foreach (PropertyInfo prop in GetType().GetProperties())
            {
                Attribute attribute = prop.GetCustomAttribute(typeof(JsonPropertyAttribute));
                if (attribute != null)
                {
                    JsonPropertyAttribute json = (JsonPropertyAttribute)attribute;
                    if (json.PropertyName == propertyName)
                    {
                        return prop.GetValue(this);
                    }
                }
            }
            return null;
        }

        private PropertyInfo getPropertyByJsonName(String propertyName)
        {
            // Same exact, case-sensitive scan as getValueForProperty, but it returns the property
            // itself so that a value can be written to it.
            foreach (PropertyInfo prop in GetType().GetProperties())
            {
                Attribute attribute = prop.GetCustomAttribute(typeof(JsonPropertyAttribute));
                if (attribute != null)
                {
                    JsonPropertyAttribute json = (JsonPropertyAttribute)attribute;
                    if (json.PropertyName == propertyName)
                    {
                        return prop;
                    }
                }
            }
            return null;
        }

        public void set(String propertyName, dynamic value)
        {
            // The name is resolved here to get the C# name, and the indexer resolves it again, so
            // a JSON-only key such as "_id" still reaches its property.
            var property = getPropertyByName(propertyName);
            if (property != null)
            {
                this[property.Name] = value;
            }
        }

        private PropertyInfo getPropertyByName(String propertyName)
        {
            // The C# name takes precedence: if one property's C# name equals another property's
            // JSON key, the C# match is the one returned.
            var property = GetType().GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
            if (property == null) return getPropertyByJsonName(propertyName);
            return property;
        }
    }
}
