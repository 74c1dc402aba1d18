/*
 * Describes a repetition: its kind, read through a tolerant enum converter, a frequency count and
 * a start user date.
 */
using Models.Entities;
using Models.Enums;
using Newtonsoft.Json;

namespace Models.Data
{
    public class Repeats
    {
        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(TolerantEnumConverter))]
        public RepeatsType Type { get; set; }

        [JsonProperty(PropertyName = "frequency")]
        public long Frequency { get; set; }

        [JsonProperty(PropertyName = "start")]
        public UserDate Start { get; set; }
    }
}
