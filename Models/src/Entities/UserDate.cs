using Models.TypeConverter;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Models.Entities
{
    /// <summary>
    /// A date picked by a user, with whether a time of day was picked too, so an all-day date can
    /// be told from one at midnight.
    /// </summary>
    [TypeConverter(typeof(JObjectConverter<UserDate>))]
    public class UserDate
    {
        public UserDate()
        {
        }

        public UserDate(DateTime date, bool isTimeSet)
        {
            Date = date;
            IsTimeSet = isTimeSet;
        }

        [JsonProperty(PropertyName = "date")]
        public DateTime Date { get; set; }

        [JsonProperty(PropertyName = "isTimeSet")]
        public bool IsTimeSet { get; set; }
    }
}
