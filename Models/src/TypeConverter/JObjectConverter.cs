using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Models.TypeConverter
{
    /// <summary>
    /// Lets TypeDescriptor turn a JSON token of kind TToken into a T, as Model.push and
    /// ReflectedModel's indexer do when loose JSON reaches a typed list or property.
    /// </summary>
    public abstract class JTokenConverter<TToken, T> : System.ComponentModel.TypeConverter where TToken : JToken
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(TToken).IsAssignableFrom(sourceType) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts to nothing: Json.NET writes a type whose converter converts to string as a
        /// plain string, and these types must keep their JSON form.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return false;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is TToken)
            {
                return ((TToken)value).ToObject<T>();
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// A JSON object becomes the model T.
    /// </summary>
    public class JObjectConverter<T> : JTokenConverter<JObject, T>
    {
    }

    /// <summary>
    /// A JSON array becomes the typed collection T.
    /// </summary>
    public class ArrayConverter<T> : JTokenConverter<JArray, T>
    {
    }
}
