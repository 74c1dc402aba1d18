using System;
using Newtonsoft.Json;

namespace Models.Enums
{
    /// <summary>
    /// Reads an enum from its name (any case) or number. A name or number the enum does not know
    /// gives the enum's default value (null for a nullable enum) instead of an error, so data from
    /// a newer server still loads. Writes the member's name.
    /// </summary>
    public class TolerantEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            object fallback = enumType == objectType ? Activator.CreateInstance(enumType) : null;

            if (reader.TokenType == JsonToken.String)
            {
                string name = ((string)reader.Value).Trim();
                foreach (string member in Enum.GetNames(enumType))
                {
                    if (member.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        return Enum.Parse(enumType, member);
                    }
                }
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                object number = Enum.ToObject(enumType, Convert.ToInt64(reader.Value));
                if (Enum.IsDefined(enumType, number))
                {
                    return number;
                }
            }
            return fallback;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteValue(value.ToString());
            }
        }
    }
}
